/*
 * Holds a quiz interaction: a question, category fields, bounds on how many responses may be
 * chosen, two action strings returned by GetActionOnAllCorrect and GetActionOnError, and an
 * ordered list of responses, each with a label and an isTrue flag. These fields move along three
 * paths. CopyFromSource clones them from another quiz. The XML pair stores them as attributes with
 * one REPONSE child element per response. The MemoryStream pair stores them as a bare sequence in
 * which field order is the format. On every path the base Interaction handles its shared part
 * first, so each reader must match its writer field for field.
 */
namespace MimeVex
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    using DaldeVio.nsVideoLine;

    public class Interaction_Quizz : Interaction, Interface_ActionByResponse
    {
        public bool mAutorizeUserAbord;
        public string mActionOnAllCorrect = string.Empty;
        public string mActionOnError = string.Empty;
        public string mQuestionString = string.Empty;
        public string mCategorie = string.Empty;
        public string mCategorieID = string.Empty;
        /// <summary>
        /// Defaults of 1 and 99 hold only for a quiz built blank; both readers overwrite them with
        /// stored values.
        /// </summary>
        public int mMinimalResponsesCount = 1;
        public int mMaximalResponsesCount = 99;
        /// <summary>
        /// Order matters: both writers emit responses in list order and both readers append them in
        /// stored order, so positions survive a round trip.
        /// </summary>
        public List<cReponse> mReponsesList = new List<cReponse>();

        public Interaction_Quizz(float posMs, VideoLine vl)
            : base(eInteractionType.Quizz, posMs, vl)
        {
        }

        public Interaction_Quizz(ClipItem clipParent)
            : base(eInteractionType.Quizz, clipParent)
        {
        }

        public Interaction_Quizz(XmlTextReader rdr, ClipItem clipParent)
            : base(eInteractionType.Quizz, rdr, clipParent)
        {
            // Runs after the base constructor; the override calls base.ReadSequence(rdr) first,
            // then reads the quiz attributes and the REPONSE children.
            this.ReadSequence(rdr);
        }

        /// <summary>
        /// The base constructor reads the whole record, the quiz fields included, through
        /// ReadSequence(ms).
        /// </summary>
        public Interaction_Quizz(MemoryStream ms)
            : base(eInteractionType.Quizz, ms)
        {
        }

        /// <summary>
        /// Every quiz field is read through a cast, so a src that is not an Interaction_Quizz
        /// throws InvalidCastException. Scalars and strings are copied directly. The response list
        /// is rebuilt from fresh cReponse copies, so later edits to either quiz's responses leave
        /// the other unchanged, and any responses this quiz held before are dropped.
        /// </summary>
        public override void CopyFromSource(Interaction src)
        {
            base.CopyFromSource(src);
            this.mActionOnAllCorrect = ((Interaction_Quizz)src).mActionOnAllCorrect;
            this.mActionOnError = ((Interaction_Quizz)src).mActionOnError;
            this.mQuestionString = ((Interaction_Quizz)src).mQuestionString;
            this.mCategorie = ((Interaction_Quizz)src).mCategorie;
            this.mCategorieID = ((Interaction_Quizz)src).mCategorieID;
            this.mAutorizeUserAbord = ((Interaction_Quizz)src).mAutorizeUserAbord;
            this.mMinimalResponsesCount = ((Interaction_Quizz)src).mMinimalResponsesCount;
            this.mMaximalResponsesCount = ((Interaction_Quizz)src).mMaximalResponsesCount;

            this.mReponsesList = new List<cReponse>();
            foreach (cReponse rep in ((Interaction_Quizz)src).mReponsesList)
            {
                cReponse newRep = new cReponse(rep);
                this.mReponsesList.Add(newRep);
            }
        }

        /// <summary>
        /// Appends a blank response (empty label, isTrue false) at the end of the list and returns
        /// it so the caller can fill it in place.
        /// </summary>
        public cReponse AddReponse()
        {
            cReponse rep = new cReponse();
            this.mReponsesList.Add(rep);
            return rep;
        }

        /// <summary>
        /// List.Remove drops the first entry that is this same object, since cReponse keeps
        /// reference equality; an object not in the list is ignored.
        /// </summary>
        public void RemoveReponse(cReponse r)
        {
            this.mReponsesList.Remove(r);
        }

        public override string GetQuestionString()
        {
            return this.mQuestionString;
        }

        public string GetActionOnAllCorrect()
        {
            return this.mActionOnAllCorrect;
        }

        public string GetActionOnError()
        {
            return this.mActionOnError;
        }

        /// <summary>
        /// Attribute names must match those written by WriteSequence(XmlTextWriter); the question
        /// is stored as mQuestion. A missing string attribute leaves its field null, but bool.Parse
        /// or int.Parse throws on a missing or malformed flag or count. The Count attribute sets
        /// how many REPONSE elements follow: for Count 3 the loop advances to the next REPONSE
        /// element three times and appends one response built from each.
        /// </summary>
        public override void ReadSequence(XmlTextReader rdr)
        {
            base.ReadSequence(rdr);
            this.mID = rdr.GetAttribute("mId");
            this.mActionOnAllCorrect = rdr.GetAttribute("mActionOnAllCorrect");
            this.mActionOnError = rdr.GetAttribute("mActionOnError");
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
            DaldeVio.SequenceManager.WriteAttribute(writer, "mActionOnAllCorrect", this.mActionOnAllCorrect);
            DaldeVio.SequenceManager.WriteAttribute(writer, "mActionOnError", this.mActionOnError);
            DaldeVio.SequenceManager.WriteAttribute(writer, "mQuestion", this.mQuestionString);
            DaldeVio.SequenceManager.WriteAttribute(writer, "mCategorie", this.mCategorie);
            DaldeVio.SequenceManager.WriteAttribute(writer, "mCategorieID", this.mCategorieID);
            // A bool concatenated with an empty string gives True or False, which bool.Parse in
            // the reader accepts back.
            DaldeVio.SequenceManager.WriteAttribute(writer, "mAutorizeUserAbord", this.mAutorizeUserAbord + string.Empty);
            DaldeVio.SequenceManager.WriteAttribute(writer, "mMinimalResponsesCount", this.mMinimalResponsesCount + string.Empty);
            DaldeVio.SequenceManager.WriteAttribute(writer, "mMaximalResponsesCount", this.mMaximalResponsesCount + string.Empty);
            // Count goes out before the children so the reader knows how many REPONSE elements to
            // consume. All these attributes belong to the current element, and XmlWriter accepts
            // attributes only before the child elements written below.
            DaldeVio.SequenceManager.WriteAttribute(writer, "Count", this.mReponsesList.Count + string.Empty);

            foreach (cReponse rep in this.mReponsesList)
            {
                writer.WriteStartElement("REPONSE");
                rep.WriteSequence(writer);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Fields carry no names in this form, so this order is the format and must match
        /// ReadSequence(MemoryStream) exactly. With two responses the tail is the int 2, then
        /// label, flag, label, flag.
        /// </summary>
        public override void WriteSequence(MemoryStream ms)
        {
            base.WriteSequence(ms);
            DaldeVio.SequenceManager.WriteString(ms, this.mID);
            DaldeVio.SequenceManager.WriteString(ms, this.mActionOnAllCorrect);
            DaldeVio.SequenceManager.WriteString(ms, this.mActionOnError);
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

        /// <summary>
        /// Reads in the same order as WriteSequence(MemoryStream). The list is cleared before the
        /// count is read, so the stored responses replace any already present instead of adding to
        /// them.
        /// </summary>
        public override void ReadSequence(MemoryStream ms)
        {
            base.ReadSequence(ms);
            this.mID = DaldeVio.SequenceManager.ReadString(ms);
            this.mActionOnAllCorrect = DaldeVio.SequenceManager.ReadString(ms);
            this.mActionOnError = DaldeVio.SequenceManager.ReadString(ms);
            this.mQuestionString = DaldeVio.SequenceManager.ReadString(ms);
            this.mCategorie = DaldeVio.SequenceManager.ReadString(ms);
            this.mCategorieID = DaldeVio.SequenceManager.ReadString(ms);
            this.mAutorizeUserAbord = DaldeVio.SequenceManager.ReadBool(ms);
            this.mMinimalResponsesCount = DaldeVio.SequenceManager.ReadInt(ms);
            this.mMaximalResponsesCount = DaldeVio.SequenceManager.ReadInt(ms);
            this.mReponsesList.Clear();
            int nbRep = DaldeVio.SequenceManager.ReadInt(ms);
            for (int i = 0; i < nbRep; i++)
            {
                this.mReponsesList.Add(new cReponse(ms));
            }
        }

        /// <summary>
        /// One quiz answer: a label and the isTrue flag, with copy, XML and binary read and write
        /// that mirror the quiz's own.
        /// </summary>
        public class cReponse
        {
            public bool isTrue;
            public string label = string.Empty;

            public cReponse()
            {
            }
            /// <summary>
            /// Copies both fields; strings are immutable, so the copy shares nothing editable with
            /// orig.
            /// </summary>
            public cReponse(cReponse orig)
            {
                this.label = orig.label;
                this.isTrue = orig.isTrue;
            }
            public cReponse(MemoryStream ms)
            {
                this.ReadSequence(ms);
            }
            public cReponse(XmlTextReader rdr)
            {
                this.ReadSequence(rdr);
            }

            /// <summary>
            /// Reads attributes of the current REPONSE element. bool.Parse throws if isTrue is
            /// missing or is not True or False, in any letter case.
            /// </summary>
            public void ReadSequence(XmlTextReader rdr)
            {
                this.label = rdr.GetAttribute("label");
                this.isTrue = bool.Parse(rdr.GetAttribute("isTrue"));
            }

            public void WriteSequence(XmlTextWriter writer)
            {
                DaldeVio.SequenceManager.WriteAttribute(writer, "label", this.label);
                DaldeVio.SequenceManager.WriteAttribute(writer, "isTrue", this.isTrue + string.Empty);
            }

            /// <summary>
            /// Writes the label and then the flag; ReadSequence(MemoryStream) reads them back in
            /// that order.
            /// </summary>
            public void WriteSequence(MemoryStream ms)
            {
                DaldeVio.SequenceManager.WriteString(ms, this.label);
                DaldeVio.SequenceManager.WriteBool(ms, this.isTrue);
            }

            public void ReadSequence(MemoryStream ms)
            {
                this.label = DaldeVio.SequenceManager.ReadString(ms);
                this.isTrue = DaldeVio.SequenceManager.ReadBool(ms);
            }
        }
    }

}
