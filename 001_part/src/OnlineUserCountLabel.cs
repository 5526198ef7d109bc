/*
 * Each time the label is enabled, it asks the master server for the count and uses "player" only
 * when the count is exactly one.
 */
using UnityEngine;

public class OnlineUserCountLabel : MonoBehaviour
{
	void OnEnable()
	{
		GameState.masterServer.GetLoggedInCharacterCount(delegate(int count){
			if (count == 1)
			{
				GetComponent<UILabel>().text = count.ToString() + " player online";
			}
			else
			{
				GetComponent<UILabel>().text = count.ToString() + " players online";
			}
		});
	}
}
