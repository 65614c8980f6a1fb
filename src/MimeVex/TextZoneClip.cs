/*
 * Places a line of text or a button over the video for a span of playback time, and saves and
 * restores its look as XML attributes or in a binary stream. Each constructor first sets the
 * values, either directly, from the reader's current element or from the stream. It then hooks the
 * title's position and size events, so that this clip's own two events carry the new screen
 * vector. UpdateDisplay, called with the player's current time, turns the GameObject on or off.
 * The XML pair, the binary pair and CopyValueFromSource handle the same fields, and each write
 * must keep the order and format that its read expects.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using DaldeVio;
using DaldeVio.nsVideoLine;
using AldaRix;

namespace MimeVex
{
	/// <summary>
	/// The text of a timeline text or button clip, shown over the video between mStartMs and mEndMs.
	/// </summary>
	public class TextZoneClip : TextZone, ScreenElement
	{
		/// <summary>
		/// A concrete subclass, so that the events below can be created with new;
		/// UnityEvent&lt;T&gt; itself is abstract.
		/// </summary>
		public class Vector2Event : UnityEvent<Vector2> { }

		public float mStartMs;
		/// <summary>
		/// Exclusive end, always set as start plus length: a clip at 1000 ms with a length of 2500
		/// ms gives 3500, and it is shown for 1000 &lt;= time &lt; 3500.
		/// </summary>
		public float mEndMs;
		/// <summary>
		/// Raised with the title's new position only; the title argument of the source event is
		/// dropped.
		/// </summary>
		public Vector2Event OnScreenPositionChange = new Vector2Event();
		public Vector2Event OnScreenSizeChange = new Vector2Event();

		/// <summary>
		/// Null for zones read from a binary stream, since that constructor never sets it; such
		/// zones are then never hidden on its account.
		/// </summary>
		GraphicItem mGraphicItem;
		Interaction mInteraction;

		public TextZoneClip(GraphicItem gItem, Action<TextZone> onClic, float ms, float len, string label, InterfaceLecteurVideo ilv)
			: base(onClic, label, ilv, TextZoneClipManager.mRootTextZone)
		{
			mGraphicItem = gItem;
			mStartMs = ms;
			mEndMs = ms + len;
			ForwardScreenChanges();
		}

		public TextZoneClip(GraphicItem gItem, Action<TextZone> onClic, XmlTextReader rdr, InterfaceLecteurVideo ilv)
			: base(onClic, string.Empty, ilv, TextZoneClipManager.mRootTextZone)
		{
			mGraphicItem = gItem;
			// Reads the attributes of the element the reader is on now, so the caller must have
			// moved the reader there first; a missing attribute makes a parse throw.
			ReadSequence(rdr);
			ForwardScreenChanges();
		}

		/// <summary>A zone read from the .fvo; with an interaction, a clic on it opens the interaction's question.</summary>
		public TextZoneClip(MemoryStream ms, Interaction it, InterfaceLecteurVideo ilv)
			: base((tz) => { if (it != null) EventsManagerLecteur.OnUserClicOnInteractionToOpenQuestion(it); }, string.Empty, ilv, TextZoneClipManager.mRootTextZone)
		{
			// The clic handler captured the parameter it, not this field, so a later
			// SetInteraction changes UpdateDisplay but not what a clic opens.
			mInteraction = it;
			ReadSequence(ms);
			ForwardScreenChanges();
		}

		void ForwardScreenChanges()
		{
			mTitre.OnPositionChange.AddListener((t, p) => OnScreenPositionChange.Invoke(p));
			mTitre.OnSizeChange.AddListener((t, s) => OnScreenSizeChange.Invoke(s));
		}

		/// <summary>
		/// Copies the same fields, in the same order, as the sequence writers save; the two
		/// image-button setters at the end take no flag argument, unlike the rest.
		/// </summary>
		public void CopyValueFromSource(TextZoneClip src)
		{
			mStartMs = src.mStartMs;
			mEndMs = src.mEndMs;
			SetText(src.GetText(), false);
			SetFontByName(src.GetFontName(), false);
			SetFontStyle(src.GetFontStyle(), false);
			SetHomFontSize(src.GetHomFontSize(), false);
			SetPositionHom(src.GetPositionHom(), false);
			SetSizeHom(src.GetSizeHom(), false);
			SetColorText(src.GetColorText(), false);
			SetColorTextBackground(src.GetColorTextBackground(), false);
			SetImageButtonColorBackground(src.GetImageButtonColorBackground(), false);
			SetImageButtonColorCadre(src.GetImageButtonColorCadre(), false);
			SetImageButtonCadreHeight(src.GetImageButtonCadreHeight());
			ShowImageButton(src.IsShowImageButton());
		}

		// ----------------------------- SCREEN ELEMENT ------------------------------ //

		public void Show(bool show) { mGo.SetActive(show); }
		public bool IsShow() { return mGo.activeSelf; }
		public eScreenElementType GetScreenElementType() { return eScreenElementType.TextZoneOrButton; }
		public GameObject GetGo() { return mGo; }
		public void SetInteraction(Interaction it) { mInteraction = it; }
		public bool ExistInteraction() { return mInteraction != null; }

		/// <summary>Shown while the current time is in its span; the player's interaction zones are shown by their interaction.</summary>
		public void UpdateDisplay()
		{
			// The early return leaves visibility to other code for interaction zones in the
			// player; in Editor mode they follow their time span like any clip.
			if (mInteraction != null && MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
				return;
			float pos = mInterfaceLecteurVideo.GetCurrentPositionMs();
			bool hiden = mGraphicItem != null && mGraphicItem.ClipMustBeHidenOnScreen();
			// With start 1000 and end 3500, a time of 3499.9 shows the clip and 3500 hides it.
			Show(!hiden && pos >= mStartMs && pos < mEndMs);
		}

		// ----------------------------- SEQUENCE ------------------------------ //

		static string F(float f) { return f.ToString("R", CultureInfo.InvariantCulture); }
		/// <summary>
		/// Round-trip format and invariant culture, so 1.5f is written as 1.5 under any locale and
		/// parses back to the same float.
		/// </summary>
		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		/// <summary>Attributes only, on the element that the caller writes.</summary>
		public void WriteSequence(XmlTextWriter writer)
		{
			SequenceManager.WriteAttribute(writer, "StartMs", F(mStartMs));
			SequenceManager.WriteAttribute(writer, "EndMs", F(mEndMs));
			SequenceManager.WriteAttribute(writer, "Text", GetText());
			SequenceManager.WriteAttribute(writer, "FontName", GetFontName());
			// The enum's name, such as Bold, which Enum.Parse in ReadSequence turns back into the
			// value.
			SequenceManager.WriteAttribute(writer, "FontStyle", GetFontStyle() + "");
			SequenceManager.WriteAttribute(writer, "FontSizeHom", F(GetHomFontSize()));
			SequenceManager.WriteAttribute<Vector3>(writer, "PosHom", GetPositionHom());
			SequenceManager.WriteAttribute<Vector2>(writer, "SizeHom", GetSizeHom());
			SequenceManager.WriteAttribute<Color>(writer, "ColorText", GetColorText());
			SequenceManager.WriteAttribute<Color>(writer, "ColorTextBackground", GetColorTextBackground());
			SequenceManager.WriteAttribute<Color>(writer, "ImageButtonColorBackground", GetImageButtonColorBackground());
			SequenceManager.WriteAttribute<Color>(writer, "ImageButtonColorCadre", GetImageButtonColorCadre());
			SequenceManager.WriteAttribute(writer, "ImageButtonCadreHeight", F(GetImageButtonCadreHeight()));
			SequenceManager.WriteAttribute(writer, "ShowImageButton", IsShowImageButton() + "");
		}

		public void ReadSequence(XmlTextReader rdr)
		{
			// float.Parse throws on a missing attribute (null) or on text that is not a number, so
			// one bad attribute stops the whole read.
			mStartMs = F(rdr.GetAttribute("StartMs"));
			mEndMs = F(rdr.GetAttribute("EndMs"));
			SetText(rdr.GetAttribute("Text"), false);
			SetFontByName(rdr.GetAttribute("FontName"), false);
			SetFontStyle((FontStyle)Enum.Parse(typeof(FontStyle), rdr.GetAttribute("FontStyle")), false);
			SetHomFontSize(F(rdr.GetAttribute("FontSizeHom")), false);
			SetPositionHom(SequenceManager.ReadAttribute<Vector3>(rdr, "PosHom"), false);
			SetSizeHom(SequenceManager.ReadAttribute<Vector2>(rdr, "SizeHom"), false);
			SetColorText(SequenceManager.ReadAttribute<Color>(rdr, "ColorText"), false);
			SetColorTextBackground(SequenceManager.ReadAttribute<Color>(rdr, "ColorTextBackground"), false);
			SetImageButtonColorBackground(SequenceManager.ReadAttribute<Color>(rdr, "ImageButtonColorBackground"), false);
			SetImageButtonColorCadre(SequenceManager.ReadAttribute<Color>(rdr, "ImageButtonColorCadre"), false);
			SetImageButtonCadreHeight(F(rdr.GetAttribute("ImageButtonCadreHeight")));
			ShowImageButton(bool.Parse(rdr.GetAttribute("ShowImageButton")));
		}

		public void WriteSequence(MemoryStream ms)
		{
			// The record has no tags or lengths: ReadSequence(MemoryStream) must read the same
			// fields in this order, and a new field must be added to both methods.
			SequenceManager.WriteFloat(ms, mStartMs);
			SequenceManager.WriteFloat(ms, mEndMs);
			SequenceManager.WriteString(ms, GetText());
			SequenceManager.WriteString(ms, GetFontName());
			SequenceManager.WriteInt(ms, (int)GetFontStyle());
			SequenceManager.WriteFloat(ms, GetHomFontSize());
			// Only x and y of the position are written; z comes back as 0.
			SequenceManager.WriteFloat(ms, GetPositionHom().x);
			SequenceManager.WriteFloat(ms, GetPositionHom().y);
			SequenceManager.WriteFloat(ms, GetSizeHom().x);
			SequenceManager.WriteFloat(ms, GetSizeHom().y);
			SequenceManager.WriteColor(ms, GetColorText());
			SequenceManager.WriteColor(ms, GetColorTextBackground());
			SequenceManager.WriteColor(ms, GetImageButtonColorBackground());
			SequenceManager.WriteColor(ms, GetImageButtonColorCadre());
			SequenceManager.WriteFloat(ms, GetImageButtonCadreHeight());
			SequenceManager.WriteBool(ms, IsShowImageButton());
		}

		public void ReadSequence(MemoryStream ms)
		{
			mStartMs = SequenceManager.ReadFloat(ms);
			mEndMs = SequenceManager.ReadFloat(ms);
			SetText(SequenceManager.ReadString(ms), false);
			SetFontByName(SequenceManager.ReadString(ms), false);
			SetFontStyle((FontStyle)SequenceManager.ReadInt(ms), false);
			SetHomFontSize(SequenceManager.ReadFloat(ms), false);
			// C# evaluates arguments left to right, so x is read before y, matching the write
			// order.
			SetPositionHom(new Vector3(SequenceManager.ReadFloat(ms), SequenceManager.ReadFloat(ms), 0), false);
			SetSizeHom(new Vector2(SequenceManager.ReadFloat(ms), SequenceManager.ReadFloat(ms)), false);
			SetColorText(SequenceManager.ReadColor(ms), false);
			SetColorTextBackground(SequenceManager.ReadColor(ms), false);
			SetImageButtonColorBackground(SequenceManager.ReadColor(ms), false);
			SetImageButtonColorCadre(SequenceManager.ReadColor(ms), false);
			SetImageButtonCadreHeight(SequenceManager.ReadFloat(ms));
			ShowImageButton(SequenceManager.ReadBool(ms));
		}
	}
}
