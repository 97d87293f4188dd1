/*
 * Runs the menu, in-game, success, fail and idle-prize panels and owns the player's money and
 * upgrade levels. Money lives in the money field and is written to PlayerPrefs as MONEY by
 * checkForButtonStatus, which every money change goes through to also refresh the balance, level
 * texts, prices and button sprites; levels read and write PlayerPrefs directly. On start it
 * schedules an idle-prize check that pays for time since the last saved open date, and pause or
 * quit stamps that date.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiManager : MonoBehaviour {
	public GameObject menuPanel;
	public GameObject gamePanel;
	public Text moneyText;
	public Text levelText;
	public Text scoreTxt;
	public Image waterProcessImage;

	public static UiManager instance;
	bool isLastRewardCollected = false;
	bool isUIManagerInitialized = false;
	// Use this for initialization
	void Awake () {
		instance = this;

	}
	void Start () {
		// The in-memory balance is loaded once here; later changes go to this field and are
		// persisted by checkForButtonStatus.
		money = MONEY;
		levelText.text = "LEVEL " + GAME_LEVEL;
		scoreTxt.text = "0 / " + UpgradeParameters.instance.GetEnemyCount();
		menuPanel.SetActive (true);
		gamePanel.SetActive (false);
		updateMoneyText ();
		checkForButtonStatus ();
		Invoke ("calculateIdlePrize", 0.4f);
		isUIManagerInitialized = true;
	}

	public void StartGame(){
		scoreTxt.text = "0 / " + UpgradeParameters.instance.GetEnemyCount();
		GameManager.instance.StartLevel ();
		menuPanel.SetActive (false);
		gamePanel.SetActive (true);
	}
	public void GameOver(){
		menuPanel.SetActive (true);
		gamePanel.SetActive (false);
	}

	public void WriteScore(int killedCount){
		if (scoreTxt != null) {
			scoreTxt.text = killedCount + " / " + UpgradeParameters.instance.GetEnemyCount ();
		}
	}

	public void upgradeGameLevel(){
		GAME_LEVEL ++;
		levelText.text = "LEVEL " + GAME_LEVEL;
	}


	//Success Panel
	public Text completedLvlTxt;
	public Text earnedMoneyTxt;
	public Text killedPersonSuccesTxt;
	public GameObject succedPanel;
	public void Success(int killedCount){
		if (completedLvlTxt == null || earnedMoneyTxt == null || killedPersonSuccesTxt == null)
			return;
		completedLvlTxt.text = "Level " + GAME_LEVEL;
		earnedMoneyTxt.text = "$" + killedCount;
		killedPersonSuccesTxt.text = killedCount.ToString() + "/" + killedCount.ToString() + " People";
		earnMoney (killedCount);
		succedPanel.SetActive (true);
		gamePanel.SetActive (false);
	}

	//Fail Panel
	public Text failLeveltxt;
	public Text killedPersonFailtxt;
	public Text failEarnedMoneyText;
	public GameObject failPanel;
	public void Fail(int killedCount){
		failLeveltxt.text = "Level " + GAME_LEVEL;
		killedPersonFailtxt.text = killedCount.ToString() + "/" + UpgradeParameters.instance.GetEnemyCount().ToString() + " People";
		failEarnedMoneyText.text = "$" + killedCount;
		earnMoney (killedCount);
		failPanel.SetActive (true);
		gamePanel.SetActive (false);
	}

	void Update () {
		// M adds 500 to the balance; D clears every PlayerPrefs key, though the cached money is
		// written back on the next checkForButtonStatus.
		if (Input.GetKeyDown (KeyCode.M)) {
			earnMoney (500);
		}
		if (Input.GetKeyDown (KeyCode.D)) {
			PlayerPrefs.DeleteAll();
		}

		
	}

	public void updateWaterPercentage(double amount){
		waterProcessImage.fillAmount = (float)amount;
	}

	//Upgrade Parameters GUI START

	public Sprite buttonEnableImage;
	public Sprite buttonDisableImage;

	public Image u1_Image;
	public Image u2_Image;
	public Image u3_Image;
	public Image u4_Image;

	public Text u1_level_text;
	public Text u2_level_text;
	public Text u3_level_text;
	public Text u4_level_text;

	public Text u1_cost_text;
	public Text u2_cost_text;
	public Text u3_cost_text;
	public Text u4_cost_text;

	public double MONEY{
		set{
			// Stored as a truncated string, so 12.9 is saved as 12; a missing key reads as 0.
			PlayerPrefs.SetString ("MONEY", Math.Truncate(value).ToString());
		}

		get{return double.Parse(PlayerPrefs.GetString ("MONEY", "0"));}
	}

	public int GAME_LEVEL{
		set{
			PlayerPrefs.SetInt ("GAME_LEVEL", value);
		}

		// Each level property defaults to 1 when its key was never saved.
		get{return PlayerPrefs.GetInt ("GAME_LEVEL", 1);}
	}

	public int U1_LEVEL{
		set{
			PlayerPrefs.SetInt ("U1_LEVEL", value);
		}

		get{return PlayerPrefs.GetInt ("U1_LEVEL", 1);}
	}
	public int U2_LEVEL{
		set{
			PlayerPrefs.SetInt ("U2_LEVEL", value);
		}

		get{return PlayerPrefs.GetInt ("U2_LEVEL", 1);}
	}
	public int U3_LEVEL{
		set{
			PlayerPrefs.SetInt ("U3_LEVEL", value);
		}

		get{return PlayerPrefs.GetInt ("U3_LEVEL", 1);}
	}
	public int U4_LEVEL{
		set{
			PlayerPrefs.SetInt ("U4_LEVEL", value);
		}

		get{return PlayerPrefs.GetInt ("U4_LEVEL", 1);}
	}
	double money;
	/// <summary>
	/// Adds to the in-memory balance, then persists and redraws through checkForButtonStatus.
	/// </summary>
	public void earnMoney(double amount){
		
		money += amount;
		checkForButtonStatus ();
	}
	public void updateMoneyText(){
		moneyText.text = "$" + money.ToString ("N0");
	}

	public DateTime LastOpenDate{
		get
		{
			DateTime result = DateTime.MinValue;
			// A missing key yields MinValue's own string, and an unparsable one also falls back to
			// MinValue, which callers treat as never saved.
			if(DateTime.TryParse(PlayerPrefs.GetString("LastOpenDate", DateTime.MinValue.ToString()), out result))
				return result;
			return DateTime.MinValue;
		}
		set{
			PlayerPrefs.SetString ("LastOpenDate", value.ToString());
		}
	}
	public void checkForButtonStatus(){
		updateMoneyText ();
		MONEY = money;

		u1_level_text.text = "lvl " + U1_LEVEL;
		u2_level_text.text = "lvl " + U2_LEVEL;
		u3_level_text.text = "lvl " + U3_LEVEL;
		u4_level_text.text = "lvl " + U4_LEVEL;

		u1_cost_text.text = "$" + getUpgradePrice (1).ToString("N0");
		u2_cost_text.text = "$" + getUpgradePrice (2).ToString("N0");
		u3_cost_text.text = "$" + getUpgradePrice (3).ToString("N0");
		u4_cost_text.text = "$" + getUpgradePrice (4).ToString("N0");

		// A button shows the enabled sprite only when the balance covers its current price.
		u1_Image.sprite = money >= getUpgradePrice (1) ? buttonEnableImage : buttonDisableImage;
		u2_Image.sprite = money >= getUpgradePrice (2) ? buttonEnableImage : buttonDisableImage;
		u3_Image.sprite = money >= getUpgradePrice (3) ? buttonEnableImage : buttonDisableImage;
		u4_Image.sprite = money >= getUpgradePrice (4) ? buttonEnableImage : buttonDisableImage;
	}

	/// <summary>
	/// Table lookup for U4 levels 1 to 9; above that the curve grows about 15% per level, e.g.
	/// level 10 gives 7072 × e^0.1417 ≈ 8148.
	/// </summary>
	double get24HourIdlePrize(){

		if (U4_LEVEL == 1)
			return 198;
		if (U4_LEVEL == 2)
			return 408;
		if (U4_LEVEL == 3)
			return 690;
		if (U4_LEVEL == 4)
			return 1152;
		if (U4_LEVEL == 5)
			return 1722;
		if (U4_LEVEL == 6)
			return 2544;
		if (U4_LEVEL == 7)
			return 3510;
		if (U4_LEVEL == 8)
			return 4800;
		if (U4_LEVEL == 9)
			return 6270;
			
		return 7072 * Math.Exp((U4_LEVEL - 9) * 0.1417);
	}

	public void upgradeClicked(int upgrade_id){
		// Price is taken before the level changes; unknown ids do nothing, and a purchase needs a
		// balance at least equal to the price.
		double upgradePrice = getUpgradePrice (upgrade_id);
		switch (upgrade_id) {
		case 1:
			if (money >= upgradePrice) {
				money -= upgradePrice;
				U1_LEVEL ++;
				checkForButtonStatus ();
			}
			break;
		case 2:
			if (money >= upgradePrice) {
				money -= upgradePrice;
				U2_LEVEL ++;
				checkForButtonStatus ();
			}
			break;
		case 3:
			if (money >= upgradePrice) {
				money -= upgradePrice;
				U3_LEVEL ++;
				checkForButtonStatus ();
			}
			break;
		case 4:
			if (money >= upgradePrice) {
				money -= upgradePrice;
				U4_LEVEL ++;
				checkForButtonStatus ();
			}
			break;
		}
	}
	double getUpgradePrice(int upgrade_id){
		// Ids outside 1 to 4 fall back to the U1 level.
		int levelOfUpgrade = U1_LEVEL;
		if (upgrade_id == 1)
			levelOfUpgrade = U1_LEVEL;
		else if (upgrade_id == 2)
			levelOfUpgrade = U2_LEVEL;
		else if (upgrade_id == 3)
			levelOfUpgrade = U3_LEVEL;
		else if (upgrade_id == 4)
			levelOfUpgrade = U4_LEVEL;
		
		if (levelOfUpgrade == 1)
			return 10;
		if (levelOfUpgrade == 2)
			return 32;
		if (levelOfUpgrade == 3)
			return 66;
		if (levelOfUpgrade == 4)
			return 134;
		if (levelOfUpgrade == 5)
			return 230;
		if (levelOfUpgrade == 6)
			return 384;
		if (levelOfUpgrade == 7)
			return 574;
		if (levelOfUpgrade == 8)
			return 848;
		if (levelOfUpgrade == 9)
			return 1170;
		if (levelOfUpgrade == 10)
			return 1600;

		// Past level 10 prices follow an exponential curve, e.g. level 11 costs 1500 × e^0.3142 ≈
		// 2054.
		return 1500 * Math.Exp (0.1571 * (levelOfUpgrade - 9));
	}

	//Upgrade Parameters GUI END

	double shownIdlePrize;

	public GameObject idlePrizePanel;
	public Text idlePrizeText;
	void calculateIdlePrize(){
		// MinValue means no open date was ever saved, so the first launch pays nothing.
		if (LastOpenDate == DateTime.MinValue) {
			return;
		}
		var now = DateTime.Now;
		double totalPassedSeconds = (now - LastOpenDate).TotalSeconds;
		Debug.Log(" $$$ totalPassedSeconds  " + totalPassedSeconds );
		// Gaps under 5 s pay nothing; longer ones are capped at one day and paid pro rata, e.g. 12
		// hours at U4 level 3 gives 0.5 × 690 = 345, and the panel appears only for 10 or more.
		if (totalPassedSeconds < 5)
			return;
		
		if (totalPassedSeconds >= 86400)//a day
			totalPassedSeconds = 86400;
		
		var amount = totalPassedSeconds / 86400 * get24HourIdlePrize ();
		if (amount >= 10) {
			showIdlePrizePanel (amount);
		}

	}
	public Button doubleIdlePrizeButton;

	public void showIdlePrizePanel(double amount){
		shownIdlePrize = amount;
		idlePrizeText.text = "$" + Math.Truncate(amount).ToString("N0");
		// The double-prize button starts non-interactable each time the panel opens.
		doubleIdlePrizeButton.interactable = false;
		idlePrizePanel.SetActive (true);
	}
	public void idlePrizeEarned(int multiplier){
		isLastRewardCollected = true;
		// The multiplier scales the shown prize, e.g. 2 doubles it; the prize is then cleared, so
		// a repeated call pays 0.
		earnMoney (shownIdlePrize * multiplier);
		shownIdlePrize = 0;
		idlePrizePanel.SetActive (false);
	}



	public void saveLastState(){
		// Does nothing before Start has run.
		if (!isUIManagerInitialized)
			return;
		
		// The date moves to now only once a prize was collected this session or none was ever
		// saved; otherwise the old date stays, so uncollected idle time keeps accruing up to the
		// one-day cap.
		if(isLastRewardCollected || LastOpenDate.Equals(DateTime.MinValue))
			LastOpenDate = DateTime.Now;		
	}

	void OnApplicationQuit() {
		saveLastState ();
	}
	void OnApplicationPause (bool pauseStatus){
		// Only the transition into pause saves; resuming does not.
		if (pauseStatus) {
			saveLastState ();
		}
	}

}
