using UnityEngine;

/// <summary>
/// UI table cell ex.
/// </summary>
public abstract class UITableCellEx : MonoBehaviour {
	/// <summary>
	/// Called once per cell by UITableEx with that cell's item; the cell prefab must carry a
	/// subclass.
	/// </summary>
	public abstract void Configure(object data);

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}
}
