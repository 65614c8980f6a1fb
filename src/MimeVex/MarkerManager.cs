/*
 * Keeps every marker of the loaded sequence in a static dictionary keyed by label and hands out
 * numeric labels from a counter. Outside Player mode, adding a marker also places an item on the
 * editor timeline's marker line. Creating or removing a marker raises the matching static event.
 * The XML and binary readers rebuild the dictionary through the AddMarker overloads, and the
 * conversion methods at the end resolve a text field either as a marker label or as a time string.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using DaldeVio;
using UnityEngine.UI;
using System;
using System.IO;
using DaldeVio.nsVideoLine;

namespace MimeVex
{
    public class MarkerManager
    {

        /// <summary>
        /// Each key equals its marker's label, and Dictionary.Add throws on a duplicate label in
        /// every AddMarker overload.
        /// </summary>
        public static Dictionary<string, Marker> mMarkerList = new Dictionary<string, Marker>();
        /// <summary>
        /// Next numeric label to hand out; the XML sequence saves it, the binary one does not.
        /// </summary>
        public static int mNextMarkerValue = 1;

        public static event EventHandler onMarkerDeleted;
        public static event EventHandler onMarkerCreated;

        private static Action<MarkerItem> md;
        private static Action<MarkerItem> mg;
        public MarkerManager()
        {

        }

        public static void Init()
        {

        }
        public static void Clean()
        {

            foreach (KeyValuePair<string, Marker> item in mMarkerList)
            {
                 item.Value.Destroy(); 
            }
            mMarkerList.Clear();
            // Resetting the counter makes new labels start again at "1".
            mNextMarkerValue = 1;
        }
        public static Marker AddMarker(float ms, out MarkerItem omi)
        {
            omi = null;

            // With the counter at 3 the label is "3" and the counter moves to 4. The counter
            // advances even if that label already exists, in which case the call logs, returns
            // null and leaves omi null.
            string newMarkerLabel = string.Empty + mNextMarkerValue; 
            mNextMarkerValue++;

             while (mMarkerList.ContainsKey(newMarkerLabel))
            {
                Debug.LogError("AddMarker: impossible d'avoir 2 labels identiques");
                return null;
            }
             return AddMarker(ms, newMarkerLabel, out omi);
        }

        public static Marker AddMarker(float ms, string label, out MarkerItem omi)
        {
            omi = null;
            Marker marker = new Marker(ms, label);
            mMarkerList.Add(label, marker);
            // Player mode has no timeline, so only the other modes get a timeline item. Its click
            // callback acts only in Editor mode, so in EditorSimulatePlayer the item is shown but
            // clicks on it are ignored.
            if (MainLogicBase.GetMode() != MainLogicBase.eMode.Player)
            {
                omi = (MarkerItem)MainLogicEditeur.mTimeLine.markerLine.AddItemInLine((MarkerItem mi) =>
                {
                    if (MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
                        return;
                    EventsManagerEditeur.OnClicMarker(mi);

                }, (float)marker.mStartMs, marker);
            }

            if (onMarkerCreated != null)
                onMarkerCreated(marker,EventArgs.Empty);
            return marker;
        }

        public static Marker AddMarker(XmlTextReader rdr)
        {
            Marker marker = new Marker(rdr);
            mMarkerList.Add(marker.mLabel, marker);

            if (MainLogicBase.GetMode() != MainLogicBase.eMode.Player)
            {
                MainLogicEditeur.mTimeLine.markerLine.AddItemInLine((MarkerItem mi) =>
                {
                    if (MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
                        return;
                    EventsManagerEditeur.OnClicMarker(mi);
                }, (float)marker.mStartMs, marker);
            }
            return marker;
        }

        public static Marker AddMarker(MemoryStream ms)
        {
            Marker marker = new Marker(ms);
            mMarkerList.Add(marker.mLabel, marker);

            if (MainLogicBase.GetMode() != MainLogicBase.eMode.Player)
            {
                // Markers read from a binary stream get no timeline item, and any mode other than
                // Player throws here, after the marker is already in the dictionary.
                throw (new Exception("Ne doit jamais arriver la"));
            }
            return marker;
        }

        public static Marker GetPreviousMarkerBeforeGivenPos(float posMs)
        {
            // Picks the closest marker strictly before posMs: with markers at 1000, 2500 and 4000
            // and posMs 3000 it returns 2500. A marker exactly at posMs is skipped, equal
            // distances keep the first marker enumerated, and an empty list gives null.
            Marker previousMarker = null;
            float diff = float.MaxValue;
            foreach (KeyValuePair<string, Marker> marker in mMarkerList)
            {
                Marker m = marker.Value;
                if (m.GetStartMs() < posMs)
                {
                    float d = posMs - m.GetStartMs();
                    if (d < diff)
                    {
                        previousMarker = m;
                        diff=d;
                    }
                }
            }
            return previousMarker;
        }
        public static Marker GetNextMarkerAfterGivenPos(float posMs)
        {
            // Mirror of the previous search: for posMs 3000 over the same markers it returns 4000.
            Marker nextMarker = null;
            float diff = float.MaxValue;
            foreach (KeyValuePair<string, Marker> marker in mMarkerList)
            {
                Marker m = marker.Value;
                if (m.GetStartMs() > posMs)
                {
                    float d = m.GetStartMs() - posMs;
                    if (d < diff)
                    {
                        nextMarker = m;
                        diff = d;
                    }
                }
            }
            return nextMarker;
        }

        public static void RemoveMarker(Marker t)
        {
            mMarkerList.Remove(t.mLabel);
            // Handlers receive the removed marker as sender, before its Destroy call.
            if (onMarkerDeleted != null)
                onMarkerDeleted(t, EventArgs.Empty);
            t.Destroy();
        }

        public static void ReadSequence(XmlTextReader rdr)
        {
            // The counter attribute is read only when the configured sequence file version is at
            // least 0.9. The reader must sit on the MARKERS element, whose Count gives the number
            // of MARKER elements that follow.
            if (Settings.EDITOR_SEQUENCE_FILE_VERSION >=0.9f )
                mNextMarkerValue = int.Parse(rdr.GetAttribute("mNextMarkerValue"));
                        
            int count= int.Parse(rdr.GetAttribute("Count"));
            // The list is not cleaned first, so these markers join any that are already present.
            for (int i = 0; i < count; i++)                 
            {
                Marker newTag=AddMarker(rdr);                 
            }

        }
        public static void WriteSequence(XmlTextWriter writer)
        {
            writer.WriteStartElement("MARKERS");
            SequenceManager.WriteAttribute(writer, "mNextMarkerValue", mNextMarkerValue + "");
            SequenceManager.WriteAttribute(writer, "Count", mMarkerList.Count+"");
            foreach (KeyValuePair<string, Marker> item in mMarkerList)
            {
                item.Value.WriteSequence(writer);
            }
            writer.WriteEndElement();

        }
        public static void WriteSequence(MemoryStream ms)
        {
            SequenceManager.WriteInt(ms, mMarkerList.Count);
            foreach (KeyValuePair<string, Marker> item in mMarkerList)
            {
                item.Value.WriteSequence(ms);
            }
        }

        public static void ReadSequence(MemoryStream ms)
        {
            // Clean resets the counter to 1, and the binary format carries no counter, so the
            // counter stays at 1 after reading.
            Clean();
            int count = SequenceManager.ReadInt(ms);
            for (int i = 0; i < count; i++)
            {
                Marker newTag = AddMarker(ms);
            }
        }

        public static int ConvertTimeFieldToTimeMs(string txt)
        {
            // A string is tried as a marker label first, so "3" resolves to marker 3's start time
            // when that marker exists. Only otherwise is it read as a time string, and anything
            // else gives 0.
            if (IsValidMarker(txt))
            {
                return ConvertMarkerToTimeMs(txt);
            }
            if (Tag.IsValidStringMS(txt))
            {
                return (int)Tag.String2MS2(txt);
            }
            return 0;
        }
        
        public static int ConvertMarkerToTimeMs(string markerLabel)
        {						         
            if (string.IsNullOrEmpty(markerLabel))
            {
                return 0;
            }
            int labelOnly = 0;
            if (Int32.TryParse(markerLabel, out labelOnly))
            {
                if (mMarkerList.ContainsKey(markerLabel))
                    return (int)mMarkerList[markerLabel].mStartMs;

                return 0;

            }
            return 0;       
        }

        public static bool IsValidTimeField(string txt)
        {						         
            if (IsValidMarker(txt))
            {
                return true;
            }
            if (Tag.IsValidStringMS(txt))
            {
                return true;
            }
            return false;
        }
        
     

        public static bool IsValidMarker(string markerLabel)
        {						         
            if (string.IsNullOrEmpty(markerLabel))
            {
                return false;
            }
            int labelOnly = 0;
            // The label must parse as an integer and match a key exactly, so "03" does not find
            // marker "3".
            if (Int32.TryParse(markerLabel, out labelOnly))
            {
                if (mMarkerList.ContainsKey(markerLabel))
                    return true;
                return false;
            }
            return false;       
        }
        


       

    };
}
