/*
 * Keeps every live interaction in one static list and drives them from the video position. The
 * AddInteraction overloads build the concrete interaction type from an enum value, whether blank,
 * cloned from another interaction, or read from XML or a binary stream, then append it and refresh
 * the display. UpdateDisplay compares the current position with mLastPosition to find interactions
 * whose start has just been crossed, wakes or opens them, and loops the video during a response.
 * It then stores the position for its next call, and the ResetLastPosition methods set that value
 * after a seek. AddEvent keeps a text log, and the binary WriteSequence and ReadSequence pair
 * saves and rebuilds the whole list.
 */
namespace MimeVex
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    using DaldeVio.nsVideoLine;

    using UnityEngine;

    public class InteractionsManager
    {
        /// <summary>
        /// Static and shared: every Add overload appends here, Clean and ReadSequence empty it, and
        /// UpdateDisplay walks it in insertion order.
        /// </summary>
        public static List<Interaction> mInteractionList = new List<Interaction>();
        public static GameObject mRootTags;
        public static GameObject mRootQuestions;
        /// <summary>
        /// Video position in ms as stored at the end of the previous UpdateDisplay. An interaction
        /// counts as entered when its start lies between this value, inclusive, and the current
        /// position, exclusive.
        /// </summary>
        public static float mLastPosition = 0;
        /// <summary>
        /// Per-topic record of event values with duplicates kept; mEventsList holds the same events
        /// as single formatted lines in arrival order.
        /// </summary>
        public static Dictionary<string, List<string>> mEventsDic = new Dictionary<string, List<string>>();
        public static List<string> mEventsList = new List<string>();

        public InteractionsManager()
        {
        }

        /// <summary>
        /// Looks up the two UI roots under the Canvas object along a path that depends on whether
        /// the app runs in Player mode. If Canvas or either path is not found, the .gameObject
        /// access throws NullReferenceException. Resetting mLastPosition to 0 means the next
        /// UpdateDisplay counts every start from 0 up to, but not including, the current position
        /// as crossed.
        /// </summary>
        public static void Init()
        {
            mRootTags = GameObject.Find("Canvas").transform.Find((MainLogicBase.GetMode() == MainLogicBase.eMode.Player ? Settings.EditorPath_VisuSequence_Lecteur : Settings.EditorPath_VisuSequence) + "Root/Image/VideoReader/VideoBackground/VideoBackgroundGoodSize/Video/RootTags").gameObject;
            mRootQuestions = GameObject.Find("Canvas").transform.Find((MainLogicBase.GetMode() == MainLogicBase.eMode.Player ? Settings.EditorPath_VisuSequence_Lecteur : Settings.EditorPath_VisuSequence) + "Root/Image/VideoReader/VideoBackground/VideoBackgroundGoodSize/Video/RootQuestions").gameObject;
            mLastPosition = 0;
        }

        /// <summary>
        /// Destroys each interaction with the same false flag that RemoveInteraction passes, then
        /// empties the list and restarts position tracking at 0.
        /// </summary>
        public static void Clean()
        {
            foreach (Interaction i in mInteractionList)
            {
                i.Destroy(false);
            }

            mInteractionList.Clear();
            mLastPosition = 0;
        }

        /// <summary>
        /// Creates the topic's list on first use. The flat line adds the player position:
        /// AddEvent("AutoLaunch", "X") at 1500 ms yields "AutoLaunch [1500]  --&gt; X".
        /// </summary>
        public static void AddEvent(string topic, string value)
        {
            if (!mEventsDic.ContainsKey(topic))
            { mEventsDic.Add(topic, new List<string>()); }
            mEventsDic[topic].Add(value);

            mEventsList.Add(topic + " [" + MainLogicBase.GetInterfaceLecteurVideo().GetCurrentPositionMs() + "]  --> " + value);
        }

        /// <summary>
        /// Builds a blank interaction of src's type bound to clip, then copies src's fields into
        /// it; choosing the class from src.mType keeps CopyFromSource's cast matching.
        /// eInteractionType.No and any other unlisted type only log a warning and add nothing, but
        /// both displays are still refreshed.
        /// </summary>
        public static void AddInteraction(Interaction src, ClipItem clip)
        {
            Interaction newInter = null;
            switch (src.mType)
            {
                case eInteractionType.Pause:
                    newInter = new Interaction_Pause(clip);
                    break;
                case eInteractionType.Jump:
                    newInter = new Interaction_Saut(clip);
                    break;
                case eInteractionType.Quizz:
                    newInter = new Interaction_Quizz(clip);
                    break;
                case eInteractionType.Sondage:
                    newInter = new Interaction_Sondage(clip);
                    break;
                case eInteractionType.Cibles:
                    newInter = new Interaction_Cibles(clip);
                    break;
                default:
                    //unknown, nothing to do
                    Debug.LogWarning("PAS pris en compte !!!   " + src.mType);
                    break;
            }

            // The copy is made before the list add, so the UpdateDisplay call below already sees
            // the copied fields.
            if (newInter != null)
            { newInter.CopyFromSource(src); }
            if (newInter != null)
            { mInteractionList.Add(newInter); }
            clip.UpdateDisplay();
            UpdateDisplay();
        }

        /// <summary>
        /// Same factory without copying, so the new interaction keeps its constructor defaults.
        /// </summary>
        public static void AddInteraction(eInteractionType type, ClipItem clip)
        {
            Interaction newInter = null;
            switch (type)
            {
                case eInteractionType.Pause:
                    newInter = new Interaction_Pause(clip);
                    break;
                case eInteractionType.Jump:
                    newInter = new Interaction_Saut(clip);
                    break;
                case eInteractionType.Quizz:
                    newInter = new Interaction_Quizz(clip);
                    break;
                case eInteractionType.Sondage:
                    newInter = new Interaction_Sondage(clip);
                    break;
                case eInteractionType.Cibles:
                    newInter = new Interaction_Cibles(clip);
                    break;
                default:
                    //unknown, nothing to do
                    Debug.LogWarning("PAS pris en compte !!!   " + type);
                    break;
            }

            if (newInter != null)
            { mInteractionList.Add(newInter); }
            clip.UpdateDisplay();
            UpdateDisplay();
        }

        /// <summary>
        /// Each constructor reads its own fields from the reader at its current position. Unlike
        /// the two overloads above, this one refreshes only the manager's display and not the
        /// clip's.
        /// </summary>
        public static void AddInteraction(XmlTextReader rdr, eInteractionType type, ClipItem clipParent)
        {
            Interaction newInter = null;
            switch (type)
            {
                case eInteractionType.Pause:
                    newInter = new Interaction_Pause(rdr, clipParent);
                    break;
                case eInteractionType.Jump:
                    newInter = new Interaction_Saut(rdr, clipParent);
                    break;
                case eInteractionType.Quizz:
                    newInter = new Interaction_Quizz(rdr, clipParent);
                    break;
                case eInteractionType.Sondage:
                    newInter = new Interaction_Sondage(rdr, clipParent);
                    break;
                case eInteractionType.Cibles:
                    newInter = new Interaction_Cibles(rdr, clipParent);
                    break;
                default:
                    //unknown, nothing to do
                    Debug.LogWarning("PAS pris en compte !!!   " + type);
                    break;
            }

            if (newInter != null)
            { mInteractionList.Add(newInter); }
            UpdateDisplay();
        }

        /// <summary>
        /// The only factory that also builds Interaction_No. The stream must sit just after the
        /// type name that ReadSequence(MemoryStream) has already consumed.
        /// </summary>
        public static void AddInteraction(MemoryStream ms, eInteractionType type)
        {
            Interaction newInter = null;
            switch (type)
            {
                case eInteractionType.Pause:
                    newInter = new Interaction_Pause(ms);
                    break;
                case eInteractionType.Jump:
                    newInter = new Interaction_Saut(ms);
                    break;
                case eInteractionType.Quizz:
                    newInter = new Interaction_Quizz(ms);
                    break;
                case eInteractionType.Sondage:
                    newInter = new Interaction_Sondage(ms);
                    break;
                case eInteractionType.Cibles:
                    newInter = new Interaction_Cibles(ms);
                    break;
                case eInteractionType.No:
                    newInter = new Interaction_No(ms);
                    break;
                default:
                    //unknown, nothing to do
                    Debug.LogWarning("PAS pris en compte !!!   " + type);
                    break;
            }

            if (newInter != null)
            { mInteractionList.Add(newInter); }
            UpdateDisplay();
        }

        /// <summary>
        /// Removes the interaction from the list before destroying it, so no later pass over the
        /// list reaches the destroyed object.
        /// </summary>
        public static void RemoveInteraction(Interaction i)
        {
            mInteractionList.Remove(i);
            i.Destroy(false);
        }

        /// <summary>
        /// Passes true to Destroy, unlike RemoveInteraction, and then refreshes the interaction's
        /// own clip through i.mClip.
        /// </summary>
        public static void RemoveInteractionWithoutRemoveClip(Interaction i)
        {
            mInteractionList.Remove(i);
            i.Destroy(true);
            i.mClip.UpdateDisplay();
        }

        /// <summary>
        /// Linear search that returns the first interaction whose id equals the given one by string
        /// value, or null when none matches.
        /// </summary>
        public static Interaction GetInteractionById(string id)
        {
            foreach (Interaction i in mInteractionList)
            {
                if (i.mID == id)
                { return i; }
            }
            return null;
        }

        /// <summary>
        /// Every interaction goes back to PasRepondu, so the next crossing of its start treats it
        /// as unanswered.
        /// </summary>
        public static void ResetTagsState()
        {
            // when reset state we need to reinit tags with res and no res
            foreach (Interaction i in mInteractionList)
            {
                i.SetState(Interaction.eState.PasRepondu);
                i.ResetMustBeHidenOnScreen();
            }
        }

        /// <summary>
        /// Does what ResetTagsState does, and also calls CloseQuestion(true) on each interaction.
        /// </summary>
        public static void CloseAllTags()
        {
            foreach (Interaction i in mInteractionList)
            {
                i.SetState(Interaction.eState.PasRepondu);
                i.CloseQuestion(true);
                i.ResetMustBeHidenOnScreen();
            }
        }

        /// <summary>
        /// Setting the position to the seek target stops UpdateDisplay from treating the jump
        /// itself as a crossing. After a seek from 1000 to 5000, an interaction starting at 3000 is
        /// skipped. One starting at exactly 5000 still fires once play passes 5000, because the
        /// test accepts a start equal to mLastPosition.
        /// </summary>
        public static void ResetLastPositionWithGivenTime(float seekPos)
        {
            Debug.Log("ResetLastPositionWithGivenTime to " + seekPos);
            mLastPosition = seekPos;
        }

        public static void ResetLastPositionToCurrentTime()
        {
            mLastPosition = MainLogicBase.GetInterfaceLecteurVideo().GetCurrentPositionMs();
        }

        public static void EnableRaycastOnAllInteractions(bool enable)
        {
            foreach (Interaction i in mInteractionList)
            {
                i.EnableRaycastOnInteraction(enable);
            }
        }

        /// <summary>
        /// Each interaction takes its own mRaycastMustBeActiveOnSimulatePlayer flag instead of one
        /// value applied to all.
        /// </summary>
        public static void EnableRaycastOnAllInteractionsForSimulPlayer()
        {
            foreach (Interaction i in mInteractionList)
            {
                i.EnableRaycastOnInteraction(i.mRaycastMustBeActiveOnSimulatePlayer);
            }
        }

        public static void Redraw()
        {
            foreach (Interaction i in mInteractionList)
            {
                i.Redraw();
            }
        }

        public static void UpdateDisplay()
        {
            // Read once, so every interaction in this pass is judged against the same position.
            float pos = MainLogicBase.GetInterfaceLecteurVideo().GetCurrentPositionMs();
            
            foreach (Interaction i in mInteractionList)
            {
                // switch on state
                switch (i.GetState())
                {
                    case Interaction.eState.DejaRepondu:
                    case Interaction.eState.PasRepondu:
                        // Taken before any state change below; the non-auto-launch path forces it
                        // to true for the pass in which the start is crossed.
                        bool IsCurrentlyActive = i.IsCurrentlyActive();
                        // Crossing test: the start must lie in [mLastPosition, pos). With a start
                        // of 1000, last 900 and pos 1100 enters, and last 1000 and pos 1100 also
                        // enters. Last 1100 does not enter, and neither does a backward seek from
                        // 5000 to 1100.
                        if (mLastPosition <= i.mClipDatas.mStartMs && pos > i.mClipDatas.mStartMs && mLastPosition != pos)
                        {
                            Debug.LogWarning("Entre dans Interaction. State=" + i.GetState() + "     HideClipWhenInteractionActivated=" + i.mHideClipWhenInteractionActivated + "      mInfiniteWakeUp=" + i.mInfiniteWakeUp + "    current=" + pos + "   LastPosition=" + mLastPosition + "   StartMs=" + i.mClipDatas.mStartMs);
                            AddEvent("-- Entre ds Interaction", i.mType + " / " + i.GetState() + " / " + i.mID + " / " + i.GetStartMs() + "->" + (i.GetStartMs() + i.GetLenMs()));

                            // An answered interaction wakes up again when it asks to be reset
                            // after use or is flagged mInfiniteWakeUp.
                            if ((i.GetState() == Interaction.eState.DejaRepondu && i.MustSetNonReponduAfterInteraction()) || (i.GetState() == Interaction.eState.DejaRepondu && i.mInfiniteWakeUp))
                            { i.SetState(Interaction.eState.PasRepondu); }

                            // An answered interaction without an associated clip is also reset,
                            // but only when the previous position was strictly before its start,
                            // so a pass that begins exactly on the start leaves it answered.
                            if (i.GetState() == Interaction.eState.DejaRepondu && !i.HaveAssociatedClip() && mLastPosition < i.mClipDatas.mStartMs)
                            { i.SetState(Interaction.eState.PasRepondu); }

                            if (i.GetState() == Interaction.eState.PasRepondu)
                            {
                                // Auto-launch opens the question directly instead of only showing
                                // the tag.
                                if (i.mAutoLaunchContent)
                                {
                                    InteractionsManager.AddEvent("AutoLaunch", "OnUserClicOnInteractionToOpenQuestion");
                                    AldaRix.EventsManagerLecteur.OnUserClicOnInteractionToOpenQuestion(i, true);
                                    // Advancing mLastPosition now stops later interactions in this
                                    // same pass from also seeing a crossing; after a seek it is the
                                    // seek's target.
                                    mLastPosition = MainLogicBase.GetInterfaceLecteurVideo().GetCurrentPositionMs(); // Normalement on ne peut auto-launch qu'un tag à un moment donné
                                }
                                else
                                {
                                    AldaRix.EventsManagerLecteur.OnPlayingInteractionBecomeVisible(i);
                                    // Makes Show(true) run below for the pass in which the tag
                                    // first appears, whatever IsCurrentlyActive returned.
                                    IsCurrentlyActive = true;
                                }


                            }
                        }


                        // State is tested again because the steps above may have changed it; only
                        // unanswered interactions are shown, and answered ones are left as they
                        // are.
                        if (i.GetState() == Interaction.eState.PasRepondu)
                        { i.Show(IsCurrentlyActive); }
                        break;

                    case Interaction.eState.EnCoursDeReponse:
                        // Loop point: the clip end when GetLenMs reaches
                        // Settings.MinimalTimeMSForLoopTag, otherwise start plus that minimum, so
                        // short interactions loop over a longer stretch. With a minimum of 2000
                        // and a start of 1000, a length of 500 loops at 3000, while a length of
                        // 4000 loops at its end, 5000.
                        if (i.mLoopVideoDuringUserResponse)
                        {
                            // check if have a minimal time
                            float posForLoop = i.GetLenMs() >= Settings.MinimalTimeMSForLoopTag ? i.mClipDatas.mEndMs : i.mClipDatas.mStartMs + Settings.MinimalTimeMSForLoopTag;

                            // need a loop ?
                            if (pos >= posForLoop)
                            {
                                // Seeks back to the interaction's start each time the position
                                // reaches the loop point.
                                i.mInterfaceLecteurVideo.SeekAtMs(i.mClipDatas.mStartMs, null, true);
                            }
                        }
                        break;
                }
            }


            // Stored after the loop so every interaction in one pass compares with the same
            // previous position; after a seek it is the seek's target.
            mLastPosition = MainLogicBase.GetInterfaceLecteurVideo().GetCurrentPositionMs();
        }

        public static void ReadSequence(XmlTextReader rdr)
        {
        }

        public static void WriteSequence(XmlTextWriter writer)
        {
        }

        /// <summary>
        /// Writes the count, then for each interaction its type name as text followed by its own
        /// record; ReadSequence(MemoryStream) depends on this pairing. Because the enum name is
        /// stored, renaming an eInteractionType member stops earlier data from loading.
        /// </summary>
        public static void WriteSequence(MemoryStream ms)
        {
            DaldeVio.SequenceManager.WriteInt(ms, mInteractionList.Count);

            foreach (Interaction i in mInteractionList)
            {
                DaldeVio.SequenceManager.WriteString(ms, i.mType + string.Empty);
                i.WriteSequence(ms);
            }
        }

        /// <summary>
        /// Clean destroys the current interactions first, so loading replaces the list instead of
        /// merging into it. Enum.Parse throws ArgumentException on a name that is not an
        /// eInteractionType member. Each AddInteraction call also runs UpdateDisplay, once per
        /// loaded interaction.
        /// </summary>
        public static void ReadSequence(MemoryStream ms)
        {
            Clean();
            int nb = DaldeVio.SequenceManager.ReadInt(ms);
            for (int i = 0; i < nb; i++)
            {
                eInteractionType type = (eInteractionType)System.Enum.Parse(typeof(eInteractionType), DaldeVio.SequenceManager.ReadString(ms));

                AddInteraction(ms, type);
            }
        }
    }
}
