/*
 * Applies the settings through the dialog, then hides the dialog's object.
 */
using UnityEngine;

public class ApplySettingsButton : MonoBehaviour
{
	public SettingsDialog dialog;

	void OnClick()
	{
		this.dialog.Activate();
		this.dialog.gameObject.SetActive(false);
	}
}
