/*
 * Touch zone input: each press on this object toggles the assigned UFO between lanes, and the
 * release event is ignored.
 */
using System.Xml.Serialization;
using UnityEngine;

public class TouchController : InputController
{
    public UFO         ufo;

    public TouchController()
    {
        
    }

    void Awake()
    {
        UIEventListener.Get(gameObject).onPress = OnZoneClick;
    }

    public void OnZoneClick(GameObject sender, bool isPress)
    {
        if (isPress)
        {
            ufo.TogglePosition();
        }
    }

    void Update()
    {
    }
}
