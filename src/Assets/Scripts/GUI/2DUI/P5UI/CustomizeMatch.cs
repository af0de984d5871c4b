/*
 * Runs a custom-match setup panel with five option groups: type, number of games, time limit,
 * rule, and a seven-tier stake. Each option is stored as an index, and the button at that index
 * gets the "on" sprite while the rest get "off". OnEnable resets every choice whenever the panel
 * is shown, and Start binds each button to its setter with a fixed index. Confirm checks the saved
 * coin balance against the chosen stake tier before it prepares multiplayer and creates the game.
 * The static Mode is written elsewhere (CheatRoomList sets it to 1) and becomes the base of the
 * mode flags Confirm sends.
 */
using UnityEngine;
using ZalladexConnection;
using GameSecurity;
using ZallaDexLogin;

public class CustomizeMatch : MBehaviour
{
    /// <summary>
    /// Shared by all instances. A value of 1 makes Confirm set godMode 3 and switch to multi, and
    /// Confirm later adds bit 2 to it for rule 1.
    /// </summary>
    public static int Mode = 0;
    private int numGame = 1;
    private int timeLimit = 1;
    private int rule = 1;
    private int type = 0;
    private int m_setTaiDei = 0;

	public ButtonGeneric[] typeButtons = new ButtonGeneric[2];
	public ButtonGeneric[] numGameButtons = new ButtonGeneric[3];
	public ButtonGeneric[] timeLimitButtons = new ButtonGeneric[3];
	public ButtonGeneric[] ruleButtons = new ButtonGeneric[2];
	/// <summary>
	/// Element i of each array stands for value i. The setters loop over Length, but Start binds
	/// fixed indices, so this array needs at least 7 elements and the others need their declared
	/// sizes.
	/// </summary>
	public ButtonGeneric[] m_setTaiDeiButtons = new ButtonGeneric[7];
	/// <summary>
	/// One label per stake tier 0..6. SetTaiDei turns on only the one whose threshold the balance
	/// misses, together with gotoshop.
	/// </summary>
	public UILabel lable0, lable1000, lable5000, lable10000, lable20000, lable100000, lable300000;
	public GameObject gotoshop;

    private static string ON = "SetBtn_On";
    private static string OFF = "SetBtn_Off";

    /// <summary>
    /// Runs on every enable, so earlier choices are discarded. Afterwards type 0, numGame 0,
    /// timeLimit 1, rule 1 and tier 0 are set, and tier 0 already shows gotoshop if coin is 0 or
    /// less.
    /// </summary>
    void OnEnable()
    {
        SetType(0);
        SetNumGame(0);
        SetTimeLimit(1);
        SetRule(1);
        SetTaiDei(0);
    }

    void Start()
    {
        typeButtons[0].SetTrigger(delegate() { SetType(0); });
        typeButtons[1].SetTrigger(delegate() { SetType(1); });
        numGameButtons[0].SetTrigger(delegate() { SetNumGame(0); });
        numGameButtons[1].SetTrigger(delegate() { SetNumGame(1); });
        numGameButtons[2].SetTrigger(delegate() { SetNumGame(2); });
        timeLimitButtons[0].SetTrigger(delegate() { SetTimeLimit(0); });
        timeLimitButtons[1].SetTrigger(delegate() { SetTimeLimit(1); });
        timeLimitButtons[2].SetTrigger(delegate() { SetTimeLimit(2); });
        ruleButtons[0].SetTrigger(delegate() { SetRule(0); });
        ruleButtons[1].SetTrigger(delegate() { SetRule(1); });
		m_setTaiDeiButtons[0].SetTrigger(delegate() { SetTaiDei(0); });
		m_setTaiDeiButtons[1].SetTrigger(delegate() { SetTaiDei(1); });
		m_setTaiDeiButtons[2].SetTrigger(delegate() { SetTaiDei(2); });
		m_setTaiDeiButtons[3].SetTrigger(delegate() { SetTaiDei(3); });
		m_setTaiDeiButtons[4].SetTrigger(delegate() { SetTaiDei(4); });
		m_setTaiDeiButtons[5].SetTrigger(delegate() { SetTaiDei(5); });
		m_setTaiDeiButtons[6].SetTrigger(delegate() { SetTaiDei(6); });
    }

    /// <summary>
    /// The setters below share one pattern: store the index, then restyle the group. An index
    /// outside the array leaves every button "off".
    /// </summary>
    void SetType(int _type)
	{
		type = _type;
		for (int i = 0; i < typeButtons.Length; i++) {
			typeButtons[i].SetSprite(i == type? ON : OFF);
		}
    }

	void SetNumGame(int _numGame)
	{
        numGame = _numGame;
		for (int i = 0; i < numGameButtons.Length; i++) {
			numGameButtons[i].SetSprite(i == numGame? ON : OFF);
		}
    }

	void SetTimeLimit(int _timeLimit)
	{
        timeLimit = _timeLimit;
		for (int i = 0; i < timeLimitButtons.Length; i++) {
			timeLimitButtons[i].SetSprite(i == timeLimit? ON : OFF);
		}
	}

	void SetRule(int _rule)
	{
        rule = _rule;
		for (int i = 0; i < ruleButtons.Length; i++) {
			ruleButtons[i].SetSprite(i == rule? ON : OFF);
		}
	}

	/// <summary>
	/// Thresholds are tier 0: coin above 0, 1: 1000, 2: 5000, 3: 10000, 4: 20000, 5: 100000, 6:
	/// 300000. Example: coin 3000 with tier 2 gives 3000 &lt; 5000, so gotoshop and lable5000 show.
	/// When the balance is enough, nothing here hides gotoshop or the labels.
	/// </summary>
	void SetTaiDei(int _taidei){
   		m_setTaiDei = _taidei;

		// Tier 0 alone uses <= 0, so any positive balance passes it.
		if(m_setTaiDei == 0 && MjSave.instance.coin <= 0){
			gotoshop.SetActive(true);
			lable0.SetActive(true);
			lable1000.SetActive(false);
			lable5000.SetActive(false);
			lable10000.SetActive(false);
			lable20000.SetActive(false);
			lable100000.SetActive(false);
			lable300000.SetActive(false);
		}
		if(m_setTaiDei == 1 && MjSave.instance.coin < 1000){
			gotoshop.SetActive(true);
			lable0.SetActive(false);
			lable1000.SetActive(true);
			lable5000.SetActive(false);
			lable10000.SetActive(false);
			lable20000.SetActive(false);
			lable100000.SetActive(false);
			lable300000.SetActive(false);
		}
		if(m_setTaiDei == 2 && MjSave.instance.coin < 5000){
			gotoshop.SetActive(true);
			lable0.SetActive(false);
			lable1000.SetActive(false);
			lable5000.SetActive(true);
			lable10000.SetActive(false);
			lable20000.SetActive(false);
			lable100000.SetActive(false);
			lable300000.SetActive(false);
		}
		if(m_setTaiDei == 3 && MjSave.instance.coin < 10000){
			gotoshop.SetActive(true);
			lable0.SetActive(false);
			lable1000.SetActive(false);
			lable5000.SetActive(false);
			lable10000.SetActive(true);
			lable20000.SetActive(false);
			lable100000.SetActive(false);
			lable300000.SetActive(false);
		}
		if(m_setTaiDei == 4 && MjSave.instance.coin < 20000){
			gotoshop.SetActive(true);
			lable0.SetActive(false);
			lable1000.SetActive(false);
			lable5000.SetActive(false);
			lable10000.SetActive(false);
			lable20000.SetActive(true);
			lable100000.SetActive(false);
			lable300000.SetActive(false);
		}
		if(m_setTaiDei == 5 && MjSave.instance.coin < 100000){
			gotoshop.SetActive(true);
			lable0.SetActive(false);
			lable1000.SetActive(false);
			lable5000.SetActive(false);
			lable10000.SetActive(false);
			lable20000.SetActive(false);
			lable100000.SetActive(true);
			lable300000.SetActive(false);
		}
		if(m_setTaiDei == 6 && MjSave.instance.coin < 300000){
			gotoshop.SetActive(true);
			lable0.SetActive(false);
			lable1000.SetActive(false);
			lable5000.SetActive(false);
			lable10000.SetActive(false);
			lable20000.SetActive(false);
			lable100000.SetActive(false);
			lable300000.SetActive(true);
		}

		for (int i = 0; i < m_setTaiDeiButtons.Length; i++) {
			m_setTaiDeiButtons[i].SetSprite(i == m_setTaiDei? ON : OFF);
		}
	}

    public void Confirm() {
        // 付不起選的台底時只顯示去商店
        gotoshop.SetActive(false);
        // SetTaiDei can only switch gotoshop on, so clearing it first makes activeSelf reflect
        // this check alone.
        SetTaiDei(m_setTaiDei);
        if (gotoshop.activeSelf)
            return;
        // Reached only when the chosen tier is affordable; hides this panel before the game is set
        // up.
        SetActive(false);

        MjGameControl.PrepareMultiplayer(GameMode.CustomMatch);
        if (CustomizeMatch.Mode  == 1) {
            MainHall.godMode = 3;
            MjGameControl.instance.cheatControl.SwitchToMulti();
        }

        int mode = CustomizeMatch.Mode;

        // Rule 1 adds bit 2, e.g. Mode 1 becomes 1 | 2 = 3. CheatRoomItem tests this same bit on a
        // listed room's mode.
        if (rule == 1) {
            mode = mode | 2;
        }
		Debug.Log ("deCost test : coin " + MjConfig.PointValue(P5UI_301_InTime.estage) * 3);
		// The option indices are passed as they are, not converted to counts or seconds; the stake
		// tier is not passed here.
		MjGameControl.instance.CreateGame(type, numGame, timeLimit, mode);
    }

	private void onCoinSpent(string error, string message){
	}
}
