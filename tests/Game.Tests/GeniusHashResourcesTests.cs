using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The mini-games Genius, GeniusReverse, Hash and Resources in the world scene the mini-game tests
// share (MiniGameScene): the player talks to the NPC whose interaction reaches the game's id, then
// plays by clicking, choosing in the menu and walking.
public class GeniusHashResourcesTests
{
	private const string Texts = @"id 400
speech 4
Red
Blue
Green
Yellow
null
status 1,1,1
Watch.
null
Repeat.
null
Let us see.
null
exit 1
Leave
null
id 401
dialogue 1
Try again.
null
id 402
dialogue 1
Good, now harder.
null
id 410
status 1
Click the pieces.
null
exit 1
Leave
null
dialogue 1,1,1
Play
null
Silence
null
Erase
null
id 420
speech 1
Which value fits the lock?
null
status 1,1
Pick a value.
null
The key is on its way.
null
exit 1
Leave
null
id 421
dialogue 1
The key broke.
null
id 422
dialogue 1
It does not fit.
null
id 423
dialogue 1
It fits.
null
id 430
speech 1
Bring me well water.
null
status 1,1,1,1
Walk to a fountain.
null
That was not it.
null
You carry rain water.
null
You carry well water.
null
exit 1
Leave
null
id 433
dialogue 1
Thank you.
null
";

	// A piece of the memory games: a box with a renderer, a SelectionController, a sound named as
	// the piece, an Animator and the GeniusMaterialInterface that swaps in "<name>Lit".
	private static GameObject Piece(string name, Vector3 position)
	{
		return WorldScene.Live(name, item =>
		{
			item.transform.position = position;
			GeniusMaterialInterface piece = item.GetComponent<GeniusMaterialInterface>();
			piece.elementName = name;
			piece.elementSound = AudioClip.Create(name, 0.3f);
			piece.selectionMaterial = new Material((Shader)null) { name = name + "Lit" };
		}, typeof(BoxCollider), typeof(MeshRenderer), typeof(SelectionController), typeof(AudioSource), typeof(Animator), typeof(GeniusMaterialInterface));
	}

	// Four coloured pieces in a row ahead of the player, a conductor, the game of type T holding the
	// pieces and the NPC with the given ids.
	private static T EnterWithPieces<T>(Host host, int id, bool withMenu, Action<T> configure, params int[] npcIds) where T : MiniGameController
	{
		T game = null;
		host.Start();
		MiniGameScene.UseTexts(host, Texts);
		MiniGameScene.Enter(host, () =>
		{
			GameObject[] pieces = new string[] { "Red", "Blue", "Green", "Yellow" }.Select((name, i) => Piece(name, new Vector3(-3f + 2f * i, 0.5f, 6f))).ToArray();
			WorldScene.Live("Conductor", null, typeof(Animator));
			game = MiniGameScene.Game<T>(id, withMenu, configure, pieces);
			MiniGameScene.Npc(game, npcIds);
		});
		return game;
	}

	private static MiniGameControllerGenius EnterGenius(Host host, int maximumSequence = -1)
	{
		return EnterWithPieces<MiniGameControllerGenius>(host, 400, false, genius =>
		{
			genius.conductorObject = GameObject.Find("Conductor");
			genius.minimumSequence = 2;
			genius.maximumSequence = maximumSequence;
			genius.secondsPreEnunciate = 1.5f;
			genius.secondsElementTransformation = 0.3f;
			genius.secondsElementExtra = 0.2f;
			genius.secondsResult = 0.5f;
			genius.branchingIds = new int[] { 401, 402 };
			genius.branchingIndexFailure = 0;
			genius.branchingIndexPartialVictory = 1;
			genius.branchingIndexTotalVictory = 1;
			genius.replayable = true;
		}, 400, 401, 402);
	}

	private static MiniGameControllerGeniusReverse EnterGeniusReverse(Host host)
	{
		return EnterWithPieces<MiniGameControllerGeniusReverse>(host, 410, true, reverse =>
		{
			reverse.secondsElementTransformation = 0.3f;
			reverse.secondsElementExtra = 0.2f;
			reverse.playOptionIndex = 0;
			reverse.silentOptionIndex = 1;
			reverse.eraseOptionIndex = 2;
			reverse.savesState = true;
		}, 410);
	}

	// Clicks the named pieces (or objects) one after the other.
	private static void Click(Host host, string names)
	{
		foreach(string name in names.Split(' ')) MiniGameScene.ClickAt(host, GameObject.Find(name).transform.position);
	}

	// Each round: once the game asks to repeat, the player clicks the round's pieces.
	private static void PlayRounds(Host host, string rounds)
	{
		foreach(string round in rounds.Split(','))
		{
			Assert.True(host.RunUntil(() => MiniGameScene.Shown().Contains("REPEAT."), 5f));
			Click(host, round);
		}
	}

	private static bool Lit(string name)
	{
		return GameObject.Find(name).GetComponent<Renderer>().material.name == name + "Lit";
	}

	private static bool Sounding(string name)
	{
		AudioSource source = GameObject.Find(name).GetComponent<AudioSource>();
		return source.isPlaying == true && source.clip.name == name;
	}

	[Fact]
	public void GeniusShowsASequenceThePlayerRepeatsAndTheWholeListCompletesItAtAHigherDifficulty()
	{
		using(Host host = new Host())
		{
			MiniGameControllerGenius genius = EnterGenius(host);
			Assert.True(MiniGameScene.Talk(host, genius));
			Animator conductor = GameObject.Find("Conductor").GetComponent<Animator>();
			Assert.True(conductor.GetBool("Conducting"));
			Assert.True(host.RunUntil(() => Lit("Red") == true && Sounding("Red") == true, 2f));
			Assert.True(GameObject.Find("Red").GetComponent<Animator>().GetBool("Singing"));
			Assert.True(host.RunUntil(() => Lit("Blue") == true && Sounding("Blue") == true && Lit("Red") == false, 1f));
			Assert.True(host.RunUntil(() => MiniGameScene.Shown().Contains("RED, BLUE.\n | REPEAT."), 2f));
			Assert.False(Lit("Green") || conductor.GetBool("Conducting"));
			PlayRounds(host, "Red Blue,Red Blue Green,Red Blue Green Yellow");
			Assert.True(host.RunUntil(() => MiniGameScene.Shown().Contains("GOOD, NOW HARDER."), 3f));
			Assert.True(genius.GetCompleted());
			MiniGameScene.ClickAt(host, Vector3.zero);
			host.Run(1f);
			// Played again at the normal difficulty, the sequence is shown but not named.
			Assert.True(MiniGameScene.Talk(host, genius));
			Assert.True(host.RunUntil(() => MiniGameScene.Shown().Contains("REPEAT."), 5f));
			Assert.DoesNotContain("RED", MiniGameScene.Shown());
		}
	}

	// A right round grows the sequence by one; a wrong one repeats it, and a wrong piece at once
	// sets the failure branch that leaving then takes; a cap no bigger than the minimum sequence is
	// raised to one past it, and reaching it completes the list.
	[Theory]
	[InlineData(-1, "Red Blue", false, "RED, BLUE, GREEN.\n | REPEAT.")]
	[InlineData(-1, "Red Green", false, "RED, BLUE.\n | REPEAT.")]
	[InlineData(-1, "Blue", true, "TRY AGAIN.")]
	[InlineData(2, "Red Blue,Red Blue Green", false, "GOOD, NOW HARDER.")]
	public void GeniusRoundsFollowTheRules(int maximumSequence, string rounds, bool leave, string expected)
	{
		using(Host host = new Host())
		{
			MiniGameControllerGenius genius = EnterGenius(host, maximumSequence);
			Assert.True(MiniGameScene.Talk(host, genius));
			PlayRounds(host, rounds);
			if(leave == true) MiniGameScene.ClickText(host, "LEAVE");
			Assert.True(host.RunUntil(() => MiniGameScene.Shown().Contains(expected), 5f));
		}
	}

	[Fact]
	public void GeniusReverseComposesAMelodyTheMenuPlaysAndEditsAndTheSavedStateKeeps()
	{
		using(Host host = new Host())
		{
			MiniGameControllerGeniusReverse game = EnterGeniusReverse(host);
			Assert.True(MiniGameScene.Talk(host, game));
			Click(host, "Red Blue");
			Assert.Contains("RED - BLUE.", MiniGameScene.Shown());
			Assert.True(Sounding("Blue") && Lit("Blue"));
			Assert.True(GameObject.Find("Red").GetComponent<Animator>().GetBool("Singing"));
			MiniGameScene.ClickText(host, "ERASE");
			MiniGameScene.ClickText(host, "SILENCE");
			Click(host, "Green");
			Assert.Contains("RED -    - GREEN.", MiniGameScene.Shown());
			host.Run(1f);
			int played = host.Log.Length;
			MiniGameScene.ClickText(host, "PLAY");
			Assert.True(host.RunUntil(() => Sounding("Red"), 0.5f));
			Assert.True(host.RunUntil(() => Sounding("Green"), 1.5f));
			Assert.DoesNotContain("Blue reacted", host.Log.Substring(played));
			Assert.True(MiniGameScene.Leave(host, game));
			MiniGameScene.Reload(host);
			Assert.True(MiniGameScene.Talk(host, GameObject.Find("MiniGameControllerGeniusReverse").GetComponent<MiniGameController>()));
			Assert.Contains("RED -    - GREEN.", MiniGameScene.Shown());
		}
	}

	// The menu's options do nothing on an empty composition: the first note still comes first.
	[Fact]
	public void GeniusReverseMenuOptionsWaitForAFirstNote()
	{
		using(Host host = new Host())
		{
			MiniGameControllerGeniusReverse game = EnterGeniusReverse(host);
			Assert.True(MiniGameScene.Talk(host, game));
			MiniGameScene.ClickText(host, "ERASE");
			MiniGameScene.ClickText(host, "SILENCE");
			Click(host, "Red");
			Assert.Contains("RED.\n", MiniGameScene.Shown());
		}
	}

	// Two lines of 18 notes fill the composition: a further piece only sounds, a silence is refused.
	[Fact]
	public void GeniusReverseAFullCompositionTakesNoMoreNotes()
	{
		using(Host host = new Host())
		{
			MiniGameControllerGeniusReverse game = EnterGeniusReverse(host);
			Assert.True(MiniGameScene.Talk(host, game));
			Click(host, string.Join(" ", Enumerable.Repeat("Red", 36)));
			Click(host, "Blue");
			Assert.True(Sounding("Blue"));
			MiniGameScene.ClickText(host, "SILENCE");
			string line = string.Join(" - ", Enumerable.Repeat("RED", 18));
			Assert.Contains(line + "\n" + line + ". | ", MiniGameScene.Shown());
		}
	}

	// The key NPC walks to the clicked value; on its arrival the right value makes it happy and
	// takes the right branch, a wrong one the wrong branch; leaving on the way stops it broken.
	[Theory]
	[InlineData("Value1", false, "IT FITS.", true)]
	[InlineData("Value0", false, "IT DOES NOT FIT.", false)]
	[InlineData("Value0", true, "THE KEY BROKE.", false)]
	public void HashSendsTheKeyToTheClickedValueAndItsArrivalDecides(string value, bool leave, string line, bool happy)
	{
		using(Host host = new Host())
		{
			MiniGameControllerHash game = null;
			GameObject key = null;
			host.Start();
			MiniGameScene.UseTexts(host, Texts);
			MiniGameScene.Enter(host, () =>
			{
				GameObject[] values = new GameObject[3];
				for(int i = 0; i < 3; i++)
				{
					values[i] = MiniGameScene.Selectable("Value" + i, new Vector3(-3f + 3f * i, 0.5f, 7f));
					values[i].GetComponent<SelectionController>().HasTargetForNPC = true;
					values[i].GetComponent<SelectionController>().TargetForNPC = new Vector3(-3f + 3f * i, 0.5f, 4.5f);
				}
				key = WorldScene.Live("Key", o =>
				{
					o.tag = "InteractionController";
					o.transform.position = new Vector3(-4f, 0f, 2f);
					o.GetComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
				}, typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator), typeof(PathPresetter), typeof(InteractionController), typeof(MovementController));
				game = MiniGameScene.Game<MiniGameControllerHash>(420, false, hash =>
				{
					hash.hashKeyObject = key;
					hash.hashValueObjectIndex = 1;
					hash.branchingIds = new int[] { 421, 422, 423 };
					hash.branchingIndexBrokenHash = 0;
					hash.branchingIndexWrongHash = 1;
					hash.branchingIndexCorrectHash = 2;
				}, values);
				MiniGameScene.Npc(game, 420, 421, 422, 423);
			});
			Assert.True(MiniGameScene.Talk(host, game));
			Click(host, value);
			Assert.Contains("THE KEY IS ON ITS WAY.", MiniGameScene.Shown());
			if(leave == true) MiniGameScene.ClickText(host, "LEAVE");
			Assert.True(host.RunUntil(() => MiniGameScene.Shown().Contains(line), 6f));
			host.Run(1f);
			Vector3 target = GameObject.Find(value).GetComponent<SelectionController>().TargetForNPC;
			Assert.Equal(!leave, new Vector2(key.transform.position.x - target.x, key.transform.position.z - target.z).magnitude < 1f);
			Assert.Equal(happy, key.GetComponent<Animator>().GetBool("Happy"));
		}
	}

	// Walking up to a fountain picks its resource; the wrong one is dropped at the NPC that asks
	// for the other, and the right one completes the game.
	[Fact]
	public void ResourcesArePickedAtFountainsAndOnlyTheRequiredOneIsTaken()
	{
		using(Host host = new Host())
		{
			MiniGameControllerResources game = null;
			host.Start();
			MiniGameScene.UseTexts(host, Texts);
			MiniGameScene.Enter(host, () =>
			{
				// The fountains are interactive objects with nothing to say.
				GameObject[] fountains = new string[] { "Rain", "Well" }.Select((name, i) => WorldScene.Live(name, o =>
				{
					o.tag = "InteractionController";
					o.transform.position = new Vector3(-4f + 3f * i, 1f, 3f);
					o.transform.localScale = new Vector3(1f, 2f, 1f);
					o.GetComponent<InteractionController>().ids = new int[] { 439 };
					o.GetComponent<GeniusElementInterface>().elementSound = AudioClip.Create(name, 0.5f);
				}, typeof(BoxCollider), typeof(InteractionController), typeof(AudioSource), typeof(GeniusElementInterface))).ToArray();
				game = MiniGameScene.Game<MiniGameControllerResources>(430, false, resources =>
				{
					resources.resourceFountains = fountains;
					resources.requiredResourceIndex = 1;
					resources.maxInteractionDistance = 4f;
					resources.branchingIds = new int[] { 433 };
					resources.branchingIndexNoResource = -1;
					resources.branchingIndexDelivering = -1;
					resources.branchingIndexDelivered = 0;
				});
				InteractionController npc = MiniGameScene.Npc(game, 430, 433);
				npc.blocksMovementPerId[0] = false;
				npc.blocksInteractionsPerId[0] = false;
				game.resourceConsumer = npc.gameObject;
			});
			Assert.True(MiniGameScene.Talk(host, game));
			Assert.Contains("WALK TO A FOUNTAIN.", MiniGameScene.Shown());
			// Each time the view has followed the player, the player walks up to the next one.
			foreach(string[] walk in new string[][] { new[] { "Rain", "YOU CARRY RAIN WATER." }, new[] { "Npc", "THAT WAS NOT IT." }, new[] { "Well", "YOU CARRY WELL WATER." }, new[] { "Npc", "THANK YOU." } })
			{
				host.Run(2f);
				Click(host, walk[0]);
				Assert.True(host.RunUntil(() => MiniGameScene.Shown().Contains(walk[1]), 5f));
				if(walk[0] == "Rain") Assert.True(Sounding("Rain"));
			}
			Assert.True(game.GetCompleted());
		}
	}
}
