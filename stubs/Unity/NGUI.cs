// Stand-in for the NGUI plug-in: labels, inputs, sprites, grids, the UI camera's selection and
// tweens, holding their values; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
	public int maxLineCount;
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIButton : MonoBehaviour { }

public class UIToggle : MonoBehaviour
{
	public bool value;
}

// Sends OnInputChanged to its object when the text changes.
public class UIInput : MonoBehaviour
{
	private string inputText = string.Empty;

	public string text
	{
		get { return inputText; }
		set
		{
			if (value == inputText) return;
			inputText = value;
			SendMessage("OnInputChanged");
		}
	}
}

// Lays out its children in a column, in name order, when asked to.
public class UIGrid : MonoBehaviour
{
	public bool repositionNow;
	public float cellHeight = 50;

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		var children = new List<Transform>();
		foreach (Transform child in transform)
			children.Add(child);
		children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < children.Count; i++)
			children[i].localPosition = new Vector3(0, -i * cellHeight, 0);
	}
}

public class UICamera : MonoBehaviour
{
	public static GameObject selectedObject;
}

// A tween: nothing is animated here, so Reset, which starts it again, has nothing to undo.
public class UITweener : MonoBehaviour
{
	public void Reset() { }
}

public class TweenAlpha : UITweener { }

public class TweenScale : UITweener { }

public class TweenColor : UITweener { }
