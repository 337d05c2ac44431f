using System;
using System.IO;
using UnityEngine;

// The world scene the mini-game tests share, as a scene file would hold it: ground, the scene's
// properties, selectable objects (collider, renderer, SelectionController), the mini-game with its
// interface model (WorldScene.MiniGameInterfaceModel) and an NPC whose InteractionController
// reaches the game's id; and the player's clicks in it.
public static class MiniGameScene
{
	// Where the NPC stands, beside the player's start (the origin), out of the way of the view ahead.
	public static readonly Vector3 NpcPosition = new Vector3(4f, 0f, 0f);

	// The test's texts, and a blank placeholder for each resource file they name (e.g.
	// "Sounds/Speech.wav").
	public static void UseTexts(Host host, string texts, params string[] files)
	{
		host.UseTexts(texts);
		foreach(string file in files)
		{
			string path = Path.Combine(Application.resourcesPath, file);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, new byte[0]);
		}
	}

	// A selectable object: a box (or a sphere) with a renderer and a SelectionController whose
	// hovering and selection materials are named "<name>Hover" and "<name>Selected".
	public static GameObject Selectable(string name, Vector3 position, bool sphere = false)
	{
		GameObject selectable = WorldScene.Live(name, item =>
		{
			item.transform.position = position;
			SelectionController selection = item.GetComponent<SelectionController>();
			selection.hoveringMaterial = new Material((Shader)null) { name = name + "Hover" };
			selection.selectionMaterial = new Material((Shader)null) { name = name + "Selected" };
		}, sphere == true ? typeof(SphereCollider) : typeof(BoxCollider), typeof(MeshRenderer), typeof(SelectionController));
		return selectable;
	}

	// The mini-game of type T with its id, its interface model and its selectables, allowed with the
	// scene; configure sets the rest before it comes alive.
	public static T Game<T>(int id, bool withMenu, Action<T> configure, params GameObject[] selectables) where T : MiniGameController
	{
		GameObject gameObject = WorldScene.Live(typeof(T).Name, item =>
		{
			T game = item.GetComponent<T>();
			game.id = id;
			game.miniGameInterfaceModel = WorldScene.MiniGameInterfaceModel(withMenu);
			game.selectableObjects = selectables;
			game.allowedWithScene = true;
			if(configure != null) configure(game);
		}, typeof(AudioSource), typeof(T));
		return gameObject.GetComponent<T>();
	}

	// The NPC tagged "InteractionController" holding the game, with its message ids (the game's id
	// among them starts the game when the interaction reaches it; the others are its lines).
	public static InteractionController Npc(MiniGameController game, params int[] ids)
	{
		GameObject npc = WorldScene.Live("Npc", item =>
		{
			item.tag = "InteractionController";
			item.transform.position = NpcPosition + new Vector3(0f, 1f, 0f);
			item.transform.localScale = new Vector3(1f, 2f, 1f);
			InteractionController interaction = item.GetComponent<InteractionController>();
			interaction.ids = ids;
			interaction.miniGameObjects = new GameObject[] { game.gameObject };
			interaction.blocksMovementPerId = Array.ConvertAll(ids, id => true);
			interaction.blocksInteractionsPerId = Array.ConvertAll(ids, id => true);
			interaction.dialogueHeightSlot = 1;
		}, typeof(BoxCollider), typeof(InteractionController));
		return npc.GetComponent<InteractionController>();
	}

	// The world with ground and the scene's properties (configured with the given components)
	// around the test's own objects; the player is in it, faded in.
	public static PlayerController Enter(Host host, Action build, Action<GameObject> provider = null, params Type[] providerComponents)
	{
		return host.EnterWorld(() =>
		{
			StartScene.Ground(Vector3.zero, 20f, 20f);
			WorldScene.Provider(provider, providerComponents);
			build();
		});
	}

	// The player leaves the game through its exit balloon: true once its interface is gone.
	public static bool Leave(Host host, MiniGameController game)
	{
		ClickText(host, "LEAVE");
		return host.RunUntil(() => game.GetInterface() == null, 3f);
	}

	// The scene is loaded anew (its games recognized again with their saved states).
	public static void Reload(Host host)
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(1);
		host.Run(0.5f);
	}

	// The player clicks the NPC, walks up to it and talks: true once the game's interface is open
	// (its balloons opened within a second).
	public static bool Talk(Host host, MiniGameController game)
	{
		ClickAt(host, GameObject.Find("Npc").transform.position);
		bool opened = host.RunUntil(() => game.GetOpened() == true && game.GetClosed() == false, 10f);
		host.Run(1f);
		return opened;
	}

	// A left click where the main camera sees the point.
	public static void ClickAt(Host host, Vector3 point)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(point);
		Input.Click(screen.x, screen.y);
		host.Run(0.1f);
	}

	// The texts the GUI shows, joined.
	public static string Shown()
	{
		string shown = "";
		foreach(GameObject gameObject in Engine.LiveObjects())
		{
			GUIText guiText = gameObject.GetComponent<GUIText>();
			if(guiText != null && guiText.enabled == true && gameObject.activeInHierarchy == true) shown += guiText.text + " | ";
		}
		return shown;
	}

	// A left click on the balloon that shows the text (inside it, at its text's anchor).
	public static void ClickText(Host host, string text)
	{
		foreach(GameObject gameObject in Engine.LiveObjects())
		{
			GUIText guiText = gameObject.GetComponent<GUIText>();
			if(guiText == null || guiText.text == null || guiText.text.Contains(text) == false) continue;
			Vector3 rates = gameObject.transform.position;
			Input.Click(rates.x * Screen.width + 2f, rates.y * Screen.height - 2f);
			host.Run(0.1f);
			return;
		}
		throw new InvalidOperationException("no balloon shows " + text);
	}
}
