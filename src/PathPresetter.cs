/*
 * Decides whether an agent can walk straight from one point to another over physics geometry by
 * casting downward rays at fixed horizontal steps. Awake clamps the inspector values and derives
 * the ray start height, ray length, agent radius and target height tolerance, so it must run
 * before either check. CheckDirectReachabilityLine walks one line of rays.
 * CheckDirectReachabilityStripe walks a center line plus two lines offset sideways by the agent
 * radius, judging each sample with CheckReachabilityRay, which relies on ShootReachabilityRay to
 * cast through triggers and the agent's own collider. Each ray starts above the last ground hit,
 * so too steep a rise reads as an obstacle and too deep a drop as a gap.
 */
using UnityEngine;

public class PathPresetter : MonoBehaviour
{
    /// <summary>
    /// Horizontal distance between ground samples; Awake raises it to at least STEP_DISTANCE_MIN.
    /// </summary>
    public float stepSize = 0.20f;
    /// <summary>
    /// Steepest climb in degrees allowed between two samples; Awake clamps it to the
    /// ASCENT_ANGLE_MIN to ASCENT_ANGLE_MAX range, and the upper bound keeps its tangent finite.
    /// </summary>
    public float maximumAscentAngle = 20.0f;
    /// <summary>
    /// Largest drop between samples still counted as ground rather than a gap; each ray reaches
    /// this far below its previous ground point.
    /// </summary>
    public float minimumGapDepth = 0.20f;
    /// <summary>
    /// Hit distance below which ground counts as an obstacle; Awake raises it to at least
    /// OBSTACLE_HEIGHT_MIN.
    /// </summary>
    public float maximumObstacleHeight = 1.0f;

    // Description :
    // Constants bounding the adjusted parameter values.
    // A step is not shorter than STEP_DISTANCE_MIN.
    public const float STEP_DISTANCE_MIN = 0.05f;
    // A slope does not have a smaller angle than ASCENT_ANGLE_MIN.
    public const float ASCENT_ANGLE_MIN = 0.00f;
    // A slope does not have a bigger angle than ASCENT_ANGLE_MAX.
    public const float ASCENT_ANGLE_MAX = 89.00f;
    // A gap is not shallower than MIN_GAP_DEPTH_MIN.
    public const float MIN_GAP_DEPTH_MIN = 0.00f;
    // Offset used to raise the ray origin and to move a ray past an ignored hit.
    public const float RAY_Y_OFFSET = 0.01f;
    // An obstacle floor (penetration in the terrain) is not higher than FLOOR_PENETRATION_MAX.
    public const float FLOOR_PENETRATION_MAX = 0.1f;
    // The target position has a + or - tolerance of TARGET_Y_RELAXATION about its y coordinate.
    public const float TARGET_Y_RELAXATION = 1.00f;
    // The first ray to DOWN is extended by this value to make sure it will detect terrain.
    public const float FIRST_RAY_EXTRA_LENGTH = 2.00f;
    // An obstacle is not smaller than OBSTACLE_HEIGHT_MIN.
    public const float OBSTACLE_HEIGHT_MIN = 1.0f;
    // The agent bounding circle has an extra radius of AGENT_RADIUS_ADDITION for safety.
    public const float AGENT_RADIUS_ADDITION = 1.0f;

    private float stepDistance;
    private float maxAscentAngle;
    /// <summary>
    /// Tangent of the clamped angle, turning it into height per horizontal distance, both per step
    /// and across the agent radius for the side rays.
    /// </summary>
    private float maxAscentTangent;
    /// <summary>
    /// Height a slope at the maximum angle gains over one step; with defaults tan(20°) × 0.2 ≈
    /// 0.073.
    /// </summary>
    private float maxAscent;
    private float maxDescent;
    private float maxObstacleHeight;
    /// <summary>
    /// Height above the previous ground point from which every step ray is cast.
    /// </summary>
    private float rayOriginAscent;
    /// <summary>
    /// Normal ray length: start height plus maxDescent, so no hit means the ground fell more than
    /// maxDescent below the previous point.
    /// </summary>
    private float rayLength;
    private Collider ownCollider;
    /// <summary>
    /// Larger horizontal extent of the collider bounds plus AGENT_RADIUS_ADDITION; it sets the side
    /// offset and the overshoot past the target in the stripe check.
    /// </summary>
    private float colliderRadius;
    private float colliderHeight;
    /// <summary>
    /// Allowed difference between the target's y and the ground found under it.
    /// </summary>
    private float targetHeightTolerance;

    /// <summary>
    /// Every check reads only the fields derived here, never the public inspector values, so
    /// changing those after Awake has no effect.
    /// </summary>
    void Awake()
    {
        // Clamping parameters.
        this.stepDistance = this.stepSize;
        if (this.stepDistance < STEP_DISTANCE_MIN)
        {
            this.stepDistance = STEP_DISTANCE_MIN;
        }
        this.maxAscentAngle = this.maximumAscentAngle;
        if (this.maxAscentAngle < ASCENT_ANGLE_MIN)
        {
            this.maxAscentAngle = ASCENT_ANGLE_MIN;
        }
        if (this.maxAscentAngle > ASCENT_ANGLE_MAX)
        {
            this.maxAscentAngle = ASCENT_ANGLE_MAX;
        }
        // Mathf.Tan takes radians; at the 89° cap it is about 57, so maxAscent stays bounded.
        this.maxAscentTangent = Mathf.Tan(Mathf.Deg2Rad * this.maxAscentAngle);
        this.maxAscent = this.maxAscentTangent * this.stepDistance;

        this.maxDescent = this.minimumGapDepth;
        if (this.maxDescent < MIN_GAP_DEPTH_MIN)
        {
            this.maxDescent = MIN_GAP_DEPTH_MIN;
        }

        this.maxObstacleHeight = this.maximumObstacleHeight;
        if (this.maxObstacleHeight < OBSTACLE_HEIGHT_MIN)
        {
            this.maxObstacleHeight = OBSTACLE_HEIGHT_MIN;
        }

        // Deducing other parameters.
        this.rayOriginAscent = RAY_Y_OFFSET + FLOOR_PENETRATION_MAX + this.maxAscent + this.maxObstacleHeight;
        // With defaults, the start height is 0.01 + 0.1 + 0.073 + 1.0 ≈ 1.183, and adding the 0.2
        // gap depth gives a ray length of about 1.383.
        this.rayLength = this.rayOriginAscent + this.maxDescent;

        // Collider radius for detection.
        this.ownCollider = GetComponent<Collider>();
        // Without a Collider the radius becomes AGENT_RADIUS_ADDITION alone and the tolerance
        // stays TARGET_Y_RELAXATION.
        this.colliderRadius = 0.00f;
        this.colliderHeight = 0.00f;
        this.targetHeightTolerance = TARGET_Y_RELAXATION;
        if (this.ownCollider != null)
        {
            // Collider.bounds is a world-space axis-aligned box, so extents (0.5, 1, 0.3) give a
            // radius of 0.5, then 1.5 after the safety addition.
            this.colliderRadius = this.ownCollider.bounds.extents.x;
            if (this.ownCollider.bounds.extents.z > this.colliderRadius)
            {
                this.colliderRadius = this.ownCollider.bounds.extents.z;
            }
            this.colliderHeight = this.ownCollider.bounds.size.y;
            // A zero-height box keeps the default tolerance instead of demanding an exact height
            // match.
            if (this.colliderHeight > 0.00f)
            {
                this.targetHeightTolerance = this.colliderHeight;
            }
        }
        // Added even without a collider, so the radius is at least AGENT_RADIUS_ADDITION.
        this.colliderRadius += AGENT_RADIUS_ADDITION;
    }

    // Description :
    // Direct reachability, simple version (single ray line).
    public bool CheckDirectReachabilityLine(Vector3 agentPosition, Vector3 targetPosition)
    {
        // Local variables.
        Vector3 stepAgentPosition = new Vector3();
        // Casts one ray per step along the horizontal line from agentPosition to targetPosition,
        // each from rayOriginAscent above the previous ground hit, and fails on the first obstacle
        // or gap. The pass after the one at the target compares the ground there with
        // targetPosition.y.
        Ray reachabilityRay = new Ray();
        RaycastHit reachabilityHit = new RaycastHit();
        Vector3 totalDisplacement = new Vector3();
        float totalDistance = 0.00f;
        float totalSteps = 0.00f;
        float vec_x = 0.00f;
        float vec_z = 0.00f;
        float colliderShiftDistance = 0.00f;
        float rayExtent = 0.00f;
        int stepCount = 0;
        bool hitGround = false;
        Vector3 localCandidatePosition = new Vector3();
        float localShiftedDistance = 0.00f;
        float localTotalDistance = 0.00f;
        Ray shiftedRay = new Ray();
        float remainingRayLength = 0.00f;

        // 1) Calculating agent's direct trajectory to target.
        totalDisplacement = targetPosition - agentPosition;
        // Only the xz distance sets the step count; heights come from the ground hits.
        totalDisplacement.y = 0.00f;
        totalDistance = Vector3.Magnitude(totalDisplacement);
        // Fractional count; dividing the displacement by it makes each step vector exactly
        // stepDistance long.
        totalSteps = totalDistance / this.stepDistance;
        vec_x = totalDisplacement.x / totalSteps;
        vec_z = totalDisplacement.z / totalSteps;

        // 2) Agent steps monitoring.
        stepCount = (int) totalSteps;
        stepAgentPosition = agentPosition;
        // With distance 1.1 and stepDistance 0.25, totalSteps is 4.4 and stepCount 4. Passes 0 to
        // 3 sample at 0, 0.25, 0.5 and 0.75. Pass 4 samples at 1.0 and jumps to the target xz.
        // Pass 5 samples at the target and checks its height, hence stepCount + 2 passes.
        for (int i = 0; i < (stepCount + 2); i++)
        {
            hitGround = false;
            // y holds the previous ground height here (the agent's y on the first pass), so the
            // origin sits rayOriginAscent above it.
            stepAgentPosition.y += this.rayOriginAscent;
            reachabilityRay = new Ray(stepAgentPosition, Vector3.down);
            if (i == 0)
            {
                // The first origin comes from the agent's own y, which need not be on the ground,
                // so this ray is lengthened to still reach it.
                rayExtent = this.rayLength + FIRST_RAY_EXTRA_LENGTH;
            }
            else
            {
                rayExtent = this.rayLength;
            }
            // Drawn in the Scene view for one second.
            Debug.DrawRay(stepAgentPosition, Vector3.down * rayExtent, Color.red, 1.0f);
            if (Physics.Raycast(reachabilityRay, out reachabilityHit, rayExtent))
            {
                bool ignored = false;
                // Hits without a collider, on triggers or on the agent's own collider are not
                // ground and are cast through.
                if (reachabilityHit.collider == null)
                {
                    ignored = true;
                }
                else if (reachabilityHit.collider.isTrigger || reachabilityHit.collider == this.ownCollider)
                {
                    ignored = true;
                }

                if (ignored)
                {
                    // Restarts just below the ignored hit and keeps measuring from the original
                    // origin, so the thresholds below compare against the same start height.
                    localCandidatePosition = reachabilityHit.point + RAY_Y_OFFSET * Vector3.down;
                    localShiftedDistance = reachabilityHit.distance + RAY_Y_OFFSET;
                    while (true)
                    {
                        shiftedRay = new Ray(localCandidatePosition, Vector3.down);
                        // Each re-cast only gets what is left of rayExtent.
                        remainingRayLength = rayExtent - localShiftedDistance;
                        if (Physics.Raycast(shiftedRay, out reachabilityHit, remainingRayLength))
                        {
                            ignored = false;
                            if (reachabilityHit.collider == null)
                            {
                                ignored = true;
                            }
                            else if (reachabilityHit.collider.isTrigger || reachabilityHit.collider == this.ownCollider)
                            {
                                ignored = true;
                            }

                            if (ignored)
                            {
                                localCandidatePosition = reachabilityHit.point + RAY_Y_OFFSET * Vector3.down;
                                localShiftedDistance += reachabilityHit.distance + RAY_Y_OFFSET;
                            }
                            else
                            {
                                localShiftedDistance += reachabilityHit.distance;
                                hitGround = true;
                                localTotalDistance = localShiftedDistance;
                                break;
                            }
                        }
                        else
                        {
                            // Nothing solid within range: hitGround stays false and the step fails
                            // as a gap.
                            break;
                        }
                    }
                }
                else
                {
                    hitGround = true;
                    localTotalDistance = reachabilityHit.distance;
                }
                if (hitGround)
                {
                    // Ground nearer than this rose more than FLOOR_PENETRATION_MAX + maxAscent
                    // over the last ground point, about 0.173 with defaults, and counts as an
                    // obstacle.
                    if (localTotalDistance < (RAY_Y_OFFSET + this.maxObstacleHeight))
                    {
                        Debug.Log("Debug : PathPresetter : Not reachable, obstacle found.");
                        return false;
                    }
                    else
                    {
                        if (i < stepCount)
                        {
                            stepAgentPosition.x += vec_x;
                            stepAgentPosition.z += vec_z;
                            // The next origin rises from the ground just found, so slopes are
                            // followed and the climb limit applies per step.
                            stepAgentPosition.y = reachabilityHit.point.y;
                        }
                        else if (i == stepCount)
                        {
                            stepAgentPosition.x = targetPosition.x;
                            stepAgentPosition.z = targetPosition.z;
                            stepAgentPosition.y = reachabilityHit.point.y;
                        }
                        else
                        {
                            // Last pass, cast at the target's xz: passes only if that ground lies
                            // within targetHeightTolerance of targetPosition.y, e.g. tolerance 2
                            // accepts ground from y − 2 to y + 2.
                            colliderShiftDistance = targetPosition.y - reachabilityHit.point.y;
                            if (colliderShiftDistance > this.targetHeightTolerance || colliderShiftDistance < -this.targetHeightTolerance)
                            {
                                return false;
                            }
                            return true;
                        }
                    }
                }
            }
            if (!hitGround)
            {
                Debug.Log("Debug : PathPresetter : Not reachable, ground gap found.");
                return false;
            }
        }
        // Every path of the last pass returns, so this is reached only if the loop runs no pass.
        return false;
    }

    /// <summary>
    /// Tests a band as wide as the agent. A center line runs from the agent to colliderRadius past
    /// the target. Right and left lines run from beside the agent to beside the target, offset
    /// sideways by colliderRadius. Each sample goes through CheckReachabilityRay; with debug set,
    /// failures are logged and rays are drawn.
    /// </summary>
    public bool CheckDirectReachabilityStripe(Vector3 agentPosition, Vector3 targetPosition, bool debug = false)
    {
        Vector3 totalDisplacementCenter = new Vector3();
        Vector3 totalDisplacementAll = new Vector3();
        Vector3 totalDirectionCenter = new Vector3();
        float totalDistanceCenter = 0.00f;
        float totalDistanceAll = 0.00f;
        float totalStepsCenter = 0.00f;
        float totalStepsAll = 0.00f;
        float vecCenterX = 0.00f;
        float vecCenterZ = 0.00f;
        float vecAllX = 0.00f;
        float vecAllZ = 0.00f;
        int stepCountCenter = 0;
        int stepCountAll = 0;
        // Stripe variables : center, right and left.
        // A stripe is the set of 3 rays used.
        Vector3 stripeRayCenter = new Vector3();
        Vector3 stripeTranslationRays = new Vector3();
        Vector3 stripeRayRight = new Vector3();
        Vector3 stripeRayLeft = new Vector3();
        float swap = 0.00f;
        float rayExtent = 0.00f;
        bool reachabilityIteration = false;
        bool reachabilityIterationParallel = false;
        Vector3 directHitPoint = new Vector3();
        Vector3 directTargetPositionOrigin = new Vector3();
        Vector3 directTargetPositionRight = new Vector3();
        Vector3 directTargetPositionLeft = new Vector3();
        Vector3 directHitPointTarget = new Vector3();
        Vector3 directHitPointTargetRight = new Vector3();
        Vector3 directHitPointTargetLeft = new Vector3();

        float heightDifference = 0.00f;

        // 1) Calculating ray tranlastion vector.
        totalDisplacementAll = targetPosition - agentPosition;
        totalDisplacementAll.y = 0.00f;
        totalDirectionCenter = totalDisplacementAll.normalized;
        totalDistanceAll = Vector3.Magnitude(totalDisplacementAll);
        // The center line overshoots the target by the radius, so ground ahead of the agent's
        // front at the target is tested too.
        totalDistanceCenter = totalDistanceAll + this.colliderRadius;
        totalDisplacementCenter = totalDistanceCenter * totalDirectionCenter;
        // Both lines step by stepDistance: with distance 1.0, stepDistance 0.25 and radius 1.5,
        // the sides get 4 steps and the center 10.
        totalStepsCenter = totalDistanceCenter / this.stepDistance;
        totalStepsAll = totalDistanceAll / this.stepDistance;
        vecCenterX = totalDisplacementCenter.x / totalStepsCenter;
        vecCenterZ = totalDisplacementCenter.z / totalStepsCenter;
        vecAllX = totalDisplacementAll.x / totalStepsAll;
        vecAllZ = totalDisplacementAll.z / totalStepsAll;
        stepCountCenter = (int)totalStepsCenter;
        stepCountAll = (int)totalStepsAll;
        if (debug)
        {
            Debug.Log("Debug : PathPresetter : total steps center = " + totalStepsCenter + ".");
        }

        // 2) Defining stripe rays origins.
        stripeRayCenter = agentPosition;

        stripeTranslationRays = totalDirectionCenter;
        // Rotates the xz direction by 90°, (x, z) becoming (z, −x), so for travel along +z the
        // offset points along +x, the right side in Unity's axes.
        swap = stripeTranslationRays.x;
        stripeTranslationRays.x = stripeTranslationRays.z;
        stripeTranslationRays.z = swap * (-1.00f);
        stripeTranslationRays = stripeTranslationRays * this.colliderRadius;

        stripeRayRight = stripeRayCenter + stripeTranslationRays;
        stripeRayLeft = (-1.00f) * stripeTranslationRays;
        stripeRayLeft = stripeRayCenter + stripeRayLeft;

        directHitPointTargetRight = stripeRayRight;
        // Side start heights are probed from the agent's y plus what a maximum slope gains across
        // the radius, e.g. tan(20°) × 1.5 ≈ 0.55, so ground rising sideways is still found; with
        // no hit the side keeps the agent's y.
        directHitPointTargetRight.y = directHitPointTargetRight.y + this.maxAscentTangent * this.colliderRadius;
        directHitPointTargetLeft = stripeRayLeft;
        directHitPointTargetLeft.y = directHitPointTargetLeft.y + this.maxAscentTangent * this.colliderRadius;
        // swap here only receives the unused hit distance.
        if (ShootReachabilityRay(directHitPointTargetRight, Vector3.down, this.rayLength, out directHitPoint, out swap, debug))
        {
            stripeRayRight.y = directHitPoint.y;
        }
        if (ShootReachabilityRay(directHitPointTargetLeft, Vector3.down, this.rayLength, out directHitPoint, out swap, debug))
        {
            stripeRayLeft.y = directHitPoint.y;
        }

        // 3.1) Defining target positions.
        directTargetPositionOrigin = targetPosition + this.colliderRadius * totalDirectionCenter;
        directTargetPositionRight = targetPosition + stripeTranslationRays;
        directTargetPositionLeft = targetPosition - stripeTranslationRays;

        // 3.2) direct iteration checks.
        for (int i = 0; i < (stepCountCenter + 2); i++)
        {
            
            // The first pass checks only the center, from the agent's position with the longer
            // ray; the side lines are first checked on pass 1, after their first move.
            if (i == 0)
            {
                rayExtent = this.rayLength + FIRST_RAY_EXTRA_LENGTH;
                reachabilityIteration = true;
                reachabilityIterationParallel = false;
            }
            else
            {
                rayExtent = this.rayLength;
                reachabilityIteration = true;
                // Side lines are checked only up to their own stepCountAll + 1, never beyond the
                // center's last pass because the center path is longer. In the example, passes 1
                // to 5 check the sides and 0 to 11 the center.
                reachabilityIterationParallel = (i < (stepCountAll + 2));
            }

            if (reachabilityIteration)
            {
                // Center ray check.
                if (!CheckReachabilityRay(stripeRayCenter, Vector3.down, rayExtent, out directHitPoint, debug))
                {
                    if (debug)
                    {
                        Debug.Log("Debug : PathPresetter : reachability failed at center, step " + i + ".");
                    }
                    return false;
                }
            }
            if (reachabilityIterationParallel)
            {
                // Right ray check.
                if (!CheckReachabilityRay(stripeRayRight, Vector3.down, rayExtent, out directHitPointTarget, debug))
                {
                    if (debug)
                    {
                        Debug.Log("Debug : PathPresetter : reachability failed at right, step " + i + ".");
                    }
                    return false;
                }

                // Left ray check.
                if (!CheckReachabilityRay(stripeRayLeft, Vector3.down, rayExtent, out directHitPointTargetLeft, debug))
                {
                    if (debug)
                    {
                        Debug.Log("Debug : PathPresetter : reachability failed at left, step " + i + ".");
                    }
                    return false;
                }
            }

            // 3.3) Iterating to next step (center).
            if (i < stepCountCenter)
            {
                stripeRayCenter.x = stripeRayCenter.x + vecCenterX;
                stripeRayCenter.z = stripeRayCenter.z + vecCenterZ;
                if (reachabilityIteration)
                {
                    // The next center origin follows the ground just hit.
                    stripeRayCenter.y = directHitPoint.y;
                }
            }
            else if(i == stepCountCenter)
            {
                // Snaps the last center sample to the point colliderRadius past the target,
                // covering any fractional remainder.
                stripeRayCenter.x = directTargetPositionOrigin.x;
                stripeRayCenter.z = directTargetPositionOrigin.z;
                if (reachabilityIteration)
                {
                    stripeRayCenter.y = directHitPoint.y;
                }
            }
            else if (reachabilityIteration)
            {
                // Final center pass compares the ground under that point with the target's y.
                heightDifference = directTargetPositionOrigin.y - directHitPoint.y;
                if (heightDifference > this.targetHeightTolerance || heightDifference < -this.targetHeightTolerance)
                {
                    if (debug)
                    {
                        Debug.Log("Debug : PathPresetter : target height is too different from center reached height.");
                    }
                    return false;
                }
            }

            // 3.4) Iterating to next step (right and left).
            if (i < stepCountAll)
            {
                stripeRayRight.x = stripeRayRight.x + vecAllX;
                stripeRayRight.z = stripeRayRight.z + vecAllZ;
                stripeRayLeft.x = stripeRayLeft.x + vecAllX;
                stripeRayLeft.z = stripeRayLeft.z + vecAllZ;
                if (reachabilityIterationParallel)
                {
                    // Side origins follow their own ground hits, which exist only on passes where
                    // the sides were checked.
                    stripeRayRight.y = directHitPointTarget.y;
                    stripeRayLeft.y = directHitPointTargetLeft.y;
                }
            }
            else if (i == stepCountAll)
            {
                // Covers the fractional remainder so the last side samples sit exactly beside the
                // target.
                stripeRayRight.x = directTargetPositionRight.x;
                stripeRayRight.z = directTargetPositionRight.z;
                stripeRayLeft.x = directTargetPositionLeft.x;
                stripeRayLeft.z = directTargetPositionLeft.z;
                if (reachabilityIterationParallel)
                {
                    stripeRayRight.y = directHitPointTarget.y;
                    stripeRayLeft.y = directHitPointTargetLeft.y;
                }
            }
            else if (reachabilityIterationParallel)
            {
                // Final side pass: the ground beside the target on each side must lie within
                // targetHeightTolerance of targetPosition.y.
                heightDifference = directTargetPositionRight.y - directHitPointTarget.y;
                if (heightDifference > this.targetHeightTolerance || heightDifference < -this.targetHeightTolerance)
                {
                    if (debug)
                    {
                        Debug.Log("Debug : PathPresetter : target height is too different from right reached height.");
                    }
                    return false;
                }
                heightDifference = directTargetPositionLeft.y - directHitPointTargetLeft.y;
                if (heightDifference > this.targetHeightTolerance || heightDifference < -this.targetHeightTolerance)
                {
                    if (debug)
                    {
                        Debug.Log("Debug : PathPresetter : target height is too different from left reached height.");
                    }
                    return false;
                }
            }
        }

        // Reached after the final center pass once every sample passed.
        return true;
    }

    /// <summary>
    /// Judges one sample. Moves the origin rayOriginAscent back against the direction, up for
    /// Vector3.down, then casts through ShootReachabilityRay. Fails if there is no solid hit (a
    /// gap) or a hit nearer than maxObstacleHeight. The threshold omits RAY_Y_OFFSET, so the
    /// allowed rise is about 0.183 with defaults, slightly more than in the line check.
    /// </summary>
    private bool CheckReachabilityRay(Vector3 rayOrigin, Vector3 rayDirection, float rayExtent, out Vector3 hitPoint, bool debug)
    {
        float hitDistance = 0.00f;
        Vector3 reverseOffset = Vector3.zero;

        reverseOffset = (-1.00f) * rayDirection;
        rayOrigin += reverseOffset * this.rayOriginAscent;

        if (ShootReachabilityRay(rayOrigin, rayDirection, rayExtent, out hitPoint, out hitDistance, debug))
        {
            if (hitDistance < this.maxObstacleHeight)
            {
                if (debug)
                {
                    Debug.Log("Debug : PathPresetter : Not reachable, obstacle found.");
                }
                return false;
            }
            return true;
        }
        if (debug)
        {
            Debug.Log("Debug : PathPresetter : Not reachable, ground gap found.");
        }
        return false;
    }

    /// <summary>
    /// Returns the first solid hit within rayExtent, casting on past hits without a collider, on
    /// triggers or on the agent's own collider. hitDistance is measured from the given origin
    /// across all re-casts.
    /// </summary>
    private bool ShootReachabilityRay(Vector3 rayOrigin, Vector3 rayDirection, float rayExtent, out Vector3 hitPoint, out float hitDistance, bool debug)
    {

        bool hit = false;

        Ray reachabilityRay = new Ray(rayOrigin, rayDirection);
        RaycastHit reachabilityHit = new RaycastHit();

        if (debug)
        {
            Debug.DrawRay(rayOrigin, rayDirection * rayExtent, Color.red, 1.0f);
        }

        // Out parameters must be assigned on every path; callers get these zeros when it returns
        // false.
        hitPoint = Vector3.zero;
        hitDistance = 0.00f;
        
        if (Physics.Raycast(reachabilityRay, out reachabilityHit, rayExtent))
        {
            bool ignored = false;
            if (reachabilityHit.collider == null)
            {
                ignored = true;
            }
            else if (reachabilityHit.collider.isTrigger || reachabilityHit.collider == this.ownCollider)
            {
                ignored = true;
            }

            if (ignored)
            {
                // Steps RAY_Y_OFFSET along the ray past the ignored hit, so the next cast starts
                // beyond that surface.
                Vector3 candidatePosition = reachabilityHit.point + RAY_Y_OFFSET * rayDirection;
                float shiftedDistance = reachabilityHit.distance + RAY_Y_OFFSET;

                while (true)
                {
                    Ray shiftedRay = new Ray(candidatePosition, rayDirection);
                    float remainingRayLength = rayExtent - shiftedDistance;
                    // Stops once skips use up the whole extent, which returns false.
                    if (remainingRayLength <= 0.0f)
                    {
                        break;
                    }
                    if (Physics.Raycast(shiftedRay, out reachabilityHit, remainingRayLength))
                    {
                        ignored = false;
                        if (reachabilityHit.collider == null)
                        {
                            ignored = true;
                        }
                        else if (reachabilityHit.collider.isTrigger || reachabilityHit.collider == this.ownCollider)
                        {
                            ignored = true;
                        }

                        if (ignored)
                        {
                            candidatePosition = reachabilityHit.point + RAY_Y_OFFSET * rayDirection;
                            shiftedDistance += reachabilityHit.distance + RAY_Y_OFFSET;
                        }
                        else
                        {
                            // Adds the last segment, so a trigger at 0.4 and ground 0.6 past the
                            // restart point give 0.4 + 0.01 + 0.6 = 1.01.
                            shiftedDistance += reachabilityHit.distance;
                            hit = true;
                            hitDistance = shiftedDistance;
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
                hit = true;
                hitDistance = reachabilityHit.distance;
            }
            if (hit)
            {
                // reachabilityHit holds the last cast's hit, which on this path is the solid one.
                hitPoint = reachabilityHit.point;
                return true;
            }
        }
        return false;
    }
}
