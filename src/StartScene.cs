/*
 * Title screen that shows the stored best score on start and reveals the intro animation one
 * second later. It loads scene0 from the start button handler only when PlayOnce returns true.
 */
using System.Xml.Serialization;
using UnityEngine;

public class StartScene : MonoBehaviour
{
    public ScoreBoard       scoreBoard;
    public GameObject       introlAnimation;

	// Use this for initialization
	void Start ()
    {
	    int     bestScore = Singleton<PlayerManager>.Instance.GetBestScore();

	    scoreBoard.SetBestScore(bestScore);

        // Invoke finds the method by name, so renaming PlayIntroAnimation silently stops the
        // intro.
        Invoke("PlayIntroAnimation", 1);
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void PlayIntroAnimation()
    {
        NGUITools.SetActive(introlAnimation.gameObject, true);
    }

    public void OnStartButtonPressed()
    {
        Debug.Log("loading scene 'scene0'");

        if (IapExtension.ShopChargeManager.Instance.PlayOnce())
        {
            Application.LoadLevel("scene0");
        }
    }
}
