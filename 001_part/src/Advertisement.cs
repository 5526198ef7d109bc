/*
 * Polls the sibling AdDownload each frame and shows its texture on the UITexture.
 */
using UnityEngine;

public class Advertisement : MonoBehaviour
{
	private bool finished;
	
	void Update()
	{
		if (!this.finished)
		{
			if (this.GetComponent<AdDownload>().texture != null)
			{
				this.GetComponent<UITexture>().mainTexture = this.GetComponent<AdDownload>().texture;
				// Stops polling, so the texture is assigned only once.
				this.finished = true;
			}
		}
	}
}
