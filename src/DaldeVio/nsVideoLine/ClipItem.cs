/*
 * Abstract base for items placed on a clip line, holding their timing and moving them between
 * lines. startMS and lenMS place the item on the timeline, and localStartMS and localLenMS crop a
 * window inside that span. The cropped properties combine both: the window's offset is added to
 * the timeline start. mClipType separates media clips from punctual clips, and ClipLine code casts
 * each item to MediaItem or PonctualItem according to it. ReplaceClipInOtherline moves an item to
 * another compatible line and keeps its selection. It then calls ChangeOfVideoline, which
 * reparents the GameObject and calls UpdateOnClipChangeOfLine, the hook that subclasses extend.
 */
using System.Collections.Generic;
using MimeVex;
using DaldeVio;
using DaldeVio.nsFileExplorer;
using UnityEngine;

namespace DaldeVio.nsVideoLine
{
    public abstract class ClipItem : BaseItem
    {
        public enum eClipType
        {
            MediaClip,
            PonctualClip
        };

        public enum eAction
        {
            Nothing,
            DragingMove,
            DragingCopy
        };

        /// <summary>
        /// Drag state of the item. In this class it is only shown in the DoGUI dump.
        /// </summary>
        protected eAction mAction = eAction.Nothing;

        /// <summary>
        /// /  SHARED VARIABLES
        /// </summary>
        public eClipType mClipType;
        public ClipLine clipLine = null;
        public Interaction mInteraction = null;
        /// <summary>
        /// Because it uses the as operator, this is null when the item is not a GraphicItem.
        /// </summary>
        public GraphicItem as_GraphicClip { get { return this as GraphicItem; } }
        public float startMS;    // position on the timeline
        public float lenMS;      // lenght on the timeline 

        public float localStartMS;  // local clip cropping
        public float localLenMS;    // local clip cropping

        /// <summary>
        /// The setter changes the length and never the start. With startMS 1000, setting endMS to
        /// 4000 gives lenMS 3000. localEndMS works the same way on the crop window.
        /// </summary>
        public float endMS { get { return startMS + lenMS; } set { lenMS = value - startMS; } }
        public float localEndMS { get { return localStartMS + localLenMS; } set { localLenMS = value - localStartMS; } }

        /// <summary>
        /// Cropped values add the crop offset to the timeline start. For example, startMS 1000,
        /// localStartMS 500 and localLenMS 2000 give a cropped range of 1500–3500 with length 2000,
        /// whatever lenMS is.
        /// </summary>
        public float croppedStartMS { get { return startMS + localStartMS; } }
        public float croppedEndMS { get { return startMS + localStartMS + localLenMS; } }
        public float croppedLenMS { get { return localLenMS; } }

        public GameObject go;

        public abstract float GetMaxPosition();

        public abstract void UpdateDisplay();

        /// <summary>
        /// A list of items that belong to the current drag, reported by count in DoGUI.
        /// </summary>
        public List<BaseItem> allItemToDrag = new List<BaseItem>();

        public ClipItem(eLineItemType itemType, eClipType clipType,ClipLine _clipLine) : base(itemType, _clipLine)
        {
            mClipType = clipType;
        }

        public override void DoGUI(string prevTab,bool onlyImportant)
        {
            base.DoGUI(prevTab, onlyImportant );

            string t = prevTab + "   ";
            GUILayout.Label(t + "CLIP ITEM");
            GUILayout.Label(t + "mClipType: " + mClipType);
            GUILayout.Label(t + "clipLine id: " + (clipLine == null ? "NULL" : clipLine.mId));
           
            GUILayout.Label(t + "startMS: " + startMS);
            GUILayout.Label(t + "lenMS: " + lenMS);
            GUILayout.Label(t + "endMS: " + endMS);
            
            GUILayout.Label(t + "localStartMS: " + localStartMS);
            GUILayout.Label(t + "localLenMS: " + localLenMS);
            GUILayout.Label(t + "localEndMS: " + localEndMS);

            GUILayout.Label(t + "croppedStartMS: " + croppedStartMS);
            GUILayout.Label(t + "croppedEndMS: " + croppedEndMS);
            GUILayout.Label(t + "croppedLenMS: " + croppedLenMS);

            
            // With onlyImportant set, the drag-related fields are left out of the dump.
            if (!onlyImportant)
            {
                GUILayout.Label(t + "mAction: " + mAction);
                GUILayout.Label(t + "allItemToDrag count: " + allItemToDrag.Count);
                GUILayout.Label(t + "baseLineAtDragStart id: " + (baseLineAtDragStart == null ? "NULL" : baseLineAtDragStart.mId));
                GUILayout.Label(t + "lastValidPosMS: " + lastValidPosMS);
                GUILayout.Label(t + "positionBeforeDrag: " + positionBeforeDrag);
                GUILayout.Label(t + "offsetByMasterSelectedBeforeDrag: " + offsetByMasterSelectedBeforeDrag);
                GUILayout.Label(t + "mNumerOfClipThatCanNotBePlacedDuringDrag: " + mNumerOfClipThatCanNotBePlacedDuringDrag);
                GUILayout.Label(t + "mTimeOnDown: " + mTimeOnDown);
            }

            if (mInteraction != null)
            {
                mInteraction.DoGUI(t,onlyImportant);
            }
            else
            {
                GUILayout.Label(t + "mInteraction: NO");
            }

            GUI.color = Color.white;
        }

        /// <summary>
        /// ClipLine treats every item that is not punctual as a MediaItem and casts it to one.
        /// </summary>
        public bool IsPonctualItem()
        {
            return mClipType == eClipType.PonctualClip;
        }

        public virtual void SetInteraction(Interaction it)
        {
            mInteraction = it;
        }

        /// <summary>
        /// Returns p unchanged, with aimented false, unless AimentationTools matches a position
        /// within the pixel distance given in Settings. In that case it returns the corrected
        /// position and sets aimented to true. aimentedPos is whatever AimentationTools wrote.
        /// </summary>
        override public float ComputeAimentation(float p, out bool aimented,out float aimentedPos)
        {
            aimented = false;
            float correctPos;
            if (AimentationTools.AimentationOfClip(this, p, Settings.VideoLineAimentationPixelsLen, out correctPos, out aimentedPos))
            {
                p = correctPos;
                aimented = true;
            }

            return p;
        }

        /// <summary>
        /// Does nothing if newLine rejects the clip, or if the clip is not in this item's own
        /// baseLine. newLine is cast to ClipLine, so any other line type throws.
        /// </summary>
        public void ReplaceClipInOtherline(ClipItem clip, BaseLine newLine)
        {
            if(!newLine.IsCompatibleItem(clip))
                return;

            if (baseLine.mAllItems.Contains(clip))
            {
                // Selection is cleared before the move and restored afterwards, so a selected clip
                // stays selected on its new line.
                bool selected = MainLogicEditeur.IsSelectedClip(clip);
                MainLogicEditeur.UnSelectClip(clip);
                baseLine.mAllItems.Remove(clip);
                
                // AddExistingItemInLine already recomputes the timeline maximum and redraws the
                // new line, but clipLine is only updated after it returns.
                newLine.AddExistingItemInLine(clip);
                clip.clipLine = (ClipLine)newLine;

                clip.ChangeOfVideoline(newLine);    // set the clip.go parent to the line right and unscale it and set its position to zero

                if (selected)
                {
                    MainLogicEditeur.SelectClip(clip);
                }

                // By this point ChangeOfVideoline has set clip.baseLine to newLine, so the
                // recompute and redraw use the new line.
                clip.baseLine.timeline.OnVideosPlacementChange_ReComputeVideoMax();
                clip.UpdateDisplay();
            }
        }

        /// <summary>
        /// The GameObject is placed at the origin of the new line's right area. The clip's display
        /// position is expected to come from UpdateDisplay afterwards.
        /// </summary>
        public void ChangeOfVideoline(BaseLine newVideoLine)
        {
            go.transform.SetParent(newVideoLine.mRight.transform);
            UITools.ResetScale(go);
            UITools.SetPosition(go,0,0);
            
            // baseLine is assigned before the hook runs, so overrides of UpdateOnClipChangeOfLine
            // see the new line.
            baseLine = newVideoLine;
            UpdateOnClipChangeOfLine();
        }

        public virtual void UpdateOnClipChangeOfLine()
        {
            if (mInteraction != null)
            {
                // Lets the attached interaction refresh the clip data it holds from this clip.
                mInteraction.mClipDatas.UpdateByClip(this);
            }
        }
    }
}
