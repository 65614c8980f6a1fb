/*
 * Runs a timeline graphic clip that appears on screen as a text zone with an image button. The
 * item owns one TextZoneClip from TextZoneClipManager and passes screen geometry, interaction,
 * border and line-change calls on to it. The zone is either created new with placeholder text or
 * rebuilt from XML in ReadSequence. Both constructors subscribe to the zone's change events, so
 * each on-screen move or resize is wrapped in an UndoManager start/end record and redraws every
 * clip on the timeline. XML output writes the zone, then an InteractionExist flag and an optional
 * INTERACTION element, and ReadSequence reads them back in that order.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using MimeVex;
using DaldeVio;
using DaldeVio.nsFileExplorer;
using UnityEngine.Events;

namespace DaldeVio.nsVideoLine
{
    public class ButtonItem : GraphicItem
    {
        public TextZoneClip textZone;

        public ButtonItem(itemTree it, float _startMS, VideoLine _videoLine) : base(it, _startMS, _videoLine, eLineItemType.Bouton )
        {
            // The zone gets the clip's own start and length. mScreenElement points at the same
            // object, so the zone is this clip's screen element.
            textZone = TextZoneClipManager.AddTextZone((GraphicItem)this, startMS, lenMS);
            mScreenElement = textZone;

            textZone.SetText("Title...");
            textZone.ShowImageButton(true);
            textZone.SetImageButtonCadreHeight(0.003f);
            // This runs after textZone is assigned; otherwise the null guard in ShowBorders would
            // make it do nothing.
            ShowBorders(false);

            textZone.OnScreenPositionChange.AddListener((p => { InvokeOnChangeScreenPosition(p); }));
            textZone.OnScreenSizeChange.AddListener((s => { InvokeOnChangeScreenSize(s); }));

            // beforeEvent is true when a change starts and false when it ends, so each pair of
            // calls becomes one undoable move or resize. Any other change type records no undo
            // state but still reaches the redraw below.
            textZone.OnSomethingChange.AddListener((tz,beforeEvent,tev) =>
            {
                switch (tev)
                {
                    case TextZone.eTypeChange.TextZonePos:
                        if (beforeEvent)
                            UndoManager.RecStartState(this, eUndoAction.MoveGraphicClipOnScreen);
                        if (!beforeEvent)
                            UndoManager.RecEndState(this, eUndoAction.MoveGraphicClipOnScreen);
                        break;
                    case TextZone.eTypeChange.TextZoneSize:
                        if (beforeEvent)
                            UndoManager.RecStartState(this, eUndoAction.ResizeGraphicClipOnScreen);
                        if (!beforeEvent)
                            UndoManager.RecEndState(this, eUndoAction.ResizeGraphicClipOnScreen);
                        break;
                }

                baseLine.timeline.UpdateApparenceUIAllClip();
            });
        }

        /// <summary>
        /// textZone is not assigned in this constructor, so the base constructor reading from rdr
        /// must have set it before these listeners are added. ReadSequence is the method here that
        /// assigns it from a reader.
        /// </summary>
        public ButtonItem(XmlTextReader rdr, VideoLine _videoLine) : base(rdr, _videoLine,eLineItemType.Bouton)
        {
            textZone.OnScreenPositionChange.AddListener((p => { InvokeOnChangeScreenPosition(p); }));
            textZone.OnScreenSizeChange.AddListener((s => { InvokeOnChangeScreenSize(s); }));

            textZone.OnSomethingChange.AddListener((tz, beforeEvent, tev) =>
            {
                switch (tev)
                {
                    case TextZone.eTypeChange.TextZonePos:
                        if (beforeEvent)
                            UndoManager.RecStartState(this, eUndoAction.MoveGraphicClipOnScreen);
                        if (!beforeEvent)
                            UndoManager.RecEndState(this, eUndoAction.MoveGraphicClipOnScreen);
                        break;
                    case TextZone.eTypeChange.TextZoneSize:
                        if (beforeEvent)
                            UndoManager.RecStartState(this, eUndoAction.ResizeGraphicClipOnScreen);
                        if (!beforeEvent)
                            UndoManager.RecEndState(this, eUndoAction.ResizeGraphicClipOnScreen);
                        break;
                }

                baseLine.timeline.UpdateApparenceUIAllClip();
            });
        }

        public override void DoGUI(string prevTab, bool onlyImportant)
        {
            base.DoGUI(prevTab, onlyImportant);

            string t = prevTab + "   ";
            GUILayout.Label(t + "BUTTON ITEM");
            GUILayout.Label(t + "GetScreenRectHom: " + GetScreenRectHom());
            GUILayout.Label(t + "GetDownLeftPositionHom: " + GetDownLeftPositionHom());
            GUILayout.Label(t + "textZone:");
            textZone.DoGUI(t, onlyImportant);

            // Resets the GUI tint to white so labels drawn later are not tinted by whatever the
            // nested DoGUI calls left.
            GUI.color = Color.white;
        }

        public override Rect GetScreenRectHom()
        {
            return textZone.GetScreenRectHom();
        }

        public override Vector2 GetDownLeftPositionHom()
        {
            return textZone.GetDownLeftPositionHom();
        }

        /// <summary>
        /// This only swaps the reference. mScreenElement and the listeners added in the
        /// constructors stay bound to the zone that was there before.
        /// </summary>
        public void SetTextZone(TextZoneClip tz)
        {
            textZone = tz;
        }

        /// <summary>
        /// The interaction is stored both on the clip and on its zone, so the two stay in step.
        /// </summary>
        public override void SetInteraction(Interaction it)
        {
            base.SetInteraction(it);
            textZone.SetInteraction(it);
        }

        /// <summary>
        /// The zone is removed from TextZoneClipManager before the base teardown runs.
        /// </summary>
        public override void Destroy()
        {
            TextZoneClipManager.RemoveTextZone(textZone);
            base.Destroy();
        }

        /// <summary>
        /// Returns without doing anything while no text zone is attached.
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

        /// <summary>
        /// Restoring always turns the frame on, even if it was hidden before the hide-all call,
        /// which is how the constructor leaves it.
        /// </summary>
        public override void RestaureFromHideAllExceptVideo()
        {
            ShowBorders(true);
        }

        /// <summary>
        /// lenMS is not changed, so the end moves with the start. For example, start 1000 and
        /// length 2000, then SetPosition(5000), gives the zone 5000–7000. The timeline is redrawn
        /// before the zone's own times are updated.
        /// </summary>
        public override void SetPosition(float posMs)
        {
            startMS = posMs;
            baseLine.timeline.UpdateApparenceUIAllClip();
            baseLine.timeline.OnVideosPlacementChange_ReComputeVideoMax();
            textZone.mStartMs = startMS;
            textZone.mEndMs = endMS;
            InvokeOnSetPosition(posMs);
        }

        /// <summary>
        /// The zone's GameObject is moved under the track root that matches the clip line's index,
        /// and its scale is reset after the move.
        /// </summary>
        public override void UpdateOnClipChangeOfLine()
        {
            base.UpdateOnClipChangeOfLine();
            int idLine = clipLine.GetLineIndex();
            GameObject root = MainLogicBase.GetInterfaceLecteurVideo().GetRootPiste(idLine);
            textZone.mGo.transform.SetParent(root.transform);
            UITools.ResetScale(textZone.mGo);
        }

        /// <summary>
        /// The zone reads its own data, including its times, from rdr, and the clip copies those
        /// times. startMS must be set before endMS, because the endMS setter subtracts startMS. For
        /// example, a zone spanning 2000–5000 gives lenMS 3000, with the crop reset to 0–3000 so
        /// nothing is trimmed.
        /// </summary>
        public override void ReadSequence(XmlTextReader rdr)
        {
            textZone = TextZoneClipManager.AddTextZone(this, rdr);

            mScreenElement = textZone;
            startMS = textZone.mStartMs;
            endMS = textZone.mEndMs;
            localStartMS = 0;
            localLenMS = lenMS;

            ShowBorders(false);

            // If the attribute is absent, GetAttribute returns null and bool.Parse throws.
            bool interactionExist = bool.Parse(rdr.GetAttribute("InteractionExist"));
            if (interactionExist)
            {
                SequenceManager.ReadUntilNextElement(rdr, "INTERACTION");
                // The interaction type is stored as the enum member's name and parsed back here.
                // InteractionsManager then builds the interaction from the reader positioned on
                // the INTERACTION element.
                eInteractionType type = (eInteractionType)System.Enum.Parse(typeof(eInteractionType), rdr.GetAttribute("InteractionType"));
                InteractionsManager.AddInteraction(rdr, type, this);
            }
        }

        override public void WriteSequence(XmlTextWriter writer)
        {
            textZone.WriteSequence(writer);

            // Concatenating a bool with "" writes "True" or "False", which bool.Parse in
            // ReadSequence accepts.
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
        /// The MemoryStream form of serialization writes nothing for this item, and its
        /// ReadSequence counterpart reads nothing.
        /// </summary>
        public override void WriteSequence(MemoryStream ms)
        {
        }

        public override void ReadSequence(MemoryStream ms)
        {
        }
    }
}
