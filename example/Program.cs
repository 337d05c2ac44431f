/******************************************************************************
 * The start (the host's part, not the game's code): builds scene 0, runs the
 * frame loop at a fixed 1/60 s and feeds input read from standard input, one
 * command a line:
 *   wait N                     run N seconds of frames
 *   click <button name>        select and press a UI button (its prefab name, e.g. Play)
 *   type <input name> <text>   select an input field and set its text (NameInput, PasswordInput)
 *   mouse X Y                  move the mouse to a screen point
 *   press                      left click at the mouse
 *   key <name>                 a key (Tab, LeftShift...) or a button (Up, Down, Left, Right)
 *   screen                     print the active UI and GUI elements and their texts, and
 *                              which element is selected
 *   quit
 * Settings: --data <folder> (or GAME_DATA) for the saves, --server <url> (or
 * GAME_SERVER) for the save server's read and write address.
 *****************************************************************************/
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		string data = Environment.GetEnvironmentVariable("GAME_DATA");
		string server = Environment.GetEnvironmentVariable("GAME_SERVER");
		for(int i = 0; i + 1 < args.Length; i++)
		{
			if(args[i] == "--data") data = args[i + 1];
			if(args[i] == "--server") server = args[i + 1];
		}
		if(string.IsNullOrEmpty(data) == true) data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameStart");
		Directory.CreateDirectory(data);

		Engine.Reset();
		Application.persistentDataPath = data;
		StartScene scene = new StartScene();
		scene.serverReadAddress = server;
		scene.serverWriteAddress = server;
		scene.Start();
		Engine.Step();

		string line;
		while((line = Console.ReadLine()) != null)
		{
			if(Run(line.Trim()) == false) break;
		}
		return 0;
	}

	private static bool Run(string line)
	{
		string[] parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if(parts.Length == 0) return true;
		switch(parts[0])
		{
			case "quit":
				return false;
			case "wait":
				Engine.Run(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "click":
				Button button = StartScene.Select<Button>(parts[1]);
				if(button != null) button.onClick.Invoke();
				else Console.WriteLine("start : no button " + parts[1]);
				Engine.Step();
				break;
			case "type":
				InputField input = StartScene.Select<InputField>(parts[1]);
				if(input != null) input.text = parts.Length > 2 ? parts[2] : "";
				else Console.WriteLine("start : no input field " + parts[1]);
				Engine.Step();
				break;
			case "mouse":
				Input.MoveMouse(float.Parse(parts[1]), float.Parse(parts[2]));
				Engine.Step();
				break;
			case "press":
				Input.Click(Input.mousePosition.x, Input.mousePosition.y);
				Engine.Step(2);
				break;
			case "key":
				KeyCode key;
				if(Enum.TryParse(parts[1], out key) == true) Input.PressKey(key);
				else Input.PressButton(parts[1]);
				Engine.Step(2);
				break;
			case "screen":
				PrintScreen();
				break;
			default:
				Console.WriteLine("start : unknown command " + parts[0]);
				break;
		}
		return true;
	}

	// The text renderer stand-in: the active UI and GUI elements, in order, with their texts.
	public static void PrintScreen()
	{
		Console.WriteLine("screen : ---");
		EventSystem system = EventSystem.current;
		foreach(GameObject gameObject in Engine.LiveObjects())
		{
			if(gameObject.activeInHierarchy == false) continue;
			string name = gameObject.name.Replace("(Clone)", "");
			Text text = gameObject.GetComponent<Text>();
			InputField input = gameObject.GetComponent<InputField>();
			GUIText guiText = gameObject.GetComponent<GUIText>();
			GUITexture guiTexture = gameObject.GetComponent<GUITexture>();
			string selected = system != null && system.currentSelectedGameObject == gameObject ? " (selected)" : "";
			if(gameObject.GetComponent<Button>() != null) Console.WriteLine("screen : button " + name + selected);
			else if(input != null) Console.WriteLine("screen : input " + name + " [" + input.text + "]" + selected);
			else if(text != null && string.IsNullOrEmpty(text.text) == false && name.EndsWith("Label") == false && name.EndsWith("Shadow") == false) Console.WriteLine("screen : text " + text.text.Replace("\n", " / "));
			else if(gameObject.GetComponent<Image>() != null) Console.WriteLine("screen : image " + name + " alpha " + gameObject.GetComponent<Image>().color.a.ToString("F2"));
			else if(guiText != null && guiText.enabled == true && string.IsNullOrEmpty(guiText.text) == false) Console.WriteLine("screen : gui text " + guiText.text.Replace("\n", " / "));
			else if(guiTexture != null && guiTexture.enabled == true && guiTexture.color.a > 0f) Console.WriteLine("screen : gui texture " + name + " alpha " + guiTexture.color.a.ToString("F2"));
		}
		Console.WriteLine("screen : ---");
	}
}
