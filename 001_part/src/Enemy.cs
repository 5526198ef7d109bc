/*
 * Holds an enemy's name and its health, which starts at 100.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
	public string enemyName;
	public int health = 100;
}
