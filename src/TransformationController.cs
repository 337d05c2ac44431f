/*
 * Turns a placed object into its replacement model, optionally moving the acting agent in front of
 * it first. Awake clamps the settings, then runs the base Awake, which calls DefineFixedValues to
 * measure the collider, compute the agent's gap and spawn a floating icon. BeginTransformation
 * either starts a transport, after which EndTransportation starts the transformation, or starts it
 * at once by handing this component to the game controller. TransformObject activates the new
 * model and destroys this object. LoadState and GetState store a single transformed flag,
 * ProvideMessage sends the dialogue, and Update spins the icon.
 */
using UnityEngine;

public class TransformationController : TransportationController
{
    // Minimum allowable distance at which the new model is to be placed from the response agent.
    public const float MIN_AGENT_NEW_DISTANCE = 0.1f;

    // Smallest external replacement trigger code.
    public const int SMALLEST_REPLACEMENT_TRIGGER = 0;
    // Black fade replacement code.
    public const int REPLACEMENT_TRIGGER_BLACK = 0;
    // White fade replacement code.
    public const int REPLACEMENT_TRIGGER_WHITE = 1;
    // External replacement code.
    public const int REPLACEMENT_TRIGGER_EXTERNAL = 2;
    // Biggest external replacement trigger code.
    public const int BIGGEST_REPLACEMENT_TRIGGER = 2;

    // Icon spin speed.
    public const int ICON_SPIN_SPEED = 50;

    public int eventId;

    public int messageId;

    public GameObject newObjectModel;
    public bool movesAgent;
    public float newAgentDistance;
    
    public GameObject iconModel;
    public Vector3 iconDisplacement;
    
    public int requestedItemCode;

    public bool savesState;

    public bool ownCamera;
    public bool camTranslationEnabled;
    public bool camRotationEnabled;
    public Vector3 camFixedPosition;
    public Vector3 camFixedRotationDegrees;
    public Vector3 camProjectionsFromPlayer;
    public Vector3 camRotationFromPlayerDegrees;

    public int dialogueHeightSlot;
    
    public int replacementTrigger;

    public AudioClip transformationSFX;

    /// <summary>
    /// World-space bounds center of this object's collider, or its position when there is none; the
    /// reference point for placing the icon and the agent.
    /// </summary>
    private Vector3 colliderCenter;

    /// <summary>
    /// Distance from the collider center to the agent's near side: the object's half depth plus
    /// newAgentDistance.
    /// </summary>
    private float fixedAgentDistance;

    /// <summary>
    /// Set once a transformation has been handed to the game controller, which blocks repeated
    /// starts.
    /// </summary>
    private bool waitingTransformation;

    /// <summary>
    /// Cleared after the new model is reported, and before a saved transformed state is restored,
    /// so a restore does not report it.
    /// </summary>
    private bool requestRecognition;

    private int dialogueSlot;

    private int replaceTrigger;

    private ShaderAnimatorCircleWaveTrans shaderAnimator;

    private AudioSource audioSource;
    private AudioClip audioClip;

    private GameObject icon;

    protected override void Awake()
    {
        colliderCenter = new Vector3();
        fixedAgentDistance = 0.0f;

        waitingTransformation = false;

        requestRecognition = true;

        dialogueSlot = dialogueHeightSlot;
        // Clamped to 1..3, so 0 becomes 1 and 5 becomes 3.
        if (dialogueSlot < 1)
        {
            dialogueSlot = 1;
        }
        else if (dialogueSlot > 3)
        {
            dialogueSlot = 3;
        }

        replaceTrigger = replacementTrigger;
        if (replaceTrigger < SMALLEST_REPLACEMENT_TRIGGER)
        {
            replaceTrigger = SMALLEST_REPLACEMENT_TRIGGER;
        }
        else if (replaceTrigger > BIGGEST_REPLACEMENT_TRIGGER)
        {
            replaceTrigger = BIGGEST_REPLACEMENT_TRIGGER;
        }

        // The child shader animator is only looked up when the replacement is triggered
        // externally.
        if (replaceTrigger == REPLACEMENT_TRIGGER_EXTERNAL)
        {
            shaderAnimator = gameObject.GetComponentInChildren<ShaderAnimatorCircleWaveTrans>();
        }
        else
        {
            shaderAnimator = null;
        }
        
        audioClip = transformationSFX;
        if (audioClip != null)
        {
            audioSource = GetComponent<AudioSource>();

            if (audioSource != null)
            {
                audioSource.clip = audioClip;
            }
        }
        else
        {
            audioSource = null;
        }

        icon = null;

        // Runs last because the base Awake calls DefineFixedValues, which reads the clamped values
        // and instantiates the icon; setting icon to null after it would drop the reference to
        // that icon.
        base.Awake();
    }

    protected virtual void Start()
    {
        // Done in Start, after Awake calls, so the child animator has been found before it is
        // linked.
        if (shaderAnimator != null)
        {
            // Sets this controller as the coordinator between the shader animator and game controller.
            shaderAnimator.SetTransformerComponent(this);
        }
    }

    protected override void DefineFixedValues()
    {
        Collider collider = null;
        Vector3 colliderExtents = Vector3.zero;
        Vector3 scale = Vector3.zero;
        Collider iconCollider = null;
        Vector3 iconExtents = Vector3.zero;

        float agentHalfLength = 0.0f;
        float iconHalfHeight = 0.0f;
        float iconFullHeight = 0.0f;

        Vector3 iconPosition = Vector3.zero;

        // Retrieves collider center.
        collider = GetComponent<Collider>();
        if (collider == null)
        {
            collider = GetComponentInChildren<Collider>();
        }
        if (collider != null)
        {
            // Bounds are in world space, so the extents already include the object's scale; the
            // scale is read only for logging.
            colliderCenter = collider.bounds.center;

            colliderExtents = collider.bounds.extents;
            Debug.Log("Debug : TransformationController : colliderExtents = " + colliderExtents + ".");
            scale = transform.localScale;
        }
        else
        {
            colliderCenter = transform.position;
        }

        // Finds out fixed transportation parameters.
        if (movesAgent)
        {
            if (newAgentDistance < MIN_AGENT_NEW_DISTANCE)
            {
                newAgentDistance = MIN_AGENT_NEW_DISTANCE;
            }

            // Half the object's depth plus the requested gap, e.g. world extent 1.0 plus 0.1
            // gives 1.1.
            agentHalfLength = colliderExtents.z;
            fixedAgentDistance = agentHalfLength + newAgentDistance;

            // The agent is placed along the object's forward axis and turned to face back toward
            // the object.
            newAgentForward = -1.0f * transform.forward;
        }

        // Instantiates icon if there is any icon to be instantiated.
        if (iconModel != null)
        {
            // The icon's vertical offset is the object's half height plus the icon's own y extent:
            // center y 2, object extent 1.0 and icon extent 0.25 give y 3.25 before
            // iconDisplacement. Without a collider the object extents are zero.
            iconHalfHeight = colliderExtents.y;
            Debug.Log("Debug : TransformationController : colliderExtents.y = " + colliderExtents.y + ", localScale.y = " + scale.y + ".");
            icon = Instantiate(iconModel, Vector3.zero, Quaternion.identity) as GameObject;
            if (icon != null)
            {
                iconCollider = icon.GetComponent<Collider>();
                if (iconCollider != null)
                {
                    iconExtents = iconCollider.bounds.extents;
                    iconFullHeight = iconExtents.y;
                }

                iconPosition.x = colliderCenter.x;
                iconPosition.y = colliderCenter.y + iconHalfHeight + iconFullHeight;
                iconPosition.z = colliderCenter.z;

                // Applies custom icon displacement.
                iconPosition += iconDisplacement;

                icon.transform.position = iconPosition;
            }
        }
    }

    /// <summary>
    /// Accepts only a state whose id matches eventId and that has at least one value. A value of 1
    /// transforms at once without asking the controller to recognize the new model. Returns true
    /// for a matching state even when it is untransformed.
    /// </summary>
    public virtual bool LoadState(MiniGameSavedState savedState)
    {
        int transformationValue = 0;

        int[] stateValues = null;

        if (savedState != null && savedState.id == eventId)
        {
            stateValues = savedState.stateValues;
            if (stateValues != null && stateValues.Length > 0)
            {
                transformationValue = stateValues[0];
                if (transformationValue == 1)
                {
                    requestRecognition = false;
                    TransformObject();
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Encodes the transformed flag as a single value, 1 or 0, tagged with eventId, in the form
    /// LoadState reads.
    /// </summary>
    public virtual MiniGameSavedState GetState(bool transformed)
    {
        MiniGameSavedState savedState = null;

        int[] stateValues = null;

        savedState = new MiniGameSavedState();

        savedState.id = eventId;

        stateValues = new int[1];
        if (!transformed)
        {
            stateValues[0] = 0;
        }
        else
        {
            stateValues[0] = 1;
        }

        savedState.stateValues = stateValues;

        return savedState;
    }

    /// <summary>
    /// With movesAgent the agent is transported first and the transformation begins in
    /// EndTransportation; otherwise it begins here. Either way the transformation does not restart
    /// while waitingTransformation is set, and nothing starts without a game controller.
    /// </summary>
    public void BeginTransformation(GameObject agent)
    {
        Debug.Log("Debug : TransformationController : beginning transformation.");

        if (ownCamera)
        {
            if (gameController != null)
            {
                gameController.SetCameraEvent(GetCameraPropertySet(), true, true);
            }
        }

        if (movesAgent)
        {
            if (!waitingTransformation)
            {
                // Initializes transportation by overriding superclass.
                base.BeginTransportation(agent);
            }
        }
        else
        {
            if (!waitingTransformation)
            {
                if (gameController != null)
                {
                    // Set before the effect and controller calls, so a second call during the
                    // effect is ignored.
                    waitingTransformation = true;

                    if (replaceTrigger == REPLACEMENT_TRIGGER_EXTERNAL)
                    {
                        if (shaderAnimator != null)
                        {
                            // Triggers effect.
                            shaderAnimator.TriggerTransformation();
                        }
                    }

                    if (audioSource != null)
                    {
                        audioSource.Play();
                    }
                    gameController.BeginObjectTransformation(this, replaceTrigger);

                    if (icon != null)
                    {
                        Destroy(icon);
                        icon = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Places the agent beyond the object's front: the center plus forward times the gap plus the
    /// agent's half depth, then dropped to the ground below. For center (0,1,0), forward +z, a gap
    /// of 1.1 and agent extent z 0.5 this gives (0,1,1.6). A ground hit at y 0 with agent extent y
    /// 0.9 then sets y to 0.9 + 0.1 = 1.0. Without a hit the unsnapped point is kept.
    /// </summary>
    protected override void DefineAgentRelatedValues(GameObject agent)
    {
        Collider decisionerCollider = null;
        Vector3 decisionerExtents = new Vector3();

        float fullLength = 0.0f;

        RaycastHit hit = new RaycastHit();

        if (agent != null)
        {
            decisionerCollider = agent.GetComponent<Collider>();
            if (decisionerCollider != null)
            {
                decisionerExtents = decisionerCollider.bounds.extents;

                fullLength = fixedAgentDistance + decisionerExtents.z;

                newAgentPosition = colliderCenter + transform.forward * fullLength;

                if (Physics.Raycast(newAgentPosition, Vector3.down, out hit))
                {
                    newAgentPosition = hit.point + (Vector3.up * decisionerExtents.y);
                    newAgentPosition.y += MIN_AGENT_NEW_DISTANCE;
                }

                Debug.Log("Debug : TransformationController : new position = " + newAgentPosition + ".");

                Debug.Log("Debug : TransformationController : new forward = " + newAgentForward + ".");
            }
        }
    }

    /// <summary>
    /// Replaces the base version: it clears the transport flag itself, then starts the
    /// transformation through the same guard, effect and controller call as BeginTransformation.
    /// </summary>
    public override void EndTransportation()
    {
        waitingTransportation = false;

        if (!waitingTransformation)
        {
            if (gameController != null)
            {
                waitingTransformation = true;

                if (replaceTrigger == REPLACEMENT_TRIGGER_EXTERNAL)
                {
                    if (shaderAnimator != null)
                    {
                        // Triggers effect.
                        shaderAnimator.TriggerTransformation();
                    }
                }

                gameController.BeginObjectTransformation(this, replaceTrigger);

                if (icon != null)
                {
                    Destroy(icon);
                    icon = null;
                }
            }
        }
    }
    
    /// <summary>
    /// Acts only for the external trigger, passing the request on to the game controller's
    /// TransformObject; black and white triggers ignore it.
    /// </summary>
    public void RequestReplacement()
    {
        if (gameController != null)
        {
            if (replaceTrigger == REPLACEMENT_TRIGGER_EXTERNAL)
            {
                gameController.TransformObject();
            }
        }
    }

    /// <summary>
    /// Activates the replacement model, reports it to the game controller once, then removes the
    /// icon and destroys this object. Unity finishes Destroy after the current update, so code
    /// after the call still runs this frame.
    /// </summary>
    public void TransformObject()
    {
        if (newObjectModel != null)
        {
            Debug.Log("Debug : TransformationController : effectively transforming.");

            newObjectModel.SetActive(true);

            if (requestRecognition)
            {
                if (gameController != null)
                {
                    gameController.RecognizeNewObject(newObjectModel);

                    requestRecognition = false;
                }
            }
        }

        if (icon != null)
        {
            Destroy(icon);
            icon = null;
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Reads the message for messageId and passes its dialogue lines, dialogue sounds and
    /// illustrations to the game controller. Returns false only when there is no controller or the
    /// id is negative; a message absent from the file is passed on as null arrays.
    /// </summary>
    public bool ProvideMessage()
    {
        TextDatabase database = null;
        string[][] messageSequence = null;
        Texture2D[] illustrations = null;
        AudioClip[] sounds = null;
        
        Debug.Log("Debug : TransformationController : providing message.");
        if (gameController != null)
        {
            if (messageId >= 0)
            {
                database = TextDatabase.GetInstance();
                if (database != null)
                {
                    // ReadLineSets must run before the getters, which return whatever it last
                    // stored.
                    database.ReadLineSets(TextDatabase.MESSAGE_TYPE_DEFAULT, messageId);

                    messageSequence = database.GetMessageCopy(TextDatabase.ELEMENT_DIALOGUE);
                    sounds = database.GetSounds(TextDatabase.ELEMENT_DIALOGUE);

                    illustrations = database.GetIllustrations();
                }

                gameController.InitializeDialogue(messageId, messageSequence, sounds, null, illustrations, null, false, false, dialogueSlot);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Builds a new property set from the inspector camera fields on each call.
    /// </summary>
    public CameraPropertySet GetCameraPropertySet()
    {
        CameraPropertySet propertySet = null;

        propertySet = new CameraPropertySet(camTranslationEnabled, camRotationEnabled,
            camFixedPosition, camFixedRotationDegrees, camProjectionsFromPlayer, camRotationFromPlayerDegrees);

        return propertySet;
    }

    protected virtual void Update()
    {
        Vector3 rotation = Vector3.zero;

        if (icon != null)
        {
            rotation = icon.transform.rotation.eulerAngles;

            // Spins about the world y axis at 50 degrees per second, independent of frame rate.
            rotation.y += ICON_SPIN_SPEED * Time.deltaTime;

            icon.transform.rotation = Quaternion.Euler(rotation);
        }
    }
}
