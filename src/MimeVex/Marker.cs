/*
 * Represents one timeline marker, a start time in milliseconds with a text label. It reads and
 * writes the marker either as a MARKER XML element or as a float followed by a string in a binary
 * stream. The reading constructors and the writers must keep the same field order for a marker to
 * round-trip.
 */
using System.Globalization;
using System.Xml;
using DaldeVio;
using System.IO;
using UnityEngine;

namespace MimeVex
{
    public class Marker : LoadSaveSequence
    {
        public Vector2 mDragOffset;
        public float mStartMs;
        public string mLabel;


        public Marker(float ms, string label)
        {
            Init(ms, label);
        }
        public Marker(XmlTextReader rdr)
        {
            // Advances the reader to the next MARKER element so that its attributes can be read.
            SequenceManager.ReadUntilNextElement(rdr, "MARKER");
            mStartMs = SequenceManager.ParseFloat(rdr.GetAttribute("mStartMs"));
            mLabel= rdr.GetAttribute("mLabel");
            Init(mStartMs,mLabel);
        }
        public Marker(MemoryStream ms)
        {
            // Reads in the order WriteSequence(MemoryStream) writes: start time first, then label.
            mStartMs = SequenceManager.ReadFloat(ms);
	        mLabel= SequenceManager.ReadString(ms);
            Init(mStartMs, mLabel);
        }

        public void Destroy()
        {

        }
        public void Init(float ms, string label)
        {
            mLabel = label;
            mStartMs = ms;
        }

        public void SetStartMs(float val)
        {
            mStartMs = val;
        }
        public float GetStartMs()
        {
            return mStartMs;
        }


        public virtual void ReadSequence(XmlTextReader rdr)
        {
            SequenceManager.ReadUntilNextElement(rdr, "MARKER");
            mStartMs = SequenceManager.ParseFloat(rdr.GetAttribute("mStartMs"));
            mLabel = rdr.GetAttribute("mLabel");
         }
         public virtual void WriteSequence(XmlTextWriter writer)
         {
            // The start time is written with the invariant culture, so the file does not depend on
            // the machine's decimal separator.
            writer.WriteStartElement("MARKER");
            // A null label is written as an empty attribute.
            SequenceManager.WriteAttribute(writer,"mStartMs",mStartMs.ToString(CultureInfo.InvariantCulture));
            SequenceManager.WriteAttribute(writer,"mLabel",mLabel+"");
            writer.WriteEndElement();   
         }
        public virtual void WriteSequence(MemoryStream ms)
        {
            SequenceManager.WriteFloat(ms, mStartMs);
            SequenceManager.WriteString(ms, mLabel);
        }
        public virtual void ReadSequence(MemoryStream ms)
        {

        }

    };
}
