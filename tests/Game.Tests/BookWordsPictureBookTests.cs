using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The mini-games Book, Words and PictureBook in a world scene, each started by the NPC whose
// interaction reaches its id and played by clicks on its pages, blocks, thumbnails and menu.
public class BookWordsPictureBookTests
{
	private const string Texts = @"id 400
speech 1
Read the book.
null
exit 1
Leave
null
dialogue 1,1,1,1
First page.
Sounds/PageOne
Second page.
Sounds/PageTwo
Third page.
Sounds/PageThree
Fourth page.
Sounds/PageFour
illustration 1,1,1,1
Pictures/One
null
Pictures/Two
null
Pictures/Three
null
Pictures/Four
null
id 500
status 1
Find the missing letters.
null
exit 1
Leave
null
dialogue 1,1,1
Sol
Sounds/Sol
Mar
Sounds/Mar
Lua
Sounds/Lua
id 501
dialogue 1
Try again.
null
id 502
dialogue 1
Now a harder round.
null
id 503
dialogue 1
You know every word.
null
id 600
speech 1
Give each page its picture.
null
exit 1
Leave
null
dialogue 1,1,1,1,1,1,1,1,1
Previous page
null
Next page
null
Previous picture
null
Next picture
null
Listen
null
Look
null
The moon at night.
Sounds/PageOne
The sea in the morning.
Sounds/PageTwo
The sun at noon.
Sounds/PageThree
illustration 1,1,1,1,1,1,1,1,1
null
null
null
null
null
null
null
null
null
null
null
null
Pictures/One
null
Pictures/Two
null
Pictures/Three
null
id 601
dialogue 1
Some pages are wrong.
null
id 602
dialogue 1
Every page has its picture.
null
";

	// Blank placeholders for the sounds and pictures the texts name.
	private static readonly string[] Files = { "Sounds/PageOne.wav", "Sounds/PageTwo.wav", "Sounds/PageThree.wav", "Sounds/PageFour.wav", "Pictures/One.png", "Pictures/Two.png", "Pictures/Three.png", "Pictures/Four.png", "Sounds/Sol.wav", "Sounds/Mar.wav", "Sounds/Lua.wav" };

	// A board facing the camera (its front toward -z) that turns about its own right edge or its
	// middle: a page or a letter block.
	private static GameObject Board(string name, Vector3 position, Vector3 scale)
	{
		return WorldScene.Live(name, item =>
		{
			item.transform.position = position;
			item.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			item.transform.localScale = scale;
			item.GetComponent<RotatingElementInterface>().rotationSpeedDegrees = 6f;
		}, typeof(BoxCollider), typeof(MeshRenderer), typeof(SelectionController), typeof(RotatingElementInterface));
	}

	// The component of type T attached to the board nearest the camera (on the face it shows).
	private static T Nearest<T>(GameObject board) where T : Component
	{
		return Engine.LiveObjects().Where(o => o != board && o.activeInHierarchy == true && o.transform.IsChildOf(board.transform) == true && o.GetComponent<T>() != null)
			.OrderBy(o => Vector3.Distance(o.transform.position, Camera.main.transform.position)).Select(o => o.GetComponent<T>()).FirstOrDefault();
	}

	// The text a board shows; for a page, with its picture ("text/picture").
	private static string Shows(GameObject board)
	{
		TextMesh text = Nearest<TextMesh>(board);
		Renderer picture = board.name.Contains("Page") == true ? Nearest<Renderer>(board) : null;
		if(text == null) return null;
		return picture == null ? text.text : text.text + "/" + picture.material.GetTexture("_MainTex").name;
	}

	private static MiniGameControllerBook EnterBook(Host host)
	{
		host.Start();
		MiniGameScene.UseTexts(host, Texts, Files);
		MiniGameControllerBook game = null;
		MiniGameScene.Enter(host, () =>
		{
			GameObject left = Board("LeftPage", new Vector3(-0.75f, 1.5f, 5f), new Vector3(1.5f, 2f, 0.05f));
			GameObject right = Board("RightPage", new Vector3(0.75f, 1.5f, 5f), new Vector3(1.5f, 2f, 0.05f));
			game = MiniGameScene.Game<MiniGameControllerBook>(400, false, book =>
			{
				book.leftPage = left;
				book.rightPage = right;
				book.imagePanelModel = StartScene.Model("ImagePanel", typeof(MeshRenderer));
				book.textPanelModel = StartScene.Model("TextPanel", typeof(TextMesh));
				book.imagePanelScale = new Vector3(1f, 1f, 1f);
				book.textPanelScale = new Vector3(0.1f, 0.1f, 0.1f);
			});
			MiniGameScene.Npc(game, 400);
		});
		return game;
	}

	// A click on the right page turns the cloned page over onto the left, one on the left turns it
	// back; each face shows its page's dialogue text and illustration; the left page's clip plays,
	// then the right's; leaving unloads the pages.
	[Fact]
	public void BookFlipsForwardOnTheRightPageAndBackOnTheLeftPlayingEachPagesClips()
	{
		using(Host host = new Host())
		{
			MiniGameControllerBook game = EnterBook(host);
			GameObject left = GameObject.Find("LeftPage"), right = GameObject.Find("RightPage");
			Assert.True(MiniGameScene.Talk(host, game));
			AudioSource voice = game.GetComponent<AudioSource>();
			host.Run(1f);
			Assert.Equal("FIRST PAGE./One", Shows(right));
			Assert.Equal("PageOne", voice.clip.name);
			MiniGameScene.ClickAt(host, right.transform.position);
			GameObject flipping = GameObject.Find("RightPage(Clone)");
			Assert.Equal("FIRST PAGE./One", Shows(flipping));
			Assert.Equal("THIRD PAGE./Three", Shows(right));
			host.Run(1f);
			Assert.False(flipping.activeSelf);
			Assert.Equal("SECOND PAGE./Two", Shows(left));
			Assert.Equal("THIRD PAGE./Three", Shows(right));
			Assert.Equal("PageTwo", voice.clip.name);
			host.Run(1f);
			Assert.Equal("PageThree", voice.clip.name);
			MiniGameScene.ClickAt(host, left.transform.position);
			Assert.True(flipping.activeSelf);
			Assert.Equal("SECOND PAGE./Two", Shows(flipping));
			Assert.Null(Shows(left));
			host.Run(1f);
			Assert.Equal("FIRST PAGE./One", Shows(right));
			Assert.Equal("PageOne", voice.clip.name);
			Assert.True(MiniGameScene.Leave(host, game));
			Assert.Null(Shows(right));
			Assert.Null(Shows(left));
		}
	}

	private static readonly string[] Words = { "SOL", "MAR", "LUA" };

	private static MiniGameControllerWords EnterWords(Host host)
	{
		host.Start();
		MiniGameScene.UseTexts(host, Texts, Files);
		MiniGameControllerWords game = null;
		MiniGameScene.Enter(host, () =>
		{
			GameObject[] blocks = new GameObject[4];
			for(int i = 0; i < blocks.Length; i++) blocks[i] = Board("Block" + i, new Vector3(-2.25f + 1.5f * i, 1f, 5f), Vector3.one);
			GameObject reference = new GameObject("LettersReference");
			reference.transform.position = new Vector3(0f, 3f, 5f);
			reference.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			game = MiniGameScene.Game<MiniGameControllerWords>(500, false, words =>
			{
				words.textMeshModel = StartScene.Model("Letter", typeof(MeshRenderer), typeof(TextMesh));
				words.lettersPositionReference = reference;
				words.totalStages = 2;
				words.branchingIds = new int[] { 501, 502, 503 };
				words.branchingIndexFailure = 0;
				words.branchingIndexPartialVictory = 1;
				words.branchingIndexTotalVictory = 2;
			}, blocks);
			MiniGameScene.Npc(game, 500, 501, 502, 503);
		});
		return game;
	}

	// The word as the display shows it, left to right ("_" for a hidden letter).
	private static string Displayed()
	{
		return string.Concat(Engine.LiveObjects().Where(o => o.activeInHierarchy == true && o.transform.parent == null && o.GetComponent<TextMesh>() != null && o.GetComponent<TextMesh>().text != "_")
			.OrderBy(o => Camera.main.WorldToScreenPoint(o.transform.position).x).Select(o => o.GetComponent<TextMesh>().text == "" ? "_" : o.GetComponent<TextMesh>().text));
	}

	// The player finds the word the display and the blocks show (four blocks hold the letters of
	// one word only) and clicks the block showing each hidden letter.
	private static string FindHiddenLetters(Host host)
	{
		string shown = Displayed();
		string[] onBlocks = Enumerable.Range(0, 4).Select(b => Shows(GameObject.Find("Block" + b))).ToArray();
		string word = Words.Single(w => w.Length == shown.Length && Enumerable.Range(0, w.Length).All(i => shown[i] == w[i] || (shown[i] == '_' && onBlocks.Contains(w[i].ToString()))));
		for(int i = 0; i < word.Length; i++)
		{
			if(shown[i] != '_') continue;
			GameObject block = Enumerable.Range(0, 4).Select(b => GameObject.Find("Block" + b)).First(b => Shows(b) == word[i].ToString());
			MiniGameScene.ClickAt(host, block.transform.position);
			host.Run(1f);
			Assert.Equal(":D", Shows(block));
		}
		return word;
	}

	// Three rounds of two words: easy hides the first letter, normal one other letter, hard two or
	// more; a wrong block shows ":/", a right one ":D"; each found word plays its sound before the
	// next comes; a round ends with the partial victory branch, the third with total victory and
	// completion (not replayable).
	[Fact]
	public void WordsHidesLettersOnBlocksAndGoesWordByWordToItsBranch()
	{
		using(Host host = new Host())
		{
			MiniGameControllerWords game = EnterWords(host);
			for(int round = 0; round < 3; round++)
			{
				Assert.True(MiniGameScene.Talk(host, game));
				host.Run(1f);
				string shown = Displayed();
				int hidden = shown.Count(letter => letter == '_');
				Assert.True(round == 0 ? shown[0] == '_' && hidden == 1 : round == 1 ? shown[0] != '_' && hidden == 1 : hidden >= 2);
				if(round == 0)
				{
					GameObject wrong = Enumerable.Range(0, 4).Select(b => GameObject.Find("Block" + b)).First(b => Words.All(w => w[0].ToString() != Shows(b)));
					MiniGameScene.ClickAt(host, wrong.transform.position);
					host.Run(1f);
					Assert.Equal(":/", Shows(wrong));
				}
				string first = FindHiddenLetters(host);
				Assert.Equal(first, Displayed());
				Assert.Equal(first, game.GetComponent<AudioSource>().clip.name.ToUpper());
				host.Run(2f);
				Assert.NotEqual(first, FindHiddenLetters(host));
				Assert.True(host.RunUntil(() => game.GetInterface() == null, 5f));
				host.Run(1f);
				Assert.Contains(round < 2 ? "NOW A HARDER ROUND." : "YOU KNOW EVERY WORD.", MiniGameScene.Shown());
				MiniGameScene.ClickAt(host, new Vector3(-2f, 0f, 1f));
				host.Run(1f);
			}
			Assert.True(game.GetCompleted());
			Assert.False(MiniGameScene.Talk(host, game));
		}
	}

	private static MiniGameControllerPictureBook EnterPictureBook(Host host)
	{
		host.Start();
		MiniGameScene.UseTexts(host, Texts, Files);
		MiniGameControllerPictureBook game = null;
		MiniGameScene.Enter(host, () =>
		{
			GameObject picture = WorldScene.Live("Picture", item => item.transform.position = new Vector3(0f, 3f, 5f), typeof(MeshRenderer));
			GameObject text = WorldScene.Live("PageText", item => item.transform.position = new Vector3(0f, 2f, 5f), typeof(TextMesh));
			GameObject[] thumbnails = new GameObject[5];
			for(int i = 0; i < thumbnails.Length; i++)
			{
				thumbnails[i] = WorldScene.Live("Thumbnail" + i, item =>
				{
					item.transform.position = new Vector3(-3f + 1.5f * i, 1f, 5f);
					item.transform.localScale = (i == 2 ? 1.2f : 0.8f) * Vector3.one;
				}, i == 2 ? new Type[] { typeof(BoxCollider), typeof(MeshRenderer), typeof(SelectionController) } : new Type[] { typeof(BoxCollider), typeof(MeshRenderer) });
			}
			game = MiniGameScene.Game<MiniGameControllerPictureBook>(600, true, book =>
			{
				book.picturePanel = picture;
				book.textPanel = text;
				book.thumbnailPanelOrigin = thumbnails[0];
				book.thumbnailPanelsGallery = new GameObject[] { thumbnails[1], thumbnails[2], thumbnails[3] };
				book.thumbnailPanelSink = thumbnails[4];
				book.branchingIds = new int[] { 601, 602 };
				book.branchingIndexFailure = 0;
				book.branchingIndexVictory = 1;
				book.soundVictory = AudioClip.Create("Victory", 1f);
			});
			MiniGameScene.Npc(game, 600, 601, 602);
		});
		return game;
	}

	private static string Focused()
	{
		return GameObject.Find("Thumbnail2").GetComponent<Renderer>().material.GetTexture("_MainTex").name;
	}

	// The player reads each page's text, shifts the gallery until the centre shows its picture,
	// clicks it (the page shows it) and goes to the next page; the last match plays the victory
	// sound, then the game closes with the victory branch.
	[Fact]
	public void PictureBookEndsInVictoryWhenEveryPageHasItsPicture()
	{
		using(Host host = new Host())
		{
			MiniGameControllerPictureBook game = EnterPictureBook(host);
			Assert.True(MiniGameScene.Talk(host, game));
			TextMesh page = GameObject.Find("PageText").GetComponent<TextMesh>();
			for(int i = 0; i < 3; i++)
			{
				string wanted = page.text.Contains("MOON") ? "One" : page.text.Contains("SEA") ? "Two" : "Three";
				for(int shifts = 0; shifts < 4 && Focused() != wanted; shifts++)
				{
					MiniGameScene.ClickText(host, shifts < 2 ? "PREVIOUS PICTURE" : "NEXT PICTURE");
					host.Run(1f);
				}
				MiniGameScene.ClickAt(host, GameObject.Find("Thumbnail2").transform.position);
				Assert.Equal(wanted, GameObject.Find("Picture").GetComponent<Renderer>().material.GetTexture("_MainTex").name);
				if(i < 2)
				{
					MiniGameScene.ClickText(host, "NEXT PAGE");
					host.Run(2f);
				}
			}
			Assert.Equal("Victory", game.GetComponent<AudioSource>().clip.name);
			Assert.True(host.RunUntil(() => game.GetInterface() == null, 3f));
			host.Run(1f);
			Assert.Contains("EVERY PAGE HAS ITS PICTURE.", MiniGameScene.Shown());
		}
	}

	// With three pictures the gallery's centre starts on the last: Next is refused there, a second
	// Previous while the panels still slide and fade is refused, and Previous at the first.
	[Fact]
	public void PictureScrollListRefusesShiftsAtItsEndsAndWhileMoving()
	{
		using(Host host = new Host())
		{
			MiniGameControllerPictureBook game = EnterPictureBook(host);
			Assert.True(MiniGameScene.Talk(host, game));
			string last = Focused();
			string left = GameObject.Find("Thumbnail1").GetComponent<Renderer>().material.GetTexture("_MainTex").name;
			MiniGameScene.ClickText(host, "NEXT PICTURE");
			Assert.Equal(last, Focused());
			Assert.Equal(0f, GameObject.Find("Thumbnail2").transform.position.x);
			MiniGameScene.ClickText(host, "PREVIOUS PICTURE");
			MiniGameScene.ClickText(host, "PREVIOUS PICTURE");
			Assert.Equal(left, Focused());
			float x = GameObject.Find("Thumbnail2").transform.position.x, alpha = GameObject.Find("Thumbnail1").GetComponent<Renderer>().material.color.a;
			Assert.True(x > -1.5f && x < 0f && alpha > 0f && alpha < 1f);
			host.Run(1f);
			Assert.Equal(0f, GameObject.Find("Thumbnail2").transform.position.x);
			MiniGameScene.ClickText(host, "PREVIOUS PICTURE");
			host.Run(1f);
			string first = Focused();
			Assert.NotEqual(left, first);
			MiniGameScene.ClickText(host, "PREVIOUS PICTURE");
			Assert.Equal(first, Focused());
		}
	}

	// A MiniGameController that records the rotators' reports.
	private class Recorder : MiniGameController
	{
		public int reports;
		public int reported = -1;

		public override void SetAsRotated(int controllerIndex)
		{
			reports++;
			reported = controllerIndex;
		}
	}

	// A block turns by its speed each frame about its up axis (or, as a page, about its right
	// edge) and reports once at the end; a negative turn keeps the end pose, whole turns and
	// immediate turns are not reported; attachments sit just off its front and rear faces and turn
	// with it until released or reset.
	[Fact]
	public void RotatingElementInterfaceTurnsStepByStepCarryingItsAttachments()
	{
		using(Host host = new Host())
		{
			host.Start();
			GameObject block = Board("Block", Vector3.zero, new Vector3(2f, 1f, 0.2f));
			RotatingElementInterface rotator = block.GetComponent<RotatingElementInterface>();
			Recorder recorder = WorldScene.Live("Recorder", null, typeof(Recorder)).GetComponent<Recorder>();
			rotator.SetMiniGameController(recorder, 3);
			GameObject front = new GameObject("Front"), rear = new GameObject("Rear");
			rotator.AttachAtFront(front);
			rotator.AttachAtRear(rear);
			Assert.True(Vector3.Distance(front.transform.position, new Vector3(0f, 0f, -0.11f)) < 0.001f);
			Assert.True(Vector3.Distance(rear.transform.position, new Vector3(0f, 0f, 0.11f)) < 0.001f);

			rotator.Rotate(90f, true);
			Engine.Step();
			Assert.Equal(186f, block.transform.eulerAngles.y, 2);
			host.Run(0.5f);
			Assert.Equal(270f, block.transform.eulerAngles.y, 2);
			Assert.True(Vector3.Distance(front.transform.position, new Vector3(-0.11f, 0f, 0f)) < 0.001f);
			Assert.Equal(1, recorder.reports);
			Assert.Equal(3, recorder.reported);
			rotator.Rotate(90f, false);
			host.Run(1f);
			Assert.Equal(0f, block.transform.eulerAngles.y, 2);
			rotator.Rotate(360f, true);
			host.Run(0.2f);
			Assert.Equal(2, recorder.reports);

			rotator.AbandonRearAttachment();
			Assert.Null(rear.transform.parent);
			rotator.Reset();
			Assert.Equal(180f, block.transform.eulerAngles.y, 2);
			Assert.Null(front.transform.parent);

			rotator.SetRotationMode(RotatingElementInterface.ROTATION_MODE_PAGE);
			rotator.Rotate(180f, true, true);
			host.Run(0.2f);
			Assert.True(Vector3.Distance(block.transform.position, new Vector3(-2f, 0f, 0f)) < 0.001f);
			Assert.Equal(2, recorder.reports);
			rotator.Reset();
			Assert.Equal(Vector3.zero, block.transform.position);
		}
	}
}
