/******************************************************************************
 * Engine stand-in (not Unity): scenes. The host registers a builder per
 * build index (Engine.RegisterScene); LoadScene takes effect at the end of
 * the frame: what is not kept on load is destroyed, the builder runs, then
 * OnLevelWasLoaded(index) is sent.
 *****************************************************************************/
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal int index;

		public int buildIndex { get { return index; } }
		public string name { get { return "Scene" + index; } }
	}

	public static class SceneManager
	{
		public static int sceneCountInBuildSettings { get { return Engine.SceneCount; } }

		public static void LoadScene(int sceneBuildIndex)
		{
			Engine.RequestScene(sceneBuildIndex);
		}

		public static Scene GetActiveScene()
		{
			Scene scene = new Scene();
			scene.index = Engine.activeScene;
			return scene;
		}
	}
}
