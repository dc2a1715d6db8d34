// Stand-ins for the NGUI toolkit's helpers and events: NGUITools, UICamera's click, event
// listeners, buttons, event delegates, the popup list and Localization. Written for this project;
// not NGUI's code.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state)
    {
        go.SetActive(state);
    }

    public static void SetActive(GameObject go, bool state, bool compatibilityMode)
    {
        go.SetActive(state);
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    public static void Destroy(UnityEngine.Object obj)
    {
        if (obj is GameObject)
            ((GameObject)obj).transform.parent = null;
        UnityEngine.Object.Destroy(obj);
    }

    /// <summary>
    /// Instantiates the prefab under the parent, at its origin.
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        return go;
    }
}

public static class UICamera
{
    /// <summary>
    /// A click on an active object: OnPress(true), OnPress(false), then OnClick.
    /// </summary>
    public static void Click(GameObject go)
    {
        go.SendMessage("OnPress", true);
        go.SendMessage("OnPress", false);
        go.SendMessage("OnClick");
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void BoolDelegate(GameObject go, bool state);

    public BoolDelegate onPress;

    void OnPress(bool isPressed)
    {
        if (onPress != null)
            onPress(gameObject, isPressed);
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
            listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        EventDelegate.Execute(onClick);
    }
}

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public static void Add(List<EventDelegate> list, Callback callback)
    {
        list.Add(new EventDelegate(callback));
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate del in list.ToArray())
            del.mCallback();
    }
}

public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    string mSelectedItem;

    /// <summary>
    /// A new selection runs onChange with current set to this list.
    /// </summary>
    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value)
                return;
            mSelectedItem = value;
            current = this;
            EventDelegate.Execute(onChange);
            current = null;
        }
    }
}

public static class Localization
{
    /// <summary>
    /// The header row of the Resources text "Localization" after its key column, or null.
    /// </summary>
    public static string[] knownLanguages
    {
        get
        {
            TextAsset asset = Resources.Load<TextAsset>("Localization");
            if (asset == null)
                return null;
            string[] header = asset.text.Split('\n')[0].Trim().Split(',');
            return header[1..];
        }
    }

    public static string language
    {
        get { return PlayerPrefs.GetString("Language", "English"); }
        set { PlayerPrefs.SetString("Language", value); }
    }
}
