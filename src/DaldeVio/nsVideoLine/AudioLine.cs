/*
 * A timeline track that holds AudioItem clips: it sets its line type on start, passes pointer
 * enter and exit to DragManager, finds the audio clip to play at a given time, and writes its
 * clips to sequence XML. The mIsAudioActive flag controls both the playback lookup and the maximum
 * position. Its generic add and its XML read only log an error.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine.Events;
using System.Linq;
using MimeVex;

namespace DaldeVio.nsVideoLine
{
    public class AudioLine : ClipLine
    {
        public AudioItem mCurrentClipPlaying = null;    //item actuellement affiché dans le player
        #region MONOBEHAVIOUR
        public AudioLine() : base()
        {
        }
        /// <summary>
        /// Start sets typeLine before base.Init marks initDone, so the type is already set once the
        /// line counts as initialised.
        /// </summary>
        void Start()
        {
            typeLine = eLineType.Audio;
            base.Init();
        }

        // Update is called once per frame
        void Update()
        {
        }
        #endregion
        #region INIT
        /// <summary>
        /// Each of the four compatibility checks returns false, so this line accepts no item type,
        /// file type, interaction type or clip through them.
        /// </summary>
        public override bool IsCompatibleItem(eLineItemType t)
        {
            return false;
        }
        public override bool IsCompatibleFileType(DaldeVio.nsFileExplorer.eFileType ft)
        {
            return false;
        }
        public override bool IsCompatibleInteractionType(eInteractionType it)
        {
            return false;
        }
        public override bool IsCompatibleClip(ClipItem c)
        {
            return false;
        }
        #endregion
        #region EVENTS
        /// <summary>
        /// Only Enter and Exit do anything, telling DragManager that the pointer is over this line
        /// or has left it; down and drag events are ignored. The _Left variant below behaves the
        /// same way.
        /// </summary>
        protected override void OnEventsCallback(GenericEventsController.eEventType type, UnityEngine.EventSystems.BaseEventData eventData)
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
                    DragManager.OnEnterAudioLine(this);
                    break;
                case GenericEventsController.eEventType.Exit:
                    DragManager.OnExitAudioLine();
                    break;
            }
        }
        protected override void OnEventsCallback_Left(GenericEventsController.eEventType type, UnityEngine.EventSystems.BaseEventData eventData)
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
                    DragManager.OnEnterAudioLine(this);
                    break;
                case GenericEventsController.eEventType.Exit:
                    DragManager.OnExitAudioLine();
                    break;
            }
        }
        #endregion
        #region GET/SET PROPERTIES
        public List<AudioItem> GetAudiosList()
        {
            List<AudioItem> res = new List<AudioItem>();
            // Every item in mAllItems must be an AudioItem, or the foreach cast throws
            // InvalidCastException. The result is a new list, so changing it leaves the line
            // untouched.
            foreach (AudioItem vid in mAllItems)
            {
                res.Add(vid);
            }
            return res;
        }
        public AudioItem GetAudioToDisplayAtTime(float posMS)
        {
            // A muted line returns null without looking up any clip.
            if (!mIsAudioActive)
            {
                return null;
            }
            // A null from the lookup stays null through the cast; any other result that is not an
            // AudioItem throws.
            AudioItem currentAudio = (AudioItem)GetClipToDisplayAtTime(posMS);
            return currentAudio;
        }

        /// <summary>
        /// Ajoute un media sur la ligne avec des paramètres spécifiés
        /// Cette fonction est utilisée lors de l'import de captures vidéos eXo, pour qu'on puisse ajouter le clip tel qu'il a été crop dans eXo
        /// </summary>
        /// <param name="posMS">Position du clip dans la timeline</param>
        /// <param name="obj">Correspond à oItemView ou AudioNode</param>
        /// <param name="srcLocalStartMs">localStartMS du clip</param>
        /// <param name="srcLocalLenMs">localLenMS du clip</param>
        public BaseItem AddItemInLineDetails(float posMS, object obj, float srcLocalStartMs = -1f, float srcLocalLenMs = -1f)
        {
            // The item is added first; a null result returns at once, skipping the crop overrides,
            // the max recompute and the redraw.
            MediaItem vid = (MediaItem)AddItemInLine(posMS, obj);
            if (vid == null)
            {
                return vid;
            }
            // A negative argument, which is the default -1, keeps the value AddItemInLine set, and
            // zero or more overrides it. Example: srcLocalStartMs 500 with srcLocalLenMs -1
            // changes only localStartMS, to 500.
            if (srcLocalStartMs >= 0f)
            {
                vid.localStartMS = srcLocalStartMs;
            }
            if (srcLocalLenMs >= 0f)
            {
                vid.localLenMS = srcLocalLenMs;
            }

            // The maximum is recomputed after the overrides because they change where the clip's
            // content starts and how long it lasts.
            timeline.OnVideosPlacementChange_ReComputeVideoMax();
            UpdateDisplay();
            return vid;
        }
        public override BaseItem AddItemInLine(float posMS, object obj)
        {
            Debug.LogError("Ne doit plus etre appellé");
            return null;
        }
        #endregion
        #region SAVE & LOAD XML
        public override void ReadSequence(XmlTextReader rdr)
        {
            Debug.LogError("Ne doit plus etre appellé");
        }
        public override void WriteSequence(XmlTextWriter writer)
        {
            writer.WriteStartElement("AUDIO_LINE");
            // The active flag is written as "True" or "False", followed by the clip count, then
            // one child element per AudioItem, all inside AUDIO_LINE.
            SequenceManager.WriteAttribute(writer, "mIsAudioActive", "" + mIsAudioActive);
            SequenceManager.WriteAttribute(writer, "AudiosCount", "" + mAllItems.Count);
            foreach (AudioItem vi in mAllItems)
            {
                vi.WriteSequence(writer);
            }
            writer.WriteEndElement();
        }

        public override void WriteSequence(System.IO.MemoryStream ms)
        {

        }
        public override void ReadSequence(System.IO.MemoryStream ms)
        {

        }
        #endregion
        public override float ComputeMaxVideoPosition()
        {
            // An inactive line reports 0 instead of the base class's computed value.
            if (!mIsAudioActive)
            {
                return 0f;
            }
            return base.ComputeMaxVideoPosition();
        }
    }
}
