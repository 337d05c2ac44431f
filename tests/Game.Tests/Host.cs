using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The host's part for the tests: a fresh engine with the start scene, a temporary save folder,
// the game's log captured, and the helpers the tests share to walk it.
public class Host : IDisposable
{
	private static readonly string shippedResources = Path.Combine(AppContext.BaseDirectory, "Resources");
	private StringWriter log = new StringWriter();
	private TextWriter standardOutput;

	public StartScene scene = new StartScene();
	public string dataPath;

	public Host()
	{
		Engine.Reset();
		UnityEngine.Random.InitState(7);
		dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Application.persistentDataPath = dataPath;
		UseResources(shippedResources);
		standardOutput = Console.Out;
		Console.SetOut(log);
	}

	// Points Resources.Load at a folder; the text database reads its file anew.
	public void UseResources(string folder)
	{
		Application.resourcesPath = folder;
		typeof(TextDatabase).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// A Resources folder of the test's own holding the given message text.
	public void UseTexts(string text)
	{
		string folder = Path.Combine(dataPath, "TestResources");
		Directory.CreateDirectory(Path.Combine(folder, "Texts"));
		File.WriteAllText(Path.Combine(folder, "Texts", "TextSourceUTF8.txt"), text);
		UseResources(folder);
	}

	// Starts scene 0 behind the gate (the check off, as tests may), or with it on.
	public Host Start(bool checkSecurityFile = false, bool skipOpening = true)
	{
		scene.checkSecurityFile = checkSecurityFile;
		scene.skipOpening = skipOpening;
		scene.Start();
		Engine.Step();
		return this;
	}

	public string Log { get { return log.ToString(); } }

	public void Run(float seconds) { Engine.Run(seconds); }

	// Runs frames until the condition holds; false if it never does within the seconds.
	public bool RunUntil(Func<bool> condition, float seconds = 10f)
	{
		for(int frames = Mathf.CeilToInt(seconds / Engine.FrameTime); frames > 0; frames--)
		{
			if(condition() == true) return true;
			Engine.Step();
		}
		return condition();
	}

	// The active component on an object of the given name (a clone's name ends in "(Clone)").
	public static T Find<T>(string name) where T : Component
	{
		return StartScene.Find<T>(name);
	}

	// Selects and presses a UI button of the start screens, as the player's click would.
	public void Click(string buttonName)
	{
		Button button = StartScene.Select<Button>(buttonName);
		if(button == null) throw new InvalidOperationException("no button " + buttonName);
		button.onClick.Invoke();
		Engine.Step();
	}

	public void Type(string inputName, string text)
	{
		InputField input = StartScene.Select<InputField>(inputName);
		if(input == null) throw new InvalidOperationException("no input field " + inputName);
		input.text = text;
		Engine.Step();
	}

	// The texts of the active UI texts, joined.
	public static string ScreenText()
	{
		List<string> texts = new List<string>();
		foreach(GameObject gameObject in Engine.LiveObjects())
		{
			Text text = gameObject.GetComponent<Text>();
			if(gameObject.activeInHierarchy == true && text != null && text.text != null) texts.Add(text.text);
		}
		return string.Join(" | ", texts);
	}

	// Registers scene 1 (the first world scene) with the test's builder, then plays an anonymous
	// local game from the main menu until the world is entered and faded in.
	public PlayerController EnterWorld(Action buildWorld)
	{
		if(buildWorld != null) Engine.RegisterScene(1, buildWorld);
		RunUntil(() => Find<Button>("Play") != null);
		Click("Play");
		if(RunUntil(() => scene.gameController.GetPlayerController() != null && scene.gameController.FadedIn() == true) == false)
		{
			throw new InvalidOperationException("the world was not entered");
		}
		return scene.gameController.GetPlayerController();
	}

	public void Dispose()
	{
		Console.SetOut(standardOutput);
		try { Directory.Delete(dataPath, true); } catch(IOException) { }
	}
}
