/*
 * Starts an Animator once after a delay. Awake finds the object tagged GameController, takes its
 * HashIDs, and only then fetches the local Animator. Update then adds up frame time until it
 * passes the delay and sets the start bool to true a single time.
 */
using UnityEngine;

public class AnimationStarter : MonoBehaviour
{
    public float animationDelay;

    private Animator animator;
    private HashIDs animationHash;

    private bool start;

    private float delayTime;
    private float elapsedTime;

    protected virtual void Awake()
    {
        GameObject controllerObject = null;

        GameController gameController = null;

        animator = null;
        animationHash = null;

        start = false;

        // The delay is copied once here, so edits to animationDelay after Awake are ignored, and
        // negative values become zero.
        delayTime = animationDelay;
        if (delayTime < 0.0f)
        {
            delayTime = 0.0f;
        }

        elapsedTime = 0.0f;

        controllerObject = GameObject.FindGameObjectWithTag("GameController");
        if (controllerObject != null)
        {
            gameController = controllerObject.GetComponent<GameController>();
            if (gameController != null)
            {
                animationHash = gameController.GetHashIDs();
                if (animationHash != null)
                {
                    animator = GetComponent<Animator>();
                }
            }
        }
    }

    protected virtual void Update()
    {
        if (!start)
        {
            if (animationHash != null)
            {
                if (animator != null)
                {
                    elapsedTime += Time.deltaTime;

                    // The test is strictly greater: with a delay of 0.25 and 0.1 s frames, the
                    // third frame reaches 0.3 and fires.
                    if (elapsedTime > delayTime)
                    {
                        start = true;

                        animator.SetBool(animationHash.startBool, true);
                    }
                }
            }
        }
    }
}
