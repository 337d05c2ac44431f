/*
 * Spawns a stream of camera-facing particles near its object at a steady rate, moves and grows
 * each one, jitters its scale, and destroys it once its lifetime ends. It also keeps one separate
 * shine object offset along the camera-to-object direction, with a scale that jitters every frame.
 * Awake derives the lifetime and spawn window, sizes five parallel arrays and creates the shine.
 * Each Update ages and moves the particles, spawns at most one particle per window, then turns the
 * billboards. Live particles fill the arrays from index 0 up to currentSlotIndex. CreateParticle
 * appends at that index and ClearParticle shifts later entries left, so loops can stop at the
 * first null slot.
 */
using UnityEngine;

/// <summary>
/// Controls a enemy's fairy dust effect.
/// </summary>
public class FairyDustController : MonoBehaviour {
    /// <summary>
    /// This is the floor for each scale component after growth, so a negative scaleSpeed can shrink
    /// a particle to nearly nothing but never to zero or below.
    /// </summary>
    public const float MINIMUM_REGULAR_SCALE_COMPONENT = 0.001f;

    [Header("General Variables")]
    public GameObject fairyDustParticleModel;

    [Header("Particle Variables")]
    public Vector3 particleStartingSpeed;
    public Vector3 particleAcceleration;
    public float particleLifetime;
    /// <summary>
    /// Awake halves this value to get the spawn window length, and one particle is spawned per
    /// window.
    /// </summary>
    public float particleMaximumInterval;

    [Header("Position Variables")]
    public Vector3 positionStartingOffset;
    public float positionMaximumVariation;

    [Header("Scale Variables")]
    public Vector3 scaleSpeed;
    public float scaleMaximumNoise;

    [Header("Main Shine Variables")]
    public GameObject fairyMainShineModel;
    public float mainShineDistance;
    public float mainShineScaleNoise;

    #region Private Variables
    // This arrays denote variables for every particle's instance.
    GameObject[] particles;
    BillboardController[] particleBillboards;
    Vector3[] particleSpeeds;
    float[] particleTimes;
    Vector3[] particleScales;

    // These two variables act like constants for this object.
    float fixedLifetime;
    /// <summary>
    /// This is half of particleMaximumInterval. For example, an interval of 0.5 gives windows of
    /// 0.25 seconds.
    /// </summary>
    float fixedTimeWindow;

    // Denote slots available in each of the array variables above.
    // They are used to loop through the particles array/list.
    int totalSlots;
    /// <summary>
    /// This is the next free slot. Because entries are packed at the front, it also equals the
    /// number of live particles.
    /// </summary>
    int currentSlotIndex;
    GameObject mainCamera;

    // Controls when a particle will be instantiated.
    float currentWindowTime;
    float creationTime;
    /// <summary>
    /// This flag limits spawning to one particle per window. It is reset when the window restarts.
    /// </summary>
    bool windowParticleCreated;

    // Position variables.
    float positionMaxVariation;
    /// <summary>
    /// The range is twice the maximum, so Random.Range(0, range) minus the maximum gives an offset
    /// in [-max, max].
    /// </summary>
    float positionVariationRange;

    // Scale variables.
    float scaleMaxNoise;
    float scaleNoiseRange;

    // Main shine variables.
    GameObject mainShineObject;
    BillboardController mainShineBillboard;
    Vector3 mainShineScale;
    float mainShineScaleMaxNoise;
    float mainShineScaleNoiseRange;
    #endregion

    void Awake() {
        int fixedMaximumParticles = 0;

        particles = null;
        particleBillboards = null;
        particleSpeeds = null;
        particleTimes = null;
        particleScales = null;
        fixedLifetime = particleLifetime;
        fixedTimeWindow = particleMaximumInterval / 2.0f;
        totalSlots = -1;
        currentSlotIndex = -1;
        mainCamera = null;
        currentWindowTime = 0.0f;
        creationTime = 0.0f;
        windowParticleCreated = false;

        positionMaxVariation = positionMaximumVariation;
        // Taking the absolute value keeps the range built below non-negative.
        if (positionMaxVariation < 0.0f) {
            // It must be greater than zero, due to algorithm.
            positionMaxVariation *= -1.0f;
        }
        positionVariationRange = 2 * positionMaxVariation;

        scaleMaxNoise = scaleMaximumNoise;
        if (scaleMaxNoise < 0.0f) {
            // It must be greater than zero, due to algorithm.
            scaleMaxNoise *= -1.0f;
        }
        scaleNoiseRange = 2 * scaleMaxNoise;

        mainShineObject = null;
        mainShineBillboard = null;
        mainShineScale = Vector3.zero;
        mainShineScaleMaxNoise = mainShineScaleNoise;
        if (mainShineScaleMaxNoise < 0.0f) {
            mainShineScaleMaxNoise *= -1.0f;
        }
        mainShineScaleNoiseRange = 2 * mainShineScaleMaxNoise;

        // Worked example: a lifetime of 1.0 with an interval of 0.5 gives a window of 0.25, 4
        // particles and 6 slots. If either value is not positive, the arrays stay null and
        // totalSlots stays -1, so Update skips all particle work.
        if (fixedLifetime > 0.0f && fixedTimeWindow > 0.0f) {
            fixedMaximumParticles = (int)(fixedLifetime / fixedTimeWindow);
            totalSlots = fixedMaximumParticles + 2;
            particles = new GameObject[totalSlots];
            particleBillboards = new BillboardController[totalSlots];
            particleSpeeds = new Vector3[totalSlots];
            particleTimes = new float[totalSlots];
            particleScales = new Vector3[totalSlots];
            currentSlotIndex = 0;

            creationTime = GetParticleCreationTime();
        }

        // Gets reference, if it exists.
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera");

        // Main shine setup.
        if (fairyMainShineModel != null) {
            // The shine is not parented, so Update has to reposition it every frame.
            mainShineObject = Instantiate(fairyMainShineModel, transform.position, Quaternion.identity) as GameObject;
            if (mainShineObject != null) {
                mainShineBillboard = mainShineObject.GetComponent<BillboardController>();
                if (mainShineBillboard != null && mainCamera != null) {
                    // Sends reference to the 'BillboardController'.
                    mainShineBillboard.SetReferenceCamera(mainCamera);
                }
                // Gets default scale.
                mainShineScale = mainShineObject.transform.localScale;
            }
        }
    }

    /// <summary>
    /// Calculates a particle's creation time inside a time window (the middle of the window).
    /// </summary>
    /// <returns>The particle creation time.</returns>
    float GetParticleCreationTime() {
        // This is the midpoint of the window. For example, a window of 0.25 gives a spawn at
        // 0.125.
        return fixedTimeWindow / 2.0f;
    }

    void Update() {
        GameObject particleObject = null;
        Vector3 directionFromCamera = Vector3.zero;
        BillboardController particleBillboard = null;
        Vector3 particleScale = Vector3.zero;
        float noise = 0.0f;
        Vector3 particleFinalScale = Vector3.zero;

        // Gets reference, if it doesn't exist.
        if (mainCamera == null) {
            mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        }

        if (mainCamera != null) {
            // Gets vector from camera to this gameobject.
            directionFromCamera = transform.position - mainCamera.transform.position;
            directionFromCamera.Normalize();
        }

        if (totalSlots > 0) {
            // First, updates all the particles' lifetimes, positions and scales, and removes the ones that
            // have surpassed their fixed lifetimes. This is done before updating the billboards.
            for (int i = 0; i < totalSlots; ++i) {
                particleObject = particles[i];
                if (particleObject != null) {
                    // Update particle lifetime.
                    particleTimes[i] += Time.deltaTime;
                    if (particleTimes[i] >= fixedLifetime) {
                        // Clears this particle.
                        ClearParticle(i);
                        // ClearParticle shifted the next particle into slot i. Stepping back makes
                        // the loop visit that particle this frame instead of skipping it.
                        i--;
                    } else {
                        // Particle moves.
                        particleObject.transform.position += particleSpeeds[i] * Time.deltaTime;

                        // Particle scale changes.
                        particleScale = particleScales[i] + scaleSpeed * Time.deltaTime;
                        if (particleScale.x < MINIMUM_REGULAR_SCALE_COMPONENT) {
                            particleScale.x = MINIMUM_REGULAR_SCALE_COMPONENT;
                        }
                        if (particleScale.y < MINIMUM_REGULAR_SCALE_COMPONENT) {
                            particleScale.y = MINIMUM_REGULAR_SCALE_COMPONENT;
                        }
                        if (particleScale.z < MINIMUM_REGULAR_SCALE_COMPONENT) {
                            particleScale.z = MINIMUM_REGULAR_SCALE_COMPONENT;
                        }
                        // Only the clamped growth is stored. The noisy value goes to the transform
                        // alone, so the noise never compounds.
                        particleScales[i] = particleScale;

                        // Noise. The Z component gets no noise.
                        noise = Random.Range(0.0f, scaleNoiseRange);
                        particleFinalScale.x = particleScale.x - scaleMaxNoise + noise;
                        noise = Random.Range(0.0f, scaleNoiseRange);
                        particleFinalScale.y = particleScale.y - scaleMaxNoise + noise;
                        particleFinalScale.z = particleScale.z;

                        particleObject.transform.localScale = particleFinalScale;
                    }
                } else {
                    // Live particles are packed at the front, so the first null marks the end.
                    break;
                }
            }

            // Particle creation control.
            currentWindowTime += Time.deltaTime;
            // The spawn fires once, on the first frame whose window time reaches creationTime.
            if (!windowParticleCreated && currentWindowTime >= creationTime) {
                CreateParticle();

                windowParticleCreated = true;
            }

            // When the window restarts, any time past the window's end is dropped rather than
            // carried into the next window.
            if (currentWindowTime >= fixedTimeWindow) {
                currentWindowTime = 0.0f;
                windowParticleCreated = false;
                creationTime = GetParticleCreationTime();
            }
            
            // Updates all the particles' billboards.
            if (mainCamera != null) {
                // Every billboard gets the same direction, computed once for this object's
                // position.
                for (int i = 0; i < totalSlots; ++i) {
                    particleBillboard = particleBillboards[i];
                    if (particleBillboard != null) {
                        particleBillboard.SetDirectionFromCamera(directionFromCamera);
                    } else {
                        break;
                    }
                }
            }
        }

        // Manage main shine.
        if (mainShineObject != null) {
            // A positive mainShineDistance places the shine beyond this object, on the side away
            // from the camera.
            mainShineObject.transform.position = transform.position + mainShineDistance * directionFromCamera;
            if (mainShineBillboard != null) {
                mainShineBillboard.SetDirectionFromCamera(directionFromCamera);
            }

            // Noise.
            particleFinalScale = mainShineScale;
            noise = Random.Range(0.0f, mainShineScaleNoiseRange);
            particleFinalScale.x += -mainShineScaleMaxNoise + noise;
            noise = Random.Range(0.0f, mainShineScaleNoiseRange);
            particleFinalScale.y += -mainShineScaleMaxNoise + noise;
            mainShineObject.transform.localScale = particleFinalScale;
        }
    }

    /// <summary>
    /// Clears a particle and destroys its object and billboard.
    /// Then, shifts all the following elements (particles) left and takes one slot back.
    /// </summary>
    /// <param name="particleIndex">Index of the particle that will be removed.</param>
    void ClearParticle(int particleIndex) {
        GameObject particle = null;
        BillboardController billboard = null;

        // Out-of-range indices and empty slots are ignored, and the slot index is left unchanged
        // in those cases.
        if (totalSlots > 0 && particleIndex > -1 && particleIndex < totalSlots) {
            particle = particles[particleIndex];
            if (particle != null) {
                billboard = particleBillboards[particleIndex];
                if (billboard != null) {
                    // Destroys billboard.
                    billboard.Destroy();
                }
                // Destroys particle.
                Destroy(particle);

                // Shifts elements left.
                for (int i = particleIndex; i < totalSlots - 1; ++i) {
                    particles[i] = particles[i + 1];
                    particleBillboards[i] = particleBillboards[i + 1];
                    particleSpeeds[i] = particleSpeeds[i + 1];
                    particleTimes[i] = particleTimes[i + 1];
                    particleScales[i] = particleScales[i + 1];
                }

                // Takes one slot back.
                currentSlotIndex--;
            }
        }
    }

    void CreateParticle() {
        GameObject particleObject = null;
        BillboardController particleBillboard = null;

        // When every slot is taken (currentSlotIndex == totalSlots), no particle is spawned in
        // this window.
        if (totalSlots > 0 && currentSlotIndex > -1 && currentSlotIndex < totalSlots && fairyDustParticleModel != null) {
            particleObject = Instantiate(fairyDustParticleModel, GetParticleStartingPosition(), Quaternion.identity) as GameObject;
            if (particleObject != null) {
                particleBillboard = particleObject.GetComponent<BillboardController>();
                if (particleBillboard != null && mainCamera != null) {
                    particleBillboard.SetReferenceCamera(mainCamera);
                }
            }

            particles[currentSlotIndex] = particleObject;
            particleBillboards[currentSlotIndex] = particleBillboard;
            particleSpeeds[currentSlotIndex] = GetParticleStartingSpeed();
            particleTimes[currentSlotIndex] = 0.0f;
            // The instance's own scale becomes the base that Update grows and clamps.
            particleScales[currentSlotIndex] = particleObject.transform.localScale;

            // Goes forward in available slots.
            currentSlotIndex++;
        }
    }

    Vector3 GetParticleStartingPosition() {
        Vector3 startingPosition = transform.position + positionStartingOffset;
        float randomSample = 0.0f;

        // With zero variation, the random draws are skipped and particles start exactly at the
        // offset.
        if (positionMaxVariation != 0.0f) {
            // For example, a maximum of 0.5 gives a range of 1.0. A sample of 0.3 then shifts the
            // axis by −0.2.
            randomSample = Random.Range(0.0f, positionVariationRange);
            startingPosition.x += -positionMaxVariation + randomSample;
            randomSample = Random.Range(0.0f, positionVariationRange);
            startingPosition.y += -positionMaxVariation + randomSample;
            randomSample = Random.Range(0.0f, positionVariationRange);
            startingPosition.z += -positionMaxVariation + randomSample;
        }

        return startingPosition;
    }

    Vector3 GetParticleStartingSpeed() {
        // Every particle gets the same configured velocity, and Update adds it to the position
        // scaled by deltaTime.
        return particleStartingSpeed;
    }
}
