/*
 * Drives one row of the folder tree. init binds the row to an itemTree, caches its Space, Arrow,
 * Folder and Text children and stores four callbacks. UpdateDisplay then draws the arrow,
 * indentation, selection background and text fade from the item's fields. The arrow button toggles
 * the folder open or closed. A click on the row body selects the folder, and it also toggles it
 * only when the folder was already selected. A file dropped on the folder goes through
 * OnMoveFileOnFolder to the move callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DaldeVio.nsFileExplorer;
using System;

namespace DaldeVio
{
    public class LineOfTree : MonoBehaviour
    {

        GameObject space;
        GameObject arrow;
        GameObject folder;
        Text text;

        Action<itemTree> callbackOnOpenFolder;
        Action<itemTree> callbackOnCloseFolder;
        Action<itemTree> callbackOnSelectFolder;
        Action<itemTree, itemTree> callbackOnMoveFileOnFolder;

        public itemTree mItem;

        void Start()
        {
        }

        /// <summary>
        /// Must run before the other methods, since they read the widgets and mItem set here.
        /// </summary>
        public void init(itemTree _item, Action<itemTree> cbOpen, Action<itemTree> cbClose, Action<itemTree> cbSelect, Action<itemTree, itemTree> cbMove)
        {
            mItem = _item;
            space = transform.Find("Space").gameObject;
            arrow = transform.Find("Arrow").gameObject;
            folder = transform.Find("Folder").gameObject;
            text = transform.Find("Text").GetComponent<Text>();

            callbackOnOpenFolder = cbOpen;
            callbackOnCloseFolder = cbClose;
            callbackOnSelectFolder = cbSelect;
            callbackOnMoveFileOnFolder = cbMove;

            SetText(mItem.name);
            SetFolderColor(MimeVex.Settings.ColorForChutierIconFolderNotSelected);
            arrow.GetComponent<Button>().onClick.AddListener(
                delegate
                {
                    // This listener does not change isOpen or redraw; it only picks the open or
                    // close callback from the current value.
                    bool opened = mItem.isOpen;
                    if (opened == false) { if (callbackOnOpenFolder != null) { callbackOnOpenFolder(mItem); } }
                    else if (opened == true) { if (callbackOnCloseFolder != null) { callbackOnCloseFolder(mItem); } }
                });

            GetComponent<Button>().onClick.AddListener(
                delegate
                {
                    // isSelected is read before the select callback runs. So the first click on a
                    // folder only selects it, and a click on an already-selected folder also opens
                    // or closes it.
                    if (mItem.isSelected)
                    {
                        if (mItem.isOpen == false) { if (callbackOnOpenFolder != null) { callbackOnOpenFolder(mItem); } }
                        else if (mItem.isOpen == true) { if (callbackOnCloseFolder != null) { callbackOnCloseFolder(mItem); } }
                    }

                    if (callbackOnSelectFolder != null) { callbackOnSelectFolder(mItem); }
                });
            UpdateDisplay();
        }

        void Update()
        {
        }

        public void OnMoveFileOnFolder(itemTree file)
        {
            // The dragged file is passed first, then this row's folder as the target.
            if (callbackOnMoveFileOnFolder != null) { callbackOnMoveFileOnFolder(file, mItem); }
        }

        public void SetText(string str)
        {
            text.text = str;
            bool loaded = mItem.GetState() == itemTree.eState.Ready;
            text.color = new Color(1, 1, 1, loaded ? 1 : 0.2f);
        }

        public void UpdateDisplay()
        {
            // update arrow
            arrow.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/" + ((mItem.isOpen == true) ? "itemArrowOpen" : "itemArrow"));

            // update indentation
            LayoutElement le = space.GetComponent<LayoutElement>();
            // Indentation is 20 units per depth level: deep 3 gives a spacer 60 wide.
            le.minWidth = mItem.deep * 20;

            // update selection
            Color c = GetComponent<Image>().color;
            // The selection highlight is either fully shown or fully hidden.
            c.a = mItem.isSelected ? 1 : 0;
            GetComponent<Image>().color = c;

            // update text color
            bool loaded = mItem.GetState() == itemTree.eState.Ready;
            text.color = new Color(1, 1, 1, loaded ? 1 : 0.2f);
        }

        public void SetFolderColor(Color col)
        {
            // Guards calls made before init has cached the Folder child.
            if (folder == null) return;
            folder.GetComponent<Image>().color = col;
        }
    }
}
