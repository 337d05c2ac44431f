/*
 * Drives the game's start scene through Host to check local saved games: the main menu's Local,
 * Server and Delete screens, naming a local game, entering a world built by World, and the save
 * files that entering, transporting and erasing leave behind. Helpers build the world or fill the
 * data folder before Start, and OpenLocal walks the menu to a name's play screen before
 * EnterWorld. Results are read back from the file system, the active scene index, the player's
 * position and inventory, and host.Log.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The main menu, local saved games, entering the world, and the local saves (GameStarter and
// GameController as the start scene joins them, behind the gate).
public class SavedGameTests
{
	/// <summary>
	/// The three save files of one game. Every loop over them treats a save as exactly these files,
	/// which is why a corrupt save is expected to log three failures.
	/// </summary>
	private static readonly string[] saveFiles = { GameController.FILE_NAME_CHARACTER, GameController.FILE_NAME_MINIGAMES, GameController.FILE_NAME_WORLD };

	// A world scene: its music, and two entrances (codes 3 and 0) apart from each other.
	private static void World()
	{
		// The two entrances lie about 22.6 apart on the ground, so the player's arrival point
		// tells which one it came in by.
		StartScene.Ground(Vector3.zero, 40f, 40f);
		WorldScene.Provider(provider => provider.GetComponent<AudioClipProvider>().audioClip = AudioClip.Create("SceneMusic", 30f), typeof(AudioClipProvider));
		Entrance(3, new Vector3(8f, 1f, 8f));
		Entrance(0, new Vector3(-8f, 1f, -8f));
	}

	// Where the player stands on the ground (it falls to it from where it is placed).
	private static Vector2 Flat(Vector3 position)
	{
		// Drops y, which changes as the player settles onto the ground, so positions compare on x
		// and z only.
		return new Vector2(position.x, position.z);
	}

	private static void Entrance(int code, Vector3 position)
	{
		// The tests match arrivals against the MapTransportTrigger code set here. The player is
		// expected 1.1 further in z than its entrance, for example (-8, 1, -6.9) for code 0.
		WorldScene.Live("Entrance" + code, entrance =>
		{
			entrance.tag = "TransportTrigger";
			entrance.transform.position = position;
			entrance.GetComponent<BoxCollider>().isTrigger = true;
			entrance.GetComponent<MapTransportTrigger>().code = code;
		}, typeof(BoxCollider), typeof(MapTransportTrigger));
	}

	// From the main menu to the local play screen of the name (answering Yes if it is new).
	private static void OpenLocal(Host host, string name)
	{
		// The menu shows only after some frames, so this waits for the Local button before
		// clicking it.
		Assert.True(host.RunUntil(() => Host.Find<Button>("Local") != null));
		host.Click("Local");
		host.Type("NameInput", name);
		host.Click("Continue");
		if(Host.Find<Button>("Yes") != null) host.Click("Yes");
	}

	/// <summary>
	/// Writes the same bytes to all three files. It creates the folder first, so a name's subfolder
	/// can be filled before Start.
	/// </summary>
	private static void WriteSaves(string folder, byte[] content)
	{
		Directory.CreateDirectory(folder);
		foreach(string file in saveFiles) File.WriteAllBytes(Path.Combine(folder, file), content);
	}

	/// <summary>
	/// Escapes the line so its dots match literally, then counts non-overlapping occurrences.
	/// </summary>
	private static int Count(string log, string line) { return Regex.Matches(log, Regex.Escape(line)).Count; }

	[Fact]
	public void TheMainMenuOpensItsScreensAndPlaysAnAnonymousGame()
	{
		using(Host host = new Host())
		{
			host.Start();
			Assert.True(host.RunUntil(() => Host.Find<Button>("Play") != null));
			// On the main menu, Delete asks first, and No must close the question without erasing
			// anything.
			host.Click("Delete");
			Assert.Contains("ERASE THE SAVED GAME?", Host.ScreenText());
			host.Click("No");
			Assert.Null(Host.Find<Button>("Yes"));
			host.Click("Local");
			Assert.NotNull(Host.Find<InputField>("NameInput"));
			Assert.Null(Host.Find<Button>("Play"));
			host.Click("Back");
			host.Click("Server");
			Assert.NotNull(Host.Find<InputField>("NameInput"));
			Assert.NotNull(Host.Find<InputField>("PasswordInput"));
			host.Click("Back");

			// An anonymous game with no world builder: the player is expected near (0.1, 0.1),
			// with the character file at the folder's root and no subfolder made.
			PlayerController player = host.EnterWorld(null);
			Assert.Equal(new Vector2(0.1f, 0.1f), Flat(player.transform.position));
			Assert.True(File.Exists(Path.Combine(host.dataPath, GameController.FILE_NAME_CHARACTER)));
			Assert.Empty(Directory.GetDirectories(host.dataPath));
		}
	}

	[Fact]
	public void ALocalNameIsAskedThenCreatedOrFoundAndPlayedInItsFolder()
	{
		using(Host host = new Host())
		{
			// A folder named Bob, made before Start, is what makes Bob an existing local game.
			Directory.CreateDirectory(Path.Combine(host.dataPath, "Bob"));
			host.Start();
			Assert.True(host.RunUntil(() => Host.Find<Button>("Local") != null));
			host.Click("Local");
			// A name of only spaces must never reach the Yes/No question.
			host.Type("NameInput", "   ");
			host.Click("Continue");
			Assert.Null(Host.Find<Button>("Yes"));

			// Spaces around the name are trimmed, so " Bob " finds the Bob folder and Ann's files
			// later land in "Ann".
			host.Type("NameInput", " Bob ");
			host.Click("Continue");
			Assert.Contains("PLAY OR ERASE IT? \"Bob\".", Host.ScreenText());
			host.Click("Back");

			host.Type("NameInput", " Ann ");
			host.Click("Continue");
			Assert.Contains("CREATE IT? \"Ann\"?", Host.ScreenText());
			// No goes back to the name field with the name still typed, so Continue asks the same
			// question again.
			host.Click("No");
			Assert.Null(Host.Find<Button>("Yes"));
			Assert.NotNull(Host.Find<InputField>("NameInput"));
			host.Click("Continue");
			host.Click("Yes");
			Assert.Contains("PLAY OR ERASE IT? \"Ann\".", Host.ScreenText());

			host.EnterWorld(null);
			Assert.True(File.Exists(Path.Combine(host.dataPath, "Ann", GameController.FILE_NAME_CHARACTER)));
			Assert.False(File.Exists(Path.Combine(host.dataPath, GameController.FILE_NAME_CHARACTER)));
		}
	}

	[Fact]
	public void EnteringTheWorldPlacesThePlayerAtTheEntranceSavesFadesInAndPlaysTheSceneMusic()
	{
		using(Host host = new Host())
		{
			host.Start();
			PlayerController player = host.EnterWorld(World);
			host.Run(1f);
			// One more second of frames must not log a second EnterWorld.
			Assert.Equal(1, Count(host.Log, "GameController : EnterWorld."));
			Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
			// With no saves, the player arrives in scene 1 by entrance 0, at (-8, 1, -6.9).
			Assert.InRange((Flat(player.transform.position) - Flat(new Vector3(-8f, 1f, -6.9f))).magnitude, 0f, 0.01f);
			Assert.NotNull(Host.Find<BalloonInventory>("BalloonInventory"));
			Assert.True(File.Exists(Path.Combine(host.dataPath, GameController.FILE_NAME_CHARACTER)));
			// The music controller must be playing the clip that World's AudioClipProvider set.
			AudioSource music = host.scene.gameController.GetMusicController().GetComponent<AudioSource>();
			Assert.Equal("SceneMusic", music.clip.name);
			Assert.True(music.isPlaying);
		}
	}

	[Fact]
	public void SavesGoUnderTheNameAndASecondEnterWorldOfItRestoresThem()
	{
		using(Host host = new Host())
		{
			// Scene 2 is built by World as well, so the transport has a code-3 entrance to arrive
			// at.
			Engine.RegisterScene(2, World);
			host.Start();
			OpenLocal(host, "Ann");
			PlayerController player = host.EnterWorld(World);
			GameController controller = host.scene.gameController;
			player.ObtainItem(2, true);
			player.ObtainItem(2, true);
			// Each kind of state is updated and then saved before the transport, so its file
			// exists under Ann.
			controller.UpdateMiniGameStates(new MiniGameSavedState { id = 5, stateValues = new int[] { 1, 2 } });
			controller.SaveMiniGameStates();
			controller.UpdateWorldStates(new MiniGameSavedState { id = 9, stateValues = new int[] { 1 } });
			controller.SaveWorldStates();
			controller.RequestTransportToScene(2, 3);
			Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 2 && controller.FadedIn() == true));
			foreach(string file in saveFiles) Assert.True(File.Exists(Path.Combine(host.dataPath, "Ann", file)));

			using(Host again = new Host())
			{
				// Set after the second Host is made and before Start, so the new game reads the
				// first host's folder.
				Application.persistentDataPath = host.dataPath;
				Engine.RegisterScene(2, World);
				again.Start();
				OpenLocal(again, "Ann");
				player = again.EnterWorld(World);
				Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
				// The restored game is in scene 2, at (8, 1, 9.1): 1.1 past the code-3 entrance.
				Assert.InRange((Flat(player.transform.position) - Flat(new Vector3(8f, 1f, 9.1f))).magnitude, 0f, 0.01f);
				Assert.Equal(2, player.GetItemQuantity(2));
				// The restored states show up only in the log lines written as they load.
				Assert.Contains("mini game state id = 5.", again.Log);
				Assert.Contains("mini game state = 1, 2.", again.Log);
				Assert.Contains("mini game state id = 9.", again.Log);
			}
		}
	}

	[Fact]
	public void ErasingRemovesTheFilesOfTheNameOrOfTheAnonymousGame()
	{
		using(Host host = new Host())
		{
			// Both the anonymous save at the root and Ann's save exist; their one-byte contents do
			// not matter here.
			WriteSaves(host.dataPath, new byte[] { 1 });
			WriteSaves(Path.Combine(host.dataPath, "Ann"), new byte[] { 1 });
			host.Start();
			OpenLocal(host, "Ann");
			host.Click("Delete");
			host.Click("No");
			Assert.True(Directory.Exists(Path.Combine(host.dataPath, "Ann")));
			host.Click("Delete");
			Assert.Contains("ERASE THIS SAVED GAME? \"Ann\"?", Host.ScreenText());
			host.Click("Yes");
			// Yes removes Ann's whole folder but keeps the root files, which belong to the
			// anonymous game.
			Assert.False(Directory.Exists(Path.Combine(host.dataPath, "Ann")));
			foreach(string file in saveFiles) Assert.True(File.Exists(Path.Combine(host.dataPath, file)));

			// The first Back leads from Ann's play screen to the name field, and the second to the
			// main menu, whose Delete erases the anonymous game.
			host.Click("Back");
			host.Click("Back");
			host.Click("Delete");
			host.Click("Yes");
			// With Ann's folder gone too, the data folder must be empty, and the menu stays open.
			Assert.Empty(Directory.GetFileSystemEntries(host.dataPath));
			Assert.NotNull(Host.Find<Button>("Play"));
		}
	}

	// Bytes that are no BinaryFormatter stream, and a stream of a type not the game's own.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ACorruptSaveIsLoggedAndTreatedAsNoData(bool foreignType)
	{
		using(Host host = new Host())
		{
			byte[] content = System.Text.Encoding.ASCII.GetBytes("not a saved game");
			if(foreignType == true)
			{
				MemoryStream stream = new MemoryStream();
				// A real BinaryFormatter stream, so this case fails on its type rather than on its
				// bytes.
				new BinaryFormatter().Serialize(stream, new List<int> { 2 });
				content = stream.ToArray();
			}
			WriteSaves(Path.Combine(host.dataPath, "Ann"), content);
			host.Start();
			OpenLocal(host, "Ann");
			PlayerController player = host.EnterWorld(World);
			// There is one failure per file, three in all. Loading then goes on as if there were
			// no saves: scene 1, entrance 0, and a null list of item codes.
			Assert.Equal(3, Count(host.Log, "load failed. SerializationException"));
			Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
			Assert.InRange((Flat(player.transform.position) - Flat(new Vector3(-8f, 1f, -6.9f))).magnitude, 0f, 0.01f);
			Assert.Null(player.GetItemInventory().GetItemCodesCopy());
		}
	}
}
