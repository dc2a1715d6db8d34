/*
 * Moves an object against the parallax view point to fake depth. Start finds the nearest
 * ParallaxViewRoot up the hierarchy and leaves a sibling placeholder at the object's starting
 * local position. Each Update then offsets the object from that rest position in proportion to its
 * depth.
 */
using System.Xml.Serialization;
using UnityEngine;

public class ParallaxViewObject : MonoBehaviour
{
    ParallaxViewRoot    root;
    GameObject          placeholder;

    public ParallaxViewObject()
    {
        
    }

	// Use this for initialization
	void Start ()
    {
        root = FindViewRoot();
        if (root == null)
        {
            Debug.LogWarning("Could not find parallax view root!");
            // Disabling the component stops Update, which would otherwise read the null root.
            enabled = false;
        }

        // Create a placeholder to store the original position.
        placeholder = new GameObject();
        placeholder.name = "Placeholder(" + gameObject.name + ")";
        placeholder.transform.parent = transform.parent;
        placeholder.transform.localPosition = transform.localPosition;
        placeholder.transform.localScale = Vector3.one;
    }
	
	// Update is called once per frame
	void Update ()
    {
        Vector3     restPosition = placeholder.transform.localPosition;

        Vector3     viewPointPosition = root.viewPoint.localPosition;
        // A view point at z 0 would divide by zero, so the object is left where it is.
        if (viewPointPosition.z == 0)
            return;

        // Example: rest z 10 and view point (4, 0, 20) give a scale of 0.5, so the object moves to
        // rest x minus 2. Objects with larger z shift further.
        float       parallaxScale = restPosition.z / viewPointPosition.z;

        float       newX = -viewPointPosition.x * parallaxScale + restPosition.x;
        float       newY = -viewPointPosition.y * parallaxScale + restPosition.y;

        transform.localPosition = new Vector3(newX, newY, restPosition.z);
    }

    ParallaxViewRoot FindViewRoot()
    {
        for (Transform trans = transform; trans != null; trans = trans.parent)
        {
            ParallaxViewRoot    root = trans.gameObject.GetComponent<ParallaxViewRoot>();
            if (root != null)
                return root;
        }

        return null;
    }
}
