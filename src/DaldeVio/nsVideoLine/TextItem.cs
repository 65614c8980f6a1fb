/*
 * Ties a timeline clip to a MimeVex TextZoneClip, a text box drawn over the video. Creating the
 * item from a file explorer entry registers a zone for the clip's span, gives it placeholder text
 * and hides its image button and frame. Loading from XML creates the zone in ReadSequence and
 * copies its stored times back into the clip. Both constructors forward the zone's position and
 * size events to the item's own events, and turn the zone's before and after change notices into
 * one undo record. Saving writes the zone and then, when an interaction is attached, a nested
 * INTERACTION element.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using System.IO;
using System.Xml;
using MimeVex;

namespace DaldeVio.nsVideoLine
{
    public class TextItem : GraphicItem
    {
        /// <summary>
        /// This is also stored as mScreenElement, so the base class reaches the same on-screen
        /// object.
        /// </summary>
        public MimeVex.TextZoneClip textZone;

        public TextItem(nsFileExplorer.itemTree it, float _startMS, VideoLine _videoLine) : base(it, _startMS, _videoLine, eLineItemType.TextZone)
        {
            textZone = MimeVex.TextZoneClipManager.AddTextZone(this, startMS, lenMS, null);

            mScreenElement = textZone;

            textZone.SetText("Title...");
            textZone.ShowImageButton(false);
            ShowBorders(false);

            textZone.OnScreenPositionChange.AddListener((p) => { InvokeOnChangeScreenPosition(p); });
            textZone.OnScreenSizeChange.AddListener((s) => { InvokeOnChangeScreenSize(s); });
            // The zone fires this twice per edit: beforeEvent true records the start state and
            // false records the end state. A whole drag or resize therefore becomes one undo step,
            // a move or a resize; any other change kind is ignored.
            textZone.OnSomethingChange.AddListener((tz, beforeEvent, tev) => {
                switch (tev)
                {
                    case MimeVex.TextZone.eTypeChange.TextZonePos:
                            if (beforeEvent) { UndoManager.RecStartState(this, eUndoAction.MoveGraphicClipOnScreen); }
                            if (!beforeEvent) { UndoManager.RecEndState(this, eUndoAction.MoveGraphicClipOnScreen); }
                        break;

                    case MimeVex.TextZone.eTypeChange.TextZoneSize:
                            if (beforeEvent) { UndoManager.RecStartState(this, eUndoAction.ResizeGraphicClipOnScreen); }
                            if (!beforeEvent) { UndoManager.RecEndState(this, eUndoAction.ResizeGraphicClipOnScreen); }
                        break;
                }
            });
        }


        /// <summary>
        /// The body subscribes to textZone right after base construction, so textZone must already
        /// be assigned by then. Unlike the other constructor, it leaves the loaded text, image
        /// button and frame state as the zone has them.
        /// </summary>
        public TextItem(XmlTextReader rdr, VideoLine _videoLine) : base(rdr, _videoLine, eLineItemType.TextZone)
        {
            textZone.OnScreenPositionChange.AddListener((p) => { InvokeOnChangeScreenPosition(p); });
            textZone.OnScreenSizeChange.AddListener((s) => { InvokeOnChangeScreenSize(s); });
            
            textZone.OnSomethingChange.AddListener((tz, beforeEvent, tev) => {
                switch (tev)
                {
                    case MimeVex.TextZone.eTypeChange.TextZonePos:
                        if (beforeEvent) { UndoManager.RecStartState(this, eUndoAction.MoveGraphicClipOnScreen); }
                        if (!beforeEvent) { UndoManager.RecEndState(this, eUndoAction.MoveGraphicClipOnScreen); }
                        break;

                    case MimeVex.TextZone.eTypeChange.TextZoneSize:
                        if (beforeEvent) { UndoManager.RecStartState(this, eUndoAction.ResizeGraphicClipOnScreen); }
                        if (!beforeEvent) { UndoManager.RecEndState(this, eUndoAction.ResizeGraphicClipOnScreen); }
                        break;
                }
            });
        }



        override public void DoGUI(string prevTab, bool onlyImportant)
        {
            base.DoGUI(prevTab, onlyImportant);
            string tab = prevTab + "   ";
            GUILayout.Label(tab + "TEXT ITEM");
            GUILayout.Label(tab + "GetScreenRectHom: " + GetScreenRectHom());
            GUILayout.Label(tab + "GetDownLeftPositionHom: " + GetDownLeftPositionHom());

            if (!onlyImportant)
            {
            }

            GUI.color = Color.white;
        }



        /// <summary>
        /// Delegates straight to the zone, so textZone must be set.
        /// </summary>
        override public Rect GetScreenRectHom()
        {
            return this.textZone.GetScreenRectHom();
        }

        override public Vector2 GetDownLeftPositionHom()
        {
            return this.textZone.GetDownLeftPositionHom();
        }

        public void SetTextZone(MimeVex.TextZoneClip tz)
        {
            this.textZone = tz;
        }

        public override void SetInteraction(Interaction it)
        {
            base.SetInteraction(it);
            textZone.SetInteraction(it);
        }

        override public void Destroy()
        {
            MimeVex.TextZoneClipManager.RemoveTextZone(this.textZone);
            base.Destroy();
        }

        /// <summary>
        /// Toggles the zone's frame; a missing zone is skipped.
        /// </summary>
        public override void ShowBorders(bool show)
        {
            if (textZone == null) return;
            textZone.ShowCadre(show);
        }

        public override void HideAllExceptVideo()
        {
            ShowBorders(false);
        }

        public override void RestaureFromHideAllExceptVideo()
        {
            ShowBorders(true);
        }

        // Clip Timeline
        public override void SetPosition(float posMs)
        {
            // il faut prevenir le clip du changement de position
            startMS = posMs;

            // comme nous avons changer la position on l'affichage il faut
            // rediner la timeline
            baseLine.timeline.UpdateApparenceUIAllClip();

            // startMS is set before this recompute and before endMS is read, so the zone receives
            // the clip's new span. Example: moving to 2000 ms with endMS then reading 6000 gives
            // the zone 2000 to 6000 ms.
            baseLine.timeline.OnVideosPlacementChange_ReComputeVideoMax();

            this.textZone.mStartMs = startMS; this.textZone.mEndMs = endMS;

            InvokeOnSetPosition(posMs);
        }

        /// <summary>
        /// The zone's object is reparented under the root of the clip's new line and its scale is
        /// reset, so the parent's scale does not resize it.
        /// </summary>
        override public void UpdateOnClipChangeOfLine()
        {
            base.UpdateOnClipChangeOfLine();
            int index = this.clipLine.GetLineIndex();
            GameObject parent = MainLogicBase.GetInterfaceLecteurVideo().GetRootPiste(index, true);
            textZone.mGo.transform.SetParent(parent.transform);
            UITools.ResetScale(textZone.mGo);
        }

        /// <summary>
        /// The clip's span is taken from the zone rather than read separately. Example: a zone
        /// stored as 1000 to 4000 ms gives startMS 1000 and endMS 4000, with no inner trim (local
        /// start 0 and local length equal to lenMS).
        /// </summary>
        override public void ReadSequence(XmlTextReader rdr)
        {
            this.textZone = MimeVex.TextZoneClipManager.AddTextZone(this, rdr);

            mScreenElement = textZone;

            startMS = this.textZone.mStartMs;
            endMS = this.textZone.mEndMs;
            localStartMS = 0;
            localLenMS = lenMS;

            // The attribute is read after the zone has consumed its part, so the reader must still
            // sit on the element that WriteSequence gave the InteractionExist attribute.
            // bool.Parse throws if the attribute is missing or is not True or False.
            bool interactionExist = bool.Parse(rdr.GetAttribute("InteractionExist"));

            if (interactionExist)
            {
                // The interaction type must be parsed from the INTERACTION element before
                // InteractionsManager reads the rest of it from the same reader.
                SequenceManager.ReadUntilNextElement(rdr, "INTERACTION");
                eInteractionType t = (eInteractionType)Enum.Parse(typeof(eInteractionType), rdr.GetAttribute("InteractionType"));
                InteractionsManager.AddInteraction(rdr, t, this);

            }

            ShowBorders(false);
        }

        override public void WriteSequence(XmlTextWriter writer)
        {
            this.textZone.WriteSequence(writer);

            // The bool concatenates to True or False, the exact text ReadSequence parses back. The
            // attribute is written right after the zone's data, so the zone must leave the writer
            // inside an open element.
            SequenceManager.WriteAttribute(writer, "InteractionExist", (mInteraction != null) + "");
            if (mInteraction != null)
            {
                writer.WriteStartElement("INTERACTION");
                SequenceManager.WriteAttribute(writer, "InteractionType", mInteraction.mType + "");
                mInteraction.WriteSequence(writer);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// The stream-based save and load do nothing for text items; only the XML path persists
        /// them.
        /// </summary>
        override public void WriteSequence(MemoryStream ms)
        {
        }

        override public void ReadSequence(MemoryStream ms)
        {
        }
    }
}
