/*
 * Floating score label whose SetScore turns 25 into "+25"; the object destroys itself 0.1 seconds
 * after OnAnimationDone runs.
 */
using UnityEngine;

public class GainScoreEffect : MonoBehaviour
{
    public UILabel      gainScoreLabel;
    public Animator     animator;

    public void SetScore(int score)
    {
        gainScoreLabel.text = "+" + score.ToString();
    }

	void Start ()
    {

	}
	
	void Update ()
    {
	
	}

    void OnAnimationDone()
    {
        Invoke("DestroySelf", 0.1f);
    }

    void DestroySelf()
    {
        Destroy(gameObject);
    }
}
