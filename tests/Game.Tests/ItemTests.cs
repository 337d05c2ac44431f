/*
 * Most tests drive a full game through Host: start, enter a world built by ItemWorld, obtain items
 * by walking into them or through ObtainItem, click the inventory bar, then read the live GUI
 * objects and the log. The last four tests call ItemInventory, ItemDatabase, TextureScaleNoMutex
 * and DisplayDepthManager directly, without a Host. NameSymbols has to run after Start and before
 * EnterWorld, so that the bar's copies carry the names that Shown and Grid read. Shown lists the
 * symbols on one depth layer by screen position, and ClickSlot turns a slot index into screen
 * pixels of the same bar.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Items: pickup, the item notices, the inventory bar with its collections, the inventory kept
// across a save and a new entry into the world, and the rules of ItemInventory and ItemDatabase.
public class ItemTests
{
	private const int BLUE = ItemDatabase.ITEM_CODE_PAINT_BLUE;

	// A world scene with ground and the scene properties, and what the test adds.
	private static Action ItemWorld(Action extra = null)
	{
		// Returns the builder without running it; EnterWorld registers it and it runs when scene 1
		// is built.
		return () =>
		{
			StartScene.Ground(Vector3.zero, 20f, 20f);
			WorldScene.Provider(null);
			if(extra != null) extra();
		};
	}

	// A trigger box in the world holding the given component.
	private static GameObject TriggerBox(string name, Vector3 position, Type component, Action<Component> configure)
	{
		return WorldScene.Live(name, box =>
		{
			box.transform.position = position;
			// A trigger box lets the player walk into it. The caller casts the component it gets
			// to the type it passed.
			box.GetComponent<BoxCollider>().isTrigger = true;
			configure(box.GetComponent(component));
		}, typeof(BoxCollider), component);
	}

	// The texts of the active GUI texts, joined.
	private static string GUITexts()
	{
		return string.Join(" | ", Engine.LiveObjects().Where(o => o.activeInHierarchy == true && o.GetComponent<GUIText>() != null)
			.Select(o => o.GetComponent<GUIText>().text));
	}

	// Names the inventory model's symbols, so the shown copies ("name(Clone)") tell which is which.
	private static BalloonInventory NameSymbols(Host host)
	{
		// This edits the model that the bar is copied from, so names set here show up on every
		// copy made later.
		BalloonInventory model = host.scene.gameController.balloonInventoryModel.GetComponent<BalloonInventory>();
		model.closedInventorySymbol.name = "Closed";
		model.openInventorySymbol.name = "Open";
		model.separatorSymbol.name = "Separator";
		for(int i = 0; i < model.itemCodeHash.Length; i++)
		{
			// The absence and presence arrays are indexed by slot, running over itemCodeHash, so
			// the names carry the slot index and not an item code.
			model.itemAbsenceSymbols[i].name = "Absent" + i;
			model.itemPresenceSymbols[i].name = "Present" + i;
		}
		return model;
	}

	// The named symbols shown in front of the inventory's layer, top row first, left to right.
	private static string[] Shown(float layer)
	{
		// Only clones whose depth lies in the half unit in front of the layer count. The list is
		// sorted by descending y and then by x, so the top row reads first.
		return Engine.LiveObjects().Select(o => o.GetComponent<GUITexture>())
			.Where(t => t != null && t.enabled == true && t.texture != null && t.texture.name.EndsWith("(Clone)") == true
				&& t.transform.position.z > layer && t.transform.position.z < layer + 0.5f)
			.OrderByDescending(t => t.transform.position.y).ThenBy(t => t.transform.position.x).Select(t => t.texture.name.Replace("(Clone)", "")).ToArray();
	}

	// A left click in the middle of a slot of the inventory bar, in screen pixels.
	private static void ClickSlot(Host host, int slot)
	{
		Vector2 anchor = BalloonInventory.GetAnchorRatesSuggestion(BalloonInventory.AREA_SUGGESTION_UPPER_LEFT);
		// The slot's centre is taken in screen rates and scaled to pixels: x is the anchor plus
		// (slot + 0.5) slot widths, so slot 0 is half a width right of the anchor; y is half a
		// slot height below the anchor.
		Input.Click((anchor.x + (slot + 0.5f) * BalloonInventory.UPPER_LEFT_WIDTH_RATE_SN) * Screen.width,
			(anchor.y - 0.5f * BalloonInventory.UPPER_LEFT_HEIGHT_RATE_SN) * Screen.height);
		// A full second passes after each click, so the next check sees the bar in its new state.
		host.Run(1f);
	}

	[Fact]
	public void WalkingIntoAPickableItemObtainsItAndRemovesItWithItsLabelAndShowsTheNotice()
	{
		using(Host host = new Host())
		{
			host.Start();
			PlayerController player = host.EnterWorld(ItemWorld(() =>
				TriggerBox("Paint", new Vector3(0f, 1f, 3f), typeof(PickableItem), c =>
				{
					PickableItem item = (PickableItem)c;
					item.itemCode = BLUE;
					item.providesOnlyOnce = true;
					item.billboardModel = StartScene.Model("Label", typeof(MeshFilter), typeof(MeshRenderer), typeof(BillboardController));
					// With a billboard distance of -1, the test expects the label exactly 1 unit
					// from the item, on its lower-z side.
					item.billboardDistance = -1f;
				})));
			host.Run(0.1f);
			Transform label = Host.Find<BillboardController>("Label").transform;
			Assert.Equal(1f, Vector3.Distance(label.position, new Vector3(0f, 1f, 3f)), 3);
			Assert.True(label.position.z < 3f);

			// Placing the player inside the trigger box replaces a walk there.
			player.transform.position = new Vector3(0f, 0.1f, 3f);
			host.Run(1f);
			Assert.Equal(1, player.GetItemQuantity(BLUE));
			Assert.Null(Host.Find<PickableItem>("Paint"));
			Assert.Null(Host.Find<BillboardController>("Label"));
			// The test expects the notice text in Portuguese, upper-cased, with the item's name in
			// quotes.
			Assert.Contains("PARABÉNS! VOCÊ PEGOU \"TINTA AZUL\".", GUITexts());
		}
	}

	// The live notice balloons (BalloonText) of the item interface.
	private static BalloonText[] Notices()
	{
		// Notices are picked by their clone name, so only balloons copied from the BalloonText
		// model count.
		return Engine.LiveObjects().Where(o => o.name == "BalloonText(Clone)").Select(o => o.GetComponent<BalloonText>()).ToArray();
	}

	[Fact]
	public void TheReceivedNoticeNamesTheItemPlaysItsSoundsAndClosesInTimeOrOnADoubleClick()
	{
		using(Host host = new Host())
		{
			host.Start();
			PlayerController player = host.EnterWorld(ItemWorld());
			// With false, the notice is expected to play the "Received" clip and then switch to
			// the item's own clip, "tintaazul", within a second.
			player.ObtainItem(BLUE, false);
			host.Run(0.6f);
			Assert.Contains("PARABÉNS! VOCÊ PEGOU \"TINTA AZUL\".", GUITexts());
			AudioSource voice = Notices()[0].GetComponent<AudioSource>();
			Assert.Equal("Received", voice.clip.name);
			Assert.True(host.RunUntil(() => voice.clip.name == "tintaazul" && voice.isPlaying == true, 1f));
			host.Run(1.5f);
			// About 2.1 seconds after being obtained the notice is still up, and it is expected to
			// close by itself within 2 more.
			Assert.Single(Notices());
			Assert.True(host.RunUntil(() => Notices().Length == 0, 2f));
			Assert.DoesNotContain("TINTA AZUL", GUITexts());

			// A double click on the notice closes it before its time.
			player.ObtainItem(ItemDatabase.ITEM_CODE_CASTLE_KEY, true);
			host.Run(0.6f);
			Assert.Contains("PARABÉNS! VOCÊ PEGOU \"CHAVE DO CASTELO\".", GUITexts());
			AudioSource quiet = Notices()[0].GetComponent<AudioSource>();
			// Obtaining with true opens the notice with its sound not playing. The first click on
			// the notice starts the sound; a second click right after counts as a double click and
			// closes it.
			Assert.False(quiet.isPlaying);
			Input.Click(0.1f * Screen.width, 0.08f * Screen.height);
			host.Run(0.1f);
			Assert.True(quiet.isPlaying);
			Input.Click(0.1f * Screen.width, 0.08f * Screen.height);
			Assert.True(host.RunUntil(() => Notices().Length == 0, 1f));

			// Used and dropped items are told on the other side.
			ItemTransactionInterface notices = Host.Find<ItemTransactionInterface>("ItemTransactionInterface");
			notices.DisplayUsed("CHAVE DO CASTELO", null, false);
			notices.DisplayDropped("TINTA AZUL", null, false);
			host.Run(0.6f);
			Assert.Contains("VOCÊ USOU \"CHAVE DO CASTELO\".", GUITexts());
			Assert.Contains("VOCÊ LARGOU \"TINTA AZUL\".", GUITexts());
			// Names are sorted so the check does not depend on the order in which the live objects
			// are listed.
			Assert.Equal(new[] { "Dropped", "Used" }, Notices().Select(n => n.GetComponent<AudioSource>().clip.name).OrderBy(n => n));
			// The "VOCÊ" notices for used and dropped items sit on the right half, in positions
			// above 0.5.
			Assert.All(Engine.LiveObjects().Select(o => o.GetComponent<GUIText>()).Where(t => t != null && t.text.StartsWith("VOCÊ") == true),
				text => Assert.True(text.transform.position.x > 0.5f));
		}
	}

	[Fact]
	public void TheBarOpensOnItsFirstSlotShowsWhatIsHeldAndAHeldItemsSlotGivesTheHeldItem()
	{
		using(Host host = new Host())
		{
			host.Start();
			NameSymbols(host);
			PlayerController player = host.EnterWorld(ItemWorld(() =>
				TriggerBox("Easel", new Vector3(0f, 1f, 3f), typeof(TransformationController), c => ((TransformationController)c).requestedItemCode = BLUE)));
			host.Run(1.5f);
			float layer = DisplayDepthManager.GetElementDepth(1);
			Assert.Equal(new[] { "Closed" }, Shown(layer));

			// A new item alerts on the closed bar: a pulsing copy of its symbol over the first slot.
			player.ObtainItem(BLUE, true);
			host.Run(0.1f);
			// The alert is a second "Closed" copy shown over the first slot.
			Assert.Equal(new[] { "Closed", "Closed" }, Shown(layer));

			ClickSlot(host, 0);
			string[] open = Shown(layer);
			// The open bar shows Open, Separator and one symbol for every code from 0 to
			// BIGGEST_ITEM_CODE. With the default model, the test expects shown position 2 + code
			// to be that code's symbol.
			Assert.Equal(2 + ItemDatabase.BIGGEST_ITEM_CODE + 1, open.Length);
			Assert.Equal(new[] { "Open", "Separator", "Absent0" }, open.Take(3));
			Assert.Equal("Present" + BLUE, open[2 + BLUE]);
			Assert.Equal("Absent" + (BLUE + 1), open[3 + BLUE]);

			// The easel wants the blue paint: an absent item's slot gives nothing to hold, the blue one does.
			Vector3 easel = Camera.main.WorldToScreenPoint(new Vector3(0f, 1f, 3f));
			// Slot 2 + BLUE + 1 belongs to an item that is not held. Clicking it and then the
			// easel must not start a transformation.
			ClickSlot(host, 2 + BLUE + 1);
			Input.Click(easel.x, easel.y);
			host.Run(0.5f);
			Assert.DoesNotContain("beginning transformation", host.Log);
			ClickSlot(host, 2 + BLUE);
			easel = Camera.main.WorldToScreenPoint(new Vector3(0f, 1f, 3f));
			Input.Click(easel.x, easel.y);
			host.Run(0.5f);
			Assert.Contains("beginning transformation", host.Log);

			ClickSlot(host, 0);
			Assert.Equal(new[] { "Closed" }, Shown(layer));
		}
	}

	// Named symbols for a collection: "<prefix>Absent<code>" and "<prefix>Present<code>".
	private static Texture2D[] Symbols(string prefix, int[] codes)
	{
		// Each symbol is a blank 8 by 8 texture; only its name matters to the grid checks.
		return codes.Select(code => { Texture2D symbol = new Texture2D(8, 8); symbol.name = prefix + code; return symbol; }).ToArray();
	}

	// The collection symbols shown.
	private static string[] Grid(float layer)
	{
		return Shown(layer).Where(n => n.StartsWith("A-") == true || n.StartsWith("B-") == true).ToArray();
	}

	[Fact]
	public void TheCollectionSlotsOpenTheirGridsShowingWhatIsHeld()
	{
		using(Host host = new Host())
		{
			host.Start();
			BalloonInventory model = NameSymbols(host);
			// The hash is cut to three codes, and collection A and collection B are given their
			// own slots, 2 and 3.
			model.itemCodeHash = new int[] { ItemDatabase.ITEM_CODE_BADGE_BAG, ItemDatabase.ITEM_CODE_MAGIC_BRUSH, ItemDatabase.ITEM_CODE_CASTLE_KEY };
			model.collectionASlotIndex = 2;
			model.collectionAItemCodes = new int[] { ItemDatabase.ITEM_CODE_BADGE_GNOMES_ROOFS, ItemDatabase.ITEM_CODE_BADGE_FROGS_GENIUS, ItemDatabase.ITEM_CODE_BADGE_FAIRIES_HASH, ItemDatabase.ITEM_CODE_BADGE_LETTER_WALL };
			model.collectionAAbsence = Symbols("A-Absent", model.collectionAItemCodes);
			model.collectionAPresence = Symbols("A-Present", model.collectionAItemCodes);
			model.collectionBSlotIndex = 3;
			model.collectionBItemCodes = new int[] { ItemDatabase.ITEM_CODE_PAINT_RED, ItemDatabase.ITEM_CODE_PAINT_GREEN, BLUE };
			model.collectionBAbsence = Symbols("B-Absent", model.collectionBItemCodes);
			model.collectionBPresence = Symbols("B-Present", model.collectionBItemCodes);
			PlayerController player = host.EnterWorld(ItemWorld());
			float layer = DisplayDepthManager.GetElementDepth(1);

			// A collection's item alerts on the closed bar too.
			player.ObtainItem(ItemDatabase.ITEM_CODE_BADGE_FROGS_GENIUS, true);
			player.ObtainItem(BLUE, true);
			host.Run(0.1f);
			// Obtaining items of collections also gives the single alert copy on the closed bar.
			Assert.Equal(new[] { "Closed", "Closed" }, Shown(layer));

			ClickSlot(host, 0);
			ClickSlot(host, 2);
			// The grid keeps the order of collectionAItemCodes. Only the frogs badge, code 16, is
			// held, so it alone shows its presence symbol.
			Assert.Equal(new[] { "A-Absent15", "A-Present16", "A-Absent17", "A-Absent20" }, Grid(layer));
			ClickSlot(host, 3);
			Assert.Equal(new[] { "B-Absent6", "B-Absent7", "B-Present8" }, Grid(layer));
			ClickSlot(host, 4);
			// Slot 4 opens no collection, so no collection symbol remains on screen.
			Assert.Empty(Grid(layer));
		}
	}

	[Fact]
	public void ItemsPickedUpAreThereAfterANewEntryIntoTheSavedGame()
	{
		using(Host first = new Host())
		{
			first.Start();
			PlayerController player = first.EnterWorld(ItemWorld(() =>
				TriggerBox("Paint", new Vector3(0f, 1f, 3f), typeof(PickableItem), c => ((PickableItem)c).itemCode = BLUE)));
			// providesOnlyOnce is left unset, so each of the two walks into the box and out again
			// gives one more paint while the box stays in place.
			for(int entry = 0; entry < 2; entry++)
			{
				player.transform.position = new Vector3(0f, 0.1f, 3f);
				first.Run(0.2f);
				player.transform.position = new Vector3(-4f, 0.1f, 3f);
				first.Run(0.2f);
			}
			Assert.NotNull(Host.Find<PickableItem>("Paint"));

			using(Host second = new Host())
			{
				// The Host constructor sets persistentDataPath to its own folder. Pointing it back
				// at the first Host's folder before Start makes the second game load the first
				// one's save.
				Application.persistentDataPath = first.dataPath;
				second.Start();
				NameSymbols(second);
				player = second.EnterWorld(ItemWorld());
				// Both paints picked up before are expected to be in the inventory after the new
				// entry.
				Assert.Equal(2, player.GetItemQuantity(BLUE));
				ClickSlot(second, 0);
				Assert.Equal("Present" + BLUE, Shown(DisplayDepthManager.GetElementDepth(1))[2 + BLUE]);
			}
		}
	}

	[Fact]
	public void TheInventoryCapsEachItemKeepsCodesAndQuantitiesPairedAndClearsOnAnEmptyLoad()
	{
		ItemInventory inventory = new ItemInventory();
		// The invalid code is refused, and an empty inventory returns null, not an empty array.
		Assert.False(inventory.AddItem(ItemDatabase.INVALID_ITEM_CODE));
		Assert.Null(inventory.GetItemCodesCopy());
		for(int i = 0; i < ItemInventory.MAX_AMOUNT; i++) Assert.True(inventory.AddItem(BLUE));
		// Adding beyond MAX_AMOUNT is refused and the quantity stays at the cap.
		Assert.False(inventory.AddItem(BLUE));
		Assert.Equal(ItemInventory.MAX_AMOUNT, inventory.GetItemQuantity(BLUE));
		Assert.True(inventory.AddItem(ItemDatabase.ITEM_CODE_CASTLE_KEY));
		Assert.True(inventory.AddItem(ItemDatabase.ITEM_CODE_CASTLE_KEY));
		// Codes keep the order in which they were first added, with quantities at the same
		// indices.
		Assert.Equal(new[] { BLUE, ItemDatabase.ITEM_CODE_CASTLE_KEY }, inventory.GetItemCodesCopy());
		Assert.Equal(new[] { ItemInventory.MAX_AMOUNT, 2 }, inventory.GetItemQuantitiesCopy());

		// Only a new code is news, and only once.
		Assert.Equal(ItemDatabase.ITEM_CODE_CASTLE_KEY, inventory.DropNewItemCode());
		// Only the latest new code is reported, and reading it clears it.
		Assert.Equal(ItemDatabase.INVALID_ITEM_CODE, inventory.DropNewItemCode());

		// A load adds like AddItem, replaces, ignores unpaired arrays, or empties the inventory.
		inventory.LoadState(new[] { ItemDatabase.ITEM_CODE_CASTLE_KEY, ItemDatabase.ITEM_CODE_WARDROBE }, new[] { 3, 1 }, true);
		// Adding merges the loaded quantities: the castle key goes from 2 + 3 to 5, the wardrobe
		// comes in at 1, and blue stays at the cap.
		Assert.Equal(new[] { ItemInventory.MAX_AMOUNT, 5, 1 }, inventory.GetItemQuantitiesCopy());
		// One code against two quantities is unpaired, so this load is expected to change nothing;
		// the null load with adding on after it also leaves the three codes.
		inventory.LoadState(new[] { BLUE }, new[] { 1, 2 }, false);
		inventory.LoadState(null, null, true);
		Assert.Equal(3, inventory.GetItemCodesCopy().Length);
		// A load without adding replaces the whole inventory, which is why the castle key is gone.
		inventory.LoadState(new[] { BLUE }, new[] { 4 }, false);
		Assert.Equal(4, inventory.GetItemQuantity(BLUE));
		Assert.False(inventory.HasItem(ItemDatabase.ITEM_CODE_CASTLE_KEY));
		inventory.LoadState(null, null, false);
		Assert.False(inventory.HasItem(BLUE));
		// A null load without adding empties the inventory, and the copies become null again.
		Assert.Null(inventory.GetItemQuantitiesCopy());
	}

	[Fact]
	public void EachCodeInTheDatabaseRangeHasItsOwnNameAndNoCodeOutsideHasOne()
	{
		ItemDatabase database = new ItemDatabase();
		// The scan runs from one code below the range to one above it, so both edges are tested.
		for(int code = ItemDatabase.SMALLEST_ITEM_CODE - 1; code <= ItemDatabase.BIGGEST_ITEM_CODE + 1; code++)
		{
			bool valid = ItemDatabase.IsCodeValid(code);
			string name = database.GetNameFromCode(code);
			Assert.Equal(valid, name != "invalid name" && name != "MissingNo.");
			// The lookup goes both ways: each valid code's name maps back to the same code, and
			// every invalid code maps to INVALID_ITEM_CODE.
			Assert.Equal(valid ? code : ItemDatabase.INVALID_ITEM_CODE, database.GetCodeFromName(name));
		}

		// The paints' narrations are there (blank placeholders); the other items have none.
		for(int code = ItemDatabase.ITEM_CODE_PAINT_RED; code <= ItemDatabase.ITEM_CODE_PAINT_PINK; code++) Assert.NotNull(database.GetSoundFromCode(code));
		Assert.Null(database.GetSoundFromCode(ItemDatabase.ITEM_CODE_CASTLE_KEY));
	}

	// The inventory's symbols are scaled copies (TextureScaleNoMutex), drawn on depth layers.
	[Fact]
	public void BilinearScalingResizesInPlaceBlendingTheNeighbours()
	{
		Texture2D texture = new Texture2D(2, 2);
		texture.SetPixel(0, 0, Color.black);
		// Bilinear resizes the same texture object in place, from 2 by 2 to 3 by 5.
		TextureScaleNoMutex.Bilinear(texture, 3, 5);
		Assert.Equal(3, texture.width);
		Assert.Equal(5, texture.height);
		// Pixel (0,0) keeps the source corner's black exactly, while pixel (1,2) is expected to
		// blend the corner with its neighbours to a red of 0.75.
		Assert.Equal(0.75f, texture.GetPixel(1, 2).r, 3);
		Assert.Equal(Color.black, texture.GetPixel(0, 0));
	}

	[Fact]
	public void ALayerWithItsOffsetsStaysUnderTheNext()
	{
		// For codes 1 to 6, a layer plus offsets of up to 0.15 must still stay below the next
		// layer's depth.
		for(int code = 1; code < 7; code++) Assert.True(DisplayDepthManager.GetElementDepth(code) + 0.15f < DisplayDepthManager.GetElementDepth(code + 1));
	}
}
