using System;
using UnityEngine;

// Pieces of the world scenes the tests build, as a scene file would hold them: each object gets
// its fields before it comes alive (Awake), as Unity's loaded objects do.
public static class WorldScene
{
	// An object of the scene: inactive while the components are added and set, then alive.
	public static GameObject Live(string name, Action<GameObject> configure, params Type[] components)
	{
		GameObject gameObject = new GameObject(name);
		gameObject.SetActive(false);
		foreach(Type type in components) gameObject.AddComponent(type);
		if(configure != null) configure(gameObject);
		gameObject.SetActive(true);
		return gameObject;
	}

	// A story event of the player's, allowed with the scene and saving its state; configure sets
	// the rest before it comes alive.
	public static EventController StoryEvent(string name, int id, int startCode, int startId, int endCode, int endId, Action<EventController> configure = null)
	{
		return Live(name, o =>
		{
			o.tag = "EventController";
			EventController story = o.GetComponent<EventController>();
			story.eventId = id;
			story.allowedWithScene = true;
			story.subjectIndex = -1;
			story.startTriggerCode = startCode;
			story.startTriggerId = startId;
			story.endTriggerCode = endCode;
			story.endTriggerId = endId;
			story.savesState = true;
			if(configure != null) configure(story);
		}, typeof(EventController)).GetComponent<EventController>();
	}

	// A solid box standing on the ground.
	public static GameObject Box(string name, Vector3 position, Vector3 size)
	{
		GameObject box = Live(name, null, typeof(BoxCollider));
		box.transform.position = position + new Vector3(0f, size.y * 0.5f, 0f);
		box.transform.localScale = size;
		return box;
	}

	// The scene's "ScenePropertiesProvider" object with a camera property set.
	public static GameObject Provider(Action<GameObject> configure, params Type[] extraComponents)
	{
		Type[] components = new Type[extraComponents.Length + 1];
		components[0] = typeof(CameraPropertySetProvider);
		Array.Copy(extraComponents, 0, components, 1, extraComponents.Length);
		return Live("SceneProperties", provider =>
		{
			provider.tag = "ScenePropertiesProvider";
			CameraPropertySetProvider cameraSet = provider.GetComponent<CameraPropertySetProvider>();
			cameraSet.translationEnabled = true;
			cameraSet.rotationEnabled = true;
			cameraSet.linearSpeed = 7f;
			cameraSet.angularSpeed = 7f;
			cameraSet.correctionStep = 0.25f;
			cameraSet.projectionsFromPlayer = new Vector3(0f, 6f, -8f);
			cameraSet.rotationFromPlayerDegrees = new Vector3(30f, 0f, 0f);
			if(configure != null) configure(provider);
		}, components);
	}

	// Waypoints joined in the given order (each to the next), tagged "WayPoint".
	public static GameObject[] WayPoints(params Vector3[] positions)
	{
		GameObject[] points = new GameObject[positions.Length];
		for(int i = 0; i < positions.Length; i++)
		{
			points[i] = new GameObject("WayPoint" + i);
			points[i].tag = "WayPoint";
			points[i].transform.position = positions[i];
			points[i].AddComponent<WayPoint>();
		}
		for(int i = 0; i < positions.Length; i++)
		{
			WayPoint wayPoint = points[i].GetComponent<WayPoint>();
			if(i > 0 && i < positions.Length - 1) wayPoint.connectedPoints = new GameObject[] { points[i - 1], points[i + 1] };
			else if(positions.Length > 1) wayPoint.connectedPoints = new GameObject[] { points[i == 0 ? 1 : i - 1] };
		}
		return points;
	}

	// The mini-game interface model: speech, status and exit balloons, and a menu if asked.
	public static GameObject MiniGameInterfaceModel(bool withMenu)
	{
		GameObject model = StartScene.Model("MiniGameInterface", typeof(AudioSource), withMenu == true ? typeof(MiniGameInterfaceMenu) : typeof(MiniGameInterface));
		MiniGameInterface miniGameInterface = model.GetComponent<MiniGameInterface>();
		miniGameInterface.balloonTextModel = StartScene.BalloonTextModel();
		miniGameInterface.balloonsColor = Color.white;
		miniGameInterface.hasSpeech = true;
		miniGameInterface.hasStatus = true;
		if(withMenu == true)
		{
			MiniGameInterfaceMenu menu = (MiniGameInterfaceMenu)miniGameInterface;
			menu.balloonMenuModel = StartScene.BalloonMenuModel();
			menu.areaXRate = 0.6f;
			menu.areaYRate = 0.8f;
			menu.areaWidthRate = 0.35f;
			menu.areaHeightRate = 0.6f;
			menu.totalColumns = 1;
			menu.separationRate = 0.01f;
			menu.itemFontSize = 14;
			menu.contentTextureWidthRate = 0.05f;
			menu.contentTextureHeightRate = 0.05f;
		}
		return model;
	}
}
