using UnityEngine;

/// <summary>
/// Downloads the ad picture from url; texture is set once it has arrived.
/// </summary>
public class AdDownload : MonoBehaviour
{
	public string url;
	public Texture texture;

	private WWW download;

	void Start()
	{
		download = new WWW(url);
	}

	void Update()
	{
		if (texture == null && download != null && download.isDone && download.error == null)
		{
			texture = download.texture;
		}
	}
}
