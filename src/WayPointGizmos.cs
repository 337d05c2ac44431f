using UnityEngine;

/// <summary>
/// Renders a debug shape and shows its connections to the respective connected waypoints.
/// </summary>
public class WayPointGizmos : MonoBehaviour {
    // Default debug colors.
    public float colorR = 0.5f;
    public float colorG = 0.9f;
    public float colorB = 1.0f;
    public float colorA = 1.0f;

    public float radius = 0.5f; // Radius of the debug sphere.

    /// <summary>
    /// Unity calls this for every object, selected or not. A link that exists both ways is drawn
    /// twice, once from each end.
    /// </summary>
    void OnDrawGizmos() {
        WayPoint wayPoint = null; // Way point script in selected game object.
        GameObject[] connectedPoints = null; // 'connectedPoints' variable of the way point script.
        GameObject connectedPoint = null; // One way point in 'connectedPoints' array.
        Vector3 startingPoint;
        startingPoint = new Vector3();

        // This algorithm triggers for every single frame where this object appears (selected or not). An optimization
        // is necessary. But... 1) it will depend of how many waypoints a stage will have; 2) this is a debug script
        // and it's limited to the developer who is editing waypoints, and maybe the stage designer.

        wayPoint = GetComponent<WayPoint>();
        // An object without a WayPoint still gets its sphere drawn, but no link lines.
        if (wayPoint != null) {
            connectedPoints = wayPoint.connectedPoints;
        }

        startingPoint = this.transform.position;
        Gizmos.color = new Color(colorR, colorG, colorB, colorA);
        Gizmos.DrawSphere(startingPoint, radius); // Draws a sphere.
        if (connectedPoints != null) {
            for (int i = 0; i < connectedPoints.Length; ++i) {
                connectedPoint = connectedPoints[i];
                if (connectedPoint != null) {
                    // Entries that are null or destroyed are skipped, because the array may
                    // contain empty slots.
                    Gizmos.DrawLine(startingPoint, connectedPoint.transform.position);
                }
            }
        }
    }
}
