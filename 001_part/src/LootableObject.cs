using UnityEngine;

/// <summary>
/// Something that can be looted, with the items it holds.
/// </summary>
public class LootableObject : MonoBehaviour
{
	public LootCollection collection = new LootCollection();
}
