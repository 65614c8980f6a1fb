/*
 * An interaction of type No that adds no data of its own. Its binary read and write only delegate
 * to the base, while its XML read and write are empty and do not call the base.
 */
using UnityEngine;
using System.Xml;
using DaldeVio.nsVideoLine;
using DaldeVio;
using System.IO;

namespace MimeVex
{
	/// <summary>
	/// Ballise sans interaction
	/// </summary>
	public class Interaction_No : Interaction
	{
		public Interaction_No(float posMs, VideoLine vl) : base(eInteractionType.No, posMs, vl)
		{
		}
        public Interaction_No(ClipItem clipParent) : base(eInteractionType.No, clipParent)
        {
        }
        public Interaction_No(XmlTextReader rdr, ClipItem clipParent) : base(eInteractionType.No, rdr, clipParent)
		{
			ReadSequence(rdr);
		}
        public Interaction_No(MemoryStream ms) : base(eInteractionType.No, ms)
        {
        }

        public override void CopyFromSource(Interaction src)
		{
			base.CopyFromSource(src);
		}

		/// <summary>
		/// Returns fixed placeholder text, since this type has no question.
		/// </summary>
		public override string GetQuestionString()
		{
			return "No QuestionString [NO]";
		}

		public override void ReadSequence(XmlTextReader rdr)
		{
		}
        public override void WriteSequence(XmlTextWriter writer)
		{
		}

        public override void WriteSequence(MemoryStream ms)
        {
            base.WriteSequence(ms);
        }
        public override void ReadSequence(MemoryStream ms)
        {
            base.ReadSequence(ms);
        }
    }
}
