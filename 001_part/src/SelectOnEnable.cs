/*
 * Makes the target the UI-selected object whenever this object is enabled.
 */
using UnityEngine;

public class SelectOnEnable : MonoBehaviour
{
	public GameObject target;

	void OnEnable()
	{
		UICamera.selectedObject = target;
	}
}
