/*
 * Draws a marker on the tags line for either an Interaction or an old screen Tag. Position and
 * length are not stored: they are read on each use from the interaction's clip when there is one,
 * otherwise from the tag's start and end times. Init instantiates a TagMarker prefab under the
 * line's right area, links the prefab's TagItemBehavior back to this item, converts the position
 * to pixels and shows the marker only while its span is visible. Drag events reposition the
 * marker, snapping while Left Control is held. The XML and stream persistence methods are empty.
 */
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;
using System.IO;
using MimeVex;


namespace DaldeVio.nsVideoLine
{
    // TagItem
    public class TagItem : BaseItem
    {
        public TagsLine tagsLine;
        /// <summary>
        /// go is the instantiated marker owned by this item; Destroy removes it and nulls the
        /// field.
        /// </summary>
        public GameObject go;
        public MimeVex.Interaction interaction;
        /// <summary>The old screen tag that the marker shows, when it shows no interaction.</summary>
        public MimeVex.Tag tag;

        /// <summary>
        /// The interaction takes priority over the tag. Example: a tag running from 1000 to 3500 ms
        /// gives PosMs 1000 and LenMs 2500. With neither set, as after the XML constructor, these
        /// properties cannot be evaluated.
        /// </summary>
        float PosMs { get { return interaction != null ? interaction.mClip.GetPosition(true) : tag.mStartMs; } }
        float LenMs { get { return interaction != null ? interaction.mClip.GetLocalLenMS() : tag.mEndMs - tag.mStartMs; } }


        public TagItem(MimeVex.Interaction _interaction, TagsLine _tagsLine) :base(eLineItemType.Tag, _tagsLine)
        {
            Init(_interaction, _tagsLine);

        }

        /// <summary>
        /// tag is assigned before Init because Init reads PosMs and LenMs, which fall back to tag
        /// when the interaction is null.
        /// </summary>
        public TagItem(MimeVex.Tag _tag, TagsLine _tagsLine) : base(eLineItemType.Tag, _tagsLine)
        {
            tag = _tag;
            Init(null, _tagsLine);
        }

        /// <summary>
        /// This constructor sets no interaction, tag, line or marker object.
        /// </summary>
        public TagItem(XmlTextReader rdr, TagsLine _tagsLine) : base(eLineItemType.Tag, _tagsLine)
        {
        }

        /// <summary>
        /// Only the marker GameObject is removed. Nulling go afterwards makes a second call a
        /// no-op.
        /// </summary>
        override public void Destroy()
        {
            if (go != null)
            {
                GameObject.Destroy(go);
            }
            go = null;
        }

        void Init(MimeVex.Interaction _interaction, TagsLine _tagsLine)
        {
            this.interaction = _interaction;
            this.tagsLine = _tagsLine;


            //Init GO 
            go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/TagMarker"));
            // The marker is parented under the line's right area, rescaled and placed at the
            // origin before the behavior link is set. The link is set here so the behavior's Start
            // can read the interaction type for its sprite.
            go.transform.SetParent(tagsLine.mRight.transform);
            UITools.ResetScale(go);
            UITools.SetPosition(go, 0, 0);
            go.GetComponent<TagItemBehavior>().mTagMarqueurOnTimeline = this;


            bool border;
            float logicalPositionMS = PosMs;
            // The border flag from the conversion is not used; only the pixel x is applied.
            float clipPositionToPix = tagsLine.PositionMsToPix(PosMs, out border);
            UITools.SetPosition(go, clipPositionToPix, 0);
            go.SetActive( tagsLine.ClipIsVisibleInTimeline( PosMs, LenMs ) );
        }


        /// <summary>
        /// PasRepondu maps to white, DejaRepondu to red and EnCoursDeReponse to yellow; any other
        /// state keeps the white default.
        /// </summary>
        public void SetColorByState(Interaction.eState st)
        {
            Color c = Color.white;
            switch (st)
            {
                case Interaction.eState.PasRepondu:         c = Color.white; break;
                case Interaction.eState.DejaRepondu:        c = Color.red; break;
                case Interaction.eState.EnCoursDeReponse:   c = Color.yellow; break;
            }
            go.GetComponent<TagItemBehavior>().SetTagColor(c);
        }
        
        /// <summary>
        /// Only the marker's pixel position moves, and the position event is raised. Neither the
        /// interaction nor the tag is written, so PosMs and any later UpdateDisplay still read the
        /// source's own position.
        /// </summary>
        override public void SetPosition(float posMs)  
        {
            bool border;
            float x = tagsLine.PositionMsToPix(posMs, out border);
            UITools.SetPosition(go, x, 0);

            InvokeOnSetPosition(posMs);
        }

        /// <summary>
        /// The crop flag is ignored; the result is always the live PosMs.
        /// </summary>
        override public float GetPosition(bool takeInCoutCropOnClips)
        {
            return PosMs;

        }
        /// <summary>
        /// A marker has no inner trim, so its local start and end are both zero.
        /// </summary>
        override public float GetLocalStartMs()
        {
            return 0f;
        }
        override public float GetLocalEndMs()
        {
            return 0f;
        }
        override public float GetLocalLenMS()
        {
            return LenMs;
        }
        /// <summary>
        /// Any position is accepted on the tags line.
        /// </summary>
        override public bool ItemCanBePlacedAtGivenPosition(float posMs)
        {
            return true;
        }

        override public void SetDropPossibleColor(bool dropPossible)
        {
        }

        override public void SetSelectedState(bool selected)
        {
            Debug.LogError("Todo aspect selectionné");
        }

        /// <summary>
        /// Re-reads the source position, moves the marker to it and re-applies visibility.
        /// TagsLine.UpdateDisplay calls this for every marker.
        /// </summary>
        public void UpdateDisplay()
        {
            bool border;
            float clipPositionToPix = tagsLine.PositionMsToPix(PosMs, out border);
            UITools.SetPosition(go, clipPositionToPix, 0);

            if (go == null)
            {
                Debug.LogError("UpdateDisplay GO NULL !!!");
            }
            go.SetActive(tagsLine.ClipIsVisibleInTimeline( PosMs, LenMs ) );
        }


        /// <summary>
        /// BeginDrag stores the gap between the mouse time and the marker's position so the marker
        /// keeps that gap instead of jumping to the cursor. Example: mouse at 5200 ms and PosMs
        /// 5000 gives an offset of 200; dragging the mouse to 6000 places the marker at 5800. While
        /// Left Control is held, AimentationTools may replace that value with a snapped one within
        /// Settings.VideoLineAimentationPixelsLen.
        /// </summary>
        void OnEventsCallback(GenericEventsController.eEventType type, BaseEventData eventData)
        {
            switch (type)
            {
                case GenericEventsController.eEventType.BeginDrag:
                    {
                        float AsmsMouse = tagsLine.ConvertMousePositionToMs();
                        offsetDragMS =  AsmsMouse- PosMs;
                    }
                    break;
                case GenericEventsController.eEventType.Down:
                    break;
                case GenericEventsController.eEventType.Up:
                    break;

                case GenericEventsController.eEventType.Drag:
                    {
                        float AsmsMouse = tagsLine.ConvertMousePositionToMs();
                        float posMS = AsmsMouse - offsetDragMS;
                        float aimentOut, bo;
                        if ( Input.GetKey(KeyCode.LeftControl)
                          && AimentationTools.Aimentation(AimentationTools.eTypeOfObjectToAimentated.Tag, posMS, Settings.VideoLineAimentationPixelsLen, out aimentOut, out bo) )
                        {
                            posMS = aimentOut;
                        }
                        SetPosition(posMS);
                        // During a drag, both managers redraw on every move; EndDrag only applies
                        // the final position.
                        TagsManager.UpdateDisplay();
                        InteractionsManager.UpdateDisplay();
                    }
                    break;

                case GenericEventsController.eEventType.EndDrag:
                    {
                        float AsmsMouse = tagsLine.ConvertMousePositionToMs();
                        float posMS = AsmsMouse - offsetDragMS;
                        float aimentOut, bo;
                        if ( Input.GetKey(KeyCode.LeftControl)
                          && AimentationTools.Aimentation(AimentationTools.eTypeOfObjectToAimentated.Tag, posMS, Settings.VideoLineAimentationPixelsLen, out aimentOut, out bo) )
                        {
                            posMS = aimentOut;
                        }
                        SetPosition(posMS);
                    }
                    break;
                case GenericEventsController.eEventType.Enter:
                    break;
                case GenericEventsController.eEventType.Exit:
                    break;
            }
        }


        /// <summary>
        /// Uses the same visibility test that Init and UpdateDisplay apply to the marker object.
        /// </summary>
        public bool TagIsVisibleInTimeline()
        {
          return   tagsLine.ClipIsVisibleInTimeline(PosMs, LenMs);
        }

        /// <summary>
        /// Markers are not saved or loaded; they are created from tags and interactions through
        /// TagsLine.AddItemInLine.
        /// </summary>
        override public void ReadSequence(XmlTextReader rdr)
        {
        }

        override public void WriteSequence(XmlTextWriter writer)
        {
        }

        override public void WriteSequence(MemoryStream ms)
        {
        }

        override public void ReadSequence(MemoryStream ms)
        {
        }
    }

}
