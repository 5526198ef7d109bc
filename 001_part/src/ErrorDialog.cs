/*
 * Shows a message by setting the label, then activating the dialog.
 */
using UnityEngine;

public class ErrorDialog : MonoBehaviour
{
	public UILabel messageLabel;

	public void ShowError(string message)
	{
		messageLabel.text = message;
		gameObject.SetActive(true);
	}
}
