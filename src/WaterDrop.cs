/*
 * A pooled projectile: Spawn launches it with a velocity, and on touching a Side or Enemy trigger
 * it returns itself to InputManager's pool, first hitting an enemy along its travel direction.
 */
using UnityEngine;

public class WaterDrop : MonoBehaviour {

	private Transform _transform;
	private Rigidbody _rigid;
	void Awake () {
		_transform = transform;
		_rigid = GetComponent<Rigidbody> ();
	}

	void OnTriggerEnter(Collider other){
		if (other.gameObject.tag == "Side") {
			InputManager.instance.DestroyWaterDrop (this);
		} else if (other.gameObject.tag == "Enemy") {

			other.GetComponent<Enemy> ().GetHit (_rigid.velocity.normalized);
			InputManager.instance.DestroyWaterDrop (this);
		}
	}

	/// <summary>
	/// Parks the drop kinematic and still at (50, 50, 50) instead of destroying the object.
	/// </summary>
	public void Destroy(){
		_rigid.velocity = Vector3.zero;
		_rigid.isKinematic = true;
		_transform.position = Vector3.one * 50;
	}
	public void Spawn(Vector3 pos, Vector3 speed){
		_transform.position = pos;
		_rigid.isKinematic = false;
		_rigid.velocity = speed;
	}
}
