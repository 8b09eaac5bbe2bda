/*
 * Runs the bootstrap scene three times on one temporary data path, so saves carry over from run to
 * run. In the first run the language picker shows, choosing German saves it, and the loading
 * screen leads to the Menu scene. The second run skips the picker and restores German, and the
 * third falls back to English when the saved value is unknown. The assembly attribute runs all
 * tests one after another, since each of them resets the same static StandIn state.
 */
using System;
using System.IO;
using Example;
using Game;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class BootstrapTests
	{
		private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "bootstrap-" + Guid.NewGuid());

		[Fact]
		public void FirstRunSavesThePickedLanguageAndLoadsTheMenuAfterTheBlink_LaterRunSkipsThePicker()
		{
			StandIn.Reset(_dataPath);
			var bootstrap = BootstrapScene.Build();
			StandIn.Run(0.1f);
			Assert.True(bootstrap.LanguageSelectionCanvas.gameObject.activeSelf);
			Assert.False(bootstrap.LoadingCanvas.gameObject.activeSelf);

			Assert.True(OnScreen.Click("German"));
			Assert.Equal(200, SaveManager.GetInt("14", 0));
			Assert.True(SaveManager.HasKey("LanguageSetForTheFirstTime"));
			Assert.False(bootstrap.LanguageSelectionCanvas.gameObject.activeSelf);
			Assert.True(bootstrap.LoadingCanvas.gameObject.activeSelf);

			var fries = bootstrap.LoadingCanvas.LoadingFries.AnimationState;
			string loaded = null;
			float blinkAt = -1, loadedAt = -1;
			SceneManager.sceneLoaded += (scene, mode) => { loaded = scene.name; loadedAt = Time.time; };
			// The loop runs at most 600 steps of 1/60 s, which is ten game seconds, and stops once
			// sceneLoaded has named a scene.
			for (var frame = 0; frame < 600 && loaded == null; frame++)
			{
				StandIn.Step(1f / 60f);
				if (blinkAt < 0 && fries.GetCurrent(0)?.Animation.Name == "blink") blinkAt = Time.time;
			}
			Assert.Equal("Menu", loaded);
			// The Menu scene must load at least 3.2 s after track 0 first plays "blink", and
			// blinkAt stays -1 if it never did.
			Assert.True(blinkAt >= 0 && loadedAt - blinkAt >= 3.2f);

			// The language is set to English first, so German after the rebuild can only come from
			// the save.
			LocalizationManager.CurrentLanguage = "English";
			StandIn.Reset(_dataPath);
			bootstrap = BootstrapScene.Build();
			StandIn.Run(0.1f);
			Assert.False(bootstrap.LanguageSelectionCanvas.gameObject.activeSelf);
			Assert.True(bootstrap.LoadingCanvas.gameObject.activeSelf);
			Assert.Equal("German", LocalizationManager.CurrentLanguage);

			// An unknown saved language falls back to English.
			StandIn.Reset(_dataPath);
			SaveManager.SetInt("14", 900);
			BootstrapScene.Build();
			StandIn.Run(0.1f);
			Assert.Equal("English", LocalizationManager.CurrentLanguage);
		}
	}
}
