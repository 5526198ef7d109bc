/*
 * Collects a product key while the player is held in menu mode with gameplay input off. On accept,
 * the key is checked locally first and only then registered with the master server. A successful
 * registration is passed on to the game server, and either failure is shown in the error dialog.
 */
using UnityEngine;

public class ProductKeyDialog : MonoBehaviour
{
	public ErrorDialog errorDialog;
	public UIInput productKey;

	public void Show()
	{
		gameObject.SetActive(true);

        // Entering the menu and blocking input here pairs with the restore in OnAccept and
        // OnCancel.
        LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().EnterMenu();
        LocalPlayerEvents.localPlayer.GetComponent<vp_FPInput>().AllowGameplayInput = false;
	}

	void OnAccept()
	{
		int version;
		
		if (ProductKeyVerifier.VerifyKey(productKey.text, ProductKeyVerifier.ProductType.KnightsGuild, out version))
		{
			GameState.masterServer.RegisterProductKey(ProductKeyVerifier.ProductType.KnightsGuild, productKey.text, delegate(bool ok){
				if (ok)
				{
					GameState.gameServer.ValidateProductRegistration(ProductKeyVerifier.ProductType.KnightsGuild);
				}
				else
				{
					errorDialog.ShowError("Product key already in use.");
				}
			});
		}
		else
		{
			errorDialog.ShowError("Invalid product key.");
		}

		// The dialog closes and input returns right away, without waiting for the server; the
		// registration result arrives later through the callback above.
		gameObject.SetActive(false);

        LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().ExitMenu();
        LocalPlayerEvents.localPlayer.GetComponent<vp_FPInput>().AllowGameplayInput = true;
	}

	void OnCancel()
	{
		gameObject.SetActive(false);

        LocalPlayerEvents.localPlayer.GetComponent<LocalPlayer>().ExitMenu();
        LocalPlayerEvents.localPlayer.GetComponent<vp_FPInput>().AllowGameplayInput = true;
	}
}
