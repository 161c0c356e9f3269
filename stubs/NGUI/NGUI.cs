// Stand-in for NGUI (Tasharen's UI kit for Unity): the widgets the menu reads and writes and the
// messages it sends. Nothing is drawn: a widget holds what a player would see (text, sprite name,
// colour, checked state, slider value), and the user's clicks, presses and drags reach it as NGUI
// delivers them (OnClick, OnPress(bool), OnDrag(Vector2)).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;

	/// <summary>The printed text's size in line heights: its widest line (a glyph half a line wide) by its lines.</summary>
	public Vector2 relativeSize
	{
		get { string[] lines = text.Split('\n'); return new Vector2(System.Linq.Enumerable.Max(lines, l => l.Length) * 0.5f, lines.Length); }
	}
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;

	/// <summary>Sizes the sprite to its atlas pixels; there is no atlas here, so the size stays.</summary>
	public void MakePixelPerfect() { }
}

public class UIRoot : MonoBehaviour { }

/// <summary>A checkbox; with a radio root it is one option of the group under that root.</summary>
public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	public Transform radioButtonRoot;
	public OnStateChange onStateChange;
	bool isCheckedNow;

	/// <summary>A radio option is unchecked only by checking another option of its group.</summary>
	public bool isChecked
	{
		get { return isCheckedNow; }
		set { if (radioButtonRoot == null || value) Set(value); }
	}

	void Set(bool state)
	{
		if (isCheckedNow == state)
			return;
		if (radioButtonRoot != null && state)
			foreach (UICheckbox other in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				if (other != this && other.radioButtonRoot == radioButtonRoot)
					other.Set(false);
		isCheckedNow = state;
		if (onStateChange != null)
			onStateChange(state);
	}

	void OnClick()
	{
		if (enabled)
			isChecked = !isChecked;
	}
}

/// <summary>A slider from 0 to 1; a change sends functionName with the value to eventReceiver.</summary>
public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	float currentValue = 1f;

	public float sliderValue
	{
		get { return currentValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == currentValue)
				return;
			currentValue = v;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/// <summary>Lays its active children out in a row or column of cells when repositionNow is set.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Update()
	{
		if (!repositionNow)
			return;
		repositionNow = false;
		int index = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
				continue;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * index, 0f, child.localPosition.z)
				: new Vector3(0f, -cellHeight * index, child.localPosition.z);
			index++;
		}
	}
}

/// <summary>Sends functionName to target (itself when none) with this object, on a click, press or release.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress, OnRelease }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick()
	{
		if (trigger == Trigger.OnClick)
			Send();
	}

	void OnPress(bool isPressed)
	{
		if (isPressed ? trigger == Trigger.OnPress : trigger == Trigger.OnRelease)
			Send();
	}

	void Send()
	{
		if (!enabled || string.IsNullOrEmpty(functionName))
			return;
		(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>A click shows (or, with state false, hides) target: how the scene opened and closed its plain panels.</summary>
public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick()
	{
		if (target != null)
			target.SetActive(state);
	}
}
