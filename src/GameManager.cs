/*
 * Runs the round: it saves barrier start positions, spawns enemies at random inside an area built
 * once three sides are reported, counts kills and decides the win or the loss. Enemies call
 * EnemyKilled and GameOver, which act only while gameState is inGame. The first outcome switches
 * to mainMenu, so any later reports are ignored. ResetGameScene destroys remaining enemies, puts
 * barriers back at their saved positions as kinematic bodies and zeroes the score. StartLevel
 * calls that reset before it spawns. The R and S keys call reset and start directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public GameStates gameState;
    public List<Rigidbody> barriers;
    /// <summary>
    /// This list is filled in Start in the same order as barriers, and ResetGameScene indexes both
    /// lists together, so the barriers list must keep that order after Start.
    /// </summary>
    List<Vector3> barriersStartPos;

    //set render area
    public Transform rightWall;
    public Transform upperWall;
    public Vector2 renderArea;


    //Active enemy
    public List<Enemy> activeEnemyList;

    //Insatntiate
    public GameObject enemyPrefab;
    public static GameManager instance = null;
    private int killedEnemyCount;
    private int renderSideCount;

    // Use this for initialization
    void Awake()
    {
        // Set in Awake so enemies and other scripts can reach the manager before any Start runs.
        instance = this;
    }
    void Start()
    {
        GameAnalyticsSDK.GameAnalytics.Initialize();

        barriersStartPos = new List<Vector3>();
        for (int i = 0; i < barriers.Count; i++)
        {
            barriersStartPos.Add(barriers[i].transform.position);
        }
    }
    void MyStart()
    {
        if (rightWall != null && upperWall != null)
            renderArea = new Vector2(rightWall.position.x - 1f, upperWall.position.z - 1f);
        Debug.Log("playable " + renderSideCount);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            ResetGameScene();
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            StartLevel();
        }
    }

    public void ResetGameScene()
    {
        Debug.Log(" $$$ ResetGameScene : ");
        InputManager.instance.resetValues();

        //clear any enemy
        for (int i = 0; i < activeEnemyList.Count; i++)
        {
            if (activeEnemyList[i] != null)
            {
                // Enemies are marked not live before Destroy, so their callbacks during removal do
                // not report kills.
                activeEnemyList[i].isLive = false;
                Destroy(activeEnemyList[i].gameObject);
            }
        }
        activeEnemyList.Clear();

        //reset barriers
        for (int i = 0; i < barriers.Count; i++)
        {
            barriers[i].isKinematic = true;
            barriers[i].velocity = Vector3.zero;
            barriers[i].transform.position = barriersStartPos[i];
            barriers[i].transform.eulerAngles = Vector3.zero;
        }

        killedEnemyCount = 0;
        UiManager.instance.WriteScore(killedEnemyCount);
    }

    public void RenderAreaSetted()
    {
        renderSideCount++;
        // The render area is computed only on the third report, and StartLevel refuses to spawn
        // before then.
        if (renderSideCount >= 3)
        {
            MyStart();
        }
    }
    public void StartLevel()
    {
        Debug.Log(" $$$ renderSideCount : " + renderSideCount);
        if (renderSideCount < 3)
            return;

        ResetGameScene();

        for (int i = 0; i < UpgradeParameters.instance.GetEnemyCount(); i++)
        {
            var enemy = Instantiate(enemyPrefab, Vector3.one * 50f, Quaternion.identity);
            // The x value is uniform in plus or minus renderArea.x, and z runs from 1.5 to
            // renderArea.y plus the extra; with (5, 9) and an extra of 3, z falls in 1.5 to 12.
            enemy.transform.position = new Vector3(Random.Range(-renderArea.x, renderArea.x), 0, Random.Range(1.5f, renderArea.y + UpgradeParameters.instance.GetExtraZforSpawnEnemy()));
            enemy.GetComponent<Enemy>().MakeAlive();
            activeEnemyList.Add(enemy.GetComponent<Enemy>());
        }

        // The state is set only after the reset and spawning, so kills and losses during setup are
        // not counted.
        gameState = GameStates.inGame;
    }

    public void EnemyKilled()
    {
        if (gameState != GameStates.inGame)
            return;

        Debug.Log("+1 enmey killed");
        killedEnemyCount++;
        UiManager.instance.WriteScore(killedEnemyCount);

        // The win comes when kills reach the enemy count read again now, which is assumed to equal
        // the number spawned by StartLevel.
        if (killedEnemyCount >= UpgradeParameters.instance.GetEnemyCount())
        {
            Debug.Log("successfull level");
            gameState = GameStates.mainMenu;
            UiManager.instance.Success(killedEnemyCount);
        }
    }

    public void GameOver()
    {
        // A loss counts only once per round, and barrier hits after a win are ignored.
        if (gameState != GameStates.inGame)
            return;

        gameState = GameStates.mainMenu;
        UiManager.instance.Fail(killedEnemyCount);
    }
}
