using UnityEngine;

/// <summary>
/// Marks a place where players enter the level.
/// </summary>
public class Entrance : MonoBehaviour {
}
