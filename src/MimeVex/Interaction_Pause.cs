/*
 * A pause interaction whose only data of its own is the mClicToPlay flag, which CopyFromSource
 * copies and both writers save next to the id. Both readers take the flag only when
 * SequenceManager.mCurrentSequenceFileVersion is at least 2.3; for older versions it keeps its
 * current value, which is false on a new instance.
 */
using UnityEngine;
using System.Xml;
using DaldeVio.nsVideoLine;
using DaldeVio;
using System.IO;

namespace MimeVex
{
    public class Interaction_Pause : Interaction
    {
        public bool mClicToPlay;
    
        public Interaction_Pause(float posMs, VideoLine vl) : base(eInteractionType.Pause, posMs, vl)
        {
        }
        public Interaction_Pause(ClipItem clipParent) : base(eInteractionType.Pause, clipParent)
        {
        }
        public Interaction_Pause(XmlTextReader rdr, ClipItem clipParent) : base(eInteractionType.Pause, rdr, clipParent)
        {
            ReadSequence(rdr);
        }
        public Interaction_Pause(MemoryStream ms) : base(eInteractionType.Pause, ms)
        {
        }

        public override void CopyFromSource(Interaction src)
        {
            base.CopyFromSource(src);
            mClicToPlay = ((Interaction_Pause)src).mClicToPlay;
         }

        public override string GetQuestionString()
        {
            return "No QuestionString [PAUSE]";
        }

        public override void ReadSequence(XmlTextReader rdr)
        {
            base.ReadSequence(rdr);

            mID = rdr.GetAttribute("mId");
            if (SequenceManager.mCurrentSequenceFileVersion >= 2.3f)
            {
                // The writer stores the flag as "True" or "False", which TryParse reads back; a
                // missing or unreadable attribute leaves false.
                bool.TryParse(rdr.GetAttribute("mClicToPlay"), out mClicToPlay);
            }
        }
        public override void WriteSequence(XmlTextWriter writer)
        {
            base.WriteSequence(writer);

            SequenceManager.WriteAttribute(writer, "mId", mID);
            SequenceManager.WriteAttribute(writer, "mClicToPlay", mClicToPlay + string.Empty);
        }

        public override void WriteSequence(MemoryStream ms)
        {
            base.WriteSequence(ms);
            SequenceManager.WriteString(ms, mID);
            SequenceManager.WriteBool(ms, mClicToPlay);
        }
        public override void ReadSequence(MemoryStream ms)
        {
            base.ReadSequence(ms);
            mID = SequenceManager.ReadString(ms);
            // The same version check applies here, so the bool is consumed from the stream only
            // for version 2.3 and later, while WriteSequence(MemoryStream) always writes it.
            if (SequenceManager.mCurrentSequenceFileVersion >= 2.3f)
            {
                mClicToPlay = SequenceManager.ReadBool(ms);
            }
        }
    }
}
