/*
 * Runs a fetch-and-deliver task: the player walks to one of several resource fountains to pick up
 * a resource, then to a consumer that accepts only the required one. Each arrival report goes to
 * SetAsArrived, which measures the player's distance to the fountains or the consumer, updates
 * carriedResourceIndex and the chosen branching id, and either refreshes the interface messages or
 * closes the game. ChooseCurrentMessageIndexes picks the status text from the same carried index
 * and the firstAttempt flag, and CeaseInteractions resets the carried fountain's element.
 */
using UnityEngine;

public class MiniGameControllerResources : MiniGameController
{
    public GameObject[] resourceFountains;
    public GameObject resourceConsumer;

    /// <summary>
    /// Index of the fountain whose resource the consumer accepts; Awake clamps it to 0 when it is
    /// negative or past the fountain array.
    /// </summary>
    public int requiredResourceIndex;

    /// <summary>
    /// Indexes into branchingIds for the empty-handed, carrying and delivered outcomes.
    /// </summary>
    public int branchingIndexNoResource;
    public int branchingIndexDelivering;
    public int branchingIndexDelivered;

    /// <summary>
    /// Compared with the squared distance to the player, so it acts as a squared radius: a value of
    /// 9 admits players closer than 3 units.
    /// </summary>
    public float maxInteractionDistance;

    /// <summary>
    /// -1 while empty-handed, otherwise the index of the fountain being carried; set to the target
    /// on completion.
    /// </summary>
    private int carriedResourceIndex;
    private int targetResourceIndex;

    /// <summary>
    /// Cleared after the first wrong delivery; it selects a different status text.
    /// </summary>
    private bool firstAttempt;

    /// <summary>
    /// One entry per fountain, null where the fountain or its component is missing.
    /// </summary>
    private GeniusElementInterface[] geniusInterfaces;

    protected override void Awake()
    {
        GameObject fountain = null;
        GeniusElementInterface gei = null;

        base.Awake();

        carriedResourceIndex = -1;

        targetResourceIndex = requiredResourceIndex;
        if (targetResourceIndex < 0)
        {
            targetResourceIndex = 0;
        }

        geniusInterfaces = null;

        if (resourceFountains != null)
        {
            if (targetResourceIndex >= resourceFountains.Length)
            {
                targetResourceIndex = 0;
            }

            geniusInterfaces = new GeniusElementInterface[resourceFountains.Length];

            for (int i = 0; i < resourceFountains.Length; i++)
            {
                gei = null;

                fountain = resourceFountains[i];
                if (fountain != null)
                {
                    gei = fountain.GetComponent<GeniusElementInterface>();
                }

                geniusInterfaces[i] = gei;
            }
        }

        firstAttempt = true;
    }

    protected override void StartInteractions(bool lockHoveringMaterial = false, bool lockSelectionMaterial = false)
    {
        base.StartInteractions(true, true);

        // Each start empties the player's hands and defaults to the no-resource branch.
        carriedResourceIndex = -1;

        if (branchingIds != null && branchingIndexNoResource > -1 && branchingIndexNoResource < branchingIds.Length)
        {
            chosenBranchingId = branchingIds[branchingIndexNoResource];
            branchingIdSet    = true;
        }
    }

    public override void CeaseInteractions()
    {
        GeniusElementInterface gei = null;

        base.CeaseInteractions();

        // Restores the carried fountain's element; after a delivery carriedResourceIndex equals
        // the target, so the target fountain's element is the one reset.
        if (geniusInterfaces != null && carriedResourceIndex > -1 && carriedResourceIndex < geniusInterfaces.Length)
        {
            gei = geniusInterfaces[carriedResourceIndex];

            if (gei != null)
            {
                gei.ResetToDefault();
            }
        }
    }

    public override void SetAsArrived(int controllerIndex) // controllerIndex must be -1 -> arriving to the window
    {
        GameObject fountain = null;
        GameObject player = null;
        Vector3 playerPosition = Vector3.zero;
        Vector3 relativeDisplacement = Vector3.zero;
        float sqrMagnitude = 0.0f;
        GeniusElementInterface gei = null;

        Debug.Log("Debug : MiniGameControllerResources : setting as arrived.");

        // Acts only for controllerIndex -1, while running and with a game controller.
        if (stopped == false && controllerIndex == -1 && gameController != null)
        {
            player = gameController.GetPlayer();
            if (player != null)
            {
                playerPosition = player.transform.position;

                Debug.Log("Debug : MiniGameControllerResources : carriedResourceIndex = " + carriedResourceIndex + ".");

                // Empty-handed: take the resource of the first fountain in range, by array order,
                // then refresh the messages to show the carrying status.
                if (carriedResourceIndex == -1)
                {
                    if (resourceFountains != null)
                    {
                        for (int i = 0; i < resourceFountains.Length; i++)
                        {
                            fountain = resourceFountains[i];

                            if (fountain != null)
                            {
                                relativeDisplacement = fountain.transform.position - playerPosition;
                                sqrMagnitude = Vector3.SqrMagnitude(relativeDisplacement);

                                Debug.Log("Debug : MiniGameControllerResources : distance to fountain " + i + " = " + sqrMagnitude + ".");

                                if (sqrMagnitude < maxInteractionDistance)
                                {
                                    Debug.Log("Debug : MiniGameControllerResources : close to fountain " + i + ".");

                                    carriedResourceIndex = i;

                                    if (branchingIds != null && branchingIndexDelivering > -1 && branchingIndexDelivering < branchingIds.Length)
                                    {
                                        chosenBranchingId = branchingIds[branchingIndexDelivering];
                                        branchingIdSet    = true;
                                    }

                                    if (geniusInterfaces != null && geniusInterfaces.Length > i)
                                    {
                                        gei = geniusInterfaces[i];

                                        if (gei != null)
                                        {
                                            gei.ReactToSelection(false, 0f);
                                        }
                                    }

                                    FeedInterfaceMessages();

                                    break;
                                }
                            }
                        }
                    }

                    else
                    {
                        // With no fountain array, the task completes at once as if delivered.
                        carriedResourceIndex = targetResourceIndex;

                        if (branchingIds != null && branchingIndexDelivered > -1 && branchingIndexDelivered < branchingIds.Length)
                        {
                            chosenBranchingId = branchingIds[branchingIndexDelivered];
                            branchingIdSet    = true;
                        }

                        CeaseInteractions();
                        CloseInterface(false); // playerControlsResume = false
                    }
                }

                else
                {
                    if (resourceConsumer != null)
                    {
                        relativeDisplacement = resourceConsumer.transform.position - playerPosition;
                        sqrMagnitude = Vector3.SqrMagnitude(relativeDisplacement);

                        Debug.Log("Debug : MiniGameControllerResources : distance to consumer = " + sqrMagnitude + ".");

                        if (sqrMagnitude < maxInteractionDistance)
                        {
                            Debug.Log("Debug : MiniGameControllerResources : close to resource consumer.");

                            // The right resource finishes with the delivered branch; a wrong one
                            // resets the fountain, empties the hands and refreshes the messages so
                            // the player can try again.
                            if (carriedResourceIndex == targetResourceIndex)
                            {
                                Debug.Log("Debug : MiniGameControllerResources : delivered right resource.");

                                if (branchingIds != null && branchingIndexDelivered > -1 && branchingIndexDelivered < branchingIds.Length)
                                {
                                    chosenBranchingId = branchingIds[branchingIndexDelivered];
                                    branchingIdSet    = true;
                                }

                                CeaseInteractions();
                                CloseInterface(false); // playerControlsResume = false
                            }

                            else
                            {
                                Debug.Log("Debug : MiniGameControllerResources : delivered wrong resource.");

                                if (geniusInterfaces != null && carriedResourceIndex > -1 && carriedResourceIndex < geniusInterfaces.Length)
                                {
                                    gei = geniusInterfaces[carriedResourceIndex];

                                    if (gei != null)
                                    {
                                        gei.ResetToDefault();
                                    }
                                }

                                firstAttempt  = false;
                                carriedResourceIndex = -1;

                                if (branchingIds != null && branchingIndexNoResource > -1 && branchingIndexNoResource < branchingIds.Length)
                                {
                                    chosenBranchingId = branchingIds[branchingIndexNoResource];
                                    branchingIdSet    = true;
                                }

                                FeedInterfaceMessages();
                            }
                        }
                    }

                    else
                    {
                        // Without a consumer, the carried resource counts as delivered.
                        carriedResourceIndex = targetResourceIndex;

                        if (branchingIds != null && branchingIndexDelivered > -1 && branchingIndexDelivered < branchingIds.Length)
                        {
                            chosenBranchingId = branchingIds[branchingIndexDelivered];
                            branchingIdSet    = true;
                        }

                        CeaseInteractions();
                        CloseInterface(false); // playerControlsResume = false
                    }
                }
            }
        }
    }

    public override bool EvaluateCompletion()
    {
        // True only when the carried index equals the target, which the completion paths set
        // directly.
        return (carriedResourceIndex == targetResourceIndex);
    }

    protected override void ChooseCurrentMessageIndexes()
    {
        // This Mini-Game shows different messages depending on the player's state.
        // So, it chooses explicitely which to feed into the MiniGameInterface.

        speechLineSetIndex = 0;
        exitLineSetIndex = 0;

        if (carriedResourceIndex == -1 && firstAttempt == true)
        {
            statusLineSetIndex = 0;
        }

        else
        {
            // Example: empty-handed after a wrong delivery gives -1 + 2 = 1; carrying fountain 0
            // gives 2, fountain 3 gives 5. Index 0 is used only while empty-handed before any
            // wrong delivery.
            statusLineSetIndex = carriedResourceIndex + 2;
        }
    }
}
