/*
 * Each test builds a world scene through the builder it hands to Host.EnterWorld, drives it with
 * simulated clicks and runs of frames, and then checks the live objects, the captured log and the
 * controllers' own queries. Begin has to come before EnterWorld: it installs the TEXTS database
 * and the empty voice and picture files in the test's resource folder before the scene starts.
 * World places ground, the scene's properties provider and an NPC whose interaction ids point into
 * TEXTS. The balloon helpers read what is on screen: BalloonText returns null when no balloon
 * shows text, and tests use that as the sign that the dialogue is closed.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Interactions and dialogue balloons, story events, the scene's local interface, fades and scene
// music, in world scenes the tests build.
public class InteractionTests
{
	/// <summary>
	/// Each record starts with "id N" and is followed by element blocks. In a dialogue block the
	/// counts give the lines per set: dialogue 10 has one set of 2 lines and one set of 1 line.
	/// Each set is followed by its sound path, or by null when it has none, which is why dialogue
	/// 11 loads no sound. Id 30's speech, status and exit texts are used by the mini game test.
	/// </summary>
	private const string TEXTS =
		"id 10\ndialogue 2,1\nHello there.\nSecond line.\nSounds/Voice\nGoodbye.\nnull\nillustration 1\nPictures/Face\nnull\n" +
		"id 11\ndialogue 1\nSee you.\nnull\n" +
		"id 20\ndialogue 1\nThe gate is open.\nnull\n" +
		"id 30\nspeech 1\nFind the key.\nnull\nstatus 1\nidentify the key first.\nnull\nexit 1\nLeave\nnull\n";

	// Starts behind the gate with the tests' texts and a voice clip and picture they name.
	private static Host Begin(Host host, bool start = true)
	{
		// UseTexts points Application.resourcesPath at the test's own folder, so the files below
		// are created next to the texts and not in the shipped resources.
		host.UseTexts(TEXTS);
		foreach(string file in new string[] { "Sounds/Voice.wav", "Pictures/Face.png" })
		{
			string path = Path.Combine(Application.resourcesPath, file);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// The files are empty; the tests check only the names of the clip and texture loaded
			// from these paths.
			File.WriteAllBytes(path, new byte[0]);
		}
		// The text database test passes false, so it can read texts without starting the scene.
		return start == true ? host.Start() : host;
	}

	// Ground, the scene's properties provider and an NPC ahead of the player's arrival point, facing
	// away to the left.
	private static GameObject World(Action<InteractionController> configureNpc, Action<GameObject> configureProvider = null, params Type[] providerComponents)
	{
		StartScene.Ground(Vector3.zero, 40f, 40f);
		WorldScene.Provider(configureProvider, providerComponents);
		return WorldScene.Live("Npc", npc =>
		{
			npc.tag = "InteractionController";
			// The NPC stands 5 units ahead on the z axis. Its -90 degree yaw turns its forward to
			// -x, which is why the first test can check that it turned towards the player.
			npc.transform.position = new Vector3(0f, 1f, 5f);
			npc.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
			npc.transform.localScale = new Vector3(1f, 2f, 1f);
			InteractionController interaction = npc.GetComponent<InteractionController>();
			interaction.ids = new int[] { 10, 11 };
			// For id 10 (index 0), targeting and interactions are blocked while its dialogue is
			// open; for id 11 they are not. The log lines checked by LastLogged follow these
			// flags.
			interaction.blocksMovementPerId = new bool[] { true, false };
			interaction.blocksInteractionsPerId = new bool[] { true, false };
			interaction.dialogueHeightSlot = 1;
			interaction.facesInterlocutor = true;
			// The test's own configuration runs last, so it overrides the defaults set above.
			if(configureNpc != null) configureNpc(interaction);
		}, typeof(BoxCollider), typeof(InteractionController));
	}

	private static void ClickAt(Host host, Vector3 worldPoint)
	{
		// The world point is projected through the main camera, so the click lands on whatever is
		// drawn there.
		Vector3 screen = Camera.main.WorldToScreenPoint(worldPoint);
		Input.Click(screen.x, screen.y);
		host.Run(0.1f);
	}

	// A click on the open balloon once it takes input (at the top of the screen, over nothing).
	private static void ClickBalloon(Host host)
	{
		BalloonDialogue balloon = Host.Find<BalloonDialogue>("BalloonDialogue");
		// The wait is capped at 3 seconds; a balloon that stays locked fails the test here and not
		// at the next text check.
		Assert.True(host.RunUntil(() => balloon.InteractionLocked() == false, 3f));
		Input.Click(640f, 719f);
		// The 0.6 seconds let the balloon turn the page or close before the caller looks at its
		// text.
		host.Run(0.6f);
	}

	private static string BalloonText()
	{
		// Only the first live GUIText with non-empty text counts, so this reads one balloon's page
		// at a time.
		GUIText text = Engine.LiveObjects().Select(o => o.GetComponent<GUIText>()).FirstOrDefault(t => t != null && t.text != "");
		return text == null ? null : text.text;
	}

	private static GUITexture Picture(string name)
	{
		return Engine.LiveObjects().Select(o => o.GetComponent<GUITexture>()).FirstOrDefault(t => t != null && t.texture != null && t.texture.name == name);
	}

	private static string LastLogged(Host host, string start)
	{
		// Enumerable.Last throws when no line contains the prefix. For "... blocked targeting set
		// to True." and the prefix "blocked targeting set to ", the result is "True.".
		string line = host.Log.Split('\n').Last(l => l.Contains(start));
		return line.Substring(line.IndexOf(start) + start.Length).Trim();
	}

	[Fact]
	public void ClickingAnNpcWalksThereAndItsDialoguePagesThroughItsMessages()
	{
		using(Host host = Begin(new Host()))
		{
			GameObject npc = null;
			PlayerController player = host.EnterWorld(() => npc = World(null));
			host.Run(0.5f);
			// Clicking the NPC makes the player walk to it before the dialogue opens, hence the 6
			// second wait and the distance check that follows.
			ClickAt(host, npc.transform.position);
			Assert.True(host.RunUntil(() => BalloonText() != null, 6f));
			Vector3 toPlayer = player.transform.position - npc.transform.position;
			Assert.True(toPlayer.magnitude < 2f);
			// Turned towards the player from facing away, in the time the balloon takes to open.
			toPlayer.y = 0f;
			Assert.True(Vector3.Angle(npc.transform.forward, toPlayer) < 30f);
			BalloonDialogue balloon = Host.Find<BalloonDialogue>("BalloonDialogue");
			// The first set's two lines come back upper-cased and joined by a newline.
			Assert.Equal("HELLO THERE.\nSECOND LINE.", BalloonText());
			// The NPC was given dialogueHeightSlot 1, and the test expects that slot to be
			// BALLOON_SLOT_LOW.
			Assert.Equal(BalloonDialogue.BALLOON_SLOT_LOW, balloon.GetBalloonScreenSlot());
			AudioSource voice = balloon.GetComponent<AudioSource>();
			Assert.True(voice.isPlaying);
			Assert.Equal("Voice", voice.clip.name);
			// The picture fades in, so the test waits up to 2 seconds for full alpha.
			Assert.True(host.RunUntil(() => Picture("Face") != null && Picture("Face").color.a >= 1f, 2f));
			Assert.Equal("True.", LastLogged(host, "blocked targeting set to "));
			Assert.Equal("True.", LastLogged(host, "blocked interactions set to "));

			// The second set of dialogue 10 has no picture, so the face is expected to have faded
			// out by the time "GOODBYE." shows.
			ClickBalloon(host);
			Assert.Equal("GOODBYE.", BalloonText());
			Assert.True(Picture("Face").color.a <= 0f);
			// Closing dialogue 10 leads straight into id 11 without another click on the NPC. Id
			// 11's false flags then show up in the log.
			ClickBalloon(host);
			Assert.True(host.RunUntil(() => BalloonText() == "SEE YOU.", 3f));
			Assert.Equal("False.", LastLogged(host, "blocked targeting set to "));
			Assert.Equal("False.", LastLogged(host, "blocked interactions set to "));
			ClickBalloon(host);
			// Once the last id's balloon closes, the balloon reports finished and no text is left
			// on screen.
			Assert.True(host.RunUntil(() => balloon.CurrentlyFinished() == true, 3f));
			Assert.Null(BalloonText());
		}
	}

	[Fact]
	public void StoryEventsRunOnTheirTriggersAndStayFinishedWhenTheSceneComesBack()
	{
		using(Host host = Begin(new Host()))
		{
			GameObject npc = null;
			EventController greeting = null, opening = null, unlocking = null, arrival = null;
			PlayerController player = host.EnterWorld(() =>
			{
				// Index 1 of the ids (20, set just below) starts locked; only the Unlocking event
				// frees it.
				npc = World(interaction => interaction.idSetLockIndex = new int[] { 1 });
				// Setting the ids after World returns replaces the defaults that World set, but
				// keeps the lock index given above.
				npc.GetComponent<InteractionController>().ids = new int[] { 10, 20 };
				// Started once allowed with the scene, finished when the player stands on the ground.
				greeting = WorldScene.StoryEvent("Greeting", 100, EventController.EVENT_TRIGGER_BEING_ALLOWED, -1, EventController.EVENT_TRIGGER_SUBJECT_ON_GROUND, -1);
				// Started when the player stands on the ground, with its own camera; finished by dialogue 10's closure.
				opening = WorldScene.StoryEvent("Opening", 101, EventController.EVENT_TRIGGER_SUBJECT_ON_GROUND, -1, EventController.EVENT_TRIGGER_DIALOGUE_CLOSURE, 10, story =>
				{
					story.ownCamera = true;
					story.camFixedPosition = new Vector3(0f, 20f, 0f);
					story.camFixedRotationDegrees = new Vector3(90f, 0f, 0f);
				});
				// Started by dialogue 10's closure: unlocks the NPC's next ids and sends the player aside; ends at once.
				unlocking = WorldScene.StoryEvent("Unlocking", 102, EventController.EVENT_TRIGGER_DIALOGUE_CLOSURE, 10, EventController.EVENT_TRIGGER_BEING_EXECUTED, -1, story =>
				{
					story.interactionsToUnlock = new GameObject[] { npc };
					story.setsTarget = true;
					story.targetRayOrigin = new Vector3(6f, 10f, 0f);
				});
				// Started once allowed with the scene, finished when the player arrives at the NPC.
				arrival = WorldScene.StoryEvent("Arrival", 103, EventController.EVENT_TRIGGER_BEING_ALLOWED, -1, EventController.EVENT_TRIGGER_POSITION_REACHED, -1);
			});
			CameraMovement camera = Camera.main.GetComponent<CameraMovement>();
			host.Run(0.5f);
			// After half a second: Greeting has started and finished because the player landed on
			// the ground, Opening has started, Unlocking is still waiting for dialogue 10, and
			// Arrival has started but not finished.
			Assert.True(greeting.CurrentlyFinished());
			Assert.True(opening.CurrentlyTriggered());
			Assert.False(unlocking.CurrentlyTriggered());
			Assert.True(arrival.CurrentlyTriggered() && arrival.CurrentlyFinished() == false);
			// Opening's own fixed camera, set 20 units up and pitched 90 degrees, is expected to
			// put the camera into the locked mode.
			Assert.Equal(CameraMovement.MODE_LOCKED_TRANS_ROT, camera.GetCurrentMode());

			ClickAt(host, npc.transform.position);
			Assert.True(host.RunUntil(() => BalloonText() != null, 6f));
			// Arrival's finish trigger, the position being reached, is met by the walk to the NPC.
			Assert.True(arrival.CurrentlyFinished());
			ClickBalloon(host);
			// Two page clicks close dialogue 10. That closure both finishes Opening and starts
			// Unlocking, which frees id 20, so its balloon follows.
			ClickBalloon(host);
			Assert.True(host.RunUntil(() => BalloonText() == "THE GATE IS OPEN.", 3f));
			Assert.True(opening.CurrentlyFinished() && unlocking.CurrentlyFinished());
			host.Run(0.5f);
			// Once Opening has finished, the camera is expected back in free mode.
			Assert.Equal(CameraMovement.MODE_FREE_TRANS_ROT, camera.GetCurrentMode());
			// Unlocking's target, cast from x 6, sends the player past x 5.
			Assert.True(host.RunUntil(() => player.transform.position.x > 5f, 3f));
			// Finishing events is expected to have written the world save file into the test's
			// data folder.
			Assert.True(File.Exists(Path.Combine(host.dataPath, GameController.FILE_NAME_WORLD)));

			EventController before = opening;
			// Transporting to scene 1 again rebuilds it with the same builder, so the event
			// variables are set to new controllers. The wait therefore keys on the reference
			// changing.
			host.scene.gameController.RequestTransportToScene(1, 0);
			Assert.True(host.RunUntil(() => opening != before && host.scene.gameController.FadedIn() == true, 10f));
			Assert.Contains("event 2 finished at recognition", host.Log);
			// The rebuilt events are expected to come back already finished from the saved state,
			// so Opening does not take the camera again.
			Assert.True(greeting.CurrentlyFinished() && opening.CurrentlyFinished() && unlocking.CurrentlyFinished());
			Assert.Equal(CameraMovement.MODE_FREE_TRANS_ROT, camera.GetCurrentMode());
		}
	}

	[Theory]
	[InlineData(true, false)]
	[InlineData(false, true)]
	public void AnNpcWhoseOwnedItemConditionFailsIsRemovedAtRecognition(bool positive, bool exists)
	{
		using(Host host = Begin(new Host()))
		{
			GameObject npc = null;
			// No item is owned when the world is entered. With positive true the owned-red-paint
			// condition fails and the NPC is removed; with positive false it holds and the NPC
			// stays.
			host.EnterWorld(() => npc = World(interaction =>
			{
				interaction.hasExistenceCondition = true;
				interaction.conditionType = InteractionController.CONDITION_TYPE_OWNED_ITEM;
				interaction.conditionElementCode = ItemDatabase.ITEM_CODE_PAINT_RED;
				interaction.conditionPositive = positive;
			}));
			// A destroyed Unity object compares equal to null, so this reads whether the NPC
			// survived recognition.
			Assert.Equal(exists, npc != null);
		}
	}

	// Two icons of the scene's own interface: one while the red paint is owned, one while it is not.
	private static LocalInterface Icons(GameObject provider)
	{
		LocalInterface icons = provider.GetComponent<LocalInterface>();
		icons.elementModels = new GameObject[] { StartScene.Model("PaintIcon", typeof(GUITexture)), StartScene.Model("NoPaintIcon", typeof(GUITexture)) };
		// The arrays are index-matched with elementModels. Icon i shows when owning the code
		// conditionElementCodes[i] matches conditionsPositive[i].
		icons.conditionTypes = new int[] { LocalInterface.CONDITION_TYPE_OWNED_ITEM, LocalInterface.CONDITION_TYPE_OWNED_ITEM };
		icons.conditionElementCodes = new int[] { ItemDatabase.ITEM_CODE_PAINT_RED, ItemDatabase.ITEM_CODE_PAINT_RED };
		icons.conditionsPositive = new bool[] { true, false };
		return icons;
	}

	private static bool Shown(string name)
	{
		// Shown copies carry the model's name plus "(Clone)", and only active ones count.
		return Engine.LiveObjects().Any(o => o.name == name + "(Clone)" && o.activeInHierarchy == true);
	}

	[Fact]
	public void TheLocalInterfaceShowsWhatTheOwnedItemsAllowAndGoesWithTheScene()
	{
		using(Host host = Begin(new Host()))
		{
			host.EnterWorld(() =>
			{
				StartScene.Ground(Vector3.zero, 40f, 40f);
				Icons(WorldScene.Provider(null, typeof(LocalInterface)));
				WorldScene.Live("Paint", o =>
				{
					o.transform.position = new Vector3(0f, 0.5f, 3f);
					o.GetComponent<BoxCollider>().isTrigger = true;
					o.GetComponent<PickableItem>().itemCode = ItemDatabase.ITEM_CODE_PAINT_RED;
					o.GetComponent<PickableItem>().providesOnlyOnce = true;
				}, typeof(BoxCollider), typeof(PickableItem));
			});
			Assert.False(Shown("PaintIcon"));
			// No paint is owned at entry, so only the negative icon shows.
			Assert.True(Shown("NoPaintIcon"));

			// Clicking at z 6 makes the player walk through the paint's trigger box at z 3, which
			// picks up the red paint and swaps the icons.
			ClickAt(host, new Vector3(0f, 0f, 6f));
			Assert.True(host.RunUntil(() => Shown("PaintIcon"), 5f));
			Assert.False(Shown("NoPaintIcon"));

			host.scene.gameController.RequestTransportToScene(1, 0);
			host.Run(0.1f);
			// Within 0.1 seconds of the transport request, no copy of either icon is expected to
			// remain.
			Assert.False(Engine.LiveObjects().Any(o => o.name.Contains("PaintIcon")));
		}
	}

	[Fact]
	public void TheSceneMusicFadesInIsLoweredDuringADialogueAndFadesOutWithTheScreenWhenLeaving()
	{
		using(Host host = Begin(new Host()))
		{
			GameObject npc = null;
			host.EnterWorld(() => npc = World(interaction => interaction.ids = new int[] { 11 },
				provider => provider.GetComponent<AudioClipProvider>().audioClip = AudioClip.Create("Theme", 20f), typeof(AudioClipProvider)));
			GameController game = host.scene.gameController;
			AudioSource music = game.GetMusicController().GetComponent<AudioSource>();
			GUITexture fader = Host.Find<ScreenFader>("ScreenFader").GetComponent<GUITexture>();
			// Once the entry fade-in is over, the fader is disabled.
			Assert.False(fader.enabled);
			Assert.Equal("Theme", music.clip.name);
			Assert.True(host.RunUntil(() => music.isPlaying == true && music.volume == GameController.BGM_FULL_VOLUME, 2f));

			ClickAt(host, npc.transform.position);
			Assert.True(host.RunUntil(() => BalloonText() == "SEE YOU.", 6f));
			// Approximately is used because the volume is expected to reach the lower level by
			// steps of float arithmetic.
			Assert.True(host.RunUntil(() => Mathf.Approximately(music.volume, GameController.BGM_LOWER_VOLUME), 2f));
			ClickBalloon(host);
			Assert.True(host.RunUntil(() => music.volume == GameController.BGM_FULL_VOLUME, 2f));

			game.RequestTransportToScene(1, 0);
			host.Run(0.2f);
			Assert.True(fader.enabled);
			// Within 0.2 seconds of the transport request, the fader is on and the music has
			// started to fade.
			Assert.True(music.volume < GameController.BGM_FULL_VOLUME);
			GameObject before = npc;
			// The music stops only once the screen has faded out, before the rebuilt scene fades
			// in.
			Assert.True(host.RunUntil(() => game.FadedOut() == true && music.isPlaying == false, 5f));
			Assert.True(host.RunUntil(() => npc != before && game.FadedIn() == true, 5f));
			Assert.False(fader.enabled);
			Assert.True(host.RunUntil(() => music.isPlaying == true && music.volume == GameController.BGM_FULL_VOLUME, 2f));
		}
	}

	[Fact]
	public void AMiniGameHidesTheLocalInterfaceAndTheMusicAndItsClosureTriggersEvents()
	{
		using(Host host = Begin(new Host()))
		{
			GameObject npc = null;
			EventController closed = null, failed = null, completed = null;
			host.EnterWorld(() =>
			{
				// The puzzle is built first so that World's configuration can hand its object to
				// the NPC's miniGameObjects.
				GameObject puzzle = WorldScene.Live("Puzzle", o =>
				{
					MiniGameController game = o.GetComponent<MiniGameController>();
					game.id = 30;
					game.allowedWithScene = true;
					game.replayable = true;
					game.hidesLocalInterface = true;
					game.hidesBackgroundMusic = true;
					game.miniGameInterfaceModel = WorldScene.MiniGameInterfaceModel(false);
				}, typeof(AudioSource), typeof(MiniGameController));
				npc = World(interaction =>
				{
					interaction.ids = new int[] { 30 };
					interaction.miniGameObjects = new GameObject[] { puzzle };
				}, provider =>
				{
					Icons(provider);
					provider.GetComponent<AudioClipProvider>().audioClip = AudioClip.Create("Theme", 20f);
				}, typeof(LocalInterface), typeof(AudioClipProvider));
				closed = WorldScene.StoryEvent("Closed", 200, EventController.EVENT_TRIGGER_MINIGAME_CLOSURE, 30, EventController.EVENT_TRIGGER_BEING_EXECUTED, -1);
				failed = WorldScene.StoryEvent("Failed", 201, EventController.EVENT_TRIGGER_MINIGAME_FAILURE, 30, EventController.EVENT_TRIGGER_BEING_EXECUTED, -1);
				completed = WorldScene.StoryEvent("Completed", 202, EventController.EVENT_TRIGGER_MINIGAME_COMPLETION, 30, EventController.EVENT_TRIGGER_BEING_EXECUTED, -1);
			});
			AudioSource music = host.scene.gameController.GetMusicController().GetComponent<AudioSource>();
			Assert.True(host.RunUntil(() => music.volume == GameController.BGM_FULL_VOLUME, 2f));
			ClickAt(host, npc.transform.position);
			Assert.True(host.RunUntil(() => Host.Find<MiniGameInterface>("MiniGameInterface") != null, 6f));
			Assert.False(Shown("NoPaintIcon"));
			// hidesBackgroundMusic is expected to take the volume all the way to zero, not to the
			// lower dialogue level.
			Assert.True(host.RunUntil(() => music.volume == 0f, 2f));

			host.Run(1.5f);
			// After 1.5 seconds, a click at 89% of the width and 7.5% of the height closes the
			// mini game.
			Input.Click(0.89f * Screen.width, 0.075f * Screen.height);
			Assert.True(host.RunUntil(() => closed.CurrentlyFinished(), 3f));
			Assert.True(failed.CurrentlyFinished());
			// Closing without completing counts as a failure, so Closed and Failed run and
			// Completed never starts.
			Assert.False(completed.CurrentlyTriggered() || completed.CurrentlyFinished());
			Assert.Null(Host.Find<MiniGameInterface>("MiniGameInterface"));
			Assert.True(Shown("NoPaintIcon"));
			Assert.True(host.RunUntil(() => music.volume == GameController.BGM_FULL_VOLUME, 2f));
		}
	}

	[Theory]
	[InlineData(10, 2, "HELLO THERE.", "Voice", "Face")]
	[InlineData(11, 1, "SEE YOU.", null, null)]
	[InlineData(99, 0, null, null, null)]
	public void TheTextDatabaseReadsAMessagesLineSetsWithTheirSoundsAndPictures(int id, int sets, string firstLine, string sound, string picture)
	{
		// Not started: the database is read directly, with no scene running.
		using(Host host = Begin(new Host(), false))
		{
			TextDatabase texts = TextDatabase.GetInstance();
			texts.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, id);
			string[][] lines = texts.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
			AudioClip[] sounds = texts.GetSounds(TextDatabase.ELEMENT_DIALOGUE);
			Texture2D[] pictures = texts.GetIllustrations();
			// Id 99 is not in TEXTS, so every getter returns null and the counts become 0.
			Assert.Equal(sets, lines == null ? 0 : lines.Length);
			Assert.Equal(sets, sounds == null ? 0 : sounds.Length);
			Assert.Equal(firstLine, lines == null ? null : lines[0][0]);
			// Id 11's single set has "null" as its sound, so sounds[0] is null while the array
			// still has one entry.
			Assert.Equal(sound, sounds == null || sounds[0] == null ? null : sounds[0].name);
			Assert.Equal(picture, pictures == null ? null : pictures[0].name);
		}
	}

	// The balloons' frame: each corner is the top-left one mirrored (clear outside, the balloon's
	// colour inside), each margin has its white border outside.
	[Theory]
	[InlineData(true, BalloonDecorator.CORNER_TOP_LEFT, 0, 5, 5, 0)]
	[InlineData(true, BalloonDecorator.CORNER_TOP_RIGHT, 5, 5, 0, 0)]
	[InlineData(true, BalloonDecorator.CORNER_BOTTOM_LEFT, 0, 0, 5, 5)]
	[InlineData(true, BalloonDecorator.CORNER_BOTTOM_RIGHT, 5, 0, 0, 5)]
	[InlineData(false, BalloonDecorator.MARGIN_TOP, 0, 5, 0, 0)]
	[InlineData(false, BalloonDecorator.MARGIN_BOTTOM, 0, 0, 0, 5)]
	[InlineData(false, BalloonDecorator.MARGIN_LEFT, 0, 0, 5, 0)]
	[InlineData(false, BalloonDecorator.MARGIN_RIGHT, 5, 0, 0, 0)]
	public void TheBalloonFramePiecesFaceOutwards(bool corner, int code, int outerX, int outerY, int innerX, int innerY)
	{
		Color balloon = new Color(0f, 0f, 1f, 1f);
		// Corners come from CreateCornerFF and margins from CreateMarginFF. The pixels are probed
		// at 0 and 5 on each axis. The top-left corner is clear at (0,5) and coloured at (5,0);
		// the top-right mirrors x, giving (5,5) and (0,0).
		Texture2D piece = corner == true ? BalloonDecorator.CreateCornerFF(code, balloon) : BalloonDecorator.CreateMarginFF(code, balloon);
		// Outside the balloon, corners are clear and margins are white.
		Assert.Equal(corner == true ? Color.clear : Color.white, piece.GetPixel(outerX, outerY));
		Assert.Equal(balloon, piece.GetPixel(innerX, innerY));
	}
}
