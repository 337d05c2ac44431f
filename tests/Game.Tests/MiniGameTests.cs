using System;
using System.IO;
using UnityEngine;
using Xunit;

// The mini-game machinery, Demo and Dialogue, rewards and saved states, in a world scene where the
// player talks to an NPC whose interaction reaches the game's id.
public class MiniGameTests
{
	private const string Texts = @"id 100
speech 1
Pick the sphere and one cube.
Sounds/Speech
status 1,1,1,1
Nothing right yet.
Sounds/Status
One piece is right.
null
Two cubes, no sphere.
null
Too many cubes.
null
exit 1
Leave
null
id 101
dialogue 1
Well played.
null
id 200
speech 1
Which way to the castle?
null
exit 1
Leave
null
dialogue 1,1
Up the hill.
null
Down the river.
null
id 201
dialogue 1
Right, up the hill.
null
id 202
dialogue 1
No, the river leads away.
null
id 300
dialogue 1
Here is a brush for you.
null
";

	// The Demo scene: a sphere and two cubes, the Demo game (id 100, configured) and the NPC with
	// ids 100 and 101; more builds the test's other objects.
	private static MiniGameControllerDemo EnterDemo(Host host, Action<MiniGameControllerDemo> configure = null, Action more = null)
	{
		host.Start();
		MiniGameScene.UseTexts(host, Texts, "Sounds/Speech.wav", "Sounds/Status.wav");
		MiniGameControllerDemo game = null;
		MiniGameScene.Enter(host, () =>
		{
			GameObject sphere = MiniGameScene.Selectable("Sphere", new Vector3(-1.5f, 0.5f, 5f), true);
			GameObject cubeA = MiniGameScene.Selectable("CubeA", new Vector3(0f, 0.5f, 5f));
			GameObject cubeB = MiniGameScene.Selectable("CubeB", new Vector3(1.5f, 0.5f, 5f));
			game = MiniGameScene.Game<MiniGameControllerDemo>(100, false, configure, sphere, cubeA, cubeB);
			MiniGameScene.Npc(game, 100, 101);
			if(more != null) more();
		});
		return game;
	}

	private static void Click(Host host, string objectName)
	{
		MiniGameScene.ClickAt(host, GameObject.Find(objectName).transform.position);
	}

	// The interface's balloons with the game's lines, the game's own camera, world clicks that
	// reach the game's selection and not the blocked player. (Local interface and music: the
	// interaction tests.)
	[Fact]
	public void TalkingToTheNpcOpensTheGameWithItsBalloonsCameraAndSelections()
	{
		using(Host host = new Host())
		{
			MiniGameControllerDemo game = EnterDemo(host, demo =>
			{
				demo.ownCamera = true;
				demo.camFixedPositionSN = new Vector3(0f, 9f, -2f);
				demo.camFixedRotationDegrees = new Vector3(60f, 0f, 0f);
			});
			Assert.True(MiniGameScene.Talk(host, game));
			Assert.Contains("PICK THE SPHERE AND ONE CUBE. | NOTHING RIGHT YET. | LEAVE", MiniGameScene.Shown());
			Assert.True(Vector3.Distance(Camera.main.transform.position, game.camFixedPositionSN) < 0.1f);

			Click(host, "Sphere");
			Assert.Equal("SphereSelected", GameObject.Find("Sphere").GetComponent<Renderer>().material.name);
			Assert.Contains("ONE PIECE IS RIGHT.", MiniGameScene.Shown());
			Assert.Null(Host.Find<TargetMarker>("TargetMarker"));
		}
	}

	[Fact]
	public void DemoCompletesWithTheSphereAndExactlyOneCube()
	{
		using(Host host = new Host())
		{
			MiniGameControllerDemo game = EnterDemo(host);
			Assert.True(MiniGameScene.Talk(host, game));
			Click(host, "CubeA");
			Click(host, "CubeB");
			Click(host, "Sphere");
			Assert.False(game.GetCompleted());
			Assert.Contains("TOO MANY CUBES.", MiniGameScene.Shown());
			Click(host, "CubeB");
			Assert.True(game.GetCompleted());
			Assert.True(host.RunUntil(() => game.GetInterface() == null, 3f));
			Assert.Null(Host.Find<MiniGameInterface>("MiniGameInterface"));
			host.Run(1f);
			Assert.Contains("WELL PLAYED.", MiniGameScene.Shown());
		}
	}

	[Fact]
	public void SpeechAndStatusBalloonsReplayTheirSoundsAndTheExitBalloonClosesTheGame()
	{
		using(Host host = new Host())
		{
			MiniGameControllerDemo game = EnterDemo(host);
			Assert.True(MiniGameScene.Talk(host, game));
			MiniGameScene.ClickText(host, "PICK THE SPHERE");
			Assert.Contains(Engine.LiveObjects(), o => o.GetComponent<AudioSource>() != null && o.GetComponent<AudioSource>().isPlaying == true && o.GetComponent<AudioSource>().clip.name == "Speech");
			MiniGameScene.ClickText(host, "NOTHING RIGHT YET.");
			Assert.Contains(Engine.LiveObjects(), o => o.GetComponent<AudioSource>() != null && o.GetComponent<AudioSource>().isPlaying == true && o.GetComponent<AudioSource>().clip.name == "Status");
			Assert.True(MiniGameScene.Leave(host, game));
			Assert.False(game.GetCompleted());
			MiniGameScene.ClickAt(host, new Vector3(-2f, 0f, 1f));
			Assert.NotNull(Host.Find<TargetMarker>("TargetMarker"));
		}
	}

	// A completed game's closure raises trigger 5, then 6 (not 7), with the game's id. (The
	// failure, 7: the interaction tests.)
	[Fact]
	public void ACompletedGameRaisesTheClosureThenTheCompletionEvent()
	{
		using(Host host = new Host())
		{
			EventController closure = null, completion = null, failure = null;
			MiniGameControllerDemo game = EnterDemo(host, null, () =>
			{
				closure = Event(1, EventController.EVENT_TRIGGER_MINIGAME_CLOSURE);
				completion = Event(2, EventController.EVENT_TRIGGER_MINIGAME_COMPLETION);
				failure = Event(3, EventController.EVENT_TRIGGER_MINIGAME_FAILURE);
			});
			Assert.True(MiniGameScene.Talk(host, game));
			Click(host, "Sphere");
			Click(host, "CubeA");
			Assert.True(host.RunUntil(() => game.GetInterface() == null, 3f));
			Assert.True(closure.CurrentlyTriggered());
			Assert.True(completion.CurrentlyTriggered());
			Assert.False(failure.CurrentlyTriggered() || failure.CurrentlyFinished());
		}
	}

	// A story event allowed with the scene, started by the trigger with the game's id and ended by
	// the close of a dialogue that never comes.
	private static EventController Event(int eventId, int startTrigger)
	{
		return WorldScene.StoryEvent("Event" + eventId, eventId, startTrigger, 100, EventController.EVENT_TRIGGER_DIALOGUE_CLOSURE, 100, story => story.savesState = false);
	}

	// A rewarder for game 100 gives its item (unless already owned, as it says) and its message.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ARewarderGivesItsItemAndMessageOnceItsGamesAreCompleted(bool owned)
	{
		using(Host host = new Host())
		{
			MiniGameControllerDemo game = EnterDemo(host, null, () => WorldScene.Live("Rewarder", item =>
			{
				item.tag = "MiniGameRewarder";
				MiniGameRewarder rewarder = item.GetComponent<MiniGameRewarder>();
				rewarder.requiredIds = new int[] { 100 };
				rewarder.rewardItemCode = ItemDatabase.ITEM_CODE_MAGIC_BRUSH_DEBUG;
				rewarder.rewardsIfNotOwned = true;
				rewarder.providesMessage = true;
				rewarder.id = 300;
				rewarder.dialogueHeightSlot = 1;
			}, typeof(MiniGameRewarder)));
			PlayerController player = host.scene.gameController.GetPlayerController();
			if(owned == true) player.ObtainItem(ItemDatabase.ITEM_CODE_MAGIC_BRUSH_DEBUG, true);
			Assert.True(MiniGameScene.Talk(host, game));
			Click(host, "Sphere");
			Click(host, "CubeA");
			Assert.True(host.RunUntil(() => game.GetInterface() == null, 3f));
			host.Run(1f);
			Assert.Equal(1, player.GetItemQuantity(ItemDatabase.ITEM_CODE_MAGIC_BRUSH_DEBUG));
			Assert.Equal(!owned, MiniGameScene.Shown().Contains("HERE IS A BRUSH FOR YOU."));
		}
	}

	// Dialogue: the chosen option plays the right or the other answer sound, takes its branch
	// (the NPC's next line) and closes; the right option completes it. A click or Down + Right.
	[Theory]
	[InlineData(false, "UP THE HILL.", "Correct", true, "RIGHT, UP THE HILL.")]
	[InlineData(true, null, "Other", false, "NO, THE RIVER LEADS AWAY.")]
	public void DialogueChoiceAnswersTakesItsBranchAndCloses(bool byKeys, string option, string sound, bool completed, string branchLine)
	{
		using(Host host = new Host())
		{
			host.Start();
			MiniGameScene.UseTexts(host, Texts);
			MiniGameControllerDialogue game = null;
			MiniGameScene.Enter(host, () =>
			{
				game = MiniGameScene.Game<MiniGameControllerDialogue>(200, true, dialogue =>
				{
					dialogue.rightOptionIndex = 0;
					dialogue.correctAnswerSound = AudioClip.Create("Correct", 2f);
					dialogue.anyAnswerSound = AudioClip.Create("Other", 2f);
					dialogue.branchingIds = new int[] { 201, 202 };
				});
				MiniGameScene.Npc(game, 200, 201, 202);
			});
			Assert.True(MiniGameScene.Talk(host, game));
			Assert.Contains("DOWN THE RIVER.", MiniGameScene.Shown());
			if(byKeys == true)
			{
				Input.PressButton("Down");
				host.Run(0.1f);
				Input.PressButton("Right");
				host.Run(0.1f);
			}
			else MiniGameScene.ClickText(host, option);
			AudioSource voice = game.GetComponent<AudioSource>();
			Assert.True(voice.isPlaying);
			Assert.Equal(sound, voice.clip.name);
			Assert.True(host.RunUntil(() => game.GetInterface() == null, 3f));
			Assert.Equal(completed, game.GetCompleted());
			host.Run(1f);
			Assert.Contains(branchLine, MiniGameScene.Shown());
		}
	}

	// A game not allowed with the scene does not start; a completed one starts again only when
	// replayable.
	[Theory]
	[InlineData(false, false, false)]
	[InlineData(true, false, false)]
	[InlineData(true, true, true)]
	public void AGameStartsAgainOnlyWhenAllowedAndReplayable(bool allowed, bool replayable, bool startsAgain)
	{
		using(Host host = new Host())
		{
			MiniGameControllerDemo game = EnterDemo(host, demo =>
			{
				demo.allowedWithScene = allowed;
				demo.replayable = replayable;
			});
			if(allowed == true)
			{
				Assert.True(MiniGameScene.Talk(host, game));
				Click(host, "Sphere");
				Click(host, "CubeA");
				Assert.True(host.RunUntil(() => game.GetInterface() == null, 3f));
				host.Run(1f);
				MiniGameScene.ClickAt(host, Vector3.zero);
				host.Run(1f);
				Assert.DoesNotContain("WELL PLAYED.", MiniGameScene.Shown());
			}
			Assert.Equal(startsAgain, MiniGameScene.Talk(host, game));
		}
	}

	[Fact]
	public void AGameThatStartsWithTheSceneOpensOnEntering()
	{
		using(Host host = new Host())
		{
			MiniGameControllerDemo game = EnterDemo(host, demo => demo.startsWithScene = true);
			Assert.True(game.GetOpened());
			Assert.NotNull(game.GetInterface());
		}
	}

	[Fact]
	public void EndingTheInteractionAbortsTheGameAtOnce()
	{
		using(Host host = new Host())
		{
			MiniGameControllerDemo game = EnterDemo(host);
			Assert.True(MiniGameScene.Talk(host, game));
			host.scene.gameController.EndCurrentInteraction(null, true);
			Assert.True(game.GetClosed());
			Assert.Null(game.GetInterface());
			host.Run(0.1f);
			Assert.Null(Host.Find<MiniGameInterface>("MiniGameInterface"));
			Assert.DoesNotContain("LEAVE", MiniGameScene.Shown());
		}
	}

	// The game's state is saved to MiniGamesState and given back at the next recognition.
	[Fact]
	public void TheSavedStateIsGivenBackWhenTheSceneIsRecognizedAgain()
	{
		using(Host host = new Host())
		{
			host.Start();
			MiniGameScene.UseTexts(host, Texts);
			RecordingDemo game = null;
			MiniGameScene.Enter(host, () =>
			{
				game = MiniGameScene.Game<RecordingDemo>(100, false, demo => demo.savesState = true);
				MiniGameScene.Npc(game, 100);
			});
			Assert.Null(game.loaded);
			Assert.True(MiniGameScene.Talk(host, game));
			Assert.True(MiniGameScene.Leave(host, game));
			Assert.True(File.Exists(Path.Combine(host.dataPath, GameController.FILE_NAME_MINIGAMES)));
			MiniGameScene.Reload(host);
			Assert.Equal(100, game.loaded.id);
		}
	}

	// A Demo that keeps the state it is given back.
	private class RecordingDemo : MiniGameControllerDemo
	{
		public MiniGameSavedState loaded;

		public override bool LoadState(MiniGameSavedState savedState)
		{
			loaded = savedState;
			return base.LoadState(savedState);
		}
	}
}
