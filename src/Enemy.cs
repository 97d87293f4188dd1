/*
 * Each enemy slides toward negative z every frame while alive, takes push forces scaled by upgrade
 * values, and settles its own outcome through collisions and leaving the camera view. Touching a
 * side or going off-screen reports a kill to GameManager and destroys the object. Touching a
 * barrier frees and pushes that barrier and ends the round instead. The isLive flag guards every
 * path, so one enemy reports at most one outcome.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    Rigidbody _rigid;
    Transform _transform;
    public bool isLive = true;

    public float moveSpeed = 1;
    public float moveResistance = 1;

    private float timeForStepForce;


    void Awake()
    {
        _rigid = GetComponent<Rigidbody>();
        _transform = transform;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    public void GetHit(Vector3 hitDirection)
    {
        // The push is divided by moveResistance, so a drop power of 100 and a resistance of 2 give
        // a force of 50 along hitDirection.
        _rigid.AddForce(hitDirection * (UpgradeParameters.instance.GetPowerOfEachWaterDrop() / moveResistance));
    }

    // Update is called once per frame
    void Update()
    {
        if (isLive)
        {
            // The move sets position directly at 0.6 units per second times the speed multiplier
            // (a multiplier of 2 gives 1.2 units per second), outside the physics forces.
            _transform.position += new Vector3(0, 0, -0.6f) * Time.deltaTime * UpgradeParameters.instance.GetEnemyMoveSpeed();
        }
    }


    void OnCollisionEnter(Collision collision)
    {
        if (!isLive)
            return;

        if (collision.transform.tag == "Side")
        {
            Debug.Log("OnCollisionEnter");
            KillMe();
        }
        else if (collision.transform.tag == "Bariyer")
        {
            // Barriers stay kinematic until an enemy hits one, and only then can the small push
            // knock it loose; ResetGameScene makes them kinematic again.
            collision.transform.GetComponent<Rigidbody>().isKinematic = false;
            collision.transform.GetComponent<Rigidbody>().AddForce(0, 0, -10);
            isLive = false;
            GameManager.instance.GameOver();
        }
    }

    void OnBecameInvisible()
    {
        // Leaving view outside a round, such as during a reset, is not counted as a kill.
        if (!isLive || GameManager.instance.gameState != GameStates.inGame)
            return;

        Debug.Log("OnBecameInvisible");
        KillMe();
    }

    public void MakeAlive()
    {
        isLive = true;
        _rigid.velocity = Vector3.zero;
        _transform.eulerAngles = Vector3.zero;
        // Height is set to zero while x and z are kept.
        _transform.position = new Vector3(_transform.position.x, 0, _transform.position.z);

        isLive = true;
    }

    private void KillMe()
    {
        // The flag is cleared before reporting, so collision or visibility events that arrive
        // before the deferred Destroy do nothing.
        isLive = false;
        GameManager.instance.EnemyKilled();
        Destroy(gameObject);
    }
}
