// The scene that the engine would load, built in code: the managers, the walls that fit the play
// area, the barriers, the gun, the prefabs and the UI, with the scripts' public fields filled.
// The console host and the tests both load it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Creates each object through Add, which names, tags and places it and hands it to Engine, then
/// fills the public fields of GameManager, InputManager and UiManager before any of their scripts
/// has woken. The caller runs Engine.Frame after Build to wake them. The enemy and water-drop
/// prefabs stay out of the scene and reach it only as copies. Build returns the six UI objects in a
/// fixed order, which Program.Show prints and the tests index: hud first, success fourth, fail
/// fifth.
/// </summary>
public static class GameScene
{
	// Builds the scene into the engine and returns the UI panels in the order they are shown.
	public static List<GameObject> Build()
	{
		// The camera sits 10 units above the origin. 1080/9 and 1920/16 both give 120 pixels per
		// world unit, so neither axis is stretched.
		var camera = Add("camera", 0, 10, 0).AddComponent<Camera>();
		camera.pixelWidth = 1080;
		camera.pixelHeight = 1920;
		camera.viewSize = new Vector2(9, 16);

		// These scripts stay asleep until the next Engine.Frame, so every field set below is in
		// place before their Awake or Start reads it.
		var game = Add("game manager").AddComponent<GameManager>();
		var input = Add("input manager").AddComponent<InputManager>();
		var ui = Add("ui manager").AddComponent<UiManager>();
		Add("upgrade parameters").AddComponent<UpgradeParameters>();

		// The walls start at x = ±2 and z = 2, inside the view. The tests show the right and upper
		// ones out at the view's edge within about 80 frames. The left wall is kept in no field.
		Wall("left wall", RenderSides.left, -2, 0, 0.2f, 20, "Side");
		game.rightWall = Wall("right wall", RenderSides.right, 2, 0, 0.2f, 20, "Side");
		game.upperWall = Wall("upper wall", RenderSides.upper, 0, 2, 20, 0.2f, "Untagged");
		// The catchers at z = ±10, one unit deep, lie beyond the view. The view spans z from -8 to
		// 8, which is 16 units about the camera at z 0.
		Box(Add("top catcher", 0, 0, 10, "Side"), 20, 4, 1);
		Box(Add("bottom catcher", 0, 0, -10, "Side"), 20, 4, 1);

		game.barriers = new List<Rigidbody>();
		for (int i = 0; i < 6; i++)
		{
			// For i from 0 to 5 this gives x = -3.75, -2.25, -0.75, 0.75, 2.25 and 3.75. Each
			// barrier is 1.4 wide, so neighbours leave a 0.1 gap.
			var barrier = Add("barrier", -3.75f + 1.5f * i, 0, -6, "Bariyer");
			Box(barrier, 1.4f, 4, 0.5f);
			game.barriers.Add(barrier.AddComponent<Rigidbody>());
			// Kinematic bodies are not moved by the engine's physics, and a pair of them never
			// reports contact. The tests show a barrier made non-kinematic once a person reaches
			// it.
			game.barriers[i].isKinematic = true;
		}
		game.activeEnemyList = new List<Enemy>();

		input.gun = Add("gun", 0, 1, -7).transform;
		input.spawnPoint = Add("spawn point", 0, 1, -6.5f).transform;
		input.imlec = Add("aim marker", 0, 1, 0).transform;

		// Made with new GameObject rather than Add, the prefabs never join the scene, so they get
		// no Awake, Update or physics; Instantiate copies them into it.
		game.enemyPrefab = new GameObject("person") { tag = "Enemy" };
		game.enemyPrefab.AddComponent<Rigidbody>();
		Box(game.enemyPrefab, 0.5f, 2.5f, 0.5f);
		game.enemyPrefab.AddComponent<Enemy>();
		input.waterDropPrefab = new GameObject("water drop");
		input.waterDropPrefab.AddComponent<Rigidbody>();
		// As a trigger, the drop gets OnTriggerEnter instead of OnCollisionEnter when it touches a
		// box.
		Box(input.waterDropPrefab, 0.2f, 0.2f, 0.2f).isTrigger = true;
		input.waterDropPrefab.AddComponent<WaterDrop>();

		// Blank placeholders for the upgrade buttons' art, named for their look.
		ui.buttonEnableImage = new Sprite { name = "green button" };
		ui.buttonDisableImage = new Sprite { name = "grey button" };

		// The hud's Texts are added as level, score and money, and GetComponents returns them in
		// that order for the tests' Hud.
		var hud = Add("hud");
		ui.levelText = Text(hud);
		ui.scoreTxt = Text(hud);
		ui.moneyText = Text(hud);
		ui.menuPanel = Add("menu");
		// Each upgrade puts a name label, a button image, a level text and a cost text onto the
		// one menu object, in that order.
		Upgrade(ui.menuPanel, "1 power", out ui.u1_Image, out ui.u1_level_text, out ui.u1_cost_text);
		Upgrade(ui.menuPanel, "2 tank", out ui.u2_Image, out ui.u2_level_text, out ui.u2_cost_text);
		Upgrade(ui.menuPanel, "3 refill", out ui.u3_Image, out ui.u3_level_text, out ui.u3_cost_text);
		Upgrade(ui.menuPanel, "4 idle", out ui.u4_Image, out ui.u4_level_text, out ui.u4_cost_text);
		ui.gamePanel = Add("game");
		// This Image has no sprite, so Program shows it as a fill percentage.
		ui.waterProcessImage = ui.gamePanel.AddComponent<Image>();
		// Panel makes the success, fail and idle-prize objects start hidden. The hud, menu and
		// game objects start active, and the scripts decide which of them to show.
		ui.succedPanel = Panel("success");
		ui.completedLvlTxt = Text(ui.succedPanel);
		ui.earnedMoneyTxt = Text(ui.succedPanel);
		ui.killedPersonSuccesTxt = Text(ui.succedPanel);
		// The fail Texts run level, people, money, unlike the success panel's level, money,
		// people. The tests compare both lists in this order.
		ui.failPanel = Panel("fail");
		ui.failLeveltxt = Text(ui.failPanel);
		ui.killedPersonFailtxt = Text(ui.failPanel);
		ui.failEarnedMoneyText = Text(ui.failPanel);
		ui.idlePrizePanel = Panel("idle prize");
		ui.idlePrizeText = Text(ui.idlePrizePanel);
		ui.doubleIdlePrizeButton = ui.idlePrizePanel.AddComponent<Button>();
		return new List<GameObject> { hud, ui.menuPanel, ui.gamePanel, ui.succedPanel, ui.failPanel, ui.idlePrizePanel };
	}

	// The success panel's next button.
	public static void Next()
	{
		// The tests show the menu back and "LEVEL 2" on the hud after this call.
		UiManager.instance.succedPanel.SetActive(false);
		UiManager.instance.upgradeGameLevel();
		UiManager.instance.GameOver();
	}

	// The fail panel's retry button.
	public static void Retry()
	{
		UiManager.instance.failPanel.SetActive(false);
		UiManager.instance.GameOver();
	}

	/// <summary>
	/// The tag is set before Engine.Add, so scripts never see the object untagged; it defaults to
	/// "Untagged".
	/// </summary>
	static GameObject Add(string name, float x = 0, float y = 0, float z = 0, string tag = "Untagged")
	{
		var obj = new GameObject(name) { tag = tag };
		obj.transform.position = new Vector3(x, y, z);
		Engine.Add(obj);
		return obj;
	}

	static GameObject Panel(string name)
	{
		var panel = Add(name);
		panel.SetActive(false);
		return panel;
	}

	/// <summary>
	/// Box returns the collider so that a caller can go on to set isTrigger, as the water drop
	/// does.
	/// </summary>
	static Collider Box(GameObject obj, float x, float y, float z)
	{
		var box = obj.AddComponent<Collider>();
		box.size = new Vector3(x, y, z);
		return box;
	}

	/// <summary>
	/// Every wall is 4 high. Width runs along x and depth along z.
	/// </summary>
	static Transform Wall(string name, RenderSides side, float x, float z, float width, float depth, string tag)
	{
		var wall = Add(name, x, 0, z, tag);
		Box(wall, width, 4, depth);
		wall.AddComponent<RenderArea>().side = side;
		return wall.transform;
	}

	static Text Text(GameObject panel, string text = "")
	{
		var label = panel.AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// The out parameters let Build write straight into UiManager's fields.
	/// </summary>
	static void Upgrade(GameObject menu, string name, out Image button, out Text level, out Text cost)
	{
		Text(menu, name);
		button = menu.AddComponent<Image>();
		level = Text(menu);
		cost = Text(menu);
	}
}
