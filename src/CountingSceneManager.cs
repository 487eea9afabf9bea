/*
 * Runs a breathing exercise as a state machine advanced from FixedUpdate: UI calls move it from
 * INTRO to READY, and after a 3-second Invoke to START. While counting, every half breath period
 * the screen and audio alternate between a "Breath in" and a "Breath out" prompt, and the number
 * shown climbs from 1 to 9 and falls back to 0. Each time the count reaches 0 a session ends;
 * after the third, FinishedScene is loaded, otherwise a 3-second SESSION interval resets the
 * counters. Pause freezes the DOTween animations until the READY countdown restarts them.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class CountingSceneManager : MonoBehaviour {
	
	public enum STATE {
		INTRO,READY, START,PAUSE,SESSION,FINISHED
	}
	/// <summary>
	/// Static, so other scripts can read or set the current phase without a reference to this
	/// component.
	/// </summary>
	public static STATE state;

	CalibrateScript cs;
	public Text Number;
	public Text BreathingText;
	public Text IntroText;
	public Text SessionText;
	public Text ReadyText;
	public GameObject startBTn;

	public AudioSource AS;
	public AudioSource ASBreath;
	public AudioClip[] breath;

	public GameObject panel;
	public GameObject sesPanel;



	float BreathTime;
	/// <summary>
	/// Half the calibrated breath length; each in or out phase lasts this long, and the number
	/// changes once per full breath.
	/// </summary>
	float BreathTimeDevided;


	float countNumber;

	private float sessionCount;

	float countTimer;
	float breathTimer;
	float sessionInterlood;
	/// <summary>
	/// Counts finished half-breath phases; two of them, one in and one out, step countNumber once.
	/// </summary>
	float updateNumberTwo;
	/// <summary>
	/// Counts breath-in cues played this session; at 6 a random voice clip plays once.
	/// </summary>
	float breathCountSwitch;
	float numberZog;

	float startStateCountDown;
	public static bool countingDirection;

	bool countTimerReached;
	/// <summary>
	/// True while the in-phase is running, so the next half-period switches to "Breath out"; false
	/// means the next switch is back to "Breath in".
	/// </summary>
	bool breathTimerReached;
	bool setOnce;
	bool playingRandom;

	bool switchOnce;
	bool playOncePerSession;
	/// <summary>
	/// Set once the count falls to 1 on the way down, which stops further breath-in prompts and
	/// sounds.
	/// </summary>
	bool onlyGoingDown;

	public bool overrideSettings;


	// Use this for initialization
	void Awake () {
		// Reads the breath length from CalibrateScript's static field, so that value must be set
		// before this scene loads.
		BreathTime = CalibrateScript.breathTime;
		BreathTimeDevided = BreathTime / 2;

		if (ES2.Exists ("voiceLevel")) {
			AS.volume = ES2.Load<float> ("voiceLevel");
		} else {
			AS.volume = 0.5f;
		}


	}

	/// <summary>
	/// breathTimerReached starts true, so the first phase change after counting starts is to
	/// "Breath out".
	/// </summary>
	void Start () {
		state = STATE.INTRO;
		sessionCount = 0;
		countNumber = 1;
		countTimer = 0f;
		breathTimer = 0;
		breathTimerReached = true;
		countingDirection = false;
		breathCountSwitch = 0;
		numberZog = 0;
		BreathingText.GetComponent<Text> ().fontSize = 80;
		Number.GetComponent<Text> ().fontSize = 400;
		ASBreath.Play ();
	}

	void FixedUpdate () {

		GVU ();
		switch (state) {
		case STATE.INTRO:
			Intro ();
			break;
		case STATE.READY:
			Ready ();
			break;
		case STATE.START:
			Counting ();
			break;
		case STATE.PAUSE:
			Pause ();
			break;
		case STATE.SESSION:
			// Time.deltaTime inside FixedUpdate gives the fixed step, so this adds up to real
			// seconds spent in the session break.
			sessionInterlood += Time.deltaTime;
			Session ();
			break;
		case STATE.FINISHED:
			Finished ();
			break;
		}

	}
	public void Intro()
	{
		SessionText.GetComponent<Text> ().color = new Color (0f, 0f, 0f, 1.0f);

	}
	public void Ready()
	{
		startStateCountDown += Time.deltaTime;
		// Example: after 1.4 s, (int)1.4 is 1, so the text reads 2 seconds.
		string count = "" + (3 - (int)startStateCountDown);

		ReadyText.GetComponent<Text> ().text = "Counting will start in " + count + " seconds";
		IntroText.GetComponent<Text> ().text = "";
		startBTn.SetActive (false);

	}
	public void Counting()
	{
		print ("ASBreath Volume: " + ASBreath.volume);

		DOTween.PlayAll ();
		// Restores the breath volume from the saved voiceLevel, or 0.5, once the voice clip
		// started by PlayRandomClip has ended.
		if (AS.isPlaying == false)
		{
			if (ES2.Exists("voiceLevel"))
			{
				overrideSettings = false;
				ASBreath.volume = ES2.Load<float>("voiceLevel");
			}
			else
				if (ES2.Exists("voiceLevel") == false)
			{
				ASBreath.volume = 0.5f;
				overrideSettings = false;
			}

		}

		// Runs once at the start of each session to reset the UI and play the first in-breath.
		// Session clears setOnce again so this replays.
		if (setOnce == false) {
			BreathingText.GetComponent<Text> ().text = "Breath\nin";
			SessionText.GetComponent<Text> ().text = "";
			ReadyText.GetComponent<Text> ().text = "";
			panel.SetActive (false);

			IntroText.GetComponent<Text> ().enabled = false;
			startBTn.SetActive (false);
			setOnce = true;

			ASBreath.clip = breath [0];
			ASBreath.Play ();
			BreathingText.GetComponent<Text> ().text = "Breath\nin";
			BreathingText.GetComponent<Text> ().DOFade (1, BreathTimeDevided).Play ();
			BreathingText.GetComponent<Text> ().transform.DOScale (1f, BreathTimeDevided).Play ();

			Number.GetComponent<Text> ().DOFade (1, BreathTimeDevided).Play ();
			Number.GetComponent<Text> ().transform.DOScale (1f, BreathTimeDevided).Play ();


		}
		Number.GetComponent<Text> ().text = "" + countNumber;
		breathTimer += Time.deltaTime;



		// Up from 1 to 9 takes 8 steps and down from 9 to 0 takes 9 steps, at one full breath per
		// step.
		if (countNumber >= 9) {
			countingDirection = true;
		}
		if (countingDirection == false) {
			if (updateNumberTwo >= 2) {
				countNumber++;
				updateNumberTwo = 0;
			}
		} else if (countingDirection == true) {
			if (updateNumberTwo >= 2) {
				countNumber--;
				updateNumberTwo = 0;
				if (countNumber <= 1) {
					onlyGoingDown = true;
				}
			}
			// The state change stops Counting from being called again, so sessionCount rises only
			// once per session.
			if (countNumber <= 0) {
				sessionCount++;
				if (sessionCount == 3) {
					state = STATE.FINISHED;
					SceneManager.LoadScene ("FinishedScene");
				} else {
					state = STATE.SESSION;

				}
			}
		}

		if (breathTimer >= BreathTimeDevided) {
			
			breathTimer = 0;
			updateNumberTwo++;
			// The in-phase branch. It runs after "Breath out", so prompts alternate every
			// BreathTimeDevided seconds.
			if (breathTimerReached == false) {
				if (onlyGoingDown == false) {
					breathTimerReached = true;
	
					BreathingText.GetComponent<Text> ().text = "Breath\nin";
					BreathingText.GetComponent<Text> ().DOFade (1, BreathTimeDevided).Play ();
					BreathingText.GetComponent<Text> ().transform.DOScale (1f, BreathTimeDevided).Play ();

					Number.GetComponent<Text> ().DOFade (1, BreathTimeDevided).Play ();
					Number.GetComponent<Text> ().transform.DOScale (1f, BreathTimeDevided).Play ();

				}


				if (playOncePerSession == false) {
					// Only the 7th in-breath cue of a session triggers the random voice clip.
					// After that, playOncePerSession keeps it from firing again until Session
					// resets it.
					if (breathCountSwitch >= 6) {

						PlayRandomClip ();
						playOncePerSession = true;
						breathCountSwitch = 0;

						ASBreath.clip = breath [0];
						ASBreath.Play ();
						overrideSettings = true;
					} else
						if (onlyGoingDown == false) {
						ASBreath.clip = breath [0];
						ASBreath.Play ();
						breathCountSwitch++;
					} 
				} else
				if (onlyGoingDown == false) {
					ASBreath.clip = breath [0];
					ASBreath.Play ();
				}

			}
			else if (breathTimerReached == true) {
				breathTimerReached = false;
			
				BreathingText.GetComponent<Text> ().text = "Breath\nout";
				BreathingText.GetComponent<Text> ().DOFade (0, BreathTimeDevided).SetEase (Ease.InQuad).Play ();
				BreathingText.GetComponent<Text> ().transform.DOScale (0.9f, BreathTimeDevided).SetEase (Ease.InQuad).Play ();

				Number.GetComponent<Text> ().DOFade (0, BreathTimeDevided).SetEase (Ease.InQuad).Play ();
				Number.GetComponent<Text> ().transform.DOScale (0.9f, BreathTimeDevided).SetEase (Ease.InQuad).Play ();

				ASBreath.clip = breath [1];
				ASBreath.Play ();
			}

		}

	}
	/// <summary>
	/// Lowers the breath track to 0.15 so the voice clip on AS can be heard; Counting brings the
	/// volume back when AS stops.
	/// </summary>
	public void PlayRandomClip()
	{

		ASBreath.volume = 0.15f;
		print ("ASBreath Volume: " + ASBreath.volume);
		// The int overload excludes the upper bound, so the index is 2 to 14. Slots 0 and 1 hold
		// the in and out breath clips.
		int random = UnityEngine.Random.Range (2, 15);

		AS.clip = breath [random];
		AS.Play ();
	}

	public void Pause()
	{
		DOTween.PauseAll ();
		// Runs on every fixed step while paused. It kills the tweens tagged with this and rebuilds
		// paused copies that match the current phase, with the same targets as the out or in
		// fades.
		DOTween.Kill (this);
		if (breathTimerReached == true) {
			BreathingText.GetComponent<Text> ().DOFade (0, BreathTimeDevided).SetEase (Ease.InQuad).SetId (this).Pause ();
			BreathingText.GetComponent<Text> ().transform.DOScale (0.9f, BreathTimeDevided).SetEase (Ease.InQuad).SetId (this).Pause ();

			Number.GetComponent<Text> ().DOFade (0, BreathTimeDevided).SetEase (Ease.InQuad).SetId (this).Pause ();
			Number.GetComponent<Text> ().transform.DOScale (0.9f, BreathTimeDevided).SetEase (Ease.InQuad).SetId (this).Pause ();

		} else {
			BreathingText.GetComponent<Text> ().DOFade (1, BreathTimeDevided).SetId (this).Pause ();
			BreathingText.GetComponent<Text> ().transform.DOScale (1f, BreathTimeDevided).SetId (this).Pause ();

			Number.GetComponent<Text> ().DOFade (1, BreathTimeDevided).SetId (this).Pause ();
			Number.GetComponent<Text> ().transform.DOScale (1f, BreathTimeDevided).SetId (this).Pause ();


		}

	}

	public void Session()
	{
		sesPanel.SetActive (true);



		Number.GetComponent<Text> ().text = "";
		BreathingText.GetComponent<Text> ().text = "";
		SessionText.GetComponent<Text> ().fontSize = 50;
		SessionText.GetComponent<Text> ().color = new Color (0f, 0f, 0f, 1.0f);
		SessionText.GetComponent<Text> ().text = "You have completed session "+sessionCount+"\n Your next session will begin in 3 seconds.";
		// After 3 seconds, resets the per-session counters and flags and returns to START with
		// setOnce false.
		if (sessionInterlood >= 3) {
			sesPanel.SetActive (false);
			countNumber = 1;
			countTimer = 0f;
			breathTimer = 0;
			breathTimerReached = true;
			countingDirection = false;
			state = STATE.START;
			sessionInterlood = 0;
			SessionText.GetComponent<Text> ().text = "";
			setOnce = false;
			breathCountSwitch = 0;
			playOncePerSession = false;
			onlyGoingDown = false;

		}

	}
	public void Finished()
	{
		// Only updates the message; FinishedScene was already loaded when the third session ended
		// in Counting.
		SessionText.GetComponent<Text> ().fontSize = 20;
		SessionText.GetComponent<Text> ().text = "Completed 3 Sesison  - returning to main menu in 3 seconds";


	}
	public void GVU()
	{
	}

	public void SetStateToPause()
	{
		state = STATE.PAUSE;
	}
	public void SetStateToStart()
	{
		state = STATE.READY;
		startStateCountDown = 0;
		// READY only shows the countdown text; the switch to START happens when this delayed call
		// fires 3 seconds later.
		Invoke ("startme", 3f);
	}
	public void startme()
	{
		state = STATE.START;
		ReadyText.GetComponent<Text> ().text = "";
		// Removes the paused tweens that Pause created, before Counting calls DOTween.PlayAll.
		DOTween.Kill (this);
	}
}
