/*
 * Runs a puzzle mini game where the player picks a piece, drags it with the mouse across a plane
 * facing a reference camera, and turns it through menu items. StartInteractions builds the camera
 * reference first, then measures each selectable object's depth along the reference's forward
 * axis. SetAsSelected turns that depth into world displacement per screen pixel, and Update moves
 * the dragged piece by the mouse offset measured from where the drag began. SetChosenIndex maps
 * menu choices to Euler-angle spins. CeaseInteractions destroys the reference, so the next
 * StartInteractions rebuilds it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniGameControllerTangram : MiniGameController
{
    #region constant definitions

    /// <summary>
    /// Scales the per-pixel step built in SetAsSelected. For example, a depth of 10 and a screen
    /// width of 1000 give 10 / 1000 * 2.05 = 0.0205 units per pixel, so a 100-pixel drag moves the
    /// piece 2.05 units.
    /// </summary>
    public const float HORIZONTAL_CORRECTION_FACTOR = 2.05f;
    public const float VERTICAL_CORRECTION_FACTOR = 1.15f;
    /// <summary>
    /// Axis values pick which Euler component SpinPiece adds to. The smallest and biggest constants
    /// bound the range 0 to 2.
    /// </summary>
    public const int SMALLEST_ROTATION_AXIS = 0;
    public const int ROTATION_AXIS_X = 0;
    public const int ROTATION_AXIS_Y = 1;
    public const int ROTATION_AXIS_Z = 2;
    public const int BIGGEST_ROTATION_AXIS = 2;

    #endregion


    #region public exposed variables

    public GameObject[] referencePieces;
    /// <summary>
    /// Index into branchingIds, read when interactions start. Values outside the array leave the
    /// branch unset.
    /// </summary>
    public int branchingIndexExit;
    public int branchingIndexSuccess;

    /// <summary>
    /// Pick-up plays on an accepted selection. The small rotation sound plays for menu items 0 to
    /// 2, and the large one for any other item.
    /// </summary>
    public AudioClip piecePickUpSound;
    public AudioClip pieceRotateLittleSound;
    public AudioClip pieceRotateLotSound;
    public AudioClip pieceInPositionSound;
    public AudioClip pieceInRotationSound;
    public AudioClip successSound;

    #endregion


    #region private auxiliar variables

    /// <summary>
    /// World displacement per pixel of mouse movement. These stay zero when the selected piece has
    /// no measured depth, and then dragging does not move it.
    /// </summary>
    private Vector3 horizontalMouseToWorld;
    private Vector3 verticalMouseToWorld;
    /// <summary>
    /// Drag anchors. Each frame the offsets are recomputed from these origins rather than
    /// accumulated.
    /// </summary>
    private Vector3 movementOrigin;
    private Vector3 movementOffset;
    private Vector3 pixelMovementOrigin;
    private Vector3 pixelMovementOffset;

    /// <summary>
    /// Indexed like selectableObjects. Null until CalculateObjectDistances runs with a camera
    /// reference.
    /// </summary>
    private float[] cameraPlaneOffsets;
    private GameObject cameraReference;
    /// <summary>
    /// Start as the world X and Y axes, so the drag mapping has directions before any reference
    /// exists.
    /// </summary>
    private Vector3 cameraReferenceRight;
    private Vector3 cameraReferenceUp;
    private GameObject actualCamera;
    private Camera actualCameraComponent;

    /// <summary>
    /// True until StartInteractions succeeds. While true, SetAsSelected ignores every request.
    /// </summary>
    private bool lockingPieces;
    private bool playSuccessSound;

    private string[][] optionLineSets;
    private AudioClip[] optionSounds;
    private Texture2D[] optionIllustrations;

    private GameObject selectedPiece;
    /// <summary>
    /// -1 means no piece is selected.
    /// </summary>
    private int selectedPieceIndex;
    private bool draggingPiece;

    #endregion


    #region inherited methods

    protected override void Awake ()
    {
        base.Awake();

        horizontalMouseToWorld = Vector3.zero;
        verticalMouseToWorld = Vector3.zero;
        movementOrigin = Vector3.zero;
        movementOffset = Vector3.zero;
        pixelMovementOrigin = Vector3.zero;
        pixelMovementOffset = Vector3.zero;

        cameraPlaneOffsets = null;
        cameraReference = null;
        cameraReferenceRight = new Vector3(1.0f, 0.0f, 0.0f);
        cameraReferenceUp = new Vector3(0.0f, 1.0f, 0.0f);
        actualCamera = null;
        actualCameraComponent = null;

        lockingPieces = true;
        playSuccessSound = false;

        optionLineSets = null;
        optionSounds = null;
        optionIllustrations = null;

        selectedPiece = null;
        selectedPieceIndex = -1;
        draggingPiece = false;
    }


    public override void SetGameController(GameController newGameController)
    {
        base.SetGameController(newGameController);

        if (gameController != null) {
            // Cached for CreateCameraReference, which copies this camera's pose when the game has
            // no camera of its own.
            actualCamera = gameController.GetMainCamera ();

            if (actualCamera != null) {
                actualCameraComponent = actualCamera.GetComponent<Camera>();
            }
        }
    }


    protected override void StartInteractions(bool lockHoveringMaterial = false, bool lockSelectionMaterial = false)
    {
        // In this game, all interactions are through the Interface component. Lock all interactions on the actual game objects.
        base.StartInteractions(true, false);

        // Order matters: CalculateObjectDistances leaves the offsets unfilled if the camera
        // reference does not exist yet.
        if (initialized && !stopped) {
            CreateCameraReference ();
            CalculateObjectDistances ();

            lockingPieces = false;

            // Sets the exit branch as soon as play starts, so leaving the game has a branch
            // already chosen.
            if (branchingIds != null) {
                if (branchingIndexExit > -1 && branchingIndexExit < branchingIds.Length) {
                    chosenBranchingId = branchingIds[branchingIndexExit];
                    branchingIdSet = true;
                }
            }
        }
    }


    protected virtual void CreateCameraReference()
    {
        // Without its own camera, the game copies the main camera's pose on every call and reuses
        // the object. With its own camera, a reference is built only when the camera can neither
        // move nor rotate, and only the first time. Otherwise no reference exists, and the drag
        // vectors stay zero.
        if (!ownCamera) {
            if (actualCamera != null) {
                if (cameraReference == null) {
                    cameraReference = new GameObject ("tangramCameraReference");
                }

                cameraReference.transform.position = actualCamera.transform.position;
                cameraReference.transform.rotation = actualCamera.transform.rotation;

                cameraReferenceRight = cameraReference.transform.right;
                cameraReferenceUp = cameraReference.transform.up;
            }
        } else {
            if (!camTranslationEnabled && !camRotationEnabled) {
                if (cameraReference == null) {
                    cameraReference = new GameObject ("tangramCameraReference");

                    // Any unknown screen mode falls back to the SN position.
                    switch (screenProportionMode) {
                    case GameController.SCREEN_PROPORTION_MODE_SN:
                    default:
                        cameraReference.transform.position = camFixedPositionSN;
                        break;

                    case GameController.SCREEN_PROPORTION_MODE_TT:
                        cameraReference.transform.position = camFixedPositionTT;
                        break;

                    case GameController.SCREEN_PROPORTION_MODE_PM:
                        cameraReference.transform.position = camFixedPositionPM;
                        break;
                    }

                    cameraReference.transform.rotation = Quaternion.Euler (camFixedRotationDegrees);

                    cameraReferenceRight = cameraReference.transform.right;
                    cameraReferenceUp = cameraReference.transform.up;
                }
            }
        }
    }


    protected virtual void CalculateObjectDistances()
    {
        GameObject currentObject = null;
        Vector3 cameraPosition = Vector3.zero;
        Vector3 cameraDirection = Vector3.zero;
        Vector3 vectorFromCamera = Vector3.zero;
        Vector3 vectorOnDirection = Vector3.zero;
        int numPieces = 0;

        if (cameraReference != null) {
            if (selectableObjects != null) {
                numPieces = selectableObjects.Length;

                if (numPieces > 0) {
                    cameraPosition = cameraReference.transform.position;
                    cameraDirection = cameraReference.transform.forward;

                    cameraPlaneOffsets = new float[numPieces];

                    for (int i = 0; i < numPieces; i++) {
                        currentObject = selectableObjects[i];

                        if (currentObject != null) {
                            // Depth is the length of the camera-to-object vector projected on the
                            // forward axis. For example, with the camera at the origin facing +Z,
                            // an object at (3, 0, 10) gives 10. Magnitude makes depth positive
                            // even behind the camera.
                            vectorFromCamera = currentObject.transform.position - cameraPosition;
                            vectorOnDirection = Vector3.Project(vectorFromCamera, cameraDirection);

                            cameraPlaneOffsets[i] = Vector3.Magnitude(vectorOnDirection);
                        } else {
                            // A zero depth for a missing object gives that slot zero drag vectors.
                            cameraPlaneOffsets[i] = 0.0f;
                        }
                    }
                }
            }
        }
    }


    public override void CeaseInteractions ()
    {
        base.CeaseInteractions();

        if (cameraReference != null) {
            // Clearing the field lets the next StartInteractions create a fresh reference.
            Destroy(cameraReference);
            cameraReference = null;
        }
    }


    protected override MiniGameInterface GetInterfaceComponent()
    {
        if (miniGameInterfaceObject != null) {
            return miniGameInterfaceObject.GetComponent<MiniGameInterfaceMenu>();
        }

        return null;
    }


    protected override void GetMessagesFromSource()
    {
        TextDatabase textDatabase = null;

        base.GetMessagesFromSource();

        textDatabase = TextDatabase.GetInstance ();

        if (textDatabase != null) {
            // Fetches text set 3 with its sounds and illustrations once. Later calls keep the
            // first result.
            if (optionLineSets == null) {
                optionLineSets = textDatabase.GetMessageCopy (3);
                optionSounds = textDatabase.GetSounds (3);
                optionIllustrations = textDatabase.GetIllustrations ();
            }
        }
    }


    protected override void FeedInterfaceMessages()
    {
        string[] lines = null;
        AudioClip sound = null;
        Texture2D illustration = null;

        base.FeedInterfaceMessages();

        if (miniGameInterface != null) {
            if (optionLineSets != null) {
                // Adds one menu item per line set, pairing sounds and illustrations by index, with
                // missing ones left null. This order fixes the menu indices that SetChosenIndex
                // receives.
                for (int i = 0; i < optionLineSets.Length; i++) {
                    lines = optionLineSets[i];

                    sound = null;
                    if (optionSounds != null && optionSounds.Length > i) {
                        sound = optionSounds[i];
                    }

                    illustration = null;
                    if (optionIllustrations != null && optionIllustrations.Length > i) {
                        illustration = optionIllustrations[i];
                    }

                    miniGameInterface.AddMenuItem(lines, sound, illustration, Color.black, true);
                }
            }
        }
    }


    protected override void OpenInterface()
    {
        base.OpenInterface();

        if (miniGameInterface != null) {
            // Menu items stay hidden until a piece is selected.
            if (opened) {
                miniGameInterface.HideMenuItems();
            }
        }
    }


    public override void SetAsSelected (bool selected, int controllerIndex)
    {
        SelectionController pieceController = null;
        bool accepted = false;

        if (!lockingPieces) {
            if (selectableObjects != null && selectionControllers != null) {
                if (controllerIndex > -1 && controllerIndex < selectableObjects.Length && controllerIndex < selectionControllers.Length) {
                    if (selected) {
                        // Selecting a different piece deselects the previous piece's controller,
                        // so only one stays selected.
                        if (selectedPieceIndex != -1 && selectedPieceIndex < selectionControllers.Length && selectedPieceIndex != controllerIndex) {
                            pieceController = selectionControllers[selectedPieceIndex];

                            if (pieceController != null) {
                                pieceController.SetAsSelected (false);
                            }
                        }

                        selectedPieceIndex = controllerIndex;
                        selectedPiece = selectableObjects[controllerIndex];

                        if (selectedPiece != null) {
                            if (miniGameInterface != null) {
                                miniGameInterface.ShowMenuItems ();
                            }

                            PlayAudioClip (piecePickUpSound);

                            accepted = true;
                        }
                    } else {
                        // A deselect request reselects the current piece's controller, so the
                        // selection persists. The request is still accepted, which restarts the
                        // drag from the piece's current position.
                        if (selectedPieceIndex != -1 && selectedPieceIndex < selectionControllers.Length) {
                            pieceController = selectionControllers[selectedPieceIndex];

                            if (pieceController != null) {
                                pieceController.SetAsSelected (true);
                            }
                        }

                        if (selectedPiece != null) {
                            accepted = true;
                        }
                    }
                }
            }
        }

        // Resets every drag anchor so movement is measured from the piece's position and the mouse
        // position at this moment.
        if (accepted) {
            movementOrigin = selectedPiece.transform.position;
            movementOffset = new Vector3 (0.0f, 0.0f, 0.0f);

            pixelMovementOrigin = Input.mousePosition;
            pixelMovementOffset = new Vector3 (0.0f, 0.0f, 0.0f);

            horizontalMouseToWorld = new Vector3 (0.0f, 0.0f, 0.0f);
            verticalMouseToWorld = new Vector3 (0.0f, 0.0f, 0.0f);

            if (cameraPlaneOffsets != null) {
                // Guards against an offsets array that is shorter than the index. The array is
                // sized from selectableObjects when distances are computed.
                if (cameraPlaneOffsets.Length > controllerIndex) {
                    horizontalMouseToWorld = cameraReferenceRight * cameraPlaneOffsets[controllerIndex] / (float)Screen.width * HORIZONTAL_CORRECTION_FACTOR;
                    // For example, a depth of 10 and a screen height of 800 give 10 / 800 * 1.15 =
                    // 0.014375 units per pixel along the camera's up axis.
                    verticalMouseToWorld = cameraReferenceUp * cameraPlaneOffsets[controllerIndex] / (float)Screen.height * VERTICAL_CORRECTION_FACTOR;
                }
            }

            draggingPiece = true;
        }

    }


    public override void ReactToMouseUp(int controllerIndex)
    {
        // Ends the drag. The piece stays where it was left and remains selected.
        draggingPiece = false;
    }


    public override void SetChosenIndex (int menuItemIndex)
    {
        // Items 0 to 2 turn the piece 5 degrees about X, Y or Z. Any other index turns it 50
        // degrees about X. A null selected piece is ignored by SpinPiece.
        switch (menuItemIndex) {
        case 0:
            SpinPiece (selectedPiece, ROTATION_AXIS_X, 5.0f);
            PlayAudioClip (pieceRotateLittleSound);
            break;

        case 1:
            SpinPiece (selectedPiece, ROTATION_AXIS_Y, 5.0f);
            PlayAudioClip (pieceRotateLittleSound);
            break;

        case 2:
            SpinPiece (selectedPiece, ROTATION_AXIS_Z, 5.0f);
            PlayAudioClip (pieceRotateLittleSound);
            break;

        default:
            SpinPiece (selectedPiece, ROTATION_AXIS_X, 50.0f);
            PlayAudioClip (pieceRotateLotSound);
            break;
        }
    }


    private void SpinPiece (GameObject piece, int rotationAxis, float degrees)
    {
        Vector3 rotation = Vector3.zero;

        if (piece != null) {
            // Adds the angle to the Euler angles read back from the transform and rebuilds the
            // rotation from them. Unknown axes fall back to X.
            rotation = piece.transform.eulerAngles;

            switch (rotationAxis) {
            case ROTATION_AXIS_X:
                rotation.x += degrees;
                break;

            case ROTATION_AXIS_Y:
                rotation.y += degrees;
                break;

            case ROTATION_AXIS_Z:
                rotation.z += degrees;
                break;

            default:
                rotation.x += degrees;
                break;
            }

            piece.transform.rotation = Quaternion.Euler (rotation);
        }
    }


    protected override void Update ()
    {
        float horizontalDisplacement = 0.0f;
        float verticalDisplacement = 0.0f;

        base.Update();

        if (initialized && !stopped) {
            if (selectedPiece != null && draggingPiece) {
                // The offset is taken from the drag origin, not from the last frame, so the
                // position depends only on the current mouse position. For example, 100 pixels
                // right with a horizontal vector of (0.0205, 0, 0) puts the piece 2.05 units right
                // of its starting point.
                pixelMovementOffset = Input.mousePosition - pixelMovementOrigin;

                horizontalDisplacement = pixelMovementOffset.x;
                verticalDisplacement = pixelMovementOffset.y;

                movementOffset = horizontalDisplacement * horizontalMouseToWorld + verticalDisplacement * verticalMouseToWorld;

                selectedPiece.transform.position = movementOrigin + movementOffset;
            }
        }
    }

    #endregion
}
