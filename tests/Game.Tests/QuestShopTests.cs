/*
 * Tests the client's quest, NPC dialog, shop, loot and inventory scripts without a master server
 * connection. Enter builds a fresh scene with the local player and three items: Gold, Fang with
 * sell value 25, and a bound Ring, with counts of 100 gold, 3 Fang and 1 Ring. Row gives a list
 * prefab the children its scripts look up, and Rows reads each grid row back as "name|details".
 * The static lp is reassigned by each Enter, so every test that uses it calls Enter first.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Kind = NPCQuestText.NPCQuestTextType;

// Quests, NPC texts, shops and loot, with the game-server stand-in.
public class QuestShopTests {
	/// <summary>
	/// Holds the player from the most recent Enter; before Enter it refers to a previous test's
	/// player.
	/// </summary>
	static LocalPlayer lp;

	// A list row as the prefabs hold it: an icon, two labels and a hidden selection.
	static void Row(GameObject prefab) {
		// The icon carries ItemHover and DraggableItem so hover and click messages sent to it
		// reach those scripts.
		Scene.Make<UISprite>("Icon", true, prefab, typeof(ItemHover), typeof(DraggableItem));
		Scene.Make<UILabel>("Name", true, prefab);
		Scene.Make<UILabel>("Details", true, prefab);
		Scene.Make<Transform>("Selection", false, prefab);
	}

	static void Enter() {
		Scene.New();
		lp = Scene.Player();
		var items = GameState.GetInventoryItemCollection().items;
		// Cleared so that only the three items below exist, whatever an earlier test added.
		items.Clear();
		items.Add(new Item { name = "Gold", itemType = Item.ItemType.Gold });
		items.Add(new Item { name = "Fang", itemDescription = "Rat Fang", coloredItemDescription = "[fff]Rat Fang", iconName = "fang", sellValue = 25 });
		items.Add(new Item { name = "Ring", bound = true });
		GameState.localPlayerInventory.SetCountForItem("Fang", 3);
		GameState.localPlayerInventory.SetCountForItem("Ring", 1);
		GameState.localPlayerInventory.SetCountForItem("Gold", 100);
	}

	/// <summary>
	/// Every text has the contents "Hello there.", which NpcTextsOpenShowEndAndAbort checks in the
	/// contents label.
	/// </summary>
	static NPCQuestText Text(Kind type, string target = null) {
		var t = Scene.Make<NPCQuestText>("Text");
		t.textType = type;
		t.targetName = target;
		t.text = "Hello there.";
		return t;
	}

	/// <summary>
	/// Rows follow child order, and each row must have Name and Details children with UILabels, as
	/// Row creates them.
	/// </summary>
	static string[] Rows(Transform grid) { return grid.Cast<Transform>().Select(r => r.Find("Name").GetComponent<UILabel>().text + "|" + r.Find("Details").GetComponent<UILabel>().text).ToArray(); }

	[Fact]
	public void QuestListSelectsAndActivates() {
		Enter();
		foreach (var l in new[] { lp.questName, lp.questText }) { l.gameObject.AddComponent<TweenScale>(); l.gameObject.AddComponent<TweenColor>(); }
		foreach (string q in new[] { "Q1", "Q2", "Q3" }) {
			var quest = new Quest { name = q, displayName = "Quest " + q };
			quest.objectives.Add(new Objective { name = "A", displayName = "Do " + q });
			GameState.GetQuestManager().quests.Add(quest);
			// Q3's state is "Z"; the list is expected to show only Q1 and Q2.
			GameState.localQuestState.SetQuestState(q, q == "Q3" ? "Z" : "A");
		}
		GameState.localQuestState.currentQuest = "Q1";
		GameState.localQuestState.currentQuestKillCount = 4;
		QuestScreen screen = lp.questListPanel;
		Row(screen.questItemPrefab);
		screen.ShowQuestScreen();
		Assert.Equal(new[] { "Quest Q1|Do Q1", "Quest Q2|Do Q2" }, Rows(screen.questGrid));
		Assert.True(screen.questGrid.GetChild(0).Find("Selection").gameObject.activeSelf);
		screen.HideQuestScreen();
		// Hiding the screen without changing the quest keeps the kill count of 4.
		Assert.Equal(4, GameState.localQuestState.currentQuestKillCount);
		screen.ShowQuestScreen();
		// Clicking Q2's details moves the selection off Q1. On hide, Q2 becomes current and the
		// HUD labels show its name and objective.
		screen.questGrid.GetChild(1).Find("Details").SendMessage("OnClick");
		Assert.False(screen.questGrid.GetChild(0).Find("Selection").gameObject.activeSelf);
		screen.HideQuestScreen();
		Assert.Equal("Q2", GameState.localQuestState.currentQuest);
		Assert.Equal(new[] { "Quest Q2", "Do Q2" }, new[] { lp.questName.text, lp.questText.text });
		Assert.False(lp.IsInMenu());
	}

	[Fact]
	public void NpcTextsOpenShowEndAndAbort() {
		Enter();
		GameState.GetQuestManager().quests.Add(new Quest { name = "Bears", displayName = "Bear Hunt" });
		var npc = Scene.Make<NPC>("Npc");
		npc.npcName = "Old Man";
		npc.transform.position = new Vector3(-1, 0, 10);
		var kinds = new[] { Kind.StartQuest, Kind.BuySellNext, Kind.Text };
		var dialogs = new[] { lp.newQuestText, lp.buySellQuestText, lp.normalQuestText };
		for (int i = 0; i < 3; i++) {
			QuestTextDialog d = dialogs[i];
			lp.OnQuestText(npc, Text(kinds[i], "Bears"));
			Assert.True(d.gameObject.activeSelf && lp.IsInMenu());
			// The quest name label shows the quest's display name only for StartQuest; the other
			// kinds show "Into the Unknown".
			Assert.Equal(new[] { "Old Man", "Hello there.", i == 0 ? "Bear Hunt" : "Into the Unknown" }, new[] { d.nameLabel.text, d.contentsLabel.text, d.questNameLabel.text });
			d.Abort();
		}
		QuestTextDialog dialog = lp.normalQuestText;
		var next = Scene.Make<QuestTextNextButton>("Next", true, dialog.gameObject);
		Scene.Make<QuestTextDeclineButton>("Decline", true, dialog.gameObject);
		dialog.itemLabel.gameObject.AddComponent<ItemHover>();
		dialog.itemIcon.gameObject.AddComponent<ItemHover>();
		var consume = Text(Kind.ConsumeItem, "Fang");
		consume.remote = true;
		consume.points = 5;
		consume.link = "http://example.invalid/tool";
		dialog.Begin(npc, consume);
		// A second Begin while the dialog is open does not replace it: the labels still show the
		// consume text's item, icon and points.
		dialog.Begin(npc, Text(Kind.StartQuest, "Nothing"));
		Assert.Equal(new[] { "Rat Fang", "fang", "5 Points" }, new[] { dialog.itemLabel.text, dialog.itemIcon.spriteName, dialog.pointLabel.text });
		Assert.True(dialog.downloadButton.gameObject.activeSelf);
		dialog.localCamera.Yaw = 350;
		Time.deltaTime = 0.1f;
		dialog.SendMessage("Update");
		// Starting from yaw 350 with a 0.1 s frame, the camera is expected to land between 350.5
		// and 360.
		Assert.InRange(dialog.localCamera.Yaw, 350.5f, 360);
		Scene.Frame("Update", new[] { KeyCode.Space }, next);
		// A destroyed Unity object converts to false, so this also checks that ending the dialog
		// destroyed the consume text; Fang drops from 3 to 2.
		Assert.False(dialog.gameObject.activeSelf || lp.IsInMenu() || consume);
		Assert.Equal(2, GameState.localPlayerInventory.GetCountForItem("Fang"));
		dialog.Begin(npc, Text(Kind.ConsumeItem, "Stone"));
		Assert.Equal("Unidentified Object", dialog.itemLabel.text);
		// Escape aborts the unknown-item text without consuming, so Fang stays at 2.
		Scene.Frame("Update", new[] { KeyCode.Escape }, next);
		Assert.Equal(2, GameState.localPlayerInventory.GetCountForItem("Fang"));
		lp.newQuestText.Begin(npc, Text(Kind.StartQuest, "Nothing"));
		// An unknown quest is shown as "A State of Invalidity", yet End still makes it the current
		// quest.
		Assert.Equal("A State of Invalidity", lp.newQuestText.questNameLabel.text);
		lp.newQuestText.End();
		Assert.Equal("Nothing", GameState.localQuestState.currentQuest);
		lp.newQuestText.Begin(npc, Text(Kind.SyncState, "Sync"));
		// SyncState texts do not open the dialog.
		Assert.False(lp.newQuestText.gameObject.activeSelf);
	}

	[Fact]
	public void ShopBuysAndSells() {
		Enter();
		var npc = Scene.Make<NPC>("Npc");
		QuestTextDialog dialog = lp.buySellQuestText;
		BuyScreen buy = dialog.buyScreen;
		SellScreen sell = dialog.sellScreen;
		Row(buy.itemPrefab);
		Row(sell.inventoryItemPrefab);
		dialog.Begin(npc, Text(Kind.BuySellNext));
		Scene.Frame("Update", new[] { KeyCode.B }, dialog);
		// The buy price shown is 50 gold, twice Fang's sell value of 25.
		Assert.Equal(new[] { "[fff]Rat Fang|50 gold" }, Rows(buy.itemGrid));
		// OnBuy before any selection changes nothing; after selecting, one buy takes gold from 100
		// to 50 and Fang from 3 to 4.
		buy.OnBuy();
		buy.itemGrid.GetChild(0).Find("Name").SendMessage("OnClick");
		buy.OnBuy();
		buy.SendMessage("Update");
		Assert.Equal("50 Gold", buy.goldLabel.text);
		Assert.Equal(4, GameState.localPlayerInventory.GetCountForItem("Fang"));
		buy.HideBuyScreen();
		dialog.Begin(npc, Text(Kind.BuySellNext));
		Scene.Frame("Update", new[] { KeyCode.S }, dialog);
		Assert.Equal(new[] { "[fff]Rat Fang|25 gold, 4 owned" }, Rows(sell.inventoryGrid));
		// OnSell1 with no selection leaves Fang at 4.
		sell.OnSell1();
		Assert.Equal(4, GameState.localPlayerInventory.GetCountForItem("Fang"));
		sell.inventoryGrid.GetChild(0).Find("Icon").SendMessage("OnClick");
		sell.OnSell1();
		// Trace: OnSell1 takes Fang from 4 to 3, then the Alpha2 frame sells 2 more, leaving 1.
		// Gold is 50 + 3 × 25 = 125.
		Scene.Frame("Update", new[] { KeyCode.Alpha2 }, sell);
		Assert.Equal(new[] { "[fff]Rat Fang|25 gold, 1 owned" }, Rows(sell.inventoryGrid));
		Assert.Equal("125 Gold", sell.goldLabel.text);
		sell.OnSell10();
		sell.SendMessage("Update");
		// Selling the last Fang removes its row once Update runs.
		Assert.Empty(Rows(sell.inventoryGrid));
		sell.HideInventory();
		Assert.False(lp.IsInMenu());
	}

	[Fact]
	public void LootInventoryHoverLinksAndRows() {
		Enter();
		Row(lp.lootScreen.lootItemPrefab);
		var events = lp.GetComponent<vp_FPPlayerEventHandler>();
		var chest = Scene.Make<BearChestInteractable>("Chest", true, null, typeof(LootableObject), typeof(BearChest));
		chest.GetComponent<LootableObject>().collection.items["Fang"] = 2;
		// Without the quest state, the chest refuses and shows the required-item message.
		Assert.False(chest.TryInteract(events));
		Assert.Equal("You do not have the required item to crack this chest.", chest.errorDialog.messageLabel.text);
		GameState.localQuestState.SetQuestState("BearQuest", "A");
		chest.GetComponent<LootableObject>().enabled = false;
		// With BearQuest at "A" and the LootableObject disabled, the chest opens and lists its
		// loot as "name|count".
		Assert.True(chest.TryInteract(events));
		Assert.Equal(new[] { "[fff]Rat Fang|2" }, Rows(lp.lootScreen.lootGrid));
		lp.lootScreen.HideLoot();
		Assert.True(Scene.Make<LootableObjectInteractable>("Box", true, null, typeof(LootableObject)).TryInteract(events));
		Assert.True(lp.lootScreen.gameObject.activeSelf);
		lp.lootScreen.HideLoot();
		InventoryScreen inv = lp.inventoryScreen;
		Row(inv.inventoryItemPrefab);
		Scene.Frame("Update", new[] { KeyCode.I }, lp);
		Assert.Contains("[fff]Rat Fang|3", Rows(inv.inventoryGrid));
		inv.inventoryGrid.GetChild(0).Find("Icon").SendMessage("OnHover", true);
		Assert.True(inv.itemInfoPanel.gameObject.activeSelf);
		// Hovering an item's icon shows the info panel with its sell value as "25 gold".
		Assert.Equal("25 gold", inv.itemInfoPanel.detailsLabel.text);
		Scene.Frame("Update", new[] { KeyCode.I }, lp);
		Assert.False(inv.gameObject.activeSelf || lp.IsInMenu());
		var link = Scene.Make<DownloadButton>("Download");
		link.link = "http://example.invalid/file";
		link.SendMessage("OnClick");
		Assert.Equal(link.link, Application.openedURL);
		var dialog = Scene.Make<CharacterSelectDialog>("Characters");
		Row(dialog.gameObject);
		var select = Scene.Make<SelectCharacterListItem>("Row", true, dialog.gameObject);
		select.item = dialog.gameObject;
		// Clicking the list item activates the Selection child of its item.
		select.SendMessage("OnClick");
		Assert.True(dialog.transform.Find("Selection").gameObject.activeSelf);
	}

	[Fact]
	public void QuestMarkerFollowsCurrentQuestAndState() {
		Scene.New();
		var marker = Scene.Make<QuestMarker>("Marker");
		marker.icon.AddComponent<KGFMapIcon>();
		marker.requiredQuest = "Rats";
		marker.requiredState = "B";
		GameState.localQuestState.currentQuest = "Rats";
		foreach (string state in new[] { "A", "B", "C" }) {
			GameState.localQuestState.SetQuestState("Rats", state);
			marker.SendMessage("Update");
			// The icon is visible only while the current quest matches and its state equals "B".
			Assert.Equal(state == "B", marker.icon.GetComponent<KGFMapIcon>().GetIsVisible());
		}
		GameState.localQuestState.SetQuestState("Rats", "B");
		GameState.localQuestState.currentQuest = "Bears";
		marker.SendMessage("Update");
		// A matching state on a quest that is not current still hides the icon.
		Assert.False(marker.icon.GetComponent<KGFMapIcon>().GetIsVisible());
	}
}
