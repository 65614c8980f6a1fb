/*
 * Runs an abstract timeline track that holds clip items. Init wires the track's UI once: event
 * callbacks on the right and left areas, plus sound and delete buttons. It also creates two hidden
 * "flying" objects that preview where a dragged video or interaction would land.
 * SpaceAvailableToPlaceAClipExceptMe is the overlap test behind the green/red drop colour of both
 * previews. The rest gathers facts over the items (furthest end, coherence, media list, clip at a
 * time) or changes the list, and each change recomputes the timeline maximum and redraws the line.
 * mIsAudioActive holds the audio flag, which is shown as the sound icon's alpha.
 */
using MimeVex;
using DaldeVio;
using DaldeVio.nsFileExplorer;
using RenderHeads.Media.AVProVideo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DaldeVio.nsVideoLine
{
    public abstract class ClipLine : BaseLine
    {
        /// <summary>
        /// Both preview objects are children of mRight, so their pixel positions are in the right
        /// area's space.
        /// </summary>
        protected GameObject mFlyingVideo;
        protected GameObject mFlyingInteraction;
        public MediaPlayer mMediaPlayer;

        abstract protected void OnEventsCallback(GenericEventsController.eEventType type, BaseEventData eventData);
        abstract protected void OnEventsCallback_Left(GenericEventsController.eEventType type, BaseEventData eventData);

        protected bool mIsAudioActive = true;

        protected ClipLine()
        {

        }
        
        /// <summary>
        /// initDone makes repeated calls return early; a second run would add the callbacks again
        /// and create more previews. Each transform.Find path must exist, or the access after it
        /// throws.
        /// </summary>
        public override void Init()
        {
            if (initDone) return;

            mRight = transform.Find("LineElements/Right").gameObject;
            mRight.GetComponent<GenericEventsController>().AddEventCallback(OnEventsCallback);

            mBlackMask = transform.Find("LineElements/Right/BlackMask").gameObject;
            mBlackMask.SetActive(false);

            mLeft = transform.Find("LineElements/Left").gameObject;
            // The left area may lack a GenericEventsController, so one is added when missing. On
            // the right area it is expected to be present.
            GenericEventsController gec = mLeft.GetComponent<GenericEventsController>();
            if (gec == null) gec = mLeft.AddComponent<GenericEventsController>();
            gec.AddEventCallback(OnEventsCallback_Left);

            // Both previews start hidden and are shown by drag code through the Show methods.
            mFlyingVideo = Instantiate(Resources.Load<GameObject>("Prefabs/TimelineFlyingVideoItem"));
            mFlyingVideo.name = "FlyingVideoItem";
            mFlyingVideo.transform.SetParent(mRight.transform);
            UITools.ResetScale(mFlyingVideo);
            UITools.SetPosition(mFlyingVideo, 0, 0);
            ShowFlyingVideoItem(false);

            mFlyingInteraction = Instantiate(Resources.Load<GameObject>("Prefabs/NewUI2017/Timeline/TimelinePonctualItem"));
            mFlyingInteraction.name = "FlyingInteraction";
            mFlyingInteraction.transform.SetParent(mRight.transform);
            UITools.ResetScale(mFlyingInteraction);
            UITools.SetPosition(mFlyingInteraction, 0, 0);
            ShowFlyingInteraction(false);

            transform.Find("LineElements/Left/Content/BoxSound").GetComponent<Button>().onClick.AddListener(() => { EventsManagerEditeur.OnClicSoundButtonClipLine(this); });
            transform.Find("LineElements/Left/Content/BoxDelete").GetComponent<Button>().onClick.AddListener(() => { EventsManagerEditeur.OnClicDeleteLine(this); });

            // Starts with audio on and the sound icon fully opaque.
            SetAudioFlagState(true);
            
            initDone = true;
        }

        /// <summary>
        /// Overlap tests are strict, so touching ends are allowed. Against a media clip cropped to
        /// 1000–3000: 3000–5000 passes, 2000–4000 fails because the clip's end lies inside it, and
        /// 1500–2500 fails because pos0 lies inside the clip. An exact 1000–3000 slips past every
        /// strict test and is caught by the equality check below.
        /// </summary>
        public bool SpaceAvailableToPlaceAClipExceptMe(float pos0MS, float pos1MS, ClipItem me)
        {
            if (pos1MS > Settings.SequenceMaxMS)
            {
                return false;
            }
            foreach (ClipItem clip in mAllItems)
            {
                // me lets a clip be tested against its own new position. The previews pass null,
                // so no item is skipped.
                if (clip == me) continue;

                switch (clip.mClipType)
                {
                    case ClipItem.eClipType.MediaClip:
                        MediaItem mi = (MediaItem)clip;
                        if (mi.croppedStartMS > pos0MS && mi.croppedStartMS < pos1MS)
                        {
                            return false;
                        }
                        if (mi.croppedEndMS > pos0MS && mi.croppedEndMS < pos1MS)
                        {
                            return false;
                        }
                        if (pos0MS > mi.croppedStartMS && pos0MS < mi.croppedEndMS)
                        {
                            return false;
                        }
                        if (pos1MS > mi.croppedStartMS && pos1MS < mi.croppedEndMS)
                        {
                            return false;
                        }

                        // The sequence limit is also checked before the loop, so an empty line
                        // refuses an end past it too.
                        if (pos1MS > Settings.SequenceMaxMS)
                        {
                            return false;
                        }

                        if (pos0MS == mi.croppedStartMS && pos1MS == mi.croppedEndMS)
                        {
                            return false;
                        }
                        break;
                    // A punctual item blocks a range only when its start lies strictly inside it.
                    // A zero-length range, which is what interaction previews test, is never
                    // blocked by a punctual item. Against media it fails only when strictly inside
                    // a clip: 2000 on 1000–3000 fails, but 1000 exactly passes.
                    case ClipItem.eClipType.PonctualClip:
                        PonctualItem pi = (PonctualItem)clip;
                        if (pi.startMS> pos0MS && pi.startMS < pos1MS)
                        {
                            return false;
                        }
                        if (pos1MS > Settings.SequenceMaxMS)
                        {
                            return false;
                        }
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns 0 for an empty line, and 0 is also the floor when every item reports a smaller
        /// value.
        /// </summary>
        virtual public float ComputeMaxVideoPosition()
        {
            float maxPos = 0;
            foreach (ClipItem clip in mAllItems)
            {
                float pos = clip.GetMaxPosition();
                if (pos > maxPos) maxPos = pos;
            }
            return maxPos;
        }

        /// <summary>
        /// Checks every media item without stopping at the first failure and skips punctual items,
        /// so an empty line is coherent.
        /// </summary>
        public virtual bool IsCoherent()
        {
            bool ok = true;
            foreach (ClipItem clip in mAllItems)
            {
                if (!clip.IsPonctualItem())
                {
                    MediaItem mi = (MediaItem)clip;
                    if (!mi.IsCoherent())
                    {
                        ok = false;
                    }
                }
            }
            return ok;
        }

        #region FlyingVideo
        /// <summary>
        /// This line and position are recorded in DragManager as the last target even when the drop
        /// colour ends up red. The isOut result of the pixel conversion is not used.
        /// </summary>
        public void SetFlyingVideoItem(string name, float posMS, float lenMS)
        {
            MainLogicEditeur.SetDebugText("SetFlyingVideoItem  :" + name + "    posMs=" + posMS + "    lenMS=" + lenMS + "     activ="+ mFlyingVideo.activeInHierarchy);
            mFlyingVideo.transform.Find("Content/Mask/Text").GetComponent<UnityEngine.UI.Text>().text = name;

            MediaItemBehavior mib = mFlyingVideo.GetComponent<MediaItemBehavior>();

            DragManager.mFlyingVideoLastGoodLine = this;
            DragManager.mFlyingVideoLastGoodPosition = posMS;

            bool isOut;
            float px = PositionMsToPix(posMS, out isOut);
            float plen = MsToPix(lenMS);
            mib.UpdateApparenceUIGivingPix(px, plen);

            if (FlyingVideoItemCanBePlacedAtGivenPosition(posMS,lenMS))
            {
                mFlyingVideo.GetComponent<MediaItemBehavior>().SetDropPossibleColor(true);
            }
            else
            {
                mFlyingVideo.GetComponent<MediaItemBehavior>().SetDropPossibleColor(false);
            }
        }

        public bool FlyingVideoItemIsDropPossibleState()
        {
            return mFlyingVideo.GetComponent<MediaItemBehavior>().isDropPossible;
        }

        public void ShowFlyingVideoItem(bool show)
        {
            Debug.Log("#### ShowFlyingVideoItem   "+show);
            mFlyingVideo.SetActive(show);
        }

        /// <summary>
        /// Tests the range with me set to null, so every item on the line counts.
        /// </summary>
        public bool FlyingVideoItemCanBePlacedAtGivenPosition(float posMS , float lenMS)
        {
            bool ok = SpaceAvailableToPlaceAClipExceptMe(posMS, posMS + lenMS, null );
            return ok;
        }

        #endregion FlyingVideo

        #region FlyingInteraction
        /// <summary>
        /// The interaction preview has a fixed width of 38 pixels. It writes the same DragManager
        /// fields as the video preview.
        /// </summary>
        public void SetFlyingInteraction(float posMS)
        {
            PonctualItemBehavior pib = mFlyingInteraction.GetComponent<PonctualItemBehavior>();
            
            DragManager.mFlyingVideoLastGoodLine = this;
            DragManager.mFlyingVideoLastGoodPosition = posMS;

            bool isOut;
            float px = PositionMsToPix(posMS, out isOut);
            pib.UpdateApparenceUIGivingPix(px, 38);

            if (FlyingInteractionCanBePlacedAtGivenPosition(posMS ))
            {
                mFlyingInteraction.GetComponent<PonctualItemBehavior>().SetDropPossibleColor(true);
            }
            else
            {
                mFlyingInteraction.GetComponent<PonctualItemBehavior>().SetDropPossibleColor(false);
            }
        }

        public void SetFlyingInteractionType(eInteractionType it)
        {
            PonctualItemBehavior pib = mFlyingInteraction.GetComponent<PonctualItemBehavior>();

            pib.SetIconInteraction(it);
        }

        public void ShowFlyingInteraction(bool show)
        {
            mFlyingInteraction.SetActive(show);
        }

        /// <summary>
        /// A zero-length range at posMS, so only a media clip strictly around it blocks the drop.
        /// </summary>
        public bool FlyingInteractionCanBePlacedAtGivenPosition(float posMS )
        {
            bool ok = SpaceAvailableToPlaceAClipExceptMe(posMS, posMS , null);
            return ok;
        }
        #endregion FlyingInteraction

        /// <summary>
        /// After every item is redrawn, the sound icon is reapplied from the stored flag.
        /// </summary>
        public override void UpdateDisplay()
        {
            foreach (ClipItem clip in mAllItems)
            {
                clip.UpdateDisplay();
            }
            SetAudioFlagState(mIsAudioActive);
        }

        /// <summary>
        /// Asks the main timeline for this line's position among its video lines.
        /// </summary>
        public int GetLineIndex()
        {
            int index = MainLogicEditeur.mTimeLine.SearchClipLineIndexInVideoLines(this);
            return index;
        }

        /// <summary>
        /// Only media items are returned, in the same order as mAllItems.
        /// </summary>
        public List<MediaItem> GetClipList()
        {
            List<MediaItem> lm = new List<MediaItem>();
            foreach (ClipItem clip in mAllItems)
            {
                if (!clip.IsPonctualItem())
                {
                    lm.Add((MediaItem)clip);
                }
            }
            return lm;
        }

        /// <summary>
        /// The range includes the start and excludes the end. For a clip cropped to 1000–3000, 3000
        /// does not match it. Returns the first match in list order, or null if none matches.
        /// </summary>
        public MediaItem GetClipToDisplayAtTime(float posMS)
        {
            foreach (ClipItem clip in mAllItems)
            {
                if (!clip.IsPonctualItem())
                {
                    MediaItem mediaItem = (MediaItem)clip;
                    if (posMS >= mediaItem.croppedStartMS && posMS < mediaItem.croppedEndMS)
                    {
                        return mediaItem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The item is added without a duplicate or compatibility check; ReplaceClipInOtherline
        /// checks compatibility before calling.
        /// </summary>
        public override void AddExistingItemInLine(BaseItem it)
        {
            mAllItems.Add(it);
            timeline.OnVideosPlacementChange_ReComputeVideoMax();
            UpdateDisplay();
        }

        /// <summary>
        /// An item not on this line is ignored. Otherwise it is destroyed as well as removed, and
        /// the timeline maximum and the display are refreshed.
        /// </summary>
        public override void RemoveItemInLine(BaseItem it)
        {
            if (mAllItems.Contains(it))
            {
                mAllItems.Remove(it);
                it.Destroy();
                timeline.OnVideosPlacementChange_ReComputeVideoMax();
                UpdateDisplay();
            }
        }
        
        public void SetAudioFlagState(bool val)
        {
            mIsAudioActive = val;
            // Active audio shows the icon at full alpha, and muted audio at 0.3.
            transform.Find("LineElements/Left/Content/BoxSound/Image").GetComponent<Image>().color = new Color(1, 1, 1, mIsAudioActive ? 1 : 0.3f);
        }

        public void SwitchAudioFlagState()
        {
            SetAudioFlagState(!mIsAudioActive);
        }

        public bool IsAudioActive()
        {
            return mIsAudioActive;
        }
    }
}
