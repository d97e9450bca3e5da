/*
 * Awards one point for each object the player passes. AddPosition queues z positions, and
 * LateUpdate drops the front one once the player's z exceeds it. ResetObjects clears the queue at
 * the end of a run.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreController : MonoBehaviour {

	public static ScoreController _;

	public GameObject player;
	public int score;
	public int runCounter;
	public bool isInGame;
	public bool firstRun = true;
	private List<float> objectPositions = new List<float>();


	void Awake () {
		if(_  == null)
		{
			_=this;
		}
		else
		{
			Destroy(this);
		}
	}

	public void SetPlayer(GameObject player) {
		this.player = player;
		score = 0;
	}

	public void ResetObjects () {
		objectPositions = new List<float> ();
	}

	public void AddPosition(float zPosition) {
		objectPositions.Add (zPosition);
	}

	void LateUpdate() {

		if (player == null) {
			player = PlayerController._.gameObject;
		}

		if (objectPositions != null && objectPositions.Count > 0) {
			// Only the front entry is compared, so positions must be added in increasing z, and at
			// most one point is scored per frame.
			if (player.transform.position.z > objectPositions [0]) {
				objectPositions.RemoveAt (0);
				score += 1;
			}
		}

	}
}
