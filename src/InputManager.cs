/*
 * Drives the water gun each frame during play: holding the mouse aims the gun at a cursor marker
 * on the firing plane and fires bursts of pooled water drops. A tank level between 0 and 1 drains
 * per burst and refills otherwise, at rates from UpgradeParameters, and every change is pushed to
 * UiManager's fill bar. Drops are recycled through a stack: Start preloads it, SpawnWaterDrop
 * takes from it, and WaterDrop hands itself back through DestroyWaterDrop.
 */
using System.Collections;
using System.Collections.Generic;
using GameAnalyticsSDK;
using UnityEngine;
using System;

public enum GameStates{
	mainMenu,
	inGame
}
public class InputManager : MonoBehaviour {

	public Transform imlec;
	private Camera _camera;
	public Transform gun;
	public Stack<WaterDrop> waterDropsPool;
	public GameObject waterDropPrefab;
	private float speed = 22f;
	public float fireHeight = 1f;
	public Transform spawnPoint;
	/// <summary>
	/// Tank level, kept in [0, 1] by the Min/Max clamps after every change.
	/// </summary>
	private double WATER_HAZNESI = 1;
	private float timeBetweenWaterDrop = 0;



	public static InputManager instance;
	void Awake () {
		instance = this;
	}
	// Use this for initialization
	void Start () {
		_camera = Camera.main;
		gun.position = new Vector3 (gun.position.x, fireHeight, gun.position.z);
		waterDropsPool = new Stack<WaterDrop> ();
		// Preloads 250 parked, kinematic drops so firing rarely needs Instantiate.
		for (int i = 0; i < 250; i++) {
			GameObject o = Instantiate (waterDropPrefab, Vector3.one * 50f, Quaternion.identity);
			WaterDrop d = o.GetComponent<WaterDrop> ();
			d.Destroy ();
			waterDropsPool.Push (d);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (GameManager.instance.gameState != GameStates.inGame)
			return;
		
		// When the tank nearly empties, prefillWaitTime is set to 0.7; while it stays above 0.2
		// (about the first 0.5 s) only refilling runs, so the player cannot fire.
		prefillWaitTime -= Time.deltaTime;
		if (prefillWaitTime > 0.2f) {
			WATER_HAZNESI += UpgradeParameters.instance.fillWater ();
			WATER_HAZNESI = Math.Min (WATER_HAZNESI, 1); 
			UiManager.instance.updateWaterPercentage (WATER_HAZNESI);
		} else if (Input.GetMouseButtonDown (0)) {
			lastMousePos = downPos = Input.mousePosition;
			// Uses the camera's height above the firing plane as depth, which maps the cursor onto
			// y = fireHeight when the camera looks straight down.
			var pos = _camera.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, _camera.transform.position.y - fireHeight));
			lastWorldPosX = pos.x;
			buttonDown = true;
		} else if (buttonDown && Input.GetMouseButton (0) && WATER_HAZNESI >= 0.03f) {
			var currentPos = _camera.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, _camera.transform.position.y - fireHeight));
			imlec.position = new Vector3 (currentPos.x, fireHeight, currentPos.z);
			float _speed = currentPos.x - lastWorldPosX;
			lastWorldPosX = currentPos.x;
			lastMousePos = Input.mousePosition;
			Vector3 targetDirection = imlec.position - gun.position;
			targetDirection.Normalize ();
			gun.forward = targetDirection;
			Vector3 newStartPos = UnityEngine.Random.insideUnitSphere * 0.1f;
			newStartPos += spawnPoint.position;

			timeBetweenWaterDrop -= Time.deltaTime;

			// Each burst spawns three drops with a small random offset around the spawn point and
			// costs one spendWater; at U2 level 1 that is 0.00475, so a full tank lasts about 210
			// bursts.
			if (timeBetweenWaterDrop <= 0) {
				for (int i = 0; i < 3; i++) {
					var _drop = SpawnWaterDrop ();
					Vector3 newStartPos2 = UnityEngine.Random.insideUnitSphere;
					newStartPos2 = new Vector3 (newStartPos2.x * 0.05f, newStartPos2.y * 0.1f, newStartPos2.z * 0.2f) + spawnPoint.position;
					_drop.Spawn (newStartPos2, targetDirection * 10f);
				}
				WATER_HAZNESI -= UpgradeParameters.instance.spendWater();
				WATER_HAZNESI = Math.Max (WATER_HAZNESI, 0); 
				UiManager.instance.updateWaterPercentage (WATER_HAZNESI);

                timeBetweenWaterDrop = 0.01f;
				if (WATER_HAZNESI <= 0.05) {
					prefillWaitTime = 0.7f;
				}
			}

		} else if (Input.GetMouseButtonUp (0)) {
			WATER_HAZNESI += UpgradeParameters.instance.fillWater();
			WATER_HAZNESI = Math.Min (WATER_HAZNESI, 1); 
			UiManager.instance.updateWaterPercentage (WATER_HAZNESI);
			buttonDown = false;
		} else {
			WATER_HAZNESI += UpgradeParameters.instance.fillWater();
			WATER_HAZNESI = Math.Min (WATER_HAZNESI, 1); 
			UiManager.instance.updateWaterPercentage (WATER_HAZNESI);
		}
	}
	Vector2 downPos;
	Vector2 lastMousePos;
	float lastWorldPosX;
	bool buttonDown;
	float prefillWaitTime;

	public void resetValues(){
		WATER_HAZNESI = 1;
		UiManager.instance.updateWaterPercentage (WATER_HAZNESI);
		prefillWaitTime = 0;
	}

	public void DestroyWaterDrop(WaterDrop wd){
		wd.Destroy ();
		waterDropsPool.Push(wd);
	}
	/// <summary>
	/// When the pool is empty a new drop is created and handed out directly; it joins the pool only
	/// once DestroyWaterDrop returns it.
	/// </summary>
	public WaterDrop SpawnWaterDrop(){
		if (waterDropsPool.Count > 0) {
			return waterDropsPool.Pop ();
		} else {
			GameObject o = Instantiate (waterDropPrefab, Vector3.one * 50f, Quaternion.identity);
			WaterDrop d = o.GetComponent<WaterDrop> ();
			d.Destroy ();
			return d;
		}
	}
}
