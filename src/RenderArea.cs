/*
 * Slides the object at 5 units per second along +x, -x or +z according to side, and once no camera
 * renders it, stops and notifies GameManager.
 */
using UnityEngine;

public enum RenderSides{
	upper,
	left,
	right
}
public class RenderArea : MonoBehaviour {
	public RenderSides side;
	bool isMoving = true;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (isMoving) {
			if (side == RenderSides.right) {
				transform.position += new Vector3 (1, 0, 0) * Time.deltaTime * 5f;
			} else if (side == RenderSides.left) {
				transform.position += new Vector3 (-1, 0, 0) * Time.deltaTime * 5f;
			} else {
				transform.position += new Vector3 (0, 0, 1) * Time.deltaTime * 5f;
			}
		}
	}

	void OnBecameInvisible() {
		Debug.Log (" $$$ OnBecameInvisible");
		isMoving = false;
		GameManager.instance.RenderAreaSetted ();
	}
}
