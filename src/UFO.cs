/*
 * Player craft that sits in a left or right lane. Moving or toggling records the lane, flips the
 * sprite, asks GameManager to pan the parallax view, and tweens the craft to the lane anchor over
 * 0.05 seconds. Touching any object whose name starts with Rock shows the explosion sprite and
 * starts GameManager's game over. ResetAppearance undoes that look.
 */
using System.Xml.Serialization;
using UnityEngine;

public class UFO : MonoBehaviour
{
    public enum UfoPosition
    {
        Left,
        Right
    }

    public Transform        leftPosition;
    public Transform        rightPosition;

    public UfoPosition      ufoPosition;

    public GameObject effectPos;

    public GameManager      gameManager;

    public UISpriteAnimation    spriteAnimation;
    public TweenScale           tweenScale;
    public UISprite             sprite;

    /// <summary>
    /// The sprite on this GameObject, whose name is swapped for the explosion and restored on
    /// reset; flipping uses the sprite field instead.
    /// </summary>
    UISprite                    _sprite;
    string                      _defaultSprite;
    string                      _explodeSprite;

    void Awake()
    {
        _sprite = GetComponent<UISprite>();

        // The sprite set in the editor is remembered here so that ResetAppearance can return to it
        // after an explosion.
        _defaultSprite = _sprite.spriteName;
        _explodeSprite = "躲避_0005";
    }

	// Use this for initialization
	void Start ()
    {

	}
	
	// Update is called once per frame
	void Update ()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.StartsWith("Rock"))
        {
            // Explode
            Explode();

            // Game over animation.
            Singleton<GameManager>.Instance.GameOver();
        }
    }

    public void TogglePosition()
    {
        switch (ufoPosition)
        {
            case UfoPosition.Left:
                MoveRight();
                break;

            case UfoPosition.Right:
                MoveLeft();
                break;
        }
    }

    public void MoveLeft()
    {
        ufoPosition = UfoPosition.Left;
        sprite.flip = UIBasicSprite.Flip.Nothing;

        gameManager.MoveViewPointLeft();

        UpdatePosition();
    }

    public void MoveRight()
    {
        ufoPosition = UfoPosition.Right;
        sprite.flip = UIBasicSprite.Flip.Horizontally;

        gameManager.MoveViewPointRight();

        UpdatePosition();
    }

    public void UpdatePosition()
    {
        Vector3     pos;

        switch (ufoPosition)
        {
            case UfoPosition.Left:
                pos = leftPosition.localPosition;
                break;

            case UfoPosition.Right:
                pos = rightPosition.localPosition;
                break;

            default:
                // Only the two enum values map to an anchor; any other value throws.
                throw new System.ArgumentOutOfRangeException("Internal Error");
        }

        // Each call starts a new tween from the current position, so quick toggles redirect the
        // craft mid-move.
        TweenPosition.Begin(gameObject, 0.05f, pos);
    }

    public void PlayGainScoreEffect(int score)
    {
        GainScoreEffect     gainScoreEffect = Singleton<EffectManager>.Instance.PlayEffect<GainScoreEffect>(effectPos, "GainScoreEffect");

        gainScoreEffect.SetScore(score);
    }

    public void EnableWalking(bool enabled)
    {
        spriteAnimation.enabled = enabled;
        // Hiding effectPos also hides any score effects that PlayGainScoreEffect placed under it.
        effectPos.SetActive(enabled);
    }

    public void Explode()
    {
        // Walking stops first so the sprite animation no longer changes frames over the explosion
        // sprite.
        EnableWalking(false);
        _sprite.spriteName = _explodeSprite;
    }

    public void ResetAppearance()
    {
        EnableWalking(false);
        _sprite.spriteName = _defaultSprite;
    }
}
