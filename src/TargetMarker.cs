/*
 * Draws two concentric flat polygon rings with one LineRenderer and grows their radii each frame,
 * wrapping each back to the starting radius once it passes the end radius, so the rings ripple
 * outward. Awake clamps every inspector value into a usable copy, then CreateVertices sets
 * material, vertex count and color once. SetVertexPositions rebuilds every vertex from the two
 * current radii, both at creation and after each Update step.
 */
using UnityEngine;

public class TargetMarker : MonoBehaviour
{
    public int segments = 6;
    public float beginRadius = 0.3f;
    public float endRadius = 1.3f;
    public float period = 1.0f;

    public Vector3 colorComponents;

    private float angleStep;
    private LineRenderer lr;

    private int safeSegments;
    private float safeBeginRadius;
    private float safeEndRadius;
    private float radiusDelta;

    private float radiusOne;
    private float radiusTwo;

    private int totalVertices;

    private float safePeriod;

    private Vector3 safeColorComponents;
    private Color safeColor;

    private void Awake()
    {
        safeSegments = segments;
        if (safeSegments < 3)
        {
            safeSegments = 3;
        }
        angleStep = 360.0f / safeSegments;

        safeBeginRadius = beginRadius;
        if (safeBeginRadius < 0.1f)
        {
            safeBeginRadius = 0.1f;
        }

        safeEndRadius = endRadius;
        if (safeEndRadius < 0.1f)
        {
            safeEndRadius = 0.1f;
        }

        radiusDelta = safeEndRadius - safeBeginRadius;
        
        // The first ring starts two thirds of the way from begin to end and the second at begin,
        // so they stay offset by that fraction; with 0.3 and 1.3 they start at about 0.967 and
        // 0.3.
        radiusOne = safeBeginRadius + (2.0f * (radiusDelta / 3.0f));
        radiusTwo = safeBeginRadius;

        // Each ring needs one vertex more than its segments to close the polygon; 6 segments gives
        // 7 per ring and 14 in all.
        totalVertices = 2 * (safeSegments + 1);

        safePeriod = period;
        if (safePeriod <= 0.0f)
        {
            safePeriod = 1.0f;
        }

        safeColorComponents = colorComponents;
        if (safeColorComponents.x < 0.0f)
        {
            safeColorComponents.x = 0.0f;
        }
        else if (safeColorComponents.x > 1.0f)
        {
            safeColorComponents.x = 1.0f;
        }

        if (safeColorComponents.y < 0.0f)
        {
            safeColorComponents.y = 0.0f;
        }
        else if (safeColorComponents.y > 1.0f)
        {
            safeColorComponents.y = 1.0f;
        }

        if (safeColorComponents.z < 0.0f)
        {
            safeColorComponents.z = 0.0f;
        }
        else if (safeColorComponents.z > 1.0f)
        {
            safeColorComponents.z = 1.0f;
        }

        // Alpha is fixed at 0.7, and the RGB components were clamped to 0..1 above.
        safeColor = new Color(safeColorComponents.x, safeColorComponents.y, safeColorComponents.z, 0.7f);

        lr = GetComponent<LineRenderer>();

        CreateVertices();
    }

    private void CreateVertices()
    {
        Material material = null;

        if (lr)
        {
            // A new material is made per call; CreateVertices runs only from Awake, so each marker
            // gets one.
            material = new Material(Shader.Find("Particles/Alpha Blended"));

            lr.material = material;
            lr.SetVertexCount(totalVertices);

            SetVertexPositions();
            
            lr.SetColors(safeColor, safeColor);
        }
    }

    private void SetVertexPositions()
    {
        float angle = 0.0f;

        float x = 0.0f;
        float y = 0.0f;
        float z = 0.0f;

        if (lr)
        {
            // Vertices 0 to safeSegments trace ring one from 0 to 360 degrees at a fixed y of 0.2.
            // The line then continues into ring two, so the joint between the two rings draws a
            // short radial stroke along the x axis, where both angles are zero.
            for (int loop = 0; loop < safeSegments + 1; loop++)
            {
                x = Mathf.Cos(angle * Mathf.Deg2Rad) * radiusOne;
                y = 0.2f;
                z = Mathf.Sin(angle * Mathf.Deg2Rad) * radiusOne;

                lr.SetPosition(loop, new Vector3(x, y, z));

                angle += angleStep;
            }

            angle = 0.0f;

            for (int loop = safeSegments + 1; loop < totalVertices; loop++)
            {
                x = Mathf.Cos(angle * Mathf.Deg2Rad) * radiusTwo;
                y = 0.2f;
                z = Mathf.Sin(angle * Mathf.Deg2Rad) * radiusTwo;

                lr.SetPosition(loop, new Vector3(x, y, z));

                angle += angleStep;
            }
        }
    }

    private void Update()
    {
        float increment = 0.0f;

        if (lr)
        {
            // Equal begin and end radii leave the rings still and skip the per-frame rebuild.
            if (radiusDelta != 0.0f)
            {
                // The period is the time a radius takes to cross the whole range: with a delta of
                // 1.0 and a period of 1, a 0.02 s frame adds 0.02. If end is below begin, delta is
                // negative, the radii shrink and the wrap tests flip.
                increment = (Time.deltaTime / safePeriod) * radiusDelta;

                radiusOne += increment;
                radiusTwo += increment;

                if (radiusDelta > 0)
                {
                    if (radiusOne > safeEndRadius)
                    {
                        radiusOne = safeBeginRadius;
                    }
                    if (radiusTwo > safeEndRadius)
                    {
                        radiusTwo = safeBeginRadius;
                    }
                }
                else
                {
                    if (radiusOne < safeEndRadius)
                    {
                        radiusOne = safeBeginRadius;
                    }
                    if (radiusTwo < safeEndRadius)
                    {
                        radiusTwo = safeBeginRadius;
                    }
                }

                SetVertexPositions();
            }
        }
    }
}
