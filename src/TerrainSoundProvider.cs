/*
 * Caches the lengths of the right and left footstep clip arrays in Awake and exposes them as
 * counts. A null array counts as zero, and later changes to the arrays are not reflected.
 */
using UnityEngine;

public class TerrainSoundProvider : MonoBehaviour
{
    public AudioClip[] rightFootSounds;
    public AudioClip[] leftFootSounds;

    private int totalRightFootSounds;
    private int totalLeftFootSounds;

    private void Awake()
    {
        totalRightFootSounds = 0;
        totalLeftFootSounds = 0;

        if (rightFootSounds != null)
        {
            totalRightFootSounds = rightFootSounds.Length;
        }
        
        if (leftFootSounds != null)
        {
            totalLeftFootSounds = leftFootSounds.Length;
        }
    }

    public int GetTotalRightFootSounds()
    {
        return totalRightFootSounds;
    }

    public int GetTotalLeftFootSounds()
    {
        return totalLeftFootSounds;
    }
}
