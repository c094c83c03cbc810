/*
 * Holds one popup button's data: a localized label, an optional callback object and method name,
 * and a color.
 */
using UnityEngine;

public class PopupButton
{
    public PopupButton(LocalizationKey label, GameObject callbackObject = null, string callbackFunction = null, Color color = default(Color))
    {
        ButtonLabel = iLoc.T(label);
        // The method name is stored only together with an object; otherwise both stay null.
        if (callbackObject != null)
        {
            ButtonCallbackObject = callbackObject;
            ButtonCallback = callbackFunction;
        }
        ButtonColor = color;
    }

    public string ButtonLabel { get; set; }
    public Color ButtonColor { get; set; }
    public GameObject ButtonCallbackObject;
    public string ButtonCallback;
}
