using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Example;
using Game;
using Menus;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class FeedbackTests
	{
		private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "feedback-" + Guid.NewGuid());

		private static FeedbackCanvas OpenFeedback(string dataPath)
		{
			StandIn.Reset(dataPath);
			Scenes.Hook();
			SceneManager.LoadScene("Menu");
			Assert.True(OnScreen.Do("Feedback"));
			return UnityEngine.Object.FindObjectOfType<FeedbackCanvas>();
		}

		/// <summary>Sends the text, then runs frames (in real time, for the mail's round trip) until a
		/// message shows; returns its term.</summary>
		private static string Send(string text)
		{
			Assert.True(OnScreen.Do("InputField = " + text) && OnScreen.Do("Send"));
			// The loop allows up to 1000 frames, each at least 5 ms of real time, so the
			// background request has time to finish.
			for (var frame = 0; frame < 1000 && !MessageQueue.Instance.MessagePanel.activeSelf; frame++)
			{
				OnScreen.Step();
				Thread.Sleep(5);
			}
			var term = MessageQueue.Instance.MessageLabel.Term;
			// After the term is read, 3.5 s of game time run before Send returns.
			StandIn.Run(3.5f);
			return term;
		}

		[Fact]
		public void AShortTextIsRefused_AProperOneIsMailed_ASecondSendWaitsOutTheSpamTimeout()
		{
			var feedback = OpenFeedback(_dataPath);
			Assert.Equal("k_message_feedback_to_short", Send("Too short"));

			// Binding port 0 lets the system pick a free port; the probe is closed so the
			// HttpListener can take that port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			using var listener = new HttpListener();
			listener.Prefixes.Add($"http://127.0.0.1:{port}/");
			listener.Start();
			feedback.Host = $"http://127.0.0.1:{port}";
			var mail = Task.Run(async () =>
			{
				var context = await listener.GetContextAsync();
				var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
				// The listener answers the single request with 202 and returns its path and body
				// for the checks below.
				context.Response.StatusCode = 202;
				context.Response.Close();
				return (context.Request.Url.AbsolutePath, body);
			});

			Assert.Equal("k_message_feedback_sent", Send("The weekend cards are great fun."));
			Assert.True(mail.Wait(1000));
			Assert.Equal("/v3/mail/send", mail.Result.AbsolutePath);
			Assert.Contains("The weekend cards are great fun.", mail.Result.body);
			Assert.False(feedback.Form.gameObject.activeSelf);

			Assert.True(OnScreen.Do("Feedback"));
			// An immediate second send is refused with the spam wait term.
			Assert.Equal("k_message_feedback_spam_wait", Send("The weekend cards are great fun, again."));
		}

		[Fact]
		public void AFailedSendIsReportedAsFailed_TheFormStaysOpen()
		{
			var feedback = OpenFeedback(_dataPath);
			Assert.Equal(MenuSceneLooks.FeedbackHost, feedback.Host);
			Assert.Equal("k_message_failed_to_send_feedback", Send("Nothing listens on this machine."));
			// After a failure the form stays open and Send is usable again.
			Assert.True(feedback.Form.gameObject.activeSelf && feedback.SendButton.interactable);
		}

		[Fact]
		public void TheDiscordButtonOpensItsLink_TheAboutListFillsFromTheBackerList()
		{
			var resources = StandIn.ResourcesPath;
			StandIn.ResourcesPath = Directory.CreateDirectory(Path.Combine(_dataPath, "Resources")).FullName;
			// The backer names are padded and end with CRLF; the label must show them trimmed and
			// joined by a single newline.
			File.WriteAllText(Path.Combine(StandIn.ResourcesPath, "Backers.txt"), "  Ann \r\n Bo \r\n");
			var log = new StringWriter();
			var console = Console.Out;
			Console.SetOut(log);
			try
			{
				StandIn.Reset(_dataPath);
				Scenes.Hook();
				SceneManager.LoadScene("Menu");
				Assert.True(OnScreen.Do("Discord"));
			}
			finally
			{
				// The console and ResourcesPath are restored even if a press fails; the captured
				// log still holds the opened link.
				Console.SetOut(console);
				StandIn.ResourcesPath = resources;
			}
			Assert.Contains("Open URL: https://discord.example/invite", log.ToString());
			Assert.True(OnScreen.Do("Settings") && OnScreen.Do("About"));
			Assert.Equal("Ann\nBo", UnityEngine.Object.FindObjectOfType<AboutMenu>().BackersLabel.text);
		}
	}
}
