/*
 * Runs the betting round and the race on top of AdScript. Start builds 15 pair buttons and loads
 * the odds. ButtonStartTouch calls InitARace, which picks a winning pair and hands every horse a
 * time, and StartAGame sets the horses running a second later. Update tracks the two leaders until
 * HorseFinishRequest has been called twice; that call pays the matching bet, records the result
 * and schedules BackToBetView. Coins, winnings, best score and the last five results live in
 * PlayerPrefs, and ButtonBetScript changes userCoins directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameScript : AdScript {

	AudioSource audioSource;
	public AudioClip raceSound;
	public AudioClip winSound;

	public Button btnBetPrefab;

	public GameObject horseNum1;
	public GameObject horseNum2;
	public GameObject horseNum3;
	public GameObject horseNum4;
	public GameObject horseNum5;
	public GameObject horseNum6;

	public Canvas canvas_Results;
	public Text txtResults;
	public Text txtCoin, txtWin;
	public Image imgNgaNgua;
	public Image imgBgrStart;

	List<string> arrayIndexHorses = new List<string>();
	List<GameObject> arrayGOHorses = new List<GameObject>();
	List<string> arrayTimeHorses = new List<string>();
	int horseFinish;
	float sOfWin;
	float sOfRun;
	int indexOfWin = 1;
	int indexOfRun = 2;
	float timeOfTextAnim = 0.5f;
	DateTime timeOfAnim = new DateTime();

	/// <summary>
	/// Six comma-separated groups, one per oddsIndex, each holding 15 space-separated odds that
	/// UpdateOdds assigns to the buttons in indexOfWinBet order.
	/// </summary>
	public static string newOdds = "3 4 5 8 10 20 30 60 80 100 125 175 250 500 1000,125 175 3 250 4 5 500 8 10 20 1000 30 60 80 100,1000 30 125 60 175 3 80 250 4 5 100 500 8 10 20,100 500 1000 8 30 125 10 60 175 3 20 80 250 4 5,20 80 100 250 500 1000 4 8 30 125 5 10 60 175 3,5 10 20 60 80 100 175 250 500 1000 3 4 8 30 125";

	public int ngangua;

	bool startAGame;
	public bool isFirstBet;

	public void ShowNgaNgua () {
		Sprite imgSprite = Resources.Load("Images/h" + ngangua + "_nn", typeof(Sprite)) as Sprite;
		imgNgaNgua.GetComponent<Image>().sprite = imgSprite;
		Vector3 imgPos = imgNgaNgua.transform.localPosition;
		imgPos.y = 15.3f;
		imgNgaNgua.transform.localPosition = imgPos;
	}

	public void HideNgaNgua () {
		ngangua = 0;
		Vector3 imgPos = imgNgaNgua.transform.localPosition;
		imgPos.y = 25.3f;
		imgNgaNgua.transform.localPosition = imgPos;
	}
	
	void InitARace () {
		txtCoin.text = "" + PlayerPrefs.GetInt ("UserCoins", 0);
		txtWin.text = "0";
		arrayIndexHorses.Clear ();
		arrayTimeHorses.Clear ();
		horseFinish = 0;
		sOfWin = 0f;
		sOfRun = 0f;
		indexOfWin = 1;
		indexOfRun = 2;
		audioSource = GetComponent<AudioSource>();
		audioSource.PlayOneShot(raceSound);

		int firstHorse = 1, secondHorse = 2;
		// Weighted pick of a slot pair out of 2000 values. Pair 12 covers 1403..1999 (597
		// chances), 13 takes 440, 23 348, 14 215, 24 170, 34 84, 15 55, 25 27, 35 20, 45 16, 16
		// 12, 26 8, 36 5 and 46 2, while 56 gets only 0.
		int randomIndex = UnityEngine.Random.Range (0, 2000);
		int pairIndex = 12;
		if (randomIndex > 1402) {
			pairIndex = 12;
		}
		else if (randomIndex > 962) {
			pairIndex = 13;
		}
		else if (randomIndex > 614) {
			pairIndex = 23;
		}
		else if (randomIndex > 399) {
			pairIndex = 14;
		}
		else if (randomIndex > 229) {
			pairIndex = 24;
		}
		else if (randomIndex > 145) {
			pairIndex = 34;
		}
		else if (randomIndex > 90) {
			pairIndex = 15;
		}
		else if (randomIndex > 63) {
			pairIndex = 25;
		}
		else if (randomIndex > 43) {
			pairIndex = 35;
		}
		else if (randomIndex > 27) {
			pairIndex = 45;
		}
		else if (randomIndex > 15) {
			pairIndex = 16;
		}
		else if (randomIndex > 7) {
			pairIndex = 26;
		}
		else if (randomIndex > 2) {
			pairIndex = 36;
		}
		else if (randomIndex > 0) {
			pairIndex = 46;
		}
		else {
			pairIndex = 56;
		}

		firstHorse = pairIndex / 10;
		secondHorse = pairIndex % 10;
		// Slots are rotated by oddsIndex onto horse numbers 1..6. With oddsIndex 1, slot pair 12
		// becomes horses 2 and 3, whose button in group 1 shows 3, the lowest odds in that group.
		firstHorse = (firstHorse + oddsIndex + 5)%6 + 1;
		secondHorse = (secondHorse + oddsIndex + 5)%6 + 1;

		// The pair is stored lower number first, the same order used by the codes in
		// indexOfWinBet.
		if (firstHorse > secondHorse) {
			int tempIndex = secondHorse;
			secondHorse = firstHorse;
			firstHorse = tempIndex;
		}

		arrayIndexHorses.Add ("" + firstHorse);
		arrayIndexHorses.Add ("" + secondHorse);

		// The other four horses follow in rotated order, so arrayIndexHorses holds all six numbers
		// with the pair first.
		for (int i = 0; i < 6; i ++) {
			int horseIndex = (i + oddsIndex)%6 + 1;
			if (horseIndex != firstHorse && horseIndex != secondHorse){
				arrayIndexHorses.Add ("" + horseIndex);
			}
		}

		// Times rise down the list. The first is 27.5..29.4, the next two each add 0.10 or 0.15,
		// and the last three add 0..0.10, 0..0.15 and 0..0.20. The pair horses therefore get the
		// two smallest times, each at least 0.1 below the next.
		float timeOfHorse = 27.5f + 0.1f * UnityEngine.Random.Range(0, 20);
		arrayTimeHorses.Add ("" + timeOfHorse);
		timeOfHorse += 0.1f + UnityEngine.Random.Range(0, 2) * 0.05f;
		arrayTimeHorses.Add ("" + timeOfHorse);
		timeOfHorse += 0.1f + UnityEngine.Random.Range(0, 2) * 0.05f;
		arrayTimeHorses.Add ("" + timeOfHorse);
		timeOfHorse += UnityEngine.Random.Range(0, 3) * 0.05f;
		arrayTimeHorses.Add ("" + timeOfHorse);
		timeOfHorse += UnityEngine.Random.Range(0, 4) * 0.05f;
		arrayTimeHorses.Add ("" + timeOfHorse);
		timeOfHorse += UnityEngine.Random.Range(0, 5) * 0.05f;
		arrayTimeHorses.Add ("" + timeOfHorse);

		for (int i = 0; i < 6; i ++) {
			// Entry i of arrayIndexHorses gets entry i of arrayTimeHorses, and each horse is reset
			// to x 0 at its consOy height.
			int horseIndex = Int32.Parse (arrayIndexHorses[i]) - 1;

			Vector3 horsePos = arrayGOHorses[horseIndex].transform.localPosition;
			horsePos.x = 0;
			horsePos.y = arrayGOHorses[horseIndex].GetComponent<HorseScript>().consOy;
			arrayGOHorses[horseIndex].transform.localPosition = horsePos;

			arrayGOHorses[horseIndex].GetComponent<HorseScript>().SetTimeOfHorse (float.Parse(arrayTimeHorses [i]));
		}

		// One race in ten sets ngangua to the horse at list position 2, 3 or 4, which is never one
		// of the pair or the last listed horse.
		if (UnityEngine.Random.Range (0, 10) == 5) {
			ngangua = Int32.Parse (arrayIndexHorses [UnityEngine.Random.Range (2, 5)]);
		}

		startAGame = true;
	}

	public bool is5RAnim;
	void Update () {
		if (startAGame) {
			// While fewer than two horses have finished, the leaders are recomputed every frame.
			// After that, the result blinks every 0.5 s, and the win blinks too if it is above
			// zero.
			if (horseFinish < 2) {
				UpdateResult ();
			}
			else {
				if (DateTime.Now.Subtract(timeOfAnim).TotalSeconds > timeOfTextAnim)
				{
					timeOfAnim = DateTime.Now;
					txtResults.enabled = !txtResults.enabled;
					if (Int32.Parse(txtWin.text) > 0) {
						txtWin.enabled = !txtWin.enabled;
					}
				}
			}
		}
		else {
			if (is5RAnim) {
				if (DateTime.Now.Subtract(timeOfAnim).TotalSeconds > timeOfTextAnim)
				{
					timeOfAnim = DateTime.Now;
					txtResult1.enabled = !txtResult1.enabled;
				}
			}
		}
	}

	int count2Ad;
	int count2ShowAd = 4;
	/// <summary>
	/// Runs after the given delay: switches back to the betting view, updates the best score,
	/// reloads coins and win from PlayerPrefs, and shows an interstitial on every fourth return.
	/// </summary>
	IEnumerator BackToBetView (float delayTime) {
		yield return new WaitForSeconds (delayTime);
		txtWin.enabled = true;
		startAGame = false;
		FindObjectOfType<CameraGameScript>().UpdateGameState (false);
		AnimationOfWinBet ();

		// bestScore is compared before the reload, so it includes the coins just won that are
		// still held in winCoins.
		if (bestScore < userCoins + winCoins) {
			bestScore = userCoins + winCoins;
			PlayerPrefs.SetInt ("BestScore", bestScore);
		}

		userCoins = PlayerPrefs.GetInt("UserCoins", 100);
		winCoins = PlayerPrefs.GetInt("WinCoins", 0);

		txtBetCoin.text = "" + userCoins;
		txtBetWin.text = "" + winCoins;

		// With no coins and no win left, the insert button takes the place of the new-odds button.
		if (userCoins + winCoins <= 0) {
			ShowButton (btnNewOdds, false);
			ShowButton (btnInsert, true);
		}
		else {
			ShowButton (btnNewOdds, true);
			ShowButton (btnInsert, false);
		}
		if (ngangua > 0) {
			ngangua = 0;
			HideNgaNgua ();
		}
		Set5RResult ();

		count2Ad ++;
		if (count2Ad >= count2ShowAd) {
			count2Ad = 0;
			ShowInterstitialAds ();
		}
	}

	private void Set5RResult () {
		// Last5R holds five pair codes, newest first, and code 35 shows as "3 - 5". The nested
		// checks stop at the first 0, so the remaining labels keep their earlier text.
		string[] str5RSplit = PlayerPrefs.GetString("Last5R", "0,0,0,0,0").Split(new string[] {","}, StringSplitOptions.None);
		int intIndex = Int32.Parse(str5RSplit[0]);
		if ( intIndex > 0) {
			txtResult1.text = "" + (intIndex/10) + " - " + (intIndex%10);
			is5RAnim = true;

			intIndex = Int32.Parse(str5RSplit[1]);
			if (intIndex > 0) {
				txtResult2.text = "" + (intIndex/10) + " - " + (intIndex%10);

			intIndex = Int32.Parse(str5RSplit[2]);
			if (intIndex > 0) {
				txtResult3.text = "" + (intIndex/10) + " - " + (intIndex%10);

			intIndex = Int32.Parse(str5RSplit[3]);
			if (intIndex > 0) {
				txtResult4.text = "" + (intIndex/10) + " - " + (intIndex%10);
			intIndex = Int32.Parse(str5RSplit[4]);
			if (intIndex > 0) {
				txtResult5.text = "" + (intIndex/10) + " - " + (intIndex%10);
			}}}}
		}
		else {
			is5RAnim = false;
		}
	}

	/// <summary>
	/// Only the second call settles the race; every other call just raises the count.
	/// </summary>
	public void HorseFinishRequest () {
		horseFinish ++;
		if (horseFinish == 2) {
			for (int i = 0; i < 6; i ++) {
				arrayGOHorses[i].GetComponent<HorseScript>().isRunning = false;
				arrayGOHorses[i].GetComponent<Animator>().enabled = false;
			}

			string str5RSplit = PlayerPrefs.GetString("Last5R", "0,0,0,0,0");
			string[] ar5RSplit = str5RSplit.Split(new string[] {","}, StringSplitOptions.None);

			// Result codes put the lower horse first, matching indexOfWinBet, so 5 ahead of 3 is
			// recorded as 35.
			if (indexOfWin > indexOfRun) {
				int tempIndex = indexOfWin;
				indexOfWin = indexOfRun;
				indexOfRun = tempIndex;
			}

			// The new code is prepended and only the first four old entries are kept; for example,
			// "12,0,0,0,0" after a 3-5 result becomes "35,12,0,0,0".
			str5RSplit = "" + (indexOfWin * 10 + indexOfRun);
			for (int i = 0; i < 4; i ++)
			{
				str5RSplit += ("," + ar5RSplit[i]);
			}
			PlayerPrefs.SetString("Last5R", str5RSplit);

			txtResults.enabled = true;
			txtResults.text = indexOfWin + " - " + indexOfRun;

			winCoins = 0;
			// The loop stops at the first matching button. A stake of 2 on a button showing 8 wins
			// 16, and the win is saved but joins userCoins only when UpdateValue runs.
			for (int i = 0; i < arrayBetButtons.Count; i ++) {
				if (indexOfWin * 10 + indexOfRun == indexOfWinBet[i]) {
					winCoins += (arrayBetButtons[i].GetComponent<ButtonBetScript>().betValue * Int32.Parse(arrayBetButtons[i].GetComponent<ButtonBetScript>().txtOdd.text));
					break;
				}
			}
			PlayerPrefs.SetInt("WinCoins", winCoins);
			txtWin.enabled = true;
			txtWin.text = "" + winCoins;
			if (winCoins > 0) {
				audioSource.PlayOneShot(winSound);
			}
			StartCoroutine (BackToBetView (6f));
		}
	}

	private void UpdateResult () {
		// Keeps the two largest dOfHorse values seen, using 1-based horse numbers. When a new
		// horse takes the lead, the old leader drops to second, and the leader becomes the camera
		// target.
		for (int i = 0; i < arrayGOHorses.Count; i ++) {
			if (arrayGOHorses[i].GetComponent<HorseScript>().dOfHorse > sOfWin) {
				if (indexOfWin != (i+1)) {
					indexOfRun = indexOfWin;
					sOfRun = sOfWin;
					indexOfWin = (i+1);
				}
				sOfWin = arrayGOHorses[i].GetComponent<HorseScript>().dOfHorse;
			}
			else if (arrayGOHorses[i].GetComponent<HorseScript>().dOfHorse > sOfRun) {
				if (indexOfWin != (i+1)) {
					indexOfRun = (i+1);
				}
				sOfRun = arrayGOHorses[i].GetComponent<HorseScript>().dOfHorse;
			}
		}
		txtResults.text = indexOfWin + " - " + indexOfRun;
		FindObjectOfType<CameraGameScript>().winnerPlayer = arrayGOHorses[indexOfWin - 1];
	}

	/// <summary>
	/// Pair code of each bet button in creation order. Start builds column c with c+1 buttons, so
	/// column c holds the pairs whose higher horse is c+2.
	/// </summary>
	public static int[] indexOfWinBet = new int[] {12, 13, 23, 14, 24, 34, 15, 25, 35, 45, 16, 26, 36, 46, 56};
	List<Button> arrayBetButtons = new List<Button>();

	// Use this for initialization
	void Start () {
		bestScore = PlayerPrefs.GetInt("BestScore", 100);
		userCoins = PlayerPrefs.GetInt("UserCoins", 100);
		winCoins = PlayerPrefs.GetInt("WinCoins", 0);
		txtBetCoin.text = "" + userCoins;
		txtBetWin.text = "" + winCoins;

		arrayGOHorses.Add (horseNum1);
		arrayGOHorses.Add (horseNum2);
		arrayGOHorses.Add (horseNum3);
		arrayGOHorses.Add (horseNum4);
		arrayGOHorses.Add (horseNum5);
		arrayGOHorses.Add (horseNum6);

		FindObjectOfType<CameraGameScript>().UpdateGameState (false);

		float cons_Y = 1.65f;
		float cons_X = -36.1f;
		const float stepY = 1.9f;
		const float stepX = 3f;

		// Five columns of 1 to 5 buttons make 15 buttons, laid out leftward from x -36.1 in steps
		// of 3 and downward from y 1.65 in steps of 1.9.
		for (int i = 0; i < 5; i ++) {
			for (int j = 0; j <= i; j ++) {
				Button button = Instantiate(btnBetPrefab, new Vector3(cons_X, cons_Y, -2f), Quaternion.identity);
				button.transform.SetParent(canvas_buttons.transform);
				arrayBetButtons.Add (button);
				cons_Y -= stepY;
			}
			cons_Y = 1.65f;
			cons_X -= stepX;
		}

		Set5RResult ();
		UpdateOdds ();

		if (userCoins + winCoins <= 0) {
			ShowButton (btnNewOdds, false);
			ShowButton (btnInsert, true);
		}
		StartPlayGameServices ();
	}

	// Animation of Winning Bet
	void AnimationOfWinBet () {
		for (int i = 0; i < arrayBetButtons.Count; i ++) {
			Button button = arrayBetButtons[i];
			// Uses the same pair-code test as the payout, so only the paid button blinks its
			// stake.
			if (indexOfWin * 10 + indexOfRun == indexOfWinBet[i]) {
				button.GetComponent<ButtonBetScript>().isWinner = true;
			}
			else {
				button.GetComponent<ButtonBetScript>().txtCoins.enabled = true;
				button.GetComponent<ButtonBetScript>().isWinner = false;
			}
		}
	}

	public Canvas canvas_buttons;
	public Button btnStart, btnInsert, btnNewOdds;
	public Text txtBetWin, txtBetCoin, txtAlert;

	public int userCoins;
	public int winCoins;
	int bestScore;

	IEnumerator HideCoinAlert (float delayTime) {
		yield return new WaitForSeconds (delayTime);
		ShowCoinAlert (false);
	}
	public void ShowCoinAlert (bool isShow) {
		Vector3 pos = txtAlert.transform.localPosition;
		// The alert hides itself after 1.5 s; y -12 is the same spot ShowButton uses for hidden
		// buttons.
		if (isShow) {
			pos.y = -6.5f;
			StartCoroutine (HideCoinAlert (1.5f));
		}
		else {
			pos.y = -12f;
		}
		txtAlert.transform.localPosition = pos;
	}

	private void ShowButton (Button btnSender, bool value) {
		Vector3 pos = btnSender.transform.localPosition;
		if (value) {
			pos.y = -9f;
		}
		else {
			pos.y = -12f;
		}
		btnSender.transform.localPosition = pos;
	}

	public Text txtResult1, txtResult2, txtResult3, txtResult4, txtResult5;

	/// <summary>
	/// Selects the odds group, 0..5. It starts at 0 and changes only in ButtonNewOddsTouch.
	/// </summary>
	int oddsIndex;
	private void UpdateOdds () {
		string[] newOddsAr = newOdds.Split(new string[] {","}, StringSplitOptions.None)[oddsIndex].Split(new string[] {" "}, StringSplitOptions.None);
		for (int i = 0; i < arrayBetButtons.Count; i ++) {
			arrayBetButtons[i].GetComponent<ButtonBetScript>().txtOdd.text = newOddsAr[i];
			arrayBetButtons[i].GetComponent<ButtonBetScript>().ResetValue ();
		}
	}

	public void ButtonNewOddsTouch () {
		int tempOddsIndex = oddsIndex;
		// Redraws until the index differs, so every press changes the group and clears the stakes.
		while( tempOddsIndex == oddsIndex) {
			oddsIndex = UnityEngine.Random.Range (0, 6);
		}
		UpdateOdds ();
	}

	/// <summary>
	/// Folds any pending win into userCoins and saves the total. It is called on bet touches and
	/// before a race starts.
	/// </summary>
	public void UpdateValue () {
		txtBetCoin.text = "" + userCoins;
		if (winCoins > 0) {
			userCoins += winCoins;
			winCoins = 0;
			txtBetCoin.text = "" + userCoins;
			txtBetWin.text = "0";
		}
		PlayerPrefs.SetInt ("UserCoins", userCoins);
	}

	public void ResetBetValue () {
		// Setting isFirstBet here stops later touches in the same round from clearing the stakes
		// again.
		isFirstBet = true;
		ShowCoinAlert (false);
		for (int i = 0; i < arrayBetButtons.Count; i ++) {
			arrayBetButtons[i].GetComponent<ButtonBetScript>().ResetValue ();
		}
		if (userCoins + winCoins > 0) {
			ShowButton (btnNewOdds, false);
			ShowButton (btnStart, true);
		}
	}

	/// <summary>
	/// Nothing starts unless at least one coin is staked, and the horses are launched one second
	/// after the race is set up.
	/// </summary>
	public void ButtonStartTouch () {
		if (winCoins > 0) {UpdateValue ();}

		int totalBet = 0;
		for (int i = 0; i < arrayBetButtons.Count; i ++) {
			totalBet += arrayBetButtons[i].GetComponent<ButtonBetScript>().betValue;
		}

		PlayerPrefs.SetInt("UserCoins", userCoins);

		if (totalBet > 0) {
			Vector3 imgBgrPos = imgBgrStart.transform.localPosition;
			imgBgrPos.y = -10.3f;
			imgBgrStart.transform.localPosition = imgBgrPos;

			isFirstBet = false;
			ShowCoinAlert (false);
			ShowButton (btnStart, false);
			InitARace ();
			FindObjectOfType<CameraGameScript>().UpdateGameState (true);

			StartCoroutine(StartAGame (1f));
		}
	}

	IEnumerator StartAGame (float delayTime) {
		yield return new WaitForSeconds (delayTime);

		Vector3 imgBgrPos = imgBgrStart.transform.localPosition;
		imgBgrPos.y = 9.7f;
		imgBgrStart.transform.localPosition = imgBgrPos;

		for (int i = 0; i < 6; i ++) {
			arrayGOHorses[i].GetComponent<HorseScript>().StartAGame ();
		}
	}

	public void ButtonInsertTouch () {
		// Each refill shows an interstitial right away and restarts the every-fourth-race count.
		// Clearing isFirstBet makes the next bet touch wipe the old stakes.
		count2Ad = 0;
		ShowInterstitialAds ();

		userCoins = 100;
		txtBetCoin.text = "" + userCoins;
		PlayerPrefs.SetInt ("UserCoins", userCoins);
		isFirstBet = false;
		ShowButton (btnNewOdds, true);
		ShowButton (btnInsert, false);
	}

	public void ButtonHighScoreTouch () {
		UpdateHighScore (bestScore);
		Social.ShowLeaderboardUI ();
	}
}
