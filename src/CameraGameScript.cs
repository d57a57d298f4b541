/*
 * Keeps the camera on the race leader during a race, clamped horizontally, and parks it at x -40
 * otherwise. The results canvas follows it near the bottom of the view.
 */
using UnityEngine;

public class CameraGameScript : MonoBehaviour {
	Vector3 offset;
	public GameObject winnerPlayer;

	Vector3 camPos;
	float maxXPos, minXPos;

	bool isGameRunning;
	void Start () {
		float halfHeight = Camera.main.orthographicSize;
		// minXPos starts as half the view width. With size 5 on 1920x1080 that is about 8.89,
		// which gives maxXPos 237.11 and, after the next line, minXPos 2.64.
		minXPos = halfHeight * Screen.width / Screen.height;
		maxXPos = 246 - minXPos;

		minXPos -= Camera.main.orthographicSize * 1.25f;

		camPos = winnerPlayer.transform.position;
		camPos.y -= winnerPlayer.GetComponent<HorseScript>().consOy;
		// offset is captured from the starting leader, so later frames keep the same framing
		// relative to whichever horse leads.
		offset = transform.position - camPos;
	}

	public void UpdateGameState (bool isRacing) {
		isGameRunning = isRacing;
		if (isGameRunning) {
			camPos = transform.position;
			camPos.x = 0;
			camPos.y = 0;
			transform.position = camPos;
		}
	}

	// Update is called once per frame
	void LateUpdate () {
		if (isGameRunning) {
			camPos = winnerPlayer.transform.position;
			camPos.y -= winnerPlayer.GetComponent<HorseScript>().consOy;
			camPos += offset;
			if (camPos.x > maxXPos) {
				camPos.x = maxXPos;
			}
			if (camPos.x < minXPos) {
				camPos.x = minXPos;
			}
			transform.position = camPos;
			camPos.y -= Camera.main.orthographicSize - 0.9f;
			FindObjectOfType<GameScript>().canvas_Results.transform.localPosition = new Vector3(camPos.x, camPos.y, -7.2f);
		}
		else {
			camPos = transform.position;
			camPos.x = -40;
			camPos.y = 0;
			transform.position = camPos;
		}
	}
}
