/*
 * Manages one row of a file list. `init` binds the row to an `itemTree`, finds the row's icon,
 * image and label children, and hooks the row's Button into a small double-click detector that it
 * shares with `Update`. A first click sets `firstClicOccurs` and records `Time.time`. A second
 * click before `Settings.DoubleClicDuration` has passed fires the double-click callback; otherwise
 * `Update` fires the select callback once that time is exceeded. The icon follows the item's
 * `fileType`, the label is dimmed while the item is not Ready, and the three drag phases are
 * forwarded to `DragManager` according to `fileType`.
 */
namespace DaldeVio
{
    using System;
    using MimeVex;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using DaldeVio.nsFileExplorer;

    public class LineOfVigneteList : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        GameObject icon;
        GameObject image;
        Text text;

        Action<itemTree> callbackOnSelect;
        Action<itemTree> callbackOnDoubleClic;

        /// <summary>
        /// Item shown by this row, set by `init` and handed to every callback and `DragManager`
        /// call. `init` and `UpdateDisplay` check it for null, but `SetText` and the drag handlers
        /// read it directly.
        /// </summary>
        public itemTree mItem;

        /// <summary>
        /// Double-click state shared between the Button listener and `Update`. `firstClicOccurs`
        /// stays true from a first click until either a second click or the timeout, and
        /// `timeOfLastClic` holds the `Time.time` of that first click.
        /// </summary>
        private float timeOfLastClic = 0;
        private bool firstClicOccurs = false;

        // Use this for initialization
        void Start()
        {
        }

        /// <summary>
        /// Must run before the row is shown, because `SetText` and `UpdateDisplay` use the `text`
        /// and `icon` references found here. Calling `SetText` or `UpdateDisplay` before `init`
        /// leaves those fields null.
        /// </summary>
        public void init(itemTree _item,
            Action<itemTree> cbSelect,
            Action<itemTree> cbDoubleClic,
            Action<itemTree> cbDelete
            )
        {
            mItem = _item;
            // The child paths are fixed. If the prefab lacks one, `Find` returns null, and the
            // `.gameObject` or `GetComponent` call on it throws.
            icon = transform.Find("BackIcon/Icon").gameObject;
            image = transform.Find("Image").gameObject;
            text = transform.Find("Text").GetComponent<Text>();
            callbackOnSelect = cbSelect;
            callbackOnDoubleClic = cbDoubleClic;
            
            if (mItem != null)
            {
                SetText(mItem.infosName);
            }

            GetComponent<Button>().onClick.AddListener(() =>
            {
                Debug.Log("clic normal, firstClicOccurs=" + firstClicOccurs);
                // Example with a `DoubleClicDuration` of 0.3. Clicks at t=1.0 and t=1.2 produce
                // only the double-click, because the second click clears the flag before `Update`
                // can report a select. Clicks at 1.0 and 1.5 produce a select from `Update`
                // shortly after 1.3, and the click at 1.5 then arms a new first click.
                if (firstClicOccurs)
                {
                    Debug.Log("Double clic");
                    if (callbackOnDoubleClic != null)
                    {
                        callbackOnDoubleClic(mItem);
                    }

                    // Clearing the flag makes a third quick click start a new pair instead of
                    // firing another double-click.
                    firstClicOccurs = false;
                }
                else
                {
                    firstClicOccurs = true;
                    timeOfLastClic = Time.time;
                }
            });
            UpdateDisplay();
        }

        /// <summary>
        /// Polls each frame, so a single click is reported no earlier than `DoubleClicDuration`
        /// after it happened. That delay is the cost of telling it apart from a double-click.
        /// </summary>
        void Update()
        {
            if (firstClicOccurs)
            {
                // The strict comparison means a gap exactly equal to the duration has not yet
                // timed out.
                if (Time.time - timeOfLastClic > Settings.DoubleClicDuration)
                {
                    Debug.Log("Simple clic");
                    if (callbackOnSelect != null)
                    {
                        callbackOnSelect(mItem);
                    }
                    firstClicOccurs = false;
                }
            }
        }

        /// <summary>
        /// Also resets the label colour to white, with alpha 1 when the item is Ready and 0.2
        /// otherwise. This overrides any colour set earlier by `UpdateDisplay`.
        /// </summary>
        public void SetText(string str)
        {
            text.text = str;

            bool ready = mItem.GetState() == itemTree.eState.Ready;
            text.color = new Color(1f, 1f, 1f, ready ? 1f : 0.2f);
        }

        /// <summary>
        /// Any `fileType` without its own case, including `TextZone`, falls to the default folder
        /// sprite. The sprites are loaded from `Resources` by fixed paths on each call.
        /// </summary>
        public void UpdateDisplay()
        {
            // L'icône dépend du type de contenu
            if (mItem != null)
            {
                switch (mItem.fileType)
                {
                    case eFileType.Sequence:
                        icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/NewUI2017/FileExplorer/icon_bt_sequence");
                        break;

                    case eFileType.Video:
                        icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/NewUI2017/FileExplorer/icon_bt_video");
                        break;

                    case eFileType.Audio:
                        icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/NewUI2017/FileExplorer/icon_bt_audio");
                        break;

                    case eFileType.Image:
                        icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/NewUI2017/FileExplorer/icon_bt_image");
                        break;

                    case eFileType.Error:
                        icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/NewUI2017/FileExplorer/icon_bt_file");
                        text.color = Color.red;
                        break;

                    default:
                        icon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/NewUI2017/FileExplorer/icon_bt_dossier");
                        break;
                }
                
                // Énervé de ne pas savoir rendre invisible la couleur de fond
                // Le plus sale => rendre semi-transparent à 0.01, pour avoir un event dans les canvas
                Color c = this.GetComponent<Image>().color;
                c.a = 0.01f;
                this.GetComponent<Image>().color = c;

                bool ready = mItem.GetState() == itemTree.eState.Ready;
                text.color = new Color(1f, 1f, 1f, ready ? 1f : 0.2f);
            }
        }
        /// <summary>
        /// Each drag phase uses the same five-way branch on `fileType`. `Sequence`, `Error` and any
        /// other unlisted type go to the `Unknow` variants.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            // On met à jour le déplacement
            if (mItem.fileType == eFileType.Video)
            {
                DragManager.OnBeginDragOfVideoFile(mItem);
            }
            else if (mItem.fileType == eFileType.Image)
            {
                DragManager.OnBeginDragOfImageFile(mItem);
            }
            else if (mItem.fileType == eFileType.Audio)
            {
                DragManager.OnBeginDragOfAudioFile(mItem);
            }
            else if(mItem.fileType == eFileType.TextZone)
            {
                DragManager.OnBeginDragOfTextZoneFile(mItem);
            }
            else
            {
                DragManager.OnBeginDragOfUnknowFile(mItem);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (mItem.fileType == eFileType.Video)
            {
                DragManager.OnDragOfVideoFile(mItem);
            }
            else if (mItem.fileType == eFileType.Image)
            {
                DragManager.OnDragOfImageFile(mItem);
            }
            else if (mItem.fileType == eFileType.Audio)
            {
                DragManager.OnDragOfAudioFile(mItem);
            }
            else if (mItem.fileType == eFileType.TextZone)
            {
                DragManager.OnDragOfTextZoneFile(mItem);
            }
            else
            {
                DragManager.OnDragOfUnknowFile(mItem);
            }
        }

        /// <summary>
        /// Only the end phase passes `eventData` on to `DragManager`, so the release pointer data
        /// reaches only that call.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (mItem.fileType == eFileType.Video)
            {
                DragManager.OnEndDragOfVideoFile(mItem, eventData);
            }
            else if (mItem.fileType == eFileType.Image)
            {
                DragManager.OnEndDragOfImageFile(mItem, eventData);
            }
            else if (mItem.fileType == eFileType.Audio)
            {
                DragManager.OnEndDragOfAudioFile(mItem, eventData);
            }
            else if (mItem.fileType == eFileType.TextZone)
            {
                DragManager.OnEndDragOfTextZoneFile(mItem, eventData);
            }
            else
            {
                DragManager.OnEndDragOfUnknowFile(mItem, eventData);
            }
        }
    }
}
