using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Test helper: builds objects as a scene would hold them and plays Unity's part.
public static class Scene {
	// A fresh scene: the last one's objects destroyed, the device and the game's state reset.
	public static void New() {
		foreach (Transform t in Object.FindObjectsOfType(typeof(Transform)))
			if (t.parent == null) Object.Destroy(t.gameObject);
		Input.keysDown.Clear();
		Input.keysUp.Clear();
		PlayerPrefs.DeleteAll();
		GameState.isArena = GameState.isSpectator = false;
		GameState.localPlayerInventory = new Inventory();
		GameState.localQuestState = new QuestState();
		GameState.currentMusic = null;
		GameState.DisconnectFromMasterServer();
	}

	// An object holding a component of each type; the object is active once its fields are set.
	public static T Make<T>(string name = "Object", bool active = true, GameObject parent = null, params Type[] others) where T : Component {
		var go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.parent = parent.transform;
		foreach (Type t in others) Add(go, t);
		T c = typeof(T) == typeof(Transform) ? (T)(object)go.transform : (T)Add(go, typeof(T));
		Fill(c);
		go.SetActive(active);
		return c;
	}

	static Component Add(GameObject go, Type t) {
		return (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(t).Invoke(go, null);
	}

	// Gives each empty inspector field an object of its own, as a scene would; a component that the
	// object or a parent holds is used as it is. Game scripts and inputs start inactive, grids get a UIGrid.
	static void Fill(Component c) {
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (f.GetValue(c) != null && !(f.GetValue(c) is Array && ((Array)f.GetValue(c)).Length == 0)) continue;
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) continue;
			Array values = Array.CreateInstance(t, f.FieldType.IsArray ? 8 : 1);
			for (int i = 0; i < values.Length; i++) {
				Component own = null;
				for (Transform p = c.transform; p != null && own == null && t != typeof(GameObject); p = p.parent) own = p.GetComponent(t);
				if (own != null) { values.SetValue(own, i); continue; }
				bool active = t.Assembly != typeof(Scene).Assembly && t.Assembly != typeof(LocalPlayer).Assembly && t != typeof(UIInput);
				Component made = t == typeof(GameObject) ? Make<Transform>(f.Name, true, c.gameObject)
					: t == typeof(Transform) ? Make<UIGrid>(f.Name, true, c.gameObject).transform
					: (Component)typeof(Scene).GetMethod("Make").MakeGenericMethod(t).Invoke(null, new object[] { f.Name, active, c.gameObject, new Type[0] });
				values.SetValue(t == typeof(GameObject) ? (object)made.gameObject : made, i);
			}
			f.SetValue(c, f.FieldType.IsArray ? values : values.GetValue(0));
		}
	}

	// The local player's object, with UFPS's components, its FPS camera and its HUD.
	public static LocalPlayer Player() {
		var go = new GameObject("Player");
		go.SetActive(false);
		go.tag = "Player";
		foreach (Type t in new[] { typeof(Player), typeof(CharacterController), typeof(vp_FPPlayerEventHandler), typeof(vp_FPController), typeof(vp_FPInput),
			typeof(vp_FootstepManager), typeof(vp_SimpleCrosshair), typeof(vp_FPInteractManager), typeof(vp_FPWeaponHandler) }) Add(go, t);
		Make<vp_FPCamera>("FPSCamera", true, go);
		var lp = (LocalPlayer)Add(go, typeof(LocalPlayer));
		Fill(lp);
		go.SetActive(true);
		return lp;
	}

	// One frame: the keys that went down, then the message to each object.
	public static void Frame(string message, KeyCode[] down, params Component[] to) {
		Input.keysDown.UnionWith(down);
		foreach (Component c in to) c.SendMessage(message);
		Input.keysDown.Clear();
	}
}
