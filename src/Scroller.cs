/*
 * Scrolls an object along one axis between two anchors, wrapping back to the start when it passes
 * the end. FixedUpdate adds speed times the fixed time step to offset. It then places the object
 * at its initial distance from the start plus offset, reduced modulo the span, and calls
 * OnScrollReturn on each wrap. Other scripts switch scrolling on and off, slow it, and read or
 * change offset directly.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class Scroller : MonoBehaviour
{
    public enum ScrollDirection
    {
        Vertical,
        Horizontal,
    }

    // Public editor variabels
    public bool             enableScrolling;
    public ScrollDirection  scrollDirection;
    public float            speed;
    /// <summary>
    /// Distance scrolled since the last ResetPosition. It keeps growing past the span; the wrap is
    /// applied only when the position is computed.
    /// </summary>
    public float            offset;
    public Transform        startPosition;
    public Transform        endPosition;

    // Private member variables.
    Vector3                 _initialLocalPosition;
    float                   _offsetSave;

    // [RockLimiter]
    public bool             isMovingSlowly = false;

    void Awake()
    {
        // The starting local position fixes the object's phase in the loop, and ResetPosition
        // restores it.
        _initialLocalPosition = transform.localPosition;
    }
	
	// Update is called once per frame
	void Update ()
    {
	}

    public void MoveSlowly(bool moveSlowly)
    {
        isMovingSlowly = moveSlowly;
    }

    public void ResetPosition()
    {
        gameObject.transform.localPosition = _initialLocalPosition;
        offset = 0.0f;
    }

    public void FixedUpdate()
    {
        if (!enableScrolling)
            return;

        // Slow mode runs at a tenth of speed, so 300 becomes 30 units per second.
        float       _speed      =   isMovingSlowly ? speed / 10 : speed;
        float       offsetBefore=   offset;
        float       offsetAfter =   offsetBefore + _speed * Time.fixedDeltaTime;

        offset = offsetAfter;

        float       delta;
        float       height;
        float       pos2;
        Vector3     pos = transform.localPosition;

        switch (scrollDirection)
        {
            case ScrollDirection.Vertical:
                
                // The span counts both ends, so anchors at y 0 and 1919 give 1920.
                height = endPosition.localPosition.y - startPosition.localPosition.y + 1;
                delta = _initialLocalPosition.y - startPosition.localPosition.y;
                pos2 = delta + offsetAfter;
                // Example with span 1920 and delta 100: offset 1850 gives 1950, which lands 30
                // past the start. A negative sum such as -30 maps to 1890 instead of going below
                // the start.
                if (pos2 >= 0)
                    pos2 = pos2 % height;
                else
                    pos2 = height - (-pos2 % height);

                transform.localPosition = new Vector3(pos.x, startPosition.localPosition.y + pos2, pos.z);

                break;

            case ScrollDirection.Horizontal:

                height = endPosition.localPosition.x - startPosition.localPosition.x + 1;
                delta = _initialLocalPosition.x - startPosition.localPosition.x;
                pos2 = delta + offsetAfter;
                if (pos2 >= 0)
                    pos2 = pos2 % height;
                else
                    pos2 = height - (-pos2 % height);

                transform.localPosition = new Vector3(startPosition.localPosition.x + pos2, pos.y, pos.z);

                break;

            default:
                // Only the two enum values are handled; any other value stored in the field
                // throws.
                throw new Exception("Internal Error");
        }

        // A wrap is detected when the whole number of spans passed changes, e.g. 1900 to 1930 with
        // a height of 1920. Floor counts below zero too, so -5 is in span -1 and 10 in span 0.
        if (Math.Floor((delta + offsetAfter) / height) != Math.Floor((delta + offsetBefore) / height))
            OnScrollReturn();
    }

    protected virtual void OnScrollReturn()
    {
        
    }
}
