// Stand-in for NGUI (Tasharen's UI kit): widgets (UIWidget, UILabel, UISprite, UITexture) as value holders,
// UIAtlas/UIFont/UIPanel/UIRoot/UIScrollView holders, click delivery (UIButtonMessage) reacting to the
// "OnClick" message, the UIButton marker, UIInput, UICamera.mainCamera, UIGrid layout and UICenterOnChild centring.
using System.Collections.Generic;
using UnityEngine;

public class BetterList<T> : IEnumerable<T>
{
    public T[] buffer = new T[0];
    public int size;
    public void Add(T item)
    {
        if (size == buffer.Length) System.Array.Resize(ref buffer, size == 0 ? 8 : size * 2);
        buffer[size++] = item;
    }
    public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; i++) yield return buffer[i]; }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
}

public class UIWidget : MonoBehaviour
{
    public class AnchorPoint { public Transform target; }

    public Color color = Color.white;
    public int width = 100, height = 100, depth;
    public AnchorPoint topAnchor = new AnchorPoint();

    public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }

    // Anchors the widget to a Transform or GameObject (null removes the anchor); the layout itself is not simulated.
    public void SetAnchor(Object target)
    {
        GameObject go = target as GameObject;
        topAnchor = new AnchorPoint { target = go != null ? go.transform : target as Transform };
    }
    public void UpdateAnchors() { }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISpriteData
{
    public string name;
    public UISpriteData(string name) { this.name = name; }
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    public UISpriteData GetSprite(string name) { return spriteList.Find(s => s.name == name); }
    public BetterList<string> GetListOfSprites()
    {
        var list = new BetterList<string>();
        foreach (var s in spriteList) list.Add(s.name);
        return list;
    }
}

public class UISprite : UIWidget
{
    public string spriteName;
    public UIAtlas atlas;
    public float fillAmount = 1f;
    public void MakePixelPerfect() { }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIFont : MonoBehaviour
{
    public UIFont replacement;
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
    public int depth;
    public Vector2 clipOffset;
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 640;
    public int activeHeight { get { return manualHeight; } }
}

public class UIScrollView : MonoBehaviour
{
    public Vector2 dragAmount;
    public void SetDragAmount(float x, float y, bool updateScrollbars) { dragAmount = new Vector2(x, y); }
}

public class UICamera : MonoBehaviour
{
    // The camera that draws the UI: the first UICamera's Camera, else the first Camera in the scene.
    public static Camera mainCamera
    {
        get
        {
            UICamera ui = Object.FindObjectOfType<UICamera>();
            Camera cam = ui != null ? ui.GetComponent<Camera>() : null;
            return cam != null ? cam : Object.FindObjectOfType<Camera>();
        }
    }
}

public class UIButtonScale : MonoBehaviour { }

public class UIButton : MonoBehaviour { }

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;
    public bool includeChildren;

    void OnClick() { if (enabled) Send(); }

    void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        GameObject t = target != null ? target : gameObject;
        if (!includeChildren) { t.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver); return; }
        foreach (Transform c in t.GetComponentsInChildren<Transform>(true))
            c.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
    string mValue;

    // The typed text; until something is typed it is the text its label shows.
    public string value
    {
        get { if (mValue != null) return mValue; UILabel l = Label(); return l != null ? l.text : ""; }
        set { mValue = value ?? ""; UILabel l = Label(); if (l != null) l.text = mValue; }
    }

    UILabel Label() { return label != null ? label : GetComponentInChildren<UILabel>(true); }
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f, cellHeight = 200f;
    public bool hideInactive = true;

    // Places the children on a grid of cells, line by line (maxPerLine 0 = one line).
    public void Reposition()
    {
        int x = 0, y = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (hideInactive && !t.gameObject.activeSelf) continue;
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; y++; }
        }
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);
    public OnCenterCallback onCenter;
    GameObject mCentered;

    // The centred child; before any centring, the active child nearest the panel's centre.
    public GameObject centeredObject
    {
        get
        {
            if (mCentered != null) return mCentered;
            GameObject best = null;
            float bestDist = float.MaxValue;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform c = transform.GetChild(i);
                if (!c.gameObject.activeSelf) continue;
                float d = OffsetFromCentre(c).sqrMagnitude;
                if (d < bestDist) { bestDist = d; best = c.gameObject; }
            }
            return best;
        }
    }

    // The scrolled panel: the one of the enclosing scroll view, else the nearest panel above.
    UIPanel Panel()
    {
        UIScrollView sv = GetComponentInParent<UIScrollView>();
        UIPanel p = sv != null ? sv.GetComponent<UIPanel>() : null;
        return p != null ? p : GetComponentInParent<UIPanel>();
    }

    Vector3 OffsetFromCentre(Transform t)
    {
        UIPanel p = Panel();
        if (p == null) return t.localPosition;
        Vector3 v = p.transform.InverseTransformPoint(t.position);
        return new Vector3(v.x - p.clipOffset.x, v.y - p.clipOffset.y, 0f);
    }

    // Scrolls the panel (moves it and shifts its clip offset back) so that the target sits at its centre.
    public void CenterOn(Transform target)
    {
        mCentered = target != null ? target.gameObject : null;
        UIPanel p = Panel();
        if (target != null && p != null)
        {
            Vector3 d = OffsetFromCentre(target);
            p.transform.localPosition = p.transform.localPosition - d;
            p.clipOffset = new Vector2(p.clipOffset.x + d.x, p.clipOffset.y + d.y);
        }
        if (onCenter != null) onCenter(mCentered);
    }
}

public class UICenterOnClick : MonoBehaviour
{
    void OnClick() { UICenterOnChild c = GetComponentInParent<UICenterOnChild>(); if (c != null) c.CenterOn(transform); }
}
