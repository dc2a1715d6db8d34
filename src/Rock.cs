/*
 * A Scroller that carries a rock along its track and snaps it sideways into a left or right lane.
 * Each FixedUpdate first sets x from the lane anchor, then lets Scroller move it. Whenever the
 * track wraps, OnScrollReturn picks a random lane and pushes the rock back by a random amount.
 */
using System;
using UnityEngine;

public class Rock : Scroller
{
    public enum RockDirection
    {
        Left,
        Right
    }

    public Transform        leftPosition;
    public Transform        rightPosition;

    public RockDirection    direction;

    public UISprite         sprite;

    void Start ()
    {
        
    }

    /// <summary>
    /// Hides Scroller.FixedUpdate and calls it after snapping x, so lane and scroll position are
    /// both applied on each physics step.
    /// </summary>
    public new void FixedUpdate()
    {
        Vector3     pos = gameObject.transform.localPosition;

        switch (direction)
        {
            case RockDirection.Left:
                gameObject.transform.localPosition = new Vector3(leftPosition.localPosition.x, pos.y, pos.z);
                break;

            case RockDirection.Right:
                gameObject.transform.localPosition = new Vector3(rightPosition.localPosition.x, pos.y, pos.z);
                break;
        }

        base.FixedUpdate();
    }

    /// <summary>
    /// Rerolls the lane and the gap exactly as a wrap does.
    /// </summary>
    public void UpdatePosition()
    {
        OnScrollReturn();
    }

    public void MoveLeft()
    {
        direction = RockDirection.Left;
        // Left-lane rocks are drawn mirrored; right-lane rocks use the sprite unflipped.
        sprite.flip = UIBasicSprite.Flip.Horizontally;
    }
    
    public void MoveRight()
    {
        direction = RockDirection.Right;
        sprite.flip = UIBasicSprite.Flip.Nothing;
    }

    public void SetDirection(RockDirection direction)
    {
        switch (direction)
        {
            case RockDirection.Left:
                MoveLeft();
                break;

            case RockDirection.Right:
                MoveRight();
                break;
        }
    }

    protected override void OnScrollReturn()
    {
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            MoveLeft();
        }
        else
        {
            MoveRight();
        }

        // Range(0, 100) gives 0 to 99, so deltaY runs from 0 to 297 in steps of 3; for 50 it is
        // 150. Lowering offset by that amount shifts the next pass back along the track.
        int     deltaY      =   UnityEngine.Random.Range(0, 100) * 300 / 100;

        offset -= deltaY;
    }
}
