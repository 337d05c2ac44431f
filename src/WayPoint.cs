using UnityEngine;

#if UNITY_EDITOR
[ExecuteInEditMode]
#endif
/// <summary>
/// Represents a waypoint and its connections to other waypoints.
/// </summary>
public class WayPoint : MonoBehaviour {
    public bool[] connections;
    public GameObject[] connectedPoints;

    void OnValidate() {
        GameObject connectedPoint = null;
        int i = 0;
        int fixedCounter = 0;
        WayPoint connectedWayPoint = null;

        if (connectedPoints != null) {
            fixedCounter = connectedPoints.Length;
            for (; i < fixedCounter; ++i) {
                connectedPoint = connectedPoints[i];
                if (connectedPoint != null) {
                    connectedWayPoint = connectedPoint.GetComponent<WayPoint>();
                    if (connectedWayPoint != null) {
                        connectedWayPoint.EnsureConnection(this.gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ensures a connection between this waypoint and its connected waypoints. For example, if WP#1 connects
    /// to WP#2, then WP#2 should connect to WP#1 as well. Since this function is called for all the waypoints,
    /// then it ensures that all the connections are cross.
    /// </summary>
    public void EnsureConnection(GameObject newPoint) {
        GameObject connectedPoint = null;
        GameObject[] copiedArray = null;
        int i = 0;
        int fixedCounter = 0;
        int nullIndex = -1;
        bool reallocate = false;

        if (connectedPoints != null) {
            fixedCounter = connectedPoints.Length;

            // Checks whether newPoint was already added to this waypoint array.
            for (; i < fixedCounter; ++i) {
                connectedPoint = connectedPoints[i];
                if (connectedPoint != null && connectedPoint == newPoint) {
                    return;
                }
            }

            // Checks if there are empty slots (nulls).
            for (i = 0; i < fixedCounter; ++i) {
                if (connectedPoints[i] == null) {
                    nullIndex = i;
                    break;
                }
            }
            if (nullIndex != -1) {
                connectedPoints[nullIndex] = newPoint;
            }else {
                reallocate = true;
            }
        }else {
            reallocate = true;
        }

        if (reallocate) {
            // Grows the array by one slot.
            copiedArray = new GameObject[fixedCounter + 1];
            for (i = 0; i < fixedCounter; ++i) {
                copiedArray[i] = connectedPoints[i];
            }
            copiedArray[fixedCounter] = newPoint;
            connectedPoints = copiedArray;
        }
    }
}
