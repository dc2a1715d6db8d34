using System;
using System.Xml.Serialization;
using UnityEngine;

public class ScoreZone : MonoBehaviour
{
    public float distance;
    
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    void FixedUpdate()
    {
    }

    /// <summary>
    /// Any collider whose name starts with "Rock" scores the default 10 points when it enters.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.StartsWith("Rock"))
        {
            Singleton<GameManager>.Instance.AddScore(other.gameObject);
        }
    }
}
