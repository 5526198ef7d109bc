using UnityEngine;

/// <summary>
/// Marks an item icon that can be dragged; lists that select on click disable it.
/// </summary>
public class DraggableItem : MonoBehaviour {
}
