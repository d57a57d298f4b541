/*
 * Bet button for one pair. A tap adds one coin to its stake, holding longer than 0.5 s adds one
 * coin per frame until release, and a winning button blinks its stake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ButtonBetScript : MonoBehaviour {
	public Text txtCoins, txtOdd;

	public bool isWinner;
	float timeOfTextAnim = 0.5f;
	DateTime timeOfAnim = new DateTime();

	public int betValue;

	AudioSource audioSource;
	public AudioClip betSound;

	void Start () {
		audioSource = GetComponent<AudioSource>();
	}

	bool isTouchDown, isTouchUp;
	float timeHold;
	void Update () {
		if (isWinner) {
			if (DateTime.Now.Subtract(timeOfAnim).TotalSeconds > timeOfTextAnim)
			{
				timeOfAnim = DateTime.Now;
				txtCoins.enabled = !txtCoins.enabled;
			}
		}

		// After release, nothing more is added until the next touch-down.
		if (isTouchUp) {return;}

		if (isTouchDown) {
			if (Time.time - timeHold < 0.5f) {return;}
			UpdateValue ();
		}
	}

	public void ButtonBetTouchDown () {
		timeHold = Time.time;
		isTouchUp = false;
		isTouchDown = true;
		FindObjectOfType<GameScript>().UpdateValue ();
		// The first touch after a race clears every button's stake, because ResetBetValue then
		// sets isFirstBet.
		if (!FindObjectOfType<GameScript>().isFirstBet) {
			FindObjectOfType<GameScript>().ResetBetValue ();
		}
	}

	public void ButtonBetTouchUp () {
		isTouchUp = true;
		if (isTouchDown) {
			audioSource.Stop();
			UpdateValue ();
		}
		isTouchDown = false;
	}

	/// <summary>
	/// Each increment moves one coin from GameScript.userCoins to this stake, capped at 99; with no
	/// coins left, the coin alert shows instead.
	/// </summary>
	private void UpdateValue () {
		if (FindObjectOfType<GameScript>().userCoins <= 0) {
			FindObjectOfType<GameScript>().ShowCoinAlert (true);
			return;
		}
		if (betValue < 99)
		{
			betValue ++;
			txtCoins.text = "" + betValue;
			audioSource.PlayOneShot(betSound);
			FindObjectOfType<GameScript>().userCoins --;
			FindObjectOfType<GameScript>().UpdateValue ();
		}
	}

	public void ResetValue () {
		betValue = 0;
		txtCoins.text = "";
		isWinner = false;
		txtCoins.enabled = true;
	}
}
