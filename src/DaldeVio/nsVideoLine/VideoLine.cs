/*
 * Implements the video track of the timeline editor: a clip line whose items (media clips and
 * point interactions) live in mAllItems. It decides which item, file and interaction types it
 * accepts, creates items from file-explorer entries, interaction types or XML, and after each
 * addition asks the timeline to recompute its maximum video position and redraws itself. It also
 * drives the preview: ShowVideoDisplay chooses between the video surface, the image plane and
 * per-item screen elements for a given clip. A visualisation flag hides the line from playback:
 * when off, GetVideoActiveAtTime returns null, ComputeMaxVideoPosition returns 0 and a black mask
 * covers the line.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;
using System.Xml;
using System.Collections.Generic;

using DaldeVio.nsFileExplorer;

namespace DaldeVio.nsVideoLine
{
    public class VideoLine : ClipLine
    {
        /// <summary>
        /// Clip currently shown in the preview; ShowVideoDisplay compares it with the requested
        /// clip to decide whether to close the open video.
        /// </summary>
        public MediaItem mCurrentClipPlaying;
        public RenderHeads.Media.AVProVideo.DisplayUGUI mDisplayUGUI;
        public PlaneVideoUI mPlaneVideoUI;
        /// <summary>
        /// Invoked once at the end of Start with this line, after Init and the button wiring.
        /// </summary>
        public System.Action<VideoLine> mCallbackCreation;
    
        public bool mIsVisualisationActive = true;
    
        void Start()
        {
            // The line type is set before Init runs.
            typeLine = eLineType.Video;
            Init();
            transform.Find("LineElements/Left/Content/BoxVisu").GetComponent<Button>().onClick.AddListener(() => {
                EventsManagerEditeur.OnClicVideoButtonVideoLine(this);
            });

            // Every line starts visible regardless of the field's serialized value; ReadSequence
            // may change it later.
            SetVisualisationFlagState(true);


            // callback de création (à l'initialisation)
            if (mCallbackCreation != null)
            {
                mCallbackCreation(this);
            }
        }
     
        // Update is called once per frame
        void Update()
        {
    
        }
    
    
        /// <summary>
        /// Accepts eleven item types: the six media kinds and the five point interactions.
        /// </summary>
        public override bool IsCompatibleItem(eLineItemType t)
        {
            switch (t) { 
                case eLineItemType.Video:
                case eLineItemType.Audio:
                case eLineItemType.Image:
                case eLineItemType.TextZone:
                case eLineItemType.Shape:
                case eLineItemType.Bouton:
                case eLineItemType.PonctualPause:
                case eLineItemType.PonctualSaut:
                case eLineItemType.PonctualQuizz:
                case eLineItemType.PonctualSondage:
                case eLineItemType.PonctualCible:
                    return true;
            }
            return false;
        }
    
        public override bool IsCompatibleFileType(eFileType ft)
        {
            if (ft == eFileType.Image) return true;
            if (ft == eFileType.Video) return true;
            if (ft == eFileType.Audio) return true;
            if (ft == eFileType.TextZone) return true;
            if (ft == eFileType.Shape) return true;
            if (ft == eFileType.Button) return true;
            return false;
        }

        public override bool IsCompatibleInteractionType(MimeVex.eInteractionType it)
        {
            if (it == MimeVex.eInteractionType.Pause) return true;
            if (it == MimeVex.eInteractionType.Quizz) return true;
            if (it == MimeVex.eInteractionType.Sondage) return true;
            if (it == MimeVex.eInteractionType.Cibles) return true;
            if (it == MimeVex.eInteractionType.Jump) return true;
            return false;
        }

        /// <summary>
        /// A media clip must pass both the item type and its file type check; a point clip only the
        /// item type; any other clip type is accepted.
        /// </summary>
        public override bool IsCompatibleClip(ClipItem c)
        {
            switch (c.mClipType)
            {
                case ClipItem.eClipType.MediaClip:
                    {
                        if (IsCompatibleItem(c.itemType) == false) return false;
                        // Relies on a MediaClip always being a MediaItem; the cast throws
                        // otherwise.
                        if (IsCompatibleFileType(((MediaItem)c).item.fileType) == false) return false;
                        break;
                    }
                case ClipItem.eClipType.PonctualClip:
                    {
                        if (IsCompatibleItem(c.itemType) == false) return false;
                        break;
                    }
            }
            return true;
        }

        public override void Clean()
        {
		    base.Clean();
            // Redraws after the base clear so the mask and icon states match the emptied line.
            UpdateDisplay();
        }

        public override void UpdateDisplay()
        {
            base.UpdateDisplay();
    
            // The mask shows exactly when visualisation is off; moving it to the last sibling
            // draws it over the line's other children.
            mBlackMask.SetActive(!mIsVisualisationActive);
            mBlackMask.transform.SetAsLastSibling();
    
            SetVisualisationFlagState(mIsVisualisationActive);
        }

        public void ShowVideoDisplayBorders(bool show)
        {
            mPlaneVideoUI.ShowVideoDisplayBorders(show);
        }

        /// <summary>
        /// Non-graphical clips are never shown, and the image plane is kept only for Video and
        /// Image; text zones, shapes and buttons are drawn by their own screen elements instead.
        /// </summary>
        public void ShowVideoDisplay(MediaItem ci, bool show)
        {
            if (mDisplayUGUI == null) return;

            if (ci != null && ci.IsAGraphicalClip() == false) show = false;


            bool showDisplay = show;
            
            // for all graphic
            if (ci != null && ci.IsAGraphicalClip())
            {
                // A graphical clip flagged as hidden on screen keeps the plane off even for Video
                // or Image.
                if (((GraphicItem)ci).ClipMustBeHidenOnScreen())
                    showDisplay = false;

                // pour les guis custom c'est different. 
                switch (ci.itemType) {
                    case eLineItemType.Video:
                    case eLineItemType.Image:
                        break;
                    case eLineItemType.TextZone:
                    case eLineItemType.Shape:
                    case eLineItemType.Bouton:
                        showDisplay = false;
                        break; 
                }            
            }

            if (mPlaneVideoUI != null) mPlaneVideoUI.Show(showDisplay);



            // Closes the open video only when switching away from a different playable clip, so
            // calling again with the same clip keeps it playing.
            if (
                (mCurrentClipPlaying != null) &&
                (mCurrentClipPlaying != ci) &&
                (mCurrentClipPlaying.IsMediaPlayable()) &&
                (mMediaPlayer.VideoOpened)
            )
            { 
                mMediaPlayer.CloseVideo();
            }
      
            // Every item's screen element is hidden first; only the requested button, text or
            // shape element is then redrawn in the switch below.
            HideAllScreenElement();

    
            
            // With no clip the raw `show` value is used for both surfaces, not showDisplay.
            if (ci == null)
            {
                mDisplayUGUI.enabled = show;
                mPlaneVideoUI.mImage.SetActive(show);
                return;
            }

            switch (ci.itemType)
            {
                case eLineItemType.Image:
                    mDisplayUGUI.enabled = false;
                    mPlaneVideoUI.mImage.SetActive(show);
                    break;
                    
                case eLineItemType.Video:
                    mDisplayUGUI.enabled = show;
                    mPlaneVideoUI.mImage.SetActive(false);
                    break;
                    
                // For buttons, text zones and shapes the video surface and image are left as they
                // were; with TEMP_XMANAGER off nothing is redrawn.
                case eLineItemType.Bouton:
                    if (MimeVex.Settings.TEMP_XMANAGER) {
                        ((GraphicItem)ci).mScreenElement.UpdateDisplay();
                    }
                    break;
                    
                case eLineItemType.TextZone:
                    if (MimeVex.Settings.TEMP_XMANAGER) {
                        ((GraphicItem)ci).mScreenElement.UpdateDisplay();
                    }
                    break;
                    
                case eLineItemType.Shape:
                    if (MimeVex.Settings.TEMP_XMANAGER) {
                        ((GraphicItem)ci).mScreenElement.UpdateDisplay();
                    }
                    break;
                    
                // Audio and any other type turn both surfaces off.
                default :
                    mDisplayUGUI.enabled = false;
                    mPlaneVideoUI.mImage.SetActive(false);
                    break;
            }
    
        }


        public void UpdateVideoDisplaySize(CroppingMode cm)
        {
            mPlaneVideoUI.UpdateSizeByCropping(cm);
        }


        public void HideAllScreenElement()
        {
            // Only graphical items that already have a screen element are touched.
            foreach (BaseItem o in mAllItems)
            {    
                if (o.IsAGraphicalClip())
                {
                    if (((GraphicItem)o).mScreenElement != null)
                        ((GraphicItem)o).mScreenElement.Show(false);
                }
            }

        }
        
        
        
        /// <summary>
        /// Adds an entry through AddItemInLine, then copies timing and, for graphical clips, the
        /// custom scale and position from `git`. Returns null when AddItemInLine refused the entry,
        /// for example a too-long video.
        /// </summary>
        public BaseItem AddItemInLineDetails(float posMS, object obj, MediaItem git)
        {
            MediaItem newitem = (MediaItem)AddItemInLine(posMS, obj);
            if (newitem == null) return (newitem);

            newitem.localStartMS = git.localStartMS;
            newitem.localLenMS = git.localLenMS;
            newitem.lenMS = git.lenMS;

            if (git.IsAGraphicalClip())
            {
                ((GraphicItem)newitem).mCustomScale = ((GraphicItem)git).mCustomScale;
                ((GraphicItem)newitem).mCustomPosition = ((GraphicItem)git).mCustomPosition;
            }


            // Recomputes again after the copy because lenMS may differ from the value used inside
            // AddItemInLine.
            timeline.OnVideosPlacementChange_ReComputeVideoMax();
            UpdateDisplay();
            return (newitem);
        }
        

        /// <summary>
        /// Creates one of five point items at posMS; any other interaction type logs an error and
        /// returns null without changing the line.
        /// </summary>
        public BaseItem AddPonctualItemInLine(float posMS, MimeVex.eInteractionType interactionType)
        {
            PonctualItem it = null;
            

            switch (interactionType)
            {
                case (MimeVex.eInteractionType.Jump): it = new PonctualItem_Jump(posMS, this);
                    break;
                    
                case (MimeVex.eInteractionType.Pause): it = new PonctualItem_Pause(posMS, this);
                    break;
                    
                case (MimeVex.eInteractionType.Quizz): it = new PonctualItem_Quizz(posMS, this);
                    break;

                case (MimeVex.eInteractionType.Sondage): it = new PonctualItem_Sondage(posMS, this);
                    break;

                case (MimeVex.eInteractionType.Cibles): it = new PonctualItem_Cibles(posMS, this);
                    break;

                default:
                    Debug.LogError("Pas gere !!!!    " + interactionType);
                    break;
            }

            if (it != null)
            {
                mAllItems.Add(it);
                timeline.OnVideosPlacementChange_ReComputeVideoMax();
                UpdateDisplay();
            }
            return it;
        }

        /// <summary>
        /// `obj` must be an itemTree, or the cast throws. Returns the new item, or null when
        /// refused.
        /// </summary>
        public override BaseItem AddItemInLine(float posMS, object obj)
        {
            MediaItem it = null;

            itemTree uid = (itemTree)obj;

            // A duration equal to SequenceMaxMS is accepted; a longer one shows an error dialog
            // and nothing is added or redrawn.
            if (uid.videoDurationMs > MimeVex.Settings.SequenceMaxMS)
            {
                LogManager.LogWarning(eLogCat.VideoLine + string.Empty, "Enable to add video because : plus longue que la timeline.", true);
    
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_MSG_011"));
    
                return null;
            }
    
            switch (uid.fileType)
            {
                case (eFileType.Video):
                    it = new VideoItem(uid, posMS, this);
                    break;
                    
                case (eFileType.Audio):
                    it = new AudioItem(uid, posMS, this);
                    break;
                    
                case (eFileType.Image):
                    it = new ImageItem(uid, posMS, this);
                    break;
                    
                case (eFileType.TextZone):
                    it = new TextItem(uid, posMS, this);
                    break;
                    
                case (eFileType.Shape):
                    it = new ShapeItem(uid, posMS, this);
                    break;
                    
                case (eFileType.Button):
                    it = new ButtonItem(uid, posMS, this);
                    break;
                    
                default:
                    Debug.LogError("Ajout de ce type " + uid.fileType + " impossible dans la Line");
                    break;
            }

            // An unhandled file type adds nothing.
            if (it != null)
                mAllItems.Add(it);
            // Runs even when the file type was unhandled and nothing was added.
            timeline.OnVideosPlacementChange_ReComputeVideoMax();
            UpdateDisplay();
            return (it);
        }

        /// <summary>
        /// Builds a new list on each call, in mAllItems order.
        /// </summary>
        public List<GraphicItem> GetVideosList()
        {
            List<GraphicItem> l = new List<GraphicItem>();
            // Only graphical items are collected; audio and point items are skipped.
            foreach (BaseItem i in mAllItems)
            {
                if (i is GraphicItem) l.Add((GraphicItem)i);
            }
            return (l);
        }

        protected override void OnEventsCallback(GenericEventsController.eEventType type, BaseEventData eventData)
        {
            switch (type)
            {
                case GenericEventsController.eEventType.BeginDrag:
                    break;
                case GenericEventsController.eEventType.Down:
                    // Down reports a click and Drag reports a drag on this line to
                    // EventsManagerEditeur.
                    EventsManagerEditeur.ClicOrDragOnLines(false, this);
                    break;
                case GenericEventsController.eEventType.Drag:
                    EventsManagerEditeur.ClicOrDragOnLines(true, this);
                    break;
                case GenericEventsController.eEventType.EndDrag:
                    break;
    
                case GenericEventsController.eEventType.Enter:
                    // Hover enter and exit are reported to DragManager with this line.
                    DragManager.OnEnterVideoLine(this);
                    break;
                case GenericEventsController.eEventType.Exit:
                    DragManager.OnExitVideoLine(this);
                    break;
            }
        }

        /// <summary>
        /// The line header ignores clicks and drags and only reports hover, the same way as the
        /// line body.
        /// </summary>
        protected override void OnEventsCallback_Left(GenericEventsController.eEventType type, BaseEventData eventData)
        {
            switch (type)
            {
                case GenericEventsController.eEventType.BeginDrag:
                    break;
                case GenericEventsController.eEventType.Down:
                    break;
                case GenericEventsController.eEventType.Drag:
                    break;
                case GenericEventsController.eEventType.EndDrag:
                    break;

                case GenericEventsController.eEventType.Enter:
                    DragManager.OnEnterVideoLine(this);
                    break;
                case GenericEventsController.eEventType.Exit:
                    DragManager.OnExitVideoLine(this);
                    break;
            }
        }
    
        
    
        
    
        /// <summary>
        /// Returns null for a hidden line; otherwise the base clip chosen for posMS.
        /// </summary>
        public MediaItem GetVideoActiveAtTime(float posMS)
        {
            if (mIsVisualisationActive == false) return (null);
    
            return GetClipToDisplayAtTime(posMS);
        }
    
        
    
        /// <summary>
        /// Updates the flag and the two header icons (alpha 1 for on, 0.3 for off) but not the
        /// black mask, which follows on the next UpdateDisplay.
        /// </summary>
        public void SetVisualisationFlagState(bool val)
        {
            mIsVisualisationActive = val;
    
            if (val == false)
            {
                // While visualisation is off the sound icon is dimmed whatever mIsAudioActive
                // says.
                Image imgSound = transform.Find("LineElements/Left/Content/BoxSound/Image").GetComponent<Image>();
                imgSound.color = new Color(1, 1, 1, 0.3f);
            }
            else
            {
                Image imgSound = transform.Find("LineElements/Left/Content/BoxSound/Image").GetComponent<Image>();
                imgSound.color = new Color(1, 1, 1, mIsAudioActive==false?0.3f:1);
            }
    
            // bouton visu
            Image img = transform.Find("LineElements/Left/Content/BoxVisu/Image").GetComponent<Image>();
            img.color = new Color(1, 1, 1, mIsVisualisationActive?1:0.3f);
        }
    
        public void SwitchVisualisationFlagState()
        {
            SetVisualisationFlagState(!mIsVisualisationActive);
        }
        
        public bool IsVisualisationActive()
        {
            return mIsVisualisationActive;
        }
        
        // new TORDAZO sequence
    
        public override void ReadSequence(XmlTextReader rdr)
        {
            // Expects a VIDEO_LINE element; a missing or malformed attribute makes the parse calls
            // below throw.
            SequenceManager.ReadUntilNextElement(rdr, "VIDEO_LINE");
    
            mIsVisualisationActive = bool.Parse(rdr.GetAttribute("mIsVisualisationActive"));
            mIsAudioActive = bool.Parse(rdr.GetAttribute("mIsAudioActive"));
            int count = int.Parse(rdr.GetAttribute("VideosCount"));
    
            for (int i=0; i < count; i++)
            {
                SequenceManager.ReadUntilNextElement(rdr, "CLIP");
                    
                    
                // itemType holds the enum member name written by WriteSequence; an unknown name
                // makes Enum.Parse throw.
                eLineItemType type = (eLineItemType)System.Enum.Parse(typeof(eLineItemType), rdr.GetAttribute("itemType"));
                        
                BaseItem it = null;
                switch (type)
                {
                    case eLineItemType.Video:
                        it = new VideoItem(rdr, this);
                        break;
                    case eLineItemType.Audio:
                        it = new AudioItem(rdr, this);
                        break;
                    case eLineItemType.Image:
                        it = new ImageItem(rdr, this);
                        break;
                    case eLineItemType.TextZone:
                        it = new TextItem(rdr, this);
                        break;
                    case eLineItemType.Shape:
                        it = new ShapeItem(rdr, this);
                        break;
                    case eLineItemType.Bouton:
                        it = new ButtonItem(rdr, this);
                        break;
                        
                    case eLineItemType.PonctualQuizz:
                        it = new PonctualItem_Quizz(rdr, this);
                        break;
                    
                    case eLineItemType.PonctualSondage:
                        it = new PonctualItem_Sondage(rdr, this);
                        break;
                        
                    case eLineItemType.PonctualCible:
                        it = new PonctualItem_Cibles(rdr, this);
                        break;
                    
                    case eLineItemType.PonctualSaut:
                        it = new PonctualItem_Jump(rdr, this);
                        break;
                        
                    case eLineItemType.PonctualPause:
                        it = new PonctualItem_Pause(rdr, this);
                        break;


                    // An unhandled type is logged and skipped, but still counts toward
                    // VideosCount.
                    default:
                        Debug.LogError("ReadSequence, itemType non géré: " + type);
                        break;
                }
                // Items are appended; existing entries in mAllItems are not cleared here.
                if (it != null)
                    mAllItems.Add(it);
            }
            
            UpdateDisplay();
            timeline.OnVideosPlacementChange_ReComputeVideoMax();
        }

        /// <summary>
        /// Writes the format ReadSequence reads: VIDEO_LINE with the two flags and VideosCount,
        /// then one CLIP per item carrying its itemType.
        /// </summary>
        public override void WriteSequence(XmlTextWriter writer)
        {
            writer.WriteStartElement("VIDEO_LINE");
    
            SequenceManager.WriteAttribute(writer, "mIsVisualisationActive", mIsVisualisationActive.ToString());
            SequenceManager.WriteAttribute(writer, "mIsAudioActive", mIsAudioActive.ToString());
    
            // Written before the clips and equal to the number of CLIP elements, which
            // ReadSequence uses as its loop count.
            SequenceManager.WriteAttribute(writer, "VideosCount", mAllItems.Count + string.Empty);
            foreach (ClipItem it in mAllItems)
            {
                writer.WriteStartElement("CLIP");
                    
                SequenceManager.WriteAttribute(writer, "itemType", it.itemType + string.Empty);
    
                // Writes the rest of the clip through the item by kind: point item, graphical
                // clip, or the base clip writer for other media such as audio.
                if (it.IsPonctualItem())
                {
                    ((PonctualItem)it).WriteSequence(writer);
                }
                else if (((MediaItem)it).IsAGraphicalClip())
                {
                    ((GraphicItem)it).WriteSequence(writer);
                } else
                {
                    it.WriteSequence(writer);
                }
                    
                writer.WriteEndElement();
            }
    
    
            writer.WriteEndElement();
        }
    
        public override void WriteSequence(MemoryStream ms)
        {
        }
    
        public override void ReadSequence(MemoryStream ms)
        {
    
        }
        
        /// <summary>
        /// A hidden line returns 0 and contributes no video position.
        /// </summary>
        public override float ComputeMaxVideoPosition()
        {
            if (mIsVisualisationActive == false) return (0);
    
            return base.ComputeMaxVideoPosition();
        }
    

    }

}
