/*
 * Keyboard and gamepad input for the left UFO. A and D move it to the left or right lane,
 * LeftControl toggles it, and the UFO-Left axis moves it when pushed past 0.8 either way.
 */
using System.Xml.Serialization;
using UnityEngine;

public class KeyboardController : InputController
{
    public UFO                  ufoLeft;
    public UFO                  ufoRight;

    public KeyboardController()
    {

    }

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // GetKeyDown is true only on the frame a key goes down, so holding a key moves the UFO
        // once.
        if (Input.GetKeyDown(KeyCode.A))
        {
            ufoLeft.MoveLeft();
        }

        if (Input.GetKeyDown(KeyCode.D))
        {
            ufoLeft.MoveRight();
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
        }

        if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            ufoLeft.TogglePosition();
        }

        if (Input.GetKeyDown(KeyCode.RightControl))
        {
        }

        // For gamepad/joystick.
        if (Input.GetAxis("UFO-Left") < -0.8f)
            ufoLeft.MoveLeft();

        // Unlike the key checks, the axis checks fire on every frame the stick stays past the
        // threshold, calling the move again each time.
        if (Input.GetAxis("UFO-Left") > 0.8f)
            ufoLeft.MoveRight();

        if (Input.GetAxis("UFO-Right") < -0.8f)
        {
        }

        if (Input.GetAxis("UFO-Right") > 0.8f)
        {
        }       
    }
}
