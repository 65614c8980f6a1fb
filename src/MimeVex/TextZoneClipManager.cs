/*
 * Keeps one static list of text-zone clips, each tied to a graphic item, and drives them as a
 * group. Init has to locate the root display object before clips are used, and it picks the path
 * by whether the app runs in player or editor mode. Each add method builds a clip, adds it to the
 * list and refreshes the display of every clip. WriteSequence(MemoryStream) saves the number of
 * clips that have no interaction, then those clips; ReadSequence(MemoryStream) clears the list and
 * rebuilds that many clips. The XML overloads throw instead of reading or writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using DaldeVio;
using DaldeVio.nsVideoLine;

namespace MimeVex
{
    public class TextZoneClipManager
    {
		/// <summary>
		/// Shared by every static member; clips enter only through the AddTextZone overloads and
		/// leave through RemoveTextZone or Clean.
		/// </summary>
		public static List<TextZoneClip>	mTextZoneList = new List<TextZoneClip>();

		public static GameObject			mRootTextZone = null;

		public TextZoneClipManager()
		{
		}

        // ========================================================================
        // ========================================================================
        // ========================================================================
        // Init
        public static void Init()
        {
			// Requires an active object named Canvas; Player mode uses the player-screen path and
			// every other mode the editor path, followed by the same suffix.
			mRootTextZone = GameObject.Find("Canvas").transform.Find(((MainLogicBase.GetMode()==MainLogicBase.eMode.Player)?Settings.EditorPath_VisuSequence_Lecteur:Settings.EditorPath_VisuSequence) + "Root/Image/VideoReader/VideoBackground/VideoBackgroundGoodSize/Video/RootTextZone").gameObject;
        }        

        // ========================================================================
        // ========================================================================
        // ========================================================================
        // Clean
        public static void Clean()
        {
			// Destroys every clip's display before emptying the list, so no clip stays on screen
			// after a reload.
			foreach (TextZoneClip tzC in mTextZoneList)
            {
				tzC.Destroy();
            }
			mTextZoneList.Clear();
        }
        
        // ========================================================================
        // ========================================================================
        // ========================================================================
        // AddTextZone
		// le params srcToCopy permet de copier l'entierete de la source dans le clipnouvellement créé
		public static TextZoneClip AddTextZone(GraphicItem gItem, float ms, float lenMS, TextZoneClip srcToCopy = null)
        {
			string label = "TextZone";
			// The three-argument-plus-source overload delegates here with the default label.
			return AddTextZone(gItem, ms, lenMS, label, srcToCopy);
        }
        
        // ========================================================================
        // ========================================================================
        // ========================================================================
        // AddTextZone
        // le params srcToCopy permet de copier l'entierete de la source dans le clipnouvellement créé
		public static TextZoneClip AddTextZone(GraphicItem gItem, float ms, float lenMS, string label, TextZoneClip srcToCopy)
        {         
			// The click callback only acts in Editor mode and chooses its handler by item type;
			// other item types are ignored.
			TextZoneClip fc = new TextZoneClip(gItem, ((tz) =>
			{
				if (MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
					return;

				if (gItem.itemType == eLineItemType.TextZone)
					EventsManagerEditeur.OnClicTextScreen((TextItem)gItem);
				if (gItem.itemType == eLineItemType.Bouton)
					EventsManagerEditeur.OnClicBoutonScreen((ButtonItem)gItem);
			}), ms, lenMS, label, MainLogicBase.GetInterfaceLecteurVideo());
			
            // Copying after construction lets the source's values replace the ones given as
            // arguments.
            if (srcToCopy != null)
			    fc.CopyValueFromSource(srcToCopy);

			mTextZoneList.Add(fc);
			// Every clip is refreshed, not only the new one.
			UpdateDisplay();

			return fc;
        }
               
		// ========================================================================
		// ========================================================================
		// ========================================================================
		// AddTextZone
		public static TextZoneClip AddTextZone(GraphicItem gItem, XmlTextReader rdr)
		{         
			// Same click handling as the time-based overload; timing and settings come from the
			// XML reader.
			TextZoneClip fc = new TextZoneClip(gItem, ((tz) =>
			{
				if (MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
					return;

				if (gItem.itemType == eLineItemType.TextZone)
					EventsManagerEditeur.OnClicTextScreen((TextItem)gItem);
				if (gItem.itemType == eLineItemType.Bouton)
					EventsManagerEditeur.OnClicBoutonScreen((ButtonItem)gItem);
			}), rdr, MainLogicBase.GetInterfaceLecteurVideo());
			
			mTextZoneList.Add(fc);
			UpdateDisplay();

			return fc;
		}

		// ========================================================================
		// ========================================================================
		// ========================================================================
		// AddTextZone
		public static TextZoneClip AddTextZone(MemoryStream ms, Interaction it)
		{
			// Builds a clip from binary data; this is how ReadSequence restores clips.
			TextZoneClip fc = new TextZoneClip(ms, it, MainLogicBase.GetInterfaceLecteurVideo());			
			mTextZoneList.Add(fc);
			UpdateDisplay();
	
			return fc;
		}

		// ========================================================================
        // ========================================================================
        // ========================================================================
        // CopyTextZoneParamToAnother
        public static void CopyTextZoneParamToAnother(TextZoneClip orig, TextZoneClip dest)
        {
			dest.CopyValueFromSource(orig);
        }

        // ========================================================================
        // ========================================================================
        // ========================================================================
        // RemoveTextZone
        public static void RemoveTextZone(TextZoneClip t)
        {
			// The display is destroyed before the list entry goes, so the clip leaves nothing
			// behind on screen.
			t.Destroy();
			mTextZoneList.Remove(t);
        }

        // ========================================================================
        // ========================================================================
        // ========================================================================
        // ========================================================================
        public static void Redraw()
        {
			foreach(TextZoneClip l in mTextZoneList)
				l.Redraw();
        }

        // ========================================================================
        // ========================================================================
        // ========================================================================
        // ========================================================================
        public static void UpdateDisplay()
        {
			foreach (TextZoneClip l in mTextZoneList)
				l.UpdateDisplay();
        }

        public static void ReadSequence(XmlTextReader rdr)
        {
            // Reading an XML sequence is no longer supported; the binary overload is used instead.
            throw new Exception("On ne doit plus passer par la");
        }

        public static void WriteSequence(XmlTextWriter writer)
        {
			throw new Exception("On ne doit plus passer par la");
        }

		public static void WriteSequence(MemoryStream ms)
		{
			// The count written first must match the number of records that follow, so both loops
			// use the same ExistInteraction filter.
			int nb = 0;
			foreach (TextZoneClip p in mTextZoneList)
			{
				if (!p.ExistInteraction())
					nb++;
			}			
			// With 5 clips of which 2 have an interaction, this writes 3 and then 3 clip records.
			SequenceManager.WriteInt(ms, nb);
			foreach (TextZoneClip p in mTextZoneList)
			{
				if(!p.ExistInteraction())
				   p.WriteSequence(ms);
			}
		}

		public static void ReadSequence(MemoryStream ms)
		{
			// The current clips are cleared before loading, so loading replaces them instead of
			// adding to them.
			Clean();
			int nb = SequenceManager.ReadInt(ms);
			// Each record is read in turn from the stream's current position, with no interaction
			// attached.
			for (int i = 0; i < nb; i++)
				AddTextZone(ms, null);
		}
	}
}
