/*
 * Each click flips the linked input's aim request on or off.
 */
using UnityEngine;

public class AimButton : UIButton
{
	public vp_FPInput inputObject;

	public void OnClick()
	{
		inputObject.AimRequest = !inputObject.AimRequest;
	}
}
