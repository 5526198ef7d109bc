/*
 * Shows the base64 data field, decoded as UTF-8 text, on the UILabel.
 */
using System;
using UnityEngine;

public class BackgroundLabel : MonoBehaviour
{
	public string data;

	private void Start()
	{
		byte[] bytes = Convert.FromBase64String(this.data);
		this.GetComponent<UILabel>().text = System.Text.Encoding.UTF8.GetString(bytes);
	}
}
