/*
 * Runs the NPC conversation dialog for one NPCQuestText at a time. Begin fills the labels, item
 * row, answer field, download button and points from the text, then enters menu mode. While a text
 * is open, Update turns the camera toward the NPC, and the B and S keys open the NPC's buy or sell
 * screens. End reports completion to the NPC, submits a web-flag answer and destroys remote texts,
 * while Abort only closes the dialog; both clear the stored NPC and text and leave menu mode.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class QuestTextDialog : MonoBehaviour
{
	public UILabel        nameLabel;
	public UILabel        contentsLabel;
	public UILabel        questNameLabel;
	public UILabel        itemLabel;
	public UIInput		  answer;
	public UISprite       itemBackground;
	public UISprite       itemIcon;
	public LocalPlayer    player;
	public vp_FPCamera    localCamera;
	public GameObject     itemInfoPanel;
	public BuyScreen      buyScreen;
	public SellScreen     sellScreen;
	public ErrorDialog    errorDialog;
	public GameObject	  submitButton;
	public DownloadButton downloadButton;
	public UILabel pointLabel;

	/// <summary>
	/// The NPC and text currently shown. A non-null text means a dialog is open, and Begin then
	/// ignores further calls.
	/// </summary>
	private NPC text_npc;
	private NPCQuestText text;

	void Update()
	{
		if (player != null && localCamera != null && text_npc != null)
		{
			// The target point is the NPC position raised by 1.6 units, taken relative to the
			// camera. FromToRotation from +Z gives the Euler yaw and pitch that would face it.
			Vector3 relativePos = text_npc.transform.position - localCamera.transform.position + new Vector3(0, 1.6f, 0);
			Vector3 newAngle = Quaternion.FromToRotation(new Vector3(0, 0, 1), relativePos.normalized).eulerAngles;

			float yaw = newAngle.y - localCamera.Yaw;
			float pitch = newAngle.x - localCamera.Pitch;

			// The differences are wrapped into -180..180 so the camera turns the short way. For
			// example, a target yaw of 350 with a camera yaw of 10 gives 340, which wraps to -20.
			if (yaw < -180)
			{
				yaw += 360;
			}
			if (yaw > 180)
			{
				yaw -= 360;
			}
			if (pitch < -180)
			{
				pitch += 360;
			}
			if (pitch > 180)
			{
				pitch -= 360;
			}

			// Each frame moves the camera by six times the remaining gap per second, an easing
			// approach. At 60 fps, a 20-degree gap shrinks by 2 degrees this frame.
			localCamera.Yaw += (yaw * 6.0f) * Time.deltaTime;
			localCamera.Pitch += (pitch * 6.0f) * Time.deltaTime;
		}

		// Key handling
		if (gameObject.activeSelf && Input.GetKeyDown(KeyCode.B))
		{
			// B and S work only while the dialog is active, and OnBuy and OnSell further require
			// an open BuySellNext text.
			OnBuy();
		}
		if (gameObject.activeSelf && Input.GetKeyDown(KeyCode.S))
		{
			OnSell();
		}
	}

	public void Begin(NPC character, NPCQuestText questText, bool solved = false)
	{
		// A Begin call while a text is open is ignored, so a second NPC cannot replace the current
		// conversation.
		if (this.text != null)
		{
			return;
		}

		// Immediately finish if we're synced
		if (questText.textType == NPCQuestText.NPCQuestTextType.SyncState)
		{
			// SyncState texts complete without showing the dialog or storing the NPC and text.
			character.OnQuestTextComplete(LocalPlayerEvents.instance.GetComponent<Player>(), questText);
			return;
		}

		this.text_npc = character;
		this.text = questText;

		// Name (name of NPC)
		this.nameLabel.text = this.text_npc.npcName;

		this.contentsLabel.text = this.text.text;

		// Quest Name
		if (this.questNameLabel != null)
		{
			// The title comes from the target quest for StartQuest texts and from targetName
			// itself for WebFlag texts. Other text types, and StartQuest texts whose quest is
			// unknown, get a fixed placeholder.
			if (this.text.textType == NPCQuestText.NPCQuestTextType.StartQuest)
			{
				// Received Quest Text for Quest:
				Quest targetQuest = GameState.GetQuestManager().GetQuestByName(this.text.targetName);
				if (targetQuest == null)
				{
					this.questNameLabel.text = "A State of Invalidity";
				}
				else
				{
					this.questNameLabel.text = targetQuest.displayName;
				}
			}
			else if (this.text.textType == NPCQuestText.NPCQuestTextType.WebFlag)
			{
				this.questNameLabel.text = this.text.targetName;
			}
			else
			{
				this.questNameLabel.text = "Into the Unknown";
			}
		}

		// Item
		if (this.itemBackground != null && this.itemLabel != null && this.itemIcon != null)
		{
			// Only ConsumeItem texts show the item row, with targetName naming the item. Unknown
			// items fall back to placeholder text and the Checkmark sprite, but both hover
			// components get the name either way.
			if (questText.textType == NPCQuestText.NPCQuestTextType.ConsumeItem)
			{
				this.itemBackground.gameObject.SetActive(true);
				this.itemLabel.gameObject.SetActive(true);
				this.itemIcon.gameObject.SetActive(true);
				
				Item itemObj = GameState.GetInventoryItemCollection().GetItemByName(questText.targetName);
				if (itemObj != null)
				{
					this.itemLabel.text = itemObj.itemDescription;
					this.itemIcon.spriteName = itemObj.iconName;
				}
				else
				{
					this.itemLabel.text = "Unidentified Object";
					this.itemIcon.spriteName = "Checkmark";
				}
				
				this.itemLabel.GetComponent<ItemHover>().itemName = questText.targetName;
				this.itemIcon.GetComponent<ItemHover>().itemName = questText.targetName;
			}
			else
			{
				this.itemBackground.gameObject.SetActive(false);
				this.itemLabel.gameObject.SetActive(false);
				this.itemIcon.gameObject.SetActive(false);
			}
		}

		if (this.answer != null)
		{
			// The answer is cleared on every open. A solved text hides the input and the submit
			// button and appends a note to the contents.
			this.answer.text = string.Empty;

			if (solved)
			{
				this.answer.gameObject.SetActive(false);
				this.submitButton.SetActive(false);
				this.contentsLabel.text = this.text.text + "\n\n" + "[8080ff]Already solved!";
			}
			else
			{
				this.answer.gameObject.SetActive(true);
				this.submitButton.SetActive(true);
			}
		}

		if (this.downloadButton != null)
		{
			// The download button appears only when the link is non-null and non-empty.
			if (this.text.link != null && this.text.link != string.Empty)
			{
				this.downloadButton.link = this.text.link;
				this.downloadButton.gameObject.SetActive(true);
			}
			else
			{
				this.downloadButton.gameObject.SetActive(false);
			}
		}

		if (this.pointLabel != null)
		{
			this.pointLabel.text = this.text.points.ToString() + " Points";
		}

		// EnterMenu here pairs with the ExitMenu in End or Abort.
		player.EnterMenu();

		gameObject.SetActive(true);
	}

	public void End()
	{
		// Save off our NPC/Text objects
		NPC cachedNPC = text_npc;
		NPCQuestText cachedText = text;
		// The answer is read now, because a Begin called from OnQuestTextComplete clears the field.
		string cachedAnswer = (this.answer != null) ? this.answer.text : null;

		// Clear out local variables
		text_npc = null;
		// The fields are cleared before OnQuestTextComplete so the NPC can start its next text
		// through Begin, which would otherwise return early.
		text = null;

		// Hide our dialog
		gameObject.SetActive(false);

		// Hide our Item panel (maybe not open?)
		itemInfoPanel.SetActive(false);

		// Notify NPC object that we're done
		cachedNPC.OnQuestTextComplete(LocalPlayerEvents.instance.GetComponent<Player>(), cachedText);

		// Submit web flag (if we're a web flag)
		if (cachedText.textType == NPCQuestText.NPCQuestTextType.WebFlag)
		{
			// The master server's reply message is shown in the error dialog whether or not the
			// flag was accepted.
			GameState.masterServer.SubmitFlag(cachedText.targetName, cachedAnswer, delegate(bool ok, string message) {
				this.errorDialog.ShowError(message);
			});
		}

		// Destroy Quest Text object if we loaded it remotely
		if (cachedText.IsRemote())
		{
			// A remote text's GameObject is destroyed only after the NPC callback and the flag
			// submission have read it.
			Destroy(cachedText.gameObject);
		}

		player.ExitMenu();
	}
	
	/// <summary>
	/// Closes without notifying the NPC, submitting anything or destroying a remote text.
	/// </summary>
	public void Abort()
	{
		// Clear out local variables
		text_npc = null;
		text = null;

		// Hide our dialog
		gameObject.SetActive(false);

		// Hide our Item panel (maybe not open?)
		itemInfoPanel.SetActive(false);

		player.ExitMenu();
	}
	
	public void OnBuy()
	{
		if (text == null)
		{
			return;
		}
		
		if (text.textType != NPCQuestText.NPCQuestTextType.BuySellNext)
		{
			return;
		}

		if (buyScreen == null)
		{
			return;
		}

		// The NPC is copied to a local because the callback can run after Abort below has cleared
		// text_npc.
		NPC currentNPC = this.text_npc;

		this.text_npc.GetBuyList(delegate(Dictionary<string, int> items) {
			buyScreen.ShowBuyScreen(currentNPC, items);
		});

		// The dialog closes immediately, and the buy screen opens later, when the NPC's buy list
		// arrives.
		Abort();
	}

	public void OnSell()
	{
		if (text == null)
		{
			return;
		}
		
		if (text.textType != NPCQuestText.NPCQuestTextType.BuySellNext)
		{
			return;
		}
		
		if (sellScreen == null)
		{
			return;
		}

		// The sell screen opens synchronously with the current NPC before this dialog is reset.
		this.sellScreen.ShowSellScreen(this.text_npc);

		Abort();
	}
}
