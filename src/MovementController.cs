/*
 * Steers a Rigidbody-driven character across terrain toward a chosen point. It goes either
 * straight there or along a node path from the game controller, and it can patrol a loop of
 * waypoints between orders. SetGameControllerObject supplies the nodes, hash IDs and scene index,
 * so pathing and patrol depend on it having been called. SetTarget drops a picked point onto the
 * first solid surface below it, then chooses a direct route or a node path. Each FixedUpdate
 * advances the patrol timer, turns the current target into turn and forward axes, drives velocity
 * and probes the ground. Arrival is reported to the MiniGameController that issued the target, or
 * else to the patrol and the game controller.
 */
using UnityEngine;


public class MovementController : MonoBehaviour
{
    public float turnSmoothing = 13.0f;   
    /// <summary>
    /// Largest turn in degrees applied in one physics step; it also divides the angle to the
    /// target, so gaps smaller than this are closed exactly.
    /// </summary>
    public float maxSuddenTurn = 3.0f;
    
    /// <summary>
    /// Scales the extra downward push on slopes; the push grows with the square of this value.
    /// </summary>
    public float maxSteepTerrainForce = 35.0f;

    /// <summary>
    /// Compared against the squared horizontal distance to the target, so 0.8 means arrival within
    /// about 0.89 units.
    /// </summary>
    public float targetRelaxation = 0.8f;

    /// <summary>
    /// Largest angle in degrees between facing and target direction at which the character still
    /// moves forward; beyond it, it only turns in place. Awake raises it to at least
    /// MIN_MOVING_ANGLE_THRESHOLD.
    /// </summary>
    public float movingAngleThreshold = 40.0f;

    /// <summary>
    /// A solid ground hit farther than onGroundDistance, or no solid hit within
    /// fallTriggerDistance, counts as a falling step. Awake keeps fallTriggerDistance at least
    /// onGroundDistance because it caps how far the probe looks.
    /// </summary>
    public float onGroundDistance = 5.0f;
    public float fallTriggerDistance = 7.0f;
    /// <summary>
    /// Seconds after landing from a real fall before steering resumes.
    /// </summary>
    public float fallRecoveryDuration = 1.0f;
    /// <summary>
    /// Steepest surface, in degrees from horizontal, whose collision still counts as landing; Awake
    /// clamps it to 0 through 90.
    /// </summary>
    public float maxGroundInclination = 60.0f;

    /// <summary>
    /// Target horizontal speed; acceleration and breaking are per-second Lerp rates used by
    /// SetSpeedXZ when speeding up and when stopping.
    /// </summary>
    public float speed = 21.0f;
    public float acceleration = 8.0f;
    public float breaking = 10.0f;

    public const float MIN_MOVING_ANGLE_THRESHOLD = 10.0f;
    /// <summary>
    /// Consecutive physics steps of failed ground probing needed before onSolidGround is cleared,
    /// so a brief gap under the feet does not count as falling.
    /// </summary>
    public const int FALL_CORRECTION_FRAMES = 3;


    /// <summary>
    /// When set, forward motion is requested through the Animator speed parameter instead of by
    /// writing Rigidbody velocity.
    /// </summary>
    public bool speedByAnimation;
    public GameObject targetMarkerModel;

    /// <summary>
    /// Patrol settings: pause in seconds at each reached spot, whether spots are visited in random
    /// order, and the spot objects that the game controller maps to node indexes.
    /// </summary>
    public float waitAtRoundSpot = 2.0f;
    public bool randomizeRound;
    public GameObject[] roundWayPoints;


    Animator anim;
    GameController gameController;
    int sceneReceivedIndex;
    HashIDs hash;

    PathPresetter pathPresetter;
    Collider ownCollider;
    Rigidbody ownRigidbody;
    /// <summary>
    /// Lowest contact normal Y that counts as ground, derived from maxGroundInclination in Awake.
    /// </summary>
    float minGroundNormalY;
    /// <summary>
    /// nodes holds node positions from the game controller and path holds indexes into it;
    /// currentPathIndex is the position within path being chased, or -1 when heading straight to
    /// finalTarget or when there is no path.
    /// </summary>
    Vector3 [] nodes;
    int [] path;
    int currentPathIndex;
    int currentNodeIndex;
    /// <summary>
    /// currentTarget is the point steered toward in the current step; finalTarget is where the
    /// whole trip ends and where the marker is placed.
    /// </summary>
    Vector3 currentTarget;
    Vector3 finalTarget;
    /// <summary>
    /// x is a signed turn fraction from -1 to 1 and z is 1 to move forward or 0 to hold; y stays 0.
    /// </summary>
    Vector3 artificialAxes;
    bool targetSet;
    GameObject targetMarker;

    /// <summary>
    /// Set when a MiniGameController issued the current target; arrival is then reported to it,
    /// with miniGameReceivedIndex, instead of to the patrol or game controller.
    /// </summary>
    MiniGameController miniGameDelegate;
    int miniGameReceivedIndex;

    /// <summary>
    /// Node indexes for the patrol spots; an entry that is -1 or outside nodes costs one pause and
    /// is then passed over.
    /// </summary>
    int [] roundPath;
    int roundCurrentPathIndex;
    int roundCurrentNodeIndex;
    bool roundExists;
    bool roundRandom;
    bool roundPaused;
    float roundWait;
    float roundWaited;
    bool roundWaiting;
    
    /// <summary>
    /// onSolidGround is the physics ground state, set by collisions and cleared by the probe;
    /// animTouchingGround mirrors the Animator bool and only drops when the probe finds nothing
    /// solid at all.
    /// </summary>
    bool onSolidGround;
    bool animTouchingGround;
    bool animRunning;

    /// <summary>
    /// blockedMovement zeroes steering while airborne and during fall recovery; fallFrames counts
    /// consecutive failed probes.
    /// </summary>
    bool blockedMovement;
    float fallRecoveryElapsed;
    int fallFrames;
    

    /// <summary>
    /// Sanitizes inspector values before any use: negative rates and durations are flipped to
    /// positive and ranges are clamped; then it caches components and resets all state.
    /// </summary>
    void Awake()
    {
        float inclinationToNormal = 0.0f;

        if(movingAngleThreshold <= MIN_MOVING_ANGLE_THRESHOLD)
        {
            movingAngleThreshold = MIN_MOVING_ANGLE_THRESHOLD;
        }

        if(fallTriggerDistance < onGroundDistance)
        {
            fallTriggerDistance = onGroundDistance;
        }

        if(fallRecoveryDuration < 0.0f)
        {
            fallRecoveryDuration *= -1.0f;
        }

        if(maxGroundInclination < 0.0f)
        { 
            maxGroundInclination = 0.0f;
        }
        
        if(maxGroundInclination > 90.0f)
        { 
            maxGroundInclination = 90.0f;
        }
        

        if(speed < 0.0f)
        {
            speed *= -1.0f;
        }

        if(acceleration < 0.0f)
        {
            acceleration *= -1.0f;
        }

        if(breaking < 0.0f)
        {
            breaking *= -1.0f;
        }

        anim = GetComponent<Animator>();

        gameController = null;
        sceneReceivedIndex = -1;
        hash = null;
        pathPresetter = GetComponent<PathPresetter>();
        ownCollider = GetComponent<Collider>();
        ownRigidbody = GetComponent<Rigidbody>();
        // A surface tilted θ from horizontal has normal Y equal to sin(90° − θ); with the default
        // 60° this gives sin 30° = 0.5, so contacts with normal Y of 0.5 or more count as ground.
        inclinationToNormal = 90.0f - maxGroundInclination;
        minGroundNormalY = Mathf.Sin(Mathf.Deg2Rad * inclinationToNormal); 
        nodes = null;
        path = null;
        currentPathIndex = -1;
        currentNodeIndex = -1;
        currentTarget = new Vector3();
        finalTarget = new Vector3();
        artificialAxes = new Vector3(0.0f, 0.0f, 0.0f);
        targetSet = false;
        targetMarker = null;

        miniGameDelegate = null;
        miniGameReceivedIndex = -1;

        roundPath = null;
        roundCurrentPathIndex = -1;
        roundCurrentNodeIndex = -1;
        roundExists = false;
        roundRandom = randomizeRound;
        roundPaused = false;
        roundWait = waitAtRoundSpot;
        // A negative wait is clamped to zero rather than flipped like the values above.
        if(roundWait < 0.0f)
        {
            roundWait = 0.0f;
        }
        roundWaited = 0.0f;
        roundWaiting = false;
        
        onSolidGround = false;
        animTouchingGround = false;
        animRunning = false;

        blockedMovement = false;
        fallRecoveryElapsed = 0.0f;
        fallFrames = 0;
    }


    /// <summary>
    /// Links to the game controller, pulls its node positions and patrol indexes, and starts the
    /// patrol if any patrol entry is a valid node. The scene index used in arrival and landing
    /// reports is stored only when a non-null object is passed.
    /// </summary>
    public void SetGameControllerObject(GameObject gameControllerObject, int newSceneReceivedIndex)
    {
        int nodeIndex = -1;

        if(gameControllerObject != null)
        {
            gameController = gameControllerObject.GetComponent<GameController>();

            if(gameController != null)
            {
                nodes = gameController.GetWayPointNodes();

                if(nodes != null && roundWayPoints != null)
                {
                    roundPath = gameController.GetWayPointCorrespondingIndexes(roundWayPoints);

                    if(roundPath != null)
                    {
                        for(int i = 0; i < roundPath.Length; i++)
                        {
                            nodeIndex = roundPath[i];

                            if(nodeIndex > -1 && nodeIndex < nodes.Length)
                            {
                                roundExists = true;
                                // Unless a ground collision has already happened, onSolidGround is
                                // still false here, so SetRoundTarget only starts a pause and the
                                // first real patrol target is set after it.
                                SetRoundTarget();
                                break;
                            }
                        }
                    }
                }

                hash = gameController.GetHashIDs();

                // Pushes the current ground and running state to the Animator so it starts
                // consistent with this controller.
                if(anim != null && hash != null)
                {
                    Debug.Log("Debug : MovementController : anim and hash are not null at SetGameController.");

                    animTouchingGround = onSolidGround;
                    
                    anim.SetBool(hash.touchingGroundBool, animTouchingGround);
                    anim.SetBool(hash.runningBool, animRunning);
                }
            }

            sceneReceivedIndex = newSceneReceivedIndex;
        }
    }


    /// <summary>
    /// Chooses the next patrol spot and sends the character there through SetTarget with no
    /// MiniGameController, which keeps the patrol active. Sequential order wraps to 0 after the
    /// last spot.
    /// </summary>
    void SetRoundTarget()
    {
        int newRoundCurrentPathIndex = -1;
        Vector3 target = new Vector3();

        if(roundExists && roundPath != null)
        {
            if(roundRandom)
            {
                if(roundCurrentPathIndex == -1)
                {
                    // Random.Range with int arguments excludes the upper bound, so any spot may be
                    // picked first.
                    newRoundCurrentPathIndex = Random.Range(0, roundPath.Length);
                }
                else
                {
                    // This draws from all but the last index. If the draw repeats the current
                    // spot, the last index is used instead, so a repeat is avoided whenever
                    // there are at least two spots.
                    newRoundCurrentPathIndex = Random.Range(0, roundPath.Length - 1);

                    // Example with four spots: if the current spot is 3, draws of 0 to 2 never
                    // match it, so each comes up a third of the time; if the current spot is 1, a
                    // draw of 1 becomes 3.
                    if(newRoundCurrentPathIndex == roundCurrentPathIndex)
                    {
                        newRoundCurrentPathIndex = roundPath.Length - 1;
                    }
                }
            }
            else
            {
                newRoundCurrentPathIndex = roundCurrentPathIndex + 1;

                if(newRoundCurrentPathIndex >= roundPath.Length)
                {
                    newRoundCurrentPathIndex = 0;
                }
            }

            roundCurrentPathIndex = newRoundCurrentPathIndex;
            roundCurrentNodeIndex = roundPath[roundCurrentPathIndex];

            // An invalid node index, or not standing on ground, is handled as arrival: the pause
            // restarts and another spot is tried after it.
            if(roundCurrentNodeIndex > -1 && roundCurrentNodeIndex < nodes.Length && onSolidGround)
            {
                target = nodes[roundCurrentNodeIndex];
                // Raised by 0.01 so the downward ray in SetTarget begins slightly above the node
                // and finds the surface under it.
                target.y += 1e-2f;
                SetTarget(target, null, -1);
            }
            else
            {
                ArriveAtRoundPoint();
            }
        }
    }


    /// <summary>
    /// Replaces any current order. The old path and target are cleared first, so if no solid
    /// surface lies below crudeTarget the character ends up with no target. A non-null master ends
    /// the patrol, and bestowedIndex is handed back to master on arrival.
    /// </summary>
    public void SetTarget(Vector3 crudeTarget, MiniGameController master, int bestowedIndex)
    {
        Vector3 tentativeTarget = new Vector3();
        RaycastHit hitFromDirectSelection = new RaycastHit();
        bool pointFound = false;
        bool pathReady = true;
        bool keepDynamicTarget = true;
        bool finalTargetIsIterner = false;
        Ray raycastRay = new Ray();
        bool discardHit = false;
        Collider discardableCollider;
        Vector3 nextRayStart = Vector3.zero;
        Vector3 centerAtFeet = new Vector3();
        

        ClearPath();
        miniGameDelegate = master;

        if(master != null)
        {
            roundExists = false;
        }

        miniGameReceivedIndex = bestowedIndex;
        
        // Casts straight down from the given point; hits on triggers or on this character's own
        // collider are skipped by restarting the ray 0.001 past each such hit, until a solid
        // collider is hit or nothing is left below.
        raycastRay = new Ray(crudeTarget, Vector3.down);

        if(Physics.Raycast(raycastRay, out hitFromDirectSelection))
        {
            discardHit = false;
            discardableCollider = hitFromDirectSelection.collider;

            if(discardableCollider == null)
            {
                discardHit = true;
            }
            else if(discardableCollider.isTrigger || discardableCollider == ownCollider)
            {
                discardHit = true;
            }

            if(discardHit)
            {
                while(true)
                {
                    nextRayStart = hitFromDirectSelection.point + 1e-3f * raycastRay.direction;
                    raycastRay.origin = nextRayStart;

                    if(Physics.Raycast(raycastRay, out hitFromDirectSelection))
                    {
                        discardHit = false;
                        discardableCollider = hitFromDirectSelection.collider;

                        if(discardableCollider == null)
                        {
                            discardHit = true;
                        }
                        else if(discardableCollider.isTrigger || discardableCollider == ownCollider)
                        {
                            discardHit = true;
                        }

                        if(!discardHit)
                        {
                            pointFound = true;
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                pointFound = true;
            }
        }

        if(pointFound)
        {
            tentativeTarget = hitFromDirectSelection.point;

            // Reachability is measured from the bottom centre of the collider bounds, or from the
            // transform position when there is no collider.
            if(ownCollider != null)
            {
                centerAtFeet = ownCollider.bounds.center;
                centerAtFeet.y -= ownCollider.bounds.extents.y;
            }
            else
            {
                centerAtFeet = transform.position;
            }

            // Without a PathPresetter the point is treated as directly reachable.
            if(pathPresetter != null)
            {
                pathReady = pathPresetter.CheckDirectReachabilityStripe(centerAtFeet, tentativeTarget, false);
            }

            if(pathReady)
            {
                currentTarget = tentativeTarget;
                finalTarget = tentativeTarget;
                targetSet = true;
            }
            else if(gameController != null)
            {
                // When finalTargetIsIterner is false the trip ends at the path's last node,
                // falling back to the picked point if that index is outside nodes or nodes is
                // missing.
                path = gameController.BuildPath(pathPresetter, centerAtFeet, tentativeTarget, 0.0f, keepDynamicTarget, out finalTargetIsIterner);

                if(path != null)
                {
                    if(finalTargetIsIterner)
                    {
                        finalTarget = tentativeTarget;
                    }
                    else if(nodes != null)
                    {
                        if(path[path.Length - 1] < nodes.Length)
                        {
                            finalTarget = nodes[path[path.Length - 1]];
                        }
                        else
                        {
                            finalTarget = tentativeTarget;
                        }
                    }
                    else
                    {
                       finalTarget = tentativeTarget; 
                    }

                    // Starts at the first path node; SetIndexWithinPath skips its lookahead for
                    // index 0.
                    SetIndexWithinPath(0);
                }
                else
                {
                    // No path means the trip counts as already finished, so arrival is reported at
                    // once.
                    if(miniGameDelegate != null)
                    {
                        miniGameDelegate.SetAsArrived(miniGameReceivedIndex);
                    }
                    else
                    {
                        ArriveAtRoundPoint();
                        gameController.ReactToSubjectArrival(sceneReceivedIndex);
                    }
                }
            }
        }

        // The marker is shown only for targets from a MiniGameController; when no target was set,
        // it is removed instead.
        if(miniGameDelegate != null)
        {
            PlaceTargetMarker();
        }
        
    }


    /// <summary>
    /// Starts the patrol pause, which UpdateRound counts down before picking the next spot; does
    /// nothing when there is no patrol.
    /// </summary>
    void ArriveAtRoundPoint()
    {
        if(roundExists)
        {
            roundWaited = 0.0f;
            roundWaiting = true;
        }
    }


    /// <summary>
    /// SetIndexWithinPath(-1) clears the indexes and targetSet, so after this the character has no
    /// target until a new one is set.
    /// </summary>
    void ClearPath()
    {
        SetIndexWithinPath(-1);
        path = null;
    }


    /// <summary>
    /// Moves chasing to position indexWithinPath of path. An index equal to path.Length means every
    /// node is done, so the target becomes finalTarget with currentPathIndex -1. A negative or
    /// larger index, or an entry outside nodes, clears the target.
    /// </summary>
    void SetIndexWithinPath(int indexWithinPath)
    {
        bool refute = false;
        bool reduce = false;
        Vector3 circumspectFrom = Vector3.zero;
        int tryIndex = -1;
        int circumspectNodeIndex = -1;
        Vector3 circumspectTo = Vector3.zero;
        

        if(nodes == null || path == null || indexWithinPath < 0)
        {
            refute = true;
        }

        if(!refute)
        {
            if(indexWithinPath < path.Length)
            {
                if(path[indexWithinPath] < nodes.Length)
                {
                    currentPathIndex = indexWithinPath;
                    currentNodeIndex = path[indexWithinPath];
                    currentTarget = nodes[currentNodeIndex];
                    targetSet = true;

                    // From the second node on, skips ahead over each following node that is
                    // directly reachable from the feet and stops at the first one that is not.
                    // Example: with path [5, 8, 2] at index 1 and node 2 reachable, chasing jumps
                    // straight to index 2.
                    if(indexWithinPath > 0 && pathPresetter != null)
                    {
                        if(ownCollider != null)
                        {
                            circumspectFrom = ownCollider.bounds.center;
                            circumspectFrom.y -= ownCollider.bounds.extents.y;
                        }
                        else
                        {
                            circumspectFrom = transform.position;
                        } 

                        for(int i = indexWithinPath + 1; i < path.Length; i++)
                        {
                            tryIndex = i;
                            circumspectNodeIndex = path[i];

                            if(circumspectNodeIndex < nodes.Length)
                            {
                                circumspectTo = nodes[circumspectNodeIndex];
                                reduce = pathPresetter.CheckDirectReachabilityStripe(circumspectFrom, circumspectTo, false);

                                if(reduce)
                                {
                                    currentPathIndex = tryIndex;
                                    currentNodeIndex = circumspectNodeIndex;
                                    currentTarget = circumspectTo;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    refute = true;
                }
            }
            else if(indexWithinPath == path.Length)
            {
                currentPathIndex = -1;
                currentNodeIndex = -1;
                currentTarget = finalTarget;
                targetSet = true;
            }
            else
            {
                refute = true;
            }
        }

        if(refute)
        {
            currentPathIndex = -1;
            currentNodeIndex = -1;
            targetSet = false;
        }
    }


    /// <summary>
    /// Creates the marker once from targetMarkerModel at finalTarget and afterwards only moves it.
    /// </summary>
    void PlaceTargetMarker()
    {
        if(targetSet)
        {
            if(targetMarker == null)
            {
                if(targetMarkerModel != null)
                {
                    targetMarker = Instantiate(targetMarkerModel, finalTarget, Quaternion.identity) as GameObject;
                }
            }
            else
            {
                targetMarker.transform.position = finalTarget;
            }
        }
        else
        {
            RemoveTargetMarker();
        }
    }


    void RemoveTargetMarker()
    {
        if(targetMarker != null)
        {
            Destroy(targetMarker);
        }
    }


    /// <summary>
    /// Cancels the current trip and hides the marker without reporting arrival; patrol and
    /// MiniGameController fields are not touched.
    /// </summary>
    public void Stop()
    {
        ClearPath();
        RemoveTargetMarker();
    }


    /// <summary>
    /// Runs the recovery countdown first, then patrol timing, steering and ground probing in that
    /// order; Time.deltaTime here is the fixed step. Because the probe runs last, a fall it detects
    /// blocks steering from the next step on.
    /// </summary>
    void FixedUpdate()
    {
        // Recovery only counts while on ground; fallRecoveryElapsed is reset only in Awake and by
        // OnCollisionEnter after a real fall.
        if(onSolidGround && blockedMovement)
        {
            fallRecoveryElapsed += Time.deltaTime;

            if(fallRecoveryElapsed >= fallRecoveryDuration)
            {
                blockedMovement = false;
            }
        }


        UpdateRound();
        HeadToTarget();
        RespondToTerrain();
    }


    /// <summary>
    /// While a patrol pause runs, adds the elapsed time and picks the next spot once roundWait is
    /// reached.
    /// </summary>
    void UpdateRound()
    {
        if(roundExists && roundWaiting)
        {
            roundWaited += Time.deltaTime;

            if(roundWaited >= roundWait)
            {
                roundWaiting = false;
                SetRoundTarget();
            }
        }
    }


    /// <summary>
    /// Turns the axes from UpdateArtificialAxes into rotation and horizontal speed, and only when
    /// both an Animator and hash IDs exist. During fall recovery the axes are zero, so the
    /// character brakes to a stop. Off the ground no velocity is written, which leaves horizontal
    /// motion to physics.
    /// </summary>
    void HeadToTarget()
    {
        float deltaAngleStep = 0.0f;
        float forwardStep = 0.0f;
        
        

        UpdateArtificialAxes();
        deltaAngleStep = artificialAxes.x;
        forwardStep = artificialAxes.z;

        if(anim && hash)
        {
            if(deltaAngleStep != 0.0f || forwardStep != 0.0f)
            {
                Vector3 inputAxes = new Vector3(deltaAngleStep, 0.0f, forwardStep);

                ChangeRotationSudden(inputAxes);

                if(onSolidGround)
                {
                    // Forward input either sets the Animator speed parameter to a fixed value or
                    // drives velocity toward facing times speed; zero or backward input stops the
                    // character.
                    if(forwardStep > 0.0f)
                    {
                        if(speedByAnimation)
                        {
                            anim.SetFloat(hash.speedFloat, 4.1f);
                        }
                        else
                        {
                            SetSpeedXZ(transform.forward * speed);
                        }
                    }
                    else if(forwardStep == 0.0f)
                    {
                        if(speedByAnimation)
                        {
                            anim.SetFloat(hash.speedFloat, 0.0f);
                        }
                        else
                        {
                            SetSpeedXZ(Vector3.zero);
                        }
                    }
                    else if(forwardStep < 0.0f)
                    {
                        if(speedByAnimation)
                        {
                            anim.SetFloat(hash.speedFloat, 0.0f);
                        }
                        else
                        {
                            SetSpeedXZ(Vector3.zero);
                        }
                    }
                }
            }
            else
            {
                if(onSolidGround)
                {
                    if(speedByAnimation)
                    {
                        anim.SetFloat(hash.speedFloat, 0.0f);
                    }
                    else
                    {
                        SetSpeedXZ(Vector3.zero);
                    }
                }
            }

        }
    }


    /// <summary>
    /// Computes steering axes toward currentTarget on the horizontal plane and handles arrival.
    /// Reaching a path node advances to the next one and recomputes at once; reaching the last
    /// target clears it and reports arrival.
    /// </summary>
    void UpdateArtificialAxes()
    {
        Vector3 chaser = new Vector3(0.0f, 0.0f, 0.0f);
        Vector3 currentForward = new Vector3(0.0f, 0.0f, 0.0f);
        Vector3 zAxisNormal = new Vector3(0.0f, 0.0f, 0.0f);
        float castedAngle = 0.0f;
        float zeroAngle = 0.0f;
        float hundredAngle = 0.0f;

        if(!targetSet || blockedMovement)
        {
            artificialAxes.x = 0.0f;
            artificialAxes.z = 0.0f;
            return;
        }
        
        chaser = currentTarget - transform.position;
        chaser.y = 0.0f;

        Debug.DrawLine(   
                        new Vector3(transform.position.x, transform.position.y + 1.0f, transform.position.z),
                        new Vector3(transform.position.x + chaser.x, transform.position.y + 1.0f, transform.position.z + chaser.z)    );

        // SqrMagnitude is compared directly with targetRelaxation, so the arrival radius is its
        // square root.
        if(Vector3.SqrMagnitude(chaser) > targetRelaxation)
        {
            currentForward = new Vector3(transform.forward.x, 0.0f, transform.forward.z);
    
            castedAngle = Vector3.Angle(currentForward, chaser);
    
            if(castedAngle < movingAngleThreshold)
            {
                artificialAxes.z = 1.0f;
            }
            else
            {
                artificialAxes.z = 0.0f;
                
            }

            // The turn fraction is the angle over maxSuddenTurn, capped at 1, so the rotation
            // applied is the smaller of the angle and maxSuddenTurn. Example: with maxSuddenTurn
            // 3, an angle of 60° gives 20, capped to 1, for a 3° turn; an angle of 1.5° gives 0.5,
            // for exactly a 1.5° turn.
            artificialAxes.x = castedAngle / maxSuddenTurn;
    
            if(artificialAxes.x > 1.0f)
            {
                artificialAxes.x = 1.0f;
            }
    
            // In Unity's left-handed axes the cross product's Y is positive when the target lies
            // to the right, so a target on the left gives a negative fraction and a left turn.
            zAxisNormal = Vector3.Cross(currentForward, chaser);
    
            castedAngle *= ((Vector3.Dot(zAxisNormal, Vector3.up) < 0.0f) ? (-1) : (1));
    
            if(castedAngle < 0.0f)
            {
                artificialAxes.x *= -1.0f;
            }
        }
        else
        {
            artificialAxes.x = 0.0f;
            artificialAxes.z = 0.0f;


            // A path node was reached: the next position is set, and if a target remains the axes
            // are recomputed in the same step, which can chain through several nodes already in
            // range.
            if(currentPathIndex > -1)
            {
                currentPathIndex++;
                SetIndexWithinPath(currentPathIndex);

                if(targetSet)
                {
                    UpdateArtificialAxes();
                }
            }
            else
            {
                // The last target was reached, or a direct trip ended: the target and marker are
                // removed and arrival is reported once, since targetSet being false keeps later
                // steps from reaching here.
                targetSet = false;

                RemoveTargetMarker();

                if(miniGameDelegate != null)
                {
                    miniGameDelegate.SetAsArrived(miniGameReceivedIndex);
                }
                else
                {
                    ArriveAtRoundPoint();

                    if(gameController != null)
                    {
                        gameController.ReactToSubjectArrival(sceneReceivedIndex);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Rotates facing about the world up axis by inputAxes.x times maxSuddenTurn degrees through
    /// Rigidbody.MoveRotation; does nothing without a Rigidbody.
    /// </summary>
    void ChangeRotationSudden(Vector3 inputAxes)
    {
        if(ownRigidbody != null)
        {
            Vector3 dirForward = Quaternion.Euler(0.0f, inputAxes.x * maxSuddenTurn, 0.0f) * transform.forward;
            Quaternion quotForward = Quaternion.LookRotation(dirForward, Vector3.up);

            ownRigidbody.MoveRotation(quotForward);    
        }
    }


    /// <summary>
    /// Blends horizontal velocity toward newSpeed while keeping the current vertical velocity, so
    /// falls are not cancelled. A zero target uses breaking and any other uses acceleration, and
    /// the Animator running bool follows. Example: acceleration 8 with a 0.02 s step gives a Lerp
    /// factor of 0.16, closing 16% of the gap each step; Lerp clamps the factor at 1, so a factor
    /// of 1 or more reaches newSpeed at once.
    /// </summary>
    void SetSpeedXZ(Vector3 newSpeed)
    {
        Vector3 previousSpeed = Vector3.zero;
        float smoothRate = 0.0f;

        if(ownRigidbody != null)
        {
            if(newSpeed == Vector3.zero)
            {
                smoothRate = breaking;
                animRunning = false;
            }
            else
            {
                smoothRate = acceleration;
                animRunning = true;
            }

            if(anim != null && hash != null)
            {
                anim.SetBool(hash.runningBool, animRunning);
            }

            previousSpeed = ownRigidbody.velocity;
            newSpeed.y = previousSpeed.y;
            ownRigidbody.velocity = Vector3.Lerp(previousSpeed, newSpeed, smoothRate * Time.deltaTime);
        }
    }


    /// <summary>
    /// Probes straight down from just above the feet to decide whether the character is still
    /// grounded, pushes it down on slopes, and blocks steering while airborne. It only ever clears
    /// onSolidGround; setting it is left to OnCollisionEnter.
    /// </summary>
    void RespondToTerrain()
    {
        RaycastHit hitInfo;
        Vector3 rayStart;
        float excessForce;
        Ray groundRay = new Ray();
        bool discardHit = false;
        bool onSolid = false;
        Vector3 nextRayStart = new Vector3(0.0f, 0.0f, 0.0f);
        float remainingDist = 0.0f;
        float traveledDist = 0.0f;
        float refDist = 0.0f;
        bool touchInterrupted = false;
        Vector3 touchCenter = Vector3.zero;

        

        if(ownCollider != null)
        {
            touchCenter = ownCollider.bounds.center;
            touchCenter.y -= ownCollider.bounds.extents.y;
        }
        else
        {
            touchCenter = transform.position;
        }

        

        // The ray starts 0.1 above the feet, so refDist includes that 0.1. Example: feet 4.95
        // above the floor give refDist 5.05, over the default onGroundDistance of 5.
        rayStart = new Vector3(touchCenter.x, touchCenter.y + 1e-1f, touchCenter.z);
        groundRay = new Ray(rayStart, Vector3.down);

        if(Physics.Raycast(groundRay, out hitInfo, fallTriggerDistance))
        {
            discardHit = false;

            if(hitInfo.collider == null)
            {
                discardHit = true;
            }
            else if(hitInfo.collider.isTrigger || hitInfo.collider == ownCollider)
            {
                discardHit = true;
            }

            if(discardHit)
            {
                // Skips triggers and the own collider as SetTarget does, but spends remainingDist
                // on each hop and each 0.001 step, so the probe never looks past
                // fallTriggerDistance in total; refDist adds up the same hops into the distance to
                // the solid hit.
                remainingDist = fallTriggerDistance - hitInfo.distance;
                refDist = hitInfo.distance;


                while(true)
                {
                    nextRayStart = hitInfo.point + 1e-3f * groundRay.direction;
                    remainingDist -= 1e-3f;

                    if(remainingDist <= 0.0f)
                    {
                        break;
                    }
                    
                    refDist += 1e-3f;
                    groundRay.origin = nextRayStart;

                    if(Physics.Raycast(groundRay, out hitInfo, remainingDist))
                    {
                        discardHit = false;

                        if(hitInfo.collider == null)
                        {
                            discardHit = true;
                        }
                        else if(hitInfo.collider.isTrigger || hitInfo.collider == ownCollider)
                        {
                            discardHit = true;
                        }

                        if(discardHit)
                        {
                            remainingDist -= hitInfo.distance;

                            if(remainingDist <= 0.0f)
                            {
                                break;
                            }
                            
                            refDist += hitInfo.distance;
                        }
                        else
                        {
                            refDist += hitInfo.distance;
                            onSolid = true;
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                refDist = hitInfo.distance;
                onSolid = true;
            }

            // A solid hit beyond onGroundDistance counts as a falling step but leaves
            // touchInterrupted false, so the Animator keeps showing ground contact; only finding
            // nothing solid within fallTriggerDistance drops that bool. A close solid hit resets
            // the count.
            if(onSolid)
            {
                if(refDist > onGroundDistance)
                {
                    fallFrames++;

                    if(fallFrames >= FALL_CORRECTION_FRAMES)
                    {
                        fallFrames = 0;
                        onSolidGround = false;
                        touchInterrupted = false;
                    }
                }
                else
                {
                    fallFrames = 0;
                }
            }
            else
            {
                fallFrames++;

                if(fallFrames >= FALL_CORRECTION_FRAMES)
                {
                    fallFrames = 0;
                    onSolidGround = false;
                    touchInterrupted = true;
                }
            }
        }
        else
        {
            fallFrames++;

            if(fallFrames >= FALL_CORRECTION_FRAMES)
            {
                fallFrames = 0;
                onSolidGround = false;
                touchInterrupted = true;
            }
        }        

        if(onSolidGround)
        {
            // The push grows with the square of slope steepness: a 30° slope has normal Y of about
            // 0.866, giving (0.134 × 35)² ≈ 22 with the default maxSteepTerrainForce, while flat
            // ground gets none.
            if(onSolid && hitInfo.normal.y < 1.0f)
            {
                excessForce = (1.0f - hitInfo.normal.y) * maxSteepTerrainForce;
                excessForce *= excessForce;

                if(ownRigidbody != null)
                {
                    ownRigidbody.AddForce(excessForce * Vector3.down);
                }
            }
        }

        // Applies on every step while off the ground, including before the first landing, since
        // Awake starts with onSolidGround false.
        if(!onSolidGround)
        {
            blockedMovement = true;


            if(touchInterrupted)
            {
                if(anim != null && hash != null)
                {
                    if(animTouchingGround)
                    {
                        animTouchingGround = false;
                        anim.SetBool(hash.touchingGroundBool, false);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Marks the character grounded at the first contact whose normal is upright enough per
    /// minGroundNormalY; ignored while already grounded. After a real fall, with the Animator not
    /// touching ground, steering waits fallRecoveryDuration via FixedUpdate. If the Animator still
    /// showed contact, as after a drop only beyond onGroundDistance, steering is unblocked at once.
    /// The game controller is told about each landing.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        ContactPoint[] contacts = null;  
        ContactPoint aContact = new ContactPoint();
        int contactLength = 0;
        float normalOnY = 0.0f;


        if(collision == null || onSolidGround)
        {
            return;
        }

        contacts = collision.contacts;

        if(contacts != null)
        {
            contactLength = contacts.Length;

            for(int i = 0; i < contactLength; i++)
            {
                aContact = contacts[i];

                normalOnY = aContact.normal.y;

                if(normalOnY >= minGroundNormalY)
                {
                    fallFrames = 0;
                    onSolidGround = true;

                    if(!animTouchingGround)
                    {
                        animTouchingGround = true;

                        if(anim != null && hash != null)
                        {
                            anim.SetBool(hash.touchingGroundBool, true);
                        }
                        fallRecoveryElapsed = 0.0f;   // Extends the timeout each time recovery from falling occurs.
                    }
                    else
                    {
                        blockedMovement = false;
                    }

                    
                    if(gameController != null)
                    {
                        gameController.ReactToSubjectOnSolidGround(sceneReceivedIndex);
                    }
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Can remain true for up to FALL_CORRECTION_FRAMES steps after the ground is gone.
    /// </summary>
    public bool StandingOnGround()
    {
        return onSolidGround;
    }


    /// <summary>
    /// False before any target is set and after arrival or Stop.
    /// </summary>
    public bool HasTarget()
    {
        return targetSet;
    }

}
