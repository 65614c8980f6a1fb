/*
 * Holds a matching exercise made of targets (cCible), zones given as point lists (cZone) and text
 * titles (cTitre), and lets it be copied, edited and saved in two formats: XML attributes and a
 * binary MemoryStream record. A target refers to zone objects rather than ids, so both readers
 * load every zone before any target and turn each stored zone id back into an object through
 * GetZoneById. Both writers emit zones first to keep that order. CopyFromSource deep-copies the
 * three lists and then repoints each copied target at the matching copied zone. When two zones
 * share an id, a target reloads linked to the first of them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using System.IO;
using DaldeVio.nsVideoLine;
using DaldeVio;

namespace MimeVex
{
	/// <summary>
	/// Jeu d'association entre des cibles est des zones
	/// </summary>
	public class Interaction_Cibles : Interaction, Interface_ActionByResponse
	{
		public string mActionOnAllCorrect = string.Empty;
        public string mActionOnError = string.Empty;
		public string mQuestionString = string.Empty;
		public string mCategorie = string.Empty;
		public string mCategorieID = string.Empty;
		/// <summary>
		/// The three lists come from field initializers, which C# runs before the base constructor,
		/// so they already exist when the MemoryStream base constructor reads the record into them.
		/// </summary>
		public List<cCible> mCiblesList = new List<cCible>();
		public List<cZone> mZonesList = new List<cZone>();
        public List<cTitre> mTitresList = new List<cTitre>();

        /// <summary>
        /// The two constructors that build a new interaction start it with one title whose id is a
        /// fresh GUID; the loading constructors add none, so the title list holds exactly what was
        /// saved.
        /// </summary>
        public Interaction_Cibles(float posMs, VideoLine vl) : base(eInteractionType.Cibles, posMs, vl)
		{
            AddTitre();
		}
		public Interaction_Cibles(ClipItem clipParent) : base(eInteractionType.Cibles, clipParent)
		{
            AddTitre();
		}
		/// <summary>
		/// Calls ReadSequence(rdr), which itself begins with base.ReadSequence, once the base
		/// constructor has finished.
		/// </summary>
		public Interaction_Cibles(XmlTextReader rdr, ClipItem clipParent) : base(eInteractionType.Cibles, rdr, clipParent)
		{
			ReadSequence(rdr);
		}
        /// <summary>
        /// The base constructor reads the whole record, the lists included, through
        /// ReadSequence(MemoryStream).
        /// </summary>
        public Interaction_Cibles(MemoryStream ms) : base(eInteractionType.Cibles, ms)
        {
        }
        /// <summary>
        /// Adds nothing to the base cleanup; the three lists are left untouched.
        /// </summary>
        public override void Destroy(bool doNotRemoveClip)
		{
			base.Destroy(doNotRemoveClip);
		}
		/// <summary>
		/// src must be an Interaction_Cibles, since every cast throws InvalidCastException
		/// otherwise; the scalar strings are shared by reference, which strings allow because they
		/// cannot change.
		/// </summary>
		public override void CopyFromSource(Interaction src)
		{
			base.CopyFromSource(src);
            mActionOnAllCorrect = ((Interaction_Cibles)src).mActionOnAllCorrect;
            mActionOnError = ((Interaction_Cibles)src).mActionOnError;
            mQuestionString = ((Interaction_Cibles)src).mQuestionString;
            mCategorie = ((Interaction_Cibles)src).mCategorie;
            mCategorieID = ((Interaction_Cibles)src).mCategorieID;
            // Each copied target starts with references to the source's zone objects in its
            // associated-zone list; they are pointed at the new zones once those are built.
            mCiblesList = new List<cCible>();
            foreach (cCible originalCible in ((Interaction_Cibles)src).mCiblesList)
            {
                cCible cible = new cCible(originalCible);
                mCiblesList.Add(cible);
            }
            mZonesList = new List<cZone>();
            foreach (cZone originalCible in ((Interaction_Cibles)src).mZonesList)
            {
                cZone zone = new cZone(originalCible);
                mZonesList.Add(zone);
            }
            // Example: if a copied target's list holds the source's second zone, IndexOf returns 1
            // and the entry becomes mZonesList[1], the copy built from that zone; a zone that is
            // not in the source list gives -1 and the entry keeps the original object.
            foreach (cCible cible in mCiblesList)
            {
                for (int j = 0; j < cible.mAssociatedZonesList.Count; j++)
                {
                    int idx = ((Interaction_Cibles)src).mZonesList.IndexOf(cible.mAssociatedZonesList[j]);
                    if (idx >= 0)
                    {
                        cible.mAssociatedZonesList[j] = mZonesList[idx];
                    }
                }
            }
            mTitresList = new List<cTitre>();
            // Copied titles keep the source ids, unlike AddTitre, which makes a new GUID.
            foreach (cTitre originalCible in ((Interaction_Cibles)src).mTitresList)
            {
                cTitre titre = new cTitre(originalCible);
                mTitresList.Add(titre);
            }
        }

        /// <summary>
        /// Linear search comparing ids by string value and returning the first match, or null when
        /// none matches; both target readers log and skip a null result.
        /// </summary>
        public cZone GetZoneById(string id)
        {
            foreach(cZone z in mZonesList)
            {
                if (z.id == id)
                {
                    return(z);
                }
            }
            return null;
        }

        /// <summary>
        /// The new zone has a null id and no points; GetZoneById can find it only after the caller
        /// gives it an id.
        /// </summary>
        public cZone AddZone()
        {
            cZone z = new cZone();
            mZonesList.Add(z);
            return z;
        }
        /// <summary>
        /// Only the zone list changes; any target that holds this zone in mAssociatedZonesList
        /// keeps it there, and the writers still save its id.
        /// </summary>
        public void RemoveZone(cZone z)
        {
            mZonesList.Remove(z);
        }

        /// <summary>
        /// The new target has a null id, a zero mInstanceCount and no associated zones.
        /// </summary>
        public cCible AddCible()
        {
            cCible z = new cCible();
            mCiblesList.Add(z);
            return z;
        }
        /// <summary>
        /// Removes by reference and does nothing when c is absent; zones are not affected.
        /// </summary>
        public void RemoveCible(cCible c)
        {
            mCiblesList.Remove(c);
        }
        public cTitre AddTitre()
        {
            cTitre z = new cTitre();
            mTitresList.Add(z);
            return z;
        }
        public void RemoveTitre(cTitre t)
        {
            mTitresList.Remove(t);
        }

        public override string GetQuestionString()
		{
			return mQuestionString;
		}

		/// <summary>
		/// Both getters return the stored strings unchanged, empty on a new instance and whatever
		/// the attribute held after loading.
		/// </summary>
		public string GetActionOnAllCorrect()
		{
			return mActionOnAllCorrect;
		}

        public string GetActionOnError()
		{
			return mActionOnError;
		}

		/// <summary>
		/// Items are appended without clearing the lists first; the XML constructor calls this on
		/// an instance whose lists start empty. int.Parse throws when a count attribute is missing
		/// or not a number.
		/// </summary>
		public override void ReadSequence(XmlTextReader rdr)
		{
			base.ReadSequence(rdr);

			mID = rdr.GetAttribute("mId");
            mActionOnAllCorrect = rdr.GetAttribute("mActionOnAllCorrect");
            mActionOnError = rdr.GetAttribute("mActionOnError");
            mQuestionString = rdr.GetAttribute("mQuestion");
			mCategorie = rdr.GetAttribute("mCategorie");
			mCategorieID = rdr.GetAttribute("mCategorieID");
            int countZ = int.Parse(rdr.GetAttribute("CountZones"));
            int countC = int.Parse(rdr.GetAttribute("CountCibles"));
            int countT = int.Parse(rdr.GetAttribute("CountTitres"));

            // Zones must be read first because each CIBLE resolves its zone ids against mZonesList
            // while it is read; a target read earlier would log an error and lose the link.
            for (int i = 0; i < countZ; i++)
            {
                SequenceManager.ReadUntilNextElement(rdr, "ZONE");
                mZonesList.Add(new cZone(rdr));
            }
            for (int i = 0; i < countC; i++)
            {
                SequenceManager.ReadUntilNextElement(rdr, "CIBLE");
                mCiblesList.Add(new cCible(rdr, this));
            }
            for (int i = 0; i < countT; i++)
            {
                SequenceManager.ReadUntilNextElement(rdr, "TITRE");
                mTitresList.Add(new cTitre(rdr));
            }
        }
        /// <summary>
        /// Scalars and counts become attributes of the current element, then each item becomes a
        /// child element, zones first. Counts turn into text by joining with string.Empty, so 3
        /// becomes "3".
        /// </summary>
        public override void WriteSequence(XmlTextWriter writer)
		{
			base.WriteSequence(writer);

			SequenceManager.WriteAttribute(writer, "mId", mID);
            SequenceManager.WriteAttribute(writer, "mActionOnAllCorrect", mActionOnAllCorrect);
            SequenceManager.WriteAttribute(writer, "mActionOnError", mActionOnError);
            SequenceManager.WriteAttribute(writer, "mQuestion", mQuestionString);
			SequenceManager.WriteAttribute(writer, "mCategorie", mCategorie);
			SequenceManager.WriteAttribute(writer, "mCategorieID", mCategorieID);
            SequenceManager.WriteAttribute(writer, "CountZones", mZonesList.Count + string.Empty);
            SequenceManager.WriteAttribute(writer, "CountCibles", mCiblesList.Count + string.Empty);
            SequenceManager.WriteAttribute(writer, "CountTitres", mTitresList.Count + string.Empty);

            foreach (cZone c in mZonesList)
            {
                writer.WriteStartElement("ZONE");
                c.WriteSequence(writer);
                writer.WriteEndElement();
            }
            foreach (cCible c in mCiblesList)
            {
                writer.WriteStartElement("CIBLE");
                c.WriteSequence(writer);
                writer.WriteEndElement();
            }
            foreach (cTitre t in mTitresList)
            {
                writer.WriteStartElement("TITRE");
                t.WriteSequence(writer);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Binary layout: base record, six strings, then for each list an int count followed by its
        /// items, in zone, target, title order; ReadSequence(MemoryStream) must consume fields in
        /// exactly this order.
        /// </summary>
        public override void WriteSequence(MemoryStream ms)
        {
            base.WriteSequence(ms);
            SequenceManager.WriteString(ms, mID);
            SequenceManager.WriteString(ms, mActionOnAllCorrect);
            SequenceManager.WriteString(ms, mActionOnError);
            SequenceManager.WriteString(ms, mQuestionString);
            SequenceManager.WriteString(ms, mCategorie);
            SequenceManager.WriteString(ms, mCategorieID);

            SequenceManager.WriteInt(ms, mZonesList.Count);
            foreach (cZone c in mZonesList)
            {
                c.WriteSequence(ms);
            }
            SequenceManager.WriteInt(ms, mCiblesList.Count);
            foreach (cCible c in mCiblesList)
            {
                c.WriteSequence(ms);
            }
            SequenceManager.WriteInt(ms, mTitresList.Count);
            foreach (cTitre c in mTitresList)
            {
                c.WriteSequence(ms);
            }
        }
        
        /// <summary>
        /// Each list is cleared before its count is read, so the loaded record replaces whatever
        /// entries the instance held.
        /// </summary>
        public override void ReadSequence(MemoryStream ms)
        {
            base.ReadSequence(ms);
            mID = SequenceManager.ReadString(ms);
            mActionOnAllCorrect = SequenceManager.ReadString(ms);
            mActionOnError = SequenceManager.ReadString(ms);
            mQuestionString = SequenceManager.ReadString(ms);
            mCategorie = SequenceManager.ReadString(ms);
            mCategorieID = SequenceManager.ReadString(ms);
     
            mZonesList.Clear();
            int count = SequenceManager.ReadInt(ms);
            for (int i = 0; i < count; i++)
            {
                mZonesList.Add(new cZone(ms));
            }
            mCiblesList.Clear();
            count = SequenceManager.ReadInt(ms);
            for (int i = 0; i < count; i++)
            {
                mCiblesList.Add(new cCible(ms, this));
            }
            mTitresList.Clear();
            count = SequenceManager.ReadInt(ms);
            for (int i = 0; i < count; i++)
            {
                mTitresList.Add(new cTitre(ms));
            }
        }

        /// <summary>
        /// Classe representant une cible du jeu d'association
        /// </summary>
        public class cCible
        {
            public string id;
            public string label;
            public int mInstanceCount;
            /// <summary>
            /// Holds references to zone objects of the owning interaction; ids are produced only
            /// when saving.
            /// </summary>
            public List<cZone> mAssociatedZonesList = new List<cZone>();
            /// <summary>
            /// Copied by the copy constructor but written by neither writer, so it is not kept
            /// across a save and reload.
            /// </summary>
            public Color mTempColor;

            public cCible()
            {
            }
            /// <summary>
            /// Used outside CopyFromSource, the copy stays linked to the same zone objects as orig.
            /// </summary>
            public cCible(cCible orig)
            {
                id = orig.id;
                label = orig.label;
                mInstanceCount = orig.mInstanceCount;
                mAssociatedZonesList = new List<cZone>(orig.mAssociatedZonesList);
                mTempColor = orig.mTempColor;
            }
            /// <summary>
            /// it must already hold its zones, since reading looks each stored id up through
            /// it.GetZoneById.
            /// </summary>
            public cCible(MemoryStream ms, Interaction_Cibles it)
            {
                ReadSequence(ms, it);
            }
            public cCible(XmlTextReader rdr, Interaction_Cibles it)
            {
                ReadSequence(rdr, it);
            }

            /// <summary>
            /// Example: zoneAssociees="z1|z4" with only z1 loaded gives one associated zone and one
            /// logged error; an empty attribute means no zones.
            /// </summary>
            public void ReadSequence(XmlTextReader rdr, Interaction_Cibles it)
            {
                id = rdr.GetAttribute("id");
                label = rdr.GetAttribute("label");
                mInstanceCount = int.Parse(rdr.GetAttribute("mInstanceCount"));
                mAssociatedZonesList.Clear();
                string zas = rdr.GetAttribute("zoneAssociees");
                if (zas != string.Empty)
                {
                    string[] spl = zas.Split('|');
                    foreach (string s in spl)
                    {
                        cZone z = it.GetZoneById(s);
                        if (z == null)
                        {
                            Debug.LogError("Interaction_Cibles/cCible/ReadSequence  Zone Id introuvable !");
                        }
                        else
                        {
                            mAssociatedZonesList.Add(z);
                        }
                    }
                }
            }
            /// <summary>
            /// Example: zones with ids a and b give zoneAssociees="a|b"; no zones give an empty
            /// attribute, which the reader treats as none.
            /// </summary>
            public void WriteSequence(XmlTextWriter writer)
            {
                SequenceManager.WriteAttribute(writer, "id", id);
                SequenceManager.WriteAttribute(writer, "label", label);
                SequenceManager.WriteAttribute(writer, "mInstanceCount", mInstanceCount + string.Empty);

                string s = string.Empty;
                foreach(cZone z in mAssociatedZonesList)
                {
                    s += ((s == string.Empty) ? string.Empty : "|") + z.id ;
                }
                SequenceManager.WriteAttribute(writer, "zoneAssociees", s);
            }
            /// <summary>
            /// Layout: id, label, mInstanceCount, then the number of associated zones followed by
            /// each zone's id.
            /// </summary>
            public void WriteSequence(MemoryStream ms)
            {
                SequenceManager.WriteString(ms, id);
                SequenceManager.WriteString(ms, label);
                SequenceManager.WriteInt(ms, mInstanceCount);
                SequenceManager.WriteInt(ms, mAssociatedZonesList.Count);
                foreach (cZone z in mAssociatedZonesList)
                {
                    SequenceManager.WriteString(ms, z.id);
                }
            }
            /// <summary>
            /// All count ids are consumed even when a lookup fails, so the stream stays aligned for
            /// the next target; the list can then hold fewer zones than count.
            /// </summary>
            public void ReadSequence(MemoryStream ms, Interaction_Cibles it)
            {
                id = SequenceManager.ReadString(ms);
                label = SequenceManager.ReadString(ms);
                mInstanceCount = SequenceManager.ReadInt(ms);
                mAssociatedZonesList.Clear();
                int count = SequenceManager.ReadInt(ms);
                for (int i = 0; i < count; i++)
                {
                    string zId = SequenceManager.ReadString(ms);
                    cZone z = it.GetZoneById(zId);
                    if (z == null)
                    {
                        Debug.LogError("Interaction_Cibles/cCible/ReadSequence Zone Id introuvable !");
                    }
                    else
                    {
                        mAssociatedZonesList.Add(z);
                    }
                }
            }
        }
        /// <summary>
        /// A zone: an id plus an ordered list of 2D points, saved as one text attribute in XML and
        /// as raw vectors in binary.
        /// </summary>
        public class cZone
        {
            public string id;
            /// <summary>
            /// The point order is kept through copying and through both formats.
            /// </summary>
            public List<Vector2> homPointsList = new List<Vector2>();

            public cZone()
            {
            }
            /// <summary>
            /// Vector2 is a struct, so the new list holds independent point values.
            /// </summary>
            public cZone(cZone orig)
            {
                id = orig.id;
                homPointsList = new List<Vector2>(orig.homPointsList);
            }
            public cZone(MemoryStream ms)
            {
                ReadSequence(ms);
            }
            public cZone(XmlTextReader rdr)
            {
                ReadSequence(rdr);
            }

            /// <summary>
            /// Example: points="0.5;0.25|1;2" gives the two points (0.5, 0.25) and (1, 2).
            /// </summary>
            public void ReadSequence(XmlTextReader rdr)
            {
                id = rdr.GetAttribute("id");
                homPointsList.Clear();
                string ptss = rdr.GetAttribute("points");
                // A zone with no points is saved as an empty string, which reloads as an empty
                // list.
                string[] spl = ptss.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string p in spl)
                {
                    // Each segment needs at least two ';'-separated values; fewer throws
                    // IndexOutOfRangeException and any extra values are ignored.
                    string[] ccds = p.Split(';');
                    // The float-to-text formatting when saving follows the current culture, so
                    // reading accepts either decimal separator.
                    Vector2 v = new Vector2(SequenceManager.ParseFloat(ccds[0]), SequenceManager.ParseFloat(ccds[1]));
                    homPointsList.Add(v);
                }
            }
            /// <summary>
            /// ';' separates coordinates and '|' separates points, and neither character is used as
            /// a decimal separator.
            /// </summary>
            public void WriteSequence(XmlTextWriter writer)
            {
                SequenceManager.WriteAttribute(writer, "id", id);

                string s = string.Empty;
                foreach (Vector2 v in homPointsList)
                {
                    s += (s == string.Empty ? string.Empty : "|") + v.x + ";" + v.y;
                }
                SequenceManager.WriteAttribute(writer, "points", s);
            }
            /// <summary>
            /// Layout: id, point count, then each point as a Vector2.
            /// </summary>
            public void WriteSequence(MemoryStream ms)
            {
                SequenceManager.WriteString(ms, id);
                SequenceManager.WriteInt(ms, homPointsList.Count);
                foreach (Vector2 v in homPointsList)
                {
                    SequenceManager.WriteVector2(ms, v);
                }
            }
            public void ReadSequence(MemoryStream ms)
            {
                id = SequenceManager.ReadString(ms);
                homPointsList.Clear();
                int count = SequenceManager.ReadInt(ms);
                for (int i = 0; i < count; i++)
                {
                    Vector2 v = SequenceManager.ReadVector2(ms);
                    homPointsList.Add(v);
                }
            }
        }
        /// <summary>
        /// A text title with content, font, colors, position and size, which can be filled from or
        /// pushed into a CiblesOnVideo.Titre and is saved in both formats.
        /// </summary>
        public class cTitre
        {
            public string id;
            public string text;
            public string fontName;
            public FontStyle fontStyle;
            public float fontSizeHom;
            public Vector3 posHom;
            public Vector2 sizeHom;
            public Color colorText, colorBackground;
            /// <summary>
            /// Set to true by the loading constructors and by ImportFromTitre; the parameterless
            /// and copy constructors leave it false.
            /// </summary>
            public bool datasHasBeenFilled = false;

            public cTitre()
            {
                id = System.Guid.NewGuid().ToString();
            }
            /// <summary>
            /// Keeps orig's id, so a copied title shares its id with the source.
            /// </summary>
            public cTitre(cTitre orig)
            {
                id = orig.id;
                text = orig.text;
                fontName = orig.fontName;
                fontStyle = orig.fontStyle;
                fontSizeHom = orig.fontSizeHom;
                fontSizeHom = orig.fontSizeHom;
                posHom = orig.posHom;
                sizeHom = orig.sizeHom;
                colorText = orig.colorText;
                colorBackground = orig.colorBackground;
            }
            public cTitre(MemoryStream ms)
            {
                ReadSequence(ms);
                datasHasBeenFilled = true;
            }
            public cTitre(XmlTextReader rdr)
            {
                ReadSequence(rdr);
                datasHasBeenFilled = true;
            }
            public void ImportFromTitre(CiblesOnVideo.Titre t)
            {
                text = t.GetText();
                fontName = t.GetFontName();
                fontStyle = t.GetFontStyle();
                fontSizeHom = t.GetHomFontSize();
                posHom = t.GetPositionHom();
                sizeHom = t.GetSizeHom();
                colorText = t.GetColorText();
                colorBackground = t.GetColorTextBackground();
                datasHasBeenFilled = true;
            }
            /// <summary>
            /// Writes each stored field into t through its setter, passing false as the second
            /// argument each time.
            /// </summary>
            public void ExportToTitre(CiblesOnVideo.Titre t)
            {
                t.SetText(text, false);
                t.SetFontByName(fontName, false);
                t.SetFontStyle(fontStyle, false);
                t.SetHomFontSize(fontSizeHom, false);
                t.SetPositionHom(posHom, false);
                t.SetSizeHom(sizeHom, false);
                t.SetColorText(colorText, false);
                t.SetColorTextBackground(colorBackground, false);
            }
            public void ReadSequence(XmlTextReader rdr)
            {
                id = rdr.GetAttribute("id");
                text = rdr.GetAttribute("Text");
                fontName = rdr.GetAttribute("FontName");
                // FontStyle is stored by enum name, for example Bold as "Bold"; Enum.Parse throws
                // on a name the enum does not define.
                fontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), rdr.GetAttribute("FontStyle"));
                fontSizeHom = SequenceManager.ParseFloat(rdr.GetAttribute("FontSize"));
                // Position is read as Vector3 and Size as Vector2, the same types WriteSequence
                // writes them with.
                posHom = SequenceManager.ReadAttribute<Vector3>(rdr, "Position");
                sizeHom = SequenceManager.ReadAttribute<Vector2>(rdr, "Size");
                colorText = SequenceManager.ReadAttribute<Color>(rdr, "ColorText");
                colorBackground = SequenceManager.ReadAttribute<Color>(rdr, "ColorBackground");
            }
            public void WriteSequence(XmlTextWriter writer)
            {
                SequenceManager.WriteAttribute(writer, "id", id);
                SequenceManager.WriteAttribute(writer, "Text", text);
                SequenceManager.WriteAttribute(writer, "FontName", fontName);
                SequenceManager.WriteAttribute(writer, "FontStyle", fontStyle + string.Empty);
                SequenceManager.WriteAttribute(writer, "FontSize", string.Empty + fontSizeHom);
                SequenceManager.WriteAttribute<Vector3>(writer, "Position", posHom);
                SequenceManager.WriteAttribute<Vector2>(writer, "Size", sizeHom);
                SequenceManager.WriteAttribute<Color>(writer, "ColorText", colorText);
                SequenceManager.WriteAttribute<Color>(writer, "ColorBackground", colorBackground);
            }
            /// <summary>
            /// Layout: id, text, font name, font style name, font size, position, size, text color,
            /// background color; ReadSequence(MemoryStream) reads them back in this order.
            /// </summary>
            public void WriteSequence(MemoryStream ms)
            {
                SequenceManager.WriteString(ms, id);
                SequenceManager.WriteString(ms, text);
                SequenceManager.WriteString(ms, fontName);
                SequenceManager.WriteString(ms, fontStyle + string.Empty);
                SequenceManager.WriteFloat(ms, fontSizeHom);
                SequenceManager.WriteVector3(ms, posHom);
                SequenceManager.WriteVector2(ms, sizeHom);
                SequenceManager.WriteColor(ms, colorText);
                SequenceManager.WriteColor(ms, colorBackground);
            }
            public void ReadSequence(MemoryStream ms)
            {
                id = SequenceManager.ReadString(ms);
                text = SequenceManager.ReadString(ms);
                fontName = SequenceManager.ReadString(ms);
                fontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), SequenceManager.ReadString(ms));
                fontSizeHom = SequenceManager.ReadFloat(ms);
                posHom = SequenceManager.ReadVector3(ms);
                sizeHom = SequenceManager.ReadVector2(ms);
                colorText = SequenceManager.ReadColor(ms);
                colorBackground = SequenceManager.ReadColor(ms);
            }
        }
    }
}
