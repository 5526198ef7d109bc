/*
 * Opens the attached LootableObject's collection in the player's loot view and always reports
 * success.
 */
using UnityEngine;

public class LootableObjectInteractable : vp_Interactable {

	public override bool TryInteract(vp_FPPlayerEventHandler player) {
		player.GetComponent<LocalPlayer>().ShowLoot(GetComponent<LootableObject>().collection, gameObject);
		return true;
	}
}
