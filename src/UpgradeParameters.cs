/*
 * Turns the saved game and upgrade levels from UiManager into gameplay numbers: drop power, enemy
 * count and speed, and per-burst water refill and cost.
 */
using UnityEngine;
using System;

public class UpgradeParameters : MonoBehaviour {
	public static UpgradeParameters instance;
	void Awake(){
		instance = this;
	}

	public float GetPowerOfEachWaterDrop(){
		return 6f * (0.95f + (0.1f * UiManager.instance.U1_LEVEL));
	}
	public int GetEnemyCount(){
		return 7 + UiManager.instance.GAME_LEVEL * 3;
	}
	public float GetExtraZforSpawnEnemy(){
		return 1f;
	}

	public float GetEnemyMoveSpeed(){
		float totalSpeed = 1f;
		totalSpeed *= (0.95f + (0.003f * UiManager.instance.GAME_LEVEL));
		return totalSpeed;
	}

	public double fillWater(){
		// Refill grows 0.00025 per U3 level and stops at 0.01 from level 20.
		double value = 0.005 + 0.00025 * UiManager.instance.U3_LEVEL;
		value = Math.Min (value, 0.01f);
		return value;
	}

	public double spendWater(){
		// Cost shrinks 0.00025 per U2 level and bottoms out at 0.0025 from level 10.
		double value = 0.005 - 0.00025 * UiManager.instance.U2_LEVEL;
		value = Math.Max (value, 0.0025f);
		return value;
	}

}
