/*
 * Holds the static list of Tag objects for the loaded sequence and drives them as the video plays.
 * Init finds the UI roots under the Canvas. Each AddTag overload builds a Tag from defaults, XML
 * or a binary stream and adds it to mTagList, and outside Player mode it also puts a marker on the
 * editor timeline. UpdateDisplay reads the current playback position and compares it with
 * mLastPosition to find tags whose start time has just been crossed. ReadSequence and
 * WriteSequence store the list as a count followed by each tag, in XML or binary form.
 */
using UnityEngine;
using System.Collections.Generic;
using DaldeVio;
using DaldeVio.nsVideoLine;
using AldaRix;
using System.IO;
using System.Xml;

namespace MimeVex
{
	public class TagsManager
	{
		public static List<Tag> mTagList = new List<Tag>();	
		public static GameObject mRootTags;
		public static GameObject mRootQuestions;
		
		/// <summary>
		/// Position in ms at the previous UpdateDisplay; with the current position it bounds the
		/// window in which a tag start counts as crossed.
		/// </summary>
		public static float	mLastPosition = 0;
		
		public TagsManager ()
		{			
		}
		
		public static void Init()
		{
			// The thumbnail folder is created only when running inside the Unity editor.
			if (Application.isEditor)
			{
				if (!Directory.Exists(Settings.TagThumbsPath + "/"))
					Directory.CreateDirectory(Settings.TagThumbsPath);
			}
			
			// Player mode and the other modes use different panel paths, but both roots sit under
			// the same Video object.
			mRootTags = GameObject.Find("Canvas").transform.Find((MainLogicBase.GetMode() == MainLogicBase.eMode.Player ? Settings.EditorPath_VisuSequence_Lecteur : Settings.EditorPath_VisuSequence) + "Root/Image/VideoReader/VideoBackground/VideoBackgroundGoodSize/Video/RootTags").gameObject;
			mRootQuestions = GameObject.Find("Canvas").transform.Find((MainLogicBase.GetMode() == MainLogicBase.eMode.Player ? Settings.EditorPath_VisuSequence_Lecteur : Settings.EditorPath_VisuSequence) + "Root/Image/VideoReader/VideoBackground/VideoBackgroundGoodSize/Video/RootQuestions").gameObject;
			
			mLastPosition = 0;
		}
		
		public static void Clean()
		{
			foreach (Tag t in mTagList)
				t.Destroy();
			
			mTagList.Clear();
			mLastPosition = 0;
		}
		
		public static Tag AddTag(eTagType type, float ms)
		{
			// A new tag starts at (0.5, 0.5) and at the given time ms.
			Tag newTag = new Tag(type, new Vector3(0.5f, 0.5f, 0), ms, MainLogicBase.GetInterfaceLecteurVideo());
			mTagList.Add(newTag);	
			
			// A timeline marker is created only outside Player mode, the only case in which
			// MainLogicEditeur.mTimeLine is used.
			if (MainLogicBase.GetMode() != MainLogicBase.eMode.Player)
			{
				TagItem TagMarqueurOnTimeline = (TagItem)MainLogicEditeur.mTimeLine.tagsLine.AddItemInLine(newTag.mStartMs, newTag);
				newTag.SetTagMarqueurOnTimeline(TagMarqueurOnTimeline);
			}
			
			// Refreshing at once makes the new tag's visibility match the current position.
			UpdateDisplay();
				
			return newTag;
		}
		
		public static Tag AddTag(XmlTextReader rdr)
		{
			// ReadSequence calls this once per counted tag, passing the same reader each time.
			Tag newTag = new Tag(rdr, MainLogicBase.GetInterfaceLecteurVideo());
			mTagList.Add(newTag);
			
			if (MainLogicBase.GetMode() != MainLogicBase.eMode.Player)
			{
				TagItem TagMarqueurOnTimeline = (TagItem)MainLogicEditeur.mTimeLine.tagsLine.AddItemInLine(newTag.mStartMs, newTag);
				newTag.SetTagMarqueurOnTimeline(TagMarqueurOnTimeline);
			}
			
			UpdateDisplay();
				
			return newTag;
		}
		
		public static Tag AddTag(MemoryStream ms)
		{
			Tag newTag = new Tag(ms, MainLogicBase.GetInterfaceLecteurVideo());
			mTagList.Add(newTag);
			
			if (MainLogicBase.GetMode() != MainLogicBase.eMode.Player)
			{
				// As in the other overloads, the returned timeline item is passed to
				// SetTagMarqueurOnTimeline here.
				TagItem TagMarqueurOnTimeline = (TagItem)MainLogicEditeur.mTimeLine.tagsLine.AddItemInLine(newTag.mStartMs, newTag);
				newTag.SetTagMarqueurOnTimeline(TagMarqueurOnTimeline);
			}
			
			UpdateDisplay();
				
			return newTag;
		}
		
		public static void ResetResponsesState()
		{
			foreach (Tag t in TagsManager.mTagList)
			{
				// Tags without a question are skipped.
				if (t.mQuestion != null)
				{
					t.mQuestion.Reset();
					t.mQuestion.ResetResponsesState();
				}
			}
		}
		
		public static void EditTag(Tag t)
		{
			// Tag types that are not listed open no window.
			switch (t.mType)
			{
				case eTagType.CiblesOnVideo:
					DaldeVio.WindowEditTagCiblesOnVideo.Open(t, null);
					break;
				case eTagType.QuestionChoixSimple:
					DaldeVio.WindowEditTagChoixSimple.Open(t, null);
					break;
				case eTagType.QuestionChoixMultiples:
					DaldeVio.WindowEditTagChoixMultiple.Open(t, null);
					break;
				case eTagType.Label:
					DaldeVio.WindowEditTagSimple.Open(t, null);
					break;
			}
		}
		
		public static void RemoveTag(Tag t)
		{
			t.Destroy();
			mTagList.Remove(t);
		}
		
		public static void UpdateTagsUIFactor()
		{
			foreach (Tag t in mTagList)
				t.UpdateTagUIFactor();
		}
		
		public static void RebuildTagsUI()
		{
			foreach (Tag t in mTagList)
				t.RebuildTagUI();
		}
		
		public static void ResetTagsState()
		{
			foreach (Tag t in mTagList)
				t.SetState(Tag.eState.PasRepondu);
		}
		
		public static void CloseAllTags()
		{
			foreach (Tag t in mTagList)
			{
				t.SetState(Tag.eState.PasRepondu);
				t.CloseQuestion(true);
			}
		}
		
		/// <summary>
		/// With mLastPosition set to seekPos, the next UpdateDisplay only treats starts in the
		/// range from seekPos up to the current time as crossed, not starts the seek jumped over.
		/// </summary>
		public static void ResetLastPositionWithGivenTime(float seekPos)
		{
			mLastPosition = seekPos;
		}
		
		public static void UpdateDisplay()
		{
			float currentTime = MainLogicBase.GetInterfaceLecteurVideo().GetCurrentPositionMs();
			
			foreach (Tag t in mTagList)
			{
				switch (t.GetState())
				{
					case Tag.eState.DejaRepondu:
					case Tag.eState.PasRepondu:
						// canShow starts from the tag's own activity test and is forced to true
						// when the start is crossed without auto-launch.
						bool canShow = t.IsCurrentlyActive();
						
						// A marker fires when mStartMs lies in [previous, current), as for the
						// interactions, e.g. last 900 or 1000 (a seek to the start), now 1100, start 1000.
						if (mLastPosition <= t.mStartMs && currentTime > t.mStartMs)
						{
							// An answered tag is re-armed when its start is crossed again if
							// mNeverDie or mInfiniteWakeUp is set. Otherwise it stays DejaRepondu,
							// and Show and ShowIcons are skipped for it.
							if ((t.GetState() == Tag.eState.DejaRepondu && t.mNeverDie) || (t.GetState() == Tag.eState.DejaRepondu && t.mInfiniteWakeUp))
								t.SetState(Tag.eState.PasRepondu);
						
							if (t.GetState() == Tag.eState.PasRepondu)
							{
								if (t.mAutoLaunchContent)
								{
									// Auto-launch opens the question and returns at once.
									// mLastPosition is saved first so the same start is not
									// crossed again, and tags later in the list wait until the
									// next call.
									EventsManagerLecteur.OnUserClicOnTagToOpenQuestion(t);
									mLastPosition = currentTime;
									return;
								}
								else
								{
									EventsManagerLecteur.OnPlayingTagBecomeVisible(t);
									canShow = true;
								}	
							}
						}
						
						if (t.GetState() == Tag.eState.PasRepondu)
							t.Show(canShow);
						
						if (t.GetState() == Tag.eState.PasRepondu)
							t.ShowIcons(MainLogicBase.GetMode() == MainLogicBase.eMode.Editor);
						
						break;
						
					case Tag.eState.EnCoursDeReponse:
						
						// While a looping tag is being answered, playback seeks back to mStartMs
						// once it reaches the end. A tag shorter than MinimalTimeMSForLoopTag
						// loops over that minimum instead: with start 1000, length 200 and minimum
						// 500, the seek happens at 1500.
						if (t.mVideoLoopDuringTagLifetime)
						{
							float endMsCondition;
							endMsCondition = (t.GetLenMs() >= Settings.MinimalTimeMSForLoopTag) ? t.mEndMs : (t.mStartMs + Settings.MinimalTimeMSForLoopTag);
							
							if (currentTime >= endMsCondition)
								t.mInterfaceLecteurVideo.SeekAtMs(t.mStartMs, null, true);
						}
						
						break;
				}
			}
			
			mLastPosition = currentTime;
		}
		
		public static void ReadSequence(XmlTextReader rdr)
		{
			// int.Parse throws if the Count attribute is missing or is not a number.
			int count = int.Parse(rdr.GetAttribute("Count"));
			for (int i = 0 ; i < count ; i++)
			{
				AddTag(rdr);
			}
		}
		
		public static void WriteSequence(XmlTextWriter writer)
		{
			writer.WriteStartElement("TAGS");
			// The count is stored as a string attribute ahead of the tag elements.
			SequenceManager.WriteAttribute(writer, "Count", (mTagList.Count) + "");
			
			foreach (Tag t in mTagList)
				t.WriteSequence(writer);
			
			writer.WriteEndElement();
		}
		
		public static void WriteSequence(MemoryStream ms)
		{
			// The binary layout is an int count followed by each tag's data, matching
			// ReadSequence(MemoryStream).
			SequenceManager.WriteInt(ms, mTagList.Count);
			
			foreach (Tag t in mTagList)
				t.WriteSequence(ms);
		}
		
		public static void ReadSequence(MemoryStream ms)
		{
			// The binary reader clears the existing tags first, whereas the XML ReadSequence
			// appends to mTagList.
			Clean();
			
			int count = SequenceManager.ReadInt(ms);
			for (int i = 0 ; i < count ; i++)
			{
				AddTag(ms);
			}
		}
	}
}
