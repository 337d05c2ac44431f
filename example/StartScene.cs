/******************************************************************************
 * The host's part (not the game's code): builds scene 0 as the game's
 * inspector fields expect it, with the prefabs (models) its components
 * instantiate, and registers scene 1 as an empty first world scene. The
 * start (Program.cs) and the tests share this one builder.
 *****************************************************************************/
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Settings and results of one scene build. Build copies checkSecurityFile, skipOpening, musicOn
/// and firstSceneIndex into the components it makes, and ServerRecorderModel copies the two server
/// addresses, so every setting must be assigned before Build runs; Program sets both addresses to
/// the same value before calling Start. Each run of Build overwrites the public object fields, so
/// they always point at the newest objects.
/// </summary>
public class StartScene
{
	// Message ids of GameStarter's texts in Resources/Texts/TextSourceUTF8.txt.
	public const int TEXT_ID_FIRST = 1;

	// The access-key gate: on in the start. Only a test or a try of what lies behind the gate
	// builds its own scene with the check off.
	public bool checkSecurityFile = true;
	/// <summary>
	/// Copied to GameStarter.skipOpening when Build runs.
	/// </summary>
	public bool skipOpening = false;
	/// <summary>
	/// Copied to GameController.musicOn when Build runs.
	/// </summary>
	public bool musicOn = true;
	/// <summary>
	/// Given to GameController as defaultFirstSceneIndex; the default 1 is the empty world scene
	/// that Start registers.
	/// </summary>
	public int firstSceneIndex = 1;
	/// <summary>
	/// Copied into the ServerRecorder model with serverWriteAddress; when left null, the recorder's
	/// addresses are null too.
	/// </summary>
	public string serverReadAddress = null;
	public string serverWriteAddress = null;

	// What the builder made, for the host to read.
	public GameObject gameControllerObject;
	public GameController gameController;
	public GameObject starterObject;
	public GameStarter starter;
	public GameObject canvas;
	public GameObject mainCamera;
	/// <summary>
	/// The player prefab made by PlayerModel, the same object given to GameController.playerModel,
	/// not a live player in the scene.
	/// </summary>
	public GameObject playerModel;

	// Registers scene 0 (the start) and scene 1 (an empty world scene), then loads scene 0.
	public void Start()
	{
		// Build is passed as a delegate, so it reads this builder's settings when scene 0 is
		// built, not when it is registered.
		Engine.RegisterScene(0, Build);
		Engine.RegisterScene(1, BuildEmptyWorld);
		Engine.LoadFirstScene(0);
	}

	public void Build()
	{
		// Objects are made in this order: camera, canvas, EventSystem, TabNavigator, the
		// GameController, then GameStarter, so all of them already exist when the starter is
		// activated last.
		mainCamera = new GameObject("Main Camera");
		// Tagged so a tag lookup such as Camera.main finds it; it sits 10 up and 10 back, pitched
		// 30 degrees down.
		mainCamera.tag = "MainCamera";
		mainCamera.transform.position = new Vector3(0f, 10f, -10f);
		mainCamera.transform.rotation = Quaternion.Euler(30f, 0f, 0f);
		mainCamera.AddComponent<Camera>();
		mainCamera.AddComponent<CameraMovement>();

		// Handed to GameStarter as interfaceCanvas; CreateButton parents each button clone to it
		// and creates no button while it is null.
		canvas = new GameObject("Interface Canvas");
		canvas.AddComponent<Canvas>();
		// Select and PrintScreen go through EventSystem.current; without this object Select still
		// finds elements but selects nothing, and PrintScreen marks nothing as selected.
		new GameObject("EventSystem").AddComponent<EventSystem>();
		new GameObject("TabNavigator").AddComponent<TabNavigator>();

		// The game controller: fields first, then awake, as a scene object is.
		gameControllerObject = new GameObject("GameController");
		gameControllerObject.tag = "GameController";
		// Inactive while its components are added and filled in, so their awake, run at
		// SetActive(true) below, finds every model field already set.
		gameControllerObject.SetActive(false);
		gameControllerObject.AddComponent<HashIDs>();
		gameControllerObject.AddComponent<AudioSource>();
		gameController = gameControllerObject.AddComponent<GameController>();
		gameController.screenFaderModel = ScreenFaderModel();
		gameController.balloonDialogueModel = BalloonDialogueModel();
		gameController.balloonMenuModel = BalloonMenuModel();
		gameController.balloonInventoryModel = BalloonInventoryModel();
		gameController.inputManagerModel = Model("InputManager", typeof(InputManager));
		// Stores the same prefab in the controller and in this builder's playerModel field.
		gameController.playerModel = playerModel = PlayerModel();
		gameController.itemInterfaceModel = ItemInterfaceModel();
		// Model adds components in the order given, so the AudioSource is on the prefab before
		// MusicController.
		gameController.musicControllerModel = Model("MusicController", typeof(AudioSource), typeof(MusicController));
		gameController.serverRecorderModel = ServerRecorderModel();
		gameController.musicOn = musicOn;
		gameController.defaultFirstSceneIndex = firstSceneIndex;
		gameControllerObject.SetActive(true);

		starterObject = new GameObject("GameStarter");
		// Built like the controller: inactive until every field below is set.
		starterObject.SetActive(false);
		starter = starterObject.AddComponent<GameStarter>();
		// Takes this builder's setting, which is true unless the caller turned it off before
		// Build.
		starter.checkSecurityFile = checkSecurityFile;
		starter.skipOpening = skipOpening;
		starter.interfaceCanvas = canvas;
		starter.openingSlideShow = SlideShowModel();
		starter.openingMusic = AudioClip.Create("OpeningMusic", 4f);
		starter.musicFadeInSpeed = 1f;
		starter.musicFadeOutSpeed = 1f;
		// Each button sits 40 below the previous one, from 0 down to -200; Yes and No reuse the
		// -160 and -200 of Continue and Back. The first argument is the prefab name that the click
		// command matches, so "click Play" finds the clone named "Play(Clone)".
		starter.buttonPrefabPlay = ButtonModel("Play", "PLAY", 0f);
		starter.buttonPrefabDelete = ButtonModel("Delete", "DELETE", -40f);
		starter.buttonPrefabPlayerClick = ButtonModel("Server", "SERVER GAME", -80f);
		starter.buttonPrefabPlayerLocal = ButtonModel("Local", "LOCAL GAME", -120f);
		starter.buttonPrefabContinue = ButtonModel("Continue", "CONTINUE", -160f);
		starter.buttonPrefabBack = ButtonModel("Back", "BACK", -200f);
		starter.buttonPrefabYes = ButtonModel("Yes", "YES", -160f);
		starter.buttonPrefabNo = ButtonModel("No", "NO", -200f);
		starter.imagePrefabBackground = ImageModel("Background");
		starter.imagePrefabSysabexLogo = ImageModel("SplashLogo");
		starter.imagePrefabLogoLarge = ImageModel("LogoLarge");
		starter.imagePrefabLogoSmall = ImageModel("LogoSmall");
		starter.imagePrefabPanel = ImageModel("Panel");
		starter.imagePrefabOverlay = ImageModel("Overlay");
		starter.imagePrefabHourglass = ImageModel("Hourglass");
		// NameInput at y 40 sits above PasswordInput at 0; these names are what the type command
		// takes.
		starter.inputFieldPrefabName = InputFieldModel("NameInput", 40f);
		starter.inputFieldPrefabPassword = InputFieldModel("PasswordInput", 0f);
		// PrintScreen strips "(Clone)" and then skips a Text whose name ends in "Shadow", so
		// TextShadow and UserTextShadow clones never print, while Text and UserText print once
		// they have text.
		starter.textPrefabGeneral = TextModel("Text");
		starter.textPrefabGeneralShadow = TextModel("TextShadow");
		starter.textPrefabUser = TextModel("UserText");
		starter.textPrefabUserShadow = TextModel("UserTextShadow");
		// The twelve ids run consecutively from TEXT_ID_FIRST: textIdClearSave is 1 and
		// textIdPasswordWrong is 1 + 11 = 12, so changing TEXT_ID_FIRST shifts them all together.
		starter.textIdClearSave = TEXT_ID_FIRST;
		starter.textIdTypeUser = TEXT_ID_FIRST + 1;
		starter.textIdCreateUser = TEXT_ID_FIRST + 2;
		starter.textIdTypeClick = TEXT_ID_FIRST + 3;
		starter.textIdSearchingClick = TEXT_ID_FIRST + 4;
		starter.textIdClickNotFound = TEXT_ID_FIRST + 5;
		starter.textIdLocalUserGame = TEXT_ID_FIRST + 6;
		starter.textIdLocalUserDelete = TEXT_ID_FIRST + 7;
		starter.textIdClickUserGame = TEXT_ID_FIRST + 8;
		starter.textIdClickUserDelete = TEXT_ID_FIRST + 9;
		starter.textIdTypePassword = TEXT_ID_FIRST + 10;
		starter.textIdPasswordWrong = TEXT_ID_FIRST + 11;
		starterObject.SetActive(true);
	}

	// Scene 1: an empty world scene, with only the ground to stand on.
	public void BuildEmptyWorld()
	{
		// A 100 by 100 ground centred on the origin, spanning x and z from -50 to 50.
		Ground(Vector3.zero, 100f, 100f);
	}

	// A flat box of ground whose top is at y = 0.
	public static GameObject Ground(Vector3 center, float width, float depth)
	{
		GameObject ground = new GameObject("Ground");
		ground.AddComponent<BoxCollider>();
		// The y of center is ignored: a box of height 1 centred at -0.5 spans -1 to 0, and width
		// and depth become the x and z scale.
		ground.transform.position = new Vector3(center.x, -0.5f, center.z);
		ground.transform.localScale = new Vector3(width, 1f, depth);
		return ground;
	}

	// The active component on an object of the given name (a clone's name ends in "(Clone)").
	public static T Find<T>(string name) where T : Component
	{
		// Walks live objects in the engine's order and returns the first active match. An object
		// with the right name but no T is passed over and the search goes on; null comes back when
		// nothing matches.
		foreach(GameObject gameObject in Engine.LiveObjects())
		{
			if(gameObject.activeInHierarchy == false) continue;
			// Only the exact name or the name plus one "(Clone)" counts, so "Play" matches
			// "Play(Clone)" but not its child "PlayLabel".
			if(gameObject.name != name && gameObject.name != name + "(Clone)") continue;
			T component = gameObject.GetComponent<T>();
			if(component != null) return component;
		}
		return null;
	}

	// Finds the element as Find does and selects it in the EventSystem, as the player's click does.
	public static T Select<T>(string name) where T : Component
	{
		T element = Find<T>(name);
		// Selection needs both the element and an EventSystem; the element is returned either way.
		if(element != null && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(element.gameObject);
		return element;
	}

	// --- Models (prefab assets) ---

	public static GameObject Model(string name, params Type[] components)
	{
		// The prefab gets the components in the order given, and a type may repeat, as with
		// PlayerModel's two AudioSource entries.
		GameObject model = Engine.NewPrefab(name);
		foreach(Type type in components) model.AddComponent(type);
		return model;
	}

	public static GameObject GUITextureModel()
	{
		GameObject model = Model("GUITexture", typeof(GUITexture));
		model.transform.localScale = Vector3.zero;
		return model;
	}

	public static GameObject GUITextModel()
	{
		GameObject model = Model("GUIText", typeof(GUIText));
		model.transform.localScale = Vector3.zero;
		return model;
	}

	public static GameObject BalloonTextModel()
	{
		// Each call makes new GUITexture and GUIText models, so no two balloon models share child
		// models.
		GameObject model = Model("BalloonText", typeof(AudioSource), typeof(BalloonText));
		BalloonText balloon = model.GetComponent<BalloonText>();
		balloon.textureObjectModel = GUITextureModel();
		balloon.textObjectModel = GUITextModel();
		return model;
	}

	private static GameObject ScreenFaderModel()
	{
		// The fader starts invisible: a 1 by 1 texture, clear color, disabled, zero scale.
		// PrintScreen lists a GUITexture only while it is enabled with alpha above 0, so the fader
		// appears only after something enables it and raises its alpha.
		GameObject model = Model("ScreenFader", typeof(GUITexture), typeof(ScreenFader));
		GUITexture texture = model.GetComponent<GUITexture>();
		texture.texture = new Texture2D(1, 1);
		texture.color = Color.clear;
		texture.enabled = false;
		model.transform.localScale = Vector3.zero;
		return model;
	}

	private static GameObject BalloonDialogueModel()
	{
		GameObject model = Model("BalloonDialogue", typeof(AudioSource), typeof(BalloonDialogue));
		BalloonDialogue balloon = model.GetComponent<BalloonDialogue>();
		balloon.textureObjectModel = GUITextureModel();
		balloon.textObjectModel = GUITextModel();
		balloon.balloonSlotHeightRate = 0.25f;
		balloon.screenToBalloonRate = 0.02f;
		balloon.balloonToContentRate = 0.02f;
		return model;
	}

	public static GameObject BalloonMenuModel()
	{
		GameObject item = Model("BalloonMenuItem", typeof(AudioSource), typeof(BalloonMenuItem));
		BalloonMenuItem menuItem = item.GetComponent<BalloonMenuItem>();
		menuItem.textureObjectModel = GUITextureModel();
		menuItem.textObjectModel = GUITextModel();
		GameObject model = Model("BalloonMenu", typeof(BalloonMenu));
		// The item prefab, with its own texture and text models, becomes the menu's menuItemModel;
		// the menu prefab itself holds only BalloonMenu.
		model.GetComponent<BalloonMenu>().menuItemModel = item;
		return model;
	}

	private static GameObject BalloonInventoryModel()
	{
		GameObject model = Model("BalloonInventory", typeof(AudioSource), typeof(BalloonInventory));
		BalloonInventory inventory = model.GetComponent<BalloonInventory>();
		// One entry per item code from 0 through BIGGEST_ITEM_CODE inclusive; if that constant
		// were 9, each array would get 10 entries.
		int codes = ItemDatabase.BIGGEST_ITEM_CODE + 1;
		inventory.textureObjectModel = GUITextureModel();
		inventory.slotToContentRate = 0.1f;
		inventory.closedInventorySymbol = new Texture2D(8, 8);
		inventory.openInventorySymbol = new Texture2D(8, 8);
		inventory.separatorSymbol = new Texture2D(8, 8);
		inventory.itemAbsenceSymbols = new Texture2D[codes];
		inventory.itemPresenceSymbols = new Texture2D[codes];
		inventory.itemCodeHash = new int[codes];
		for(int i = 0; i < codes; i++)
		{
			inventory.itemAbsenceSymbols[i] = new Texture2D(8, 8);
			inventory.itemPresenceSymbols[i] = new Texture2D(8, 8);
			// Each item code maps to itself, and every code gets its own 8 by 8 absence and
			// presence textures.
			inventory.itemCodeHash[i] = i;
		}
		GameObject collection = Model("CollectionBalloon", typeof(BalloonGeneric));
		collection.GetComponent<BalloonGeneric>().textureObjectModel = GUITextureModel();
		inventory.collectionBalloonModel = collection;
		inventory.collectionPageRows = 2;
		inventory.collectionPageColumns = 3;
		inventory.collSlotDimensionFactor = 1f;
		inventory.collectionASlotIndex = -1;
		inventory.collectionBSlotIndex = -1;
		return model;
	}

	private static GameObject PlayerModel()
	{
		GameObject model = Model("Player", typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator),
			typeof(AudioSource), typeof(AudioSource), typeof(PathPresetter), typeof(PlayerController));
		model.tag = "Player";
		CapsuleCollider collider = model.GetComponent<CapsuleCollider>();
		collider.center = new Vector3(0f, 1f, 0f);
		PlayerController player = model.GetComponent<PlayerController>();
		player.targetMarkerModel = Model("TargetMarker", typeof(LineRenderer), typeof(TargetMarker));
		player.rightFootSounds = new AudioClip[] { AudioClip.Create("StepRight", 0.2f) };
		player.leftFootSounds = new AudioClip[] { AudioClip.Create("StepLeft", 0.2f) };
		// The run clip's foot events, on HashIDs' runningBool.
		Animator animator = model.GetComponent<Animator>();
		int running = Animator.StringToHash("Running");
		animator.AddClipEvent(running, 0.6f, 0.15f, "RightFootLanding");
		animator.AddClipEvent(running, 0.6f, 0.45f, "LeftFootLanding");
		return model;
	}

	private static GameObject ItemInterfaceModel()
	{
		GameObject model = Model("ItemTransactionInterface", typeof(AudioSource), typeof(ItemTransactionInterface));
		ItemTransactionInterface items = model.GetComponent<ItemTransactionInterface>();
		// A fresh BalloonText model with its own texture and text models, separate from every
		// other balloon model.
		items.balloonTextModel = BalloonTextModel();
		items.balloonColorReceived = Color.white;
		items.balloonColorLost = Color.gray;
		items.displayDurationSeconds = 3f;
		items.receivedAudio = AudioClip.Create("Received", 0.5f);
		items.usedAudio = AudioClip.Create("Used", 0.5f);
		items.droppedAudio = AudioClip.Create("Dropped", 0.5f);
		return model;
	}

	/// <summary>
	/// An instance method, unlike the other model builders, because it reads serverReadAddress and
	/// serverWriteAddress from this builder.
	/// </summary>
	private GameObject ServerRecorderModel()
	{
		GameObject model = Model("ServerRecorder", typeof(ServerRecorder));
		ServerRecorder recorder = model.GetComponent<ServerRecorder>();
		recorder.serverReadAddress = serverReadAddress;
		recorder.serverWriteAddress = serverWriteAddress;
		return model;
	}

	private static GameObject SlideShowModel()
	{
		GameObject model = Model("OpeningSlideShow", typeof(UISlideShow));
		UISlideShow show = model.GetComponent<UISlideShow>();
		// Three slides, Slide0 to Slide2, each with one picture image named after its slide, one
		// zero offset and one speed entry.
		show.slidePrefabs = new GameObject[3];
		for(int i = 0; i < show.slidePrefabs.Length; i++)
		{
			GameObject slide = Model("Slide" + i, typeof(UISlide));
			UISlide slideComponent = slide.GetComponent<UISlide>();
			slideComponent.pieceImagePrefabs = new GameObject[] { ImageModel("Slide" + i + "Picture") };
			slideComponent.pieceOffsets = new Vector2[] { Vector2.zero };
			slideComponent.pieceSpeeds = new Vector3[] { new Vector3(1f, 0f, 0f) };
			slideComponent.fadeInSpeed = 2f;
			slideComponent.fadeOutSpeed = 2f;
			slideComponent.duration = 1f;
			show.slidePrefabs[i] = slide;
		}
		show.audioSourcePrefab = Model("SlideAudio", typeof(AudioSource));
		show.audioChannelIndexes = new int[] { 0 };
		show.audioClips = new AudioClip[] { AudioClip.Create("SlideVoice", 0.5f) };
		show.audioClipDelays = new float[] { 0.2f };
		return model;
	}

	private static GameObject ButtonModel(string name, string label, float y)
	{
		// An Image and a Button, with a child named name + "Label" holding the shown text.
		// PrintScreen lists the button by its prefab name and skips the Label child, so this
		// prints as "button Play", not as PLAY.
		GameObject model = Model(name, typeof(Image), typeof(Button));
		model.transform.localPosition = new Vector3(0f, y, 0f);
		GameObject text = Engine.NewPrefab(name + "Label", model);
		text.AddComponent<Text>().text = label;
		return model;
	}

	private static GameObject ImageModel(string name)
	{
		GameObject model = Model(name, typeof(Image));
		// Each image gets a 2 by 2 texture of its own.
		model.GetComponent<Image>().texture = new Texture2D(2, 2);
		return model;
	}

	private static GameObject InputFieldModel(string name, float y)
	{
		GameObject model = Model(name, typeof(Image), typeof(InputField));
		model.transform.localPosition = new Vector3(0f, y, 0f);
		return model;
	}

	private static GameObject TextModel(string name)
	{
		// A bare Text with no text set; PrintScreen skips a Text whose text is empty.
		return Model(name, typeof(Text));
	}
}
