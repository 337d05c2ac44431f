using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/******************************************************************************
 * 
 *
 * GameStarter.cs
 * 
 * This component is a general screen for the game when it is loading. It is
 * required to have various prefabs attached to it. See the comments below
 * for more information.
 * 
 *****************************************************************************/
public partial class GameStarter : MonoBehaviour
{
	/**************************************************************************
	 * Public constants.
	 *************************************************************************/
	// File name to save that the password has been already inputted.
	public const string FILE_NAME_SECURITY = "SecurityState.dat";

	// Amount of characters to use in the security file for padding the actual access key.
	public const int SECURITY_PADDING = 20;

	
	// States ---		

	// Smallest valid value for the current state.
	public const int SMALLEST_STARTER_STATE = 0;

	// Default value for the variable in the component. Ready to start the other states.
	public const int STARTER_STATE_IDLE = 0;

	// Start logo screen fading in and fading out.
	public const int STARTER_STATE_SPLASH = 1;

	// Start slide show and let it run until it asks to be finished.
	public const int STARTER_STATE_OPENING = 2;

	// Start configuration screens to select the name and password or registering, then
	//  wait for restarter to choose new state.
	public const int STARTER_STATE_CONFIG = 3;

	// Start fading out randomly and switch to the game.
	public const int STARTER_STATE_STARTING = 4;


	// Largest valid value for the current state.
	public const int BIGGEST_STARTER_STATE = 4;

	
	// Screens ---		

	// Smallest valid value for the screens.
	public const int SMALLEST_STARTER_SCREEN = 0;

	// Token value signifies which screen is currently active, if any.
	public const int STARTER_SCREEN_MAIN = 0;

	// Showing the user the 'are you sure?' screen.
	public const int STARTER_SCREEN_DELETE_MAIN = 1;
	
	// Asking about the name of the saved game to search for.
	public const int STARTER_SCREEN_CLICK_INPUT = 2;
	
	// Trying to find the saved game in the server entries to ask for it.
	public const int STARTER_SCREEN_CLICK_SEARCH = 3;
	
	// Displaying that the search was a failure.
	public const int STARTER_SCREEN_CLICK_RESULT = 4;
	
	// Let user start game or go back to searching for a new saved game.
	public const int STARTER_SCREEN_CLICK_PLAY = 5;
	
	// Asking user if sure to delete the saved game from server entries.
	public const int STARTER_SCREEN_CLICK_DELETE = 6;
	
	
	// Asking about the name of the local saved game to load or create.
	public const int STARTER_SCREEN_LOCAL_INPUT = 7;
	
	// Showing the user the 'are you sure?' screen to create a new local saved game.
	public const int STARTER_SCREEN_LOCAL_CREATE = 8;
	
	// Let user start game locally or go back to asking for new saved game to load or create.
	public const int STARTER_SCREEN_LOCAL_PLAY = 9;
	
	// Asking user if sure to delete the saved game locally.
	public const int STARTER_SCREEN_LOCAL_DELETE = 10;

	// Input the password to access the application with original data.
	public const int STARTER_SCREEN_PASSWORD_INPUT = 11;
	
	// Wrong password, back to input.
	public const int STARTER_SCREEN_PASSWORD_RESULT = 12;


	// Largest valid value for the screens.
	public const int BIGGEST_STARTER_SCREEN = 12;

	// Token value that indicates there is no active screen.
	public const int STARTER_SCREEN_INVALID = -1;


	// Other constants ---

	// The seconds it takes for the start logo to fade in or out (each).
	public const float SPLASH_FADE_SPEED = 1.2f;

	// The seconds it will be showing the logo at its total opacity.
	public const float SPLASH_DURATION = 1.7f;

	// The seconds to wait before adding another dot during the search screen on click.
	public const float DOT_DURATION = 0.4f;

	// The maximum amount of dots to add during the search screen on click.
	public const int MAXIMUM_EXTRA_DOTS = 3;

	/**************************************************************************
	 * Public variables.
	 *************************************************************************/
	// Reference to the prefab containing the opening slideshow.
	public GameObject openingSlideShow;
	
	// Skip logo, slideshow and go directly to player prompt.
	public bool skipOpening;
	
	// Check for the security file to skip the password prompt.
	public bool checkSecurityFile;
	
	// Restrict the starter to the Sysabex branch.
	public bool restrictToSysabex;
	
	// Sound reference for the slideshow.
	public AudioClip openingMusic;
	// Fade in speed for audio clip above.
	public float musicFadeInSpeed;
	// Fade out speed for audio clip above.
	public float musicFadeOutSpeed;

	// Reference to the interface canvas in the game controller to attach the
	//  actual game HUD to.
	public GameObject interfaceCanvas;
	
	//  ---
	
	// Reference to the prefab to use for the start game(local data) buttons.
	public GameObject buttonPrefabPlay;
	
	// Reference to the prefab to use for the delete game(local data) buttons.
	public GameObject buttonPrefabDelete;
	
	// Reference to the prefab to use for the click start game(local data) buttons.
	public GameObject buttonPrefabPlayerClick;
	
	// Reference to the prefab to use for the continue using local data buttons.
	public GameObject buttonPrefabPlayerLocal;
	
	// Reference to the prefab to use for the continue buttons.
	public GameObject buttonPrefabContinue;
	
	// Reference to the prefab to use for the back buttons.
	public GameObject buttonPrefabBack;
	
	// Reference to the prefab to use for the yes buttons.
	public GameObject buttonPrefabYes;
	
	// Reference to the prefab to use for the no buttons.
	public GameObject buttonPrefabNo;

	// Reference to the prefab to use for the background images.
	public GameObject imagePrefabBackground;
	
	// Reference to the prefab to use for the click Sysabex logo images.
	public GameObject imagePrefabSysabexLogo;
	
	// Reference to the prefab to use for the large logo images.
	public GameObject imagePrefabLogoLarge;
	
	// Reference to the prefab to use for the small logo images.
	public GameObject imagePrefabLogoSmall;
	
	// Reference to the prefab to use for the panel images.
	public GameObject imagePrefabPanel;
	
	// Reference to the prefab to use for the overlay images.
	public GameObject imagePrefabOverlay;
	
	// Reference to the prefab to use for the hourglass images.
	public GameObject imagePrefabHourglass;
	
	// Reference to the prefab to use for the name input fields.
	public GameObject inputFieldPrefabName;

	// Reference to the prefab to use for the password input fields.
	public GameObject inputFieldPrefabPassword;

	// Reference to the prefab to use for the general text.
	public GameObject textPrefabGeneral;

	// Reference to the prefab to use for the general text shadows.
	public GameObject textPrefabGeneralShadow;
	
	// Reference to the prefab to use for the user text.
	public GameObject textPrefabUser;
	
	// Reference to the prefab to use for the user text shadows.
	public GameObject textPrefabUserShadow;

	//  ---
	
    // Skybox material to use on the menu screen.
    public Material skyboxMaterial;
    // Angle speed for menu camera.
	public Vector3 angleSpeed;

	//  ---
	
	// Identifiers for the matrix text messages.
	public int textIdClearSave;
	public int textIdTypeUser;
	public int textIdCreateUser;
	public int textIdTypeClick;
	public int textIdSearchingClick;
	public int textIdClickNotFound;
	public int textIdLocalUserGame;
	public int textIdLocalUserDelete;
	public int textIdClickUserGame;
	public int textIdClickUserDelete;
	public int textIdTypePassword;
	public int textIdPasswordWrong;

	// Access key (Password) for game.
	public string securityKey;

	/**************************************************************************
	 * Private variables.
	 *************************************************************************/
	// Reference to the game controller.
	GameController        gameController;

	// Reference to the game object that has the slideshow component.
	GameObject            slideShowObject;
	// Reference to the opening slide show component.
	UISlideShow           slideShowComponent;
	
	// Reference to game object that has the music player.
	MusicController       musicController;
	
	// Proportion mode for the screen.
	int                   screenProportionMode;
	
	// Marker for the current state the starter is.
	int                   currentState;
	
	// Marker for the current screen the starter is.
	int                   currentScreen;
	
	// Marker to check if entered state that sends to another level.
	bool                  enteredWorld;

	// Reference to the name input field.
	GameObject            nameInputObject;
	// Reference to the name input field.
	InputField            nameInputComponent;
	
	// Reference to the password input field.
	GameObject            passwordInputObject;
	// Reference to the password input field.
	InputField            passwordInputComponent;
	
	// User's name specific to this game.
	private string        userName;
	private string        userPassword;
	
	 // Reference to the game play button.
	GameObject            buttonObjectPlay;
	 // Reference to the game delete button.
	GameObject            buttonObjectDelete;
	 // Reference to the click game play button.
	GameObject            buttonObjectPlayerClick;
	 // Reference to the player click local play button.
	GameObject            buttonObjectPlayerLocal;
	 // Reference to the continue button.
	GameObject            buttonObjectContinue;
	 // Reference to the back button.
	GameObject            buttonObjectBack;
	 // Reference to the back over overlay button.
	GameObject            buttonObjectBackOverlay;
	 // Reference to the yes button.
	GameObject            buttonObjectYes;
	 // Reference to the no button.
	GameObject            buttonObjectNo;

	 // Reference to the game play button's component.
	Button                buttonComponentPlay;
	 // Reference to the game delete button's component.
	Button                buttonComponentDelete;
	 // Reference to the click game play button's component.
	Button                buttonComponentPlayerClick;
	 // Reference to the player click local play button's component.
	Button                buttonComponentPlayerLocal;
	 // Reference to the continue button's component.
	Button                buttonComponentContinue;
	 // Reference to the back button's component.
	Button                buttonComponentBack;
	 // Reference to the back over overlay button's component.
	Button                buttonComponentBackOverlay;
	 // Reference to the yes button's component.
	Button                buttonComponentYes;
	 // Reference to the no button's component.
	Button                buttonComponentNo;

	 // Reference to the Unity Action that does the listening for the start game(local data) button.
	private UnityAction    actionPlay;
	 // Reference to the Unity Action that does the listening for the delete game(local data) button.
	private UnityAction    actionDelete;
	 // Reference to the Unity Action that does the listening for the click play game button.
	private UnityAction    actionPlayerClick;
	 // Reference to the Unity Action that does the listening for the local play button.
	private UnityAction    actionPlayerLocal;
	 // Reference to the Unity Action that does the listening for the continue button.
	private UnityAction    actionContinue;
	 // Reference to the Unity Action that does the listening for the back button.
	private UnityAction    actionBack;
	 // Reference to the Unity Action that does the listening for the back overlay button.
	private UnityAction    actionBackOverlay;
	 // Reference to the Unity Action that does the listening for the yes button.
	private UnityAction    actionYes;
	 // Reference to the Unity Action that does the listening for the no button.
	private UnityAction    actionNo;

	// Token value that means the user has decided on a name.
	bool                   nameConfirmed;
	// Token value that means the user would like to start the game.
	bool                   playRequested;

	// Reference to the background image.
	GameObject            imageObjectBackground;
    // Reference to the Sysabex logo image.
	GameObject            imageObjectSysabexLogo;
    // Reference to the large logo image.
	GameObject            imageObjectLogoLarge;
    // Reference to the small logo image.
	GameObject            imageObjectLogoSmall;
    // Reference to the panel image.
	GameObject            imageObjectPanel;
    // Reference to the overlay image.
	GameObject            imageObjectOverlay;
    // Reference to the hourglass image.
	GameObject            imageObjectHourglass;

	// Reference to the image component of the background image above.
	Image                 imageComponentBackground;
    // Reference to the image component of the Sysabex logo image above.
	Image                 imageComponentSysabexLogo;
    // Reference to the image component of the large logo image above.
	Image                 imageComponentLogoLarge;
    // Reference to the image component of the small logo image above.
	Image                 imageComponentLogoSmall;
    // Reference to the image component of the panel image above.
	Image                 imageComponentPanel;
    // Reference to the image component of the overlay image above.
	Image                 imageComponentOverlay;
    // Reference to the image component of the hourglass image above.
	Image                 imageComponentHourglass;

	// Reference to the back text.
	GameObject            textObjectBack;
	// Reference to the back text shadow.
	GameObject            textObjectBackShadow;
	// Reference to the front text above its shadow.
	GameObject            textObjectFront;
	// Reference to the front text above.
	GameObject            textObjectFrontShadow;

	// Reference to the text component of the back text above.
	Text                  textComponentBack;
	// Reference to the text component of the back text shadow above.
	Text                  textComponentBackShadow;
	// Reference to the text component of the front text above.
	Text                  textComponentFront;
	// Reference to the text component of the front text shadow above.
	Text                  textComponentFrontShadow;

	// Reference to the main camera's game object.
	GameObject            mainCameraObject;

	// Duration for splash in seconds.
	float                 splashDuration;
	// Time elapsed during splash.
	float                 splashElapsed;
	
	// Duration for a dot during search.
	float                 dotDuration;
	// Time elapsed during dots.
	float                 dotElapsed;
	// Amount of dots that will be added extra.
	int                   extraDots;
	
	// Initialized title for searching result screen.
	string                searchingScreenText;
	
	// Flag to detect if password has been verified already.
	bool                  passwordVerified;
	
	// Public accessors.
	public int overrideSceneIndex = -1;

	public int overrideEntranceCode = -1;

	/**************************************************************************
	 * Constructor and start/update methods.
	 *************************************************************************/
	void Start()
	{
		GameObject gameControllerObject;

		// Initialize variables.
		gameControllerObject = null;

		musicController = null;
		screenProportionMode = 0;

		// First, reference the game controller.
		gameControllerObject = GameObject.FindGameObjectWithTag("GameController");
		if(gameControllerObject != null)
		{
			// Reference the component.
			gameController = gameControllerObject.GetComponent<GameController>();
			if(gameController != null)
			{	
				// The music controller is for the slideshow, so it can start and
				//  stop playing music.
				musicController = gameController.GetMusicController();

				// Current screen proportion setting.
				screenProportionMode = gameController.GetScreenProportionMode();
			}
		}

		// First, find the camera object.
		mainCameraObject = GameObject.FindGameObjectWithTag("MainCamera");

		// Initialize variables.
		slideShowObject = null;
		slideShowComponent = null;

		currentState = STARTER_STATE_IDLE;
		currentScreen = STARTER_SCREEN_INVALID;
		enteredWorld = false;

		 //  ---

		nameInputObject = null;
		nameInputComponent = null;

		passwordInputObject = null;
		passwordInputComponent = null;

		userName = null;
		userPassword = null;

		// Display buttons.
		buttonObjectPlay = null;
		buttonObjectDelete = null;
		buttonObjectPlayerClick = null;
		buttonObjectPlayerLocal = null;
		buttonObjectContinue = null;
		buttonObjectBack = null;
		buttonObjectBackOverlay = null;
		buttonObjectYes = null;
		buttonObjectNo = null;

		buttonComponentPlay = null;
		buttonComponentDelete = null;
		buttonComponentPlayerClick = null;
		buttonComponentPlayerLocal = null;
		buttonComponentContinue = null;
		buttonComponentBack = null;
		buttonComponentBackOverlay = null;
		buttonComponentYes = null;
		buttonComponentNo = null;

		actionPlay = null;
		actionDelete = null;
		actionPlayerClick = null;
		actionPlayerLocal = null;
		actionContinue = null;
		actionBack = null;
		actionBackOverlay = null;
		actionYes = null;
		actionNo = null;

		nameConfirmed = false;
		playRequested = false;

		// Display images.
		imageObjectBackground = null;
		imageObjectSysabexLogo = null;
		imageObjectLogoLarge = null;
		imageObjectLogoSmall = null;
		imageObjectPanel = null;
		imageObjectOverlay = null;
		imageObjectHourglass = null;

		imageComponentBackground = null;
		imageComponentSysabexLogo = null;
		imageComponentLogoLarge = null;
		imageComponentLogoSmall = null;
		imageComponentPanel = null;
		imageComponentOverlay = null;
		imageComponentHourglass = null;

		// Display texts.
		textObjectBack = null;
		textObjectBackShadow = null;
		textObjectFront = null;
		textObjectFrontShadow = null;

		textComponentBack = null;
		textComponentBackShadow = null;
		textComponentFront = null;
		textComponentFrontShadow = null;

		// Splash.
		splashDuration = SPLASH_DURATION;
		splashElapsed = 0;

		// Dots on search screen.
		dotDuration = DOT_DURATION;
		dotElapsed = 0;
		extraDots = 0;

		 // ---

		searchingScreenText = null;

		// No verification obtained yet.
		passwordVerified = false;
	}

	void Update()
	{
		bool allFinished;
		Color tempColor;

		switch(currentState)
		{
		case STARTER_STATE_IDLE:
			// No opening slideshow needed?
			if(skipOpening == true)
			{
				// Fast forward to next stage.
				currentState = STARTER_STATE_CONFIG;
			}
			else
			{
				// Turn on background and Sysabex logo to start the fading in
				//  progress if there is a slideshow.
				LoadSplashScreen(true);
				// The Sysabex logo only exists when its prefab and the interface canvas are set.
				// Without it, the splash is skipped and its partial images are removed.
				if(imageComponentSysabexLogo != null)
				{
					// Fade this in and out separately.
					imageComponentSysabexLogo.color = Color.clear;

					// Initialize the background image as well.
					if(imageComponentBackground != null)
					{
						imageComponentBackground.color = Color.clear;
					}

					currentState = STARTER_STATE_SPLASH;
				}
				else
				{
					// No need for showing the Sysabex logo, but maybe we
					//  can still show the slideshow and background. But only
					//  activate the splash for no duration.
					LoadSplashScreen(false);
					// A false result means no slideshow could be loaded and started, so the flow
					// goes straight to configuration.
					if(CreateSlideShow() == true)
					{
						currentState = STARTER_STATE_OPENING;
					}
					else
					{
						currentState = STARTER_STATE_CONFIG;
					}
				}
			}
			break;
			
		case STARTER_STATE_SPLASH:
			// This is the first update cycle? Keep it a while.
			if(splashElapsed == 0)
			{
				// Alpha rises by 1.2 per second, so the fade in takes about 0.83 s. At 60 frames
				// per second that is a step of about 0.02 per frame, roughly 50 frames.
				tempColor = imageComponentSysabexLogo.color + (Color.white * SPLASH_FADE_SPEED * Time.deltaTime);

				// This is the last fading frame?
				if(tempColor.a >= 1)
				{
					tempColor = Color.white;

					// A nonzero elapsed value marks the end of the fade in. Starting the hold at
					// deltaTime rather than 0 keeps this branch from running again.
					splashElapsed = Time.deltaTime;
				}

				// Refresh image value.
				imageComponentSysabexLogo.color = tempColor;
				if(imageComponentBackground != null)
				{
					imageComponentBackground.color = tempColor;
				}
			}
			else if(splashElapsed < splashDuration)
			{
				// Not finished yet.
				splashElapsed += Time.deltaTime;
			}
			else
			{
				tempColor = imageComponentSysabexLogo.color - (Color.white * SPLASH_FADE_SPEED * Time.deltaTime);

				// This is the last fading frame?
				if(tempColor.a <= 0.01f)
				{
					// The Sysabex logo is no longer needed.
					LoadSplashScreen(false);

					if(CreateSlideShow() == true)
					{
						currentState = STARTER_STATE_OPENING;
					}
					else
					{
						currentState = STARTER_STATE_CONFIG;
					}
				}
				else
				{
					// Refresh image value.
					imageComponentSysabexLogo.color = tempColor;
					if(imageComponentBackground != null)
					{
						imageComponentBackground.color = tempColor;
					}
				}
			}
			break;
			
		case STARTER_STATE_OPENING:
			allFinished = false;
			if(slideShowComponent != null)
			{
				// The opening ends only after the slideshow reports finished and the music has
				// also finished. Looping is turned off first, so the current clip can play out
				// before the state changes.
				if(slideShowComponent.CurrentlyFinished() == true)
				{
					// Make sure the music has stopped by this time.
					if(musicController != null)
					{
						// Music clip still not finished?
						if(musicController.CurrentlyFinished() == false)
						{
							// No more loop playing.
							musicController.StopLoop(false);
						}
						else
						{
							// Music clip is finished after stopping loop? Finally we
							//  accept to go on.
							allFinished = true;
						}
					}
					else
					{
						allFinished = true;
					}
				}
			}
			else
			{
				allFinished = true;
			}

			// The slideshow object is destroyed only here, once both the slideshow and the music
			// are done.
			if(allFinished == true)
			{
				// Clear backgrounds, slideshow components, etc.
				slideShowComponent = null;
				if(slideShowObject != null)
				{
					Destroy(slideShowObject);
					slideShowObject = null;
				}
				currentState = STARTER_STATE_CONFIG;
			}
			break;
			
		case STARTER_STATE_CONFIG:
			// Deal with no screen.
			if(currentScreen == STARTER_SCREEN_INVALID)
			{
				if(passwordVerified == false)
				{
					// If needed, go and show skybox material.
					if(skyboxMaterial != null)
					{
						RenderSettings.skybox = skyboxMaterial;

						// Request fade in from controller if available.
						if(gameController != null)
						{
							gameController.RequestFadeIn(0);
						}
					}
					
					// Verify the presence of a file to consider the game verified already.
					if(checkSecurityFile == true)
					{   
						// It actually exists?
						if(SecurityFileInOrder() == true)
						{
							passwordVerified = true;
						}
						else
						{
							// No password file, therefore ask for password.
							currentScreen = STARTER_SCREEN_PASSWORD_INPUT;
							LoadScreenPasswordInput(true);
						}
					}
					else
					{
						// Security verification is not required.
						passwordVerified = true;
					}
				}
				
				// No need to go back to the screen for password verification.
				if(passwordVerified == true)
				{
					// Ask for name of the player
					if(restrictToSysabex == false)
					{
						currentScreen = STARTER_SCREEN_MAIN;
						LoadScreenMain(true);
					}
					else
					{                
						// Ask for name of Sysabex character to access.
						currentScreen = STARTER_SCREEN_CLICK_INPUT;
						LoadScreenClickInput(true);
					}
				}
			}
			else
			{
				// Periodic update for any screen currently loaded.
				ProcessCurrentScreen();
			}

			// Has the user given a name and pressed 'play' at the same time ('delete' no longer counts)?
			if(playRequested == true && nameConfirmed == true)
			{
				// Get ready to load data and fade out
				if(gameController != null)
				{
					// Hard fade.
					gameController.RequestFadeOut(0);
				}

				currentState = STARTER_STATE_STARTING;
			}
			break;
			
		case STARTER_STATE_STARTING:
			// Wait for the controller to actually finish fading out, and make sure
			//  not to do this more than once.
			if(gameController != null)
			{
				// enteredWorld keeps EnterWorld from being called again on later frames while the
				// controller stays faded out.
				if(enteredWorld == false && gameController.FadedOut() == true)
				{
					enteredWorld = true;
					
					// So we can start a new level entered from local save ("" causes system to ask for name).
					gameController.EnterWorld(userName, overrideSceneIndex, overrideEntranceCode);
				}
			}
			break;
		}
	}

	/**************************************************************************
	 * Private methods.
	 *************************************************************************/
	private void LoadSplashScreen(bool load = true)
	{
		if(load == true)
		{
			// Load background image.
			CreateImage(imagePrefabBackground, ref imageObjectBackground, ref imageComponentBackground);

			// Load Sysabex logo.
			CreateImage(imagePrefabSysabexLogo, ref imageObjectSysabexLogo, ref imageComponentSysabexLogo);
		}
		else
		{
			DestroyImage(ref imageObjectSysabexLogo, ref imageComponentSysabexLogo);
			DestroyImage(ref imageObjectBackground, ref imageComponentBackground);
		}
	}

	/// <summary>
	/// Returns true only when the slideshow is loaded and started, after starting the opening music
	/// if both a controller and a clip are set. On any failure it clears the component and destroys
	/// the instance, so no half-built slideshow remains.
	/// </summary>
	private bool CreateSlideShow()
	{
		// First, make sure there is a slide show to be shown configured.
		if(openingSlideShow != null)
		{
			// Proceed with instantiation of slideshow
			if(slideShowObject == null)
			{
				slideShowObject = Instantiate(openingSlideShow);
			}
			
			// Reference slideshow component.
			slideShowComponent = slideShowObject.GetComponent<UISlideShow>();
			if(slideShowComponent != null)
			{
				slideShowComponent.Load(interfaceCanvas, true);
				
				if(slideShowComponent.CurrentlyLoaded() == true)
				{
					slideShowComponent.Play();
					if(slideShowComponent.CurrentlyStarted() == true)
					{
						// Control the music with the music controller.
						if(musicController != null && openingMusic != null)
						{
							musicController.Configure(openingMusic, musicFadeInSpeed, 0, musicFadeOutSpeed, 1);
							
							musicController.Play();
						}
						
						return true;
					}
				}
				
				// Reached when loading or playing failed, so the component is cleared before its
				// object is destroyed below.
				slideShowComponent.Clear();
				slideShowComponent = null;
			}

			// Error loading slideshow in slideshow component.
			Destroy(slideShowObject);
			slideShowObject = null;
		}

		return false;
	}

	private void ProcessCurrentScreen()
	{
		int i;

		switch(currentScreen)
		{
		case STARTER_SCREEN_CLICK_SEARCH:
			// Periodically add a dot to the search text block.
			if(textComponentFrontShadow != null)
			{
				dotElapsed += Time.deltaTime;
				// A dot is added every 0.4 s. extraDots runs 1, 2, 3, 0, so the text shows one to
				// three dots and then none, one full cycle every 1.6 s.
				if(dotElapsed >= dotDuration)
				{
					dotElapsed = 0;

					extraDots++;
					if(extraDots > MAXIMUM_EXTRA_DOTS)
					{
						extraDots = 0;
					}

					// The text is rebuilt from the stored base each time, so dots do not pile up.
					textComponentFrontShadow.text = searchingScreenText;
					for(i = 0; i < extraDots; i++)
					{
						textComponentFrontShadow.text += '.';
					}
					if(textComponentFront != null)
					{
						textComponentFront.text = textComponentFrontShadow.text;
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Rotation runs in FixedUpdate, so the camera turns by angleSpeed per fixed step whatever the
	/// frame rate.
	/// </summary>
	void FixedUpdate()
	{
		if(mainCameraObject != null)
		{
			mainCameraObject.transform.Rotate(angleSpeed);
		}
	}


	// Main screen.
	private void LoadScreenMain(bool load = true)
	{
		if(load == true)
		{
			// Logo.
			CreateImage(imagePrefabLogoLarge, ref imageObjectLogoLarge, ref imageComponentLogoLarge);

			// Start game local data button.
			if(CreateButton(buttonPrefabPlay, ref buttonObjectPlay, ref buttonComponentPlay) == true)
			{
				actionPlay = new UnityAction(OnClickPlay);
				buttonComponentPlay.onClick.AddListener(actionPlay);
			}

			// Delete game local data button.
			if(CreateButton(buttonPrefabDelete, ref buttonObjectDelete, ref buttonComponentDelete) == true)
			{
				actionDelete = new UnityAction(OnClickDelete);
				buttonComponentDelete.onClick.AddListener(actionDelete);
			}

			// Click start game button.
			if(CreateButton(buttonPrefabPlayerClick, ref buttonObjectPlayerClick, ref buttonComponentPlayerClick) == true)
			{
				actionPlayerClick = new UnityAction(OnClickPlayerClick);
				buttonComponentPlayerClick.onClick.AddListener(actionPlayerClick);
			}

			// Local start game button.
			if(CreateButton(buttonPrefabPlayerLocal, ref buttonObjectPlayerLocal, ref buttonComponentPlayerLocal) == true)
			{
				actionPlayerLocal = new UnityAction(OnClickPlayerLocal);
				buttonComponentPlayerLocal.onClick.AddListener(actionPlayerLocal);
			}
		}
		else
		{
			// Logo.
			DestroyImage(ref imageObjectLogoLarge, ref imageComponentLogoLarge);

			// Start game local data button.
			DestroyButton(ref buttonObjectPlay, ref buttonComponentPlay, ref actionPlay);

			// Delete game local data button.
			DestroyButton(ref buttonObjectDelete, ref buttonComponentDelete, ref actionDelete);

			// Start game click button.
			DestroyButton(ref buttonObjectPlayerClick, ref buttonComponentPlayerClick, ref actionPlayerClick);

			// Local start game button.
			DestroyButton(ref buttonObjectPlayerLocal, ref buttonComponentPlayerLocal, ref actionPlayerLocal);
		}
	}
	
	
	// Delete main screen.
	private void LoadScreenDeleteMain(bool load = true)
	{
		TextDatabase textDB;
		string[][] tempLines;
		string[] tempSentence;
		string tempParagraph = null;

		if(load == true)
		{
			// Create overlay.
			CreateImage(imagePrefabOverlay, ref imageObjectOverlay, ref imageComponentOverlay);

			// Show are you sure text.
			if(CreateText(textPrefabGeneralShadow, ref textObjectFrontShadow, ref textComponentFrontShadow) == true)
			{
				textDB = TextDatabase.GetInstance();
				if(textDB != null)
				{
					textDB.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, textIdClearSave);

					// Only one sentence constitutes the whole screen.
					tempLines = textDB.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
					if(tempLines != null)
					{
						if(tempLines.Length > 0)
						{
							tempSentence = tempLines[0];
							if(tempSentence != null)
							{
								// The lines of the first sentence are joined with newlines. For
								// example, { "A", "B" } becomes "A\nB". When the database or its
								// message is missing, the text stays null.
								tempParagraph = null;
								for(int i = 0; i < tempSentence.Length; i++)
								{
									tempParagraph += tempSentence[i];
									if(i != tempSentence.Length - 1)
									{
										tempParagraph += '\n';
									}
								}
							}
						}
					}
				}
				textComponentFrontShadow.text = tempParagraph;

				if(CreateText(textPrefabGeneral, ref textObjectFront, ref textComponentFront) == true)
				{
					textComponentFront.text = tempParagraph;
				}
			}

			// Cancel button.
			if(CreateButton(buttonPrefabNo, ref buttonObjectNo, ref buttonComponentNo) == true)
			{
				actionNo = new UnityAction(OnClickNo);
				buttonComponentNo.onClick.AddListener(actionNo);
			}

			// Confirm button.
			if(CreateButton(buttonPrefabYes, ref buttonObjectYes, ref buttonComponentYes) == true)
			{
				actionYes = new UnityAction(OnClickYes);
				buttonComponentYes.onClick.AddListener(actionYes);
			}
		}
		else
		{
			// Destroy overlay.
			DestroyImage(ref imageObjectOverlay, ref imageComponentOverlay);

			// Destroy texts.
			DestroyText(ref textObjectFrontShadow, ref textComponentFrontShadow);
			DestroyText(ref textObjectFront, ref textComponentFront);
			
			// Destroy buttons.
			DestroyButton(ref buttonObjectNo, ref buttonComponentNo, ref actionNo);
			DestroyButton(ref buttonObjectYes, ref buttonComponentYes, ref actionYes);
		}
	}

	
	// Local data input screen.
	private void LoadScreenLocalInput(bool load = true)
	{
		TextDatabase textDB;
		string[][] tempLines;
		string[] tempSentence;
		string tempParagraph = null;

		if(load == true)
		{
			// Logo.
			CreateImage(imagePrefabLogoSmall, ref imageObjectLogoSmall, ref imageComponentLogoSmall);

			// Panel.
			CreateImage(imagePrefabPanel, ref imageObjectPanel, ref imageComponentPanel);


			// Shadow text.
			if(CreateText(textPrefabGeneralShadow, ref textObjectBackShadow, ref textComponentBackShadow) == true)
			{
				// So this way it will not delete the intended text.
				textComponentBackShadow.text = null;

				textDB = TextDatabase.GetInstance();
				if(textDB != null)
				{
					textDB.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, textIdTypeUser);

					// Only one sentence constitutes the whole screen.
					tempLines = textDB.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
					if(tempLines != null)
					{
						if(tempLines.Length > 0)
						{
							tempSentence = tempLines[0];
							if(tempSentence != null)
							{
								tempParagraph = null;
								for(int i = 0; i < tempSentence.Length; i++)
								{
									tempParagraph += tempSentence[i];
									if(i != tempSentence.Length - 1)
									{
										tempParagraph += '\n';
									}
								}
							}
						}
					}
				}
				textComponentBackShadow.text = tempParagraph;

				if(CreateText(textPrefabGeneral, ref textObjectBack, ref textComponentBack) == true)
				{
					textComponentBack.text = tempParagraph;
				}
			}

			// Input name.
			CreateInputField(inputFieldPrefabName, ref nameInputObject, ref nameInputComponent);

			// Continue button.
			if(CreateButton(buttonPrefabContinue, ref buttonObjectContinue, ref buttonComponentContinue) == true)
			{
				actionContinue = new UnityAction(OnClickContinue);
				buttonComponentContinue.onClick.AddListener(actionContinue);
			}

			// Back button.
			if(CreateButton(buttonPrefabBack, ref buttonObjectBack, ref buttonComponentBack) == true)
			{
				actionBack = new UnityAction(OnClickBack);
				buttonComponentBack.onClick.AddListener(actionBack);
			}
		}
		else
		{
			// Logo.
			DestroyImage(ref imageObjectLogoSmall, ref imageComponentLogoSmall);

			// Panel.
			DestroyImage(ref imageObjectPanel, ref imageComponentPanel);


			// Shadow text.
			DestroyText(ref textObjectBackShadow, ref textComponentBackShadow);

			// Text.
			DestroyText(ref textObjectBack, ref textComponentBack);


			// Input name.
			DestroyInputField(ref nameInputObject, ref nameInputComponent);

			// Continue button.
			DestroyButton(ref buttonObjectContinue, ref buttonComponentContinue, ref actionContinue);

			// Back button.
			DestroyButton(ref buttonObjectBack, ref buttonComponentBack, ref actionBack);
		}
	}
	
	
	// Create new local data confirmation.
	private void LoadScreenLocalCreate(bool load = true)
	{
		TextDatabase textDB;
		string[][] tempLines;
		string[] tempSentence;
		string tempParagraph = null, tempStatement;

		if(load == true)
		{
			// Hide back texts.
			if(textObjectBackShadow != null)
			{
				textObjectBackShadow.SetActive(false);
			}
			if(textObjectBack != null)
			{
				textObjectBack.SetActive(false);
			}


			// Create overlay.
			CreateImage(imagePrefabOverlay, ref imageObjectOverlay, ref imageComponentOverlay);

			// Show are you sure text.
			if(CreateText(textPrefabGeneralShadow, ref textObjectFrontShadow, ref textComponentFrontShadow) == true)
			{
				// So this way it will not delete the intended text.
				textComponentFrontShadow.text = null;

				textDB = TextDatabase.GetInstance();
				if(textDB != null)
				{
					textDB.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, textIdCreateUser);

					// Only one sentence constitutes the whole screen.
					tempLines = textDB.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
					if(tempLines != null)
					{
						if(tempLines.Length > 0)
						{
							tempSentence = tempLines[0];
							if(tempSentence != null)
							{
								tempParagraph = null;
								for(int i = 0; i < tempSentence.Length; i++)
								{
									tempParagraph += tempSentence[i];
									if(i != tempSentence.Length - 1)
									{
										tempParagraph += '\n';
									}
								}
							}
						}
					}
				}
				// The typed name is quoted after the question. With a null paragraph, C#
				// concatenation treats null as empty, so the text starts with a space.
				tempStatement = tempParagraph + " \"" + userName + "\"?";

				textComponentFrontShadow.text = tempStatement;

				if(CreateText(textPrefabGeneral, ref textObjectFront, ref textComponentFront) == true)
				{
					textComponentFront.text = tempStatement;
				}
			}

			// Cancel button.
			if(CreateButton(buttonPrefabNo, ref buttonObjectNo, ref buttonComponentNo) == true)
			{
				actionNo = new UnityAction(OnClickNo);
				buttonComponentNo.onClick.AddListener(actionNo);
			}

			// Confirm button.
			if(CreateButton(buttonPrefabYes, ref buttonObjectYes, ref buttonComponentYes) == true)
			{
				actionYes = new UnityAction(OnClickYes);
				buttonComponentYes.onClick.AddListener(actionYes);
			}
		}
		else
		{
			// Destroy overlay.
			DestroyImage(ref imageObjectOverlay, ref imageComponentOverlay);

			// Destroy texts.
			DestroyText(ref textObjectFrontShadow, ref textComponentFrontShadow);
			DestroyText(ref textObjectFront, ref textComponentFront);
			
			// Destroy buttons.
			DestroyButton(ref buttonObjectNo, ref buttonComponentNo, ref actionNo);
			DestroyButton(ref buttonObjectYes, ref buttonComponentYes, ref actionYes);


			// Show back texts.
			if(textObjectBackShadow != null)
			{
				textObjectBackShadow.SetActive(true);
			}
			if(textObjectBack != null)
			{
				textObjectBack.SetActive(true);
			}
		}
	}
	
	
	// Play with local data screen.
	private void LoadScreenLocalPlay(bool load = true)
	{
		TextDatabase textDB;
		string[][] tempLines;
		string[] tempSentence;
		string tempParagraph = null;

		if(load == true)
		{
			// Logo.
			CreateImage(imagePrefabLogoSmall, ref imageObjectLogoSmall, ref imageComponentLogoSmall);
			
			
			// Shadow text.
			if(CreateText(textPrefabUserShadow, ref textObjectBackShadow, ref textComponentBackShadow) == true)
			{
				// So this way it will not delete the intended text.
				textComponentBackShadow.text = null;

				textDB = TextDatabase.GetInstance();
				if(textDB != null)
				{
					textDB.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, textIdLocalUserGame);

					// Only one sentence constitutes the whole screen.
					tempLines = textDB.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
					if(tempLines != null)
					{
						if(tempLines.Length > 0)
						{
							tempSentence = tempLines[0];
							if(tempSentence != null)
							{
								tempParagraph = null;
								for(int i = 0; i < tempSentence.Length; i++)
								{
									tempParagraph += tempSentence[i];
									if(i != tempSentence.Length - 1)
									{
										tempParagraph += '\n';
									}
								}
							}
						}
					}
				}
				tempParagraph = tempParagraph + " \"" + userName + "\".";
				textComponentBackShadow.text = tempParagraph;

				if(CreateText(textPrefabUser, ref textObjectBack, ref textComponentBack) == true)
				{
					textComponentBack.text = tempParagraph;
				}
			}
			

			// Continue button.
			if(CreateButton(buttonPrefabPlay, ref buttonObjectPlay, ref buttonComponentPlay) == true)
			{
				actionPlay = new UnityAction(OnClickPlay);
				buttonComponentPlay.onClick.AddListener(actionPlay);
			}

			// Delete button.
			if(CreateButton(buttonPrefabDelete, ref buttonObjectDelete, ref buttonComponentDelete) == true)
			{
				actionDelete = new UnityAction(OnClickDelete);
				buttonComponentDelete.onClick.AddListener(actionDelete);
			}

			// Back button.
			if(CreateButton(buttonPrefabBack, ref buttonObjectBack, ref buttonComponentBack) == true)
			{
				actionBack = new UnityAction(OnClickBack);
				buttonComponentBack.onClick.AddListener(actionBack);
			}
		}
		else
		{
			// Logo.
			DestroyImage(ref imageObjectLogoSmall, ref imageComponentLogoSmall);
			
			
			// Shadow text.
			DestroyText(ref textObjectBackShadow, ref textComponentBackShadow);

			// Text.
			DestroyText(ref textObjectBack, ref textComponentBack);


			// Play button.
			DestroyButton(ref buttonObjectPlay, ref buttonComponentPlay, ref actionPlay);

			// Delete button.
			DestroyButton(ref buttonObjectDelete, ref buttonComponentDelete, ref actionDelete);

			// Back button.
			DestroyButton(ref buttonObjectBack, ref buttonComponentBack, ref actionBack);
		}
	}

	
	// Delete with local data screen.
	private void LoadScreenLocalDelete(bool load = true)
	{
		TextDatabase textDB;
		string[][] tempLines;
		string[] tempSentence;
		string tempParagraph = null, tempStatement;

		if(load == true)
		{
			// Hide back texts.
			if(textObjectBackShadow != null)
			{
				textObjectBackShadow.SetActive(false);
			}
			if(textObjectBack != null)
			{
				textObjectBack.SetActive(false);
			}

			
			// Create overlay.
			CreateImage(imagePrefabOverlay, ref imageObjectOverlay, ref imageComponentOverlay);

			// Show are you sure text.
			if(CreateText(textPrefabGeneralShadow, ref textObjectFrontShadow, ref textComponentFrontShadow) == true)
			{
				textDB = TextDatabase.GetInstance();
				if(textDB != null)
				{
					textDB.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, textIdLocalUserDelete);

					// Only one sentence constitutes the whole screen.
					tempLines = textDB.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
					if(tempLines != null)
					{
						if(tempLines.Length > 0)
						{
							tempSentence = tempLines[0];
							if(tempSentence != null)
							{
								tempParagraph = null;
								for(int i = 0; i < tempSentence.Length; i++)
								{
									tempParagraph += tempSentence[i];
									if(i != tempSentence.Length - 1)
									{
										tempParagraph += '\n';
									}
								}
							}
						}
					}
				}
				tempStatement = tempParagraph + " \"" + userName + "\"?";
				textComponentFrontShadow.text = tempStatement;

				if(CreateText(textPrefabGeneral, ref textObjectFront, ref textComponentFront) == true)
				{
					textComponentFront.text = tempStatement;
				}
			}

			// Cancel button.
			if(CreateButton(buttonPrefabNo, ref buttonObjectNo, ref buttonComponentNo) == true)
			{
				actionNo = new UnityAction(OnClickNo);
				buttonComponentNo.onClick.AddListener(actionNo);
			}

			// Confirm button.
			if(CreateButton(buttonPrefabYes, ref buttonObjectYes, ref buttonComponentYes) == true)
			{
				actionYes = new UnityAction(OnClickYes);
				buttonComponentYes.onClick.AddListener(actionYes);
			}
		}
		else
		{
			// Destroy overlay.
			DestroyImage(ref imageObjectOverlay, ref imageComponentOverlay);

			// Destroy texts.
			DestroyText(ref textObjectFrontShadow, ref textComponentFrontShadow);
			DestroyText(ref textObjectFront, ref textComponentFront);
			
			// Destroy buttons.
			DestroyButton(ref buttonObjectNo, ref buttonComponentNo, ref actionNo);
			DestroyButton(ref buttonObjectYes, ref buttonComponentYes, ref actionYes);

			
			// Show back texts.
			if(textObjectBackShadow != null)
			{
				textObjectBackShadow.SetActive(true);
			}
			if(textObjectBack != null)
			{
				textObjectBack.SetActive(true);
			}
		}
	}
	
	
	// Server data input screen.
	private void LoadScreenClickInput(bool load = true)
	{
		TextDatabase textDB;
		string[][] tempLines;
		string[] tempSentence;
		string tempParagraph = null;

		if(load == true)
		{
			// Logo.
			CreateImage(imagePrefabLogoSmall, ref imageObjectLogoSmall, ref imageComponentLogoSmall);

			// Panel.
			CreateImage(imagePrefabPanel, ref imageObjectPanel, ref imageComponentPanel);
			
			
			// Shadow text.
			if(CreateText(textPrefabGeneralShadow, ref textObjectBackShadow, ref textComponentBackShadow) == true)
			{
				// So this way it will not delete the intended text.
				textComponentBackShadow.text = null;

				textDB = TextDatabase.GetInstance();
				if(textDB != null)
				{
					textDB.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, textIdTypeClick);

					// Only one sentence constitutes the whole screen.
					tempLines = textDB.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
					if(tempLines != null)
					{
						if(tempLines.Length > 0)
						{
							tempSentence = tempLines[0];
							if(tempSentence != null)
							{
								tempParagraph = null;
								for(int i = 0; i < tempSentence.Length; i++)
								{
									tempParagraph += tempSentence[i];
									if(i != tempSentence.Length - 1)
									{
										tempParagraph += '\n';
									}
								}
							}
						}
					}
				}
				textComponentBackShadow.text = tempParagraph;

				if(CreateText(textPrefabGeneral, ref textObjectBack, ref textComponentBack) == true)
				{
					textComponentBack.text = tempParagraph;
				}
			}
			
			// Input name.
			CreateInputField(inputFieldPrefabName, ref nameInputObject, ref nameInputComponent);

			// Input password.
			CreateInputField(inputFieldPrefabPassword, ref passwordInputObject, ref passwordInputComponent);

			// Continue button.
			if(CreateButton(buttonPrefabContinue, ref buttonObjectContinue, ref buttonComponentContinue) == true)
			{
				actionContinue = new UnityAction(OnClickContinue);
				buttonComponentContinue.onClick.AddListener(actionContinue);
			}
			
			// In Sysabex mode we do not want to go back to the player prompt.
			if(restrictToSysabex == false)
			{
				// Back button.
				if(CreateButton(buttonPrefabBack, ref buttonObjectBack, ref buttonComponentBack) == true)
				{
					actionBack = new UnityAction(OnClickBack);
					buttonComponentBack.onClick.AddListener(actionBack);
				}
			}
		}
		else
		{
			// Logo.
			DestroyImage(ref imageObjectLogoSmall, ref imageComponentLogoSmall);

			// Panel.
			DestroyImage(ref imageObjectPanel, ref imageComponentPanel);


			// Shadow text.
			DestroyText(ref textObjectBackShadow, ref textComponentBackShadow);

			// Text.
			DestroyText(ref textObjectBack, ref textComponentBack);


			// Input name.
			DestroyInputField(ref nameInputObject, ref nameInputComponent);
			
			// Input password.
			DestroyInputField(ref passwordInputObject, ref passwordInputComponent);

			// Continue button.
			DestroyButton(ref buttonObjectContinue, ref buttonComponentContinue, ref actionContinue);

			// Back button.
			DestroyButton(ref buttonObjectBack, ref buttonComponentBack, ref actionBack);
		}
	}
	
	
	// Search on server screen.
	private void LoadScreenClickSearch(bool load = true)
	{
		TextDatabase textDB;
		string[][] tempLines;
		string[] tempSentence;
		string tempParagraph = null;

		if(load == true)
		{
			// Hide back texts since screen is occupied by an overlay.
			if(textObjectBackShadow != null)
			{
				textObjectBackShadow.SetActive(false);
			}
			if(textObjectBack != null)
			{
				textObjectBack.SetActive(false);
			}
			
			
			// Create overlay.
			CreateImage(imagePrefabOverlay, ref imageObjectOverlay, ref imageComponentOverlay);

			// Show are you sure text.
			if(CreateText(textPrefabGeneralShadow, ref textObjectFrontShadow, ref textComponentFrontShadow) == true)
			{
				textDB = TextDatabase.GetInstance();
				if(textDB != null)
				{
					textDB.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, textIdSearchingClick);

					// Only one sentence constitutes the whole screen.
					tempLines = textDB.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
					if(tempLines != null)
					{
						if(tempLines.Length > 0)
						{
							tempSentence = tempLines[0];
							if(tempSentence != null)
							{
								tempParagraph = null;
								for(int i = 0; i < tempSentence.Length; i++)
								{
									tempParagraph += tempSentence[i];
									if(i != tempSentence.Length - 1)
									{
										tempParagraph += '\n';
									}
								}
							}
						}
					}
				}
				textComponentFrontShadow.text = tempParagraph;

				if(CreateText(textPrefabGeneral, ref textObjectFront, ref textComponentFront) == true)
				{
					textComponentFront.text = tempParagraph;
				}

				// To be used on Update()
				searchingScreenText = tempParagraph;
			}

			// Hourglass.
			CreateImage(imagePrefabHourglass, ref imageObjectHourglass, ref imageComponentHourglass);

			// Back button.
			if(CreateButton(buttonPrefabBack, ref buttonObjectBackOverlay, ref buttonComponentBackOverlay) == true)
			{
				actionBackOverlay = new UnityAction(OnClickBack);
				buttonComponentBackOverlay.onClick.AddListener(actionBackOverlay);
			}	
		}
		else
		{
			// Destroy overlay.
			DestroyImage(ref imageObjectOverlay, ref imageComponentOverlay);

			// Destroy texts.
			DestroyText(ref textObjectFrontShadow, ref textComponentFrontShadow);
			DestroyText(ref textObjectFront, ref textComponentFront);

			// Destroy hourglass.
			DestroyImage(ref imageObjectHourglass, ref imageComponentHourglass);
			
			// Destroy buttons.
			DestroyButton(ref buttonObjectBackOverlay, ref buttonComponentBackOverlay, ref actionBackOverlay);

			
			// Show back texts.
			if(textObjectBackShadow != null)
			{
				textObjectBackShadow.SetActive(true);
			}
			if(textObjectBack != null)
			{
				textObjectBack.SetActive(true);
			}
		}
	}
	
	
	// Search on server screen.
	private void LoadScreenClickResult(bool load = true)
	{
		TextDatabase textDB;
		string[][] tempLines;
		string[] tempSentence;
		string tempParagraph = null;

		if(load == true)
		{
			// Hide back texts since screen is occupied by an overlay.
			if(textObjectBackShadow != null)
			{
				textObjectBackShadow.SetActive(false);
			}
			if(textObjectBack != null)
			{
				textObjectBack.SetActive(false);
			}
			
			
			// Create overlay.
			CreateImage(imagePrefabOverlay, ref imageObjectOverlay, ref imageComponentOverlay);

			// Show are you sure text.
			if(CreateText(textPrefabGeneralShadow, ref textObjectFrontShadow, ref textComponentFrontShadow) == true)
			{
				textDB = TextDatabase.GetInstance();
				if(textDB != null)
				{
					textDB.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, textIdClickNotFound);

					// Only one sentence constitutes the whole screen.
					tempLines = textDB.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
					if(tempLines != null)
					{
						if(tempLines.Length > 0)
						{
							tempSentence = tempLines[0];
							if(tempSentence != null)
							{
								tempParagraph = null;
								for(int i = 0; i < tempSentence.Length; i++)
								{
									tempParagraph += tempSentence[i];
									if(i != tempSentence.Length - 1)
									{
										tempParagraph += '\n';
									}
								}
							}
						}
					}
				}
				textComponentFrontShadow.text = tempParagraph;

				if(CreateText(textPrefabGeneral, ref textObjectFront, ref textComponentFront) == true)
				{
					textComponentFront.text = tempParagraph;
				}
			}

			// Back button.
			if(CreateButton(buttonPrefabBack, ref buttonObjectBackOverlay, ref buttonComponentBackOverlay) == true)
			{
				actionBackOverlay = new UnityAction(OnClickBack);
				buttonComponentBackOverlay.onClick.AddListener(actionBackOverlay);
			}
		}
		else
		{
			// Destroy overlay.
			DestroyImage(ref imageObjectOverlay, ref imageComponentOverlay);

			// Destroy texts.
			DestroyText(ref textObjectFrontShadow, ref textComponentFrontShadow);
			DestroyText(ref textObjectFront, ref textComponentFront);
			
			// Destroy buttons.
			DestroyButton(ref buttonObjectBackOverlay, ref buttonComponentBackOverlay, ref actionBackOverlay);

			
			// Show back texts.
			if(textObjectBackShadow != null)
			{
				textObjectBackShadow.SetActive(true);
			}
			if(textObjectBack != null)
			{
				textObjectBack.SetActive(true);
			}
		}
	}


	// Play with server data screen.
	private void LoadScreenClickPlay(bool load = true)
	{
		TextDatabase textDB;
		string[][] tempLines;
		string[] tempSentence;
		string tempParagraph = null;

		if(load == true)
		{
			// Logo.
			CreateImage(imagePrefabLogoSmall, ref imageObjectLogoSmall, ref imageComponentLogoSmall);
			
			
			// Shadow text.
			if(CreateText(textPrefabUserShadow, ref textObjectBackShadow, ref textComponentBackShadow) == true)
			{
				// So this way it will not delete the intended text.
				textComponentBackShadow.text = null;

				textDB = TextDatabase.GetInstance();
				if(textDB != null)
				{
					textDB.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, textIdClickUserGame);

					// Only one sentence constitutes the whole screen.
					tempLines = textDB.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
					if(tempLines != null)
					{
						if(tempLines.Length > 0)
						{
							tempSentence = tempLines[0];
							if(tempSentence != null)
							{
								tempParagraph = null;
								for(int i = 0; i < tempSentence.Length; i++)
								{
									tempParagraph += tempSentence[i];
									if(i != tempSentence.Length - 1)
									{
										tempParagraph += '\n';
									}
								}
							}
						}
					}
				}
				tempParagraph = tempParagraph + " \"" + userName + "\".";
				textComponentBackShadow.text = tempParagraph;

				if(CreateText(textPrefabUser, ref textObjectBack, ref textComponentBack) == true)
				{
					textComponentBack.text = tempParagraph;
				}
			}


			// Continue button.
			if(CreateButton(buttonPrefabPlay, ref buttonObjectPlay, ref buttonComponentPlay) == true)
			{
				actionPlay = new UnityAction(OnClickPlay);
				buttonComponentPlay.onClick.AddListener(actionPlay);
			}

			// Delete button.
			if(CreateButton(buttonPrefabDelete, ref buttonObjectDelete, ref buttonComponentDelete) == true)
			{
				actionDelete = new UnityAction(OnClickDelete);
				buttonComponentDelete.onClick.AddListener(actionDelete);
			}

			// Back button.
			if(CreateButton(buttonPrefabBack, ref buttonObjectBack, ref buttonComponentBack) == true)
			{
				actionBack = new UnityAction(OnClickBack);
				buttonComponentBack.onClick.AddListener(actionBack);
			}
		}
		else
		{
			// Logo.
			DestroyImage(ref imageObjectLogoSmall, ref imageComponentLogoSmall);


			// Shadow text.
			DestroyText(ref textObjectBackShadow, ref textComponentBackShadow);
			
			// Text.
			DestroyText(ref textObjectBack, ref textComponentBack);


			// Play button.
			DestroyButton(ref buttonObjectPlay, ref buttonComponentPlay, ref actionPlay);
			
			// Delete button.
			DestroyButton(ref buttonObjectDelete, ref buttonComponentDelete, ref actionDelete);

			// Back button.
			DestroyButton(ref buttonObjectBack, ref buttonComponentBack, ref actionBack);
		}
	}


	// Delete with server data screen.
	private void LoadScreenClickDelete(bool load = true)
	{
		TextDatabase textDB;
		string[][] tempLines;
		string[] tempSentence;
		string tempParagraph = null, tempStatement;

		if(load == true)
		{
			// Hide back texts.
			if(textObjectBackShadow != null)
			{
				textObjectBackShadow.SetActive(false);
			}
			if(textObjectBack != null)
			{
				textObjectBack.SetActive(false);
			}

			
			// Create overlay.
			CreateImage(imagePrefabOverlay, ref imageObjectOverlay, ref imageComponentOverlay);

			// Show are you sure text.
			if(CreateText(textPrefabGeneralShadow, ref textObjectFrontShadow, ref textComponentFrontShadow) == true)
			{
				textDB = TextDatabase.GetInstance();
				if(textDB != null)
				{
					textDB.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, textIdClickUserDelete);

					// Only one sentence constitutes the whole screen.
					tempLines = textDB.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
					if(tempLines != null)
					{
						if(tempLines.Length > 0)
						{
							tempSentence = tempLines[0];
							if(tempSentence != null)
							{
								tempParagraph = null;
								for(int i = 0; i < tempSentence.Length; i++)
								{
									tempParagraph += tempSentence[i];
									if(i != tempSentence.Length - 1)
									{
										tempParagraph += '\n';
									}
								}
							}
						}
					}
				}
				tempStatement = tempParagraph + " \"" + userName + "\"?";
				textComponentFrontShadow.text = tempStatement;

				if(CreateText(textPrefabGeneral, ref textObjectFront, ref textComponentFront) == true)
				{
					textComponentFront.text = tempStatement;
				}
			}

			// Cancel button.
			if(CreateButton(buttonPrefabNo, ref buttonObjectNo, ref buttonComponentNo) == true)
			{
				actionNo = new UnityAction(OnClickNo);
				buttonComponentNo.onClick.AddListener(actionNo);
			}

			// Confirm button.
			if(CreateButton(buttonPrefabYes, ref buttonObjectYes, ref buttonComponentYes) == true)
			{
				actionYes = new UnityAction(OnClickYes);
				buttonComponentYes.onClick.AddListener(actionYes);
			}
		}
		else
		{
			// Destroy overlay.
			DestroyImage(ref imageObjectOverlay, ref imageComponentOverlay);

			// Destroy texts.
			DestroyText(ref textObjectFrontShadow, ref textComponentFrontShadow);
			DestroyText(ref textObjectFront, ref textComponentFront);
			
			// Destroy buttons.
			DestroyButton(ref buttonObjectNo, ref buttonComponentNo, ref actionNo);
			DestroyButton(ref buttonObjectYes, ref buttonComponentYes, ref actionYes);

			
			// Show back texts.
			if(textObjectBackShadow != null)
			{
				textObjectBackShadow.SetActive(true);
			}
			if(textObjectBack != null)
			{
				textObjectBack.SetActive(true);
			}
		}
	}


	// Password screen.
	private void LoadScreenPasswordInput(bool load = true)
	{
		TextDatabase textDB;
		string[][] tempLines;
		string[] tempSentence;
		string tempParagraph = null;
		Vector3 tempPosition = Vector3.zero;

		if(load == true)
		{
			// Logo.
			CreateImage(imagePrefabLogoSmall, ref imageObjectLogoSmall, ref imageComponentLogoSmall);

			// Panel.
			CreateImage(imagePrefabPanel, ref imageObjectPanel, ref imageComponentPanel);
			
			
			// Shadow text.
			if(CreateText(textPrefabGeneralShadow, ref textObjectBackShadow, ref textComponentBackShadow) == true)
			{
				// So this way it will not delete the intended text.
				textComponentBackShadow.text = null;

				textDB = TextDatabase.GetInstance();
				if(textDB != null)
				{
					textDB.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, textIdTypePassword);

					// Only one sentence constitutes the whole screen.
					tempLines = textDB.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
					if(tempLines != null)
					{
						if(tempLines.Length > 0)
						{
							tempSentence = tempLines[0];
							if(tempSentence != null)
							{
								tempParagraph = null;
								for(int i = 0; i < tempSentence.Length; i++)
								{
									tempParagraph += tempSentence[i];
									if(i != tempSentence.Length - 1)
									{
										tempParagraph += '\n';
									}
								}
							}
						}
					}
				}
				textComponentBackShadow.text = tempParagraph;

				if(CreateText(textPrefabGeneral, ref textObjectBack, ref textComponentBack) == true)
				{
					textComponentBack.text = tempParagraph;
				}
			}
			
			// Input password.
			CreateInputField(inputFieldPrefabPassword, ref passwordInputObject, ref passwordInputComponent);

			// The position has to be manually adjusted for this particular panel.
			if(passwordInputObject != null)
			{
				tempPosition = passwordInputObject.transform.position;
				// This panel needs its password field raised by 80 units (20 * 4) from the prefab
				// position.
				tempPosition.y += (20 * 4);
				passwordInputObject.transform.position = tempPosition;
			}

			// Continue button.
			if(CreateButton(buttonPrefabContinue, ref buttonObjectContinue, ref buttonComponentContinue) == true)
			{
				actionContinue = new UnityAction(OnClickContinue);
				buttonComponentContinue.onClick.AddListener(actionContinue);
			}
		}
		else
		{
			// Logo.
			DestroyImage(ref imageObjectLogoSmall, ref imageComponentLogoSmall);

			// Panel.
			DestroyImage(ref imageObjectPanel, ref imageComponentPanel);


			// Shadow text.
			DestroyText(ref textObjectBackShadow, ref textComponentBackShadow);

			// Text.
			DestroyText(ref textObjectBack, ref textComponentBack);


			// Input password.
			DestroyInputField(ref passwordInputObject, ref passwordInputComponent);

			// Continue button.
			DestroyButton(ref buttonObjectContinue, ref buttonComponentContinue, ref actionContinue);
		}
	}


	// Wrong password screen.
	private void LoadScreenPasswordResult(bool load = true)
	{
		TextDatabase textDB;
		string[][] tempLines;
		string[] tempSentence;
		string tempParagraph = null;

		if(load == true)
		{
			// Hide back texts.
			if(textObjectBackShadow != null)
			{
				textObjectBackShadow.SetActive(false);
			}
			if(textObjectBack != null)
			{
				textObjectBack.SetActive(false);
			}
			
			
			// Create overlay.
			CreateImage(imagePrefabOverlay, ref imageObjectOverlay, ref imageComponentOverlay);

			// Show are you sure text.
			if(CreateText(textPrefabGeneralShadow, ref textObjectFrontShadow, ref textComponentFrontShadow) == true)
			{
				textDB = TextDatabase.GetInstance();
				if(textDB != null)
				{
					textDB.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, textIdPasswordWrong);

					// Only one sentence constitutes the whole screen.
					tempLines = textDB.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
					if(tempLines != null)
					{
						if(tempLines.Length > 0)
						{
							tempSentence = tempLines[0];
							if(tempSentence != null)
							{
								tempParagraph = null;
								for(int i = 0; i < tempSentence.Length; i++)
								{
									tempParagraph += tempSentence[i];
									if(i != tempSentence.Length - 1)
									{
										tempParagraph += '\n';
									}
								}
							}
						}
					}
				}
				textComponentFrontShadow.text = tempParagraph;

				if(CreateText(textPrefabGeneral, ref textObjectFront, ref textComponentFront) == true)
				{
					textComponentFront.text = tempParagraph;
				}
			}

			// Back button.
			if(CreateButton(buttonPrefabBack, ref buttonObjectBackOverlay, ref buttonComponentBackOverlay) == true)
			{
				actionBackOverlay = new UnityAction(OnClickBack);
				buttonComponentBackOverlay.onClick.AddListener(actionBackOverlay);
			}
		}
		else
		{
			// Destroy overlay.
			DestroyImage(ref imageObjectOverlay, ref imageComponentOverlay);

			// Destroy texts.
			DestroyText(ref textObjectFrontShadow, ref textComponentFrontShadow);
			DestroyText(ref textObjectFront, ref textComponentFront);
			
			// Destroy buttons.
			DestroyButton(ref buttonObjectBackOverlay, ref buttonComponentBackOverlay, ref actionBackOverlay);

			
			// Show back texts.
			if(textObjectBackShadow != null)
			{
				textObjectBackShadow.SetActive(true);
			}
			if(textObjectBack != null)
			{
				textObjectBack.SetActive(true);
			}
		}
	}



	/**************************************************************************
	 * Interface methods.
	 *************************************************************************/	
	// In all cases, it tries to start moving to the next level after confirming name.
	public void OnClickPlay()
	{
		switch(currentScreen)
		{
		// This is the only case that confirms a name itself. userName is null and handed to
		// EnterWorld as it is.
		case STARTER_SCREEN_MAIN:
			// Only this exact case applies.
			playRequested = true;

			userName = null;

			// Just in case there was a previous change.
			nameConfirmed = true;

			// Main screen.
			LoadScreenMain(false);
			break;
			
		case STARTER_SCREEN_LOCAL_PLAY:
			playRequested = true;
			
			LoadScreenLocalPlay(false);
			break;
			
		case STARTER_SCREEN_CLICK_PLAY:
			playRequested = true;
			
			LoadScreenClickPlay(false);
			break;
			
		default:
			Debug.Log("Debug : GameStarter : clicked on \"play\" at the wrong moment.");
			break;
		}
	}
	

	// Actually go to the following screen, either delete confirmation or loading screen.
	public void OnClickDelete()
	{
		switch(currentScreen)
		{
		case STARTER_SCREEN_MAIN:
			// Next screen.
			currentScreen = STARTER_SCREEN_DELETE_MAIN;
			LoadScreenDeleteMain(true);
			break;
			
		case STARTER_SCREEN_LOCAL_PLAY:
			// Next screen.
			currentScreen = STARTER_SCREEN_LOCAL_DELETE;
			LoadScreenLocalDelete(true);
			break;
			
		case STARTER_SCREEN_CLICK_PLAY:
			// Next screen.
			currentScreen = STARTER_SCREEN_CLICK_DELETE;
			LoadScreenClickDelete(true);
			break;
			
		default:
			Debug.Log("Debug : GameStarter : clicked on \"delete\" at the wrong moment.");
			break;
		}
	}


	// Confirm any deletion or name.
	public void OnClickYes()
	{
		switch(currentScreen)
		{
		case STARTER_SCREEN_DELETE_MAIN:
			if(gameController != null)
			{
				// No user name since it is the main menu still.
				gameController.EraseProgress(userName);
			}

			// The main screen's widgets were never unloaded for this overlay, so only the overlay
			// is removed on return.
			LoadScreenDeleteMain(false);
			currentScreen = STARTER_SCREEN_MAIN;
			break;
			
		case STARTER_SCREEN_LOCAL_CREATE:
			nameConfirmed = true;
			
			// Both the confirmation overlay and the input screen underneath are removed before the
			// play screen loads.
			LoadScreenLocalCreate(false);
			LoadScreenLocalInput(false);
			
			currentScreen = STARTER_SCREEN_LOCAL_PLAY;
			LoadScreenLocalPlay(true);
			break;
			
		case STARTER_SCREEN_LOCAL_DELETE:
			if(gameController != null)
			{
				gameController.EraseProgress(userName);
			}

			LoadScreenLocalDelete(false);
			currentScreen = STARTER_SCREEN_LOCAL_PLAY;
			break;
			
		case STARTER_SCREEN_CLICK_DELETE:
			if(gameController != null)
			{
				// The main game controller will fill a null name with its own value since it
				// is the server who operates on user names.
				gameController.EraseProgress(null);
			}

			LoadScreenClickDelete(false);
			currentScreen = STARTER_SCREEN_CLICK_PLAY;
			break;
			
		default:
			Debug.Log("Debug : GameStarter : clicked on \"yes\" at the wrong moment.");
			break;
		}
	}
	
	
	// Cancel deletion.
	public void OnClickNo()
	{
		switch(currentScreen)
		{
		case STARTER_SCREEN_DELETE_MAIN:
			LoadScreenDeleteMain(false);
			currentScreen = STARTER_SCREEN_MAIN;
			break;
			
		case STARTER_SCREEN_LOCAL_CREATE:
			LoadScreenLocalCreate(false);
			currentScreen = STARTER_SCREEN_LOCAL_INPUT;
			break;
			
		case STARTER_SCREEN_LOCAL_DELETE:
			LoadScreenLocalDelete(false);
			currentScreen = STARTER_SCREEN_LOCAL_PLAY;
			break;
			
		case STARTER_SCREEN_CLICK_DELETE:
			LoadScreenClickDelete(false);
			currentScreen = STARTER_SCREEN_CLICK_PLAY;
			break;
			
		default:
			Debug.Log("Debug : GameStarter : clicked on \"no\" at the wrong moment.");
			break;
		}
	}
	
	
	// From the main screen to the click screen.
	public void OnClickPlayerClick()
	{
		LoadScreenMain(false);
		
		currentScreen = STARTER_SCREEN_CLICK_INPUT;
		
		// Clear names.
		userName = null;
		userPassword = null;
		
		LoadScreenClickInput(true);
	}
	
	
	// From the main screen to the local screen.
	public void OnClickPlayerLocal()
	{
		LoadScreenMain(false);
		
		currentScreen = STARTER_SCREEN_LOCAL_INPUT;
		
		// Clear name only.
		userName = null;
		
		LoadScreenLocalInput(true);
	}
	
	
	// Follow path upon name confirmation.
	public void OnClickContinue()
	{
		string tempDirectory;
		string tempPassword;

		switch(currentScreen)
		{
		case STARTER_SCREEN_LOCAL_INPUT:
			if(nameInputComponent != null && nameInputComponent.text != null)
			{
				userName = nameInputComponent.text.Trim();
				
				if(string.IsNullOrEmpty(userName) == false)
				{
					// A local save exists when a folder named after the trimmed name exists under
					// persistentDataPath. With no folder, creation is offered. An empty name does
					// nothing.
					tempDirectory = Application.persistentDataPath + "/" + userName;

					if(Directory.Exists(tempDirectory) == true)
					{
						// Corresponding game found.
						nameConfirmed = true;

						LoadScreenLocalInput(false);
						currentScreen = STARTER_SCREEN_LOCAL_PLAY;
						LoadScreenLocalPlay(true);
					}
					else
					{
						// Ask to create new game.
						currentScreen = STARTER_SCREEN_LOCAL_CREATE;
						LoadScreenLocalCreate(true);
					}
				}
			}
			break;
			
		case STARTER_SCREEN_CLICK_INPUT:
			if(nameInputComponent != null && passwordInputComponent != null && nameInputComponent.text != null && passwordInputComponent.text != null)
			{
				userName = nameInputComponent.text.Trim();
				userPassword = passwordInputComponent.text.Trim();

				// Name and password must both be non-empty after trimming. Otherwise the click is
				// ignored and the screen stays as it is.
				if(string.IsNullOrEmpty(userName) == false && string.IsNullOrEmpty(userPassword) == false)
				{
					// We assume that we have name and password so start loading the data.
					currentScreen = STARTER_SCREEN_CLICK_SEARCH;
					LoadScreenClickSearch(true);

					// Start attempt to load client progress from server.
					if(gameController != null)
					{
						// The result arrives later through ReceiveLoadFromServer.
						gameController.RequestLoadFromServer(userName, userPassword, this);
					}
				}
			}
			break;
		
		case STARTER_SCREEN_PASSWORD_INPUT:
			if(passwordInputComponent != null && passwordInputComponent.text != null)
			{
				tempPassword = passwordInputComponent.text.Trim();
				
				if(string.IsNullOrEmpty(tempPassword) == false)
				{
					// Finally compare if the string matches the expected password.
					if(tempPassword == securityKey)
					{          
						// Create file to store security.
						CreateSecurityFile();

						passwordVerified = true;

						LoadScreenPasswordInput(false);

						// Back to config to load main screen.
						currentScreen = STARTER_SCREEN_INVALID;
					}
					else
					{
						// Access denied.
						currentScreen = STARTER_SCREEN_PASSWORD_RESULT;
						LoadScreenPasswordResult(true);
					}
				}
			}
			break;
			
		default:
			break;
		}
	}


	// Back to previous screen.
	public void OnClickBack()
	{
		switch(currentScreen)
		{
		case STARTER_SCREEN_LOCAL_INPUT:
			userName = null;

			LoadScreenLocalInput(false);
			currentScreen = STARTER_SCREEN_MAIN;
			LoadScreenMain(true);
			break;
			
		case STARTER_SCREEN_CLICK_INPUT:
			// Clear name and password.
			userName = null;
			userPassword = null;
			
			LoadScreenClickInput(false);
			currentScreen = STARTER_SCREEN_MAIN;
			LoadScreenMain(true);
			break;
			
		case STARTER_SCREEN_CLICK_SEARCH:
			// The screen changes before the overlay unloads, so a server reply arriving afterwards
			// no longer matches CLICK_SEARCH and is ignored.
			currentScreen = STARTER_SCREEN_CLICK_INPUT;
			LoadScreenClickSearch(false);
			break;
			
		case STARTER_SCREEN_CLICK_RESULT:
			currentScreen = STARTER_SCREEN_CLICK_INPUT;
			LoadScreenClickResult(false);
			break;
			
		case STARTER_SCREEN_LOCAL_PLAY:
			// Clear name and confirmation.
			userName = null;
			nameConfirmed = false;
			
			LoadScreenLocalPlay(false);
			currentScreen = STARTER_SCREEN_LOCAL_INPUT;
			LoadScreenLocalInput(true);
			break;
			
		case STARTER_SCREEN_CLICK_PLAY:
			// Clear name and confirmation.
			userName = null;
			// Leaving the play screen withdraws the confirmation, so Play cannot start the game
			// without a new search.
			nameConfirmed = false;
			userPassword = null;

			// Leave server mode on the controller.
			if(gameController != null)
			{
				gameController.ExitServerMode();
			}
			
			LoadScreenClickPlay(false);
			currentScreen = STARTER_SCREEN_CLICK_INPUT;
			LoadScreenClickInput(true);
			break;
			
		case STARTER_SCREEN_PASSWORD_RESULT:
			// Back to panel on a wrong attempt.
			LoadScreenPasswordResult(false);
			currentScreen = STARTER_SCREEN_PASSWORD_INPUT;
			break;
			
		default:
			break;
		}
	}

	// Handle the response of the component when loading
	//  from the server off-screen attempts.
	public bool ReceiveLoadFromServer(bool success)
	{
		// A reply counts only while the search screen is showing. If the player already went back,
		// it returns false and nothing changes.
		if(currentScreen == STARTER_SCREEN_CLICK_SEARCH)
		{
			if(success == true)
			{
				// Game was found in server database.
				nameConfirmed = true;
				
				LoadScreenClickSearch(false);
				
				// The input screen under the overlay is still loaded, so it is removed before the
				// play screen is built.
				LoadScreenClickInput(false);
				currentScreen = STARTER_SCREEN_CLICK_PLAY;
				
				LoadScreenClickPlay(true);

				return true;
			}
			else
			{
				LoadScreenClickSearch(false);
				
				// Show the problem with loading.
				currentScreen = STARTER_SCREEN_CLICK_RESULT;
				LoadScreenClickResult(true);
			}
		}

		return false;
	}
	

	/**************************************************************************
	 * Interface utilities methods.
	 *************************************************************************/
	private bool CreateInputField(GameObject inputPrefab, ref GameObject inputObject, ref InputField inputComponent)
	{
		// No object is created when the canvas or the prefab is missing, or when the slot is
		// already filled. A repeated load therefore keeps the existing widget.
		if(interfaceCanvas != null && inputPrefab != null && inputObject == null)
		{
			inputObject = Instantiate(inputPrefab);

			inputComponent = inputObject.GetComponent<InputField>();

			if(inputComponent != null)
			{
				inputObject.transform.SetParent(interfaceCanvas.transform, false);

				return true;
			}
			// A prefab without the expected component is discarded, so callers never hold an
			// object without its component.
			Destroy(inputObject);
			inputObject = null;
		}
		return false;
	}

	private void DestroyInputField(ref GameObject inputObject, ref InputField inputComponent)
	{
		// The component reference is cleared even when no object exists, so the pair never points
		// at a destroyed object.
		inputComponent = null;
		
		if(inputObject != null)
		{
			Destroy(inputObject);
			inputObject = null;
		}
	}


	private bool CreateImage(GameObject imagePrefab, ref GameObject imageObject, ref Image imageComponent)
	{
		// The already-filled check lets screens share one image slot, such as the small logo,
		// without creating a duplicate.
		if(interfaceCanvas != null && imagePrefab != null && imageObject == null)
		{
			imageObject = Instantiate(imagePrefab);
			imageComponent = imageObject.GetComponent<Image>();
			
			if(imageComponent != null)
			{
				imageObject.transform.SetParent(interfaceCanvas.transform, false);
				
				return true;
			}
			Destroy(imageObject);
			imageObject = null;
		}
		return false;
	}

	private void DestroyImage(ref GameObject imageObject, ref Image imageComponent)
	{
		imageComponent = null;
		
		if(imageObject != null)
		{
			Destroy(imageObject);
			imageObject = null;
		}
	}


	private bool CreateText(GameObject textPrefab, ref GameObject textObject, ref Text textComponent)
	{
		// Returns false when the slot is filled, so callers skip setting the text on an existing
		// object.
		if(interfaceCanvas != null && textPrefab != null && textObject == null)
		{
			textObject = Instantiate(textPrefab);
			textComponent = textObject.GetComponent<Text>();
			
			if(textComponent != null)
			{
				textObject.transform.SetParent(interfaceCanvas.transform, false);
				
				return true;
			}
			Destroy(textObject);
			textObject = null;
		}
		return false;
	}

	private void DestroyText(ref GameObject textObject, ref Text textComponent)
	{
		textComponent = null;
		
		if(textObject != null)
		{
			Destroy(textObject);
			textObject = null;
		}
	}

	/// <summary>
	/// Returns true only when the security file exists, is longer than both paddings, and its
	/// middle part equals SystemInfo.deviceUniqueIdentifier. Every other outcome returns false.
	/// </summary>
	private bool SecurityFileInOrder()
	{
		string tempPath;
		
		FileStream tempFileReader = null;
		StreamReader tempStreamReader = null;
		string tempContent;
		string tempKey = null;

		tempPath = Application.persistentDataPath + "/" + FILE_NAME_SECURITY;

		if(System.IO.File.Exists(tempPath) == true)
		{         
			// Any read error is caught and treated like a missing or mismatched file, so the
			// player is asked for the password again instead of the start-up stopping.
			try
			{
				// Read the file.
				tempStreamReader = new StreamReader(tempPath);

				// Read all.
				tempContent = tempStreamReader.ReadToEnd();

				Debug.Log("Debug : GameStarter : security file read.");

				if(string.IsNullOrEmpty(tempContent) == false)
				{
					// The content must be longer than both paddings together, 2 * 20 = 40
					// characters, or the trims below would leave nothing or fail. For example, an
					// 80-character file loses 20 from the front and 20 from the back, leaving the
					// 40 characters written between them.
					if(tempContent.Length > (SECURITY_PADDING * 2))
					{
						// Trim left.
						tempKey = tempContent.Substring(SECURITY_PADDING);

						// Trim right.
						tempKey = tempKey.Remove(tempKey.Length - SECURITY_PADDING);

						Debug.Log("Debug : GameStarter : key obtained from file.");

						// Check if it matches what the game should be reading.
						if(tempKey == SystemInfo.deviceUniqueIdentifier)
						{
							Debug.Log("Debug : GameStarter : key obtained from file is adequate.");

							return true;
						}
						else
						{
							Debug.Log("Debug : GameStarter : key obtained from file is inadequate.");
						}
					}
					else
					{
						Debug.Log("Debug : GameStarter : security file content too short.");
					}
				}
				else
				{
					Debug.Log("Debug : GameStarter : security file has no content.");
				}
			}
			catch(System.Exception)
			{
				Debug.Log("Debug : GameStarter : could not read from security file.");
			}
			finally
			{
				if(tempStreamReader != null)
				{
					tempStreamReader.Close();
				}
			}
		}
		else
		{
			Debug.Log("Debug : GameStarter : security file does not yet exist.");
		}

		return false;
	}

	/// <summary>
	/// Writes 20 random hex-like characters, then the device identifier, then 20 more random
	/// characters. SecurityFileInOrder strips the same SECURITY_PADDING from each end, so both
	/// methods must keep using that constant.
	/// </summary>
	private void CreateSecurityFile()
	{
		string tempPath;
		
		FileStream tempFileWriter = null;
		char tempChar = ' ';
		int tempInteger = -1;
		string tempIdentifier = null;
		char tempIdentifierByte = ' ';
		
		tempPath = Application.persistentDataPath + "/" + FILE_NAME_SECURITY;

		try
		{
			// Doing it as an overwrite always.
			tempFileWriter = File.Create(tempPath);

			// Start with padding.
			for(int j = 0; j < SECURITY_PADDING; j++)
			{
				// Random value.
				tempInteger = Random.Range(0, 16);

				// Conversion stage.
				if(tempInteger < 10)
				{
					// Numeral ASCII table.
					tempInteger += '0';
					tempChar = (char)tempInteger;
				}
				else
				{
					// It is now a value from 0 to 5.
					tempInteger = tempInteger - 10;

					// Going to convert to alphabet ASCII table.
					tempInteger += 'a';
					tempChar = (char)tempInteger;
				}

				// Save to file.
				tempFileWriter.WriteByte((byte)tempChar);
			}


			// Store the unique ID given by the device.
			tempIdentifier = SystemInfo.deviceUniqueIdentifier;
			
			Debug.Log("Debug : GameStarter : unique identifier obtained.");
			
			// Always checking for empty string for the actual unique identifier.
			if(string.IsNullOrEmpty(tempIdentifier) == false)
			{
				for(int i = 0; i < tempIdentifier.Length; i++)
				{
					// Get letter.
					tempIdentifierByte = tempIdentifier[i];
					
					// Save file.
					tempFileWriter.WriteByte((byte)tempIdentifierByte);
				}
			}


			// End with padding.
			for(int j = 0; j < SECURITY_PADDING; j++)
			{
				// Random value.
				tempInteger = Random.Range(0, 16);

				// Conversion stage.
				if(tempInteger < 10)
				{
					// Numeral ASCII table.
					tempInteger += '0';
					tempChar = (char)tempInteger;
				}
				else
				{
					// It is now a value from 0 to 5.
					tempInteger = tempInteger - 10;

					// Going to convert to alphabet ASCII table.
					tempInteger += 'a';
					tempChar = (char)tempInteger;
				}

				// Save to file.
				tempFileWriter.WriteByte((byte)tempChar);
			}
		}
		catch(System.Exception)
		{
			Debug.Log("Debug : GameStarter : could not write to security file.");
		}
		finally
		{
			if(tempFileWriter != null)
			{
				tempFileWriter.Close();
			}
		}
	}
}
