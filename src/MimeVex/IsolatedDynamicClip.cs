/*
 * Finds image clips on the editor timeline that overlap a dynamic element but have no interaction,
 * and saves them to a binary sequence stream. The stream holds a count followed by one record per
 * clip. Each record is five boolean flags, a fresh GUID, then the clip's data. On load, files
 * below version 2.6 are skipped. Otherwise each counted entry is passed to
 * InteractionsManager.AddInteraction with eInteractionType.No. The XML methods and the per-clip
 * stream reader are empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using MimeVex;
using DaldeVio;
using DaldeVio.nsVideoLine;

namespace MimeVex
{
    public class IsolatedDynamicClip
    {

        public Interaction.cClipDatas mClipDatas;

        public ClipItem mClip;

        public string mID;


        /// <summary>
        /// The base ReadSequence(MemoryStream) is empty, so all three fields stay null unless a
        /// subclass overrides it.
        /// </summary>
        public IsolatedDynamicClip(MemoryStream ms)
        {
            ReadSequence(ms);
        }

        public IsolatedDynamicClip(GraphicItem clip)
        {
            // A new GUID is made on every construction, so wrapping the same clip twice gives two
            // different IDs.
            mID = Guid.NewGuid().ToString();
            mClip = clip;
            mClipDatas = new Interaction.cClipDatas(this.mClip);
        }


        public virtual void ReadSequence(XmlTextReader rdr)
        {

        }


        public virtual void WriteSequence(XmlTextWriter writer)
        {

        }

        public virtual void WriteSequence(MemoryStream ms)
        {
            // The flag order false, true, false, false, false must match what the reader consumes
            // before the ID.
            SequenceManager.WriteBool(ms, false);
            SequenceManager.WriteBool(ms, true);
            SequenceManager.WriteBool(ms, false);
            SequenceManager.WriteBool(ms, false);
            SequenceManager.WriteBool(ms, false);


            SequenceManager.WriteString(ms, this.mID);
            // This needs mClipDatas to be set, which only the GraphicItem constructor does.
            this.mClipDatas.WriteSequence(ms, this.mClip);
        }

        public virtual void ReadSequence(MemoryStream ms)
        {

        }

    }

    public class IsolatedDynamicClipManager
    {
        public IsolatedDynamicClipManager()
        {

        }
        public static void Init()
        {

        }



        public static void ReadSequence(XmlTextReader rdr)
        {

        }



        public static void WriteSequence(XmlTextWriter writer)
        {

        }

        public static void WriteSequence(MemoryStream ms)
        {
            List<IsolatedDynamicClip> list = new List<IsolatedDynamicClip>();


            foreach (VideoLine videoLine in MainLogicEditeur.mTimeLine.videoLines)
            {
                foreach (ClipItem ci in videoLine.mAllItems)
                {

                    switch (ci.itemType)
                    {
                        case eLineItemType.Image:

                            // A clip qualifies only if it both overlaps a dynamic element and has
                            // no interaction of its own.
                            if (ci.as_GraphicClip.mCetElementRecouvreUnElementDynamique && ci.mInteraction==null)
                            {
                                IsolatedDynamicClip isolatedDynamicClip = new IsolatedDynamicClip(ci.as_GraphicClip);
                                list.Add(isolatedDynamicClip);

                            }

                            break;

                    }
                }
            }
            // The count is written only after the full scan, so the reader knows how many records
            // follow.
            SequenceManager.WriteInt(ms, list.Count);
            foreach (IsolatedDynamicClip variableKeyPoint in list)
            {
                variableKeyPoint.WriteSequence(ms);
            }

        }

        public static void ReadSequence(MemoryStream ms)
        {
            if (SequenceManager.mCurrentSequenceFileVersion < 2.6f)
            {
                // Older files have no such block, so the stream position is left untouched.
                return;
            }
            var count = SequenceManager.ReadInt(ms);

            for (int i = 0; i < count; i++)
            {
                InteractionsManager.AddInteraction(ms,eInteractionType.No);


            }

        }



    }


}
