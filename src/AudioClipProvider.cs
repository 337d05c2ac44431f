/*
 * Holds one inspector-assigned audio clip for other components to read.
 */
using UnityEngine;

public class AudioClipProvider : MonoBehaviour
{
	public AudioClip audioClip;
}
