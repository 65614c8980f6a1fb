/*
 * Ties a timeline clip to a MimeVex shape drawn over the video. The shape is registered with
 * ShapeManager either when the item is created from a file explorer entry or later in ReadSequence
 * when loading XML. Either way it becomes mScreenElement, its handles are hidden, and its change
 * event is forwarded through InvokeOnChangeScreenObject. Moving the clip on the timeline copies
 * the clip's start and end into the shape, and Destroy unregisters the shape before base teardown.
 * Writing puts the shape's XML ahead of the base item's, the same order ReadSequence reads them
 * back.
 */
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using System.Xml;
using System.IO;
using MimeVex;

namespace DaldeVio.nsVideoLine
{
    public class ShapeItem : GraphicItem
    {
        public MimeVex.Shape shape;

        public ShapeItem(nsFileExplorer.itemTree it, float _startMS, VideoLine _videoLine) : base(it, _startMS, _videoLine, eLineItemType.Shape)
        {
            // The shape is created for the span the base constructor already computed from
            // _startMS, so it appears and disappears with the clip.
            shape = MimeVex.ShapeManager.AddShape(this, startMS, lenMS, null);

            mScreenElement = shape;

            ShowBorders(false);

            shape.OnShapeChange.AddListener((s) => { InvokeOnChangeScreenObject(s); });
        }


       /// <summary>
       /// Nothing is built here; shape stays null until ReadSequence assigns it, which is why the
       /// rect, position and border methods return early on a null shape.
       /// </summary>
       public ShapeItem( XmlTextReader rdr, VideoLine _videoLine) : base( rdr, _videoLine, eLineItemType.Shape)
        {
        }

        override public void DoGUI(string prevTab, bool onlyImportant)
        {
            base.DoGUI(prevTab, onlyImportant);
            string tab = prevTab + "   ";
            GUILayout.Label(tab + "SHAPE ITEM");
            GUILayout.Label(tab + "GetScreenRectHom: " + GetScreenRectHom());
            GUILayout.Label(tab + "GetDownLeftPositionHom: " + GetDownLeftPositionHom());

            if (shape != null)
                shape.DoGUI(tab, onlyImportant);

            if (!onlyImportant)
            {
            }

            GUI.color = Color.white;
        }


        public void Init( MimeVex.Shape s)
        {
            this.shape = s;
        }

        public void SetShape(MimeVex.Shape s)
        {
            this.shape = s;
        }

        override public Rect GetScreenRectHom()
        {
            if (this.shape == null)
                return Rect.zero;
            return shape.GetScreenRectHom();
        }

        override public Vector2 GetDownLeftPositionHom()
        {
            if (this.shape == null)
                return Vector2.zero;
            return this.shape.GetDownLeftPositionHom();
        }

        public override void SetInteraction(Interaction it)
        {
            base.SetInteraction(it);
            // Unlike the getters, this dereferences shape directly, so it needs the shape to have
            // been created first.
            shape.SetInteraction(it);
        }
        override public void Destroy()
        {
            MimeVex.ShapeManager.RemoveShape(shape);
            base.Destroy();
        }

        public override void ShowBorders(bool show)
        {
            if (shape == null) return;
            shape.ShowHands(show);
        }

        public override void HideAllExceptVideo()
        {
            ShowBorders(false);
        }

        public override void RestaureFromHideAllExceptVideo()
        {
            ShowBorders(true);
        }
        
        /// <summary>
        /// startMS is set first so that endMS, read afterwards, reflects the new position. Example:
        /// moving to 2000 ms with endMS then reading 5000 gives the shape mStartMs 2000 and mEndMs
        /// 5000.
        /// </summary>
        public override void SetPosition(float posMs)
        {
            startMS = posMs;

            baseLine.timeline.UpdateApparenceUIAllClip();
            baseLine.timeline.OnVideosPlacementChange_ReComputeVideoMax();

            this.shape.mStartMs = startMS; 
            this.shape.mEndMs = endMS;

            InvokeOnSetPosition(posMs);
        }

        /// <summary>
        /// After the clip moves to another line, the polygon is reparented under that line's root
        /// in the video player, then its scale is reset so the new parent's scale does not resize
        /// it.
        /// </summary>
        override public void UpdateOnClipChangeOfLine()
        {
            base.UpdateOnClipChangeOfLine();
            int index = this.clipLine.GetLineIndex();
            GameObject parent = MainLogicBase.GetInterfaceLecteurVideo().GetRootPiste(index, true);
            shape.polygon.transform.SetParent(parent.transform);
            UITools.ResetScale(shape.polygon);
        }

        /// <summary>
        /// The shape must be read from the reader before base.ReadSequence, mirroring
        /// WriteSequence, which writes the shape's data first.
        /// </summary>
        override public void ReadSequence(XmlTextReader rdr)
        {
            this.shape = MimeVex.ShapeManager.AddShape(this, rdr);

            mScreenElement = shape;

            base.ReadSequence(rdr);

            ShowBorders(false);

            shape.OnShapeChange.AddListener((s) => { InvokeOnChangeScreenObject(s); });
        }

        override public void WriteSequence(XmlTextWriter writer)
        {
            shape.WriteSequence(writer);

            base.WriteSequence(writer);
        }

        /// <summary>
        /// The stream-based save and load do nothing for shape items; only the XML path persists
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
