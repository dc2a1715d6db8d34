using UnityEngine;
using System.Collections.Generic;

namespace IapExtension {
	/// <summary>
	/// UI table ex.
	/// </summary>
	public class UITableEx : MonoBehaviour {
		public GameObject cellPrefab;
		public UIScrollView scrollView;
		public UITable table;

		private TableAssistant<object> _tableAssistant;
		private List<object> _data;

		// Use this for initialization
		void Awake () {
			// Built from inspector references in Awake, so they must be assigned before the object
			// first activates.
			_tableAssistant = new TableAssistant<object>(scrollView, table, cellPrefab);
		}

		public void Configure(List<object> data) {
			// Only stores the list; nothing is drawn until UpdateTable.
			_data = data;
		}

		public void UpdateTable() {
			_tableAssistant.UpdateTable(_data, delegate(GameObject theObj, object theData, int theIndex) {
				// Null if the prefab has no UITableCellEx subclass.
				var cell = theObj.GetComponent<UITableCellEx>();
				cell.Configure(theData);
			});
		}

		public void ClearCells() {
			_tableAssistant.RemoveAllCells();
		}

		// Use this for initialization
		void Start () {

		}
		
		// Update is called once per frame
		void Update () {

		}
	}
}
