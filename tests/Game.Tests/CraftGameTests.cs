/*
 * Plays four mini-games end to end in a freshly entered world scene. Each Enter method registers
 * the shared texts and placeholder sounds, builds the scene objects inside MiniGameScene.Enter,
 * sets up the controller with its id and NPC, and returns it. Tests then talk to the NPC and drive
 * the game with simulated mouse moves, presses and menu clicks. Each input is followed by a short
 * host.Run so the game sees it before the checks, which read played clips, materials, shown lines
 * and saved state values. The Drawing and Materials tests also leave and reload the scene to check
 * that saved state is applied again.
 */
using UnityEngine;
using Xunit;

// The mini-games Cauldron, Drawing, Materials and Tangram, each in a world scene where the player
// talks to an NPC whose interaction reaches the game's id, played with the mouse and the menu.
public class CraftGameTests
{
	/// <summary>
	/// Ids 400 to 406 serve the cauldron: 400 is the game, 401 to 403 are the ingredients' lines
	/// and 404 to 406 its branches. Id 500 serves the drawing, 700 the tangram and 600 the
	/// materials game. The tests find every line upper-cased.
	/// </summary>
	private const string Texts = @"id 400
speech 3
Frog
Salt
Herb
status 1
Drop the ingredients into the cauldron.
null
exit 1
Leave
null
id 401
dialogue 1
A green frog.
Sounds/Frog
id 402
dialogue 1
A pinch of salt.
Sounds/Salt
id 403
dialogue 1
A bitter herb.
null
id 404
dialogue 1
Come back later.
null
id 405
dialogue 1
The potion went wrong.
null
id 406
dialogue 1
A fine potion!
null
id 500
speech 1
Paint the house.
null
status 1
Choose a colour, then a piece.
null
exit 1
Leave
null
dialogue 1,1
Red
Sounds/Red
Blue
null
id 700
speech 1
Rebuild the square.
null
status 1
Pick a piece, drag it, turn it.
null
exit 1
Leave
null
dialogue 1,1,1
Turn about X
null
Turn about Y
null
Turn about Z
null
id 600
speech 1,1
Paint my house red, please.
Sounds/Ask
Thank you, it is lovely!
Sounds/Thanks
status 1
Choose a paint.
null
exit 1
Leave
null
dialogue 1,1
Original colour
null
No ink
null
";

	// The mouse on the point the main camera sees, for the next frame.
	private static void MoveTo(Host host, Vector3 point)
	{
		// WorldToScreenPoint gives pixels, and only x and y go to the mouse; depth is ignored.
		Vector3 screen = Camera.main.WorldToScreenPoint(point);
		Input.MoveMouse(screen.x, screen.y);
		// Running 0.1 s lets the game read the new position before the next press or release.
		host.Run(0.1f);
	}

	private static bool Playing(string clip)
	{
		foreach(GameObject gameObject in Engine.LiveObjects())
		{
			AudioSource source = gameObject.GetComponent<AudioSource>();
			// Sources without a clip are skipped; any live source playing a clip of that name
			// counts.
			if(source != null && source.isPlaying == true && source.clip != null && source.clip.name == clip) return true;
		}
		return false;
	}

	// Cauldron: frog, salt and herb on the table (ids 401 to 403, the names in the texts' case),
	// the cauldron nearer, seen from the game's own camera; the game (id 400) takes branch 404 on
	// leaving, 405 on failure, 406 on success.
	private static MiniGameControllerCauldron EnterCauldron(Host host)
	{
		host.Start();
		// Only the frog's and salt's sounds get placeholder files; the herb and branch lines have
		// none.
		MiniGameScene.UseTexts(host, Texts, "Sounds/Frog.wav", "Sounds/Salt.wav");
		MiniGameControllerCauldron game = null;
		MiniGameScene.Enter(host, () =>
		{
			string[] names = { "Frog", "Salt", "Herb" };
			GameObject[] ingredients = new GameObject[names.Length];
			for(int i = 0; i < names.Length; i++)
			{
				ingredients[i] = MiniGameScene.Selectable(names[i], new Vector3(-1.5f + 1.5f * i, 0.5f, 5f));
				// The ingredient is inactive while its IngredientInterface is added and filled in,
				// and is activated afterwards, so the component starts with its name, id and held
				// material already set.
				ingredients[i].SetActive(false);
				IngredientInterface ingredient = ingredients[i].AddComponent<IngredientInterface>();
				// Upper-casing matches the case in which the texts' lines are shown.
				ingredient.ingredientName = names[i].ToUpper();
				ingredient.Id = 401 + i;
				// The held material's name, e.g. FrogHeld, is what the tests check while the
				// ingredient is pressed.
				ingredient.selectionMaterial = new Material((Shader)null) { name = names[i] + "Held" };
				ingredients[i].SetActive(true);
			}
			// The cauldron at z 2 sits nearer the camera than the ingredients at z 5.
			GameObject cauldron = WorldScene.Box("Cauldron", new Vector3(0f, 0f, 2f), Vector3.one);
			game = MiniGameScene.Game<MiniGameControllerCauldron>(400, false, cauldronGame =>
			{
				cauldronGame.cauldronObject = cauldron;
				cauldronGame.ownCamera = true;
				cauldronGame.camFixedPositionSN = new Vector3(0f, 6f, -6f);
				cauldronGame.camFixedRotationDegrees = new Vector3(30f, 0f, 0f);
				// Branch indexes point into branchingIds: exit 0 gives 404, failure 1 gives 405,
				// success 2 gives 406.
				cauldronGame.branchingIds = new int[] { 404, 405, 406 };
				cauldronGame.branchingIndexExit = 0;
				cauldronGame.branchingIndexFailure = 1;
				cauldronGame.branchingIndexSuccess = 2;
				cauldronGame.itemPickUpSound = AudioClip.Create("PickUp", 0.5f);
				cauldronGame.itemOnCauldronSound = AudioClip.Create("Splash", 0.5f);
				cauldronGame.recipeSuccessSound = AudioClip.Create("Success", 3f);
				cauldronGame.recipeFailureSound = AudioClip.Create("Failure", 3f);
				// With saved state, state value 0 records whether the recipe succeeded, which
				// CauldronJudgesTheRecipeAndTakesItsBranch checks.
				cauldronGame.savesState = true;
			}, ingredients);
			// The NPC is given the game's id followed by its three branch ids.
			MiniGameScene.Npc(game, 400, 404, 405, 406);
		});
		return game;
	}

	// Presses on the ingredient, drags its copy to the cauldron and lets it go there.
	private static void Drop(Host host, string ingredient)
	{
		GameObject source = GameObject.Find(ingredient);
		// One frame over the ingredient before the press lets the game see the pointer on it; 0.2
		// s after the release lets the drop be handled.
		MoveTo(host, source.transform.position);
		Input.PressMouse(0);
		host.Run(0.1f);
		MoveTo(host, GameObject.Find("Cauldron").transform.position);
		Input.ReleaseMouse(0);
		host.Run(0.2f);
	}

	/// <summary>
	/// Clicking the frog's line plays its sound. Pressing on the frog plays PickUp and puts on its
	/// held material; a clone then follows the mouse within a tenth of the screen height while the
	/// frog stays put. Releasing over the cauldron destroys the clone, restores the material, plays
	/// Splash and shows the salt's line.
	/// </summary>
	[Fact]
	public void CauldronDragsACopyOfTheIngredientIntoTheCauldronAndTellsTheNextOne()
	{
		using(Host host = new Host())
		{
			MiniGameControllerCauldron game = EnterCauldron(host);
			Assert.True(MiniGameScene.Talk(host, game));
			MiniGameScene.ClickText(host, "A GREEN FROG.");
			Assert.True(Playing("Frog"));
			GameObject frog = GameObject.Find("Frog");
			Vector3 frogPlace = frog.transform.position;
			MoveTo(host, frogPlace);
			Input.PressMouse(0);
			host.Run(0.1f);
			Assert.Equal("PickUp", game.GetComponent<AudioSource>().clip.name);
			Assert.Equal("FrogHeld", frog.GetComponent<Renderer>().material.name);
			MoveTo(host, GameObject.Find("Cauldron").transform.position);
			GameObject copy = GameObject.Find("Frog(Clone)");
			Vector3 copyOnScreen = Camera.main.WorldToScreenPoint(copy.transform.position);
			Assert.True(Vector3.Distance(new Vector3(copyOnScreen.x, copyOnScreen.y, 0f), Input.mousePosition) < 0.1f * Screen.height);
			Assert.Equal(frogPlace, frog.transform.position);
			Input.ReleaseMouse(0);
			host.Run(0.2f);
			Assert.Null(GameObject.Find("Frog(Clone)"));
			Assert.NotEqual("FrogHeld", frog.GetComponent<Renderer>().material.name);
			Assert.Equal("Splash", game.GetComponent<AudioSource>().clip.name);
			Assert.Contains("A PINCH OF SALT.", MiniGameScene.Shown());
		}
	}

	// The recipe is judged after its last step: the right order plays the success sound, takes the
	// success branch and marks the first recipe done; a wrong ingredient or order fails.
	[Theory]
	[InlineData("Frog,Salt,Herb", "Success", true, "A FINE POTION!")]
	[InlineData("Frog,Salt,Frog", "Failure", false, "THE POTION WENT WRONG.")]
	[InlineData("Salt,Frog,Herb", "Failure", false, "THE POTION WENT WRONG.")]
	public void CauldronJudgesTheRecipeAndTakesItsBranch(string drops, string sound, bool completed, string branchLine)
	{
		using(Host host = new Host())
		{
			MiniGameControllerCauldron game = EnterCauldron(host);
			Assert.True(MiniGameScene.Talk(host, game));
			// Each drop takes 0.5 s of host time; the third drop completes the recipe, so the
			// judging sound is the last clip played.
			foreach(string ingredient in drops.Split(',')) Drop(host, ingredient);
			Assert.Equal(sound, game.GetComponent<AudioSource>().clip.name);
			// The interface closes within 3 s of the judgement, and a second later the NPC shows
			// the branch line.
			Assert.True(host.RunUntil(() => game.GetInterface() == null, 3f));
			Assert.Equal(completed, game.GetCompleted());
			// For Frog,Salt,Herb the first state value is 1; both failing orders leave it 0.
			Assert.Equal(completed ? 1 : 0, game.GetState().stateValues[0]);
			host.Run(1f);
			Assert.Contains(branchLine, MiniGameScene.Shown());
		}
	}

	// Drawing: the roof and the wall (mesh colliders), red and blue; the game (id 500) saves its
	// state.
	private static MiniGameControllerDrawing EnterDrawing(Host host)
	{
		host.Start();
		MiniGameScene.UseTexts(host, Texts, "Sounds/Red.wav");
		MiniGameControllerDrawing game = null;
		MiniGameScene.Enter(host, () =>
		{
			// Both pieces are clickable through a mesh collider and carry a SelectionController.
			GameObject roof = WorldScene.Live("Roof", item => item.transform.position = new Vector3(-1f, 0.5f, 5f), typeof(MeshCollider), typeof(MeshRenderer), typeof(SelectionController));
			GameObject wall = WorldScene.Live("Wall", item => item.transform.position = new Vector3(1f, 0.5f, 5f), typeof(MeshCollider), typeof(MeshRenderer), typeof(SelectionController));
			game = MiniGameScene.Game<MiniGameControllerDrawing>(500, true, drawing =>
			{
				// Material index 0 is red and index 1 is blue. The state stores the index painted
				// on each piece in the order roof, wall.
				drawing.selectableMaterials = new Material[] { new Material((Shader)null) { name = "plainColorRedMat" }, new Material((Shader)null) { name = "plainColorBlueMat" } };
				drawing.colorChoiceSound = AudioClip.Create("Dip", 0.5f);
				drawing.pieceChoiceSound = AudioClip.Create("Brush", 0.5f);
				drawing.savesState = true;
			}, roof, wall);
			MiniGameScene.Npc(game, 500);
		});
		return game;
	}

	// The GUI textures alive: a selection marker adds eight around its menu item.
	private static int Markers()
	{
		int markers = 0;
		// Every live GUITexture counts, so the test compares against the count taken before any
		// colour is chosen.
		foreach(GameObject gameObject in Engine.LiveObjects()) if(gameObject.GetComponent<GUITexture>() != null) markers++;
		return markers;
	}

	/// <summary>
	/// Blue goes on the wall, then red on the roof. A colour choice plays Dip and its marker moves
	/// to the newest choice, so there are still eight more textures than before; a piece click
	/// plays Brush, and the state ends as {0, 1}.
	/// </summary>
	[Fact]
	public void DrawingMarksTheChosenColourAndPaintsTheClickedPiece()
	{
		using(Host host = new Host())
		{
			MiniGameControllerDrawing game = EnterDrawing(host);
			Assert.True(MiniGameScene.Talk(host, game));
			int unmarked = Markers();
			MiniGameScene.ClickText(host, "BLUE");
			MiniGameScene.ClickAt(host, GameObject.Find("Wall").transform.position);
			MiniGameScene.ClickText(host, "RED");
			Assert.Equal("Dip", game.GetComponent<AudioSource>().clip.name);
			Assert.Equal(unmarked + 8, Markers());
			MiniGameScene.ClickAt(host, GameObject.Find("Roof").transform.position);
			Assert.Equal("Brush", game.GetComponent<AudioSource>().clip.name);
			Assert.Equal("plainColorRedMat", GameObject.Find("Roof").GetComponent<Renderer>().material.name);
			Assert.Equal("plainColorBlueMat", GameObject.Find("Wall").GetComponent<Renderer>().material.name);
			Assert.Equal(new int[] { 0, 1 }, game.GetState().stateValues);
		}
	}

	// The painted pieces are saved when the game closes and painted again when the scene is
	// entered anew.
	[Fact]
	public void DrawingPaintsThePiecesAgainFromTheSavedState()
	{
		using(Host host = new Host())
		{
			MiniGameControllerDrawing game = EnterDrawing(host);
			Assert.True(MiniGameScene.Talk(host, game));
			MiniGameScene.ClickText(host, "BLUE");
			MiniGameScene.ClickAt(host, GameObject.Find("Roof").transform.position);
			// Leaving closes the game and saves its state. Reload enters the scene again, and
			// saved index 1 repaints only the roof blue.
			Assert.True(MiniGameScene.Leave(host, game));
			MiniGameScene.Reload(host);
			Assert.Equal("plainColorBlueMat", GameObject.Find("Roof").GetComponent<Renderer>().material.name);
			Assert.NotEqual("plainColorBlueMat", GameObject.Find("Wall").GetComponent<Renderer>().material.name);
		}
	}

	// Materials: the house to paint red (option 1, with red ink) or green (option 2, with green
	// ink) and the gnome who asks for it; the game (id 600) saves its state. The player holds the
	// red ink.
	private static MiniGameControllerMaterials EnterMaterials(Host host)
	{
		host.Start();
		MiniGameScene.UseTexts(host, Texts, "Sounds/Ask.wav", "Sounds/Thanks.wav", "Sounds/StageGnomeVillage/Narrator/Items/tintavermelha.wav");
		MiniGameControllerMaterials game = null;
		MiniGameScene.Enter(host, () =>
		{
			GameObject house = WorldScene.Live("House", item => item.transform.position = new Vector3(0f, 0.5f, 6f), typeof(BoxCollider), typeof(MeshRenderer));
			GameObject gnome = WorldScene.Live("Gnome", item => item.transform.position = new Vector3(-2f, 0.5f, 5f), typeof(Animator));
			game = MiniGameScene.Game<MiniGameControllerMaterials>(600, true, materials =>
			{
				// Option 0 is the original material and needs no item (-1); option 1 needs the red
				// paint and option 2 the green. requestedMaterialIndex 1 is the option the gnome
				// asks for.
				materials.selectableMaterials = new Material[] { new Material((Shader)null) { name = "HouseOriginal" }, new Material((Shader)null) { name = "HouseRed" }, new Material((Shader)null) { name = "HouseGreen" } };
				materials.neededItemCodes = new int[] { -1, ItemDatabase.ITEM_CODE_PAINT_RED, ItemDatabase.ITEM_CODE_PAINT_GREEN };
				materials.transformationTarget = house;
				materials.requestedMaterialIndex = 1;
				materials.animatedSubject = gnome;
				materials.savesState = true;
			});
			MiniGameScene.Npc(game, 600);
		});
		// Obtaining the red paint shows its announcement, TINTA VERMELHA, for a while. Waiting
		// until it is gone keeps Shown from still holding that text when the menu item of the same
		// text is looked for later.
		host.scene.gameController.GetPlayerController().ObtainItem(ItemDatabase.ITEM_CODE_PAINT_RED, true);
		Assert.True(host.RunUntil(() => MiniGameScene.Shown().Contains("TINTA VERMELHA") == true, 1f));
		Assert.True(host.RunUntil(() => MiniGameScene.Shown().Contains("TINTA VERMELHA") == false, 10f));
		return game;
	}

	/// <summary>
	/// Besides the held red paint the menu offers ORIGINAL COLOUR and NO INK; choosing NO INK
	/// leaves the house not green. The red paint plays its clip, paints the house, completes the
	/// game, shows the thanks and sets the gnome's happy and start-speaking flags.
	/// </summary>
	[Fact]
	public void MaterialsOffersTheHeldInksAndTheRequestedOneMakesTheGnomeHappy()
	{
		using(Host host = new Host())
		{
			MiniGameControllerMaterials game = EnterMaterials(host);
			Assert.True(MiniGameScene.Talk(host, game));
			Assert.Contains("PAINT MY HOUSE RED, PLEASE.", MiniGameScene.Shown());
			Assert.Contains("ORIGINAL COLOUR", MiniGameScene.Shown());
			Assert.Contains("NO INK", MiniGameScene.Shown());
			MiniGameScene.ClickText(host, "NO INK");
			Assert.NotEqual("HouseGreen", GameObject.Find("House").GetComponent<Renderer>().material.name);
			MiniGameScene.ClickText(host, "TINTA VERMELHA");
			Assert.True(Playing("tintavermelha"));
			Assert.Equal("HouseRed", GameObject.Find("House").GetComponent<Renderer>().material.name);
			Assert.True(game.GetCompleted());
			Assert.Contains("THANK YOU, IT IS LOVELY!", MiniGameScene.Shown());
			Animator gnome = GameObject.Find("Gnome").GetComponent<Animator>();
			HashIDs hash = host.scene.gameController.GetHashIDs();
			Assert.True(gnome.GetBool(hash.happyBool));
			Assert.True(gnome.GetBool(hash.startSpeakingBool));
			// Once the animator is in the speaking-happy state, the next frame clears
			// startSpeakingBool.
			gnome.SetState(hash.speakingHappyState, 0f);
			host.Run(0.1f);
			Assert.False(gnome.GetBool(hash.startSpeakingBool));
			// The state holds the chosen option's index, here 1.
			Assert.Equal(new int[] { 1 }, game.GetState().stateValues);
		}
	}

	// The chosen paint is saved when the game closes and put on the house again, with the gnome's
	// happiness, when the scene is entered anew.
	[Fact]
	public void MaterialsPaintsTheHouseAgainFromTheSavedState()
	{
		using(Host host = new Host())
		{
			MiniGameControllerMaterials game = EnterMaterials(host);
			Assert.True(MiniGameScene.Talk(host, game));
			MiniGameScene.ClickText(host, "TINTA VERMELHA");
			Assert.True(MiniGameScene.Leave(host, game));
			// The saved index 1 paints the house red again and sets the gnome's happy flag after
			// the scene is entered anew.
			MiniGameScene.Reload(host);
			Assert.Equal("HouseRed", GameObject.Find("House").GetComponent<Renderer>().material.name);
			Assert.True(GameObject.Find("Gnome").GetComponent<Animator>().GetBool(host.scene.gameController.GetHashIDs().happyBool));
		}
	}

	// Tangram: a triangle and a square (id 700).
	[Fact]
	public void TangramDragsTheSelectedPieceAndItsMenuTurnsIt()
	{
		using(Host host = new Host())
		{
			host.Start();
			// No files are passed, since id 700 names no sounds.
			MiniGameScene.UseTexts(host, Texts);
			MiniGameControllerTangram game = null;
			MiniGameScene.Enter(host, () =>
			{
				GameObject triangle = MiniGameScene.Selectable("Triangle", new Vector3(-1f, 0.5f, 5f));
				GameObject square = MiniGameScene.Selectable("Square", new Vector3(1f, 0.5f, 5f));
				game = MiniGameScene.Game<MiniGameControllerTangram>(700, true, tangram =>
				{
					tangram.piecePickUpSound = AudioClip.Create("PickUp", 0.5f);
					tangram.pieceRotateLittleSound = AudioClip.Create("Turn", 0.5f);
				}, triangle, square);
				MiniGameScene.Npc(game, 700);
			});
			Assert.True(MiniGameScene.Talk(host, game));
			// The turn menu shows only while a piece is held.
			Assert.DoesNotContain("TURN ABOUT X", MiniGameScene.Shown());
			Transform square = GameObject.Find("Square").transform;
			// The target is one unit to the left and one unit nearer the camera.
			Vector3 target = square.position + new Vector3(-1f, 0f, -1f);
			MoveTo(host, square.position);
			Input.PressMouse(0);
			host.Run(0.1f);
			Assert.Equal("PickUp", game.GetComponent<AudioSource>().clip.name);
			Assert.Contains("TURN ABOUT X", MiniGameScene.Shown());
			MoveTo(host, target);
			Vector3 onScreen = Camera.main.WorldToScreenPoint(square.position);
			// While dragged, the square stays within a tenth of the screen height of the mouse.
			Assert.True(Vector3.Distance(new Vector3(onScreen.x, onScreen.y, 0f), Input.mousePosition) < 0.1f * Screen.height);
			Input.ReleaseMouse(0);
			host.Run(0.1f);
			Vector3 dropped = square.position;
			MoveTo(host, Vector3.zero);
			// After the release the square no longer follows the mouse.
			Assert.Equal(dropped, square.position);
			MiniGameScene.ClickText(host, "TURN ABOUT Y");
			Assert.Equal("Turn", game.GetComponent<AudioSource>().clip.name);
			// Each turn click rotates the still-selected square by 5 degrees about that axis; the
			// triangle, never picked, keeps its identity rotation.
			Assert.Equal(5f, square.eulerAngles.y, 2);
			MiniGameScene.ClickText(host, "TURN ABOUT Z");
			Assert.Equal(5f, square.eulerAngles.z, 2);
			Assert.Equal(Quaternion.identity, GameObject.Find("Triangle").transform.rotation);
		}
	}
}
