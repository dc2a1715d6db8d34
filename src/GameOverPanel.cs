/*
 * Shows the final and best scores on the game-over screen and toggles the new-high-score marker;
 * GameManager fills it after each game ends.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GameOverPanel : MonoBehaviour
{
    public UILabel      bestScoreLabel;
    public UILabel      scoreLabel;
    public UISprite     newHighScoreSprite;

	// Use this for initialization
	void Start ()
    {

	}
	
	// Update is called once per frame
	void Update ()
    {

    }

    public void SetScore(int score)
    {
        scoreLabel.text = score.ToString();
    }

    public void SetBestScore(int bestScore)
    {
        bestScoreLabel.text = bestScore.ToString();
    }

    /// <summary>
    /// Passing false hides the marker, so one game's marker does not carry over to the next.
    /// </summary>
    public void SetNewHighScore(bool enable)
    {
        newHighScoreSprite.gameObject.SetActive(enable);
    }
}
