/*
 * Represents a media clip on a timeline line, linking a file-explorer entry to a draggable,
 * resizable UI block. A clip is built either from an explorer entry, untrimmed, or from a sequence
 * XML element. Both paths end in Init, which resolves the media path, creates the block, hooks
 * input, selection and explorer-refresh callbacks, and lays the block out from startMS and lenMS.
 * Trimming goes through SetlocalStartMS and SetlocalEndMS, which clamp the edges and then call the
 * timeline's UpdateApparenceUIAllClip. WriteSequence writes the attributes that ReadSequence reads
 * back.
 */
using MimeVex;
using DaldeVio.nsFileExplorer;
using DaldeVio.nsSelectionManager;
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DaldeVio.nsVideoLine
{
    public class MediaItem : ClipItem
    {
        /// <summary>
        /// Absolute media path. Init takes it from the resolved item, or from localPath when no
        /// item was found.
        /// </summary>
        public string path;
        /// <summary>
        /// Path relative to MimeVex.Settings.ChutierPath with no leading separator. It is the value
        /// written to the sequence and the key used for explorer lookups.
        /// </summary>
        public string localPath;
        /// <summary>
        /// Explorer entry behind the clip. It is null when the lookup in the load constructor
        /// fails, and it is replaced whenever the explorer refresh finds the path again.
        /// </summary>
        public itemTree item;
        /// <summary>
        /// Both constructors set this to 1. On load, only sequences of version 2.2 or later change
        /// it.
        /// </summary>
        public float volume;

        /// <summary>
        /// Behaviour component on the instantiated block. Init assigns it before any call that
        /// colours, selects or initialises the block.
        /// </summary>
        public MediaItemBehavior mClipItemBehavior;

        /// <summary>
        /// True when the owning clip line reports its audio as inactive. Muting is therefore a
        /// state of the line and is not stored per clip.
        /// </summary>
        public bool mute
        {
            get
            {
                return !clipLine.IsAudioActive();
            }
        }

        /// <summary>
        /// Builds an untrimmed clip from an explorer entry: length and local length both equal
        /// it.videoDurationMs, and the local start is 0. For example, a 4000 ms video placed at
        /// 1000 spans 1000 to 5000.
        /// </summary>
        public MediaItem(itemTree it, float _startMS, ClipLine _videoLine, eLineItemType _itemType)
            : base(_itemType, eClipType.MediaClip, _videoLine)
        {
            clipLine = _videoLine;
            volume = 1f;
            Init(it, _startMS, it.videoDurationMs, 0f, it.videoDurationMs);
        }

        /// <summary>
        /// Constructeur func de lecture depuis une sequence
        /// </summary>
        public MediaItem(XmlTextReader rdr, ClipLine _videoLine, eLineItemType _itemType)
            : base(_itemType, eClipType.MediaClip, _videoLine)
        {
            clipLine = _videoLine;
            volume = 1f;
            // ReadSequence must run first, because it fills localPath, startMS, lenMS and the
            // local trim values that the switch and Init use below.
            ReadSequence(rdr);
            // Text, shape and button clips get a fresh template entry instead of a file lookup.
            // Every other type is resolved from the stored localPath, and a miss leaves item null
            // for Init to report.
            switch (_itemType)
            {
                case eLineItemType.TextZone:
                    item = FileExplorer.GetItemNewText();
                    break;
                case eLineItemType.Shape:
                    item = FileExplorer.GetItemNewShape();
                    break;
                case eLineItemType.Bouton:
                    item = FileExplorer.GetItemNewButton();
                    break;
                default:
                    item = FileExplorer.GetItemByPath(localPath);
                    break;
            }
            Init(item, startMS, lenMS, localStartMS, localLenMS);
        }

        /// <summary>
        /// Debug dump that adds this clip's fields under the base output, indented three spaces
        /// deeper, and then resets GUI.color.
        /// </summary>
        public override void DoGUI(string prevTab, bool onlyImportant)
        {
            base.DoGUI(prevTab, onlyImportant);
            string TAB = prevTab + "   ";
            GUILayout.Label(TAB + "MEDIA ITEM");
            GUILayout.Label(TAB + "path: " + path);
            GUILayout.Label(TAB + "localPath: " + localPath);
            GUILayout.Label(TAB + "volume: " + volume);
            GUILayout.Label(TAB + "item: " + ((item != null) ? "Not null" : "NULL"));
            if (item != null)
            {
                GUILayout.Label(TAB + "Video Width / Height: " + item.videoWidth + " , " + item.videoHeight);
            }

            GUI.color = Color.white;
        }

        /// <summary>
        /// Shared setup for both constructors. It resolves path and localPath, creates the timeline
        /// block under baseLine.mRight, and wires input, selection and context-menu hooks. It then
        /// converts startMS and lenMS to pixels to place and size the block.
        /// </summary>
        private void Init(itemTree it, float _startMS, float _lenMS, float _localStartMS, float _localLenMS)
        {
            item = it;
            if (item != null)
            {
                path = item.path;
                localPath = path;
            }
            else
            {
                // This branch is reached only from the load constructor, since the other
                // constructor reads it.videoDurationMs before calling Init. There localPath came
                // from the sequence, so the dialog names the file that could not be found.
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_032", false) + "\n" + localPath);
                path = localPath;
            }

            // Strips the media root folder and a leading separator, so localPath is stored
            // relative to the root. ReadSequence later rebuilds path as root + "/" + localPath.
            if (localPath.Contains(MimeVex.Settings.ChutierPath))
            {
                // Example: with root R, R/clips/a.mp4 becomes /clips/a.mp4 here, then clips/a.mp4
                // after the separator check below.
                localPath = localPath.Substring(MimeVex.Settings.ChutierPath.Length);
            }
            if (localPath[0] == '\\' || localPath[0] == '/')
            {
                localPath = localPath.Substring(1);
            }
            startMS = _startMS;
            lenMS = _lenMS;
            localStartMS = _localStartMS;
            localLenMS = _localLenMS;

            // Instantiates the block prefab under the line's right panel. Scale and position are
            // reset before the real position is applied further down.
            go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/TimelineFlyingVideoItem"));
            go.transform.SetParent(baseLine.mRight.transform);
            UITools.ResetScale(go, true);
            UITools.SetPosition(go, 0, 0);

            // Routes pointer events on the block to OnEventsCallback_Clip, which drives selection
            // and dragging.
            GenericEventsController gec = go.AddComponent<GenericEventsController>();
            gec.AddEventCallback(OnEventsCallback_Clip);

            // Must be assigned before SetDropPossibleColor, SetSelectedState and the behaviour's
            // Init, because all three go through it.
            mClipItemBehavior = go.GetComponent<MediaItemBehavior>();
            SetDropPossibleColor(true);

            // Registers two callbacks with the selection manager. The first asks the editor to
            // delete this clip; the second forwards selection changes to MainLogicEditeur.
            SelectionManager.RegisterCallback(go, delegate(GameObject g)
            {
                EventsManagerEditeur.OnClicDeleteItemInLine(this);
            }, delegate(GameObject g, bool show)
            {
                if (show)
                {
                    MainLogicEditeur.SelectClip(this);
                }
                else
                {
                    MainLogicEditeur.UnSelectClip(this);
                }
            });
            
            // Labels the block with the entry's name, or with the file name without extension when
            // no entry was found.
            go.transform.Find("Content/Mask/Text").GetComponent<Text>().text = (item != null) ? item.name : Path.GetFileNameWithoutExtension(localPath);

            float itemPos, itemLen;
            bool isOutTimeline;
            // The block's x position comes from startMS and its width from lenMS. The
            // out-of-timeline flag is ignored; visibility is decided separately below.
            itemPos = baseLine.PositionMsToPix(startMS, out isOutTimeline);
            UITools.SetPosition(go, itemPos, 0);
            itemLen = baseLine.MsToPix(lenMS);
            UITools.SetSize(go, itemLen, 0);

            go.SetActive(baseLine.ClipIsVisibleInTimeline(startMS, lenMS));

            // Only audio, video, image and text clips get a specific menu target. Shapes and
            // buttons keep the component's default.
            ContextualMenuTarget cmt = go.AddComponent<ContextualMenuTarget>();
            switch (itemType)
            {
                case eLineItemType.Audio:
                    cmt.targetType = ContextualMenuManager.eContextualMenuTarget.ClipAudio;
                    break;
                case eLineItemType.Video:
                    cmt.targetType = ContextualMenuManager.eContextualMenuTarget.ClipVideo;
                    break;
                case eLineItemType.Image:
                    cmt.targetType = ContextualMenuManager.eContextualMenuTarget.ClipImage;
                    break;
                case eLineItemType.TextZone:
                    cmt.targetType = ContextualMenuManager.eContextualMenuTarget.ClipText;
                    break;
            }

            // The behaviour is initialised after layout and the menu target are set, and only then
            // are all clips redrawn.
            mClipItemBehavior.Init(this);

            baseLine.timeline.UpdateApparenceUIAllClip();
            // On every explorer refresh the entry is looked up again by localPath. When found,
            // item and path are replaced and localPath is recomputed with the same root and
            // separator stripping as above. When not found, the old values stay.
            FileExplorer.onUpdateAll.AddListener(delegate
            {
                itemTree newMediaItem = FileExplorer.GetItemByPath(localPath);
                if (newMediaItem != null)
                {
                    item = newMediaItem;

                    path = item.path;
                    localPath = path;
                    if (localPath.Contains(MimeVex.Settings.ChutierPath))
                    {
                        localPath = localPath.Substring(MimeVex.Settings.ChutierPath.Length);
                    }
                    if (localPath[0] == '\\' || localPath[0] == '/')
                    {
                        localPath = localPath.Substring(1);
                    }
                }
                // Unity's overloaded null test is true once the component or its object is
                // destroyed, so a removed clip skips the timeline redraw.
                if (mClipItemBehavior != null && mClipItemBehavior.gameObject != null)
                {
                    baseLine.timeline.UpdateApparenceUIAllClip();
                }
            });
            // New clips start unselected.
            SetSelectedState(false);
        }

        /// <summary>
        /// The rightmost point of the clip is its end after cropping.
        /// </summary>
        public override float GetMaxPosition()
        {
            return croppedEndMS;
        }

        public override void Destroy()
        {
            if (go != null)
            {
                GameObject.Destroy(go);
            }
            go = null;
        }

        /// <summary>
        /// Moves the clip, redraws the timeline and recomputes the video maximum, then notifies
        /// position listeners with the new start.
        /// </summary>
        public override void SetPosition(float posMs)
        {
            startMS = posMs;
            baseLine.timeline.UpdateApparenceUIAllClip();
            baseLine.timeline.OnVideosPlacementChange_ReComputeVideoMax();
            InvokeOnSetPosition(posMs);
        }
        /// <summary>
        /// With the flag set, returns the start after cropping; otherwise returns the raw startMS.
        /// </summary>
        public override float GetPosition(bool takeInCoutCropOnClips)
        {
            float ret = (takeInCoutCropOnClips) ? croppedStartMS : startMS;
            return ret;
        }

        public override float GetLocalStartMs()
        {
            return localStartMS;
        }

        public override float GetLocalEndMs()
        {
            return localEndMS;
        }
        public override float GetLocalLenMS()
        {
            return localLenMS;
        }

        /// <summary>
        /// Delegates to ClipCanBePlacedAtGivenPosition, which tests the trimmed range rather than
        /// the raw start.
        /// </summary>
        public override bool ItemCanBePlacedAtGivenPosition(float posMs)
        {
            return ClipCanBePlacedAtGivenPosition(posMs);
        }

        public override void SetDropPossibleColor(bool dropPossible)
        {
            mClipItemBehavior.SetDropPossibleColor(dropPossible);
        }

        /// <summary>
        /// Redraws all clips, then shows the block only while ClipIsVisibleInTimeline accepts the
        /// span from startMS over lenMS.
        /// </summary>
        public override void UpdateDisplay()
        {
            baseLine.timeline.UpdateApparenceUIAllClip();
            go.SetActive(baseLine.ClipIsVisibleInTimeline(startMS, lenMS));
        }

        public override void SetSelectedState(bool selected)
        {
            mClipItemBehavior.SetSelectedState(selected);
        }

        /// <summary>
        /// Text, shape and button clips always count as dynamic. An image counts only when it
        /// carries an interaction; video, audio and any other type never do.
        /// </summary>
        public bool IsDynamicClip()
        {
            bool ret = false;
            switch (itemType)
            {
                case eLineItemType.TextZone:
                    {
                        ret = true;
                        break;
                    }
                case eLineItemType.Shape:
                    {
                        ret = true;
                        break;
                    }
                case eLineItemType.Bouton:
                    {
                        ret = true;
                        break;
                    }
                case eLineItemType.Image:
                    {
                        if (mInteraction != null)
                        {
                            ret = true;
                        }
                        break;
                    }
            }
            return ret;
        }

        /// <summary>
        /// Moves the left trim edge. A relative posMs is first made absolute by adding startMS.
        /// Video and audio keep startMS and change localStartMS. Image, text, shape and button
        /// clips move startMS itself and keep endMS.
        /// </summary>
        public void SetlocalStartMS(float posMs, bool posMsIsAbsoluteValue)
        {
            if (posMsIsAbsoluteValue == false)
            {
                posMs = posMs + startMS;
            }

            // Video and audio clamp the edge between startMS and one second before the cropped
            // end. Example: with startMS 5000 and croppedEndMS 12000, a relative 9000 gives 14000,
            // which is clamped to 11000, so localStartMS becomes 6000.
            if (itemType == eLineItemType.Video || itemType == eLineItemType.Audio)
            {
                // localEndMS is read before the trim and written back after it, so the right edge
                // stays where it was whatever assigning localStartMS does.
                float le = localEndMS;

                if (posMs <= startMS)
                {
                    posMs = startMS;
                }
                if (posMs >= croppedEndMS - 1000)
                {
                    posMs = croppedEndMS - 1000;
                }
                localStartMS = posMs - startMS;

                localEndMS = le;
            }

            // Other types get only the upper clamp, so their start can move left freely. endMS is
            // saved and restored, and localLenMS follows. Example: startMS 2000, endMS 8000 and an
            // absolute 3000 give startMS 3000 and localLenMS 5000.
            if (itemType == eLineItemType.Image || itemType == eLineItemType.TextZone || itemType == eLineItemType.Shape || itemType == eLineItemType.Bouton)
            {
                float e = endMS;

                if (posMs >= croppedEndMS - 1000)
                {
                    posMs = croppedEndMS - 1000;
                }
                startMS = posMs;

                endMS = e;
                localLenMS = endMS - startMS;
            }

            // These casts assume the runtime class matches itemType; a mismatch throws
            // InvalidCastException. They copy the new bounds into the textZone or shape field.
            if (itemType == eLineItemType.TextZone)
            {
                TextItem tit = (TextItem)this;
                tit.textZone.mStartMs = tit.startMS;
                tit.textZone.mEndMs = tit.endMS;
            }

            if (itemType == eLineItemType.Shape)
            {
                ShapeItem tit = (ShapeItem)this;
                tit.shape.mStartMs = tit.startMS;
                tit.shape.mEndMs = tit.endMS;
            }

            if (itemType == eLineItemType.Bouton)
            {
                ButtonItem tit = (ButtonItem)this;
                tit.textZone.mStartMs = tit.startMS;
                tit.textZone.mEndMs = tit.endMS;
            }

            // Listeners receive localEndMS even when only the start moved. The timeline is then
            // redrawn and the video maximum recomputed.
            InvokeOnChangeSize(localEndMS);

            baseLine.timeline.UpdateApparenceUIAllClip();
            baseLine.timeline.OnVideosPlacementChange_ReComputeVideoMax();
        }

        /// <summary>
        /// Moves the right trim edge, converting a relative posMs as SetlocalStartMS does. Every
        /// type keeps at least one second after the cropped start.
        /// </summary>
        public void SetlocalEndMS(float posMs, bool posMsIsAbsoluteValue)
        {
            if (posMsIsAbsoluteValue == false)
            {
                posMs = posMs + startMS;
            }

            // Video and audio are also capped at endMS. The cap runs last, so it wins if the
            // bounds cross. Example: with startMS 5000, croppedStartMS 6000 and endMS 15000, a
            // relative 500 gives 5500, which is raised to 7000, so localEndMS is 2000.
            if (itemType == eLineItemType.Video || itemType == eLineItemType.Audio)
            {
                if (posMs <= croppedStartMS + 1000)
                {
                    posMs = croppedStartMS + 1000;
                }
                if (posMs >= endMS)
                {
                    posMs = endMS;
                }
                localEndMS = posMs - startMS;
            }

            // Other types have no upper limit: endMS follows the pointer, and localLenMS is
            // recomputed from the unchanged startMS.
            if (itemType == eLineItemType.Image || itemType == eLineItemType.TextZone || itemType == eLineItemType.Shape || itemType == eLineItemType.Bouton)
            {
                if (posMs <= croppedStartMS + 1000)
                {
                    posMs = croppedStartMS + 1000;
                }
                endMS = posMs;
                localLenMS = endMS - startMS;
            }

            if (itemType == eLineItemType.TextZone)
            {
                TextItem tit = (TextItem)this;
                tit.textZone.mStartMs = tit.startMS;
                tit.textZone.mEndMs = tit.endMS;
            }

            if (itemType == eLineItemType.Shape)
            {
                ShapeItem tit = (ShapeItem)this;
                tit.shape.mStartMs = tit.startMS;
                tit.shape.mEndMs = tit.endMS;
            }

            if (itemType == eLineItemType.Bouton)
            {
                ButtonItem tit = (ButtonItem)this;
                tit.textZone.mStartMs = tit.startMS;
                tit.textZone.mEndMs = tit.endMS;
            }

            InvokeOnChangeSize(localEndMS);

            baseLine.timeline.UpdateApparenceUIAllClip();
            baseLine.timeline.OnVideosPlacementChange_ReComputeVideoMax();
        }

        /// <summary>
        /// Toggles the block's visibility without redrawing the timeline, unlike UpdateDisplay.
        /// </summary>
        public void UpdateVisibility()
        {
            go.SetActive(baseLine.ClipIsVisibleInTimeline(startMS, lenMS));
        }


        /// <summary>
        /// Pointer handler wired in Init. BeginDrag fixes the drag mode that Drag and EndDrag then
        /// follow. Down updates the selection according to modifier keys and the active toolbar
        /// tool.
        /// </summary>
        private void OnEventsCallback_Clip(GenericEventsController.eEventType type, BaseEventData eventData)
        {
            switch (type)
            {
                case GenericEventsController.eEventType.BeginDrag:
                    allItemToDrag.Clear();

                    allItemToDrag = SelectionManager.BuildSelectedClipMarkerItemList();
                    // The undo start state is recorded for every item about to be dragged before
                    // anything moves.
                    UndoManager.RecStartState(allItemToDrag, eUndoAction.DragMediaClip);

                    // Each dragged item stores its offset from the pointer, its start before the
                    // drag and its offset from this clip. Example: with the pointer at 7000, this
                    // clip at 5000 and another at 9000, the pointer offsets are 2000 and -2000 and
                    // the offsets from this clip are 0 and 4000.
                    float dragPosOnTimelineInMs = baseLine.ConvertMousePositionToMs();
                    foreach (BaseItem item in allItemToDrag)
                    {
                        item.offsetDragMS = dragPosOnTimelineInMs - item.GetPosition(false);
                        item.positionBeforeDrag = item.GetPosition(false);
                        item.offsetByMasterSelectedBeforeDrag = item.GetPosition(false) - GetPosition(false);
                    }

                    // Left Alt or the Duplicate tool starts a copy drag; otherwise the clip is
                    // moved. mAction keeps the choice for the following Drag and EndDrag events.
                    if (Input.GetKey(KeyCode.LeftAlt) || ToolbarTimeline.GetCurrentTool() == ToolbarTimeline.eTool.Duplicate)
                    {
                        mAction = eAction.DragingCopy;
                        DragManager.OnBeginDragClipCopy(this);
                    }
                    else
                    {
                        mAction = eAction.DragingMove;
                        DragManager.OnBeginDragClip(this, dragPosOnTimelineInMs);
                    }
                    break;

                case GenericEventsController.eEventType.Down:

                    mTimeOnDown = Time.time;

                    // Cacher la Cadre pour eviter d'avoir son bord dans l'image
                    mClipItemBehavior.Cadre.SetActive(false);

                    // Shift or the multi-track tool selects this clip plus every item after the
                    // pointer on the whole timeline. The single-track tool below does the same for
                    // this line only.
                    if (Input.GetKey(KeyCode.LeftShift) || ToolbarTimeline.GetCurrentTool() == ToolbarTimeline.eTool.MoveMultiPistes)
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
                    else if (Input.GetKey(KeyCode.LeftAlt))
                    {
                        // Left Alt adds this clip to the selection without clearing it.
                        SelectionManager.Select(go, true);
                    }
                    else if (Input.GetKey(KeyCode.LeftControl))
                    {
                        // Left Control toggles selection. Unselecting this clip reopens the
                        // options window for the last selected item, if that item is a clip.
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
                        // A plain press on an already selected clip leaves the selection alone, so
                        // a following drag moves the whole selection.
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
                            // A copy made with the Duplicate tool switches the toolbar back to
                            // Selection, so the tool applies to a single drag.
                            if (ToolbarTimeline.GetCurrentTool() == ToolbarTimeline.eTool.Duplicate)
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

                    // At the end of any drag, the guide line is hidden via
                    // ShowAimentationLine(false, 0).
                    MainLogicEditeur.mTimeLine.ShowAimentationLine(false, 0);
                    break;

                case GenericEventsController.eEventType.Enter:
                    break;

                case GenericEventsController.eEventType.Exit:
                    break;
            }
        }

        /// <summary>
        /// For the six listed types, asks the line whether the trimmed range is free of other
        /// clips; baseLine must then be a VideoLine or the cast throws. Example: p 2000,
        /// localStartMS 500 and localLenMS 3000 test 2500 to 5500. Other types always pass.
        /// </summary>
        public bool ClipCanBePlacedAtGivenPosition(float p)
        {
            bool ret = true;

			if (itemType == eLineItemType.Video || itemType == eLineItemType.Image || itemType == eLineItemType.TextZone || itemType == eLineItemType.Shape || itemType == eLineItemType.Bouton || itemType == eLineItemType.Audio)
			{
				ret = ((VideoLine)baseLine).SpaceAvailableToPlaceAClipExceptMe(p + localStartMS, p + localStartMS + localLenMS, this);
            }
            return ret;
        }

        public bool ClipIsVisibleInTimeline()
        {
            return baseLine.ClipIsVisibleInTimeline(startMS, lenMS);
        }

        /// <summary>
        /// Audio, image and video clips are incoherent when item is null, or when the explorer
        /// returns nothing or an Error or Unknow entry for item.path. Other types always report
        /// true.
        /// </summary>
        public bool IsCoherent()
        {
            bool ret = false;

            if (itemType == eLineItemType.Audio
                || itemType == eLineItemType.Image
                || itemType == eLineItemType.Video)
            {
                itemTree tmpMediaItem = (item != null) ? FileExplorer.GetItemByPath(item.path) : null;

                if (tmpMediaItem == null ||
                    tmpMediaItem.fileType == eFileType.Error ||
                    tmpMediaItem.fileType == eFileType.Unknow)
                {
                   ret = true;
                }
            }

            return !ret;
        }

        /// <summary>
        /// localStartMS and localLenMS are optional and default to an untrimmed clip. offsetDragMS
        /// is required. volume is read only from sequence files of version 2.2 or later, so older
        /// files keep the volume of 1 that the constructor sets.
        /// </summary>
        public override void ReadSequence(XmlTextReader rdr)
        {
            localPath = rdr.GetAttribute("localPath");
            // When the lookup succeeds, Init later replaces this path with the resolved entry's
            // path.
            path = MimeVex.Settings.ChutierPath + "/" + localPath;
            startMS = SequenceManager.ParseFloat(rdr.GetAttribute("startMS"));
            lenMS = SequenceManager.ParseFloat(rdr.GetAttribute("lenMS"));

            localStartMS = 0;
            localLenMS = lenMS;

            if (rdr.GetAttribute("localStartMS") != null)
            {
                localStartMS = SequenceManager.ParseFloat(rdr.GetAttribute("localStartMS"));
            }
            if (rdr.GetAttribute("localLenMS") != null)
            {
                localLenMS = SequenceManager.ParseFloat(rdr.GetAttribute("localLenMS"));
            }

            offsetDragMS = SequenceManager.ParseFloat(rdr.GetAttribute("offsetDragMS"));

            if (SequenceManager.mCurrentSequenceFileVersion >= 2.2f)
                volume = SequenceManager.ParseFloat(rdr.GetAttribute("volume"));
        }

        /// <summary>
        /// Floats are written with the invariant culture, so the text does not depend on the
        /// machine locale. Volume is written on every save.
        /// </summary>
        public override void WriteSequence(XmlTextWriter writer)
        {
            SequenceManager.WriteAttribute(writer, "localPath", localPath);
            SequenceManager.WriteAttribute(writer, "startMS", startMS.ToString(CultureInfo.InvariantCulture));
            SequenceManager.WriteAttribute(writer, "lenMS", lenMS.ToString(CultureInfo.InvariantCulture));

            SequenceManager.WriteAttribute(writer, "localStartMS", localStartMS.ToString(CultureInfo.InvariantCulture));
            SequenceManager.WriteAttribute(writer, "localLenMS", localLenMS.ToString(CultureInfo.InvariantCulture));

            SequenceManager.WriteAttribute(writer, "offsetDragMS", offsetDragMS.ToString(CultureInfo.InvariantCulture));
            SequenceManager.WriteAttribute(writer, "volume", volume.ToString(CultureInfo.InvariantCulture));
        }

        public override void WriteSequence(MemoryStream ms)
        {

        }

        public override void ReadSequence(MemoryStream ms)
        {

        }
    }
}
