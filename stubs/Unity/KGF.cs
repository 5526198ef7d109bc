// Stand-in for the KGF map system: the minimap's fullscreen and static modes, and map icons with
// their visibility, tooltip and colour; nothing is drawn.
using UnityEngine;

public static class KGFAccessor
{
	public static T GetObject<T>() where T : Object
	{
		return (T)Object.FindObjectOfType(typeof(T));
	}
}

public class KGFMapSystem : MonoBehaviour
{
	private bool fullscreen;
	private bool modeStatic;

	public bool GetFullscreen() { return fullscreen; }
	public void SetFullscreen(bool value) { fullscreen = value; }
	public bool GetModeStatic() { return modeStatic; }
	public void SetModeStatic(bool value) { modeStatic = value; }
	// Nothing is drawn, so the map is never panned or clicked by itself.
	public void StopMapPanning() { }
	public void SetClickUsed() { }
}

public class KGFMapIcon : MonoBehaviour
{
	private bool visible = true;
	private string toolTip;
	private Color color = Color.white;

	public bool GetIsVisible() { return visible; }
	public void SetVisibility(bool value) { visible = value; }
	public string GetToolTipText() { return toolTip; }
	public void SetToolTipText(string text) { toolTip = text; }
	public Color GetColor() { return color; }
	public void SetColor(Color value) { color = value; }
}
