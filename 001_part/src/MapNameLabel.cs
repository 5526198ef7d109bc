/*
 * At start, shows the level name of the GameLevel-tagged object.
 */
using UnityEngine;

public class MapNameLabel : MonoBehaviour
{
	void Start () {
		GetComponent<UILabel>().text = GameObject.FindGameObjectWithTag("GameLevel").GetComponent<GameLevel>().levelName;
	}
}
