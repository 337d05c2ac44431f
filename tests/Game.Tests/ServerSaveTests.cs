/*
 * Checks server saved games against a SaveServer run in-process on a free loopback port, with the
 * single account ana:secret. xUnit makes a new instance for each test, so the constructor starts a
 * fresh server and Dispose stops it. Start opens the game on the server input screen with both
 * recorder addresses set, LogIn fills the fields, and Await pumps frames in real time while the
 * server thread answers. Write seeds ana's save by calling the server directly, and NextLogin
 * reads back what the server stores by way of a salt request followed by a login.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Server saved games: the save-server stand-in runs here on a free loopback port (account
// ana:secret) and the start scene, behind the gate, has its server recorder pointed at it.
public class ServerSaveTests : IDisposable
{
	/// <summary>
	/// Only ana with secret is accepted; bob and a wrong password make up the failed-login cases.
	/// </summary>
	private SaveServer server = new SaveServer(new[] { new KeyValuePair<string, string>("ana", "secret") });
	private string address;

	public ServerSaveTests()
	{
		// The port is found and released before the server binds it.
		int port = FreePort();
		address = "http://127.0.0.1:" + port + "/";
		server.Start(port);
	}

	public void Dispose()
	{
		server.Stop();
	}

	[Fact]
	public void LoginSearchesThenShowsThePlayScreenAndEmptyFieldsDoNothing()
	{
		using(Host host = Start(address))
		{
			// A space for the password, or an empty name, must leave no hourglass, so no search
			// starts.
			LogIn(host, "ana", " ");
			LogIn(host, "", "secret");
			Assert.Null(Host.Find<Image>("Hourglass"));

			LogIn(host, "ana", "secret");
			Assert.NotNull(Host.Find<Image>("Hourglass"));
			Assert.Contains("SEARCHING", Host.ScreenText());
			// The answer arrives on the server's thread, hence Await. The name field is gone once
			// the play screen shows.
			Assert.True(Await(() => Host.Find<Button>("Play") != null));
			Assert.Contains("SAVED GAME FOUND ON THE SERVER. PLAY OR ERASE IT? \"ana\"", Host.ScreenText());
			Assert.Null(Host.Find<InputField>("NameInput"));
		}
	}

	// The answers ServerRecorder takes as a failed login: no salt, no uid, an HTTP error.
	[Theory]
	[InlineData("bob", "secret", false, "salt request answer message came with no salt")]
	[InlineData("ana", "wrong", false, "hash validation answer message came with no uid")]
	[InlineData("ana", "secret", true, "salt request answer came with an error")]
	public void AFailedLoginShowsNotFoundAndBackReturnsToTheInput(string name, string password, bool silentServer, string logged)
	{
		// A listener that never answers; stopping it resets the waiting request (an HTTP error).
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		using(Host host = Start(silentServer == true ? "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/" : address))
		{
			LogIn(host, name, password);
			if(silentServer == true)
			{
				// No answer yet: the search text grows a dot every 0.4 s.
				host.Run(0.9f);
				Assert.Contains("SEARCHING..", Host.ScreenText());
				Assert.DoesNotContain("SEARCHING...", Host.ScreenText());
				silent.Stop();
			}
			Assert.True(Await(() => Host.ScreenText().Contains("NO SAVED GAME WAS FOUND")));
			Assert.Contains(logged, host.Log);
			// Back leads from the not-found screen to the server input screen, with Continue and
			// no Play.
			host.Click("Back");
			Assert.DoesNotContain("NO SAVED GAME WAS FOUND", Host.ScreenText());
			Assert.Contains("TYPE YOUR NAME AND PASSWORD ON THE SERVER.", Host.ScreenText());
			Assert.NotNull(Host.Find<Button>("Continue"));
			Assert.Null(Host.Find<Button>("Play"));
		}
		// For the first two cases this is the listener's only stop; in the third it follows the
		// stop made mid-search.
		silent.Stop();
	}

	[Fact]
	public void PlayAppliesTheLoginReply()
	{
		// Each message must be accepted with {"ok":1}. Together they make up ana's save, which
		// Play loads.
		Write("{\"uid\":1,\"wch\":1,\"inv\":{\"3\":2,\"13\":1},\"si\":2,\"ec\":0}");
		Write("{\"uid\":1,\"wm\":1,\"mgs\":{\"4\":[1]}}");
		Write("{\"uid\":1,\"we\":1,\"evs\":{\"5\":[1]}}");
		MiniGameControllerCauldron cauldron = null;
		EventController worldEvent = null;
		using(Host host = Start(address))
		{
			// Scene 2 holds a cauldron with id 4 and an event with id 5, matching the keys in the
			// messages. Both save state, so the loaded values reach them.
			Engine.RegisterScene(2, () =>
			{
				cauldron = WorldScene.Live("Cauldron", gameObject =>
				{
					gameObject.tag = "MiniGameController";
					gameObject.GetComponent<MiniGameControllerCauldron>().id = 4;
					gameObject.GetComponent<MiniGameControllerCauldron>().savesState = true;
				}, typeof(AudioSource), typeof(MiniGameControllerCauldron)).GetComponent<MiniGameControllerCauldron>();
				worldEvent = WorldScene.Live("Event", gameObject =>
				{
					gameObject.tag = "EventController";
					gameObject.GetComponent<EventController>().eventId = 5;
					gameObject.GetComponent<EventController>().savesState = true;
				}, typeof(EventController)).GetComponent<EventController>();
			});
			LogIn(host, "ana", "secret");
			Assert.True(Await(() => Host.Find<Button>("Play") != null));
			host.Click("Play");
			Assert.True(host.RunUntil(() => host.scene.gameController.GetPlayerController() != null && host.scene.gameController.FadedIn() == true));

			// Every value expected here comes from the three messages written above.
			Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
			ItemInventory inventory = host.scene.gameController.GetPlayerController().GetItemInventory();
			Assert.Equal(2, inventory.GetItemQuantity(3));
			Assert.Equal(1, inventory.GetItemQuantity(13));
			Assert.Equal(new int[] { 1 }, cauldron.GetState().stateValues);
			Assert.True(worldEvent.CurrentlyFinished());
		}
	}

	[Fact]
	public void EraseAsksThenSendsRmAndTheNextLoginFindsAnEmptySave()
	{
		Write("{\"uid\":1,\"wch\":1,\"inv\":{\"3\":2},\"si\":1,\"ec\":0}");
		using(Host host = Start(address))
		{
			LogIn(host, "ana", "secret");
			Assert.True(Await(() => Host.Find<Button>("Play") != null));
			host.Click("Delete");
			Assert.Contains("ERASE THIS SAVED GAME ON THE SERVER? \"ana\"", Host.ScreenText());
			// Before Yes, the save is still on the server, and its uid comes back as a string.
			Assert.Equal("{\"uid\":\"1\",\"inv\":{\"3\":2},\"si\":1,\"ec\":0}", NextLogin());
			host.Click("Yes");
			// Polled with Await because the erase goes out asynchronously. Afterwards only the uid
			// is left, and the game stays on the play screen.
			Assert.True(Await(() => NextLogin() == "{\"uid\":\"1\"}"));
			Assert.NotNull(Host.Find<Button>("Play"));
		}
	}

	[Fact]
	public void BackFromThePlayScreenLeavesServerMode()
	{
		using(Host host = Start(address))
		{
			LogIn(host, "ana", "secret");
			Assert.True(Await(() => Host.Find<Button>("Play") != null));
			host.Click("Back");
			Assert.NotNull(Host.Find<InputField>("NameInput"));
			host.Click("Back");
			// After two Backs the game is anonymous: entering writes the local character file and
			// sends nothing to the server.
			host.EnterWorld(null);
			Assert.True(File.Exists(Path.Combine(host.dataPath, "CharacterState.dat")));
			Assert.DoesNotContain("save message being sent", host.Log);
		}
	}

	[Fact]
	public void SavesInServerModeQueueBehindTheOneInFlightAndTheNextLoginReturnsThem()
	{
		using(Host host = Start(address))
		{
			LogIn(host, "ana", "secret");
			Assert.True(Await(() => Host.Find<Button>("Play") != null));
			host.Click("Play");
			Assert.True(host.RunUntil(() => host.scene.gameController.GetPlayerController() != null && host.scene.gameController.FadedIn() == true));
			ServerRecorder recorder = Host.Find<ServerRecorder>("ServerRecorder");
			// Waits out whatever request is already in flight after Play.
			Assert.True(Await(() => recorder.RequestSent() == false));

			GameController gameController = host.scene.gameController;
			gameController.GetPlayerController().ObtainItem(3, true);
			// Obtaining an item sends a request at once. The two state saves made while it is in
			// flight must queue behind it.
			Assert.True(recorder.RequestSent());
			gameController.UpdateMiniGameStates(new MiniGameSavedState() { id = 4, stateValues = new int[] { 1, 2 } });
			gameController.SaveMiniGameStates();
			gameController.UpdateWorldStates(new MiniGameSavedState() { id = 5, stateValues = new int[] { 1 } });
			gameController.SaveWorldStates();
			Assert.True(Await(() => recorder.RequestSent() == false));

			// Once the queue drains, the login returns the item and both kinds of state together,
			// and no local file was written.
			Assert.Equal("{\"uid\":\"1\",\"si\":1,\"ec\":0,\"inv\":{\"3\":1},\"mgs\":{\"4\":[1,2]},\"evs\":{\"5\":[1]}}", NextLogin());
			Assert.False(File.Exists(Path.Combine(host.dataPath, "CharacterState.dat")));
		}
	}

	private static int FreePort()
	{
		// Port 0 lets the system choose; the port is read before the probe stops.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	// The start scene behind the gate, its server recorder pointed at the address, on the server
	// input screen.
	private static Host Start(string serverAddress)
	{
		Host host = new Host();
		host.scene.serverReadAddress = serverAddress;
		host.scene.serverWriteAddress = serverAddress;
		host.Start();
		// The Server button shows only after the start frames; this wait's result is not asserted.
		host.RunUntil(() => Host.Find<Button>("Server") != null);
		host.Click("Server");
		return host;
	}

	private static void LogIn(Host host, string name, string password)
	{
		host.Type("NameInput", name);
		host.Type("PasswordInput", password);
		host.Click("Continue");
	}

	// Runs frames in real time until the condition holds (the server answers on its own thread).
	private static bool Await(Func<bool> condition)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while(condition() == false)
		{
			// Gives up after 5 s of real time by returning false, which every caller asserts
			// against.
			if(watch.ElapsedMilliseconds > 5000) return false;
			Engine.Step();
			Thread.Sleep(1);
		}
		return true;
	}

	private void Write(string message)
	{
		// Talks to the server directly, not through the game, and requires the message to be
		// accepted.
		Assert.Equal("{\"ok\":1}", server.Answer(new Dictionary<string, string> { ["msg"] = message }));
	}

	// What a login as ana returns now.
	private string NextLogin()
	{
		// Takes ana's salt from the us field, then logs in with Hasher.GetSha256 of the salt
		// followed by the password, and returns the raw reply text.
		string salt = JsonNode.Parse(server.Answer(new Dictionary<string, string> { ["rus"] = "1", ["un"] = "ana" }))["us"].ToString();
		return server.Answer(new Dictionary<string, string> { ["rl"] = "1", ["un"] = "ana", ["uph"] = Hasher.GetSha256(salt + "secret") });
	}
}
