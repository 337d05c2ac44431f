/*
 * Base for objects that send an agent to a computed spot through the game controller. Awake resets
 * the state and calls the DefineFixedValues hook. BeginTransportation fills the position and
 * facing through DefineAgentRelatedValues and hands them over, and EndTransportation clears the
 * busy flag.
 */
using UnityEngine;

public class TransportationController : MonoBehaviour
{
    protected GameController gameController;

    protected Vector3 newAgentPosition;
    protected Vector3 newAgentForward;

    protected bool waitingTransportation;

    protected virtual void Awake()
    {
        // Cleared here, so SetGameController must run after Awake for any transport to happen.
        gameController = null;

        newAgentPosition = new Vector3();
        newAgentForward = new Vector3();

        waitingTransportation = false;

        // Initializes fixed transportation values
        DefineFixedValues();
    }

    protected virtual void DefineFixedValues() { }

    public void SetGameController(GameController newGameController)
    {
        gameController = newGameController;
    }

    public virtual void BeginTransportation(GameObject agent)
    {
        Debug.Log("Debug : TransportationController : beginning transportation.");

        if (agent != null)
        {
            if (gameController != null)
            {
                // Only one transport runs at a time, until EndTransportation clears the flag.
                if (!waitingTransportation)
                {
                    DefineAgentRelatedValues(agent);

                    waitingTransportation = true;
                    gameController.BeginObjectTransportation(agent, newAgentPosition, newAgentForward, this);
                }
            }
        }
    }

    protected virtual void DefineAgentRelatedValues(GameObject agent) { }

    public virtual void EndTransportation()
    {
        waitingTransportation = false;
    }
}
