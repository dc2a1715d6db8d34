// Stand-ins for the NGUI toolkit's tweens: a tween moves over its duration in Update, then turns
// itself off. Written for this project; not NGUI's code.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
    }

    public Style style = Style.Once;
    public float duration = 1f;
    float _factor;

    public void ResetToBeginning()
    {
        _factor = 0f;
        OnUpdate(0f);
    }

    public void PlayForward()
    {
        enabled = true;
    }

    void Update()
    {
        _factor = duration > 0f ? _factor + Time.deltaTime / duration : 1f;
        if (_factor >= 1f)
        {
            _factor = 1f;
            enabled = false;
        }
        OnUpdate(_factor);
    }

    protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    /// <summary>
    /// Tweens the object's local position from where it is now to pos.
    /// </summary>
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = go.GetComponent<TweenPosition>();
        if (tween == null)
            tween = go.AddComponent<TweenPosition>();
        tween.from = go.transform.localPosition;
        tween.to = pos;
        tween.duration = duration;
        tween.ResetToBeginning();
        tween.enabled = true;
        return tween;
    }

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}

/// <summary>
/// The game never drives it; the ship only carries one.
/// </summary>
public class TweenScale : UITweener
{
    protected override void OnUpdate(float factor)
    {
    }
}
