/*
 * Runs the player in an endless runner. FixedUpdate moves the player forward and applies gravity.
 * It casts rays down for ground and lava and forward for obstacles. It advances the camera and
 * ramps Time.timeScale with play time. Update turns taps into jumps, either at once or queued.
 * Each lava hit costs a heart and bounces the player; running out of hearts, or falling too far
 * behind the camera, calls Die. Die offers one revive per run or ends the run. Ending the run
 * counts it, may show an interstitial, saves stats and reloads the scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Alrenix.Framework.Events;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;

public class PlayerController : MonoBehaviour {

	public static PlayerController _;

	private bool grounded = true;
	/// <summary>
	/// Length of the downward rays. The casts multiply it by Time.timeScale, so at scale 3 it
	/// reaches 0.6.
	/// </summary>
	private float groundedDistance = 0.2f;
	private bool started = false;

	public Transform player;
	public float startSpeed = 1.0f;
	public float gravity = 9.81f;
	public float jumpSpeed = 5.0f;
	public float lavaAutoJumpSpeed = 7.0f;
	/// <summary>
	/// Grace window after leaving the ground during which a tap still jumps. It is refilled on
	/// every grounded fixed step.
	/// </summary>
	public float extraJumpTime = 0.04f;
	/// <summary>
	/// How long a tap made in the air stays queued, to fire on landing.
	/// </summary>
	public float jumpQueueTime = 0.3f;
	public int hearts = 3;

	public float timeScale = 1.0f;

	private float floorHeigth;
	/// <summary>
	/// Vertical speed with down as positive, so jumps set it negative.
	/// </summary>
	private float yspeed;
	private bool dead = false;
	private float startFixedDeltaTime;
	public Animator animator;

	private Vector3 startPosition;

	public float timeScaleLimit = 3.0f;
	public float playTimeMaxSpeed = 120.0f;

	private float startTimeScale = 1.0f;

	public float maxPosBehindCamera = 4.0f;

	private bool stuck = false;

	public float cameraCatchupSpeed = 0.5f;

	private float extraJumpTimer = 0.0f;
	private float jumpQueueTimer= 0.0f;

	/// <summary>
	/// Distance the camera has moved ahead while the player was blocked. Beyond maxPosBehindCamera
	/// the player dies.
	/// </summary>
	private Vector3 cameraAhead;
    private float playTime;
	private int runCount;

	public GameObject deathParticles;

	/// <summary>
	/// While this is above zero, lava contact is ignored.
	/// </summary>
	public float mercyInvincibility = 0.0f;

	public float respawnDistanceFromEdge = 0.5f;

	private Vector3 beginCameraOffset;

	public GameObject mainCamera;

	private LavaFloorController floorController;

	public SkinnedMeshRenderer meshRenderer;

	public ParticleSystem jumpOnFireParticles;
    public GameObject heartPrefab;

	private bool reviveUsed = false;

	/// <summary>
	/// Set by DoRevive. It freezes movement, the difficulty ramp and the timers until the next tap.
	/// </summary>
	private bool waitingAfterRevive = false;
    public DOTweenAnimation screenShake;

	private GameObject lastPlatform;

	/// <summary>
	/// Previous step's grounded state, so the landing sound plays only on the step the player
	/// touches down.
	/// </summary>
	private bool lastGrounded;

	public void SetfloorController(LavaFloorController floorController)
	{
		this.floorController = floorController;
	}

	void Awake ()
	{
		_=this;
	}
	
	// Use this for initialization
	void Start () {
		ScoreController._.SetPlayer (gameObject);

		startFixedDeltaTime = Time.fixedDeltaTime;
		startPosition = player.position;
		deathParticles.SetActive (false);
		// Base value of the difficulty ramp in FixedUpdate.
		startTimeScale = timeScale;
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Camera offset from the player at start, used to re-center the camera after a revive.
		beginCameraOffset = mainCamera.transform.position - player.position;
	}

	void OnTriggerEnter(Collider c) {
		if (c.tag == "Pickup") {
			c.GetComponent<Pickup> ().PickUp ();
		}
	}


	public void AddHearths(int amount) {
		this.hearts += amount;
	}


	void FixedUpdate()
	{
		if (started) {
			UpdatePlayerMovement ();
		}

		//Update the timescale (aka the difficulty of the game based on the players playingtime)
		if(!dead && started && !waitingAfterRevive)
		{
                playTime += Time.fixedDeltaTime;
                float time = System.Math.Min(playTime / playTimeMaxSpeed, 1f);
                // With the defaults 1 to 3 over 120 s: 60 s gives 2.0, and from 120 s on it stays
                // at 3.
                timeScale = startTimeScale + (timeScaleLimit - startTimeScale) * time;
		}

		// Counts down in fixed steps and stops at its first negative value.
		if (mercyInvincibility >= 0.0f && !waitingAfterRevive) {
			mercyInvincibility -= Time.fixedDeltaTime;
		}
		
		

		// Applied every fixed step, even before the run starts and after death, when the ramp has
		// stopped changing.
		SetGameSpeed(timeScale);
		CheckStateTriggers ();
	}

	void CheckStateTriggers() {
		// Only the front trigger is compared, so the list must be sorted by z, and at most one
		// state switch happens per fixed step.
		if (WorldCreator._.stateSwitchTriggerPositions.Count > 0) {
			if (transform.position.z >= WorldCreator._.stateSwitchTriggerPositions [0]) {
				WorldCreator._.stateSwitchTriggerPositions.RemoveAt (0);
				LavaFloorController._.SwitchStates ();
			}
		}
	}

	public void ResetPosition()
	{
		player.position = startPosition;
	}

	private void SetGameSpeed(float value)
	{
		Time.timeScale = value;
	}

	void Update()
	{
		if (Input.GetMouseButtonDown (0)) {
			if (started) {
				// After a revive, the first tap both resumes the run and jumps.
				if (waitingAfterRevive && !dead) {
					waitingAfterRevive = false;
					Jump ();
				} else {
					if ((grounded || extraJumpTimer > 0) && !dead && !waitingAfterRevive) {
						Jump ();
					} else if (!grounded) {
						jumpQueueTimer = jumpQueueTime;
					}
				}
			}
		}

		if (jumpQueueTimer > 0.0f && !waitingAfterRevive) {
			jumpQueueTimer -= Time.deltaTime;
			// The queued jump fires on the first frame a living player is grounded again.
			if (grounded && !dead) {
				Jump ();
			}
		}

		// The grace timer drains only in the air. Once it reaches zero, an airborne tap can only
		// queue.
		if (!grounded && extraJumpTimer > 0.0f) {
			extraJumpTimer -= Time.deltaTime;
		}
	}

	private void UpdatePlayerMovement()
	{
		Vector3 newPosition = player.position;

		if (!dead && !stuck && !waitingAfterRevive) {
			// Speed is per game second, so a higher timeScale makes the player faster in real
			// time.
			newPosition += Vector3.forward * startSpeed * Time.fixedDeltaTime;
		}

		if (!dead && !waitingAfterRevive) {
			MoveCamera ();
		}

		// IsGrounded also runs the lava check and updates floorHeigth.
		grounded = IsGrounded (newPosition);

		if(grounded && grounded != lastGrounded)
		{
			AudioController._.Land();
		}

		// Snapping happens only when the player is not rising. Right after Jump, yspeed equals
		// -jumpSpeed, so a ground ray that still hits does not cancel the jump.
		if (grounded && yspeed > -0.1f && !waitingAfterRevive) {
			newPosition.y = floorHeigth;
			yspeed = 0.0f;
			extraJumpTimer = extraJumpTime;
		} else if (!waitingAfterRevive){
			// With the defaults 5 and 9.81, upward speed reaches zero after about 0.51 s of game
			// time.
			yspeed += gravity * Time.fixedDeltaTime;
			newPosition += yspeed * Vector3.down * Time.fixedDeltaTime;
		}
		player.position = newPosition;
		// A blocked forward ray stops forward motion on the next step, while the camera keeps
		// going.
		if(CheckCollisions(newPosition))
		{
			stuck = true;
		}else{
			stuck = false;
		}

		lastGrounded = grounded;
	}

	private void MoveCamera() {
		mainCamera.transform.Translate (Vector3.forward * startSpeed * Time.fixedDeltaTime, Space.World);
		// The camera keeps advancing while the player is blocked. At startSpeed 1 and the default
		// limit of 4, about 4 game seconds of being stuck kills the player.
		if (stuck) {
			cameraAhead += Vector3.forward * startSpeed * Time.fixedDeltaTime;
		}
		if(!dead && cameraAhead.magnitude > maxPosBehindCamera) {
			Die (false, true);
		}

		// When free, the camera moves back at the catch-up fraction of its speed. At 0.5, the gap
		// closes by half of startSpeed per second until it is within 0.1.
		if(!stuck && cameraAhead.magnitude > 0.1f) {
			cameraAhead -= Vector3.forward * startSpeed * Time.fixedDeltaTime * cameraCatchupSpeed;
			mainCamera.transform.Translate (-Vector3.forward * startSpeed * Time.fixedDeltaTime * cameraCatchupSpeed, Space.World);
		}
	}

	public void Die(bool byLava, bool allowRevive=true)
	{
        // After the run's one revive, every later death ends the run.
        if(reviveUsed == true)
            allowRevive = false;

		// This runs for a living player, or again for a dead one when a revive is not allowed.
		if (!dead || (dead && !allowRevive)) {
			animator.SetBool ("Run", false);
			screenShake.DORestart (false);
			dead = true;
			Debug.Log ("Player died, starting death animation");
			if (byLava) {
				deathParticles.SetActive (true);
				StartCoroutine (sinkIntoLava(allowRevive));
				deathParticles.transform.position = new Vector3 (player.position.x, deathParticles.transform.position.y, player.position.z);
			} else {
                // IsReviveReady needs enough of the top score and a rewarded ad that is ready.
                if (Revive._.IsReviveReady() && allowRevive)
                {
                    animator.SetBool("Run", false);
                    reviveUsed = true;
                    dead = true;
                    Revive._.OpenReviveMenu();
                    GetComponent<Rigidbody>().velocity = Vector3.zero;
                }
                else {
                    // EndRun runs 1 s later.
                    Invoke("EndRun", 1.0f);
                }
			}
            AudioController._.Death();
			AudioController._.EndGame();
			GetComponent<Rigidbody> ().velocity = Vector3.zero;
		}
	}

	/// <summary>
	/// Sinks the player 3 units over 2 s of scaled time, then either opens the revive menu or ends
	/// the run. After 0.5 s the fraction is 0.25, so the player is 0.75 units down; Lerp clamps the
	/// final overshoot.
	/// </summary>
	IEnumerator sinkIntoLava(bool allowRevive) {

		Vector3 startPos = player.position;
		Vector3 toPos = player.position + Vector3.down * 3.0f;
		float timer = 2.0f;

		while(timer > 0.0f) {
			timer -= Time.deltaTime;
			player.position = Vector3.Lerp (startPos, toPos, 1.0f - timer / 2.0f);
			yield return null;
		}

        if (Revive._.IsReviveReady() && allowRevive)
        {
            animator.SetBool("Run", false);
            reviveUsed = true;
            dead = true;
            Revive._.OpenReviveMenu();
            GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
        else
        {
            EndRun();
        }
	}

	private void Jump()
    {
        AudioController._.Jump();
        jumpQueueTimer = 0.0f;
        // Clearing grounded keeps the queued-jump check in the same frame from jumping again.
        grounded = false;
        yspeed = -jumpSpeed;
	}

	private void JumpLava() {
		AudioController._.LavaHit();
        AudioController._.Hurt();
		// The 0.2 s mercy stops the same lava from being hit again while the bounce starts.
		mercyInvincibility = 0.2f;
		jumpQueueTimer = 0.0f;
		grounded = false;
		this.jumpOnFireParticles.Play ();
		this.animator.SetBool ("Take Damage", true);
		var heart = Instantiate (heartPrefab, player.transform);
		heart.transform.localPosition = player.position + Vector3.up * 2.5f;
		var tweenArray = heart.GetComponents<DOTweenAnimation> ();
		foreach (DOTweenAnimation t in tweenArray) {
			t.DOPlay ();
		}

		StartCoroutine (HeartCoroutine (heart));
		yspeed = -lavaAutoJumpSpeed;
	}

	/// <summary>
	/// Keeps the heart 2.5 units above the player for 5 s of scaled time, then destroys it.
	/// </summary>
	IEnumerator HeartCoroutine(GameObject heart) {
		float t = 0;
		while (t < 5.0f) {
			heart.transform.position = player.position + Vector3.up * 2.5f;
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}

		Destroy (heart);
	}

	private void ResetPositionRevive()
	{
		// Uses the centre of the box collider on the object WorldCreator returns for index 3,
		// moved back along z by respawnDistanceFromEdge.
		Vector3 position = WorldCreator._.getCenter (WorldCreator._.GetObject (3).GetComponent<BoxCollider> ());
		position += Vector3.forward * -respawnDistanceFromEdge;
		player.position = position;
		cameraAhead = Vector3.zero;
		StartCoroutine (ResetCamera ());
	}


	/// <summary>
	/// Moves the camera over 1 s to the stored offset from the new position. dead stays true until
	/// the move ends, so camera motion and Die stay blocked.
	/// </summary>
	IEnumerator ResetCamera() {
		Vector3 startPos = mainCamera.transform.position;
		Vector3 playerPos = player.position;
		float t = 0.0f;
		while (t < 1.0f) {
			t += Time.deltaTime;
			mainCamera.transform.position = Vector3.Lerp (startPos, playerPos + beginCameraOffset, t);
			yield return new WaitForEndOfFrame ();
		}

		dead = false;
		mainCamera.transform.position = playerPos + beginCameraOffset;
	}

	void LavaCheck(Vector3 position)
	{
		Ray ray = new Ray(position, Vector3.down);
		// Every hit is checked. After the first lava hit, the new mercy time or death skips any
		// later lava hits from the same cast.
		RaycastHit[] hits = Physics.RaycastAll (ray, groundedDistance * Time.timeScale);
		foreach (RaycastHit info in hits) {
			if (info.collider.tag == "Lava" && !dead) {
				if (!(mercyInvincibility > 0.0f)) {
					HitLava ();
				}
			}
		}
	}

	bool IsGrounded(Vector3 position)
	{

        LavaCheck(position);

		RaycastHit hit = new RaycastHit();
		Ray ray = new Ray(position, Vector3.down);
		bool didHit = Physics.Raycast (ray, out hit, groundedDistance * Time.timeScale);
		// Only the nearest hit counts. If the nearest object is a pickup, the player counts as
		// airborne even with ground below it.
		if (didHit && hit.collider.tag != "Pickup") { 
			// The small lift keeps the snapped position just above the surface.
			floorHeigth = hit.point.y + 0.001f;

			return true;
		}
		return false;
	}

	

	void HitLava()
	{
		hearts -= 1;

		Debug.Log ("Hearts:" + hearts);

		// With 3 hearts, the first three hits leave 2, 1 and 0 and bounce. The fourth hit goes to
		// -1, which kills, and is then clamped back to 0.
		if (hearts < 0) {
			this.Die (true);
		} else {
			this.JumpLava ();
		}

		if (hearts < 0) {
			hearts = 0;
		}

	}

	bool CheckCollisions(Vector3 position)
	{
		Ray ray = new Ray(position, Vector3.forward);
		RaycastHit hit;
		// Short 0.1 forward probe. Pickups do not block the player.
		bool didHit = Physics.Raycast (ray, out hit, 0.1f);
		if (didHit && hit.collider.tag != "Pickup") { 
			return true;
		}
		return false;
	}

	public void StartRun()
	{
		ScoreController._.isInGame = true;
		this.reviveUsed = false;
		ScoreController._.score = 0;

		// Listeners receive a zero score at the start of each run.
		SingletonClass<GameEventManager>.Instance.Notify("OnScoreIncrease", new GameEventArgs(new object[] {
			0,
			878565631
		}));
		SingletonClass<GameEventManager>.Instance.Notify("UpdateScore", new GameEventArgs(new object[] {
			0,
			878565631
		}));

		started = true;
		animator.SetBool("Run", true);
		AudioController._.StartGame();
		WorldCreator._.StartRun();
    }

	public void EndRun()
	{
		ScoreController._.isInGame = false;
		started = false;
		ScoreController._.runCounter += 1;

		float toWaitTime = 0.25f;
		// Runs 4, 8, 12 and so on show an interstitial and wait 1.5 s before reloading; other runs
		// wait 0.25 s.
		if (ScoreController._.runCounter % 4 == 0) {
			toWaitTime = 1.5f;
            Ads._.PlayInterstitialAd();
		}
		
		ScoreController._.ResetObjects ();
		SingletonClass<GameEventManager>.Instance.Notify("OnScoreIncrease", new GameEventArgs(new object[] {
			ScoreController._.score
		}));
		SingletonClass<GameEventManager>.Instance.Notify("UpdateScore", new GameEventArgs(new object[] {
			ScoreController._.score
		}));

		
        Singleton<StatManager>.Instance.SaveAllStats();
        AudioController._.StopLava();
        Invoke ("ResetScene", toWaitTime);
	}

	private void ResetScene() {
		SceneManager.LoadScene (SceneManager.GetActiveScene().name);
	}

	public void DoRevive() {
		ResetPositionRevive ();
		runCount = 0;
		// Resetting the counter restarts the interstitial and promo cadence that depends on it.
		ScoreController._.runCounter = 0;
		deathParticles.SetActive (false);
		hearts = 3;
		mercyInvincibility = 0.25f;
		// The player stays frozen at the revive spot until the next tap.
		waitingAfterRevive = true;
		AudioController._.StartGame();
	}

}
