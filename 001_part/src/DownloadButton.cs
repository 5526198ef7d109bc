/*
 * A click opens link with Application.OpenURL, usually in a browser.
 */
using UnityEngine;

public class DownloadButton : MonoBehaviour
{
	public string link;

	void OnClick()
	{
		Application.OpenURL(link);
	}
}
