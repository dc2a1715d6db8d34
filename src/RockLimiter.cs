/*
 * Slows rock1 to a tenth of its speed while its offset modulo 1920 is within 500 of rock2's. For
 * example, 2000 and 100 give 80 and 100, a gap of 20.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class RockLimiter : MonoBehaviour
{
    public Rock rock1;
    public Rock rock2;

    public RockLimiter()
    {

    }

	// Use this for initialization
	void Start ()
    {
	
	}
	
    void FixedUpdate ()
    {
        float   currPos1 = rock1.offset % 1920;
        float   currPos2 = rock2.offset % 1920;

        float   diff = Math.Abs(currPos1 - currPos2);

        if (diff < 500)
        {
            rock1.MoveSlowly(true);
        }
        else
        {
            rock1.MoveSlowly(false);
        }
	}
}
