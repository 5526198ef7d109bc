// Stand-in for the UFPS plug-in: the player's input, camera, weapons and interaction components,
// and the player event handler, which calls the handlers of registered objects by their names
// (OnStart_Reload, CanStart_SetWeapon, OnAttempt_DepleteAmmo, OnMessage_HUDInteractEnable, ...).
using System.Collections.Generic;
using UnityEngine;

public class vp_FPInput : MonoBehaviour
{
	public bool AimRequest;
	public bool AllowGameplayInput = true;
	public bool ForceCursor;
}

public class vp_FPCamera : MonoBehaviour
{
	public float Yaw;
	public float Pitch;
}

public class vp_FPController : MonoBehaviour { }

public class vp_FootstepManager : MonoBehaviour { }

public class vp_SimpleCrosshair : MonoBehaviour { }

public class vp_FPInteractManager : MonoBehaviour { }

// Weapon 0 is no weapon; weapon i is weapons[i - 1].
public class vp_FPWeaponHandler : MonoBehaviour
{
	public List<string> weapons = new List<string>();

	public string GetWeaponNameForID(int id)
	{
		return id >= 1 && id <= weapons.Count ? weapons[id - 1] : null;
	}
}

// Shown at full strength when shot.
public class vp_MuzzleFlash : MonoBehaviour
{
	public float alpha;

	public void Shoot() { alpha = 1; }
}

public class vp_Interactable : MonoBehaviour
{
	public string InteractText = string.Empty;

	public virtual bool TryInteract(vp_FPPlayerEventHandler player) { return false; }
}

// One named event of the handler; it calls prefix + name on each registered object.
public class vp_Event
{
	protected string name;
	protected List<object> targets;

	public vp_Event(string n, List<object> t) { name = n; targets = t; }

	// False when any handler answers false.
	protected bool Call(string prefix, object arg)
	{
		bool ok = true;
		foreach (object target in targets.ToArray())
		{
			object result = Object.Call(target, prefix + name, arg);
			if (result is bool && !(bool)result) ok = false;
		}
		return ok;
	}
}

public class vp_Message : vp_Event
{
	public vp_Message(string n, List<object> t) : base(n, t) { }
	public void Send(object arg = null) { Call("OnMessage_", arg); }
}

public class vp_Attempt : vp_Event
{
	public vp_Attempt(string n, List<object> t) : base(n, t) { }
	public bool Try(object arg = null) { return Call("OnAttempt_", arg); }
}

// Starts when every CanStart_ handler (and its start attempt, if any) agrees; runs until stopped.
public class vp_Activity : vp_Event
{
	public object Argument;
	public bool Active;
	private vp_Attempt startAttempt;

	public vp_Activity(string n, List<object> t, vp_Attempt attempt = null) : base(n, t) { startAttempt = attempt; }

	public bool TryStart(object arg = null)
	{
		if (Active) return false;
		Argument = arg;
		if (!Call("CanStart_", arg)) return false;
		if (startAttempt != null && !startAttempt.Try()) return false;
		Active = true;
		Call("OnStart_", arg);
		return true;
	}

	public void Stop()
	{
		if (!Active) return;
		Active = false;
		Call("OnStop_", null);
	}
}

public class vp_FPPlayerEventHandler : MonoBehaviour
{
	private List<object> targets = new List<object>();
	private HashSet<string> states = new HashSet<string>();
	private float reloadTimeLeft;

	public vp_Attempt DepleteAmmo, RemoveClip, SetWeaponByName;
	public vp_Activity Reload, SetWeapon, Zoom;
	public vp_Message HUDInteractEnable, HUDInteractDisable;

	public vp_FPPlayerEventHandler()
	{
		DepleteAmmo = new vp_Attempt("DepleteAmmo", targets);
		RemoveClip = new vp_Attempt("RemoveClip", targets);
		SetWeaponByName = new vp_Attempt("SetWeaponByName", targets);
		Reload = new vp_Activity("Reload", targets, RemoveClip);
		SetWeapon = new vp_Activity("SetWeapon", targets);
		Zoom = new vp_Activity("Zoom", targets);
		HUDInteractEnable = new vp_Message("HUDInteractEnable", targets);
		HUDInteractDisable = new vp_Message("HUDInteractDisable", targets);
		targets.Add(this);
	}

	public void Register(object target) { if (!targets.Contains(target)) targets.Add(target); }

	public void Unregister(object target) { targets.Remove(target); }

	public void SetState(string state, bool enabled, bool recursive, bool includeDisabled)
	{
		if (enabled) states.Add(state); else states.Remove(state);
	}

	public bool IsStateEnabled(string state) { return states.Contains(state); }

	// The weapon handler's part: a weapon by name is set by its ID, "" being weapon 0.
	bool OnAttempt_SetWeaponByName(string weaponName)
	{
		vp_FPWeaponHandler weapons = GetComponent<vp_FPWeaponHandler>();
		int id = weaponName == string.Empty ? 0 : weapons.weapons.IndexOf(weaponName) + 1;
		return (id > 0 || weaponName == string.Empty) && SetWeapon.TryStart(id);
	}

	void OnStart_SetWeapon()
	{
		SetWeapon.Stop();
	}

	// The weapon reloader's part: a reload ends by itself once its time, one second, has passed.
	void OnStart_Reload()
	{
		reloadTimeLeft = 1;
	}

	void Update()
	{
		reloadTimeLeft -= Time.deltaTime;
		if (Reload.Active && reloadTimeLeft <= 0) Reload.Stop();
	}
}
