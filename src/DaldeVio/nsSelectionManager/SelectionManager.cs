/*
 * Tracks which editor objects are selected. Each selectable object carries a SelectableItem
 * component that shows or hides its selection layer and raises events. The static SelectionManager
 * holds the selected components in one shared list. Select decides whether a new item joins the
 * current selection or replaces it, based on multi-selection and type compatibility, and UnSelect
 * and UnSelectAll keep the layers and the list in step. Process reads the keyboard, turning Ctrl+D
 * into clearing the selection and the Delete key into deleting every selected item after recording
 * an undo step.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DaldeVio;
using DaldeVio.nsVideoLine;

namespace DaldeVio.nsSelectionManager
{
    /// <summary>
    /// Component for any object that can be selected; type drives the compatibility checks and
    /// selectionLayer is the overlay shown while selected.
    /// </summary>
    public class SelectableItem : MonoBehaviour
    {
        public eSelectionItemType type;
        /// <summary>
        /// When false, adding to the selection still replaces it, because SelectionManager.Select
        /// then takes the single-selection path.
        /// </summary>
        public bool multiSelectionAuthorized = false;

        public RectTransform selectionLayer;

        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void CommandDelete()
        {
            if (OnCommandDelete != null)
            {
                OnCommandDelete(gameObject);
            }
        }

        public void CommandShowHideSelectedUiState(bool show)
        {
            if (OnShowHideSelectedUiState != null)
            {
                OnShowHideSelectedUiState(gameObject, show);
            }
        }

        public delegate void OnDeleteEventHandler(GameObject go);
        public event OnDeleteEventHandler OnCommandDelete;

        public delegate void OnShowHideSelectedUiStateEventHandler(GameObject go, bool show);
        public event OnShowHideSelectedUiStateEventHandler OnShowHideSelectedUiState;

        /// <summary>
        /// Sets the selection layer's active state to match select and raises
        /// OnShowHideSelectedUiState; it does not touch the manager's list.
        /// </summary>
        public void Select(bool select, bool forceAdd = false)
        {
            if (select == true)
            {
                if (selectionLayer != null)
                {
                    selectionLayer.gameObject.SetActive(select);
                }

                CommandShowHideSelectedUiState(true);
            }
            else
            {
                if (selectionLayer != null)
                {
                    selectionLayer.gameObject.SetActive(select);
                }

                CommandShowHideSelectedUiState(false);
            }
        }

        /// <summary>
        /// Reads the layer state rather than the manager's list, so an item without a
        /// selectionLayer reports false here.
        /// </summary>
        public bool IsSelected()
        {
            if (selectionLayer == null) return false;
            return selectionLayer.gameObject.activeSelf;
        }

        public bool IsCompatible(eSelectionItemType t)
        {
            return SelectionManager.IsCompatible(type, t);
        }
    }

    public class SelectionManager
    {
        public static List<SelectableItem> mList = new List<SelectableItem>();

        public static void Init()
        {
        }

        public static void Process()
        {
            // GetKey is true on every frame while both keys are held, so the selection is cleared
            // on each of those frames.
            if (Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.LeftControl))
            {
                UnSelectAll();
            }

            // GetKeyDown is true only on the frame of the press, so holding Delete deletes the
            // selection once.
            if(Input.GetKeyDown(KeyCode.Delete) == true)
            {
                DeleteAll();
            }
        }

        /// <summary>
        /// Each call adds new handlers wrapping the given actions, so registering the same object
        /// twice makes each event run its action twice; null actions are skipped.
        /// </summary>
        public static void RegisterCallback(GameObject go, Action<GameObject> onDelete, Action<GameObject, bool> onShowHideSelectedUiState)
        {
            if (go == null) return;

            SelectableItem it = go.GetComponent<SelectableItem>();
            if (it == null)
            {
                Debug.LogError("SelectionManager.Select: Objet innaproprié ! " + go.name);
                return;
            }

            if (onDelete != null)
            {
                it.OnCommandDelete += (GameObject g) =>
                {
                    onDelete.Invoke(g);
                    return;
                };
            }

            if (onShowHideSelectedUiState != null)
            {
                it.OnShowHideSelectedUiState += (GameObject g, bool s) =>
                {
                    onShowHideSelectedUiState.Invoke(g, s);
                    return;
                };
            }
        }

        public static void DeleteAll()
        {
            // The clip and marker items are collected and recorded for undo before any delete
            // command runs, while the selected objects still exist.
            var listOfItem = BuildSelectedClipMarkerItemList();

            UndoManager.RecStartEndState<List<BaseItem>>(listOfItem, eUndoAction.Delete_CLIP);

            // Iterates from the end; each CommandDelete raises the item's delete event, and the
            // list is cleared once afterwards rather than item by item.
            for (int i = mList.Count - 1; i >= 0; i--)
            {
                mList[i].CommandDelete();
            }
            mList.Clear();
        }

        /// <summary>
        /// Deselects each item, skipping destroyed ones that compare equal to null, empties the
        /// list, then raises the editor's unselect event.
        /// </summary>
        public static void UnSelectAll()
        {
            foreach (SelectableItem it in mList)
            {
                if (it != null)it.Select(false, false);
            }
            mList.Clear();
            
            EventsManagerEditeur.OnUnselectAll();
        }

        public static void UnSelectAllOfType(eSelectionItemType t)
        {
            // Walks backwards because UnSelect removes items from mList during the loop.
            for (int i = mList.Count - 1; i >= 0; i--)
            {
                if (mList[i].type == t)
                {
                    UnSelect(mList[i]);
                }
            }
        }

        public static void Select(GameObject go, bool add = false)
        {
            if (go == null) return;

            SelectableItem it = go.GetComponent<SelectableItem>();
            if (it == null)
            {
                Debug.LogError("SelectionManager.Select: Objet innaproprié ! " + go.name);
                return;
            }

            Select(it, add);
        }

        public static void Select(SelectableItem it, bool add = false)
        {
            // The existing selection is kept only when the item allows multi-selection and nothing
            // selected is incompatible; for example, a Marker added to selected Clips joins them,
            // while any other type clears them first.
            if (add && it.multiSelectionAuthorized)
            {
                if (ExistSelectedItemIncompatibleOfGivenType(it.type) == true)
                {
                    UnSelectAll();
                }

                it.Select(true);
            }
            else
            {
                UnSelectAll();
                it.Select(true);
            }

            // Keeps an item from appearing twice when it is selected again.
            if (mList.Contains(it) == false)
            {
                mList.Add(it);
            }
        }

        public static void UnSelect(GameObject go)
        {
            if (go == null) return;

            SelectableItem it = go.GetComponent<SelectableItem>();
            if (it == null)
            {
                Debug.LogError("SelectionManager.UnSelect: Objet innaproprié ! " + go.name);
                return;
            }

            UnSelect(it);
        }

        /// <summary>
        /// The layer is hidden even when the item was not in the list.
        /// </summary>
        public static void UnSelect(SelectableItem it)
        {
            it.Select(false);
            if (mList.Contains(it) == true)
            {
                mList.Remove(it);
            }
        }

        public static bool IsSelected(GameObject go)
        {
            if (go == null) return false;

            SelectableItem it = go.GetComponent<SelectableItem>();
            if (it == null)
            {
                Debug.LogError("SelectionManager.Select: Objet innaproprié ! " + go.name);
                return false;
            }

            return IsSelected(it);
        }

        /// <summary>
        /// Checks membership in the manager's list, which can differ from
        /// SelectableItem.IsSelected, since that reads the layer.
        /// </summary>
        public static bool IsSelected(SelectableItem it)
        {
            return mList.Contains(it);
        }

        /// <summary>
        /// Compares exact types, unlike the compatibility check below, so a Marker among selected
        /// Clips counts as different here.
        /// </summary>
        public static bool ExistSelectedItemDifferentOfGivenType(eSelectionItemType t)
        {
            foreach (SelectableItem it in mList)
            {
                if (it.type != t) return true;
            }
            return false;
        }

        public static bool ExistSelectedItemIncompatibleOfGivenType(eSelectionItemType t)
        {
            foreach (SelectableItem it in mList)
            {
                if (IsCompatible(it.type, t) == false) return true;
            }
            return false;
        }

        public static bool IsCompatible(eSelectionItemType t0, eSelectionItemType t1)
        {
            // Each type goes with itself, and Clip and Marker go with each other; every other
            // pair of types is incompatible.
            if (t0 == t1) return true;

            if (t0 == eSelectionItemType.Clip && t1 == eSelectionItemType.Marker) return true;
            if (t0 == eSelectionItemType.Marker && t1 == eSelectionItemType.Clip) return true;

            return false;
        }

        /// <summary>
        /// Items are appended when first selected, so this returns the last one added; selecting an
        /// already listed item again does not move it to the end.
        /// </summary>
        public static SelectableItem GetLastSelectableItem()
        {
            if (mList.Count == 0) return null;

            return mList[mList.Count - 1];
        }

		/// <summary>
		/// Maps the selected Marker and Clip objects to their underlying items for undo, skipping
		/// other types and adding each item once even if several selected objects point to it.
		/// </summary>
		public static List<BaseItem> BuildSelectedClipMarkerItemList()
		{
            List<BaseItem> list = new List<BaseItem>();
            foreach (SelectableItem it in mList)
			{
				if (it.type == eSelectionItemType.Marker)
				{
					// Marker items must carry a MarkerBehavior and Clip items a
					// ClipItemBehavior; a missing component throws here.
					MarkerItem m = it.gameObject.GetComponent<MarkerBehavior>().mMarkerItem;
					if (list.Contains(m) == false)
					{
						list.Add(m);
					}
				}
				if (it.type == eSelectionItemType.Clip)
				{
                    ClipItem c = it.gameObject.GetComponent<ClipItemBehavior>().mClipItem;
                    if (list.Contains(c) == false)
                    {
                        list.Add(c);
                    }
                }
			}
			return list;
		}
	}
}
