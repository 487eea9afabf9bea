/*
 * Tests the counting scene in loop time, so no test waits in real time. Run and RunUntil advance
 * by whole 0.02 s steps, and Started and Counting load the scene and bring it to the start press
 * or to the first count. Time and the player loop's lists are static, so loop time keeps rising
 * across tests, and each new load drops the previous scene's behaviours.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// One class: the engine's state is static, so the tests run one after another.
public class CountingSceneTests {

	static void Run (float seconds) {
		// Subtracting 0.001 stops float drift from adding an extra step. A 0.1 s run is five
		// steps, and a sum that rounds to just under the end would otherwise take a sixth.
		for (float end = Time.time + seconds - 0.001f; Time.time < end;)
			PlayerLoop.Step ();
	}

	static void RunUntil (Func<bool> condition) {
		for (int steps = 0; !condition (); steps++) {
			Assert.True (steps < 20000, "not within 400 s of loop time");
			PlayerLoop.Step ();
		}
	}

	// the scene loaded and its start button pressed
	static CountingSceneManager Started () {
		CountingSceneManager scene = CountingScene.Load ();
		// This one step runs the new manager's Awake and Start, so the start press comes after
		// them.
		PlayerLoop.Step ();
		scene.SetStateToStart ();
		return scene;
	}

	static CountingSceneManager Counting () {
		CountingSceneManager scene = Started ();
		RunUntil (() => scene.Number.text == "1");
		return scene;
	}

	[Fact]
	public void StartCountsDownThreeSecondsThenCountsFromOne () {
		CountingSceneManager scene = Started ();
		Run (0.1f);
		Assert.Equal ("Counting will start in 3 seconds", scene.ReadyText.text);
		Assert.False (scene.startBTn.activeSelf);
		// At 2.9 s after the press no number is shown yet, and at 3.1 s it shows 1, so counting
		// begins between those two times.
		Run (2.8f);
		Assert.Equal ("", scene.Number.text);
		Run (0.2f);
		Assert.False (scene.panel.activeSelf);
		Assert.Equal ("1", scene.Number.text);
		Assert.Equal ("Breath\nin", scene.BreathingText.text);
	}

	[Fact]
	public void CountsOneABreathUpToNineAndDown () {
		CountingSceneManager scene = Counting ();
		Run (2.1f);
		Assert.Equal ("Breath\nout", scene.BreathingText.text);
		Assert.True (scene.Number.color.a > 0.9f);
		RunUntil (() => scene.BreathingText.text == "Breath\nin");
		Assert.True (scene.Number.color.a < 0.05f);
		Run (0.1f);
		Assert.Equal ("2", scene.Number.text);
		// These counts expect 4 s per breath: seven more counts in 28.5 s, and 4 s after nine the
		// count goes back down to eight.
		Run (28.5f);
		Assert.Equal ("9", scene.Number.text);
		Run (4f);
		Assert.Equal ("8", scene.Number.text);
	}

	[Fact]
	public void VoiceClipAfterSixBreathsTurnsTheBreathDownAtTheSavedLevel () {
		CountingSceneManager scene = Counting ();
		Assert.Equal (0.5f, scene.AS.volume);
		Assert.Equal (0.5f, scene.ASBreath.volume);
		// ES2.txt is read from the working folder. The finally block deletes it, so later tests
		// see the default 0.5 level again.
		File.WriteAllText ("ES2.txt", "voiceLevel=0.8\n");
		try {
			scene = Counting ();
			Assert.Equal (0.8f, scene.AS.volume);
			Assert.Equal (0.8f, scene.ASBreath.volume);
			Run (28.1f);
			Assert.False (scene.AS.isPlaying);
			Run (0.3f);
			Assert.True (scene.AS.isPlaying);
			Assert.Contains (scene.AS.clip, scene.breath.Skip (2));
			Assert.Equal (0.15f, scene.ASBreath.volume);
			RunUntil (() => !scene.AS.isPlaying);
			Run (0.1f);
			Assert.Equal (0.8f, scene.ASBreath.volume);
		} finally {
			File.Delete ("ES2.txt");
		}
	}

	[Fact]
	public void ThreeSessionsWithAPauseBetweenThenFinishedScene () {
		CountingSceneManager scene = Counting ();
		for (int session = 1; session < 3; session++) {
			RunUntil (() => scene.sesPanel.activeSelf);
			Assert.StartsWith ("You have completed session " + session, scene.SessionText.text);
			Run (3.1f);
			Assert.False (scene.sesPanel.activeSelf);
			Assert.Equal ("1", scene.Number.text);
		}
		// After the second session panel, the third session ends by loading FinishedScene instead
		// of showing a panel.
		RunUntil (() => SceneManager.loadedScene != "CountingScene");
		Assert.Equal ("FinishedScene", SceneManager.loadedScene);
	}

	[Fact]
	public void PauseHoldsTheCountAndStartGoesOnFromIt () {
		CountingSceneManager scene = Counting ();
		Run (5f);
		string number = scene.Number.text;
		float alpha = scene.Number.color.a;
		scene.SetStateToPause ();
		// While paused, ten seconds of steps leave both the count and its fade unchanged.
		Run (10f);
		Assert.Equal (number, scene.Number.text);
		Assert.Equal (alpha, scene.Number.color.a);
		scene.SetStateToStart ();
		Run (0.1f);
		Assert.Equal ("Counting will start in 3 seconds", scene.ReadyText.text);
		Run (3f);
		Assert.Equal ("", scene.ReadyText.text);
		Assert.Equal (number, scene.Number.text);
		Run (0.5f);
		Assert.True (scene.Number.color.a > alpha);
		Run (2.6f);
		Assert.Equal ((int.Parse (number) + 1).ToString (), scene.Number.text);
	}
}
