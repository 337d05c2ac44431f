/*
 * Drives GUI and interface components directly, with no mini-game or NPC around them. Each test
 * builds a live object through WorldScene.Live from models made by StartScene, calls its public
 * methods, advances the host's clock, and then checks what the live GUITextures, GUITexts,
 * AudioSources and line sets show. Every test opens its own Host in a using block, so the static
 * world is torn down after it. The slideshow tests register SlideTexts before the show is built,
 * because the slides' ids 500 and 501 are what give them their pictures, line and voice.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The components placed on objects that nothing in the game starts: GUI slideshow and animation,
// the item inventory interface, the message source. Their public calls are their start.
public class ComponentTests
{
	/// <summary>
	/// Id 500 gives the castle picture plus one dialogue line with its clip Sounds/Once; id 501
	/// gives only the forest picture, so the second slide has no text or voice.
	/// </summary>
	private const string SlideTexts = "id 500\nillustration 1\nSlides/Castle\nnull\ndialogue 1\nOnce upon a time.\nSounds/Once\n" +
		"id 501\nillustration 1\nSlides/Forest\nnull\n";

	// A slideshow of the castle slide (picture, text and its voice) and the forest slide (picture),
	// with a narration clip at 0.5 s on channel 0, or none.
	private static GUISlideShow SlideShow(Host host, bool narration)
	{
		// The three names are the placeholder files the texts point to; they are registered before
		// Live builds the show and its slides.
		MiniGameScene.UseTexts(host, SlideTexts, "Slides/Castle.png", "Slides/Forest.png", "Sounds/Once.wav");
		return WorldScene.Live("SlideShow", item =>
		{
			GUISlideShow show = item.GetComponent<GUISlideShow>();
			// Slide order is castle (index 0, id 500), then forest (index 1, id 501); Play(0)
			// starts at the castle.
			show.slideObjectModels = new GameObject[] { Slide(500), Slide(501) };
			show.audioSourceModel = StartScene.Model("SlideAudio", typeof(AudioSource));
			// The show has one sound channel, index 0, whose clip starts 0.5 s after Play.
			show.audioChannelIndexes = new int[] { 0 };
			show.audioClipDelays = new float[] { 0.5f };
			// Without narration, audioClips stays unset; AClickMovesTheSlideShowOn relies on that
			// difference.
			if(narration == true) show.audioClips = new AudioClip[] { AudioClip.Create("Narration", 1f) };
		}, typeof(GUISlideShow)).GetComponent<GUISlideShow>();
	}

	private static GameObject Slide(int id)
	{
		// The slide model carries its own AudioSource, which plays the slide's voice (Once for the
		// castle) apart from the show's channel.
		GameObject model = StartScene.Model("Slide" + id, typeof(AudioSource), typeof(GUISlide));
		GUISlide slide = model.GetComponent<GUISlide>();
		slide.id = id;
		slide.textureObjectModel = StartScene.GUITextureModel();
		slide.textObjectModel = StartScene.GUITextModel();
		// A single piece is placed at rates (0.1, 0.9) and moves along x only, which is why the
		// castle's pixelInset.x is above 0 after 0.6 s.
		slide.pieceOffsetRatesSN = new Vector2[] { new Vector2(0.1f, 0.9f) };
		slide.pieceSpeedRatesSN = new Vector3[] { new Vector3(0.01f, 0f, 0f) };
		// A fade speed of 2 takes alpha from 0 to 1 in 0.5 s, so after host.Run(0.6f) the castle
		// is fully shown.
		slide.fadeInSpeed = 2f;
		slide.fadeOutSpeed = 2f;
		slide.duration = 1f;
		return model;
	}

	// The live GUITexture showing the picture of the given name.
	private static GUITexture Piece(string picture)
	{
		// Pieces are found by texture name, and the lookup gives null once a piece is destroyed,
		// which the end-of-show checks depend on.
		return Engine.LiveObjects().Select(o => o.GetComponent<GUITexture>()).FirstOrDefault(t => t != null && t.texture != null && t.texture.name == picture);
	}

	private static bool Playing(string clip)
	{
		return Engine.LiveObjects().Any(o => o.GetComponent<AudioSource>() != null && o.GetComponent<AudioSource>().isPlaying == true && o.GetComponent<AudioSource>().clip.name == clip);
	}

	/// <summary>
	/// The shown slide sits at element depth 7 with its text 0.1 further along z, while the next
	/// waits at depth 6. The narration starts 0.5 s after Play, the slide's voice only after it is
	/// revealed, and the forest takes depth 7 once the castle is gone.
	/// </summary>
	[Fact]
	public void ASlideShowRevealsAndFadesItsSlidesInTurnWithTheirSoundsThenEnds()
	{
		using(Host host = new Host())
		{
			GUISlideShow show = SlideShow(host, true);
			// Its sounds wait for the show to start.
			host.Run(0.6f);
			Assert.False(Playing("Narration"));
			show.Play(0);
			GUITexture castle = Piece("Castle");
			GUIText text = Host.Find<GUIText>("GUIText");
			Assert.Equal(DisplayDepthManager.GetElementDepth(7), castle.transform.position.z);
			Assert.Equal(DisplayDepthManager.GetElementDepth(7) + 0.1f, text.transform.position.z, 3);
			Assert.Equal("ONCE UPON A TIME.", text.text);
			Assert.Equal(0f, castle.color.a);
			// 0.6 s covers both the 0.5 s narration delay and the 0.5 s fade-in.
			host.Run(0.6f);
			Assert.Equal(1f, castle.color.a);
			Assert.True(castle.pixelInset.x > 0f);
			Assert.Equal(DisplayDepthManager.GetElementDepth(6), Piece("Forest").transform.position.z);
			Assert.True(Playing("Narration"));

			// The wide limits keep these checks independent of the exact slide timings.
			Assert.True(host.RunUntil(() => Playing("Once"), 40f));
			Assert.True(host.RunUntil(() => castle == null, 40f));
			Assert.Equal(DisplayDepthManager.GetElementDepth(7), Piece("Forest").transform.position.z);
			Assert.False(show.CurrentlyFinished());
			Assert.True(host.RunUntil(() => show.CurrentlyFinished() == true, 10f));
			// The forest piece is gone one step after the show reports finished, hence the extra
			// 0.1 s.
			host.Run(0.1f);
			Assert.Null(Piece("Forest"));
		}
	}

	// A click moves on: to the next slide, or with the show's own sounds to the end, silenced.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AClickMovesTheSlideShowOn(bool narration)
	{
		using(Host host = new Host())
		{
			GUISlideShow show = SlideShow(host, narration);
			show.Play(0);
			host.Run(0.6f);
			// The click comes 0.6 s in, with the castle fully shown and the narration already
			// started.
			Input.Click(10f, 10f);
			host.Run(0.1f);
			Assert.Null(Piece("Castle"));
			// With the show's own clips the click ends the whole show; without them it only moves
			// on to the forest. Either way no narration is left playing.
			Assert.Equal(narration, show.CurrentlyFinished());
			Assert.Equal(!narration, Piece("Forest") != null);
			Assert.False(Playing("Narration"));
		}
	}

	// GUIAnimation plays its frames at its anchor, holding the last one or starting over.
	[Theory]
	[InlineData(false, "Frame0 Frame1 Frame2")]
	[InlineData(true, "Frame0 Frame1 Frame2 Frame0 Frame1 Frame2 Frame0")]
	public void AGUIAnimationPlaysItsFramesOnceOrLooping(bool loop, string seen)
	{
		using(Host host = new Host())
		{
			// At 10 frames per second each frame lasts 0.1 s, and 40 steps of 1/60 s cover about
			// 0.67 s. A single play shows Frame0 to Frame2 and holds Frame2; a loop shows frames
			// at 0, 0.1 … 0.6 s, reaching Frame0 a third time.
			GUIAnimation animation = WorldScene.Live("Animation", item =>
			{
				GUIAnimation frames = item.GetComponent<GUIAnimation>();
				frames.textureObjectModel = StartScene.GUITextureModel();
				frames.frameTextures = new Texture2D[] { new Texture2D(4, 4) { name = "Frame0" }, new Texture2D(4, 4) { name = "Frame1" }, new Texture2D(4, 4) { name = "Frame2" } };
				frames.framesPerSecond = 10f;
				frames.loop = loop;
			}, typeof(GUIAnimation)).GetComponent<GUIAnimation>();
			animation.SetAnchor(new Vector3(0.2f, 0.8f, 3f));
			GUITexture frame = Host.Find<GUITexture>("GUITexture");
			Assert.Equal(new Vector3(0.2f, 0.8f, 3f), frame.transform.position);
			// Only changes are recorded, so a frame held over several steps counts once.
			List<string> shown = new List<string> { frame.texture.name };
			for(int i = 0; i < 40; i++)
			{
				host.Run(1f / 60f);
				string name = frame.texture.name;
				if(name != shown[shown.Count - 1]) shown.Add(name);
			}
			// Shown textures may carry the clone suffix, so it is removed before comparing.
			Assert.Equal(seen, string.Join(" ", shown).Replace("(Clone)", ""));
			Assert.True(animation.Finished());
		}
	}

	// The collapsed balloon is one slot at the interface's place; expanded it fits the item codes
	// and two more slots.
	[Fact]
	public void TheItemInventoryInterfaceBuildsItsCollapsedBalloonSizedForItsItems()
	{
		using(Host host = new Host())
		{
			WorldScene.Live("ItemInventoryInterface", item =>
			{
				ItemInventoryInterface inventory = item.GetComponent<ItemInventoryInterface>();
				GameObject model = StartScene.Model("BalloonExpansible", typeof(BalloonExpansible));
				model.GetComponent<BalloonExpansible>().textureObjectModel = StartScene.GUITextureModel();
				inventory.balloonExpansibleModel = model;
				inventory.balloonColor = Color.white;
				inventory.balloonXRate = 0.1f;
				inventory.balloonYRate = 0.9f;
				inventory.slotWidthRate = 0.05f;
				inventory.slotHeightRate = 0.1f;
				inventory.itemCodeHash = new int[] { 0, 1, 2 };
			}, typeof(ItemInventoryInterface));
			BalloonExpansible balloon = Host.Find<BalloonExpansible>("BalloonExpansible");
			// The background is found by its place: the interface's rates (0.1, 0.9) at element
			// depth 1.
			GUITexture background = Engine.LiveObjects().Select(o => o.GetComponent<GUITexture>()).First(t => t != null && t.transform.position == new Vector3(0.1f, 0.9f, DisplayDepthManager.GetElementDepth(1)));
			// Collapsed, the balloon is one slot wide, 0.05 of the screen width.
			Assert.Equal(0.05f * Screen.width, background.pixelInset.width, 2);
			balloon.StartBalloonExpansion();
			host.Run(1f);
			// With three item codes the expanded width is 3 + 2 = 5 slots, 0.25 of the screen
			// width, while the height stays one slot, 0.1 of the screen height.
			Assert.Equal(0.05f * 5 * Screen.width, background.pixelInset.width, 2);
			Assert.Equal(0.1f * Screen.height, background.pixelInset.height, 2);
		}
	}

	// The line sets of requester -1 (the shapes mini-game) per element, as copies.
	[Fact]
	public void AMessageSourceGivesTheLineSetsOfARequester()
	{
		using(Host host = new Host())
		{
			MessageSource source = WorldScene.Live("MessageSource", null, typeof(MessageSource)).GetComponent<MessageSource>();
			// Requester -1 gets one speech set of two lines, four status sets and no dialogue.
			// Asking for set 4 of the four status sets gives -1.
			source.CreateAllLineSets(-1);
			Assert.Equal(1, source.GetTotalLineSets(MessageSource.ELEMENT_SPEECH));
			Assert.Equal(4, source.GetTotalLineSets(MessageSource.ELEMENT_STATUS));
			Assert.Equal(0, source.GetTotalLineSets(MessageSource.ELEMENT_DIALOGUE));
			Assert.Equal(2, source.GetTotalLinesPerSet(MessageSource.ELEMENT_SPEECH, 0));
			Assert.Equal(-1, source.GetTotalLinesPerSet(MessageSource.ELEMENT_STATUS, 4));
			string[][] exit = source.GetMessageCopy(MessageSource.ELEMENT_EXIT);
			Assert.Equal("Sair", exit[0][0]);
			// Changing the returned copy leaves the source's own line as it was.
			exit[0][0] = "changed";
			Assert.Equal("Sair", source.GetMessageCopy(MessageSource.ELEMENT_EXIT)[0][0]);
			// A second call replaces the sets with those of requester 0, which has no speech but
			// does have dialogue sets.
			source.CreateAllLineSets(0);
			Assert.Equal(0, source.GetTotalLineSets(MessageSource.ELEMENT_SPEECH));
			Assert.Equal("Dialogo para id 0, conjunto 1, linha 0.", source.GetMessageCopy(MessageSource.ELEMENT_DIALOGUE)[1][0]);
		}
	}
}
