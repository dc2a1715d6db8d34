using UnityEngine;

/// <summary>
/// Simple script that can be used to activate/deactivate an object.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	/// <summary>
	/// Target object on which to act.
	/// </summary>

	public GameObject target;

	/// <summary>
	/// Whether the target will be active or inactive when the click happens.
	/// </summary>

	public bool state = true;

	/// <summary>
	/// Sent by NGUI when this object's collider is clicked.
	/// </summary>
	void OnClick ()
	{
		// Sets the fixed state on every click rather than toggling; no target means nothing
		// happens.
		if (target != null) NGUITools.SetActive(target, state);
	}
}
