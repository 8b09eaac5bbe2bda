using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
	/// <summary>
	/// The start: does the host's part for the Bootstrap scene. It builds the scene's objects, runs
	/// frames in real time, prints the game's log and each scene the game loads, and reads typed
	/// lines: a language button's name clicks that button; "quit" ends.
	/// </summary>
	public static class Program
	{
		private const float FrameTime = 1f / 60f;

		public static void Main()
		{
			SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"[scene loaded] {scene.name}");
			SceneManager.SetStartScene("Bootstrap");
			var bootstrap = BootstrapScene.Build();

			var lines = new BlockingCollection<string>();
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null) lines.Add(line.Trim());
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();

			string shown = null;
			var closedAt = -1f;
			while (!StandIn.QuitRequested)
			{
				if (lines.TryTake(out var line))
				{
					if (line == "quit") break;
					if (line.Length > 0 && !BootstrapScene.Click(bootstrap, line)) Console.WriteLine($"No button \"{line}\" on screen.");
				}
				StandIn.Step(FrameTime);
				var screen = BootstrapScene.Describe(bootstrap);
				if (screen != null && screen != shown) Console.WriteLine(shown = screen);

				// With input closed, the start runs until the game has left the Bootstrap scene.
				if (lines.IsCompleted && closedAt < 0) closedAt = Time.unscaledTime;
				if (closedAt >= 0 && (SceneManager.GetActiveScene().name != "Bootstrap" || Time.unscaledTime - closedAt > 30f)) break;
				Thread.Sleep((int)(FrameTime * 1000));
			}
			PlayerPrefs.Save();
		}
	}
}
