/******************************************************************************
 * Engine stand-in (not Unity): sound as a device. An AudioSource is playing
 * from Play until its clip's length has passed (unless it loops); volume,
 * Stop and Pause are stored values. An AudioClip has a name and a length.
 *****************************************************************************/
using System;
using System.IO;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		private float clipLength;

		// A clip of the given length in seconds; the host's placeholder sounds.
		public static AudioClip Create(string name, float lengthSeconds)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.clipLength = lengthSeconds;
			return clip;
		}

		public float length { get { return clipLength; } }

		// Reads the length of a PCM wave file; any other file is a blank second.
		internal static AudioClip FromFile(string path)
		{
			float seconds = 1f;
			try
			{
				byte[] data = File.ReadAllBytes(path);
				if(data.Length >= 44 && data[0] == 'R' && data[1] == 'I' && data[2] == 'F' && data[3] == 'F')
				{
					int byteRate = BitConverter.ToInt32(data, 28);
					if(byteRate > 0) seconds = (float)(data.Length - 44) / byteRate;
				}
			}
			catch(IOException) { }
			return Create(Path.GetFileNameWithoutExtension(path), seconds);
		}
	}

	public class AudioSource : Behaviour
	{
		private float playStarted = -1f;
		private bool paused;

		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		public void Play()
		{
			playStarted = Time.time;
			paused = false;
		}

		public void Stop()
		{
			playStarted = -1f;
			paused = false;
		}

		public void Pause()
		{
			if(isPlaying == false) return;
			paused = true;
		}

		public bool isPlaying
		{
			get
			{
				if(playStarted < 0f || paused == true || clip == null) return false;
				if(loop == true) return true;
				return Time.time - playStarted < clip.length;
			}
		}
	}
}
