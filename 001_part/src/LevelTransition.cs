/*
 * Holds a description text for a level transition.
 */
using UnityEngine;

public class LevelTransition : MonoBehaviour
{
	public string levelDescription;
}
