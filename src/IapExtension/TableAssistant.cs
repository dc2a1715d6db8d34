using System.Collections.Generic;
using UnityEngine;

namespace IapExtension
{
	/// <summary>
	/// Table Assistant - a helper class to fill UITable or UIGrid dynamically
	/// </summary>
	public class TableAssistant<T> {
		/// <summary>
		/// Table cell configure delegate is used to config cell's internal component using passed in
		/// game object, data and index. This mechanism provides a way to customize each cell in
		/// coding instead of using prefabs
		/// </summary>
		public delegate void TableAssistantCellConfigureDelegate(GameObject theObject, T theData, int theIndex);
		
		private UIScrollView _scrollView;
		private UITable _table;
		private UIGrid _grid;
		private List<T> _datas;
		private List<GameObject> _cells;
		
		private GameObject _cellPrefab;
		
		public TableAssistant(UIScrollView theScrollView, UITable theTable, GameObject cellPrefab) {
			_scrollView = theScrollView;
			_table = theTable;
			_cellPrefab = cellPrefab;
			_cells = new List<GameObject>();
		}
		
		public TableAssistant(UIScrollView theScrollView, UIGrid theGrid, GameObject cellPrefab) {
			_scrollView = theScrollView;
			_grid = theGrid;
			_cellPrefab = cellPrefab;
			_cells = new List<GameObject>();
		}

		/// <summary>
		/// The path is looked up under a Resources folder.
		/// </summary>
		public TableAssistant(UIScrollView theScrollView, UITable theTable, string thePrefabPath) {
			_scrollView = theScrollView;
			_table = theTable;
			_cellPrefab = Resources.Load<GameObject>(thePrefabPath);
			_cells = new List<GameObject>();
		}
		
		public TableAssistant(UIScrollView theScrollView, UIGrid theGrid, string thePrefabPath) {
			_scrollView = theScrollView;
			_grid = theGrid;
			_cellPrefab = Resources.Load<GameObject>(thePrefabPath);
			_cells = new List<GameObject>();
		}
		
		
		/// <summary>
		/// Removes all cells/children.
		/// </summary>
		public void RemoveAllCells() {
			// Destroys only the cells this assistant created; other children of the table or grid
			// stay.
			if (_cells.Count > 0) {
				_cells.ForEach(NGUITools.Destroy);
				_cells.Clear();
			}
		}
		
		/// <summary>
		/// Updates and fills table
		/// </summary>
		public void UpdateTable(List<T> theDatas, TableAssistant<T>.TableAssistantCellConfigureDelegate theCellConfigureDelegate) {
			RemoveAllCells();
			// Null or empty data leaves the table with no cells and _datas unchanged.
			if (theDatas == null || theDatas.Count == 0) {
				return;
			}
			
			// Keeps the caller's list itself, not a copy.
			_datas = theDatas;
			
			// reset scroll view position
			_scrollView.ResetPosition();
			
			for (var i=0; i<theDatas.Count; ++i) {
				var aData = theDatas[i];
				GameObject aCell;
				
				// Exactly one of _table and _grid is set by the constructors; the table is checked
				// first.
				if (_table != null) {
					aCell = NGUITools.AddChild(_table.gameObject, _cellPrefab);
				} else {
					aCell = NGUITools.AddChild(_grid.gameObject, _cellPrefab);
				}
				
				_cells.Add(aCell);
				// The cell is parented and recorded before the delegate runs; i matches the item's
				// position in theDatas.
				theCellConfigureDelegate(aCell, aData, i);
			}
			
			if (_table != null) {
				// Flags NGUI to lay out the new children on its next update instead of positioning
				// them here.
				_table.repositionNow = true;
			} else {
				_grid.repositionNow = true;
			}
			// Reset again now that the content has been replaced.
			_scrollView.ResetPosition();
		}
		
		
		public List<T> GetDatas() {
			// Copies, so callers cannot change the assistant's own lists; empty before any data.
			return _datas == null ? new List<T>() : new List<T>(_datas);
		}
		
		public List<GameObject> GetCells() {
			return new List<GameObject>(_cells);
		}
	}
}
