using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Interactions and dialogue balloons, story events, the scene's local interface, fades and scene
// music, in world scenes the tests build.
public class InteractionTests
{
	private const string TEXTS =
		"id 10\ndialogue 2,1\nHello there.\nSecond line.\nSounds/Voice\nGoodbye.\nnull\nillustration 1\nPictures/Face\nnull\n" +
		"id 11\ndialogue 1\nSee you.\nnull\n" +
		"id 20\ndialogue 1\nThe gate is open.\nnull\n";

	// Starts behind the gate with the tests' texts and a voice clip and picture they name.
	private static Host Begin(Host host)
	{
		host.UseTexts(TEXTS);
		foreach(string file in new string[] { "Sounds/Voice.wav", "Pictures/Face.png" })
		{
			string path = Path.Combine(Application.resourcesPath, file);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, new byte[0]);
		}
		return host.Start();
	}

	// Ground, the scene's properties provider and an NPC ahead of the player's arrival point.
	private static GameObject World(Action<InteractionController> configureNpc, params Type[] providerComponents)
	{
		WorldScene.Ground(Vector3.zero, 40f, 40f);
		WorldScene.Provider(null, providerComponents);
		return WorldScene.Live("Npc", npc =>
		{
			npc.tag = "InteractionController";
			npc.transform.position = new Vector3(0f, 1f, 5f);
			npc.transform.localScale = new Vector3(1f, 2f, 1f);
			InteractionController interaction = npc.GetComponent<InteractionController>();
			interaction.ids = new int[] { 10, 11 };
			interaction.blocksMovementPerId = new bool[] { true, false };
			interaction.blocksInteractionsPerId = new bool[] { true, false };
			interaction.dialogueHeightSlot = 1;
			interaction.facesInterlocutor = true;
			if(configureNpc != null) configureNpc(interaction);
		}, typeof(BoxCollider), typeof(InteractionController));
	}

	private static void ClickAt(Host host, Vector3 worldPoint)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(worldPoint);
		Input.Click(screen.x, screen.y);
		host.Run(0.1f);
	}

	// A click on the open balloon once it takes input (at the top of the screen, over nothing).
	private static void ClickBalloon(Host host)
	{
		BalloonDialogue balloon = Host.Find<BalloonDialogue>("BalloonDialogue");
		Assert.True(host.RunUntil(() => balloon.InteractionLocked() == false, 3f));
		Input.Click(640f, 719f);
		host.Run(0.6f);
	}

	private static string BalloonText()
	{
		GUIText text = Engine.LiveObjects().Select(o => o.GetComponent<GUIText>()).FirstOrDefault(t => t != null && t.text != "");
		return text == null ? null : text.text;
	}

	private static string LastLogged(Host host, string start)
	{
		string line = host.Log.Split('\n').Last(l => l.Contains(start));
		return line.Substring(line.IndexOf(start) + start.Length).Trim();
	}

	[Fact]
	public void ClickingAnNpcWalksThereAndItsDialoguePagesThroughItsMessages()
	{
		using(Host host = Begin(new Host()))
		{
			GameObject npc = null;
			PlayerController player = host.EnterWorld(() => npc = World(null));
			host.Run(0.5f);
			ClickAt(host, npc.transform.position);
			Assert.True(host.RunUntil(() => BalloonText() != null, 6f));
			Assert.True((player.transform.position - npc.transform.position).magnitude < 2f);
			BalloonDialogue balloon = Host.Find<BalloonDialogue>("BalloonDialogue");
			Assert.Equal("HELLO THERE.\nSECOND LINE.", BalloonText());
			Assert.Equal(BalloonDialogue.BALLOON_SLOT_LOW, balloon.GetBalloonScreenSlot());
			AudioSource voice = balloon.GetComponent<AudioSource>();
			Assert.True(voice.isPlaying);
			Assert.Equal("Voice", voice.clip.name);
			Assert.True(host.RunUntil(() => Host.Find<GUITexture>("GUITexture") != null && Engine.LiveObjects().Any(o => o.GetComponent<GUITexture>() != null && o.GetComponent<GUITexture>().texture != null && o.GetComponent<GUITexture>().texture.name == "Face" && o.GetComponent<GUITexture>().color.a >= 1f), 2f));
			Assert.Equal("True.", LastLogged(host, "blocked targeting set to "));
			host.Run(1f);
			Vector3 toPlayer = player.transform.position - npc.transform.position;
			toPlayer.y = 0f;
			Assert.True(Vector3.Angle(npc.transform.forward, toPlayer) < 20f);

			ClickBalloon(host);
			Assert.Equal("GOODBYE.", BalloonText());
			ClickBalloon(host);
			Assert.True(host.RunUntil(() => BalloonText() == "SEE YOU.", 3f));
			Assert.Equal("False.", LastLogged(host, "blocked targeting set to "));
			ClickBalloon(host);
			Assert.True(host.RunUntil(() => balloon.CurrentlyFinished() == true, 3f));
			Assert.Null(BalloonText());
		}
	}
}
