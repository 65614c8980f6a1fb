/*
 * Defines the poll interaction: a question, category fields, bounds on how many responses may be
 * picked, and an ordered list of responses that hold only a label. It follows the quiz layout but
 * has no action strings and no per-response flag, so GetActionOnAllCorrect and GetActionOnError
 * both return an empty string. CopyFromSource clones a poll. The XML pair stores fields as
 * attributes with one REPONSE child per response, and the MemoryStream pair stores them as a bare
 * sequence. After the base Interaction part, each reader must match its writer field for field.
 */
namespace MimeVex
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    using DaldeVio.nsVideoLine;

    public class Interaction_Sondage : Interaction, Interface_ActionByResponse
    {
        public bool mAutorizeUserAbord;
        public string mQuestionString = string.Empty;
        public string mCategorie = string.Empty;
        public string mCategorieID = string.Empty;
        /// <summary>
        /// The values 1 and 99 hold only for a poll built blank; both readers replace them with
        /// stored values.
        /// </summary>
        public int mMinimalResponsesCount = 1;
        public int mMaximalResponsesCount = 99;
        public List<cReponse> mReponsesList = new List<cReponse>();

        public Interaction_Sondage(float posMs, VideoLine vl)
            : base(eInteractionType.Sondage, posMs, vl)
        {
        }

        public Interaction_Sondage(ClipItem clipParent)
            : base(eInteractionType.Sondage, clipParent)
        {
        }

        public Interaction_Sondage(XmlTextReader rdr, ClipItem clipParent)
            : base(eInteractionType.Sondage, rdr, clipParent)
        {
            this.ReadSequence(rdr);
        }

        /// <summary>
        /// The base constructor reads the whole record, these fields included, through ReadSequence(ms).
        /// </summary>
        public Interaction_Sondage(MemoryStream ms)
            : base(eInteractionType.Sondage, ms)
        {
        }

        /// <summary>
        /// Every field is read through a cast, so a src that is not an Interaction_Sondage throws
        /// InvalidCastException. Responses are rebuilt as fresh copies in source order, replacing
        /// this poll's previous list.
        /// </summary>
        public override void CopyFromSource(Interaction src)
        {
            base.CopyFromSource(src);
            this.mQuestionString = ((Interaction_Sondage)src).mQuestionString;
            this.mCategorie = ((Interaction_Sondage)src).mCategorie;
            this.mCategorieID = ((Interaction_Sondage)src).mCategorieID;
            this.mAutorizeUserAbord = ((Interaction_Sondage)src).mAutorizeUserAbord;
            this.mMinimalResponsesCount = ((Interaction_Sondage)src).mMinimalResponsesCount;
            this.mMaximalResponsesCount = ((Interaction_Sondage)src).mMaximalResponsesCount;
            this.mReponsesList = new List<cReponse>();
            foreach (cReponse rep in ((Interaction_Sondage)src).mReponsesList)
            {
                cReponse newRep = new cReponse(rep);
                this.mReponsesList.Add(newRep);
            }
        }

        /// <summary>
        /// Adds a response with an empty label at the end of the list and returns it for the caller
        /// to edit.
        /// </summary>
        public cReponse AddReponse()
        {
            cReponse rep = new cReponse();
            this.mReponsesList.Add(rep);
            return rep;
        }

        /// <summary>
        /// Removes the first entry that is the same object; a response not in the list is ignored.
        /// </summary>
        public void RemoveReponse(cReponse r)
        {
            this.mReponsesList.Remove(r);
        }

        public override string GetQuestionString()
        {
            return this.mQuestionString;
        }

        /// <summary>
        /// A poll carries no actions, so both action getters answer with an empty string.
        /// </summary>
        public string GetActionOnAllCorrect()
        {
            return string.Empty;
        }

        public string GetActionOnError()
        {
            return string.Empty;
        }

        /// <summary>
        /// A missing mAutorizeUserAbord, minimum, maximum or Count attribute makes its Parse call
        /// throw, while a missing string attribute just leaves the field null. Count sets how many
        /// REPONSE elements are read; the reader advances to each one and appends it in document
        /// order.
        /// </summary>
        public override void ReadSequence(XmlTextReader rdr)
        {
            base.ReadSequence(rdr);
            this.mID = rdr.GetAttribute("mId");
            this.mQuestionString = rdr.GetAttribute("mQuestion");
            this.mCategorie = rdr.GetAttribute("mCategorie");
            this.mCategorieID = rdr.GetAttribute("mCategorieID");
            this.mAutorizeUserAbord = bool.Parse(rdr.GetAttribute("mAutorizeUserAbord"));
            this.mMinimalResponsesCount = int.Parse(rdr.GetAttribute("mMinimalResponsesCount"));
            this.mMaximalResponsesCount = int.Parse(rdr.GetAttribute("mMaximalResponsesCount"));
            int nbReponse = int.Parse(rdr.GetAttribute("Count"));
            for (int i = 0; i < nbReponse; i++)
            {
                DaldeVio.SequenceManager.ReadUntilNextElement(rdr, "REPONSE");
                this.mReponsesList.Add(new cReponse(rdr));
            }
        }

        public override void WriteSequence(XmlTextWriter writer)
        {
            base.WriteSequence(writer);
            DaldeVio.SequenceManager.WriteAttribute(writer, "mId", this.mID);
            DaldeVio.SequenceManager.WriteAttribute(writer, "mQuestion", this.mQuestionString);
            DaldeVio.SequenceManager.WriteAttribute(writer, "mCategorie", this.mCategorie);
            DaldeVio.SequenceManager.WriteAttribute(writer, "mCategorieID", this.mCategorieID);
            DaldeVio.SequenceManager.WriteAttribute(writer, "mAutorizeUserAbord", this.mAutorizeUserAbord + string.Empty);
            DaldeVio.SequenceManager.WriteAttribute(writer, "mMinimalResponsesCount", this.mMinimalResponsesCount + string.Empty);
            DaldeVio.SequenceManager.WriteAttribute(writer, "mMaximalResponsesCount", this.mMaximalResponsesCount + string.Empty);
            // Count comes before the REPONSE children so the reader can loop that many times, and
            // all attributes must be written before any child element.
            DaldeVio.SequenceManager.WriteAttribute(writer, "Count", this.mReponsesList.Count + string.Empty);

            foreach (cReponse rep in this.mReponsesList)
            {
                writer.WriteStartElement("REPONSE");
                rep.WriteSequence(writer);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Order is the format here: mID, question, category, category id, flag, minimum, maximum,
        /// count, then one label per response. ReadSequence(MemoryStream) must follow it exactly.
        /// </summary>
        public override void WriteSequence(MemoryStream ms)
        {
            base.WriteSequence(ms);
            DaldeVio.SequenceManager.WriteString(ms, this.mID);
            DaldeVio.SequenceManager.WriteString(ms, this.mQuestionString);
            DaldeVio.SequenceManager.WriteString(ms, this.mCategorie);
            DaldeVio.SequenceManager.WriteString(ms, this.mCategorieID);
            DaldeVio.SequenceManager.WriteBool(ms, this.mAutorizeUserAbord);
            DaldeVio.SequenceManager.WriteInt(ms, this.mMinimalResponsesCount);
            DaldeVio.SequenceManager.WriteInt(ms, this.mMaximalResponsesCount);
            DaldeVio.SequenceManager.WriteInt(ms, this.mReponsesList.Count);

            foreach (cReponse rep in this.mReponsesList)
            {
                rep.WriteSequence(ms);
            }
        }

        public override void ReadSequence(MemoryStream ms)
        {
            base.ReadSequence(ms);
            this.mID = DaldeVio.SequenceManager.ReadString(ms);
            this.mQuestionString = DaldeVio.SequenceManager.ReadString(ms);
            this.mCategorie = DaldeVio.SequenceManager.ReadString(ms);
            this.mCategorieID = DaldeVio.SequenceManager.ReadString(ms);
            this.mAutorizeUserAbord = DaldeVio.SequenceManager.ReadBool(ms);
            this.mMinimalResponsesCount = DaldeVio.SequenceManager.ReadInt(ms);
            this.mMaximalResponsesCount = DaldeVio.SequenceManager.ReadInt(ms);
            // Cleared first, so reading into an existing poll replaces its responses instead of
            // appending to them.
            this.mReponsesList.Clear();
            int nbRep = DaldeVio.SequenceManager.ReadInt(ms);
            for (int i = 0; i < nbRep; i++)
            {
                this.mReponsesList.Add(new cReponse(ms));
            }
        }

        /// <summary>
        /// One poll answer, holding only a label. Unlike the quiz's cReponse it has no isTrue flag,
        /// so the two binary layouts differ by that flag.
        /// </summary>
        public class cReponse
        {
            public string label = string.Empty;

            public cReponse()
            {
            }
            public cReponse(cReponse orig)
            {
                this.label = orig.label;
            }
            public cReponse(MemoryStream ms)
            {
                this.ReadSequence(ms);
            }
            public cReponse(XmlTextReader rdr)
            {
                this.ReadSequence(rdr);
            }

            public void ReadSequence(XmlTextReader rdr)
            {
                this.label = rdr.GetAttribute("label");
            }

            public void WriteSequence(XmlTextWriter writer)
            {
                DaldeVio.SequenceManager.WriteAttribute(writer, "label", this.label);
            }

            /// <summary>
            /// Writes just the label string, which ReadSequence(MemoryStream) reads back.
            /// </summary>
            public void WriteSequence(MemoryStream ms)
            {
                DaldeVio.SequenceManager.WriteString(ms, this.label);
            }

            public void ReadSequence(MemoryStream ms)
            {
                this.label = DaldeVio.SequenceManager.ReadString(ms);
            }
        }
    }
}
