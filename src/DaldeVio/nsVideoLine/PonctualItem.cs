/*
 * Base for zero-length timeline markers, each carrying an interaction of a given type. The
 * new-item constructor builds the marker and then registers it with InteractionsManager. The load
 * constructor instead hands the XML reader to InteractionsManager inside ReadSequence before
 * building. Init creates a fixed-width block and wires pointer and selection callbacks the way the
 * media clip does, and drags go through DragManager. Length and local-range getters return 0, and
 * WriteSequence writes startMS and then delegates to the interaction.
 */
using DaldeVio.nsSelectionManager;
using System.Globalization;
using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DaldeVio.nsVideoLine
{
  public abstract class PonctualItem : ClipItem
  {
        /// <summary>
        /// Behaviour on the instantiated block. Init assigns it before colouring or initialising
        /// the block.
        /// </summary>
        public PonctualItemBehavior mClipItemBehavior;
        /// <summary>
        /// Interaction type passed to InteractionsManager both when creating and when loading.
        /// </summary>
        MimeVex.eInteractionType mInteractionType;

        /// <summary>
        /// Builds a marker at _posMs, then registers a new interaction of the given type for it.
        /// </summary>
        public PonctualItem(eLineItemType itemType, float _posMs, ClipLine _clipLine, MimeVex.eInteractionType interactionType)
            : base(itemType, eClipType.PonctualClip, _clipLine)
        {
            startMS = _posMs;
            mInteractionType = interactionType;
            Init(_posMs);
            MimeVex.InteractionsManager.AddInteraction(mInteractionType, this);
        }

        public PonctualItem(eLineItemType itemType, XmlTextReader rdr, ClipLine _clipLine, MimeVex.eInteractionType interactionType)
            : base(itemType, eClipType.PonctualClip, _clipLine)
        {
            // The type must be stored before ReadSequence, which passes it to InteractionsManager.
            // Init needs the startMS that ReadSequence sets, and UpdateDisplay then refreshes the
            // block's appearance and visibility.
            mInteractionType = interactionType;
            ReadSequence(rdr);
            Init(startMS);
            UpdateDisplay();
        }

        public override void DoGUI(string prevTab, bool onlyImportant)
        {
            base.DoGUI(prevTab, onlyImportant);
            string TAB = prevTab + "   ";
            UnityEngine.GUILayout.Label(TAB + "PONCTUAL ITEM");
            UnityEngine.GUILayout.Label(TAB + "mInteractionType: " + mInteractionType);

            UnityEngine.GUI.color = Color.white;
        }

        /// <summary>
        /// Virtual so subclasses can extend setup. Length and local length are forced to 0. The
        /// block is placed from startMS but always given a fixed width of 38 pixels, and its
        /// visibility is tested with a zero length.
        /// </summary>
        protected virtual void Init(float _posMs)
        {
            startMS = _posMs;
            lenMS = 0;
            localLenMS = 0;

            go = UnityEngine.GameObject.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefabs/NewUI2017/Timeline/TimelinePonctualItem"));
            go.transform.SetParent(baseLine.mRight.transform);
            UITools.ResetScale(go, true);
            UITools.SetPosition(go, 0, 0);

            GenericEventsController gec = go.AddComponent<GenericEventsController>();
            gec.AddEventCallback(OnEventsCallback_Clip);

            mClipItemBehavior = go.GetComponent<PonctualItemBehavior>();
            SetDropPossibleColor(true);

            // Same selection hooks as the media clip: the first callback deletes the marker, and
            // the second forwards selection changes.
            SelectionManager.RegisterCallback(go, 
                delegate (UnityEngine.GameObject g) {
                    EventsManagerEditeur.OnClicDeleteItemInLine(this);
                }, 
                delegate (UnityEngine.GameObject g, bool show) {
                    if (show)
                    {
                        MainLogicEditeur.SelectClip(this);
                    }
                    else
                    {
                        MainLogicEditeur.UnSelectClip(this);
                    }
                }
            );

            float itemPos, itemLen;
            bool isOutTimeline;
            itemPos = baseLine.PositionMsToPix(startMS, out isOutTimeline);
            UITools.SetPosition(go, itemPos, 0);
            itemLen = 38.0f;
            UITools.SetSize(go, itemLen, 0);

            go.SetActive(baseLine.ClipIsVisibleInTimeline(startMS, 0));

            mClipItemBehavior.Init(this);
        }
        /// <summary>
        /// Mirrors the media clip handler. Here the undo start state uses DragPonctualClip and is
        /// recorded after DragManager is told the drag began.
        /// </summary>
        protected virtual void OnEventsCallback_Clip(GenericEventsController.eEventType type, BaseEventData eventData)
        {
            switch (type)
            {
                case GenericEventsController.eEventType.BeginDrag:
                    allItemToDrag.Clear();

                    allItemToDrag = SelectionManager.BuildSelectedClipMarkerItemList();

                    float dragPosOnTimelineInMs = baseLine.ConvertMousePositionToMs();
                    foreach (BaseItem item in allItemToDrag)
                    {
                        // Each dragged item stores its distance from the pointer, its start before
                        // the drag and its offset from this marker.
                        item.offsetDragMS = dragPosOnTimelineInMs - item.GetPosition(false);
                        item.positionBeforeDrag = item.GetPosition(false);
                        item.offsetByMasterSelectedBeforeDrag = item.GetPosition(false) - GetPosition(false);
                    }

                    if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftAlt) || ToolbarTimeline.GetCurrentTool() == ToolbarTimeline.eTool.Duplicate)
                    {
                        mAction = eAction.DragingCopy;
                        DragManager.OnBeginDragClipCopy(this);
                    }
                    else
                    {
                        mAction = eAction.DragingMove;
                        DragManager.OnBeginDragClip(this, dragPosOnTimelineInMs);
                    }
                    UndoManager.RecStartState(allItemToDrag, eUndoAction.DragPonctualClip);
                    break;

                case GenericEventsController.eEventType.Down:

                    mTimeOnDown = UnityEngine.Time.time;

                    // Cacher la Cadre pour eviter d'avoir son bord dans l'image
                    mClipItemBehavior.Cadre.SetActive(false);

                    // Shift or the multi-track tool selects every item after the pointer on the
                    // whole timeline; the single-track tool does so only on this line. This marker
                    // is added in both cases.
                    if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftShift) || ToolbarTimeline.GetCurrentTool() == ToolbarTimeline.eTool.MoveMultiPistes)
                    {
                        dragPosOnTimelineInMs = baseLine.ConvertMousePositionToMs();
                        BaseItem[] itemsFound = baseLine.timeline.GetAllItemAfterPosition(dragPosOnTimelineInMs);
                        SelectionManager.UnSelectAll();
                        foreach (BaseItem i in itemsFound)
                        {
                            SelectionManager.Select((i as ClipItem).go, true);
                        }
                        SelectionManager.Select(go, true);
                    }
                    else if (ToolbarTimeline.GetCurrentTool() == ToolbarTimeline.eTool.MovePiste)
                    {
                        dragPosOnTimelineInMs = baseLine.ConvertMousePositionToMs();
                        BaseItem[] itemsFound = baseLine.GetAllItemAfterPosition(dragPosOnTimelineInMs);
                        SelectionManager.UnSelectAll();
                        foreach (BaseItem i in itemsFound)
                        {
                            SelectionManager.Select((i as ClipItem).go, true);
                        }
                        SelectionManager.Select(go, true);
                    }
                    else if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftAlt))
                    {
                        SelectionManager.Select(go, true);
                    }
                    else if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftControl))
                    {
                        // Left Control toggles selection. Unselecting reopens the options window
                        // for the last selected item when that item is a clip.
                        if (SelectionManager.IsSelected(go))
                        {
                            SelectionManager.UnSelect(go);

                            // On ouvre la ZoneOption avec le dernier item de la selectionManager (si itemType == clip)
                            SelectableItem si = SelectionManager.GetLastSelectableItem();
                            if (si != null && si.type == eSelectionItemType.Clip)
                            {
                                ClipItem mediaItem = si.GetComponent<ClipItemBehavior>().mClipItem;
                                ZoneOptions.OpenWindowByClipItem(mediaItem);
                            }
                        }
                        else
                        {
                            EventsManagerEditeur.OnClicClip(this);
                        }
                    }
                    else if (!SelectionManager.IsSelected(go))
                    {
                        // A plain press on a selected marker keeps the selection, so a drag moves
                        // all of it.
                        EventsManagerEditeur.OnClicClip(this);
                    }
                    break;

                case GenericEventsController.eEventType.Up:
                    break;

                case GenericEventsController.eEventType.Drag:
                    switch (mAction)
                    {
                        case eAction.DragingCopy:
                            DragManager.OnDragClipCopy(this);
                            break;

                        case eAction.DragingMove:
                            DragManager.OnDragClip(this);
                            break;
                    }
                    break;

                case GenericEventsController.eEventType.EndDrag:
                    switch (mAction)
                    {
                        case eAction.DragingCopy:
                            DragManager.OnEndDragClipCopy(this);
                            // A copy made with the Duplicate tool returns the toolbar to the
                            // Selection tool.
                            if (ToolbarTimeline.GetCurrentTool()==ToolbarTimeline.eTool.Duplicate)
                            {
                                ToolbarTimeline.UnSelectAll();
                                ToolbarTimeline.Select(ToolbarTimeline.eTool.Selection);
                                ToolbarTimeline.SetCurrentTool(ToolbarTimeline.eTool.Selection);
                            }
                            break;

                        case eAction.DragingMove:
                            DragManager.OnEndDragClip(this);
                            break;
                    }

                    MainLogicEditeur.mTimeLine.ShowAimentationLine(false, 0);
                    break;

                case GenericEventsController.eEventType.Enter:
                    break;

                case GenericEventsController.eEventType.Exit:
                    break;
            }
        }

        /// <summary>
        /// A marker has no length, so its start is also its furthest point.
        /// </summary>
        public override float GetMaxPosition()
        {
            return startMS;
        }

        public override void Destroy()
        {
            if (go != null)
            {
                UnityEngine.GameObject.Destroy(go);
            }
            go = null;
        }

        /// <summary>
        /// Refreshes only this block's appearance, not every clip, then recomputes the video
        /// maximum and notifies position listeners.
        /// </summary>
        public override void SetPosition(float posMs)
        {
            startMS = posMs;
            mClipItemBehavior.UpdateApparenceUI();
            baseLine.timeline.OnVideosPlacementChange_ReComputeVideoMax();
            InvokeOnSetPosition(posMs);
        }
        /// <summary>
        /// The crop flag is ignored, so the result is always startMS.
        /// </summary>
        public override float GetPosition(bool takeInCoutCropOnClips)
        {
            float ret = startMS;
            return ret;
        }        

        /// <summary>
        /// The local range getters return 0 because a marker spans no media.
        /// </summary>
        public override float GetLocalStartMs()
        {
            return 0;
        }

        public override float GetLocalEndMs()
        {
            return 0;
        }
        public override float GetLocalLenMS()
        {
            return 0;
        }

        public override bool ItemCanBePlacedAtGivenPosition(float posMs)
        {
            return ClipCanBePlacedAtGivenPosition(posMs);
        }

        public override void SetDropPossibleColor(bool dropPossible)
        {
            mClipItemBehavior.SetDropPossibleColor(dropPossible);
        }

        public override void UpdateDisplay()
        {
            mClipItemBehavior.UpdateApparenceUI();
            go.SetActive(baseLine.ClipIsVisibleInTimeline(startMS, 0));
        }

        public override void SetSelectedState(bool selected)
        {
            mClipItemBehavior.SetSelectedState(selected);
        }

        /// <summary>
        /// Checks a zero-width range at p on the line, so the marker is refused only where that
        /// call reports the point as taken. baseLine must be a VideoLine.
        /// </summary>
        public bool ClipCanBePlacedAtGivenPosition(float p)
        {
            bool ret = true;
            
            ret = ((VideoLine)baseLine).SpaceAvailableToPlaceAClipExceptMe(p, p, this);
            

            return ret;
        }
        /// <summary>
        /// Only startMS is read here. InteractionsManager reads the remaining attributes for the
        /// stored type.
        /// </summary>
        public override void ReadSequence(XmlTextReader rdr)
        {
            startMS = SequenceManager.ParseFloat(rdr.GetAttribute("startMS"));
            MimeVex.InteractionsManager.AddInteraction(rdr, mInteractionType, this);
        }

        /// <summary>
        /// Requires mInteraction to be set; the interaction appends its own attributes after
        /// startMS.
        /// </summary>
        public override void WriteSequence(XmlTextWriter writer)
        {
            SequenceManager.WriteAttribute(writer, "startMS", startMS.ToString(CultureInfo.InvariantCulture));
            mInteraction.WriteSequence(writer);
        }
  }
}
