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
		PlayerPrefs.DeleteAll();
		GameState.isArena = GameState.isSpectator = false;
		GameState.localPlayerInventory = new Inventory();
		GameState.localQuestState = new QuestState();
		GameState.currentMusic = null;
		GameState.DisconnectFromMasterServer();
	}

	// An object with the components, made active once their empty fields are filled.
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

	// Each empty inspector field gets an object of its own under the root, or what a parent holds;
	// game scripts and inputs start inactive, transforms are grids, labels are labels.
	static void Fill(Component c) {
		GameObject root = c.gameObject;
		while (root.transform.parent != null) root = root.transform.parent.gameObject;
		foreach (FieldInfo f in c.GetType().GetFields()) {
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (f.GetValue(c) != null || (t != typeof(GameObject) && !t.IsSubclassOf(typeof(Component)))) continue;
			Array values = Array.CreateInstance(t, f.FieldType.IsArray ? 8 : 1);
			for (int i = 0; i < values.Length; i++) {
				Component own = null;
				for (Transform p = c.transform; p != null && own == null && t != typeof(GameObject) && t != typeof(Transform); p = p.parent) own = p.GetComponent(t);
				bool active = t.Assembly == typeof(Component).Assembly && t != typeof(UIInput);
				own = own ?? (t == typeof(GameObject) ? Make<Transform>(f.Name, true, root, f.Name.EndsWith("Label") ? new[] { typeof(UILabel), typeof(TweenAlpha) } : new Type[0])
					: t == typeof(Transform) ? Make<UIGrid>(f.Name, true, root).transform
					: (Component)typeof(Scene).GetMethod("Make").MakeGenericMethod(t).Invoke(null, new object[] { f.Name, active, root, new Type[0] }));
				values.SetValue(t == typeof(GameObject) ? (object)own.gameObject : own, i);
			}
			f.SetValue(c, f.FieldType.IsArray ? values : values.GetValue(0));
		}
	}

	// The local player's object, with UFPS's components, its FPS camera and its HUD.
	public static LocalPlayer Player() {
		var go = new GameObject("Player") { tag = "Player" };
		go.SetActive(false);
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
