/*
 * Groups two Scrollers so that scrolling and slow mode are always switched for both together.
 */
using System.Xml.Serialization;
using UnityEngine;

public class SplitBar : MonoBehaviour
{
    public Scroller splitBar01;
    public Scroller splitBar02;

    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void SetEnableScrolling(bool enable)
    {
        splitBar01.enableScrolling = enable;
        splitBar02.enableScrolling = enable;
    }

    public void MoveSlowly(bool slow)
    {
        splitBar01.MoveSlowly(slow);
        splitBar02.MoveSlowly(slow);
    }
}
