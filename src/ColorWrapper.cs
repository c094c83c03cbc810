/*
 * Sets a color on the object's UIWidget, falling back to a UISprite, and remembers it. GetColor
 * returns that remembered value, which is the default Color until SetColor runs.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class ColorWrapper : MonoBehaviour
{
	UIWidget _widget;
	Color      _color;

	void Awake()
	{
		_widget = GetComponent <UIWidget>();
	}

	public void SetColor(Color color)
	{
		_color = color;
		if (_widget != null)
		{
			_widget.color = color;
		}
		else
		{
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null)
			{
				sprite.color = color;
			}
			else
			{
				Logger.Error("No widget or sprite to color in ColorWrapper.cs");
			}
		}
	}
	
	public Color GetColor()
	{
		return _color;
	}
}
