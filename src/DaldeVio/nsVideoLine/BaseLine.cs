/*
 * Abstract base for the timeline's tracks: a Unity MonoBehaviour that owns the list of items on
 * the track and passes every millisecond and pixel conversion to its TimeLineEditeur. Subclasses
 * supply the compatibility checks, XML and stream save and load, display updates, and item
 * insertion and removal. This class provides lookups by id and by position, bulk hiding and
 * restoring of items, and cleanup through the editor's delete event.
 */
using MimeVex;
using DaldeVio.nsFileExplorer;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DaldeVio.nsVideoLine
{
    public abstract class BaseLine : MonoBehaviour, LoadSaveSequence
    {
        #region VARIABLES
        public TimeLineEditeur timeline;
        public string mId = string.Empty;   //identifiant GUID généré à la main (on ne gènère pas d'ID lors du ReadSequence)
        /// <summary>
        /// Shared with callers: GetItemList hands out this same list, so any change made through it
        /// alters the track.
        /// </summary>
        public List<BaseItem> mAllItems = new List<BaseItem>(); //tout nos items dans la track
        public GameObject mRight = null;
        public GameObject mLeft = null;
        public GameObject mBlackMask = null;
        #endregion
        #region MONOBEHAVIOUR
        //Constructeur
        protected BaseLine()
        {
        }
        /// <summary>
        /// AudioLine.Start calls this after setting typeLine.
        /// </summary>
        public virtual void Init()
        {
            initDone = true;
        }
        public virtual void Clean()
        {
            // The loop ends only if each OnClicDeleteItemInLine call removes mAllItems[0] from
            // this list; otherwise it keeps repeating on the same item.
            while (mAllItems.Count > 0)
            {
                EventsManagerEditeur.OnClicDeleteItemInLine(mAllItems[0]);
            }
            mAllItems.Clear();
        }
        #endregion
        #region INIT
        public eLineType typeLine;
        public abstract bool IsCompatibleItem(eLineItemType t);
        public abstract bool IsCompatibleFileType(eFileType ft);
        public abstract bool IsCompatibleInteractionType(eInteractionType it);
        public abstract bool IsCompatibleClip(ClipItem c);
        public bool initDone;
        #endregion
        #region EVENTS
        #endregion
        #region GET/SET PROPERTIES
        public string GetTextLine()
        {
            // Returns "Unknow" when the label path is not in the hierarchy; a Transform that is
            // found must carry a Text component.
            Transform tr1 = transform.Find("LineElements/Left/Content/BoxText/Text");
            return tr1 == null ? "Unknow" : tr1.GetComponent<Text>().text;
        }
        public void SetId(string id)
        {
            mId = id;
        }

        /// <summary>
        /// Retourne la position en ms d'un media à l'endroit ou on a lacher le clique
        /// </summary>
        public float ConvertMousePositionToMs()
        {
            return ConvertScreenPositionToMs(Input.mousePosition.x);
        }
        /// <summary>
        /// Retourne la position en ms d'un media à l'endroit ou on a lacher le clique
        /// </summary>
        /// <param name="posx"></param>
        public float ConvertScreenPositionToMs(float posx)
        {
            // The conversion uses the line under the mouse, as tracked by DragManager, not this
            // line, and returns 0 when the mouse is over no line.
            if (DragManager.mMouseIsOnLine == null)
            {
                return 0f;
            }
            // The screen x is first shifted into the timeline rect's pixel space and then
            // converted to ms; a negative result is returned unchanged.
            float mouse = GetPixPositionInTimelineRectGivingScreenPosition(posx);
            float masterTimePosOnDragStart = -1f;
            masterTimePosOnDragStart = DragManager.mMouseIsOnLine.PositionPixToMs(mouse);
            if (masterTimePosOnDragStart < 0)
            {
            }
            return masterTimePosOnDragStart;
        }
        /// <summary>
        /// Retourne la position en pix dans le rect de la timeline (malgé les décalages)
        /// </summary>
        /// <param name="pos"></param>
        public float GetPixPositionInTimelineRectGivingScreenPosition(float pos)
        {
            return timeline.GetPixPositionInTimelineRectGivingScreenPosition(pos);
        }
        #region POSITION BY MS/PIX FUNCTIONS
        /// <summary>
        /// These helpers only forward to timeline, which must be assigned before any of them is
        /// called.
        /// </summary>
        public float PositionMsToPix(float ms, out bool isInsideVisibleTimeline)
        {
            return timeline.PositionMsToPix(ms, out isInsideVisibleTimeline);
        }
        public float PositionPixToMs(float pix)
        {
            return timeline.PositionPixToMs(pix);
        }
        public bool ClipIsVisibleInTimeline(float startMs, float lenMs)
        {
            return timeline.VideoIsVisibleInTimeline(startMs, lenMs);
        }
        public float MsToPix(float ms)
        {
            return timeline.MsToPix(ms);
        }
        public float PixToMs(float pix)
        {
            return timeline.PixToMs(pix);
        }
        #endregion
        public BaseItem GetItemById(string id)
        {
            // A linear search that returns the first item whose id matches, or null when none
            // does.
            foreach (BaseItem vid in mAllItems)
            {
                if (vid.id == id)
                {
                    return vid;
                }
            }
            return null;
        }
        public BaseItem[] GetAllItemAfterPosition(float posMs)
        {
            List<BaseItem> items = new List<BaseItem>();
            foreach (BaseItem vid in mAllItems)
            {
                // The cropped position is compared and the bound is inclusive: with items at 1000
                // and 2500 ms and posMs 1000, both are returned; with 1001, only the second.
                if (vid.GetPosition(true) >= posMs)
                {
                    items.Add(vid);
                }
            }
            return items.ToArray();
        }


        /// <summary>
        /// Sera appelé quand l'affichage vaudra être modifié rapidement, on cache tout les éléments sauf les vidéos
        /// </summary>
        public void HideAllExceptVideo()
        {
            // Each item decides what to hide; BaseItem's default does nothing.
            foreach (BaseItem videoItem in mAllItems)
            {
                videoItem.HideAllExceptVideo();
            }
        }
        public void RestaureFromHideAllExceptVideo()
        {
            foreach (BaseItem videoItem in mAllItems)
            {
                videoItem.RestaureFromHideAllExceptVideo();
            }
        }

        /// <summary>
        /// Checks only the item's type, through the subclass's abstract check.
        /// </summary>
        public bool IsCompatibleItem(BaseItem it)
        {
            return IsCompatibleItem(it.itemType);
        }

        public List<BaseItem> GetItemList()
        {
            return mAllItems;
        }
        #endregion
        #region SAVE & LOAD XML
        public abstract void ReadSequence(XmlTextReader rdr);
        public abstract void WriteSequence(XmlTextWriter writer);
        public abstract void WriteSequence(System.IO.MemoryStream ms);
        public abstract void ReadSequence(System.IO.MemoryStream ms);
        #endregion
        #region INPUTS/CALLS
        public abstract void UpdateDisplay();
        public abstract BaseItem AddItemInLine(float posMS, object obj);
        public abstract void AddExistingItemInLine(BaseItem vid);
        public abstract void RemoveItemInLine(BaseItem vid);
        #endregion
    }
}
