// The start: builds the counting scene as its Unity scene file would, runs the player loop in real time
// and takes the start and pause buttons as typed lines.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// LoadScene comes first because it unloads every behaviour whose object is not kept, so a manager
/// added before it would never be stepped. The fields are then filled in as the scene file would
/// fill them, before the manager's first step.
/// </summary>
public static class CountingScene {

	public static CountingSceneManager Load () {
		SceneManager.LoadScene ("CountingScene");
		CountingSceneManager manager = new GameObject ("CountingSceneManager").AddComponent<CountingSceneManager> ();
		manager.Number = Label ("Number");
		manager.BreathingText = Label ("BreathingText");
		manager.IntroText = Label ("IntroText");
		manager.SessionText = Label ("SessionText");
		manager.ReadyText = Label ("ReadyText");
		manager.startBTn = new GameObject ("startBTn");
		manager.panel = new GameObject ("panel");
		manager.sesPanel = new GameObject ("sesPanel");
		manager.sesPanel.SetActive (false);
		manager.AS = new GameObject ("AS").AddComponent<AudioSource> ();
		manager.ASBreath = new GameObject ("ASBreath").AddComponent<AudioSource> ();
		// silent placeholders: 0 breath in, 1 breath out, 2 to 14 the voice clips
		manager.breath = Enumerable.Range (0, 15).Select (i => new AudioClip { length = i < 2 ? 2f : 5f }).ToArray ();
		return manager;
	}

	static Text Label (string name) {
		return new GameObject (name).AddComponent<Text> ();
	}

	static void Main () {
		CountingSceneManager manager = Load ();
		Text[] texts = { manager.Number, manager.BreathingText, manager.IntroText, manager.SessionText, manager.ReadyText };
		ConcurrentQueue<string> presses = new ();
		// Console reads block, so a background thread collects the typed lines into a concurrent
		// queue. IsBackground lets the process end while ReadLine is still waiting.
		new Thread (() => {
			string line;
			while ((line = Console.ReadLine ()) != null)
				presses.Enqueue (line.Trim ());
		}) { IsBackground = true }.Start ();
		Stopwatch clock = Stopwatch.StartNew ();
		string shown = "";
		while (SceneManager.loadedScene == "CountingScene") {
			// Queued presses are handled here on the loop's own thread, so the manager is only
			// touched between steps.
			while (presses.TryDequeue (out string press)) {
				if (press == "start")
					manager.SetStateToStart ();
				else if (press == "pause")
					manager.SetStateToPause ();
			}
			PlayerLoop.Step ();
			string line = string.Join (" | ", texts.Select (text => text.text.Replace ("\n", " ")));
			// A line is printed only when some label has changed, with newlines flattened so each
			// state stays on one console line.
			if (line != shown)
				Console.WriteLine ("{0,7:0.00} s  {1}", Time.time, shown = line);
			// Loop time gains 0.02 s per step, and sleeping off its lead keeps it at wall-clock
			// pace. For example, at Time.time 1.0 with 0.97 s elapsed it sleeps 0.03 s. When it is
			// behind, it steps again at once to catch up.
			double wait = Time.time - clock.Elapsed.TotalSeconds;
			if (wait > 0)
				Thread.Sleep (TimeSpan.FromSeconds (wait));
		}
		Console.WriteLine (SceneManager.loadedScene);
	}
}
