/*
 * Runs the game inside a Host and builds each scene with WorldScene helpers, either through
 * EnterWorld or through a scene registered with Engine. Each test then moves the player, clicks
 * through the main camera or steps time, and checks door rotations, scene loads, transformations
 * and saved files. Floor starts every built scene, and Door, Statue and Bridge add the pieces on
 * top of it. Saved files are read back with BinaryFormatter, and single public fields are taken
 * from them by reflection.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Doors and mechanisms, scene exits and arrival, object transport and transformation.
public class MechanismTests
{
	// A flat world with two waypoints, as each test's scene starts.
	static void Floor()
	{
		StartScene.Ground(Vector3.zero, 60f, 60f);
		WorldScene.Provider(null);
		WorldScene.WayPoints(new Vector3(0f, 1f, 0f), new Vector3(0f, 1f, 8f));
	}

	// A door mechanism: a trigger box at the given place swinging the door (its controlled object).
	static GameObject Door(string name, Vector3 at, GameObject door, GameObject previous, int requiredItemCode)
	{
		// Live runs the callback on an object carrying the listed components before the object
		// comes alive.
		return WorldScene.Live(name, m =>
		{
			m.tag = "MechanismController";
			m.transform.position = at;
			m.transform.localScale = new Vector3(2f, 2f, 2f);
			m.GetComponent<BoxCollider>().isTrigger = true;
			MechanismDoorController mechanism = m.GetComponent<MechanismDoorController>();
			mechanism.controlledObject = door;
			// Chaining makes this mechanism wait until the previous one has concluded, even while
			// its own trigger is occupied.
			mechanism.previousMechanism = previous;
			mechanism.requirePlayer = true;
			// INVALID_ITEM_CODE lets the mechanism open without any item, as the gate in the exit
			// test does.
			mechanism.requiredItemCode = requiredItemCode;
			mechanism.duration = 1f;
			mechanism.activationSound = AudioClip.Create("Creak", 1f);
		}, typeof(BoxCollider), typeof(AudioSource), typeof(MechanismDoorController));
	}

	/// <summary>
	/// Deserializes a save under host.dataPath and returns one public field, boxed. It throws if
	/// the file or the field is absent.
	/// </summary>
	static object SavedField(Host host, string file, string field)
	{
		using(FileStream stream = File.OpenRead(Path.Combine(host.dataPath, file)))
		{
			object pack = new BinaryFormatter().Deserialize(stream);
			return pack.GetType().GetField(field).GetValue(pack);
		}
	}

	[Fact]
	public void ThePlayerWithTheKeyOpensTheDoorAboutItsEdgeAndTheChainedDoorFollows()
	{
		using(Host host = new Host())
		{
			host.Start();
			GameObject doorA = null, doorB = null, mechanismA = null, mechanismB = null;
			PlayerController player = host.EnterWorld(() =>
			{
				Floor();
				doorA = WorldScene.Box("DoorA", new Vector3(3f, 0f, 8f), new Vector3(2f, 3f, 0.2f));
				doorB = WorldScene.Box("DoorB", new Vector3(-3f, 0f, 8f), new Vector3(2f, 3f, 0.2f));
				// Both mechanisms share one trigger box at (0, 1, 8), so a single step in reaches
				// both.
				mechanismA = Door("MechanismA", new Vector3(0f, 1f, 8f), doorA, null, ItemDatabase.ITEM_CODE_CASTLE_KEY);
				mechanismB = Door("MechanismB", new Vector3(0f, 1f, 8f), doorB, mechanismA, ItemDatabase.INVALID_ITEM_CODE);
			});

			// Without the key neither door moves: B is triggered but waits for A.
			player.transform.position = new Vector3(0f, 0.1f, 8f);
			host.Run(1.5f);
			Assert.Equal(Quaternion.identity, doorA.transform.rotation);
			Assert.Equal(Quaternion.identity, doorB.transform.rotation);

			// Leaving the box and running a frame before taking the key makes the next step in a
			// new entry with the key held.
			player.transform.position = new Vector3(0f, 0.1f, 0f);
			host.Run(0.1f);
			player.ObtainItem(ItemDatabase.ITEM_CODE_CASTLE_KEY, true);
			player.transform.position = new Vector3(0f, 0.1f, 8f);
			host.Run(0.5f);
			// Half of A's 1 s duration has passed, so A has swung about half of its 90 degrees. B
			// still waits for A to conclude.
			Assert.InRange(doorA.transform.eulerAngles.y, 35f, 55f);
			Assert.Equal(Quaternion.identity, doorB.transform.rotation);
			AudioSource sound = mechanismA.GetComponent<AudioSource>();
			Assert.True(sound.isPlaying);
			Assert.Equal("Creak", sound.clip.name);

			// This covers A's remaining half second and then B's full second, which starts only
			// once A has concluded.
			host.Run(2.5f);
			// A turned 90 degrees about its right edge (x = 4), B then the same about its own.
			Assert.Equal(90f, doorA.transform.eulerAngles.y, 2);
			// A's center (3, 1.5, 8) sits 1 to the left of its hinge (4, 1.5, 8). A 90 degree yaw
			// moves that offset to +z, giving (4, 1.5, 9); B likewise goes from (-3, 1.5, 8) to
			// (-2, 1.5, 9).
			Assert.True(Vector3.Distance(new Vector3(4f, 1.5f, 9f), doorA.transform.position) < 0.01f);
			Assert.True(Vector3.Distance(new Vector3(-2f, 1.5f, 9f), doorB.transform.position) < 0.01f);
			Assert.True(mechanismB.GetComponent<MechanismController>().IsConcluded());
		}
	}

	[Fact]
	public void EnteringAnExitLoadsItsSceneAtTheMatchingEntranceWithDoorsOpenAndSavesThere()
	{
		using(Host host = new Host())
		{
			GameObject door = null;
			float faderAtLoad = 0f;
			// Registered before Start, so the builder runs when scene 2 loads. The fader's alpha
			// is read at that moment.
			Engine.RegisterScene(2, () =>
			{
				faderAtLoad = Host.Find<ScreenFader>("ScreenFader").GetComponent<GUITexture>().color.a;
				Floor();
				// An entrance with no code set, built first, so a player found here would mean the
				// destination code was ignored.
				WorldScene.Live("Entrance0", t => { t.tag = "TransportTrigger"; t.transform.position = new Vector3(10f, 1f, 0f); t.GetComponent<BoxCollider>().isTrigger = true; }, typeof(BoxCollider), typeof(MapTransportTrigger));
				door = WorldScene.Box("Gate", new Vector3(-7f, 0f, 3f), new Vector3(2f, 3f, 0.2f));
				GameObject mechanism = Door("GateMechanism", new Vector3(-5f, 1f, 10f), door, null, ItemDatabase.INVALID_ITEM_CODE);
				WorldScene.Live("Entrance7", t =>
				{
					t.tag = "TransportTrigger";
					t.transform.position = new Vector3(-10f, 1f, 0f);
					t.GetComponent<BoxCollider>().isTrigger = true;
					MapTransportTrigger trigger = t.GetComponent<MapTransportTrigger>();
					trigger.code = 7;
					// The arrival height comes from the ground below: 1.1 means half the player's
					// height, 1, plus 0.1.
					trigger.useGroundPosition = true;
					trigger.destinationSceneIndex = 1;
					// The gate mechanism, far from both entrances, is run before arrival, so its
					// door is already open at fade-in.
					trigger.preArrivalMechanisms = new GameObject[] { mechanism };
				}, typeof(BoxCollider), typeof(MapTransportTrigger));
			});
			host.Start();
			PlayerController player = host.EnterWorld(() =>
			{
				Floor();
				WorldScene.Live("Exit", t =>
				{
					t.tag = "TransportTrigger";
					t.transform.position = new Vector3(0f, 1f, 10f);
					t.GetComponent<BoxCollider>().isTrigger = true;
					MapTransportTrigger trigger = t.GetComponent<MapTransportTrigger>();
					trigger.code = 1;
					trigger.destinationSceneIndex = 2;
					trigger.destinationCode = 7;
				}, typeof(BoxCollider), typeof(MapTransportTrigger));
			});
			// Arrived in front of scene 1's only trigger (its center, 0.5 + 0.1 + the player's half depth), then fallen.
			Assert.True(Vector3.Distance(new Vector3(0f, player.transform.position.y, 11.1f), player.transform.position) < 0.01f);

			// Turning in place beside the exit touches it at no yaw; stepping in, still turning, asks
			// for the transport once, and the next scene loads behind a black screen.
			player.transform.position = new Vector3(0f, 0.1f, 8.9f);
			// Turning changes how far the player's box reaches, so each yaw is tried for a touch.
			for(int yaw = 0; yaw < 360; yaw += 15)
			{
				player.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
				Engine.Step();
			}
			Assert.DoesNotContain("should transport to scene 2", host.Log);
			player.transform.position = new Vector3(0f, 0.1f, 9.05f);
			// At 9.05 some yaw reaches the box. The loop stops as soon as the active scene
			// changes, giving up after ten turns.
			for(int yaw = 0; yaw < 3600 && SceneManager.GetActiveScene().buildIndex == 1; yaw += 15)
			{
				player.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
				Engine.Step();
			}
			Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
			// Two pieces after splitting means the request was logged exactly once.
			Assert.Equal(2, host.Log.Split("should transport to scene 2").Length);
			// Alpha 1 at load means the screen was fully black.
			Assert.Equal(1f, faderAtLoad);
			// At entrance 7, not the first entrance 0, though the player left turned: on the ground below plus half the player's height and 0.1.
			Assert.True(Vector3.Distance(new Vector3(-10f, 1.1f, 1.1f), player.transform.position) < 0.01f);
			Assert.True(host.RunUntil(() => host.scene.gameController.FadedIn() == true));
			Assert.Equal(90f, door.transform.eulerAngles.y, 2);
			// The character save holds the scene and entrance the player arrived at, not the ones
			// left.
			Assert.Equal(2, SavedField(host, "CharacterState.dat", "playerSceneIndex"));
			Assert.Equal(7, SavedField(host, "CharacterState.dat", "playerEntranceCode"));
		}
	}

	// A statue the player clicks (a trigger box) that turns into the bridge.
	static GameObject Statue(GameObject bridge, int requestedItemCode, int replacementTrigger, GameObject effect = null)
	{
		return WorldScene.Live("Statue", s =>
		{
			s.tag = "TransformationController";
			s.transform.position = new Vector3(0f, 1f, 6f);
			s.GetComponent<BoxCollider>().isTrigger = true;
			if(effect != null) effect.transform.SetParent(s.transform, false);
			TransformationController transformation = s.GetComponent<TransformationController>();
			transformation.newObjectModel = bridge;
			// Only the black-screen replacement moves the player beside the statue.
			transformation.movesAgent = (replacementTrigger == TransformationController.REPLACEMENT_TRIGGER_BLACK);
			transformation.newAgentDistance = 1f;
			transformation.requestedItemCode = requestedItemCode;
			transformation.replacementTrigger = replacementTrigger;
			transformation.savesState = true;
			// With savesState, the transformation is stored as the mini-game state with this id.
			transformation.eventId = 3;
			transformation.messageId = 50;
		}, typeof(BoxCollider), typeof(TransformationController));
	}

	static GameObject Bridge()
	{
		GameObject bridge = WorldScene.Box("Bridge", new Vector3(0f, 0f, 6f), new Vector3(2f, 0.2f, 2f));
		// The bridge stays inactive until the transformation swaps it in.
		bridge.SetActive(false);
		return bridge;
	}

	static void ClickAt(Vector3 point)
	{
		// Converts the world point to screen pixels, so the click lands on whatever the camera
		// shows there.
		Vector3 screen = Camera.main.WorldToScreenPoint(point);
		Input.Click(screen.x, screen.y);
	}

	[Fact]
	public void ClickingTheStatueMovesThePlayerBesideItThenSwapsInTheBridgeAndSavesIt()
	{
		using(Host host = new Host())
		{
			host.Start();
			GameObject statue = null, bridge = null;
			PlayerController player = host.EnterWorld(() =>
			{
				Floor();
				bridge = Bridge();
				statue = Statue(bridge, ItemDatabase.INVALID_ITEM_CODE, TransformationController.REPLACEMENT_TRIGGER_BLACK);
			});
			ClickAt(statue.transform.position);
			Assert.True(host.RunUntil(() => host.scene.gameController.FadedOut() == true));
			// The swap happens while the screen is black, after the fade-out.
			Assert.True(host.RunUntil(() => bridge.activeSelf == true));
			// In front of the statue (0.5 + 1 + the player's half depth), facing it.
			Assert.True(Vector3.Distance(new Vector3(0f, player.transform.position.y, 8f), player.transform.position) < 0.01f);
			Assert.True(Vector3.Distance(Vector3.back, player.transform.forward) < 0.01f);
			Assert.True(host.RunUntil(() => host.scene.gameController.FadedIn() == true));
			// The statue is destroyed, and Unity's == reports a destroyed object as null.
			Assert.True(statue == null);
			MiniGameSavedState[] states = (MiniGameSavedState[])SavedField(host, "WorldState.dat", "miniGameStates");
			// The state with id 3, the statue's eventId, holds the single value 1.
			Assert.Equal(new int[] { 1 }, System.Array.Find(states, state => state.id == 3).stateValues);
		}
	}

	[Fact]
	public void WithoutItsItemTheStatueOnlyShowsItsMessage()
	{
		using(Host host = new Host())
		{
			host.Start();
			GameObject statue = null, bridge = null;
			host.EnterWorld(() =>
			{
				Floor();
				bridge = Bridge();
				statue = Statue(bridge, ItemDatabase.ITEM_CODE_CASTLE_KEY, TransformationController.REPLACEMENT_TRIGGER_BLACK);
			});
			// Message 50 is what the statue shows when its requested item is missing.
			host.UseTexts("id 50\ndialogue 1\nThe statue wants the castle key.\nnull\n");
			ClickAt(statue.transform.position);
			host.Run(2f);
			Assert.False(bridge.activeSelf);
			Assert.True(statue != null);
			// GUI text is uppercased, so the item's name is matched in capitals.
			Assert.Contains(Object.FindObjectsOfType<GUIText>(), text => text.text.Contains("CASTLE KEY"));
		}
	}

	[Fact]
	public void TheWaveEffectRequestsTheSwapOnceItsWavesRunOut()
	{
		using(Host host = new Host())
		{
			host.Start();
			GameObject statue = null, bridge = null;
			Material waves = null;
			host.EnterWorld(() =>
			{
				Floor();
				bridge = Bridge();
				GameObject effect = WorldScene.Live("Waves", w =>
				{
					w.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("CircleWave"));
					w.GetComponent<MeshRenderer>().sharedMaterial.SetFloat("_WaveLength", 1f);
					ShaderAnimatorCircleWaveTrans animator = w.GetComponent<ShaderAnimatorCircleWaveTrans>();
					animator.maxTotalWaves = 2;
					animator.waveFrontSpeed = 4f;
					animator.transformationWaveSkip = 1;
				}, typeof(MeshRenderer), typeof(ShaderAnimatorCircleWaveTrans));
				// With the external trigger, the wave effect parented under the statue asks for
				// the swap, not the statue itself.
				statue = Statue(bridge, ItemDatabase.INVALID_ITEM_CODE, TransformationController.REPLACEMENT_TRIGGER_EXTERNAL, effect);
				waves = effect.GetComponent<MeshRenderer>().material;
			});
			ClickAt(statue.transform.position);
			host.Run(0.1f);
			// The animator marks the material as transforming right after the click, while the
			// bridge is still hidden.
			Assert.True(waves.GetFloat("_Transforming") >= 1f);
			Assert.False(bridge.activeSelf);
			// The swap comes only after the waves have run, within 3 s.
			Assert.True(host.RunUntil(() => bridge.activeSelf == true, 3f));
			Assert.True(waves.GetFloat("_WaveFront") >= 4f);
			host.Run(0.1f);
			// The statue is destroyed shortly after the swap.
			Assert.True(statue == null);
		}
	}
}
