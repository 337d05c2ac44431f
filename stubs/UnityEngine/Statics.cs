/******************************************************************************
 * Engine stand-in (not Unity): Time, Screen, Application, SystemInfo, Debug,
 * Random and Resources. Resources.Load reads the folder Resources/ beside
 * the game (or Application.resourcesPath, set by the host); a .txt file
 * gives a TextAsset, an image a Texture2D, and missing art or sound a blank
 * placeholder.
 *****************************************************************************/
using System;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// deltaTime is a writable field that stays at the fixed frame length unless set; Unity's
		/// is read-only and measures the last frame.
		/// </summary>
		public static float deltaTime = Engine.FrameTime;
		public static float time;

		public static float fixedDeltaTime { get { return Engine.FrameTime; } }

		internal static void Reset()
		{
			deltaTime = Engine.FrameTime;
			time = 0f;
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public static class Application
	{
		// Set by the host: where saves go, and where Resources.Load reads.
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");
		public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
	}

	public static class SystemInfo
	{
		private static string identifier;

		// The machine's own identifier.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if(identifier == null)
				{
					try { identifier = File.ReadAllText("/etc/machine-id").Trim(); }
					catch(Exception) { identifier = Environment.MachineName; }
				}
				return identifier;
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine(message); }
		public static void LogException(Exception exception) { Console.WriteLine(exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public static class Random
	{
		/// <summary>
		/// The generator starts from the fixed seed 1, so runs repeat unless InitState is called;
		/// Unity seeds it randomly at start-up.
		/// </summary>
		private static System.Random generator = new System.Random(1);

		// Seeds the generator, for repeatable runs.
		public static void InitState(int seed) { generator = new System.Random(seed); }

		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
		/// <summary>
		/// The result never reaches max, because NextDouble is below 1; Unity's float Range can
		/// return max itself.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
	}

	public class TextAsset : Object
	{
		private string content;
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if(path == null) return null;
			string directory = Path.GetDirectoryName(Path.Combine(Application.resourcesPath, path));
			string baseName = Path.GetFileName(path);
			string file = null;
			if(Directory.Exists(directory) == true)
			{
				foreach(string candidate in Directory.GetFiles(directory))
				{
					if(Path.GetFileNameWithoutExtension(candidate) == baseName) { file = candidate; break; }
				}
			}
			if(file == null) return null;
			string extension = Path.GetExtension(file).ToLowerInvariant();
			Object asset;
			if(systemTypeInstance == typeof(AudioClip) || extension == ".wav" || extension == ".ogg" || extension == ".mp3")
			{
				asset = AudioClip.FromFile(file);
			}
			else if(systemTypeInstance == typeof(Texture2D) || systemTypeInstance == typeof(Texture) || extension == ".png" || extension == ".jpg")
			{
				// An image file gives a blank 2 by 2 texture, and its pixels are never read; Unity
				// loads the image itself.
				asset = new Texture2D(2, 2);
			}
			else
			{
				asset = new TextAsset(File.ReadAllText(file));
			}
			asset.name = baseName;
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}
	}
}
