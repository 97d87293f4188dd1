// One test a job of the game, then the rules that the jobs rest on. Each test plays the scene that
// the console host loads, on the stand-in engine, whose state is shared: the tests run one at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit makes a new instance for each test, so the constructor gives every test an empty save file
/// and a fresh scene.
/// </summary>
public class GameTests
{
	List<GameObject> panels;
	static GameManager game { get { return GameManager.instance; } }
	static UiManager ui { get { return UiManager.instance; } }
	static InputManager input { get { return InputManager.instance; } }
	static float water { get { return ui.waterProcessImage.fillAmount; } }

	public GameTests()
	{
		// Without this, money and levels saved by an earlier test or run would carry into this
		// one.
		PlayerPrefs.DeleteAll();
		Restart();
	}

	void Restart()
	{
		// Clear must come first: Camera.main returns the first camera in the scene, which would
		// otherwise be the old scene's.
		Engine.Clear();
		panels = GameScene.Build();
		Engine.Frame();
	}

	string[] Hud() { return panels[0].GetComponents<Text>().Select(t => t.text).ToArray(); }

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Frame();
	}

	static void Press(KeyCode key)
	{
		Input.PressKey(key);
		Engine.Frame();
	}

	/// <summary>
	/// Only the first of the frames sees the button go down; NextFrame clears that, and the rest
	/// see it held.
	/// </summary>
	static void Hold(bool down, int frames)
	{
		Input.HoldMouseButton(down);
		Frames(frames);
	}

	// The walls take about 75 frames to leave the view; then a play spawns the level's people.
	static List<Enemy> Play()
	{
		Frames(80);
		ui.StartGame();
		return game.activeEnemyList.ToList();
	}

	static Enemy Person(float x, float z)
	{
		// Instantiate wakes the copy at once. Its Start and Update come with the next frame.
		return UnityEngine.Object.Instantiate(game.enemyPrefab, new Vector3(x, 0, z), Quaternion.identity).GetComponent<Enemy>();
	}

	static void Place(Enemy person, float x, float z)
	{
		person.transform.position = new Vector3(x, 0, z);
		Engine.Frame();
	}

	// Against the right wall, still partly in view.
	static void ToSide(Enemy person) { Place(person, game.rightWall.position.x - 0.3f, 0); }

	/// <summary>
	/// At z -5.7 the person, 0.5 deep, overlaps the barrier at z -6, also 0.5 deep, because 0.3 × 2
	/// = 0.6 &lt; 0.5 + 0.5.
	/// </summary>
	static void ToBarrier(Enemy person, int barrier) { Place(person, game.barriers[barrier].transform.position.x, -5.7f); }

	static void Win(List<Enemy> people)
	{
		foreach (var person in people)
			person.transform.position = game.rightWall.position;
		Engine.Frame();
	}

	[Fact]
	public void LaunchShowsTheLevelTheMoneyAndTheUpgrades()
	{
		// These values survive the Restart, as the hud then shows. Level 2 expects 13 people.
		ui.GAME_LEVEL = 2;
		ui.MONEY = 40;
		ui.U2_LEVEL = 3;
		Restart();
		Assert.Equal(new[] { "LEVEL 2", "0 / 13", "$40" }, Hud());
		Assert.True(ui.menuPanel.activeSelf);
		Assert.False(ui.gamePanel.activeSelf);
		// With $40, upgrade 1 at $10 lights green, while upgrade 2 at level 3 costs $66 and stays
		// grey.
		Assert.Equal(new[] { "lvl 1", "$10", "lvl 3", "$66" }, new[] { ui.u1_level_text.text, ui.u1_cost_text.text, ui.u2_level_text.text, ui.u2_cost_text.text });
		Assert.Equal("green button", ui.u1_Image.sprite.name);
		Assert.Equal("grey button", ui.u2_Image.sprite.name);
	}

	[Fact]
	public void WallsFitThePlayAreaAndOnlyThenCanPeopleSpawn()
	{
		ui.StartGame();
		Assert.Empty(game.activeEnemyList);
		Frames(40);
		// After 40 frames the right wall is already past the view's half-width of 4.5, yet
		// renderArea is still unset.
		Assert.True(game.rightWall.position.x > 4.5f);
		Assert.Equal(0f, game.renderArea.x);
		Frames(40);
		var upper = game.upperWall.position.z;
		Assert.True(upper > 8);
		// Once the walls settle, the area reaches one unit inside the right and upper walls.
		Assert.Equal(game.rightWall.position.x - 1, game.renderArea.x);
		Assert.Equal(upper - 1, game.renderArea.y);
		Frames(5);
		Assert.Equal(upper, game.upperWall.position.z);
	}

	[Fact]
	public void PlaySpawnsTheLevelsPeopleInsideTheArea()
	{
		var people = Play();
		Assert.Equal(10, people.Count);
		Assert.All(people, person =>
		{
			Assert.InRange(person.transform.position.x, -game.renderArea.x, game.renderArea.x);
			Assert.InRange(person.transform.position.z, 1.5f, game.renderArea.y + 1);
		});
		Assert.True(ui.gamePanel.activeSelf);
		Assert.False(ui.menuPanel.activeSelf);

		// With one person down, the S key swaps in ten new people and resets the score.
		ToSide(people[0]);
		Press(KeyCode.S);
		Assert.Equal(10, game.activeEnemyList.Count);
		Assert.Empty(game.activeEnemyList.Intersect(people));
		Assert.Equal("0 / 10", ui.scoreTxt.text);
	}

	[Fact]
	public void HoldingTheButtonFiresTowardTheCursorAndReleasingRefills()
	{
		Play();
		Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(3, 1, 0));
		Hold(true, 11);
		Assert.Equal(3f, input.imlec.position.x, 3);
		Assert.Equal((input.imlec.position - input.gun.position).normalized, input.gun.forward);
		// Holding for 11 frames takes 30 drops from the pool of 250 and lowers the water by 10
		// steps of 0.00475.
		Assert.Equal(250 - 30, input.waterDropsPool.Count);
		Assert.Equal(1 - 10 * 0.00475f, water, 1e-4);
		Hold(false, 1);
		// The release frame adds one refill step of 0.00525.
		Assert.Equal(1 - 10 * 0.00475f + 0.00525f, water, 1e-4);
	}

	[Fact]
	public void TheTankStaysFullAtRestAndPausesToRefillWhenLow()
	{
		Play();
		Frames(3);
		Assert.Equal(1f, water);
		Hold(true, 1);
		while (water > 0.05f)
			Engine.Frame();
		var low = water;
		var pool = input.waterDropsPool.Count;
		Frames(29);
		// Once low, the tank refills for 29 frames at 0.00525 a frame (about 0.15) even with the
		// button held, and the pool does not shrink. Three frames later, firing has lowered the
		// water again.
		Assert.Equal(low + 29 * 0.00525f, water, 1e-4);
		Assert.True(input.waterDropsPool.Count >= pool);
		Frames(3);
		Assert.True(water < low + 29 * 0.00525f);
	}

	[Fact]
	public void ADropPushesAPersonAlongItsPathAndGoesBackToThePool()
	{
		Frames(80);
		var person = Person(0, -3);
		// A resistance of 2 halves the push: 6.3 / 2 × 1/60 = 0.0525 along z, with no sideways
		// part for a straight shot.
		person.moveResistance = 2;
		input.SpawnWaterDrop().Spawn(new Vector3(0, 1, -4.5f), new Vector3(0, 0, 10));
		Frames(12);
		var velocity = person.GetComponent<Rigidbody>().velocity;
		Assert.Equal(0f, velocity.x);
		Assert.Equal(6.3f / 2 * Time.deltaTime, velocity.z, 5);
		Assert.Equal(250, input.waterDropsPool.Count);

		// The drop sent toward the right wall is also back in the pool after 12 frames.
		input.SpawnWaterDrop().Spawn(new Vector3(4, 1, 0), new Vector3(10, 0, 0));
		Frames(12);
		Assert.Equal(250, input.waterDropsPool.Count);
	}

	[Fact]
	public void PeopleWalkTowardTheBarriersAtTheLevelsSpeed()
	{
		ui.GAME_LEVEL = 10;
		var person = Person(0, 3);
		Frames(60);
		// At 60 frames of 1/60 s, the person walks for one second and should cover 0.6 × 0.98 =
		// 0.588 units toward -z.
		Assert.Equal(3 - 0.6f * 0.98f, person.transform.position.z, 3);
	}

	[Fact]
	public void EachPersonCountsOnceAndTheLastKillWins()
	{
		var people = Play();
		ToSide(people[0]);
		Assert.Equal("1 / 10", ui.scoreTxt.text);
		// At z 20 the person is far outside the view, which ends at z 8.
		Place(people[1], 0, 20);
		Assert.Equal("2 / 10", ui.scoreTxt.text);
		Place(people[2], game.rightWall.position.x, 0);
		Assert.Equal("3 / 10", ui.scoreTxt.text);
		Assert.False(ui.succedPanel.activeSelf);

		Win(people.Skip(3).ToList());
		Assert.True(ui.succedPanel.activeSelf);
		Assert.False(ui.gamePanel.activeSelf);
		Assert.Equal(new[] { "Level 1", "$10", "10/10 People" }, panels[3].GetComponents<Text>().Select(t => t.text));
		Assert.Equal("$10", ui.moneyText.text);
		Assert.Equal(10, ui.MONEY);
	}

	[Fact]
	public void APersonAtABarrierFreesItAndLosesTheRoundOnce()
	{
		var people = Play();
		ToSide(people[0]);
		// One kill before the loss pays $1 on the fail panel, and the freed barrier is pushed
		// toward -z.
		ToBarrier(people[1], 2);
		var barrier = game.barriers[2];
		Assert.True(ui.failPanel.activeSelf);
		Assert.Equal(new[] { "Level 1", "1/10 People", "$1" }, panels[4].GetComponents<Text>().Select(t => t.text));
		Assert.False(barrier.isKinematic);
		Assert.True(barrier.velocity.z < 0);

		// A second loss in the same round changes neither the score nor the money.
		ToSide(people[2]);
		ToBarrier(people[3], 4);
		Assert.Equal("1 / 10", ui.scoreTxt.text);
		Assert.Equal("$1", ui.moneyText.text);
		Assert.Equal("$1", ui.failEarnedMoneyText.text);
	}

	[Fact]
	public void TheRKeyClearsTheRound()
	{
		var people = Play();
		var start = game.barriers[0].transform.position;
		// At these pixels the aim falls on world x = (540/1080 - 0.5) × 9 = 0 and z = (1500/1920 -
		// 0.5) × 16 = 4.5.
		Input.mousePosition = new Vector3(540, 1500, 0);
		Hold(true, 6);
		Hold(false, 1);
		ToBarrier(people[0], 0);
		Frames(30);
		Press(KeyCode.R);
		Assert.Empty(game.activeEnemyList);
		Assert.All(people, person => Assert.False(person.isLive));
		var z = people[5].transform.position.z;
		Frames(2);
		Assert.Equal(z, people[5].transform.position.z);
		Assert.True(game.barriers[0].isKinematic);
		Assert.Equal(Vector3.zero, game.barriers[0].velocity);
		// The R key also puts the freed barrier back where it started and makes it kinematic
		// again.
		Assert.Equal(start, game.barriers[0].transform.position);
		Assert.Equal("0 / 10", ui.scoreTxt.text);
		Assert.Equal(1f, water);
	}

	[Fact]
	public void AnUpgradeTakesItsPriceOnlyWhenTheMoneyCoversIt()
	{
		// The M key gives $500. Upgrade 1 then costs $10, leaving $490.
		Press(KeyCode.M);
		Assert.Equal("$500", ui.moneyText.text);
		ui.upgradeClicked(1);
		Assert.Equal("lvl 2", ui.u1_level_text.text);
		Assert.Equal("$32", ui.u1_cost_text.text);
		Assert.Equal("$490", ui.moneyText.text);
		Assert.Equal(490, ui.MONEY);
	}

	[Fact]
	public void PricesFollowTheTableAndAButtonLightsUpAtThePrice()
	{
		// ToString("N0") uses the current culture's group separator, for example "1,600" in
		// English.
		var prices = new[] { 10, 32, 66, 134, 230, 384, 574, 848, 1170, 1600, 2054 };
		for (int level = 1; level <= prices.Length; level++)
		{
			ui.U3_LEVEL = level;
			ui.checkForButtonStatus();
			Assert.Equal("$" + prices[level - 1].ToString("N0"), ui.u3_cost_text.text);
		}
		// The $10 exactly covers upgrade 1, which leaves $0, so the next upgrade at $10 is
		// refused.
		ui.earnMoney(10);
		Assert.Equal("green button", ui.u1_Image.sprite.name);
		ui.upgradeClicked(1);
		Assert.Equal(2, ui.U1_LEVEL);
		Assert.Equal("$0", ui.moneyText.text);
		ui.upgradeClicked(2);
		Assert.Equal(1, ui.U2_LEVEL);
	}

	[Fact]
	public void NextRaisesTheLevelAndTheNextPlaySpawnsThreeMore()
	{
		Win(Play());
		GameScene.Next();
		Assert.False(ui.succedPanel.activeSelf);
		Assert.True(ui.menuPanel.activeSelf);
		Assert.Equal("LEVEL 2", ui.levelText.text);
		ui.StartGame();
		Assert.Equal(13, game.activeEnemyList.Count);
		Assert.Equal("0 / 13", ui.scoreTxt.text);
	}

	[Fact]
	public void MoneyAndLevelsOutliveARestartUntilTheDKey()
	{
		Press(KeyCode.M);
		// Upgrade 4 costs $10, and both the level and the $490 survive the Restart until the D key
		// wipes them.
		ui.upgradeClicked(4);
		ui.upgradeGameLevel();
		Restart();
		Assert.Equal(new[] { "LEVEL 2", "0 / 13", "$490" }, Hud());
		Assert.Equal("lvl 2", ui.u4_level_text.text);
		Press(KeyCode.D);
		Restart();
		Assert.Equal(new[] { "LEVEL 1", "0 / 10", "$0" }, Hud());
		Assert.Equal("lvl 1", ui.u4_level_text.text);
	}

	[Fact]
	public void ARestartHoursLaterOffersTheIdlePrizeByTheFourthUpgrade()
	{
		ui.U4_LEVEL = 2;
		// Two hours away at upgrade 4 level 2 offers $34, and the double button stays off.
		ui.LastOpenDate = DateTime.Now.AddHours(-2);
		Restart();
		Frames(25);
		Assert.True(ui.idlePrizePanel.activeSelf);
		Assert.Equal("$34", ui.idlePrizeText.text);
		Assert.False(ui.doubleIdlePrizeButton.interactable);
		ui.idlePrizeEarned(1);
		Assert.False(ui.idlePrizePanel.activeSelf);
		Assert.Equal("$34", ui.moneyText.text);
		Engine.SendAll("OnApplicationQuit");
		Assert.True(DateTime.Now - ui.LastOpenDate < TimeSpan.FromMinutes(1));
	}

	[Fact]
	public void TheIdlePrizeNeedsFiveSecondsAndTenDollarsAndStopsAtADay()
	{
		// Level 40 would pay over $10 for 3 s; level 1 pays $8.25 for an hour and $198 for a day.
		foreach (var (away, level, prize) in new[] { (TimeSpan.FromSeconds(3), 40, null), (TimeSpan.FromHours(1), 1, null), (TimeSpan.FromDays(3), 1, "$198") })
		{
			// The first two cases offer nothing, while three days pay what one day does.
			ui.U4_LEVEL = level;
			ui.LastOpenDate = DateTime.Now - away;
			Restart();
			Frames(25);
			Assert.Equal(prize != null, ui.idlePrizePanel.activeSelf);
			if (prize != null)
				Assert.Equal(prize, ui.idlePrizeText.text);
		}
		// Unclaimed, the old date stays so the prize keeps growing; a first run saves it on pause.
		Engine.SendAll("OnApplicationPause", true);
		Assert.True(DateTime.Now - ui.LastOpenDate > TimeSpan.FromDays(2));
		// With no saved date there is no prize, and a pause then stores the current time.
		PlayerPrefs.DeleteAll();
		Restart();
		Frames(25);
		Assert.False(ui.idlePrizePanel.activeSelf);
		Engine.SendAll("OnApplicationPause", true);
		Assert.True(DateTime.Now - ui.LastOpenDate < TimeSpan.FromMinutes(1));
	}

	[Fact]
	public void OutcomesCountOnlyWhileARoundIsOn()
	{
		Frames(80);
		var away = Person(0, 3);
		Engine.Frame();
		// Outside a round, a person leaving the view stays live and a side kill adds nothing to
		// the score.
		Place(away, 0, 20);
		Assert.True(away.isLive);
		ToSide(Person(0, 3));
		Assert.Equal("0 / 10", ui.scoreTxt.text);

		Win(Play());
		// After a win, a person reaching a barrier neither fails the round nor changes the money.
		ToBarrier(Person(0, 0), 1);
		Assert.False(ui.failPanel.activeSelf);
		Assert.Equal("$10", ui.moneyText.text);
	}
}
