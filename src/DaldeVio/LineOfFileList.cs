/*
 * Drives one row of the file list. init binds the row to an itemTree, finds its child widgets and
 * stores its callbacks, then draws the label, icon and text colour. Button clicks go through a
 * small state machine that it shares with Update. The first click is held as pending; a second
 * click before MimeVex.Settings.DoubleClicDuration runs out fires the double-click callback.
 * Otherwise Update fires the select callback once that time has passed. Drag events are forwarded
 * to DragManager, with the method picked by the item's file type.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DaldeVio.nsFileExplorer;
using System;

namespace DaldeVio
{
    public class LineOfFileList : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {

        GameObject space;
        GameObject icon;
        GameObject iconDelete;
        Text text;

        /// <summary>
        /// Both callbacks receive mItem and either may be null, so each call site checks before
        /// invoking.
        /// </summary>
        Action<itemTree> callbackOnSelect;
        Action<itemTree> callbackOnDoubleClic;

        public itemTree mItem;

        void Start()
        {
        }

        /// <summary>
        /// Pending-click state shared by the Button listener and Update: timeOfLastClic holds the
        /// Time.time of the first click while firstClicOccurs is true.
        /// </summary>
        float timeOfLastClic;
        bool firstClicOccurs;

        /// <summary>
        /// Must run once before the row is used, because SetText, UpdateDisplay and Update read the
        /// widgets, item and callbacks stored here. Children named Space, Icon, IconDelete and Text
        /// are looked up by name under this transform.
        /// </summary>
        public void init(itemTree _item, Action<itemTree> cbSelect, Action<itemTree> cbDoubleClic, Action<itemTree> cbDelete)
        {
            mItem = _item;
            space = transform.Find("Space").gameObject;
            icon = transform.Find("Icon").gameObject;
            iconDelete = transform.Find("IconDelete").gameObject;
            text = transform.Find("Text").GetComponent<Text>();
            callbackOnSelect = cbSelect;
            callbackOnDoubleClic = cbDoubleClic;

            string languge = string.Empty;
            // Sequence rows show their language after the name: infosName "intro" with langue "fr"
            // gives the label "intro  [fr]".
            if (mItem.fileType == eFileType.Sequence) { languge = "  [" + mItem.langue + "]"; }

            if (mItem != null)
            {
                SetText(mItem.infosName + languge);
            }

            // Example with DoubleClicDuration at 0.3 s: clicks at 1.0 s and 1.2 s take the
            // double-click branch and select never fires. If the second click comes at 1.5 s
            // instead, Update has already fired select just after 1.3 s, so that click starts a
            // new pending click.
            GetComponent<Button>().onClick.AddListener(
                delegate {
                    Debug.Log("clic normal, firstClicOccurs=" + firstClicOccurs);

                    if (firstClicOccurs) //double clic
                    {
                        Debug.Log("Double clic");
                        if(callbackOnDoubleClic != null) { callbackOnDoubleClic(mItem); }
                        // Clearing the flag here keeps Update from also firing select for the same
                        // pair of clicks.
                        firstClicOccurs = false;
                    }
                    else // premier clic
                    {
                        firstClicOccurs = true;
                        timeOfLastClic = Time.time;
                    }
                }
            );

            UpdateDisplay();
        }

        private void Update()
        {
            // Update runs every frame, so select fires on the first frame after the window passes,
            // and only once per pending click because the flag is cleared below.
            if (firstClicOccurs
            && ((Time.time - timeOfLastClic) > MimeVex.Settings.DoubleClicDuration)
            ) //on a depassé le temps maxi entre les 2 clics -> pas un double clic
            {
                Debug.Log("Simple clic");

                if (callbackOnSelect != null)
                {
                     callbackOnSelect(mItem);
                }
                firstClicOccurs = false;
            }          
        }

        public void SetText(string str)
        {
            text.text = str;
            // Items still waiting for media data are drawn at 0.2 alpha; Ready ones are fully
            // opaque.
            bool loaded = mItem.GetState() == itemTree.eState.Ready;
            text.color = new Color(1, 1, 1, loaded?1:0.2f);
        }

        public void UpdateDisplay()
        {
            // Called from init and from itemTree.SetState, so it re-applies every visual from the
            // item's current fields rather than tracking what changed.
            if (mItem == null) return;

            // update icone
            switch (mItem.fileType)
            {
                // A sprite is loaded from Resources on every call. Types without a case here, such
                // as TextZone, Shape or Button, fall to the default folder icon.
                case eFileType.Sequence: icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/NewUI2017/FileExplorer/icon_bt_sequence"); break;
                case eFileType.Video: icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/NewUI2017/FileExplorer/icon_bt_video"); break;
                case eFileType.Audio: icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/NewUI2017/FileExplorer/icon_bt_audio"); break;
                case eFileType.Image: icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/NewUI2017/FileExplorer/icon_bt_image"); break;
                case eFileType.Error:
                    icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/NewUI2017/FileExplorer/icon_bt_file");
                    text.color = Color.red;
                    break;
                default: icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/NewUI2017/FileExplorer/icon_bt_dossier"); break;
            }

            // update fond
            Color c = GetComponent<Image>().color;
            // The background keeps its prefab RGB but is set to 0.01 alpha, nearly invisible.
            c.a = 0.01f;
            GetComponent<Image>().color = c;

            // update text color
            bool loaded = mItem.GetState() == itemTree.eState.Ready;
            // Text alpha follows the load state in the same way as SetText.
            text.color = new Color(1, 1, 1, loaded ? 1 : 0.2f);
        }

        /// <summary>
        /// Each drag phase dispatches on fileType to the matching DragManager method; Sequence,
        /// Error and every other unlisted type go to the Unknow variants.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData) // dragManager begin
        {
            if (mItem.fileType == eFileType.Video) { DragManager.OnBeginDragOfVideoFile(mItem); }
            else
            if (mItem.fileType == eFileType.Image) { DragManager.OnBeginDragOfImageFile(mItem); }
            else
            if (mItem.fileType == eFileType.Audio) { DragManager.OnBeginDragOfAudioFile(mItem); }
            else
            if (mItem.fileType == eFileType.TextZone) { DragManager.OnBeginDragOfTextZoneFile(mItem); }
            else
            if (mItem.fileType == eFileType.Shape) { DragManager.OnBeginDragOfShapeFile(mItem); }
            else
            if (mItem.fileType == eFileType.Button) { DragManager.OnBeginDragOfButtonFile(mItem); }
            else { DragManager.OnBeginDragOfUnknowFile(mItem); }
        }
        /// <summary>
        /// The EventSystem calls this for each pointer move during a drag, with the same type
        /// dispatch as OnBeginDrag.
        /// </summary>
        public void OnDrag(PointerEventData eventData) // dragManager update
        {
            if (mItem.fileType == eFileType.Video) { DragManager.OnDragOfVideoFile(mItem); }
            else
            if (mItem.fileType == eFileType.Image) { DragManager.OnDragOfImageFile(mItem); }
            else
            if (mItem.fileType == eFileType.Audio) { DragManager.OnDragOfAudioFile(mItem); }
            else
            if (mItem.fileType == eFileType.TextZone) { DragManager.OnDragOfTextZoneFile(mItem); }
            else
            if (mItem.fileType == eFileType.Shape) { DragManager.OnDragOfShapeFile(mItem); }
            else
            if (mItem.fileType == eFileType.Button) { DragManager.OnDragOfButtonFile(mItem); }
            else { DragManager.OnDragOfUnknowFile(mItem); }
        }
        /// <summary>
        /// Only the end phase forwards eventData to DragManager.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData) // dragManager kill first
        {
            if (mItem.fileType == eFileType.Video) { DragManager.OnEndDragOfVideoFile(mItem, eventData); }
            else
            if (mItem.fileType == eFileType.Image) { DragManager.OnEndDragOfImageFile(mItem, eventData); }
            else
            if (mItem.fileType == eFileType.Audio) { DragManager.OnEndDragOfAudioFile(mItem, eventData); }
            else
            if (mItem.fileType == eFileType.TextZone) { DragManager.OnEndDragOfTextZoneFile(mItem, eventData); }
            else
            if (mItem.fileType == eFileType.Shape) { DragManager.OnEndDragOfShapeFile(mItem, eventData); }
            else
            if (mItem.fileType == eFileType.Button) { DragManager.OnEndDragOfButtonFile(mItem, eventData); }
            else { DragManager.OnEndDragOfUnknowFile(mItem, eventData); }
        }
    }
}
