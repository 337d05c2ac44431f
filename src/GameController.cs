/*
 * Persistent hub of the game: it survives scene loads, creates the shared interface, input,
 * camera, music and player objects once, and after each load scans tagged scene objects and wires
 * them back to itself. Interaction controllers open dialogues or mini-games here. Their closure
 * callbacks feed trigger codes into ReactToEventTrigger, which starts and finishes events kept in
 * per-trigger lines. Work that needs a black screen is recorded in darkEvent and finished by
 * Update once the fader reports completion. Progress is kept as character data plus mini-game and
 * world state arrays, saved to per-user binary files or sent as JSON to a server recorder.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

using UnityEngine.UI;

using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;



/// General Game Controller class :
/// Should remain every time.
/// Verifies every instantiation and stablishes relations.
public class GameController : MonoBehaviour
{
    /// <summary>
    /// Spawn pose used when the player is created, and as the fallback arrival pose when no active
    /// transport trigger is found in a new scene. The forward vector (0, 0, 1) faces world +Z.
    /// </summary>
    public const float PLAYER_CREATION_POSITION_X = 0.1f;
    public const float PLAYER_CREATION_POSITION_Y = 0.1f;
    public const float PLAYER_CREATION_POSITION_Z = 0.1f;
    public const float PLAYER_CREATION_FORWARD_X = 0f;
    public const float PLAYER_CREATION_FORWARD_Y = 0f;
    public const float PLAYER_CREATION_FORWARD_Z = 1f;


    /// <summary>
    /// Codes stored in darkEvent for work done while the screen is black. darkEvent is -1 when no
    /// such work is pending. Update switches on the literal values 0 to 3, so these numbers and
    /// that switch must change together.
    /// </summary>
    public const int SMALLEST_DARK_EVENT = 0;
    public const int DARK_EVENT_LOAD_SCENE = 0;             // Only-fader events (no need to record).
    public const int DARK_EVENT_REMOVE_OBJECT = 1;
    public const int DARK_EVENT_TRANSPORT_OBJECT = 2;
    public const int DARK_EVENT_TRANSFORM_OBJECT = 3;
    public const int BIGGEST_DARK_EVENT = 3;


    /// <summary>
    /// File names appended to userDataPath. EraseProgress and the save and load log lines spell the
    /// same names out again as literals.
    /// </summary>
    public const string FILE_NAME_MINIGAMES = "MiniGamesState.dat";
    public const string FILE_NAME_CHARACTER = "CharacterState.dat";
    public const string FILE_NAME_WORLD     = "WorldState.dat";


    public const float BGM_FADE_SPEED = 0.02f;              // 1 / 50 f -> 50 FPS.
    /// <summary>
    /// Volume targets handed to the music controller: full after an interaction or transformation
    /// ends, and lowered while a dialogue, a mini-game or a faded or music-lowered transformation
    /// is under way.
    /// </summary>
    public const float BGM_FULL_VOLUME = 1f;
    public const float BGM_LOWER_VOLUME = 0.3f;


    /// <summary>
    /// Allowed values for screenProportionCode. Awake clamps the inspector value into the range 0
    /// to 2 before storing it in screenProportionMode.
    /// </summary>
    public const int SMALLEST_SCREEN_PROPORTION_MODE = 0;
    public const int SCREEN_PROPORTION_MODE_SN = 0;
    public const int SCREEN_PROPORTION_MODE_TT = 1;
    public const int SCREEN_PROPORTION_MODE_PM = 2;
    public const int BIGGEST_SCREEN_PROPORTION_MODE = 2;



    // Pointers to all model objects :
    public GameObject       screenFaderModel = null;
    /// <summary>
    /// Prefabs instantiated by CreateEverlastingStructures, CreatePlayer or RequestLoadFromServer.
    /// A null model means that structure is never created, and every later use of it is skipped by
    /// null checks.
    /// </summary>
    public GameObject       balloonDialogueModel = null;
    public GameObject       balloonMenuModel = null;
    public GameObject       balloonInventoryModel = null;
    public GameObject       balloonInventoryReducedModel = null;  // balloonInventoryReducedModel :> balloonInventoryModel
    /// <summary>
    /// The input manager receives whatever dialogue balloon, menu balloon and item interface exist
    /// when it is created, which is why CreateEverlastingStructures builds those first.
    /// </summary>
    public GameObject       inputManagerModel = null;
    /// <summary>
    /// Instantiated only by CreatePlayer, which EnterWorld calls, so no player exists before
    /// EnterWorld runs.
    /// </summary>
    public GameObject       playerModel = null;
    public GameObject       itemInterfaceModel = null;
    public GameObject       musicControllerModel = null;
    /// <summary>
    /// Instantiated on the first RequestLoadFromServer call rather than at startup.
    /// </summary>
    public GameObject       serverRecorderModel = null;


    // Bank of global parameters :
    public int              screenProportionCode = SCREEN_PROPORTION_MODE_SN;


    // First scene parameters :
    public int              defaultFirstSceneIndex = 0;
    /// <summary>
    /// The scene build index and entrance code above are used by EnterWorld when no valid saved or
    /// override location applies. RequestTransportToScene also uses them when it is asked for an
    /// out-of-range scene.
    /// </summary>
    public int              defaultFirstEntranceCode = 0;


    // Bank of option state controllers :
    public bool             musicOn = false;
    /// <summary>
    /// musicOn decides whether the music controller is created at all. This flag picks the reduced
    /// inventory prefab over the full one in CreatePlayer.
    /// </summary>
    public bool             useReducedInventory = false;




    // To be found while building the scene.
    private GameObject[]    wayPointObjects = null;
    /// <summary>
    /// Way-point graph rebuilt for each scene. The arrays are parallel: index i in nodes (the
    /// ground-snapped position), wayPoints and wayPointObjects names the same point, and
    /// connections[i][j] means a link from i to j.
    /// </summary>
    private Vector3[]       nodes = null;
    private bool[][]        connections = null;
    private WayPoint[]      wayPoints = null;
    /// <summary>
    /// Built over nodes and connections only when both exist. BuildPath relies on that by checking
    /// those two arrays before using the path finder.
    /// </summary>
    private PathFinder      pathFinder = null;



    /// <summary>
    /// Persistent objects and their components follow. The object references also serve as the
    /// "already created" guards in CreateEverlastingStructures and CreatePlayer.
    /// </summary>
    private GameObject      screenFaderObject = null;
    private GameObject      balloonDialogueObject = null;
    private GameObject      balloonMenuObject = null;
    private GameObject      balloonInventoryObject = null;
    private GameObject      inputManagerObject = null;
    private GameObject      playerControllerObject = null;
    private GameObject      cameraMovementObject = null;
    private GameObject      propertyProviderObject = null;
    private GameObject      itemInterfaceObject = null;
    private GameObject      musicControllerObject = null;
    private GameObject      serverRecorderObject = null;



    /// <summary>
    /// Component references cached from the objects above. Each stays null when its object lacks
    /// the component, and callers check each one before use.
    /// </summary>
    private ScreenFader               screenFader = null;
    private BalloonDialogue           balloonDialogue = null;
    private BalloonMenu               balloonMenu = null;
    private BalloonInventory          balloonInventory = null;
    /// <summary>
    /// Interface of the running mini-game. It is handed to the input manager while the game is open
    /// and cleared on abort or closure.
    /// </summary>
    private MiniGameInterface         miniGameInterface = null;
    private InputManager              inputManager = null;
    private PlayerController          playerController = null;
    private CameraMovement            cameraMovement = null;
    /// <summary>
    /// Found on the scene properties provider on each load and handed to the camera when the player
    /// is placed.
    /// </summary>
    private CameraPropertySetProvider cameraPropertyProvider = null;
    private ItemTransactionInterface  itemInterface = null;
    private MusicController           musicController = null;
    private ServerRecorder            serverRecorder = null;


    // Process control variables :
    private int             playerDestinationSceneIndex = -1;
    private int             playerDestinationEntranceCode = -1;
    private Vector3         playerTransportedPosition;
    private Vector3         playerTransportedForward;

    /// <summary>
    /// The two request flags tell Update to watch the fader for the end of the current fade.
    /// darkEvent says what to do when the screen is fully black, or is -1 when nothing is pending.
    /// </summary>
    private bool            fadeOutRequested = false;
    private bool            fadeInRequested = false;
    private int             darkEvent = -1;




    // Game System parameters and pointers :
    private MiniGameController[]    miniGames = null;
    /// <summary>
    /// Mini-game currently open, or null. InitializeMiniGame sets it; abort and closure clear it.
    /// </summary>
    private MiniGameController      currentMiniGame = null;

    /// <summary>
    /// Rewarders found in the scene. Each one is offered the chance to reward after a mini-game
    /// completes.
    /// </summary>
    private MiniGameRewarder[]      miniGameRewarders = null;

    /// <summary>
    /// Saved states keyed by id: miniGameStates for mini-games, worldStates for events and
    /// transformations. Both are loaded before scene recognition, so the recognizers can restore
    /// state into freshly found controllers.
    /// </summary>
    private MiniGameSavedState[]    miniGameStates = null;
    private MiniGameSavedState[]    worldStates = null;


    // For the item-determination process to function, this should remain here.
    // The database may be needed from the point a database indexer becomes ready.
    private ItemDatabase            itemDatabase = null;




    // Controller group of each instantiable scene :
    private GameObject[]            cullableObjects = null;
    private GameObject[]            mechanismObjects = null;
    private GameObject[]            interactibleObjects = null;
    /// <summary>
    /// interactionControllers and movementControllers run parallel to interactibleObjects. An
    /// object's index here is the subject index that events and arrival messages use, so slots are
    /// nulled but never removed.
    /// </summary>
    private InteractionController[] interactionControllers = null;
    private MovementController[]    movementControllers = null;
    /// <summary>
    /// Controller whose dialogue or mini-game is in progress, together with the message id it used.
    /// The pair stops the same controller from re-opening the same message while it runs.
    /// </summary>
    private InteractionController   interactingController = null;
    private int                     currentMessageId = -1;

    /// <summary>
    /// Object the player was sent towards. When the player arrives, its interaction component
    /// begins the interaction.
    /// </summary>
    private GameObject              awaitingArrivalObject = null;
    private InteractionController   awaitingArrivalComponent = null;

    /// <summary>
    /// Branching result dropped by a closed mini-game. It is held until the interacting controller
    /// is advanced, then reset.
    /// </summary>
    private bool                    lastUseBranchingId = false;
    private int                     lastBranchingId = -1;

    // Mechanism/Transportation :
    private GameObject              objectToRemove = null;
    private GameObject              objectToTransport = null;
    private GameObject              objectToTransform = null;
    private Vector3                 objectTransportedPosition;
    private Vector3                 objectTransportedForward;
    /// <summary>
    /// Receives EndTransportation once the fade back in finishes, or at once when no fade is
    /// possible.
    /// </summary>
    private TransportationController transportingController = null;

    // Automatic transformation :
    private GameObject[]            transformableObjects = null;
    /// <summary>
    /// Requester whose transformation is pending. TransformObject consumes and clears it.
    /// </summary>
    private TransformationController transformingController = null;
    /// <summary>
    /// Set through SetCameraEvent. When true, finishing the transformation also removes the camera
    /// event.
    /// </summary>
    private bool                    transformingWithCamera = false;

    // Game flow control related to event triggering :
    private HashIDs                 hash;
    private GameObject[]            eventObjects = null;
    /// <summary>
    /// True only while the last player blockage was requested by an event. Any later
    /// SetPlayerBlockage call with eventRequest false clears it, and the event's finish then no
    /// longer releases the player.
    /// </summary>
    private bool                    eventBlockage = false;
    /// <summary>
    /// True while an event owns the camera, so only a finishing event that owns a camera removes
    /// it.
    /// </summary>
    private bool                    eventCamera = false;
    private EventController[][]     linedByTriggerEnd = null;       // Indexed by trigger code. Variable size.
    private EventController[][]     linedByTriggerStart = null;     // Indexed by trigger code. Variable size.

    // GUI elements :
    private LocalInterface          localInterface = null;

    // Music :
    private AudioClip               backgroundMusic = null;


    // Bank of global parameters :
    private int             screenProportionMode = 0;


    // Audio assistance :
    private AudioSource     assistanceAudioSource = null;
    private AudioClip       assistanceAudioClip = null;


    // Common elements :
    private float           commonCullingDistance = 0f;




    // State control variables :
    private string          userName = null;
    /// <summary>
    /// Save folder. EnterWorld sets it with a trailing "/" outside server mode.
    /// </summary>
    private string          userDataPath = null;

    /// <summary>
    /// Location written into the character save, updated after each scene load.
    /// </summary>
    private int             currentSceneIndex = -1;
    private int             currentEntranceCode = -1;


    /// <summary>
    /// Location and inventory read from a save file or from server JSON. They are staged here until
    /// LoadCharacterState applies the inventory and EnterWorld chooses the first scene.
    /// </summary>
    private int             loadedSceneIndex = -1;
    private int             loadedEntranceCode = -1;
    private int[]           loadedItemCodes = null;
    private int[]           loadedItemQuantities = null;



    /// <summary>
    /// loadRequestDelegate is the starter asked whether to accept a server load. jsonServerLoaded
    /// is the accepted reply, kept until LoadProgress parses it. serverMode routes saves and
    /// erasures to the server recorder instead of files.
    /// </summary>
    private GameStarter     loadRequestDelegate = null;
    private JSONObject      jsonServerLoaded = null;
    private bool            serverMode = false;



    /// <summary>
    /// Resets every piece of state, clamps the screen proportion mode, and marks this object to
    /// survive scene loads before building the persistent structures.
    /// </summary>
    private void Awake()
    {
        screenFader = null;
        screenFaderObject = null;

        balloonDialogue = null;
        balloonDialogueObject = null;

        balloonMenu = null;
        balloonMenuObject = null;

        balloonInventory = null;
        balloonInventoryObject = null;

        itemInterface = null;
        itemInterfaceObject = null;

        inputManager = null;
        inputManagerObject = null;

        playerController = null;
        playerControllerObject = null;

        cameraMovement = null;
        cameraMovementObject = null;

        cameraPropertyProvider = null;
        propertyProviderObject = null;

        musicController = null;
        musicControllerObject = null;

        serverRecorder = null;
        serverRecorderObject = null;

        miniGameInterface = null;


        playerDestinationSceneIndex = -1;
        playerDestinationEntranceCode = -1;

        playerTransportedPosition = new Vector3();
        playerTransportedForward = new Vector3();

        fadeOutRequested = false;
        fadeInRequested = false;
        darkEvent = -1;


        miniGames = null;
        currentMiniGame = null;

        miniGameRewarders = null;

        miniGameStates = null;
        worldStates = null;

        itemDatabase = null;

        currentMessageId = -1;

        awaitingArrivalObject = null;
        awaitingArrivalComponent = null;

        lastUseBranchingId = false;
        lastBranchingId = -1;

        objectToRemove = null;
        objectToTransport = null;
        objectToTransform = null;
        objectTransportedPosition = new Vector3();
        objectTransportedForward = new Vector3();
        transportingController = null;

        transformingWithCamera = false;

        // HashIDs is expected on the same object and is handed out through GetHashIDs.
        hash = GetComponent<HashIDs>();
        eventObjects = null;
        eventBlockage = false;
        eventCamera = false;
        linedByTriggerEnd = null;
        linedByTriggerStart = null;

        localInterface = null;

        backgroundMusic = null;


        // Limit proportion mode value.
        // 0 - screen not modified (16:9) ; 1 - letter-box (21:9) ; 2 - pillar-box (4:3).
        screenProportionMode = screenProportionCode;
        // Example: a code of 5 becomes 2, and a code of -1 becomes 0.
        if (screenProportionMode < SMALLEST_SCREEN_PROPORTION_MODE)  screenProportionMode = SMALLEST_SCREEN_PROPORTION_MODE;
        if (screenProportionMode > BIGGEST_SCREEN_PROPORTION_MODE)   screenProportionMode = BIGGEST_SCREEN_PROPORTION_MODE;


        // The AudioSource on this object plays the clips given to UseAssistanceAudio.
        assistanceAudioSource = gameObject.GetComponent<AudioSource>();
        assistanceAudioClip = null;


        commonCullingDistance = 0f;

        userName = null;
        userDataPath = null;

        currentSceneIndex = -1;
        currentEntranceCode = -1;

        loadedSceneIndex = -1;
        loadedEntranceCode = -1;
        loadedItemCodes = null;
        loadedItemQuantities = null;

        loadRequestDelegate = null;
        jsonServerLoaded = null;
        serverMode = false;



        // Keeps the controller alive across scene loads. Each structure created next is marked the
        // same way on its own.
        DontDestroyOnLoad(gameObject);
        CreateEverlastingStructures();
    }


    /// <summary>
    /// Creates each persistent structure only if it does not exist yet and its prefab is set, so
    /// repeated calls do no harm. An instance is kept across loads only if it carries the expected
    /// component; otherwise the object reference is set, but the component stays null and the
    /// object is not preserved.
    /// </summary>
    private void CreateEverlastingStructures()
    {
        int                 nEntries = 0;


        if (screenFaderObject == null && screenFaderModel != null)
        {
            screenFaderObject = Instantiate(screenFaderModel, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;

            if (screenFaderObject != null)
            {
                screenFader = screenFaderObject.GetComponent<ScreenFader>();

                if (screenFader != null)
                {
                    DontDestroyOnLoad(screenFaderObject);
                }
            }
        }


        // The dialogue balloon gets a back reference to this controller before it is kept across
        // loads.
        if (balloonDialogueObject == null && balloonDialogueModel != null)
        {
            balloonDialogueObject = Instantiate(balloonDialogueModel, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;

            if (balloonDialogueObject != null)
            {
                balloonDialogue = balloonDialogueObject.GetComponent<BalloonDialogue>();

                if (balloonDialogue != null)
                {
                    balloonDialogue.SetGameController(this);

                    DontDestroyOnLoad(balloonDialogueObject);
                }
            }
        }


        if (balloonMenuObject == null && balloonMenuModel != null)
        {
            balloonMenuObject = Instantiate(balloonMenuModel, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;

            if (balloonMenuObject != null)
            {
                balloonMenu = balloonMenuObject.GetComponent<BalloonMenu>();

                if (balloonMenu != null)
                {
                    DontDestroyOnLoad(balloonMenuObject);
                }
            }
        }


        if (itemInterfaceObject == null && itemInterfaceModel != null)
        {
            itemInterfaceObject = Instantiate(itemInterfaceModel, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;

            if (itemInterfaceObject != null)
            {
                itemInterface = itemInterfaceObject.GetComponent<ItemTransactionInterface>();

                if (itemInterface != null)
                {
                    DontDestroyOnLoad(itemInterfaceObject);
                }
            }
        }


        // Created after the dialogue balloon, menu balloon and item interface so it can be handed
        // them. Any of those still null is passed as null.
        if (inputManagerObject == null && inputManagerModel != null)
        {
            inputManagerObject = Instantiate(inputManagerModel, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;

            if (inputManagerObject != null)
            {
                inputManager = inputManagerObject.GetComponent<InputManager>();

                if (inputManager != null)
                {
                    inputManager.SetBalloonDialogue(balloonDialogue);
                    inputManager.SetBalloonMenu(balloonMenu);
                    inputManager.SetItemTransactionInterface(itemInterface);

                    DontDestroyOnLoad(inputManagerObject);
                }
            }
        }


        // The camera is not instantiated. The object tagged MainCamera in the current scene is
        // adopted and kept across loads.
        if (cameraMovementObject == null)
        {
            cameraMovementObject = GameObject.FindGameObjectWithTag("MainCamera");

            if (cameraMovementObject != null)
            {
                cameraMovement = cameraMovementObject.GetComponent<CameraMovement>();

                if (cameraMovement != null)
                {
                    DontDestroyOnLoad(cameraMovementObject);
                }
            }
        }


        // Created only when musicOn is set. Every music call elsewhere checks for null, so with
        // music off the game runs silent.
        if (musicControllerObject == null && musicControllerModel != null && musicOn == true)
        {
            musicControllerObject = Instantiate(musicControllerModel, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;

            if (musicControllerObject != null)
            {
                musicController = musicControllerObject.GetComponent<MusicController>();

                if (musicController != null)
                {
                    DontDestroyOnLoad(musicControllerObject);
                }
            }
        }



        // Called only so that the shared text database instance exists; the result is discarded.
        TextDatabase.GetInstance();

        if (itemDatabase == null)
        {
            itemDatabase = new ItemDatabase();
        }


        // Eight lines per table, so trigger codes 0 to 7 can be lined. LineEventByTrigger ignores
        // any code outside that range.
        if (linedByTriggerEnd == null)
        {
            nEntries = 8;

            linedByTriggerEnd = new EventController[nEntries][];

            for (int iE = 0; iE < nEntries; iE++)
            {
                linedByTriggerEnd[iE] = null;
            }
        }

        if (linedByTriggerStart == null)
        {
            nEntries = 8;

            linedByTriggerStart = new EventController[nEntries][];

            for (int iE = 0; iE < nEntries; iE++)
            {
                linedByTriggerStart[iE] = null;
            }
        }
    }


    // To be called from OnLevelWasLoaded(), for the first time and after a new scene is loaded.
    private void RecognizeSceneElements()
    {
        AudioClipProvider       audioProvider = null;



        // Each group is cleared before being rescanned, because references from the previous scene
        // point to destroyed objects. The order matters: cullables come before interactibles
        // (cullable objects with an interaction controller are merged in), interactibles before
        // mini-games (their mini-games are collected), and events last, because triggering may
        // read movement controllers.
        wayPointObjects = null;
        nodes = null;
        connections = null;
        wayPoints = null;
        pathFinder = null;

        RecognizeWayPoints();
        // The graph needs both arrays. With no way points, pathFinder stays null and BuildPath
        // returns null.
        if (nodes != null && connections != null)
        {
            pathFinder = new PathFinder(nodes, connections, null);
        }



        cameraPropertyProvider = null;
        commonCullingDistance = 0f;
        localInterface = null;
        backgroundMusic = null;
        propertyProviderObject = null;

        // One object tagged ScenePropertiesProvider carries the scene's camera settings, local
        // interface and background music. With none, the culling distance stays 0 and no music is
        // configured.
        propertyProviderObject = GameObject.FindGameObjectWithTag("ScenePropertiesProvider");
        
        if (propertyProviderObject != null)
        {
            cameraPropertyProvider = propertyProviderObject.GetComponent<CameraPropertySetProvider>();
            if (cameraPropertyProvider != null)
            {
                commonCullingDistance = cameraPropertyProvider.commonCullingDistance;
            }


            localInterface = propertyProviderObject.GetComponent<LocalInterface>();
            if (localInterface != null)
            {
                // The player controller is passed in, so the player must already exist. EnterWorld
                // creates it before the first scene load.
                localInterface.Create();
                localInterface.SetPlayer(playerController);
                localInterface.EvaluateConditions();
            }


            audioProvider = propertyProviderObject.GetComponent<AudioClipProvider>();
            if (audioProvider != null)
            {
                backgroundMusic = audioProvider.audioClip;
                if (backgroundMusic != null && musicController != null)
                {
                    // Fades in and out at BGM_FADE_SPEED per step, between silence and full
                    // volume.
                    musicController.Configure(backgroundMusic, BGM_FADE_SPEED, /* minimum vol */0f,
                                              BGM_FADE_SPEED, /* maximum vol */BGM_FULL_VOLUME);
                }
            }
        }



        cullableObjects = null;

        RecognizeCullableObjects();



        mechanismObjects = null;

        RecognizeMechanismObjects();



        transformableObjects = null;
        transformingController = null;

        RecognizeTransformableObjects();



        interactibleObjects = null;
        interactionControllers = null;
        movementControllers = null;
        interactingController = null;

        RecognizeInteractibleObjects();



        miniGames = null;
        currentMiniGame = null;
        miniGameRewarders = null;

        RecognizeMiniGames();



        eventObjects = null;
        // Lines are emptied for each scene, but the outer arrays are kept, so the trigger-code
        // range set in CreateEverlastingStructures persists.
        if (linedByTriggerEnd != null)
        {
            for (int iTrigCode = 0; iTrigCode < linedByTriggerEnd.Length; iTrigCode++)
            {
                linedByTriggerEnd[iTrigCode] = null;
            }
        }
        if (linedByTriggerStart != null)
        {
            for (int iTrigCode = 0; iTrigCode < linedByTriggerStart.Length; iTrigCode++)
            {
                linedByTriggerStart[iTrigCode] = null;
            }
        }


        RecognizeEvents();
    }

    /// <summary>
    /// Builds the way-point graph from objects tagged WayPoint. Example: with points A, B and C,
    /// where A lists B and C lists A, connections[A][B] and connections[C][A] are true but [B][A]
    /// is not. Links are therefore one-way unless both points list each other.
    /// </summary>
    private void RecognizeWayPoints()
    {
        GameObject[]            foundObjects = null;
        GameObject              targetObject;
        int                     nFoundPoints = 0;
        bool[]                  connectionRow;
        int                     newArrayLength = -1;
        GameObject[]            connectedObjects;
        GameObject              iConnectedObject;
        RaycastHit              hit;


        foundObjects = GameObject.FindGameObjectsWithTag("WayPoint");

        if (foundObjects != null)
        {
            // Count them.
            for (int iObject = 0; iObject < foundObjects.Length; iObject++)
            {
                if (foundObjects[iObject] != null)
                {
                    nFoundPoints++;
                }
            }
            // With no way points found, all four arrays stay null.
            if (nFoundPoints > 0)
            {
                wayPointObjects = new GameObject[nFoundPoints];
                nodes = new Vector3[nFoundPoints];
                connections = new bool[nFoundPoints][];
                wayPoints = new WayPoint[nFoundPoints];

                for (int iArray = 0; iArray < nFoundPoints; iArray++)
                {
                    connectionRow = new bool[nFoundPoints];
                    for (int jArray = 0; jArray < nFoundPoints; jArray++)
                    {
                        connectionRow[jArray] = false;
                    }
                    connections[iArray] = connectionRow;
                }


                // First set wayPointObjects and nodes.
                for (int iObject = 0; iObject < foundObjects.Length; iObject++)
                {
                    targetObject = foundObjects[iObject];

                    if (targetObject != null)
                    {
                        // newArrayLength starts at -1 and is incremented before use, which makes
                        // it the write index for non-null objects only.
                        newArrayLength++;

                        wayPointObjects[newArrayLength] = targetObject;
                        nodes[newArrayLength] = targetObject.transform.position;
                        wayPoints[newArrayLength] = targetObject.GetComponent<WayPoint>();
                    }
                }


                // Adjust positions to the ground.
                for (int iArray = 0; iArray < wayPoints.Length; iArray++)
                {
                    // A node moves to the first surface hit by a ray cast straight down from its
                    // object. If nothing is hit, the object's own position is kept.
                    if (Physics.Raycast(nodes[iArray], Vector3.down, out hit))
                    {
                        nodes[iArray] = hit.point;
                    }
                }


                // Then set connections.
                for (int iArray = 0; iArray < wayPoints.Length; iArray++)
                {
                    // A point without a WayPoint component has no outgoing links. A listed target
                    // that is not one of the tagged way points is ignored.
                    if (wayPoints[iArray] != null)
                    {
                        connectedObjects = wayPoints[iArray].connectedPoints;

                        if (connectedObjects != null)
                        {
                            for (int iC = 0; iC < connectedObjects.Length; iC++)
                            {
                                iConnectedObject = connectedObjects[iC];

                                if (iConnectedObject != null)
                                {
                                    for (int iJ = 0; iJ < wayPointObjects.Length; iJ++)
                                    {
                                        if (iConnectedObject == wayPointObjects[iJ])
                                        {
                                            connections[iArray][iJ] = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    // This function returns indexes relative to the game controller's own sets.
    // If an entry is not found, its index is set to -1.
    // Returns null in case of an error.
    public int[] GetWayPointCorrespondingIndexes(GameObject[] wayPointSubset)
    {
        // Example: subset [B, X, null] against wayPointObjects [A, B] gives [1, -1, -1]. The
        // result array is made on the first pass through the loop, so an empty subset returns null
        // just like a null input.
        int[]                   foundIndexes = null;
        int                     foundIndex = -1;
        GameObject              targetObject = null;


        if (wayPointSubset != null && wayPointObjects != null)
        {
            for (int iSubset = 0; iSubset < wayPointSubset.Length; iSubset++)
            {
                if (foundIndexes == null)
                {
                    foundIndexes = new int[wayPointSubset.Length];
                }


                targetObject = wayPointSubset[iSubset];
                foundIndex = -1;
                if (targetObject != null)
                {
                    for (int iWP = 0; iWP < wayPointObjects.Length; iWP++)
                    {
                        if (targetObject == wayPointObjects[iWP])
                        {
                            foundIndex = iWP;
                            break;
                        }
                    }
                }


                foundIndexes[iSubset] = foundIndex;
            }
        }


        return foundIndexes;
    }

    /// <summary>
    /// Gives each distance culler a reference object: the player when the culler asks for the
    /// avatar and a player exists, otherwise the main camera. Each culler also receives the scene's
    /// common culling distance, read just before in RecognizeSceneElements.
    /// </summary>
    private void RecognizeCullableObjects()
    {
        GameObject                  targetObject;
        DistanceCullingController   distanceCuller = null;

		cullableObjects = GameObject.FindGameObjectsWithTag("DistanceCullingController");

		if (cullableObjects != null)
		{
		    // Instantiate and initialize controllers.
			for (int iObject = 0; iObject < cullableObjects.Length; iObject++)
			{
				targetObject = cullableObjects[iObject];
				if (targetObject != null)
				{
                    distanceCuller = targetObject.GetComponent<DistanceCullingController>();
				    if (distanceCuller != null)
				    {
				        if (distanceCuller.fromAvatar && playerControllerObject != null)
				        {
				            distanceCuller.SetReferenceObject(playerControllerObject);
				        }
				        else
				        {
				            distanceCuller.SetReferenceObject(cameraMovementObject);
				        }

				        distanceCuller.SetCommonCullingDistance(commonCullingDistance);
				    }
				}
			}
		}
    }

    /// <summary>
    /// Hands this controller to every mechanism controller found in the scene.
    /// </summary>
    private void RecognizeMechanismObjects()
    {
        GameObject              targetObject;
        MechanismController     mechanismController = null;

		mechanismObjects = GameObject.FindGameObjectsWithTag("MechanismController");

		if (mechanismObjects != null)
		{
		    // Instantiate and initialize controllers.
			for (int iObject = 0; iObject < mechanismObjects.Length; iObject++)
			{
				targetObject = mechanismObjects[iObject];
				if (targetObject != null)
				{
                    mechanismController = targetObject.GetComponent<MechanismController>();
				    if (mechanismController != null)
				    {
                        mechanismController.SetGameController(this);
				    }
				}
			}
		}
    }

    /// <summary>
    /// Hands this controller to each transformation controller. For those that save state, it
    /// restores the first world state whose id equals the controller's eventId.
    /// </summary>
    private void RecognizeTransformableObjects()
    {
        GameObject              targetObject;
        TransformationController  transformController = null;
        MiniGameSavedState      state = null;


		transformableObjects = GameObject.FindGameObjectsWithTag("TransformationController");


		if (transformableObjects != null)
		{
		    // Instantiate and initialize controllers.
			for (int iObject = 0; iObject < transformableObjects.Length; iObject++)
			{
				targetObject = transformableObjects[iObject];
				if (targetObject != null)
				{
                    transformController = targetObject.GetComponent<TransformationController>();

				    if (transformController != null)
				    {
                        transformController.SetGameController(this);

                        if (transformController.savesState == true && worldStates != null)
                        {
                            for (int iWState = 0; iWState < worldStates.Length; iWState++)
                            {
                                state = worldStates[iWState];
                                if (state != null)
                                {
                                    if (state.id == transformController.eventId)
                                    {
                                        transformController.LoadState(state);
                                        break;
                                    }
                                }
                            }
                        }
				    }
				}
			}
		}
    }

    /// <summary>
    /// Collects interactible objects, tagged ones first and then cullable objects carrying an
    /// interaction controller appended after them, and fills the parallel controller arrays.
    /// </summary>
    private void RecognizeInteractibleObjects()
    {
        int                     nObjects = 0;
        GameObject              targetObject;
        InteractionController   iInterController = null;
        MovementController      iMoveController = null;
        GameObject[]            cullableInteractibles = null;
        GameObject[]            mergedObjects = null;
        int                     nNormal = 0;
        int                     nCullable = 0;


        interactibleObjects = GameObject.FindGameObjectsWithTag("InteractionController");
        if (interactibleObjects != null)
        {
            nNormal = interactibleObjects.Length;
        }

        // Relies on cullableObjects having already been scanned for this scene.
        cullableInteractibles = RecognizeInteractibleCullableObjects();
        if (cullableInteractibles != null)
        {
            nCullable = cullableInteractibles.Length;


            // Merge both sets :


            mergedObjects = new GameObject[nNormal + nCullable];

            for (int iObject = 0; iObject < nNormal; iObject++)
            {
                mergedObjects[iObject] = interactibleObjects[iObject];
            }
            for (int iObject = 0; iObject < nCullable; iObject++)
            {
                mergedObjects[nNormal + iObject] = cullableInteractibles[iObject];
            }

            interactibleObjects = mergedObjects;
        }


        if (interactibleObjects != null)
        {
            nObjects = interactibleObjects.Length;
            // An empty result leaves all three arrays null instead of zero-length.
            if (nObjects > 0)
            {
                interactionControllers = new InteractionController[nObjects];
                movementControllers = new MovementController[nObjects];
            }
            else
            {
                interactibleObjects = null;
            }



            // Instantiate and initialize controllers.
            for (int iO = 0; iO < nObjects; iO++)
            {
                interactionControllers[iO] = null;
                movementControllers[iO] = null;

                targetObject = interactibleObjects[iO];
                if (targetObject != null)
                {
                    iInterController = targetObject.GetComponent<InteractionController>();
                    iMoveController = targetObject.GetComponent<MovementController>();

                    if (iInterController != null)
                    {
                        // The index passed is the object's slot, which later serves as its subject
                        // index in event triggers.
                        iInterController.SetGameController(this, iO);
                        // An object that should not exist is destroyed. Its slot is only nulled,
                        // so the indexes of the other objects stay valid.
                        if (iInterController.ShouldExist() == false)
                        {
                            iInterController = null;
                            targetObject = null;

                            Destroy(interactibleObjects[iO]);
                            interactibleObjects[iO] = null;
                        }
                        else
                        {
                            interactionControllers[iO] = iInterController;
                            movementControllers[iO] = iMoveController;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the cullable objects that carry an interaction controller, in cullable order, or
    /// null if there are none. The array is rebuilt one element larger on each match, copying the
    /// previous contents.
    /// </summary>
    private GameObject[] RecognizeInteractibleCullableObjects()
    {
        GameObject       objectSource = null;
        GameObject[]     csetSource = null;
        GameObject[]     csetDestiny = null;
        InteractionController   intCont = null;
        int              nAddedObjects = 0;


        if (cullableObjects != null)
        {
            for (int iCull = 0; iCull < cullableObjects.Length; iCull++)
            {
                objectSource = cullableObjects[iCull];
                if (objectSource != null)
                {
                    intCont = objectSource.GetComponent<InteractionController>();
                    if (intCont != null)
                    {
                        nAddedObjects++;
                        csetDestiny = new GameObject[nAddedObjects];

                        if (csetSource != null)
                        {
                            for (int iSor = 0; iSor < nAddedObjects - 1; iSor++)
                            {
                                csetDestiny[iSor] = csetSource[iSor];
                            }
                        }
                        csetDestiny[nAddedObjects - 1] = objectSource;

                        csetSource = csetDestiny;
                    }
                }
            }
        }


        return csetSource;
    }

    /// <summary>
    /// Gathers mini-games from two sources: objects tagged MiniGameController, then those owned by
    /// interaction controllers, in controller order. Example: two tagged games plus controllers
    /// owning one and two games give a five-slot array, with the tagged ones at 0 and 1. Each game
    /// is initialized and given its saved state by id, and finally one that starts with the scene
    /// is opened.
    /// </summary>
    private void RecognizeMiniGames()
    {
        GameObject[]            foundMiniGameObjects = null;
        GameObject[]            foundRewarderObjects = null;
        GameObject              targetObject;
        MiniGameController[]    foundMiniGames = null;
        MiniGameController[]    interControllerGames = null;
        MiniGameController[]    accumulatedMiniGames = null;
        MiniGameController[]    accumulatingSet = null;
        MiniGameController      targetMiniGame = null;
        MiniGameSavedState      state = null;
        MiniGameRewarder        rewarder = null;
        InteractionController   interController = null;
        int                     nFoundMiniGameObjects = 0;
        int                     nFoundInteractibleObjects = 0;


        // Find mini-game objects directly in the scene.
        foundMiniGameObjects = GameObject.FindGameObjectsWithTag("MiniGameController");
        if (foundMiniGameObjects != null)
        {
            foundMiniGames = new MiniGameController[foundMiniGameObjects.Length];

            for (int iObject = 0; iObject < foundMiniGameObjects.Length; iObject++)
            {
                targetObject = foundMiniGameObjects[iObject];
                if (targetObject != null)
                {
                    targetMiniGame = targetObject.GetComponent<MiniGameController>();
                    foundMiniGames[iObject] = targetMiniGame;
                }
                else
                {
                    foundMiniGames[iObject] = null;
                }
            }
        }

        // Find mini-games that belong to the interactible objects.
        if (interactionControllers != null)
        { 
            for (int iControl = 0; iControl < interactionControllers.Length; iControl++)
            {
                interController = interactionControllers[iControl];

                if (interController != null)
                {
                    interControllerGames = interController.GetMiniGames();
                    if (interControllerGames != null)
                    {
                        // The first owning controller's games are copied. Later ones grow the
                        // accumulated array by concatenation.
                        if (accumulatedMiniGames == null)
                        {
                            accumulatedMiniGames = new MiniGameController[interControllerGames.Length];

                            // Just copy.
                            for (int iMini = 0; iMini < interControllerGames.Length; iMini++)
                            {
                                targetMiniGame = interControllerGames[iMini];
                                accumulatedMiniGames[iMini] = targetMiniGame;
                            }
                        }
                        else
                        {
                            accumulatingSet = new MiniGameController[accumulatedMiniGames.Length + interControllerGames.Length];

                            // Just copy.
                            for (int iMini = 0; iMini < accumulatedMiniGames.Length; iMini++)
                            {
                                accumulatingSet[iMini] = accumulatedMiniGames[iMini];
                            }
                            for (int iMini = 0; iMini < interControllerGames.Length; iMini++)
                            {
                                targetMiniGame = interControllerGames[iMini];
                                accumulatingSet[iMini + accumulatedMiniGames.Length] = targetMiniGame;
                            }

                            accumulatedMiniGames = accumulatingSet;
                            accumulatingSet = null;
                        }
                    }
                }
            }
        }

        // Tagged games fill the front of miniGames and interaction-owned games follow.
        // nFoundInteractibleObjects is the offset where the latter begin.
        if (foundMiniGames != null)
        {
            nFoundMiniGameObjects = foundMiniGames.Length;
        }
        if (accumulatedMiniGames != null)
        {
            nFoundMiniGameObjects += accumulatedMiniGames.Length;
        }

        // Merge both sets and instantiate and initialize mini-game objects.
        if (nFoundMiniGameObjects > 0)
        {
            miniGames = new MiniGameController[nFoundMiniGameObjects];


            if (foundMiniGames != null)
            {
                for (int iMini = 0; iMini < foundMiniGames.Length; iMini++)
                {
                    miniGames[iMini] = foundMiniGames[iMini];
                }
                nFoundInteractibleObjects = foundMiniGames.Length;
            }
            if (accumulatedMiniGames != null)
            {
                for (int iMini = 0; iMini < accumulatedMiniGames.Length; iMini++)
                {
                    miniGames[iMini + nFoundInteractibleObjects] = accumulatedMiniGames[iMini];
                }
            }



            // Initialize mini-games.
            for (int iMini = 0; iMini < miniGames.Length; iMini++)
            {
                targetMiniGame = miniGames[iMini];

                if (targetMiniGame != null)
                {
                    targetMiniGame.SetGameController(this);
                    // Permission to initialize starts as the mini-game's allowedWithScene flag.
                    targetMiniGame.SetInitializationPermission(targetMiniGame.allowedWithScene);

                    // The first saved state with the same id is loaded into the game.
                    if (targetMiniGame.savesState == true && miniGameStates != null)
                    {
                        for (int iMState = 0; iMState < miniGameStates.Length; iMState++)
                        {
                            state = miniGameStates[iMState];
                            if (state != null)
                            {
                                if (state.id == targetMiniGame.id)
                                {
                                    targetMiniGame.LoadState(state);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }



		// Rewarders get the player and this controller. A tagged object without the component
		// leaves its slot null.
		foundRewarderObjects = GameObject.FindGameObjectsWithTag("MiniGameRewarder");
		if (foundRewarderObjects != null)
		{
		    miniGameRewarders = new MiniGameRewarder[foundRewarderObjects.Length];

			for (int iObject = 0; iObject < foundRewarderObjects.Length; iObject++)
			{
				targetObject = foundRewarderObjects[iObject];

				if (targetObject != null)
				{
                    rewarder = targetObject.GetComponent<MiniGameRewarder>();
				    miniGameRewarders[iObject] = rewarder;

				    if (rewarder != null)
				    {
				        rewarder.SetPlayerController(playerController);
				        rewarder.SetGameController(this);
				    }
				}
				else
				{
				    miniGameRewarders[iObject] = null;
				}
			}
		}


        // Opens the first allowed mini-game flagged to start with the scene, if any, blocking
        // interactions but not targeting. The -1 message id and null provider mean no interaction
        // controller owns it.
        InitializeMiniGame(-1, null, false, true, true);
    }

    /// <summary>
    /// Prepares every tagged event. It restores saved state by eventId; for an unfinished event
    /// allowed with the scene, it allows the event, lines it by its end trigger and tries to start
    /// it with the "being allowed" trigger. An event that starts runs at once and may also finish
    /// immediately on "being executed", saving its state. One that does not start is taken off its
    /// end line and lined by its start trigger, to wait for ReactToEventTrigger.
    /// </summary>
    private void RecognizeEvents()
    {
        GameObject          targetObject;
        EventController     eventController = null;
        MiniGameSavedState  state = null;


        eventObjects = GameObject.FindGameObjectsWithTag("EventController");
        if (eventObjects != null)
        {
            for (int iObject = 0; iObject < eventObjects.Length; iObject++)
            {
                targetObject = eventObjects[iObject];

                if (targetObject != null)
                {
                    eventController = targetObject.GetComponent<EventController>();

                    if (eventController != null)
                    {
                        eventController.SetGameController(this);

                        if (eventController.savesState == true && worldStates != null)
                        {
                            for (int iWState = 0; iWState < worldStates.Length; iWState++)
                            {
                                state = worldStates[iWState];
                                if (state != null)
                                {
                                    if (state.id == eventController.eventId)
                                    {
                                        eventController.LoadState(state);
                                        break;
                                    }
                                }
                            }
                        }



                        if (eventController.CurrentlyFinished() == false)
                        {
                            if (eventController.allowedWithScene == true)     // Allow is only set by start and conclusion events.
                            {
                                Debug.Log("Debug : GameController : event " + iObject + " allowed at recognition.");

                                eventController.Allow();

                                // Blocks both targeting and interaction, and marks the blockage as
                                // event-owned.
                                if (eventController.allowingEffectFullBlock == true)
                                {
                                    SetPlayerBlockage(true, true, true);
                                }



                                LineEventByTrigger(true, eventController); // Done only once for each event.



                                // Succeeds only if the event's start trigger code is "being
                                // allowed"; any other start code falls to the else branch.
                                if (TryToTriggerEvent(false, eventController, EventController.EVENT_TRIGGER_BEING_ALLOWED, -1) == true)
                                {
                                    Debug.Log("Debug : GameController : event " + iObject + " triggered at recognition.");

                                    RunEvent(eventController);



                                    // Start events can finish instantly.
                                    if (TryToTriggerEvent(true, eventController, EventController.EVENT_TRIGGER_BEING_EXECUTED, -1) == true)
                                    {
                                        RemoveFromTriggerLine(true, eventController);

                                        if (eventController.savesState == true)
                                        {
                                            state = eventController.GetState();
                                            if (state != null)
                                            {
                                                // The world state array is updated and then saved as
                                                // a whole, to a file or to the server depending on
                                                // serverMode.
                                                UpdateWorldStates(state);
                                                
                                                if (worldStates != null)
                                                {
                                                    for (int iWState = 0; iWState < worldStates.Length; iWState++)
                                                    {
                                                        worldStates[iWState].PrintDebug();
                                                    }
                                                }

                                                SaveWorldStates();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    Debug.Log("Debug : GameController : event " + iObject + " not triggered at recognition.");

                                    // Leaves a null hole in the end line. The event joins an end
                                    // line again only when it starts.
                                    RemoveFromTriggerLine(true, eventController);     // Burn.

                                    LineEventByTrigger(false, eventController);
                                }
                            }
                            else
                            {
                                Debug.Log("Debug : GameController : event " + iObject + " not allowed at recognition.");
                            }
                        }
                        else
                        {
                            Debug.Log("Debug : GameController : event " + iObject + " finished at recognition.");
                        }
                    }
                }
            }
        }
    }

    // Tells the event how to find itself and line it by the specified trigger.
    private void LineEventByTrigger(bool byEndTrigger, EventController eventController)
    {
        EventController[][]       eventLine = null;
        int                       trigCode = -1;
        EventController[]         targetLine = null;
        EventController[]         newLine = null;
        int                       newLineLength = 0;


        if (eventController != null)
        {
            if (byEndTrigger == true)
            {
                eventLine = linedByTriggerEnd;
                trigCode = eventController.endTriggerCode;
            }
            else
            {
                eventLine = linedByTriggerStart;
                trigCode = eventController.startTriggerCode;
            }

            // Codes below 0, or at least the table length of 8, are not lined. Appending copies
            // the line into an array one element longer: a line holding [e1, null] becomes [e1,
            // null, e2]. Holes left by removals are never compacted.
            if (eventLine != null && trigCode > -1 && eventLine.Length > trigCode)
            {
                targetLine = eventLine[trigCode];

                if (targetLine != null)
                {
                    newLineLength = targetLine.Length + 1;
                    newLine = new EventController[newLineLength];

                    for (int iE = 0; iE < newLineLength - 1; iE++)
                    {
                        newLine[iE] = targetLine[iE];
                    }
                    newLine[newLineLength - 1] = eventController;
                }
                else
                {
                    newLine = new EventController[1];
                    newLine[0] = eventController;
                }


                eventLine[trigCode] = newLine;
            }
        }
    }

    // Must avoid it from aquering new triggers from the same trigger code again.
    private void RemoveFromTriggerLine(bool byEndTrigger, EventController eventController)
    {
        EventController[][]       eventLine = null;
        int                       trigCode = -1;
        EventController[]         targetLine = null;
        EventController           targetEvent = null;


        if (eventController != null)
        {
            if (byEndTrigger == true)
            {
                eventLine = linedByTriggerEnd;
                trigCode = eventController.endTriggerCode;
            }
            else
            {
                eventLine = linedByTriggerStart;
                trigCode = eventController.startTriggerCode;
            }

            if (eventLine != null && trigCode > -1 && eventLine.Length > trigCode)
            {
                targetLine = eventLine[trigCode];

                if (targetLine != null)
                {
                    // Every slot equal to the event is nulled and the array keeps its length.
                    // TryToTriggerEvent returns false for null, so holes are skipped when triggers
                    // are processed.
                    for(int iE = 0; iE < targetLine.Length; iE++)
                    {
                        targetEvent = targetLine[iE];
                        if (targetEvent != null)
                        {
                            if (targetEvent == eventController)
                            {
                                targetLine[iE] = null;
                            }
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Decides whether a reported trigger starts (byEndTrigger false) or finishes (true) the event,
    /// and applies it if so. It returns false for a null event, for an already triggered event on a
    /// start, for an already finished event on an end, or when the event's code differs from the
    /// happened code. Otherwise the code-specific condition decides; success triggers or finishes
    /// the event and applies or releases blockage and the event camera.
    /// </summary>
    private bool TryToTriggerEvent(bool byEndTrigger, EventController eventController, int happenedTriggerCode, int triggerRelated)
    {
        int              eventTriggerCode;
        bool             mayStartEvent = false;
        int              targetMoveIndex = -1;
        MovementController targetMoveController = null;
        int              triggerId = -1;


        if (eventController != null)
        {
            // Verify trigger values.
            if (byEndTrigger == true)
            {
                if (eventController.CurrentlyFinished() == true)
                {
                    return false;
                }

                eventTriggerCode = eventController.endTriggerCode;
                triggerId = eventController.endTriggerId;
            }
            else
            {
                if (eventController.CurrentlyTriggered() == true)
                {
                    return false;
                }

                eventTriggerCode = eventController.startTriggerCode;
                triggerId = eventController.startTriggerId;
            }



            if (eventTriggerCode != happenedTriggerCode)
            {
                return false;
            }



            // Verify that triggering condition is met.
            switch(eventTriggerCode)
            {
                // Once allowed.
                case EventController.EVENT_TRIGGER_BEING_ALLOWED:
                    mayStartEvent = eventController.CurrentlyAllowed();
                    break;

                // Once triggered.
                case EventController.EVENT_TRIGGER_BEING_EXECUTED:
                    mayStartEvent = eventController.CurrentlyTriggered();
                    break;

                // Subject arrival.
                case EventController.EVENT_TRIGGER_POSITION_REACHED:
                    // Arrival compares the event's subject index with the reported one;
                    // ReactToSubjectArrival reports -1 for the player.
                    mayStartEvent = (eventController.subjectIndex == triggerRelated);
                    break;

                // Subject standing on solid ground.
                case EventController.EVENT_TRIGGER_SUBJECT_ON_GROUND:
                    // For ground checks, the player is asked when both the subject and the
                    // reported index are -1. Otherwise the movement controller at the subject
                    // index is asked, but only when the reported index matches it.
                    targetMoveIndex = eventController.subjectIndex;

                    // When subject == player and message is generic :
                    if (targetMoveIndex == -1 && triggerRelated == -1)
                    {
                        if (playerController != null && playerController.StandingOnGround() == true)
                        {
                            mayStartEvent = true;
                        }
                    }
                    else
                    {
                        // When subject == others :
                        if (targetMoveIndex > -1 && triggerRelated == targetMoveIndex)
                        {
                            if (movementControllers != null)
                            {
                                if (movementControllers.Length > targetMoveIndex)
                                {
                                    targetMoveController = movementControllers[targetMoveIndex];
                                    if (targetMoveController != null)
                                    {
                                        if (targetMoveController.StandingOnGround() == true)
                                        {
                                            mayStartEvent = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;

                // Dialogue conclusion.
                case EventController.EVENT_TRIGGER_DIALOGUE_CLOSURE:
                    // Dialogue and mini-game triggers compare the event's trigger id with the
                    // message id of the dialogue or mini-game that closed.
                    mayStartEvent = (triggerId == triggerRelated);
                    break;

                // Mini-game closure.
                case EventController.EVENT_TRIGGER_MINIGAME_CLOSURE:
                    mayStartEvent = (triggerId == triggerRelated);
                    break;

                // Mini-game completion.
                case EventController.EVENT_TRIGGER_MINIGAME_COMPLETION:
                    mayStartEvent = (triggerId == triggerRelated);
                    break;

                // Mini-game failure.
                case EventController.EVENT_TRIGGER_MINIGAME_FAILURE:
                    mayStartEvent = (triggerId == triggerRelated);
                    break;

                default:
                    break;
            }

            if (mayStartEvent == true)
            {
                if (byEndTrigger == true)
                {
                    eventController.Finish();

                    // The player is released only if the event asked for a full block and the
                    // current blockage is still the event-owned one.
                    if (eventController.triggeringEffectFullBlock == true && eventBlockage == true)
                    {
                        SetPlayerBlockage(false, false, false);
                    }

                    // In the same way, the camera event is removed only if this event owns a
                    // camera and an event camera is still marked.
                    if (eventController.ownCamera == true && eventCamera == true && cameraMovement != null)
                    {
                        cameraMovement.RemoveEvent();
                        eventCamera = false;
                    }
                }
                else
                {
                    eventController.Trigger();

                    if (eventController.triggeringEffectFullBlock == true)
                    {
                        SetPlayerBlockage(true, true, true);
                    }

                    if (eventController.ownCamera == true)
                    {
                        SetCameraEvent(eventController.GetCameraPropertySet(), true, false);
                    }
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs a started event. It unlocks the event's interactions and, if the event sets a target
    /// for the player (subject index -1), makes the player react as to a left click on it.
    /// </summary>
    private void RunEvent(EventController eventController)
    {
        Debug.Log("Debug : GameController : running event.");
        if (eventController != null)
        {
            eventController.UnlockInteractions();

            if (eventController.setsTarget == true && eventController.subjectIndex == -1 && playerController != null)
            {
                playerController.ReactToLeftClick(eventController);
            }
        }
    }

    /// <summary>
    /// Opens a mini-game chosen by id or, during scene initialization, the first allowed one that
    /// starts with the scene. Returns false if the same provider is already running the same
    /// message id with a mini-game open, if no game matches, or if the game fails to initialize; on
    /// failure the provider is readied for new interactions. On success the player is blocked as
    /// requested, and the camera, local interface, inventory and music are adjusted.
    /// </summary>
    public bool InitializeMiniGame(int messageId, InteractionController provider, bool blockPlayerTargeting, bool blockPlayerInteractions, bool sceneInitialization = false)
    {
        MiniGameController          targetMiniGame = null;
        bool                        found = false;


        if (interactingController != null && currentMiniGame != null)
        {
            if (interactingController == provider && currentMessageId == messageId)
            {
                return false;
            }
        }


        if (miniGames != null)
        {
            for (int iMini = 0; iMini < miniGames.Length; iMini++)
            {
                targetMiniGame = miniGames[iMini];

                if (targetMiniGame != null)
                {
                    if (sceneInitialization == true)
                    {
                        if (targetMiniGame.startsWithScene == true && targetMiniGame.GetAllowed() == true)
                        {
                            found = true;
                            break;
                        }
                    }
                    else
                    {
                        if (targetMiniGame.id == messageId && targetMiniGame.GetAllowed() == true)
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }

            if (found == true)
            {
                // Ending the current interaction aborts any open mini-game and dialogue before the
                // new game is initialized.
                EndCurrentInteraction(provider, false, false);

                if (targetMiniGame.Initialize() == true)
                {
                    currentMessageId = messageId;

                    miniGameInterface = targetMiniGame.GetInterface();

                    if (inputManager != null)
                    {
                        inputManager.SetMiniGameInterface(miniGameInterface);
                    }

                    SetPlayerBlockage(blockPlayerTargeting, blockPlayerInteractions, false);


                    currentMiniGame = targetMiniGame;
                    // A null provider keeps the previous interacting controller reference.
                    if (provider != null)
                    {
                        interactingController = provider;
                    }

                    if (targetMiniGame.ownCamera == true)
                    {
                        SetCameraEvent(targetMiniGame.GetCameraPropertySet(), false, false);
                    }

                    if (targetMiniGame.hidesLocalInterface == true && localInterface != null)
                    {
                        localInterface.Hide();
                    }

                    if (playerController != null)
                    {
                        playerController.HideInventory();
                    }


                    if (musicController != null)
                    {
                        // Music is silenced for mini-games that hide it and lowered to
                        // BGM_LOWER_VOLUME (0.3) otherwise.
                        if (targetMiniGame.hidesBackgroundMusic == true)
                        {
                            musicController.SetTargetVolume(0f);
                        }
                        else
                        {
                            musicController.SetTargetVolume(BGM_LOWER_VOLUME);
                        }
                    }


                    return true;
                }
                else
                {
                    if (provider != null)
                    {
                        provider.ReadyNewInteractions();
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Opens a dialogue in the shared balloon. Returns false when all content arguments are null,
    /// when the same provider is already showing the same message id, or when there is no balloon.
    /// Line set i is paired with audioSet[i] and imageSet[i] when those arrays are long enough.
    /// Example: three line sets with two clips leave the third set without audio.
    /// </summary>
    public bool InitializeDialogue(int messageId, string[][] lineSets, AudioClip[] audioSet, AudioClip extraAudio, Texture2D[] imageSet, InteractionController provider, bool blockPlayerTargeting, bool blockPlayerInteractions, int dialogueSlot)
    {
        Color                       slotColor = new Color();
        AudioClip                   lineSetAudio = null;
        Texture2D                   lineSetTexture = null;

        
        if (lineSets == null && audioSet == null && extraAudio == null && imageSet == null)
        {
            return false;
        }


        if (interactingController != null)
        {
            if (interactingController == provider && currentMessageId == messageId)
            {
                return false;
            }
        }
        Debug.Log("Debug : GameController : initializing dialog.");


        // Ends any open mini-game or dialogue. A different previous provider is readied for new
        // interactions and dropped.
        EndCurrentInteraction(provider, false);

        if (balloonDialogue != null)
        {
            currentMessageId = messageId;

            // The dialogue slot is drawn in opaque blue.
            slotColor = new Color(0f, 0f, 1f, 1f);
            balloonDialogue.SetBalloonSlotProperties(dialogueSlot, slotColor, 0);
            if (lineSets != null)
            {
                for (int iSet = 0; iSet < lineSets.Length; iSet++)
                {
                    lineSetAudio = null;
                    if (audioSet != null && audioSet.Length > iSet)
                    {
                        lineSetAudio = audioSet[iSet];
                    }

                    lineSetTexture = null;
                    if (imageSet != null && imageSet.Length > iSet)
                    {
                        lineSetTexture = imageSet[iSet];
                    }

                    balloonDialogue.AddLineSet(lineSets[iSet], lineSetAudio, lineSetTexture);
                }
            }
            balloonDialogue.SetExtraClip(extraAudio);
            balloonDialogue.ShowNextLineSet();



            SetPlayerBlockage(blockPlayerTargeting, blockPlayerInteractions, false);

            // The provider becomes the interacting controller, so the dialogue closure later
            // advances its message.
            if (provider != null)
            {
                interactingController = provider;
                provider.TriggerDialogueAnimation();
            }


            if (musicController != null)
            {
                musicController.SetTargetVolume(BGM_LOWER_VOLUME);
            }


            return true;
        }


        return false;
    }


    /// <summary>
    /// Closes the open mini-game without reporting closure: no triggers fire and no state is saved.
    /// The local interface and the player's inventory are shown again even when no mini-game was
    /// open.
    /// </summary>
    private void AbortCurrentMiniGame()
    {
        if (currentMiniGame != null)
        {
            if (inputManager != null)
            {
                inputManager.SetMiniGameInterface(null);
            }

            miniGameInterface = null;


            currentMiniGame.CloseImmediately();     // Causes current game to be null.
            currentMiniGame.DestroyInterface();

            if (currentMiniGame.ownCamera == true && cameraMovement != null)
            {
                cameraMovement.RemoveEvent();
            }

            currentMiniGame = null;
        }

        if (localInterface != null)
        {
            localInterface.Show();
        }

        if (playerController != null)
        {
            playerController.ShowInventory();
        }
    }

    /// <summary>
    /// Aborts the dialogue balloon and cancels the interacting controller's dialogue animation.
    /// Unlike EndCurrentInteraction, it neither unblocks the player nor resets the controller.
    /// </summary>
    public void AbortCurrentDialogue()
    {
        if (balloonDialogue != null)
        {
            balloonDialogue.AbortBalloon();     // Causes interacting controller to cease.

            if (interactingController != null)
            {
                interactingController.CancelDialogueAnimation();
            }
        }
    }


    /// <summary>
    /// Handles a mini-game's closure. For a closed game it fires the closure trigger and then
    /// completion or failure with the current message id, lets every rewarder try after completion,
    /// tears down the interface and camera, keeps any branching id and saves state. The first
    /// rewarder that both rewarded and provides a message then shows it. Unless a mini-game or an
    /// unfinished dialogue is active at that point, the interacting controller advances with the
    /// kept branching id.
    /// </summary>
    public void ReactToMiniGameClosure()
    {
        int                     targetRewarderIndex = -1;
        MiniGameRewarder        targetRewarder = null;
        bool                    messageStillNeeded = false;
        bool                    lastDialogueUseBranchingId = false;
        int                     lastDialogueBranchingId = -1;


        SetPlayerBlockage(false, false, false);


        if (currentMiniGame != null)
        {
            // A current mini-game not yet marked closed is left as it is; only the unblock above
            // and the steps after this block run.
            if (currentMiniGame.GetClosed() == true)
            {
                ReactToEventTrigger(EventController.EVENT_TRIGGER_MINIGAME_CLOSURE, currentMessageId);

                if (currentMiniGame.GetCompleted() == true)
                {
                    ReactToEventTrigger(EventController.EVENT_TRIGGER_MINIGAME_COMPLETION, currentMessageId);

                    if (miniGameRewarders != null)
                    {
                        for (int iRewarder = 0; iRewarder < miniGameRewarders.Length; iRewarder++)
                        {
                            targetRewarder = miniGameRewarders[iRewarder];

                            if (targetRewarder != null)
                            {
                                if (targetRewarder.Reward(miniGames) == true)
                                {
                                    // Only the first qualifying rewarder is remembered for the
                                    // message; later rewarders still grant their rewards.
                                    if (targetRewarder.providesMessage == true && targetRewarderIndex == -1)
                                    {
                                        targetRewarderIndex = iRewarder;
                                    }
                                }
                            }
                        }
                    }


                    if (localInterface != null)
                    {
                        localInterface.EvaluateConditions();
                    }
                }
                else
                {
                    ReactToEventTrigger(EventController.EVENT_TRIGGER_MINIGAME_FAILURE, currentMessageId);
                }


                if (inputManager != null)
                {
                    inputManager.SetMiniGameInterface(null);
                }
                miniGameInterface = null;


                currentMiniGame.DestroyInterface();


                // The branching id is kept in fields rather than locals, so it survives until a
                // closure actually advances the controller.
                if (currentMiniGame.GetBranchingIdSet() == true)
                {
                    lastUseBranchingId = true;
                    lastBranchingId = currentMiniGame.DropBranchingId();
                }


                if (currentMiniGame.ownCamera == true && cameraMovement != null)
                {
                    cameraMovement.RemoveEvent();
                }
                // The whole mini-game state array is saved, not just this game's entry.
                if (currentMiniGame.savesState == true)
                {
                    UpdateMiniGameStates(currentMiniGame.GetState());

                    if (miniGameStates != null)
                    {
                        for (int iMState = 0; iMState < miniGameStates.Length; iMState++)
                        {
                            miniGameStates[iMState].PrintDebug();
                        }
                    }

                    SaveMiniGameStates();
                }


                currentMiniGame = null;
            }
        }

        if (targetRewarderIndex > -1)
        {
            targetRewarder = miniGameRewarders[targetRewarderIndex];
            targetRewarder.ProvideRewardMessage();


            if (currentMiniGame != null)
            {
                messageStillNeeded = true;
            }

            if (messageStillNeeded == false && balloonDialogue != null)
            {
                if (balloonDialogue.CurrentlyFinished() == false)
                {
                    messageStillNeeded = true;
                }
            }
        }

        if (messageStillNeeded == false && interactingController != null)
        {
            // The branching fields are copied and reset before advancing, so each branching id is
            // used only once.
            lastDialogueUseBranchingId = lastUseBranchingId;
            lastDialogueBranchingId = lastBranchingId;
            lastUseBranchingId = false;
            lastBranchingId = -1;
            Debug.Log("Debug : GameController : advancing message with branching = " + lastDialogueUseBranchingId + ", " + lastDialogueBranchingId + ".");

            interactingController.AdvanceMessage(lastDialogueUseBranchingId, lastDialogueBranchingId);
        }
    }

    /// <summary>
    /// Unblocks the player. Once the balloon reports it has finished, it fires the dialogue closure
    /// trigger with the current message id and advances the interacting controller without
    /// branching.
    /// </summary>
    public void ReactToDialogueClosure()
    {
        Debug.Log("Debug : GameController : reacting to dialogue closure.");
        SetPlayerBlockage(false, false, false);


        if (balloonDialogue != null && balloonDialogue.CurrentlyFinished())
        {
            ReactToEventTrigger(EventController.EVENT_TRIGGER_DIALOGUE_CLOSURE, currentMessageId);


            // Triggers mechanism scripts.
            if (interactingController != null)
            {
                interactingController.AdvanceMessage(false, -1);
            }
        }
    }

    /// <summary>
    /// Aborts any mini-game and dialogue and unblocks the player. The interacting controller is
    /// readied for new interactions and dropped when forceReset is set or a different requester
    /// asks; music then returns to full volume. With removeInteractionProvider, the controller's
    /// object is destroyed, behind a fade when the fader is idle.
    /// </summary>
    public void EndCurrentInteraction(InteractionController requester, bool forceReset, bool removeInteractionProvider = false)
    {
        Debug.Log("Debug : GameController : starting EndCurrentInteraction.");
        AbortCurrentMiniGame();
        AbortCurrentDialogue();

        SetPlayerBlockage(false, false, false);

        
        if (interactingController != null)
        {
            if (forceReset == true || (requester != null && requester != interactingController))
            {
                interactingController.ReadyNewInteractions();       // Interacting Controller can now show Interacting Animation again.
            
            
                // When removal is requested, the reference is kept here so the removal below still
                // has the object to act on.
                if (removeInteractionProvider == false)
                {
                    interactingController = null;
                }


                if (musicController != null)
                {
                    musicController.SetTargetVolume(BGM_FULL_VOLUME);
                }
            }

            
            if (removeInteractionProvider == true)
            {
                Debug.Log("Debug : GameController : ending interaction with removal of current controller object.");

                // Removal behind a fade: the player is blocked, the fader goes out at default
                // speed, and Update destroys the object once the screen is black, then fades back
                // in and unblocks. If the fader is missing or busy with another dark event, the
                // object is destroyed at once.
                if (screenFader != null && darkEvent == -1)
                {
                    SetPlayerBlockage(true, true, false);

                    screenFader.FadeOut(0f);
                    fadeOutRequested = true;
                    fadeInRequested = false;
                    darkEvent = DARK_EVENT_REMOVE_OBJECT;

                    objectToRemove = interactingController.gameObject;
                    interactingController = null;
                }
                else
                {
                    Destroy(interactingController.gameObject);
                    interactingController = null;
                }
            }
        }
    }



    /// <summary>
    /// Creates the player once, places it at the spawn pose on the current nodes, and links it to
    /// input and camera. It also creates the inventory balloon, which is sized and placed from its
    /// own suggestions for the current screen proportion mode and handed to the player.
    /// </summary>
    private void CreatePlayer()
    {
        Vector2            resultSizeRates = Vector2.zero;
        Vector2            resultAnchorRates = Vector2.zero;
        float              elementDepth = 0f;
        Vector3            positionValues = Vector3.zero;
        Color              selectedColor = new Color();



        if (playerControllerObject == null && playerModel != null)
        {
            playerControllerObject = Instantiate(playerModel, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;

            if (playerControllerObject != null)
            {
                playerController = playerControllerObject.GetComponent<PlayerController>();

                if (playerController != null)
                {
                    DontDestroyOnLoad(playerControllerObject);
                    playerController.SetGameControllerObject(gameObject);


                    playerTransportedPosition = new Vector3(PLAYER_CREATION_POSITION_X, PLAYER_CREATION_POSITION_Y, PLAYER_CREATION_POSITION_Z);
                    playerTransportedForward = new Vector3(PLAYER_CREATION_FORWARD_X, PLAYER_CREATION_FORWARD_Y, PLAYER_CREATION_FORWARD_Z);

                    // Uses whatever way-point nodes exist now, which are null if no scene has been
                    // recognized yet. OnLevelWasLoaded places the player again after each load.
                    playerController.SetIntoScene(nodes, playerTransportedPosition, playerTransportedForward);

                

                    if (inputManager != null)
                    {
                        inputManager.SetPlayerController(playerController);
                    }

                    if (cameraMovement != null)
                    {
                        cameraMovement.RedefineOriginalProperties(cameraPropertyProvider, playerControllerObject);
                    }



                    // useReducedInventory chooses between the reduced and full prefabs. If the
                    // chosen prefab is missing, no inventory balloon exists.
                    if (balloonInventoryObject == null)
                    {
                        if (useReducedInventory == false)
                        {
                            if (balloonInventoryModel != null)
                            {
                                balloonInventoryObject = Instantiate(balloonInventoryModel, new Vector3(), Quaternion.identity) as GameObject;
                                balloonInventory = balloonInventoryObject.GetComponent<BalloonInventory>();
                            }
                        }
                        else
                        {
                            if (balloonInventoryReducedModel != null)
                            {
                                balloonInventoryObject = Instantiate(balloonInventoryReducedModel, new Vector3(), Quaternion.identity) as GameObject;
                                balloonInventory = balloonInventoryObject.GetComponent<BalloonInventory>();
                            }
                        }

                        if (balloonInventory != null)
                        {
                            DontDestroyOnLoad(balloonInventoryObject);


                            balloonInventory.SetScreenProportionMode(screenProportionMode);

                            resultAnchorRates = BalloonInventory.GetAnchorRatesSuggestion(0);
                            resultSizeRates = balloonInventory.GetAreaRatesSuggestion();
                            // Depth level 1 from the display depth manager. The z of
                            // positionValues carries this depth, while x and y carry the anchor
                            // rates.
                            elementDepth = DisplayDepthManager.GetElementDepth(1);

                            positionValues = new Vector3(resultAnchorRates.x, resultAnchorRates.y, elementDepth);
                            selectedColor = BalloonInventory.GetColorSuggestion();

                            balloonInventory.SetBalloonProperties(positionValues, resultSizeRates.x, resultSizeRates.y,
                                                         selectedColor, 0);
                            balloonInventory.PreserveInnerObjects();


                            playerController.SetBalloonInventory(balloonInventory);
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Both getters return the live arrays, not copies. After a scene load, callers see the new
    /// graph only by asking again.
    /// </summary>
    public Vector3[] GetWayPointNodes()
    {
        return nodes;
    }

    public bool[][] GetWayPointConnections()
    {
        return connections;
    }

	//  Returns indexes of wappoints which can be used to compose a path between requested 
    //  starting position and requested ending position (priority to ending section).
    //  If both positions have unreachable closest waypoints, returns null.
    //  Drops fisrt and/or ending points from the found path if any position has no direct reachability to its closest waypoint.
    //  If ending point has no direct reachability to the closest waypoint, ending point may even be dropped.
    //  In this case, boolean result will indicate an incomplete reach on the waypoints, 
    //  which means the requester should handle the rest of the path by itself.
	// -  * If a path has no nodes, it will return null !
	public int[] BuildPath(PathPresetter pathPresetter, Vector3 startingPosition, Vector3 endingPosition, float endingPositionToGround, bool justGetCloser, out bool endingReached)
	{
		int         closestFromStartingPoint = -1;
		int         closestFromEndingPoint = -1;
        int         closestFromEndingPoint2 = -1;
		Vector3     tempVector;
		float       tempMagnitude = -1f;
		float       closestMagnitude = -1f;
		float       closestMagnitude2 = -1f;
        float       closestMagnitude2P = -1f;
		int[]       resultPath = null;
        int         toDrop = 0;
        int         toDrop2 = 0;
        int         newArrayLength = 0;
        int[]       newArray = null;
        int         iCount = 0;
        float       lineDistance = -1f;


        // endingReached starts false and becomes true only once a complete path through the graph
        // is found.
        endingReached = false;


        if (nodes == null || connections == null)
        {
            return null;
        }


		// Keep everything in squared values.
		
		// Compare differences of coordinates.
        tempVector = endingPosition - startingPosition;
        // All distances stay squared. lineDistance is the squared straight distance from start to
        // end, and serves as the "got closer" threshold for partial paths.
        lineDistance = Vector3.SqrMagnitude(tempVector);



		// One pass finds the node closest to the start and the node closest to the end.
		// closestFromEndingPoint2 takes the former best whenever a nearer node replaces it, or
		// takes a node nearer than the recorded runner-up.
		for (int iNode = 0; iNode < nodes.Length; iNode++)
		{
			tempVector = nodes[iNode] - startingPosition;
			tempMagnitude = Vector3.SqrMagnitude(tempVector);

			if (closestFromStartingPoint == -1 || tempMagnitude < closestMagnitude)
			{
				closestMagnitude = tempMagnitude;
				closestFromStartingPoint = iNode;
			}


			tempVector = nodes[iNode] - endingPosition;
			tempMagnitude = Vector3.SqrMagnitude(tempVector);

            if (closestFromEndingPoint == -1)
            {
                closestMagnitude2P = tempMagnitude;
                closestFromEndingPoint = iNode;
            }
            else if (tempMagnitude < closestMagnitude2P)
            {
                closestMagnitude2 = closestMagnitude2P;
                closestFromEndingPoint2 = closestFromEndingPoint;

                closestMagnitude2P = tempMagnitude;
                closestFromEndingPoint = iNode;
            }
            else if (tempMagnitude < closestMagnitude2)
            {
                closestMagnitude2 = tempMagnitude;
                closestFromEndingPoint2 = iNode;
            }
		}

        if (closestFromEndingPoint == -1 || closestFromStartingPoint == -1)
        {
            return null;
        }
        

        // When one node is nearest to both ends, the path is that node alone. Without a presetter
        // it is returned with endingReached false. With a presetter, it is dropped if the start
        // cannot reach it directly. If the end cannot be reached from it, it is kept only when
        // justGetCloser is set and the node lies nearer the end than the start does.
        if (closestFromEndingPoint == closestFromStartingPoint)
        {
            resultPath = new int[1];
            resultPath[0] = closestFromEndingPoint;

            if (pathPresetter != null)
            {
                if (pathPresetter.CheckDirectReachabilityStripe(startingPosition, nodes[resultPath[0]], false) == false)
                {
                    Debug.Log("Debug : GameController : only node unreachable from starting position.");
                    resultPath = null;
                }
                else if (pathPresetter.CheckDirectReachabilityStripe(nodes[resultPath[0]], endingPosition, false) == false)
                {
                    Debug.Log("Debug : GameController : ending position unreachable from only node.");
                    if (justGetCloser == true)
                    {
                        if (closestMagnitude2P >= lineDistance)
                        {
                            resultPath = null;
                        }
                    }
                    else
                    {
                        resultPath = null;
                    }
                }
                else
                {
                    endingReached = true;
                }
            }


            return resultPath;
        }



        if (endingPositionToGround > 0f)
        {
            // endingPositionToGround is specified in SIDE TERMS, not only in distance.
            // This line turns its value relative to a corner distance, but not only to a side distance.
            
            endingPositionToGround += 1f;                       // Ensures a sure minimal distance of 1.
            // Example: a value of 2 becomes (2 + 1) squared = 9. A nearest end node within 3 units
            // of the end is then replaced by the runner-up, if one was recorded.
            endingPositionToGround *= endingPositionToGround;   // Makes a corner.
            
            // If the closest waypoint to ending position is too close to it,
            // replaces the solution with the second closest waypoint.
            if (closestMagnitude2P < endingPositionToGround && closestFromEndingPoint2 > -1)
            {
                Debug.Log("Debug : GameController : closest waypoint is too close. Taking second closest.");
                closestMagnitude2P = closestMagnitude2;
                closestFromEndingPoint = closestFromEndingPoint2;
            }
        }



		// Runs A* over node indexes. GetPathBuiltCopy gives null when no path was built, which
		// leaves endingReached false.
		pathFinder.FindPathAStar(closestFromStartingPoint, closestFromEndingPoint);
		resultPath = pathFinder.GetPathBuiltCopy();


        if (resultPath != null)
        {
            endingReached = true;

            if (pathPresetter != null)
            {
                // Restrict path if found points are not reachable from requested positions.
                for (int iPath = 0; iPath < resultPath.Length; iPath++)
                {
                    // toDrop counts leading path nodes directly reachable from the start, stopping
                    // at the first unreachable one. toDrop2 counts trailing nodes from which the
                    // end is directly reachable.
                    if (pathPresetter.CheckDirectReachabilityStripe(startingPosition, nodes[resultPath[iPath]], false) == true)
                    {
                        toDrop++;
                    }
                    else
                    {
                        break;
                    }
                }

                for (int iPath = resultPath.Length - 1; iPath >= 0; iPath--)
                {
                    if (pathPresetter.CheckDirectReachabilityStripe(nodes[resultPath[iPath]], endingPosition, false) == true)
                    {
                        toDrop2++;
                    }
                    else
                    {
                        break;
                    }
                }


                // Must ensure minimal path length.
                if (toDrop < 1)
                {
                    Debug.Log("Debug : GameController : first path node is not reachable from starting position.");
                    endingReached = false;
                    return null;
                }
                if (toDrop2 < 1)
                {
                    Debug.Log("Debug : GameController : ending position is not reachable from last path node.");
                    endingReached = false;
                    if (justGetCloser == false)
                    {
                        return null;
                    }
                    else
                    {
                        // A forced count of one becomes zero after the decrement below, so every
                        // trailing node is kept.
                        toDrop2 = 1;    // Forces a second waypoint (generated path length of 2).
                    }
                }


                // Example: path [a, b, c, d, e] where a and b are reachable from the start and d
                // and e reach the end gives toDrop 2 and toDrop2 2. After the decrements both are
                // 1, so the result is [b, c, d]: the last start-reachable node begins it and the
                // first end-reaching node ends it.
                toDrop--;   // Drops a point before the first found unreachable waypoint.
                toDrop2--;  // " ".

                // Example: path [a, b] with both counts at 2 becomes 1 and 1. Their sum reaches
                // the length, so toDrop2 becomes 0 and the result is [b].
                if (toDrop + toDrop2 >= resultPath.Length)  // Second point should have at least 1 full point length.
                {
                    toDrop2 = resultPath.Length - toDrop - 1;
                }


                newArrayLength = resultPath.Length - toDrop - toDrop2;
                if (newArrayLength != resultPath.Length)
                {
                    newArray = new int[newArrayLength];

                    iCount = 0;
                    for (int iPath = toDrop; iPath < resultPath.Length - toDrop2; iPath++)
                    {
                       newArray[iCount] = resultPath[iPath];
                       iCount++;
                    }

                    resultPath = newArray;

                    // For a partial path, the new last node must lie nearer the end than the start
                    // does; otherwise no path is returned.
                    if (endingReached == false)
                    {
                        // If ending position should be reached, but forced path blocks it at the end,
                        // Makes sure that the path makes it closer to the final position.
                        tempVector = nodes[resultPath[resultPath.Length - 1]] - endingPosition;
                        tempMagnitude = Vector3.SqrMagnitude(tempVector);
                        if (tempMagnitude >= lineDistance)
                        {
                            return null;
                        }
                    }
                }
            }
        }


		return resultPath;
	}


    /// <summary>
    /// Both references are set together or cleared together; a null in either argument clears the
    /// pair.
    /// </summary>
    public void SetAsAwaitingPlayerArrival(GameObject clickedObject, InteractionController interactionComponent)
    {
        if (clickedObject != null && interactionComponent != null)
        {
            awaitingArrivalObject = clickedObject;
            awaitingArrivalComponent = interactionComponent;
        }
        else
        {
            awaitingArrivalObject = null;
            awaitingArrivalComponent = null;
        }
    }

    /// <summary>
    /// An index of -1 means the player: the awaited interaction begins, position-reached events are
    /// tried with -1, and an open mini-game is told of the arrival. Any other index only feeds the
    /// position-reached trigger with that index. The awaited object stays recorded after its
    /// interaction begins.
    /// </summary>
    public void ReactToSubjectArrival(int subjectIndex)
    {
        Debug.Log("Debug : GameController : reacting to subject arrival.");


        // When index is -1, subject must be the player.
        if (subjectIndex == -1)
        {
            if (awaitingArrivalComponent != null)
            {
                awaitingArrivalComponent.BeginInteraction(playerControllerObject);
            }

            ReactToEventTrigger(EventController.EVENT_TRIGGER_POSITION_REACHED, -1);

            if (currentMiniGame != null)
            {
                currentMiniGame.SetAsArrived(-1);
            }
        }
        else
        {
            ReactToEventTrigger(EventController.EVENT_TRIGGER_POSITION_REACHED, subjectIndex);
        }
    }

    /// <summary>
    /// Feeds the subject-on-ground trigger. -1 stands for the player, as TryToTriggerEvent expects.
    /// </summary>
    public void ReactToSubjectOnSolidGround(int subjectIndex)
    {
        ReactToEventTrigger(EventController.EVENT_TRIGGER_SUBJECT_ON_GROUND, subjectIndex);
    }

    // Notes about triggerRelated parameter :
    // - For dialogue conclusion or subject arrival (->index of subject, for player -1), may be zero at least (can be negative indeed).
    // - For conclusion, may be negative. For failure, may be zero or negative < -1 (providing -1 causes event to fail also).
    // - For allowing, not set (ignored in this function).
    // - For triggering or finishing, not set.
    private void ReactToEventTrigger(int triggerCode, int triggerRelated)
    {
        int                   targetCode = -1;
        EventController[]     foundEvents = null;
        EventController       targetEvent = null;
        MiniGameSavedState    state = null;
         


        Debug.Log("Debug : GameController : reacting to event trigger.");
        
        // Negative trigger codes are ignored. Events waiting to finish on this code are tried
        // before events waiting to start. An event started below therefore joins its end line too
        // late to be finished by this same report, except through the "being executed" check.
        targetCode = triggerCode;
        if (targetCode < 0)
        {
            return;
        }



        // Triggered when only follows this pattern :
        // Started -> event 1 with this ending trigger
        //         -> event 2 with started trigger at the happening of event 1
        //         -> event 3 with started trigger at the happening of event 2
        // Finished -> event 3 with ending trigger at the happening of event 1
        //          -> event 2 with ending trigger at the happening of event 2
        //          -> event 1 with already finished state.
        // Only removes event 1 from the line after finishing.


        // Must verify the lines by their ending trigger on the first loop,
        // since it is the document scope order.
        if (linedByTriggerEnd != null && linedByTriggerEnd.Length > targetCode)
        {
            foundEvents = linedByTriggerEnd[targetCode];
            if (foundEvents != null)
            {
                for (int iEvent = 0; iEvent < foundEvents.Length; iEvent++)
                {
                    targetEvent = foundEvents[iEvent];

                    // Slots nulled by RemoveFromTriggerLine fail the null check inside
                    // TryToTriggerEvent and are skipped.
                    if (TryToTriggerEvent(true, targetEvent, triggerCode, triggerRelated) == true)
                    {
                        RemoveFromTriggerLine(true, targetEvent);

                        // A finished event that saves state updates the world states, which are
                        // then saved as a whole.
                        if (targetEvent.savesState == true)
                        {
                            state = targetEvent.GetState();
                            if (state != null)
                            {
                                UpdateWorldStates(state);

                                if (worldStates != null)
                                {
                                    for (int iWState = 0; iWState < worldStates.Length; iWState++)
                                    {
                                        worldStates[iWState].PrintDebug();
                                    }
                                }

                                SaveWorldStates();
                            }
                        }
                        Debug.Log("Debug : GameController : event " + iEvent + " finished at reaction to trigger.");
                    }
                }
            }
        }


        if (linedByTriggerStart != null && linedByTriggerStart.Length > targetCode)
        {
            foundEvents = linedByTriggerStart[targetCode];
            if (foundEvents != null)
            {
                for (int iEvent = 0; iEvent < foundEvents.Length; iEvent++)
                {
                    targetEvent = foundEvents[iEvent];

                    if (TryToTriggerEvent(false, targetEvent, triggerCode, triggerRelated) == true)
                    {
                        Debug.Log("Debug : GameController : event " + iEvent + " started at reaction to trigger.");


                        // A started event leaves its start line and joins the end line for its end
                        // trigger code.
                        RemoveFromTriggerLine(false, targetEvent);     // Done only by start events.
                        LineEventByTrigger(true, targetEvent);         // Done only once for each event.


                        RunEvent(targetEvent);



                        // Instant events should not wait for a FINISH until the next reaction to trigger of higher level.
                        // The reaction is one loop later, so white screen would last a frame.
                        if (TryToTriggerEvent(true, targetEvent, EventController.EVENT_TRIGGER_BEING_EXECUTED, -1) == true)
                        {
                            RemoveFromTriggerLine(true, targetEvent);

                            if (targetEvent.savesState == true)
                            {
                                state = targetEvent.GetState();
                                if (state != null)
                                {
                                    UpdateWorldStates(state);

                                    if (worldStates != null)
                                    {
                                        for (int iWState = 0; iWState < worldStates.Length; iWState++)
                                        {
                                            worldStates[iWState].PrintDebug();
                                        }
                                    }

                                    SaveWorldStates();
                                }
                            }
                            Debug.Log("Debug : GameController : event " + iEvent + " started and finished at reaction to trigger.");
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Hands a camera property set to the camera. eventRequest records whether an event owns it.
    /// The transformation flag is overwritten on every call and defaults to false. Nothing changes
    /// if the set or the camera is missing.
    /// </summary>
    public void SetCameraEvent(CameraPropertySet cameraPropertySet, bool eventRequest, bool associateToNextTransformation = false)
    {
        if (cameraPropertySet != null && cameraMovement != null)
        {
            eventCamera = eventRequest;
            cameraMovement.SetEvent(cameraPropertySet);

            transformingWithCamera = associateToNextTransformation;
        }
    }

    /// <summary>
    /// Applies the blocks to the player and records in eventBlockage whether an event asked for
    /// them. Every call overwrites that mark, so any later non-event call clears it. Without a
    /// player, nothing is recorded.
    /// </summary>
    public void SetPlayerBlockage(bool blockTargeting, bool blockInteractions, bool eventRequest)
    {
        if (playerController != null)
        {
            eventBlockage = eventRequest;

            // Blocks player to interact/target while the event is occurring. (Mini-game/Cutscene) 
            playerController.SetTargetingBlocked(blockTargeting, false);
            playerController.SetInteractionsBlocked(blockInteractions);
        }
    }


    /// <summary>
    /// Moves an object behind a fade when the fader is idle. The target and requester are stored,
    /// the fader goes out with speed argument 3, Update moves the object once the screen is black,
    /// and EndTransportation is called after the fade back in. Without a fader, or while another
    /// dark event runs, the move is immediate and the requester is told at once.
    /// </summary>
    public void BeginObjectTransportation(GameObject toTransport, Vector3 newPosition, Vector3 newForward, TransportationController requester)
    {
        Debug.Log("Debug : GameController : transporting object.");

        if (toTransport != null)
        {
            if (screenFader != null && darkEvent == -1)
            {
                objectToTransport = toTransport;
                objectTransportedPosition = newPosition;
                objectTransportedForward = newForward;
                transportingController = requester;


                screenFader.FadeOut(3f);
                fadeOutRequested = true;
                fadeInRequested = false;
                darkEvent = DARK_EVENT_TRANSPORT_OBJECT;
            }
            else
            {
                ForceObjectIntoPosition(toTransport, newPosition, newForward);

                if (requester != null)
                {
                    requester.EndTransportation();
                }
            }
        }
    }


    // ATTENTION = NOW ONLY ACCEPTS OBJECT AS THE PLAYER...
    private void ForceObjectIntoPosition(GameObject toTransport, Vector3 newPosition, Vector3 newForward)
    {
        // Any object other than the player object is ignored. The player is marked as not on the
        // ground and set into the scene at the new pose; during a transport dark event it stays
        // blocked until the fade-in completes.
        if (toTransport != null && toTransport == playerControllerObject)
        {
            if (playerController != null)
            {
                playerController.SetAsStandingOnGround(false);
                playerController.SetIntoScene(nodes, newPosition, newForward);

                if (darkEvent == DARK_EVENT_TRANSPORT_OBJECT)   // Not removed while screen has been totally black.
                {
                    SetPlayerBlockage(true, true, false);
                }
            }
        }
    }

    /// <summary>
    /// First finishes any transformation still pending from an earlier request, then stores the new
    /// requester. Mode 0, or any unknown mode, transforms behind a fade if the fader is idle. Mode
    /// 1, or mode 0 with a busy or missing fader, transforms at once. Mode 2 only lowers the music
    /// and leaves the transformation to a later TransformObject call.
    /// </summary>
    public void BeginObjectTransformation(TransformationController requester, int replacementTrigger)
    {
        bool           needFadeOut = false;
        bool           needMusicDown = false;


        if (requester != null)
        {
            TransformObject();
            transformingController = requester;


            switch (replacementTrigger)
            {
                case 0:
                default:
                    if (screenFader != null && darkEvent == -1)
                    {
                        screenFader.FadeOut(3f);
                        fadeOutRequested = true;
                        fadeInRequested = false;
                        darkEvent = DARK_EVENT_TRANSFORM_OBJECT;


                        needFadeOut = true;
                    }
                    break;

                case 1:
                    break;

                case 2:
                    needMusicDown = true;
                    break;
            }


            // Change may be instant.
            if (needFadeOut == true || needMusicDown == true)
            {
                if (musicController != null)
                {
                    musicController.SetTargetVolume(BGM_LOWER_VOLUME);
                }
            }
            else
            {
                TransformObject();
            }
        }
    }

    /// <summary>
    /// Completes the pending transformation. It saves the requester's world state (requested with
    /// true), transforms, removes the camera event if it was tied to this transformation, restores
    /// full music and clears the requester. With nothing pending it does nothing, so repeated calls
    /// act only once.
    /// </summary>
    public void TransformObject()
    {
        MiniGameSavedState          state = null;


        if (transformingController != null)
        {
            if (transformingController.savesState == true)
            {
                state = transformingController.GetState(true);
                if (state != null)
                {
                    UpdateWorldStates(state);

                    if (worldStates != null)
                    {
                        for (int iWState = 0; iWState < worldStates.Length; iWState++)
                        {
                            worldStates[iWState].PrintDebug();
                        }
                    }

                    SaveWorldStates();
                }
            }


            transformingController.TransformObject();

            if (transformingController.ownCamera == true && cameraMovement != null && transformingWithCamera == true)
            {
                cameraMovement.RemoveEvent();
            }



            if (musicController != null)
            {
                musicController.SetTargetVolume(BGM_FULL_VOLUME);
            }


            transformingController = null;
        }
    }


    /// <summary>
    /// Registers an object created after scene recognition. An object with an interaction
    /// controller is appended to the three parallel arrays, gets the last index, and has its
    /// mini-games collected; if it should not exist, it is destroyed and its slot nulled. An object
    /// with only a mini-game controller contributes that one game. Collected games are appended to
    /// miniGames, initialized, and given saved state by id.
    /// </summary>
    public void RecognizeNewObject(GameObject newObject)
    {
        InteractionController         newInteraction = null;
        MovementController            newMovement = null;
        GameObject[]                  newInterSet = null;
        InteractionController[]       newInterCSet = null;
        MovementController[]          newMoveCSet = null;
        int                           newArrayLength = -1;

        MiniGameController            miniGame = null;
        MiniGameController[]          miniGameInters = null;
        MiniGameController[]          miniGameSetAccum = null;
        int                           miniGameSetIndex = -1;
        MiniGameSavedState            state = null;



        if (newObject != null)
        {
            // Process controllers further.
            newInteraction = newObject.GetComponent<InteractionController>();
            newMovement = newObject.GetComponent<MovementController>();


            if (newInteraction != null)
            {
                // Add new interactible object.
                if (interactibleObjects != null && interactionControllers != null && movementControllers != null)
                {
                    newArrayLength = interactibleObjects.Length + 1;


                    newInterSet = new GameObject[newArrayLength];
                    newInterCSet = new InteractionController[newArrayLength];
                    newMoveCSet = new MovementController[newArrayLength];

                    for (int iAdd = 0; iAdd < newArrayLength - 1; iAdd++)
                    {
                        newInterSet[iAdd] = interactibleObjects[iAdd];

                        // The controller arrays are read only within their own lengths; slots
                        // beyond them are padded with null.
                        if (interactionControllers.Length > iAdd)
                        {
                            newInterCSet[iAdd] = interactionControllers[iAdd];
                        }
                        else
                        {
                            newInterCSet[iAdd] = null;
                        }

                        if (movementControllers.Length > iAdd)
                        {
                            newMoveCSet[iAdd] = movementControllers[iAdd];
                        }
                        else
                        {
                            newMoveCSet[iAdd] = null;
                        }
                    }


                    newInterSet[newArrayLength - 1] = newObject;
                    newInterCSet[newArrayLength - 1] = newInteraction;
                    newMoveCSet[newArrayLength - 1] = newMovement;


                    interactibleObjects = newInterSet;
                    interactionControllers = newInterCSet;
                    movementControllers = newMoveCSet;
                }
                else
                {
                    newArrayLength = 1;

                    interactibleObjects = new GameObject[1];
                    interactibleObjects[0] = newObject;

                    interactionControllers = new InteractionController[1];
                    interactionControllers[0] = newInteraction;

                    movementControllers = new MovementController[1];
                    movementControllers[0] = newMovement;
                }

                // The new object's index is the last slot, matching its position in the parallel
                // arrays.
                newInteraction.SetGameController(this, interactibleObjects.Length - 1);

                if (newInteraction.ShouldExist() == false)
                {
                    interactionControllers[newArrayLength - 1] = null;
                    movementControllers[newArrayLength - 1] = null;

                    Destroy(newObject);
                    interactibleObjects[newArrayLength - 1] = null;
                }
                else
                {
                    miniGameInters = newInteraction.GetMiniGames();
                }
            }
            else
            {
                // It's also possible an interaction controller is not used with mini-game controllers.
                miniGame = newObject.GetComponent<MiniGameController>();
                if (miniGame != null)
                {
                    miniGameInters = new MiniGameController[1];
                    miniGameInters[0] = miniGame;
                }
            }



            if (miniGameInters != null)
            {
                if (miniGames != null)
                {
                    miniGameSetAccum = new MiniGameController[miniGames.Length + miniGameInters.Length];
                    for (int iAdd = 0; iAdd < miniGames.Length; iAdd++)
                    {
                        miniGameSetAccum[iAdd] = miniGames[iAdd];
                    }

                    miniGameSetIndex = miniGames.Length;
                }
                else
                {
                    miniGameSetAccum = new MiniGameController[miniGameInters.Length];
                    miniGameSetIndex = 0;
                }



                // Instantiate and initialize controllers.
                for (int iAdd = 0; iAdd < miniGameInters.Length; iAdd++)
                {
                    miniGame = miniGameInters[iAdd];
                    miniGameSetAccum[miniGameSetIndex + iAdd] = miniGame;


                    if (miniGame != null)
                    {
                        miniGame.SetGameController(this);
                        miniGame.SetInitializationPermission(miniGame.allowedWithScene);

                        if (miniGame.savesState == true && miniGameStates != null)
                        {
                            for (int iMState = 0; iMState < miniGameStates.Length; iMState++)
                            {
                                state = miniGameStates[iMState];
                                if (state != null)
                                {
                                    if (state.id == miniGame.id)
                                    {
                                        miniGame.LoadState(state);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                miniGames = miniGameSetAccum;
            }
        }
    }


    /// <summary>
    /// Starts moving the player to a scene and entrance. An index outside the build settings is
    /// replaced by the default first scene and entrance; if that is also out of range, nothing
    /// happens. The current interaction is force-ended, the player blocked, the local interface
    /// cleared and assistance audio stopped. With an idle fader, the load waits for the fade-out
    /// and for the music in Update; otherwise the music stops at once and the scene loads
    /// immediately.
    /// </summary>
    public void RequestTransportToScene(int destinationSceneIndex, int destinationEntranceCode)
    {
        Debug.Log("Debug : GameController : should transport to scene " + destinationSceneIndex + ", point code " + destinationEntranceCode + ".");

        Debug.Log("Debug : GameController : total scenes count = " + SceneManager.sceneCountInBuildSettings + ".");
        Debug.Log("Debug : GameController : loaded scene = " + SceneManager.GetActiveScene().buildIndex + ", " + SceneManager.GetActiveScene().name + ".");


        if (destinationSceneIndex < 0 || destinationSceneIndex >= SceneManager.sceneCountInBuildSettings)
        {
            destinationSceneIndex = defaultFirstSceneIndex;
            destinationEntranceCode = defaultFirstEntranceCode;
        }


        if (destinationSceneIndex >= 0 && destinationSceneIndex < SceneManager.sceneCountInBuildSettings)
        {
            EndCurrentInteraction(null, true);
            SetPlayerBlockage(true, true, false);

            if (localInterface != null)
            {
                localInterface.Clear();
            }


			playerDestinationSceneIndex = destinationSceneIndex;
	        playerDestinationEntranceCode = destinationEntranceCode;


            if (assistanceAudioSource != null)
            {
                assistanceAudioSource.Stop();
                assistanceAudioSource.clip = null;
                assistanceAudioClip = null;
            }


	        if (screenFader != null && darkEvent == -1)
	        {
	            screenFader.FadeOut(/* normal speed */0f);
	            fadeInRequested = false;
	            fadeOutRequested = true;
	            darkEvent = DARK_EVENT_LOAD_SCENE;

                if (musicController != null)
                {
                    // With the fader path, Update does not load the scene until the music
                    // controller reports that it has finished.
                    musicController.StopLoop(false);
                }
	        }
	        else
	        {
                if (musicController != null)
                {
                    musicController.StopLoop(true);
                }

	            SceneManager.LoadScene(playerDestinationSceneIndex);
	        }
		}
	}


	// -	AFTER A NEW SCENE IS LOADED	-
	void OnLevelWasLoaded(int level)
	{
        GameObject[]           transloadTriggers = null;
        GameObject             transloadTrigger = null;
        MapTransportTrigger          triggerComponent = null;
        int                    targetTriggerIndex = -1;
        int                    activeTriggerIndex = -1;


		// Build index 0 gets no setup; trigger matching, player placement and scene recognition
		// run only for later scenes.
		if (level == 0)
		{
			Debug.Log("Debug : GameController : no reaction taken for loading scene zero.");
			return;
		}



    	Debug.Log("Debug : GameController : new scene = " + SceneManager.GetActiveScene().buildIndex + ", " + SceneManager.GetActiveScene().name + ".");


	    // May not reuse any reference relative to the old scene, other than those from DontDestroyOnLoad scripts.
	    
	    if (playerController != null)
	    {
	        playerController.SetAsStandingOnGround(false);        // No worry if directly fell from the previous scene.
	        playerController.ResetSpeed();
	    }




        RecognizeSceneElements();



        // Among active transport triggers, the first whose code equals the destination entrance is
        // used, and its pre-arrival mechanisms run. If none matches, the first active one found is
        // used instead. With no active trigger, the player arrives at the default spawn pose.
        transloadTriggers = GameObject.FindGameObjectsWithTag("TransportTrigger");
        if (transloadTriggers != null)
        {
            Debug.Log("Debug : GameController : " + transloadTriggers.Length + " transport triggers found.");
            for (int iTrigger = 0; iTrigger < transloadTriggers.Length; iTrigger++)
            {
                transloadTrigger = transloadTriggers[iTrigger];
                if (transloadTrigger != null && transloadTrigger.activeInHierarchy == true)
                {
                    triggerComponent = transloadTrigger.GetComponent<MapTransportTrigger>();

                    if (triggerComponent != null)
                    {
                        if (activeTriggerIndex == -1)
                        {
                            activeTriggerIndex = iTrigger;
                        }


                        if (triggerComponent.code == playerDestinationEntranceCode)
                        {
                            targetTriggerIndex = iTrigger;


                            triggerComponent.PerformPreArrivalMechanisms();


                            break;
                        }
                    }
                }
            }
        }
        // activeTriggerIndex is set only inside the scan above, so transloadTriggers is non-null
        // here.
        if (targetTriggerIndex == -1 && activeTriggerIndex != -1)
        {
            Debug.Log("Debug : GameController : didn't find requested code in an active transport trigger, gonna use first active trigger found.");

            transloadTrigger = transloadTriggers[activeTriggerIndex];

            targetTriggerIndex = activeTriggerIndex;
            triggerComponent = transloadTrigger.GetComponent<MapTransportTrigger>();

            triggerComponent.PerformPreArrivalMechanisms();
        }



        if (playerControllerObject != null)
        {
	        if (playerController != null)
	        {
                // The default pose comes first. When a trigger was chosen, it is replaced by the
                // trigger's arrival pose, computed from the player's collider.
                playerTransportedPosition = new Vector3(PLAYER_CREATION_POSITION_X, PLAYER_CREATION_POSITION_Y, PLAYER_CREATION_POSITION_Z);
                playerTransportedForward = new Vector3(PLAYER_CREATION_FORWARD_X, PLAYER_CREATION_FORWARD_Y, PLAYER_CREATION_FORWARD_Z);

                if (targetTriggerIndex != -1)
                {
	                playerTransportedPosition = triggerComponent.GetArrivalPosition(playerControllerObject.GetComponent<Collider>());
                    Debug.Log("Debug : GameController : playerTransportedPosition = " + playerTransportedPosition + ".");
                    playerTransportedForward = triggerComponent.GetArrivalForward();
		        }

                playerController.SetIntoScene(nodes, playerTransportedPosition, playerTransportedForward);
                SetPlayerBlockage(false, false, false);
	        }
	        if (cameraMovement != null)
	        {
	            cameraMovement.RedefineOriginalProperties(cameraPropertyProvider, playerControllerObject);
	        }
        }




        // The arrived location is recorded and the character save is written, so the save reflects
        // the scene just entered.
        currentSceneIndex = playerDestinationSceneIndex;
        currentEntranceCode = playerDestinationEntranceCode;
        SaveCharacterState();

        
        if (screenFader != null)
        {
            // Fades in. Update resets darkEvent to -1 once the fade is over.
            screenFader.FadeIn(0f);
            fadeInRequested = true;
        }

        if (backgroundMusic != null && musicController != null)
        {
            musicController.Play();
        }
    }


    // - ONLY FOR DARK EVENTS   -
    private void Update()
    {
        bool                        needNewFadeIn = false;
        MiniGameSavedState          state = null;


        bool                         playLoadedMusic = true;



        if (screenFader != null)
        {
            // AFTER SCREEN IS TOTALLY BLACK
            if (fadeOutRequested == true && screenFader.FadeOutOver() == true)
            {
                switch (darkEvent)
                {
                    // DARK_EVENT_LOAD_SCENE
                    case 0:

                        // Scene loading waits for the music controller to finish. While it has
                        // not, playLoadedMusic is false, fadeOutRequested stays set, and the check
                        // repeats next frame.
                        if (musicController != null && backgroundMusic != null)
                        {
                            if (musicController.CurrentlyFinished() == false)
                            {
                                playLoadedMusic = false;
                            }
                            else
                            {
                                SceneManager.LoadScene(playerDestinationSceneIndex);
                            }
                        }
                        else
                        {
                            SceneManager.LoadScene(playerDestinationSceneIndex);
                        }

                        break;


                    // DARK EVENT_REMOVE_OBJECT
                    case 1:

                        // A removal fades back in at default speed and unblocks the player at
                        // once, without waiting for the fade-in.
                        if (objectToRemove != null)
                        {
                            Destroy(objectToRemove);
                            objectToRemove = null;
                        }

                        screenFader.FadeIn(0f);
                        fadeInRequested = true;


                        SetPlayerBlockage(false, false, false);

                        break;


                    // DARK EVENT_TRANSPORT
                    case 2:
                        if (objectToTransport != null)
                        {
                            ForceObjectIntoPosition(objectToTransport, objectTransportedPosition, objectTransportedForward);
                        }

                        // The player stays blocked here; the unblock comes when the fade-in is
                        // over.
                        screenFader.FadeIn(3f);

                        fadeInRequested = true;  // Done by set default.
                        break;


                    // DARK_EVENT_TRANSFORM_OBJECT
                    case 3:

                        TransformObject();

                        screenFader.FadeIn(3f);
                        fadeInRequested = true;     // Done by set default.
                        break;

                    default:
                        break;
                }


                // Only a scene load still waiting for music keeps fadeOutRequested set; every
                // other case clears it after one run.
                if (playLoadedMusic == true)
                {
                    fadeOutRequested = false;
                }
            }

            
            // AFTER SCREEN IS TOTALLY CLEAR
            if (fadeInRequested == true && screenFader.FadeInOver() == true)
            {
                switch (darkEvent)
                {
                    case 2:
                        darkEvent = -1;


                        // darkEvent is reset before the requester is told, so EndTransportation
                        // may start another transport or fade. That sets darkEvent again, which
                        // suppresses both the unblock and the reset below.
                        if (transportingController != null)
                        {
                            transportingController.EndTransportation();
                            transportingController = null;
                        }


                        // ->  MUST BLOCK PLAYER FOR AWHILE, BECAUSE TRANSPORTING IS NOT INSTANT  <-
                        // Negated event may have reactivated player interaction, because this event may be activated too.
                        if (darkEvent != -1)
                        {
                            needNewFadeIn = true;
                        }
                        else
                        {
                            SetPlayerBlockage(false, false, false);
                        }


                        break;



                    // Camera removal depends on transformingWithCamera, which is set when the
                    // transformation's camera event was requested.
                    case 3:

                        SetPlayerBlockage(false, false, false);


                        // If mini-game was already destroyed, was camera event already removed.
                        if (cameraMovement != null && transformingWithCamera == true)
                        {
                            cameraMovement.RemoveEvent();
                        }


                        break;

                    default:
                        break;
                }


                fadeInRequested = false;


                if (needNewFadeIn == false)
                {
                    darkEvent = -1;
                }
            }
        }
    }



    public GameObject GetMainCamera()
    {
        return cameraMovementObject;
    }

    public GameObject GetPlayer()
    {
        return playerControllerObject;
    }


    public PlayerController GetPlayerController()
    {
        return playerController;
    }

    public MusicController GetMusicController()
    {
        return musicController;
    }


    public HashIDs GetHashIDs()
    {
        return hash;
    }


    public int GetScreenProportionMode()
    {
        return screenProportionMode;
    }

    
    /// <summary>
    /// Public fades for other scripts. Each clears the opposite request flag so Update watches only
    /// this fade. darkEvent is not touched, so when the fade ends Update runs whatever dark event
    /// is pending, if any.
    /// </summary>
    public void RequestFadeIn(float customFadeSpeed = 0f)
    {
        if (screenFader != null)
        {
            fadeOutRequested = false;
            screenFader.FadeIn(customFadeSpeed);
            fadeInRequested = true;
        }
    }

    public void RequestFadeOut(float customFadeSpeed = 0f)
    {
        if (screenFader != null)
        {
            fadeInRequested = false;
            screenFader.FadeOut(customFadeSpeed);
            fadeOutRequested = true;
        }
    }

    /// <summary>
    /// Without a fader both fade queries report true, so callers waiting on a fade do not stall.
    /// </summary>
    public bool FadedIn()
    {
        if (screenFader != null)
        {
            return screenFader.FadeInOver();
        }


        return true;
    }

    public bool FadedOut()
    {
        if (screenFader != null)
        {
            return screenFader.FadeOutOver();
        }


        return true;
    }



    /// <summary>
    /// Starts play for a user. Outside server mode, the save folder becomes persistentDataPath plus
    /// the trimmed name, or persistentDataPath itself for a null or blank name, and is created if
    /// missing. The player is created before progress is loaded, because loading fills its
    /// inventory. The first scene is the default, replaced by a valid saved location, replaced in
    /// turn by a valid override. Example: saved 3/2 with override -1/-1 goes to scene 3, entrance
    /// 2.
    /// </summary>
    public void EnterWorld(string newUserName, int overrideFirstSceneIndex, int overrideFirstEntranceCode)
    {
        int                 targetSceneIndex = -1;
        int                 targetEntranceCode = -1;


        Debug.Log("Debug : GameController : EnterWorld.");


        if (serverMode == false)
        {
            if (newUserName != null)
            {
                newUserName = newUserName.Trim();
            }

            if (String.IsNullOrEmpty(newUserName) == false)
            {
                userName = newUserName;
                userDataPath = Application.persistentDataPath + "/" + userName;
            }
            else
            {
                userName = null;
                userDataPath = Application.persistentDataPath;
            }

            if (Directory.Exists(userDataPath) == false)
            {
                Directory.CreateDirectory(userDataPath);
            }
            userDataPath += "/";
        }


        

        targetSceneIndex = defaultFirstSceneIndex;
        targetEntranceCode = defaultFirstEntranceCode;


        CreatePlayer();
        LoadProgress();



        // A location pair applies only if the scene index lies within the build settings and the
        // entrance code is not negative.
        if (loadedSceneIndex > -1 && loadedSceneIndex < SceneManager.sceneCountInBuildSettings)
        {
            if (loadedEntranceCode > -1)
            {
                    targetSceneIndex = loadedSceneIndex;
                    targetEntranceCode = loadedEntranceCode;
            }
        }


        if (overrideFirstSceneIndex > -1 && overrideFirstSceneIndex < SceneManager.sceneCountInBuildSettings)
        {
            if (overrideFirstEntranceCode > -1)
            {
                targetSceneIndex = overrideFirstSceneIndex;
                targetEntranceCode = overrideFirstEntranceCode;
            }
        }


        RequestTransportToScene(targetSceneIndex, targetEntranceCode);
    }



    // Item-related activities :
    public ItemDatabase GetItemDatabase()
    {
        return itemDatabase;
    }


    /// <summary>
    /// Shows the received item's name and sound through the item interface when both the database
    /// and the interface exist. The local interface re-evaluates its conditions in any case.
    /// </summary>
    public void DisplayObtainedItem(int itemCode, bool quietly)
    {
        string              itemName = string.Empty;
        AudioClip           targetSound = null;


        if (itemDatabase != null && itemInterface != null)
        {
            itemName = itemDatabase.GetNameFromCode(itemCode);
            targetSound = itemDatabase.GetSoundFromCode(itemCode);

            itemInterface.DisplayReceived(itemName, targetSound, quietly);
        }


        if (localInterface != null)
        {
            localInterface.EvaluateConditions();
        }
    }



    /// <summary>
    /// Stops any playing assistance clip and plays the first provided one. A null first clip, or an
    /// empty array, leaves the source silent; a null array changes nothing.
    /// </summary>
    public void UseAssistanceAudio(AudioClip[] audioClips)
    {
        if (assistanceAudioSource != null && audioClips != null)
        {
            if (assistanceAudioSource.isPlaying)
            {
                assistanceAudioSource.Stop();
            }


            // Currently only uses the first provided clip.
            if (audioClips.Length > 0)
            {
                assistanceAudioClip = audioClips[0];
                if (assistanceAudioClip != null)
                {
                    assistanceAudioSource.clip = assistanceAudioClip;
                    assistanceAudioSource.Play();
                }
            }
        }
    }



    // Game 'dump' related methods :
    public void UpdateMiniGameStates(MiniGameSavedState newState)
    {
        MiniGameSavedState[]       newArray = null;
        MiniGameSavedState         storedState = null;


        // A state with a known id overwrites the stored entry's values in place, keeping the
        // stored object; a new id appends the given state itself. Example: ids [4, 9] plus id 9
        // update the second entry, while adding id 5 gives [4, 9, 5].
        if (newState != null)
        {
            if (miniGameStates != null)
            {
                for (int iMState = 0; iMState < miniGameStates.Length; iMState++)
                {
                    storedState = miniGameStates[iMState];

                    if (storedState != null)
                    {
                        if (storedState.id == newState.id)
                        {
                            storedState.stateValues = newState.stateValues;
                            return;
                        }
                    }
                }


                newArray = new MiniGameSavedState[miniGameStates.Length + 1];
                for (int iOlder = 0; iOlder < miniGameStates.Length; iOlder++)
                {
                    newArray[iOlder] = miniGameStates[iOlder];
                }
                newArray[newArray.Length - 1] = newState;

                miniGameStates = newArray;
            }
            else
            {
                miniGameStates = new MiniGameSavedState[1];
                miniGameStates[0] = newState;
            }
        }
    }

    /// <summary>
    /// Same merge as UpdateMiniGameStates, applied to the world states kept for events and
    /// transformations.
    /// </summary>
    public void UpdateWorldStates(MiniGameSavedState newState)
    {
        MiniGameSavedState[]       newArray = null;
        MiniGameSavedState         storedState = null;


        if (newState != null)
        {
            if (worldStates != null)
            {
                for (int iWState = 0; iWState < worldStates.Length; iWState++)
                {
                    storedState = worldStates[iWState];

                    if (storedState != null)
                    {
                        if (storedState.id == newState.id)
                        {
                            storedState.stateValues = newState.stateValues;
                            return;
                        }
                    }
                }


                newArray = new MiniGameSavedState[worldStates.Length + 1];
                for (int iOlder = 0; iOlder < worldStates.Length; iOlder++)
                {
                    newArray[iOlder] = worldStates[iOlder];
                }
                newArray[newArray.Length - 1] = newState;

                worldStates = newArray;
            }
            else
            {
                worldStates = new MiniGameSavedState[1];
                worldStates[0] = newState;
            }
        }
    }



    /// <summary>
    /// Writes all three parts, to files or to the server depending on serverMode.
    /// </summary>
    public void SaveProgress()
    {
        SaveCharacterState();
        SaveMiniGameStates();
        SaveWorldStates();
    }

    /// <summary>
    /// Outside server mode, serializes the inventory and current location into the character file.
    /// The location fields are filled only when a player exists; otherwise the pack keeps its own
    /// defaults. Only MethodAccessException is caught.
    /// </summary>
    public void SaveCharacterState()
    {
        BinaryFormatter                 binaryManager = null;
	    FileStream                      objectFileHanger = null;
	    PersistentDataCharacter         collectivePack = null;

        ItemInventory                   playerInventory = null;




        if (serverMode == false)
        {
		    binaryManager = new BinaryFormatter();


		    try
		    {
			    // File.Create replaces any earlier save under the same name.
			    objectFileHanger = File.Create(userDataPath + FILE_NAME_CHARACTER);
			    collectivePack = new PersistentDataCharacter();


            	if (playerController != null)
            	{
                    playerInventory = playerController.GetItemInventory();

                	if (playerInventory != null)
                	{
                        collectivePack.playerItemCodes = playerInventory.GetItemCodesCopy();
                        collectivePack.playerItemQuantities = playerInventory.GetItemQuantitiesCopy();
                	}

                    collectivePack.playerSceneIndex = currentSceneIndex;
                    collectivePack.playerEntranceCode = currentEntranceCode;
				}

			    // Serializes the whole pack with BinaryFormatter. The matching load binds types
			    // through SavedDataBinder.
			    binaryManager.Serialize(objectFileHanger, collectivePack);
			    objectFileHanger.Close();

			    Debug.Log("Debug : GameController : saved to \"" + userDataPath + "CharacterState.dat\".");
			}
			catch (MethodAccessException e)
			{
				Debug.Log("Debug : GameController : character state save failed. Methods from class File cannot be accessed.");
			}
        }
        else
        {
            SaveCharacterAtServer();
        }
    }

    /// <summary>
    /// Writes the whole mini-game state array to its file, or sends all states to the server in
    /// server mode.
    /// </summary>
    public void SaveMiniGameStates()
    {
        BinaryFormatter           binaryManager = null;
	    FileStream                objectFileHanger = null;
	    PersistentDataMiniGames   collectivePack = null;



		    if (serverMode == false)
		    {
				binaryManager = new BinaryFormatter();


				try
				{
				    objectFileHanger = File.Create(userDataPath + FILE_NAME_MINIGAMES);
				    collectivePack = new PersistentDataMiniGames();
	
				    collectivePack.miniGameStates = miniGameStates;

				    binaryManager.Serialize(objectFileHanger, collectivePack);
				    objectFileHanger.Close();

				    Debug.Log("Debug : GameController : saved to \"" + userDataPath + "MiniGamesState.dat\".");
				}
				catch (MethodAccessException e)
				{
					Debug.Log("Debug : GameController : minigame states save failed. Methods from class File cannot be accessed.");
				}
		    }
        else
        {
            SaveMiniGamesAtServer(-1);
        }
    }

    /// <summary>
    /// Same as SaveMiniGameStates for the world states, wrapped in the same pack type.
    /// </summary>
    public void SaveWorldStates()
    {
        BinaryFormatter           binaryManager = null;
	    FileStream                objectFileHanger = null;
	    PersistentDataMiniGames   collectivePack = null;



		    if (serverMode == false)
		    {
			    binaryManager = new BinaryFormatter();

				try
				{
				    objectFileHanger = File.Create(userDataPath + FILE_NAME_WORLD);
				    collectivePack = new PersistentDataMiniGames();

				    collectivePack.miniGameStates = worldStates;

				    binaryManager.Serialize(objectFileHanger, collectivePack);
				    objectFileHanger.Close();

				    Debug.Log("Debug : GameController : saved to \"" + userDataPath + "WorldState.dat\".");
				}
				catch (MethodAccessException e)
				{
					Debug.Log("Debug : GameController : world state save failed. Methods from class File cannot be accessed.");
				}
		    }
        else
        {
            SaveWorldStatesAtServer(-1);
        }
    }



    /// <summary>
    /// Builds a JSON object with field "wch" set to 1, an "inv" object mapping each item code as
    /// text to its quantity, and "si" and "ec" holding the scene index and entrance code, then
    /// sends it. Pairs are written only up to the shorter array: codes [5, 7] with quantities [2]
    /// give {"5": 2}. Nothing is sent without a recorder.
    /// </summary>
    private void SaveCharacterAtServer()
    {
        ItemInventory               playerInventory = null;
        int[]                       itemCodes = null;
        int[]                       itemQuantities = null;
        int                         nEntries = 0;
        int                         nQuantities = 0;
        JSONObject                  jsonObject = null;
        JSONObject                  jsonChildObject = null;


        if (serverRecorder != null)
        {
            jsonObject = new JSONObject(JSONObject.Type.OBJECT);
            jsonObject.AddField("wch", 1);


            // Player Inventory Save.
            if (playerController != null)
            {
                playerInventory = playerController.GetItemInventory();

                if (playerInventory != null)
                {
                    itemCodes = playerInventory.GetItemCodesCopy();
                    itemQuantities = playerInventory.GetItemQuantitiesCopy();

                    if (itemCodes != null && itemQuantities != null)
                    {
                        jsonChildObject = new JSONObject(JSONObject.Type.OBJECT);

                        // Assumes only one of item quantities is incorrect.
                        nEntries = itemCodes.Length;
                        nQuantities = itemQuantities.Length;


                        for (int iInv = 0; iInv < nEntries; iInv++)
                        {
                            if (iInv < nQuantities)
                            {
                                jsonChildObject.AddField(itemCodes[iInv].ToString(), itemQuantities[iInv]);
                            }
                        }


                        jsonObject.AddField("inv", jsonChildObject);
                    }
                }
            }


            // Scene and Entrance Code.
            jsonObject.AddField("si", currentSceneIndex);
            jsonObject.AddField("ec", currentEntranceCode);


            serverRecorder.SendSaveRequest(jsonObject);
        }
    }

    /// <summary>
    /// Sends mini-game states as JSON: field "wm" is 1 and "mgs" maps each state id as text to an
    /// array of its values. A negative id sends every non-null state; otherwise only the first
    /// state with that id is sent. Nothing is sent when no state qualifies, or when the recorder or
    /// state array is missing.
    /// </summary>
    private void SaveMiniGamesAtServer(int miniGameId = -1)
    {
        MiniGameSavedState   state = null;
        int[]                stateValues = null;
        JSONObject           jsonObject = null;
        JSONObject           jsonChildObject = null;
        JSONObject           jsonLineObject = null;
        bool                 stateFound = false;



        if (serverRecorder != null && miniGameStates != null)
        {
            if (miniGameId < 0)
            {
                jsonChildObject = new JSONObject(JSONObject.Type.OBJECT);

                // Method doesn't currently save de character state to the server.
                for (int iMState = 0; iMState < miniGameStates.Length; iMState++)
                {
                    state = miniGameStates[iMState];

                    if (state != null)
                    {
                        stateFound = true;

                        jsonLineObject = new JSONObject(JSONObject.Type.ARRAY);
                        jsonChildObject.AddField(state.id.ToString(), jsonLineObject);

                        stateValues = state.stateValues;
                        for (int iState = 0; iState < stateValues.Length; iState++)
                        {
                            jsonLineObject.Add(stateValues[iState]);
                        }
                    }
                }

                jsonObject = new JSONObject(JSONObject.Type.OBJECT);
                jsonObject.AddField("wm", 1);
                jsonObject.AddField("mgs", jsonChildObject);
            }
            else
            {
                jsonChildObject = new JSONObject(JSONObject.Type.OBJECT);

                for (int iMState = 0; iMState < miniGameStates.Length; iMState++)
                {
                    state = miniGameStates[iMState];

                    if (state != null && state.id == miniGameId)
                    {
                        stateFound = true;

                        jsonLineObject = new JSONObject(JSONObject.Type.ARRAY);
                        jsonChildObject.AddField(state.id.ToString(), jsonLineObject);

                        stateValues = state.stateValues;
                        for (int iState = 0; iState < stateValues.Length; iState++)
                        {
                            jsonLineObject.Add(stateValues[iState]);
                        }

                        break;
                    }
                }

                jsonObject = new JSONObject(JSONObject.Type.OBJECT);
                jsonObject.AddField("wm", 1);
                jsonObject.AddField("mgs", jsonChildObject);
            }


            if (stateFound == true)
            {
                serverRecorder.SendSaveRequest(jsonObject);
            }
        }
    }

    /// <summary>
    /// Same shape as SaveMiniGamesAtServer, with field "we" and the map under "evs", covering world
    /// states.
    /// </summary>
    private void SaveWorldStatesAtServer(int eventId = -1)
    {
        MiniGameSavedState   state = null;
        int[]                stateValues = null;
        JSONObject           jsonObject = null;
        JSONObject           jsonChildObject = null;
        JSONObject           jsonLineObject = null;
        bool                 stateFound = false;



        if (serverRecorder != null && worldStates != null)
        {
            if (eventId < 0)
            {
                jsonChildObject = new JSONObject(JSONObject.Type.OBJECT);

                // Method doesn't currently save de character state to the server.
                for (int iWState = 0; iWState < worldStates.Length; iWState++)
                {
                    state = worldStates[iWState];

                    if (state != null)
                    {
                        stateFound = true;

                        jsonLineObject = new JSONObject(JSONObject.Type.ARRAY);
                        jsonChildObject.AddField(state.id.ToString(), jsonLineObject);

                        stateValues = state.stateValues;
                        for (int iState = 0; iState < stateValues.Length; iState++)
                        {
                            jsonLineObject.Add(stateValues[iState]);
                        }
                    }
                }

                jsonObject = new JSONObject(JSONObject.Type.OBJECT);
                jsonObject.AddField("we", 1);
                jsonObject.AddField("evs", jsonChildObject);
            }
            else
            {
                jsonChildObject = new JSONObject(JSONObject.Type.OBJECT);

                for (int iWState = 0; iWState < worldStates.Length; iWState++)
                {
                    state = worldStates[iWState];

                    if (state != null && state.id == eventId)
                    {
                        stateFound = true;

                        jsonLineObject = new JSONObject(JSONObject.Type.ARRAY);
                        jsonChildObject.AddField(state.id.ToString(), jsonLineObject);

                        stateValues = state.stateValues;
                        for (int iState = 0; iState < stateValues.Length; iState++)
                        {
                            jsonLineObject.Add(stateValues[iState]);
                        }

                        break;
                    }
                }

                jsonObject = new JSONObject(JSONObject.Type.OBJECT);
                jsonObject.AddField("we", 1);
                jsonObject.AddField("evs", jsonChildObject);
            }


            if (stateFound == true)
            {
                serverRecorder.SendSaveRequest(jsonObject);
            }
        }
    }


    /// <summary>
    /// Outside server mode, deletes the three save files in the user's folder, or in
    /// persistentDataPath for a null or blank name, and removes the folder only for a named user.
    /// Nothing happens if the folder is missing. In server mode, the recorder is asked to erase and
    /// the cached server reply is dropped.
    /// </summary>
    public void EraseProgress(string userNameToErase)
    {
        string              eraseUserDataPath = null;


        Debug.Log("Debug : GameController : EraseProgress.");


        if (serverMode == false)
        {
            if (userNameToErase != null)
            {
                userNameToErase = userNameToErase.Trim();
            }

            if (String.IsNullOrEmpty(userNameToErase) == false)
            {
                eraseUserDataPath = Application.persistentDataPath + "/" + userNameToErase;
            }
            else
            {
                userNameToErase = null;
                eraseUserDataPath = Application.persistentDataPath;
            }

            if (Directory.Exists(eraseUserDataPath) == true)
            {
                File.Delete(eraseUserDataPath + "/CharacterState.dat");
                File.Delete(eraseUserDataPath + "/MiniGamesState.dat");
                File.Delete(eraseUserDataPath + "/WorldState.dat");


                if (userNameToErase != null)
                {
                    Directory.Delete(eraseUserDataPath);
                }
            }
        }
        else
        {
            if (serverRecorder != null)
            {
                serverRecorder.SendEraseProgressRequest();

                jsonServerLoaded = null;
            }
        }
    }



    /// <summary>
    /// In server mode, the cached reply is parsed into the staged character fields and both state
    /// arrays, then dropped. The file loaders run afterwards in either mode; in server mode they
    /// skip the files but still apply the staged inventory and log the states.
    /// </summary>
    private void LoadProgress()
    {
        if (serverMode == true)
        {
            if (jsonServerLoaded != null)
            {
                LoadCharacterFromJson(jsonServerLoaded);
                LoadMiniGamesFromJson(jsonServerLoaded);
                LoadWorldStateFromJson(jsonServerLoaded);
            }


            jsonServerLoaded = null;
        }
        

        LoadCharacterState();
        LoadMiniGameStates();
        LoadWorldStates();
    }

    /// <summary>
    /// Reads the character file through SavedDataBinder into the staged fields, then applies the
    /// staged inventory to the player. A missing file, or a SerializationException (which includes
    /// types refused by the binder), leaves the staged fields as they were.
    /// </summary>
    private void LoadCharacterState()
    {
        BinaryFormatter             binaryManager = null;
		FileStream                  objectFileHanger = null;

		ItemInventory               playerInventory = null;

		PersistentDataCharacter     collectivePack = null;





        if (serverMode == false)
        {
    		try
    		{
    			if (File.Exists(userDataPath + FILE_NAME_CHARACTER) == true)
    			{
    		        binaryManager = new BinaryFormatter();
    		        // The binder limits which types the stream may name.
    		        binaryManager.Binder = new SavedDataBinder();
    		        objectFileHanger = File.Open(userDataPath + FILE_NAME_CHARACTER, FileMode.Open);
    
                    try
                    {
    				    collectivePack = (PersistentDataCharacter)binaryManager.Deserialize(objectFileHanger);
                    }
                    catch (SerializationException se)
                    {
                        Debug.Log("Debug : GameController : load failed. SerializationException = " + se.ToString() + ".");
                        collectivePack = null;
                    }

    				objectFileHanger.Close();


                    if (collectivePack != null)
                    {
						Debug.Log("Debug : GameController : loaded from file \"" + userDataPath + "CharacterState.dat\".");


                        loadedItemCodes = collectivePack.playerItemCodes;
                        loadedItemQuantities = collectivePack.playerItemQuantities;
                        loadedSceneIndex = collectivePack.playerSceneIndex;
                        loadedEntranceCode = collectivePack.playerEntranceCode;
                    }
    			}
    			else
    			{
    				Debug.Log("Debug : GameController : load failed. File \"" + userDataPath + "CharacterState.dat\" does not exist.");
    			}
    		}
    		catch (MethodAccessException e)
    		{
    			Debug.Log("Debug : GameController : character state load failed. Methods from class File cannot be accessed.");
    		}
        }


        // The staged inventory is applied whether it came from the file or from server JSON.
        if (playerController != null && loadedItemCodes != null && loadedItemQuantities != null)
        {
            playerInventory = playerController.GetItemInventory();
            if (playerInventory != null)
            {
                playerInventory.LoadState(loadedItemCodes, loadedItemQuantities, false);

                if (itemDatabase != null)
                {
                    for (int iItem = 0; iItem < loadedItemCodes.Length; iItem++)
                    {
                        Debug.Log("Debug : GameController : loaded " + loadedItemQuantities[iItem] 
                                + " of item \"" + itemDatabase.GetNameFromCode(loadedItemCodes[iItem]) + "\".");
                    }
                }
            }
        }

        if (loadedSceneIndex != -1)
        {
            Debug.Log("Debug : GameController : loaded to scene " + loadedSceneIndex + ".");
        }
        if (loadedEntranceCode != -1)
        {
            Debug.Log("Debug : GameController : loaded to entrance " + loadedEntranceCode + ".");
        }
    }

    /// <summary>
    /// Replaces miniGameStates with the file's array when it deserializes. A missing or unreadable
    /// file keeps the current array, which in server mode is the one parsed from JSON.
    /// </summary>
    private void LoadMiniGameStates()
    {
        BinaryFormatter           binaryManager = null;
        FileStream                objectFileHanger = null;

        PersistentDataMiniGames   collectivePack = null;

        MiniGameSavedState        state = null;


            if (serverMode == false)
            {
				try
				{
				    if (File.Exists(userDataPath + FILE_NAME_MINIGAMES) == true)
				    {
				        binaryManager = new BinaryFormatter();
				        binaryManager.Binder = new SavedDataBinder();
				        objectFileHanger = File.Open(userDataPath + FILE_NAME_MINIGAMES, FileMode.Open);
        
                        try
                        {
				            collectivePack = (PersistentDataMiniGames)binaryManager.Deserialize(objectFileHanger);
                        }
                        catch (SerializationException se)
                        {
                            Debug.Log("Debug : GameController : load failed. SerializationException = " + se.ToString() + ".");
                            collectivePack = null;
                        }

					    objectFileHanger.Close();

                        if (collectivePack != null)
                        {
						    Debug.Log("Debug : GameController : loaded from file \"" + userDataPath + "MiniGamesState.dat\".");

                            miniGameStates = collectivePack.miniGameStates;
                        }
				    }
				    else
				    {
					    Debug.Log("Debug : GameController : load failed. File \"" + userDataPath + "MiniGamesState.dat\" does not exist.");
				    }
				}
				catch (MethodAccessException e)
				{
					Debug.Log("Debug : GameController : minigame states load failed. Methods from class File cannot be accessed.");
				}
            }


            if (miniGameStates != null)
            {
                for (int iMState = 0; iMState < miniGameStates.Length; iMState++)
                {
                    state = miniGameStates[iMState];
                    if (state != null)
                    {
                        state.PrintDebug();
                    }
                }
            }
    }

    /// <summary>
    /// Same as LoadMiniGameStates for the world state file and the worldStates array.
    /// </summary>
    private void LoadWorldStates()
    {
        BinaryFormatter           binaryManager = null;
        FileStream                objectFileHanger = null;

        PersistentDataMiniGames   collectivePack = null;

        MiniGameSavedState        state = null;


            if (serverMode == false)
            {
				try
				{
				    if (File.Exists(userDataPath + FILE_NAME_WORLD) == true)
				    {
				        binaryManager = new BinaryFormatter();
				        binaryManager.Binder = new SavedDataBinder();
				        objectFileHanger = File.Open(userDataPath + FILE_NAME_WORLD, FileMode.Open);
        
                        try
                        {
				            collectivePack = (PersistentDataMiniGames)binaryManager.Deserialize(objectFileHanger);
                        }
                        catch (SerializationException se)
                        {
                            Debug.Log("Debug : GameController : load failed. SerializationException = " + se.ToString() + ".");
                            collectivePack = null;
                        }

					    objectFileHanger.Close();

                        if (collectivePack != null)
                        {
						    Debug.Log("Debug : GameController : loaded from file \"" + userDataPath + "WorldState.dat\".");

                            worldStates = collectivePack.miniGameStates;
                        }
				    }
				    else
				    {
					    Debug.Log("Debug : GameController : load failed. File \"" + userDataPath + "WorldState.dat\" does not exist.");
				    }
				}
				catch (MethodAccessException e)
				{
					Debug.Log("Debug : GameController : world state load failed. Methods from class File cannot be accessed.");
				}
            }


            if (worldStates != null)
            {
                for (int iWState = 0; iWState < worldStates.Length; iWState++)
                {
                    state = worldStates[iWState];
                    if (state != null)
                    {
                        state.PrintDebug();
                    }
                }
            }
    }


    /// <summary>
    /// Creates the server recorder on first use, discarding the instance if it lacks the component.
    /// A load request is sent only if the recorder has not already sent one, and the starter
    /// delegate is stored to judge the reply.
    /// </summary>
    public void RequestLoadFromServer(string serverUserName, string serverUserPassword, GameStarter gameStarterDelegate = null)
    {
        if (serverRecorderObject == null && serverRecorderModel != null)
        {
            serverRecorderObject = Instantiate(serverRecorderModel, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
            serverRecorder = serverRecorderObject.GetComponent<ServerRecorder>();
            if (serverRecorder != null)
            {
                DontDestroyOnLoad(serverRecorderObject);
            }
            else
            {
                Destroy(serverRecorderObject);
                serverRecorderObject = null;
            }
        }


        if (serverRecorder != null && serverRecorder.RequestSent() == false)
        {
            loadRequestDelegate = gameStarterDelegate;

            serverRecorder.SendLoadRequest(serverUserName, serverUserPassword, this);
        }
    }

    /// <summary>
    /// Asks the stored starter whether to accept, telling it only whether a reply arrived. On
    /// acceptance the reply is cached for LoadProgress and server mode is switched on. Without a
    /// starter, the reply is ignored.
    /// </summary>
    public void ReceiveLoadFromServer(JSONObject jsonObject)
    {
        if (loadRequestDelegate != null)
        {
            if (loadRequestDelegate.ReceiveLoadFromServer(jsonObject != null))
            {
                jsonServerLoaded = jsonObject;
                serverMode = true;
            }
        }
    }

    /// <summary>
    /// Drops the cached reply and returns saving and loading to local files.
    /// </summary>
    public void ExitServerMode()
    {
        jsonServerLoaded = null;
        serverMode = false;     // Done by cleanup.
    }



    // To be called before checkpoint related game states.
    private void LoadCharacterFromJson(JSONObject jsonObject)
    {
        int               keyIndex = -1;
        JSONObject        jsonChildObject = null;
        JSONObject        jsonElementObject = null;
        int               nEntries = 0;
        int               bufferCode = -1;


        // Staged fields are reset first, so a missing field leaves -1 or null. Example: {"inv":
        // {"12": 3}, "si": 4, "ec": 1} stages code 12 with quantity 3, scene 4 and entrance 1. A
        // key that does not parse as an integer gives code 0, because TryParse sets its output to
        // 0 on failure. Numbers are truncated to int.
        loadedItemCodes = null;
        loadedItemQuantities = null;
        loadedSceneIndex = -1;
        loadedEntranceCode = -1;


        if (jsonObject != null)
        {
            // Inventory :

            keyIndex = ServerRecorder.GetKeyIndex(jsonObject, "inv");
            
            if (keyIndex > -1)
            {
                jsonChildObject = jsonObject.list[keyIndex];
                if (jsonChildObject != null)
                {
                    if (jsonChildObject.keys != null)
                    {
                        nEntries = jsonChildObject.keys.Count;
                        if (nEntries > 0)
                        {
                            loadedItemCodes = new int[nEntries];
                            loadedItemQuantities = new int[nEntries];

                            for (int iC = 0; iC < nEntries; iC++)
                            {
                                Int32.TryParse(jsonChildObject.keys[iC], out bufferCode);
                                loadedItemCodes[iC] = bufferCode;
                                loadedItemQuantities[iC] = (int)jsonChildObject.list[iC].n;
                            }
                        }
                    }
                }
            }



            // SceneIndex :

            keyIndex = ServerRecorder.GetKeyIndex(jsonObject, "si");

            if (keyIndex > -1)
            {
                jsonElementObject = jsonObject.list[keyIndex];
                if (jsonElementObject != null)
                {
                    loadedSceneIndex = (int)jsonElementObject.n;
                }
            }



            // EntranceCode :

            keyIndex = ServerRecorder.GetKeyIndex(jsonObject, "ec");

            if (keyIndex > -1)
            {
                jsonElementObject = jsonObject.list[keyIndex];
                if (jsonElementObject != null)
                {
                    loadedEntranceCode = (int)jsonElementObject.n;
                }
            }
        }
    }

    // To be called after completion of mini-game saved states array.
    private void LoadMiniGamesFromJson(JSONObject jsonObject)
    {
        int                 keyIndex = -1;
        JSONObject          jsonChildObject = null;
        JSONObject          jsonLineObject = null;
        int                 nEntries = 0;
        int                 stateValueCount = -1;
        int                 bufferCode = -1;
        int[]               stateValues = null;
        MiniGameSavedState  newState = null;


        // The array is cleared first, so a reply without "mgs" leaves no mini-game states. Each
        // key of "mgs" becomes a state id and its array the state's values: {"mgs": {"3": [1, 0]}}
        // gives one state with id 3 and values [1, 0].
        miniGameStates = null;


        if (jsonObject != null)
        {
            keyIndex = ServerRecorder.GetKeyIndex(jsonObject, "mgs");

            if (keyIndex > -1)
            {
                Debug.Log("Debug : GameController : field \"mgs\" is present in json at index " + keyIndex + ".");

                jsonChildObject = jsonObject.list[keyIndex];
                if (jsonChildObject != null)
                {
                    if (jsonChildObject.keys != null)
                    {
                        nEntries = jsonChildObject.keys.Count;
                        if (nEntries > 0)
                        {
                            miniGameStates = new MiniGameSavedState[nEntries];


                            for (int iM = 0; iM < nEntries; iM++)
                            {
                                newState = new MiniGameSavedState();

                                // Load mini-game state ID.
                                Int32.TryParse(jsonChildObject.keys[iM], out bufferCode);

					            stateValues = null;
                                jsonLineObject = jsonChildObject.list[iM];
                                if (jsonLineObject != null)
                                {
                                    stateValueCount = jsonLineObject.Count;
                                    stateValues = new int[stateValueCount];

                                    for (int jSValue = 0; jSValue < stateValueCount; jSValue++)
                                    {
                                        stateValues[jSValue] = (int)jsonLineObject[jSValue].n;
                                    }
                                }


                                newState.id = bufferCode;
                                newState.stateValues = stateValues;
                                newState.PrintDebug();

                                miniGameStates[iM] = newState;
                            }
                        }
                    }
                }
            }
            else
            {
                Debug.Log("Debug : GameController : no field \"mgs\" was found in received json.");
            }
        }
    }

    // To be called after completion of mini-game saved states array.
    private void LoadWorldStateFromJson(JSONObject jsonObject)
    {
        int                 keyIndex = -1;
        JSONObject          jsonChildObject = null;
        JSONObject          jsonLineObject = null;
        int                 nEntries = 0;
        int                 stateValueCount = -1;
        int                 bufferCode = -1;
        int[]               stateValues = null;
        MiniGameSavedState  newState = null;


        // Same parsing as LoadMiniGamesFromJson, reading "evs" into world states. A reply without
        // that field leaves none.
        worldStates = null;


        if (jsonObject != null)
        {
            keyIndex = ServerRecorder.GetKeyIndex(jsonObject, "evs");

            if (keyIndex > -1)
            {
                Debug.Log("Debug : GameController : field \"evs\" is present in json at index " + keyIndex + ".");

                jsonChildObject = jsonObject.list[keyIndex];
                if (jsonChildObject != null)
                {
                    nEntries = jsonChildObject.keys.Count;
                    worldStates = new MiniGameSavedState[nEntries];


                    for (int iM = 0; iM < nEntries; iM++)
                    {
                        newState = new MiniGameSavedState();

                        // Load event state ID.
                        Int32.TryParse(jsonChildObject.keys[iM], out bufferCode);

					    stateValues = null;
                        jsonLineObject = jsonChildObject.list[iM];
                        if (jsonLineObject != null)
                        {
                            stateValueCount = jsonLineObject.Count;
                            stateValues = new int[stateValueCount];

                            for (int jSValue = 0; jSValue < stateValueCount; jSValue++)
                            {
                                stateValues[jSValue] = (int)jsonLineObject[jSValue].n;
                            }
                        }


                        newState.id = bufferCode;
                        newState.stateValues = stateValues;

                        worldStates[iM] = newState;
                    }
                }
            }
            else
            {
                Debug.Log("Debug : GameController : no field \"evs\" was found in received json.");
            }
        }
    }


    // Restricts saved data files to the game's own types and plain integer values.
    private sealed class SavedDataBinder : SerializationBinder
    {
        /// <summary>
        /// Accepts any type by name from the game's own assembly and, from the core library
        /// assembly, only int, int[] and string. Every other type throws SerializationException,
        /// which the load methods catch and treat as a failed load.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type                boundType = null;


            if (assemblyName == typeof(GameController).Assembly.FullName)
            {
                boundType = typeof(GameController).Assembly.GetType(typeName);
            }
            else if (assemblyName == typeof(int).Assembly.FullName)
            {
                if (typeName == typeof(int).FullName || typeName == typeof(int[]).FullName || typeName == typeof(string).FullName)
                {
                    boundType = Type.GetType(typeName);
                }
            }

            if (boundType == null)
            {
                throw new SerializationException("Type \"" + typeName + "\" is not allowed in saved data.");
            }

            return boundType;
        }
    }
}
