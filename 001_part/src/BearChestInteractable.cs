/*
 * Opens the chest only when the local player has the "BearQuest" quest; otherwise it shows an
 * error and fails. Enabled loot opens the loot view, and otherwise BearChest handles the
 * interaction.
 */
using UnityEngine;

public class BearChestInteractable : vp_Interactable {

    public ErrorDialog errorDialog; //Used to tell the player that the bear quest is missing.

    public override bool TryInteract(vp_FPPlayerEventHandler player) {
        if (!LocalPlayerEvents.localPlayer.questState.HasQuest("BearQuest")) {
            errorDialog.ShowError("You do not have the required item to crack this chest.");
            return false;
        }

        // The quest check uses the static local player, not the player argument.
        if (GetComponent<LootableObject>().enabled)
            player.GetComponent<LocalPlayer>().ShowLoot(GetComponent<LootableObject>().collection, gameObject);
        else
            GetComponent<BearChest>().Interact(LocalPlayerEvents.localPlayer);

        return true;
    }
}
