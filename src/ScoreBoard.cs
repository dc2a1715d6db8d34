using System.Xml.Serialization;
using UnityEngine;

public class ScoreBoard : MonoBehaviour
{
    public UILabel scoreLabel;
    
	// Use this for initialization
	void Start ()
    {
        
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    /// <summary>
    /// Shows the best score on the start screen.
    /// </summary>
    public void SetBestScore(int bestScore)
    {
        scoreLabel.text = bestScore.ToString();
    }
}
