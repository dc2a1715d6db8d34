/*
 * Owns the view point that ParallaxViewObject children read, and tweens it to a new local position
 * on request.
 */
using UnityEngine;

public class ParallaxViewRoot : MonoBehaviour
{
    public Transform        viewPoint;
    TweenPosition           tweener;

    public ParallaxViewRoot()
    {

    }
    
	// Use this for initialization
	void Start ()
    {
        tweener = viewPoint.gameObject.GetComponent<TweenPosition>();
        if (tweener == null)
        {
            tweener = viewPoint.gameObject.AddComponent<TweenPosition>();
            // A newly added tweener is set to play once and disabled, so it does not start moving
            // the view point on its own.
            tweener.style = UITweener.Style.Once;
            tweener.enabled = false;
        }
    }
	
	// Update is called once per frame
	void Update ()
    {

    }

    /// <summary>
    /// Starting from the current position lets a new request take over smoothly from a tween still
    /// in progress. Start must have run first so that the tweener exists.
    /// </summary>
    public void TweenToViewPosition(Vector3 position, float duration)
    {
        tweener.enabled = true;
        tweener.from = viewPoint.localPosition;
        tweener.to = position;
        tweener.duration = duration;

        tweener.ResetToBeginning();
        tweener.PlayForward();
    }
}
