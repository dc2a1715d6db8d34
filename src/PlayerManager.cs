using System.Xml.Serialization;
using UnityEngine;

public class PlayerManager : Singleton<PlayerManager>
{
    public PlayerManager()
    {
        
    }

    /// <summary>
    /// The best score persists in PlayerPrefs under "BestScore" and is 0 when it was never saved.
    /// </summary>
    public int GetBestScore()
    {
        return PlayerPrefs.GetInt("BestScore", 0);
    }

    public void SetBestScore(int bestScore)
    {
        PlayerPrefs.SetInt("BestScore", bestScore);
    }
	
	// Use this for initialization
	void Start ()
    {
        
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
