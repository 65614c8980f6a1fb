/*
 * Defines the jump interaction, whose only field of its own is the destination marker string
 * mMarqueurDest. Copying, XML and binary reading and writing each let the base Interaction go
 * first, then handle mId and the marker, in the same order on both sides of each pair.
 */
namespace MimeVex
{
    using System.IO;
    using System.Xml;

    using DaldeVio.nsVideoLine;

    public class Interaction_Saut : Interaction
    {
        /// <summary>
        /// Has no initializer, so it is null until it is set, copied or read.
        /// </summary>
        public string mMarqueurDest;

        public Interaction_Saut(float posMs, VideoLine vl)
            : base(eInteractionType.Jump, posMs, vl)
        {
        }

        public Interaction_Saut(ClipItem clipParent)
            : base(eInteractionType.Jump, clipParent)
        {
        }

        public Interaction_Saut(XmlTextReader rdr, ClipItem clipParent)
            : base(eInteractionType.Jump, rdr, clipParent)
        {
            this.ReadSequence(rdr);
        }

        /// <summary>
        /// The base constructor reads the whole record, these fields included, through ReadSequence(ms).
        /// </summary>
        public Interaction_Saut(MemoryStream ms)
            : base(eInteractionType.Jump, ms)
        {
        }

        /// <summary>
        /// Throws InvalidCastException if src is not an Interaction_Saut.
        /// </summary>
        public override void CopyFromSource(Interaction src)
        {
            base.CopyFromSource(src);
            this.mMarqueurDest = ((Interaction_Saut)src).mMarqueurDest;
        }

        /// <summary>
        /// A jump has no question, so a fixed placeholder text is returned.
        /// </summary>
        public override string GetQuestionString()
        {
            return "No QuestionString [SAUT]";
        }

        public override void ReadSequence(XmlTextReader rdr)
        {
            base.ReadSequence(rdr);
            this.mID = rdr.GetAttribute("mId");
            this.mMarqueurDest = rdr.GetAttribute("mMarqueurDest");
        }

        public override void WriteSequence(XmlTextWriter writer)
        {
            base.WriteSequence(writer);
            DaldeVio.SequenceManager.WriteAttribute(writer, "mId", this.mID);
            DaldeVio.SequenceManager.WriteAttribute(writer, "mMarqueurDest", this.mMarqueurDest);
        }

        /// <summary>
        /// Writes mID and then the marker; ReadSequence(MemoryStream) must read them in this order.
        /// </summary>
        public override void WriteSequence(MemoryStream ms)
        {
            base.WriteSequence(ms);
            DaldeVio.SequenceManager.WriteString(ms, this.mID);
            DaldeVio.SequenceManager.WriteString(ms, this.mMarqueurDest);
        }

        public override void ReadSequence(MemoryStream ms)
        {
            base.ReadSequence(ms);
            this.mID = DaldeVio.SequenceManager.ReadString(ms);
            this.mMarqueurDest = DaldeVio.SequenceManager.ReadString(ms);
        }
    }
}
