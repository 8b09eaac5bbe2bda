using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
	/// <summary>
	/// The start: does the host's part for every scene the game loads. It builds the Bootstrap
	/// scene's objects (and each loaded scene's through Scenes.Hook), runs frames in real time,
	/// prints the game's log, each scene the game loads and the screen when it changes, and reads
	/// typed lines: a button's name clicks it, an input action's name presses it, up/down/left/right
	/// step the navigation axis, "key U" presses a keyboard key, "point name" points the mouse at an
	/// object, "click"/"rightclick" press its buttons, "quit" ends. A line waits until its screen is
	/// ready for it. With --restore, the saved match is resumed once the menu has loaded.
	/// </summary>
	public static class Program
	{
		private const float FrameTime = 1f / 60f;
		private const float WaitSeconds = 10f;

		public static void Main(string[] args)
		{
			var loaded = 0;
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				loaded++;
				Console.WriteLine($"[scene loaded] {scene.name}");
			};
			Scenes.Hook();
			if (Array.IndexOf(args, "--restore") >= 0) Scenes.RestoreOnMenu();
			SceneManager.SetStartScene("Bootstrap");
			BootstrapScene.Build();

			var lines = new BlockingCollection<string>();
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null) lines.Add(line.Trim());
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();

			var pending = new Queue<string>();
			var waited = 0f;
			var loadedAtLast = 0;
			var idle = 0f;
			while (!StandIn.QuitRequested)
			{
				while (lines.TryTake(out var typed))
					if (typed.Length > 0) pending.Enqueue(typed);
				if (pending.Count > 0 && OnScreen.Ready(pending.Peek()))
				{
					var line = pending.Dequeue();
					if (line == "quit") break;
					OnScreen.Act(line);
					waited = 0;
					loadedAtLast = loaded;
				}
				else if (pending.Count > 0 && (waited = OnScreen.Moving ? 0 : waited + FrameTime) > WaitSeconds)
				{
					Console.WriteLine($"No button or action \"{pending.Dequeue()}\" on screen.");
					waited = 0;
				}
				try
				{
					var screen = OnScreen.Step(FrameTime);
					if (!string.IsNullOrEmpty(screen)) Console.WriteLine(screen);
				}
				catch (TargetInvocationException e)
				{
					Console.WriteLine("Error: " + e.InnerException);
				}

				// With input closed and every line done, the start runs until a scene loads after the
				// last line (or a while without one).
				idle = lines.IsCompleted && pending.Count == 0 ? idle + FrameTime : 0;
				if (idle > 0 && (loaded > loadedAtLast || idle > WaitSeconds)) break;
				Thread.Sleep((int)(FrameTime * 1000));
			}
			PlayerPrefs.Save();
		}
	}
}
