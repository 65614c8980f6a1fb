/*
 * Holds one polygon shown over the video for a span of time. It is built as a stretched UIPolygon
 * under the shapes' root and saved either as XML attributes or in a binary stream. Every
 * constructor runs Build first, which creates the polygon and its click handler, then sets the
 * span and points from defaults, XML or the stream. A click is routed by mode: in the editor to
 * the timeline item, in the player to the linked interaction's question. UpdateDisplay shows or
 * hides the polygon from the player's current time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI.Extensions;
using DaldeVio;
using DaldeVio.nsVideoLine;
using AldaRix;

namespace MimeVex
{
	/// <summary>
	/// The polygon of a timeline shape clip, over the whole video, shown between mStartMs and mEndMs.
	/// Its points are homogeneous coordinates of the video.
	/// </summary>
	public class Shape : ScreenElement
	{
		public class ShapeChangeEvent : UnityEvent<UnityEngine.Object> { }

		public GameObject polygon;
		public float mStartMs;
		public float mEndMs;
		/// <summary>
		/// Invoked with the polygon whenever the UIPolygon reports a change.
		/// </summary>
		public ShapeChangeEvent OnShapeChange = new ShapeChangeEvent();

		ShapeItem mShapeItem;
		Interaction mInteraction;
		InterfaceLecteurVideo mInterfaceLecteurVideo;

		public Shape(ShapeItem item, float start, float len, InterfaceLecteurVideo ilv)
		{
			// The span runs from start to start + len; a len of 0 gives a shape that is never
			// shown, since the end is excluded.
			Build(item, ilv);
			mStartMs = start;
			mEndMs = start + len;
			Pol().SetDefaultPoints();
		}

		public Shape(ShapeItem item, XmlTextReader rdr, InterfaceLecteurVideo ilv)
		{
			Build(item, ilv);
			ReadSequence(rdr);
		}

		/// <summary>A shape read from the .fvo; with an interaction, a clic in it opens the interaction's question.</summary>
		public Shape(MemoryStream ms, Interaction it, InterfaceLecteurVideo ilv)
		{
			// No shape item is set here, so in the editor a click on this shape does nothing.
			Build(null, ilv);
			mInteraction = it;
			ReadSequence(ms);
		}

		void Build(ShapeItem item, InterfaceLecteurVideo ilv)
		{
			mShapeItem = item;
			mInterfaceLecteurVideo = ilv;
			polygon = new GameObject("Shape");
			polygon.transform.SetParent(ShapeManager.mRootShapes.transform, false);
			UITools.ResetScale(polygon, true);
			UITools.SetAnchorPreset(polygon, eAnchorPresets.StretchStretch);
			UITools.SetOffset(polygon, 0, 0, 0, 0);
			UIPolygon pol = polygon.AddComponent<UIPolygon>();
			// The points are editable only when the mode is the editor at the time the shape is
			// built.
			pol.editable = MainLogicBase.GetMode() == MainLogicBase.eMode.Editor;
			pol.handSize = 15;
			pol.SetCallbackOnSomethingChange((p) => OnShapeChange.Invoke(p));
			pol.SetCallbackOnEvent((type, data) =>
			{
				// Only the pointer-down event acts; every other event from the polygon is ignored.
				if (type != GenericEventsController.eEventType.Down)
					return;
				if (mInteraction != null && MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
					EventsManagerLecteur.OnUserClicOnInteractionToOpenQuestion(mInteraction);
				else if (mShapeItem != null && MainLogicBase.GetMode() == MainLogicBase.eMode.Editor)
					EventsManagerEditeur.OnClicShapeScreen(mShapeItem);
			});
		}

		UIPolygon Pol() { return polygon.GetComponent<UIPolygon>(); }

		public Color GetColor() { return Pol().GetColor(); }
		public void SetColor(Color c) { Pol().SetColor(c); }
		public void ShowHands(bool show) { Pol().SetHandAlpha(show ? 0.5f : 0f); }
		public List<Vector2> GetPointsList() { return Pol().GetPointsList(); }
		public void SetPointsList(List<Vector2> points) { Pol().SetPointsList(points); }

		/// <summary>The bounding box of the points, in homogeneous coordinates.</summary>
		public Rect GetScreenRectHom()
		{
			List<Vector2> pts = GetPointsList();
			if (pts.Count == 0)
				return Rect.zero;
			// Example: points (0.2, 0.3), (0.6, 0.1) and (0.4, 0.7) give x 0.2, y 0.1, width 0.4
			// and height 0.6.
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			foreach (Vector2 p in pts)
			{
				x0 = Mathf.Min(x0, p.x); y0 = Mathf.Min(y0, p.y);
				x1 = Mathf.Max(x1, p.x); y1 = Mathf.Max(y1, p.y);
			}
			return new Rect(x0, y0, x1 - x0, y1 - y0);
		}

		public Vector2 GetDownLeftPositionHom() { return GetScreenRectHom().position; }

		// ----------------------------- SCREEN ELEMENT ------------------------------ //

		public void Show(bool show) { polygon.SetActive(show); }
		public bool IsShow() { return polygon.activeSelf; }
		public eScreenElementType GetScreenElementType() { return eScreenElementType.Shape; }
		public GameObject GetGo() { return polygon; }
		public void SetInteraction(Interaction it) { mInteraction = it; }
		public bool ExistInteraction() { return mInteraction != null; }

		/// <summary>Shown while the current time is in its span; the player's interaction shapes are shown by their interaction.</summary>
		public void UpdateDisplay()
		{
			// In the player, a shape tied to an interaction is left as it is here.
			if (mInteraction != null && MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
				return;
			float pos = mInterfaceLecteurVideo.GetCurrentPositionMs();
			bool hiden = mShapeItem != null && mShapeItem.ClipMustBeHidenOnScreen();
			// The start is included and the end excluded: a span of 1000 to 3000 shows at 1000 and
			// hides at 3000.
			Show(!hiden && pos >= mStartMs && pos < mEndMs);
		}

		public void Redraw()
		{
			SetPointsList(GetPointsList());
		}

		public void Destroy()
		{
			GameObject.Destroy(polygon);
		}

		public void DoGUI(string prevTab, bool onlyImportant)
		{
			GUILayout.Label(prevTab + "SHAPE " + mStartMs + "->" + mEndMs + " points=" + GetPointsList().Count + " color=" + GetColor());
		}

		// ----------------------------- SEQUENCE ------------------------------ //

		static string F(float f) { return f.ToString("R", CultureInfo.InvariantCulture); }
		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		/// <summary>Attributes of the clip's element, as the text zones write theirs, with the points as "x;y" pairs separated by '|'.</summary>
		public void WriteSequence(XmlTextWriter writer)
		{
			SequenceManager.WriteAttribute(writer, "StartMs", F(mStartMs));
			SequenceManager.WriteAttribute(writer, "EndMs", F(mEndMs));
			SequenceManager.WriteAttribute<Color>(writer, "Color", GetColor());
			List<string> pts = new List<string>();
			foreach (Vector2 p in GetPointsList())
				pts.Add(F(p.x) + ";" + F(p.y));
			SequenceManager.WriteAttribute(writer, "Points", string.Join("|", pts));
		}

		public void ReadSequence(XmlTextReader rdr)
		{
			mStartMs = F(rdr.GetAttribute("StartMs"));
			mEndMs = F(rdr.GetAttribute("EndMs"));
			SetColor(SequenceManager.ReadAttribute<Color>(rdr, "Color"));
			List<Vector2> points = new List<Vector2>();
			// Example: "0.2;0.3|0.6;0.1" gives two points; empty entries between '|' are dropped.
			foreach (string p in rdr.GetAttribute("Points").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] xy = p.Split(';');
				points.Add(new Vector2(F(xy[0]), F(xy[1])));
			}
			SetPointsList(points);
		}

		public void WriteSequence(MemoryStream ms)
		{
			// The binary reader must use this exact order: start, end, colour, point count, then
			// each point's x and y.
			SequenceManager.WriteFloat(ms, mStartMs);
			SequenceManager.WriteFloat(ms, mEndMs);
			SequenceManager.WriteColor(ms, GetColor());
			List<Vector2> points = GetPointsList();
			SequenceManager.WriteInt(ms, points.Count);
			foreach (Vector2 p in points)
			{
				SequenceManager.WriteFloat(ms, p.x);
				SequenceManager.WriteFloat(ms, p.y);
			}
		}

		public void ReadSequence(MemoryStream ms)
		{
			mStartMs = SequenceManager.ReadFloat(ms);
			mEndMs = SequenceManager.ReadFloat(ms);
			SetColor(SequenceManager.ReadColor(ms));
			// The count read sets how many coordinate pairs follow. The two ReadFloat calls in the
			// constructor run left to right, x then y.
			int n = SequenceManager.ReadInt(ms);
			List<Vector2> points = new List<Vector2>();
			for (int i = 0; i < n; i++)
				points.Add(new Vector2(SequenceManager.ReadFloat(ms), SequenceManager.ReadFloat(ms)));
			SetPointsList(points);
		}
	}
}
