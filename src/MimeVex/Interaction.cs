using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using DaldeVio;
using DaldeVio.nsVideoLine;
using AldaRix;

namespace MimeVex
{
	/// <summary>
	/// Base of every interactive element: a stand-alone marker on a clip line, or the interaction
	/// carried by a media clip. It holds the shared flags, the clip's timing, and the question that
	/// the player opens for it.
	/// </summary>
	public abstract class Interaction
	{
		public enum eState { PasRepondu, DejaRepondu, EnCoursDeReponse }

		/// <summary>
		/// What the player needs of the clip: its timing, whether it is a real clip or a
		/// stand-alone marker, and its text or shape zone on screen.
		/// </summary>
		public class cClipDatas
		{
			enum eZone { None, TextZone, Shape }

			public float mStartMs;
			public float mEndMs;
			public bool mHaveClip;

			public cClipDatas(ClipItem clip)
			{
				UpdateByClip(clip);
			}

			public void UpdateByClip(ClipItem clip)
			{
				if (clip == null)
					return;
				mStartMs = clip.startMS;
				mEndMs = clip.startMS + clip.lenMS;
				mHaveClip = !clip.IsPonctualItem();
			}

			/// <summary>Timing, then the clip's zone on screen, tagged with its kind.</summary>
			public void WriteSequence(MemoryStream ms, ClipItem clip)
			{
				UpdateByClip(clip);
				SequenceManager.WriteFloat(ms, mStartMs);
				SequenceManager.WriteFloat(ms, mEndMs);
				SequenceManager.WriteBool(ms, mHaveClip);
				ScreenElement se = clip is GraphicItem ? ((GraphicItem)clip).mScreenElement : null;
				if (se is TextZoneClip)
				{
					SequenceManager.WriteInt(ms, (int)eZone.TextZone);
					((TextZoneClip)se).WriteSequence(ms);
				}
				else if (se is Shape)
				{
					SequenceManager.WriteInt(ms, (int)eZone.Shape);
					((Shape)se).WriteSequence(ms);
				}
				else
					SequenceManager.WriteInt(ms, (int)eZone.None);
			}

			/// <summary>The zone read back is tied to the interaction, which shows it and takes its clics.</summary>
			public void ReadSequence(MemoryStream ms, Interaction it)
			{
				mStartMs = SequenceManager.ReadFloat(ms);
				mEndMs = SequenceManager.ReadFloat(ms);
				mHaveClip = SequenceManager.ReadBool(ms);
				switch ((eZone)SequenceManager.ReadInt(ms))
				{
					case eZone.TextZone:
						it.mScreenElements.Add(TextZoneClipManager.AddTextZone(ms, it));
						break;
					case eZone.Shape:
						it.mScreenElements.Add(ShapeManager.AddShape(ms, it));
						break;
				}
			}
		}

		public string mID;
		public eInteractionType mType;
		public ClipItem mClip;
		public cClipDatas mClipDatas;
		public QuestionBase mQuestion;
		public InterfaceLecteurVideo mInterfaceLecteurVideo;

		public bool mHideClipWhenInteractionActivated = false;
		public bool mInfiniteWakeUp = false;
		public bool mAutoLaunchContent = false;
		public bool mLoopVideoDuringUserResponse = false;
		public bool mClipMustBeHidenOnScreen = false;
		public bool mPauseVideo = false;
		public bool mRaycastMustBeActiveOnSimulatePlayer = false;

		/// <summary>The zones read with the interaction in the player.</summary>
		protected List<ScreenElement> mScreenElements = new List<ScreenElement>();
		eState mState = eState.PasRepondu;
		bool mHidenOnScreen = false;

		Interaction(eInteractionType type)
		{
			mType = type;
			mID = Guid.NewGuid().ToString();
			mInterfaceLecteurVideo = MainLogicBase.GetInterfaceLecteurVideo();
		}

		protected Interaction(eInteractionType type, ClipItem clipParent) : this(type)
		{
			mClip = clipParent;
			mClipDatas = new cClipDatas(clipParent);
			// With no clip of its own there is nothing on screen to click: it opens by itself.
			mAutoLaunchContent = !mClipDatas.mHaveClip;
			if (clipParent != null)
				clipParent.SetInteraction(this);
		}

		/// <summary>A stand-alone marker at posMs; it has no clip of its own.</summary>
		protected Interaction(eInteractionType type, float posMs, VideoLine vl) : this(type, (ClipItem)null)
		{
			mClipDatas.mStartMs = posMs;
			mClipDatas.mEndMs = posMs;
		}

		/// <summary>Does not read: each subclass calls ReadSequence(rdr) itself.</summary>
		protected Interaction(eInteractionType type, XmlTextReader rdr, ClipItem clipParent) : this(type, clipParent)
		{
		}

		/// <summary>Reads the whole record through ReadSequence(MemoryStream), the subclass's fields included.</summary>
		protected Interaction(eInteractionType type, MemoryStream ms) : this(type, (ClipItem)null)
		{
			ReadSequence(ms);
		}

		public abstract string GetQuestionString();

		public virtual void Destroy(bool doNotRemoveClip)
		{
			CloseQuestion(true);
			if (mQuestion != null)
			{
				GameObject.Destroy(mQuestion.gameObject);
				mQuestion = null;
			}
			foreach (ScreenElement se in mScreenElements)
			{
				if (se is TextZoneClip)
					TextZoneClipManager.RemoveTextZone((TextZoneClip)se);
				else if (se is Shape)
					ShapeManager.RemoveShape((Shape)se);
			}
			mScreenElements.Clear();
			if (mClip == null)
				return;
			ClipItem clip = mClip;
			clip.SetInteraction(null);
			if (!doNotRemoveClip)
				clip.baseLine.RemoveItemInLine(clip);
		}

		public virtual void CopyFromSource(Interaction src)
		{
			mHideClipWhenInteractionActivated = src.mHideClipWhenInteractionActivated;
			mInfiniteWakeUp = src.mInfiniteWakeUp;
			mAutoLaunchContent = src.mAutoLaunchContent;
			mLoopVideoDuringUserResponse = src.mLoopVideoDuringUserResponse;
			mClipMustBeHidenOnScreen = src.mClipMustBeHidenOnScreen;
			mPauseVideo = src.mPauseVideo;
			mRaycastMustBeActiveOnSimulatePlayer = src.mRaycastMustBeActiveOnSimulatePlayer;
		}

		// ----------------------------- SEQUENCE ------------------------------ //

		/// <summary>The flags and timing go on the element that the caller writes.</summary>
		public virtual void WriteSequence(XmlTextWriter writer)
		{
			SequenceManager.WriteAttribute(writer, "HideClipWhenInteractionActivated", mHideClipWhenInteractionActivated + "");
			SequenceManager.WriteAttribute(writer, "InfiniteWakeUp", mInfiniteWakeUp + "");
			SequenceManager.WriteAttribute(writer, "AutoLaunchContent", mAutoLaunchContent + "");
			SequenceManager.WriteAttribute(writer, "LoopVideoDuringUserResponse", mLoopVideoDuringUserResponse + "");
			SequenceManager.WriteAttribute(writer, "ClipMustBeHidenOnScreen", mClipMustBeHidenOnScreen + "");
			SequenceManager.WriteAttribute(writer, "PauseVideo", mPauseVideo + "");
			SequenceManager.WriteAttribute(writer, "RaycastMustBeActiveOnSimulatePlayer", mRaycastMustBeActiveOnSimulatePlayer + "");
		}

		public virtual void ReadSequence(XmlTextReader rdr)
		{
			mHideClipWhenInteractionActivated = ReadBool(rdr, "HideClipWhenInteractionActivated");
			mInfiniteWakeUp = ReadBool(rdr, "InfiniteWakeUp");
			mAutoLaunchContent = ReadBool(rdr, "AutoLaunchContent");
			mLoopVideoDuringUserResponse = ReadBool(rdr, "LoopVideoDuringUserResponse");
			mClipMustBeHidenOnScreen = ReadBool(rdr, "ClipMustBeHidenOnScreen");
			mPauseVideo = ReadBool(rdr, "PauseVideo");
			mRaycastMustBeActiveOnSimulatePlayer = ReadBool(rdr, "RaycastMustBeActiveOnSimulatePlayer");
		}

		static bool ReadBool(XmlTextReader rdr, string name)
		{
			bool b;
			return bool.TryParse(rdr.GetAttribute(name), out b) && b;
		}

		/// <summary>
		/// The five flags in the order of Undo_Interaction, the ID, then the clip's record;
		/// IsolatedDynamicClip writes the same layout.
		/// </summary>
		public virtual void WriteSequence(MemoryStream ms)
		{
			SequenceManager.WriteBool(ms, mHideClipWhenInteractionActivated);
			SequenceManager.WriteBool(ms, mInfiniteWakeUp);
			SequenceManager.WriteBool(ms, mAutoLaunchContent);
			SequenceManager.WriteBool(ms, mLoopVideoDuringUserResponse);
			SequenceManager.WriteBool(ms, mClipMustBeHidenOnScreen);
			SequenceManager.WriteString(ms, mID);
			mClipDatas.WriteSequence(ms, mClip);
		}

		public virtual void ReadSequence(MemoryStream ms)
		{
			mHideClipWhenInteractionActivated = SequenceManager.ReadBool(ms);
			mInfiniteWakeUp = SequenceManager.ReadBool(ms);
			mAutoLaunchContent = SequenceManager.ReadBool(ms);
			mLoopVideoDuringUserResponse = SequenceManager.ReadBool(ms);
			mClipMustBeHidenOnScreen = SequenceManager.ReadBool(ms);
			mID = SequenceManager.ReadString(ms);
			mClipDatas.ReadSequence(ms, this);
		}

		public virtual void DoGUI(string prevTab, bool onlyImportant)
		{
			string t = prevTab + "   ";
			GUILayout.Label(t + "INTERACTION " + mType + " [" + mID + "] state=" + mState);
			GUILayout.Label(t + "start=" + mClipDatas.mStartMs + " end=" + mClipDatas.mEndMs + " question=" + GetQuestionString());
		}

		// ----------------------------- STATE AND DISPLAY ------------------------------ //

		public void SetState(eState s)
		{
			mState = s;
		}

		public eState GetState()
		{
			return mState;
		}

		public bool HaveAssociatedClip()
		{
			return mClipDatas.mHaveClip;
		}

		public float GetStartMs()
		{
			return mClipDatas.mStartMs;
		}

		public float GetLenMs()
		{
			return mClipDatas.mEndMs - mClipDatas.mStartMs;
		}

		public bool IsCurrentlyActive()
		{
			float pos = mInterfaceLecteurVideo.GetCurrentPositionMs();
			return pos >= mClipDatas.mStartMs && pos <= mClipDatas.mEndMs;
		}

		/// <summary>Pause and jump have nothing to answer, so crossing them again re-arms them.</summary>
		public bool MustSetNonReponduAfterInteraction()
		{
			return mType == eInteractionType.Pause || mType == eInteractionType.Jump;
		}

		public void ResetMustBeHidenOnScreen()
		{
			mHidenOnScreen = false;
		}

		/// <summary>Shows or hides the interaction's zones on screen; a hidden clip stays hidden until reset.</summary>
		public void Show(bool show)
		{
			if (!show && mHideClipWhenInteractionActivated && mState == eState.EnCoursDeReponse)
				mHidenOnScreen = true;
			foreach (ScreenElement se in mScreenElements)
				se.Show(show && !mHidenOnScreen);
		}

		public void EnableRaycastOnInteraction(bool enable)
		{
			foreach (ScreenElement se in mScreenElements)
				foreach (Graphic g in se.GetGo().GetComponentsInChildren<Graphic>(true))
					g.raycastTarget = enable;
		}

		public void Redraw()
		{
			foreach (ScreenElement se in mScreenElements)
				se.UpdateDisplay();
		}

		public void SeekToTagPosition(Action cbEnd)
		{
			mInterfaceLecteurVideo.SeekAtMs(mClipDatas.mStartMs, cbEnd);
		}

		// ----------------------------- QUESTION ------------------------------ //

		/// <summary>Builds the question of the interaction's type, wired to the player's events.</summary>
		public void UpdateQuestionByTag()
		{
			if (mQuestion != null)
				GameObject.Destroy(mQuestion.gameObject);
			GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Question" + QuestionName()));
			go.transform.SetParent(InteractionsManager.mRootQuestions.transform, false);
			switch (mType)
			{
				case eInteractionType.Pause: mQuestion = go.GetComponent<QuestionPause>(); break;
				case eInteractionType.Jump: mQuestion = go.GetComponent<QuestionSaut>(); break;
				case eInteractionType.Quizz: mQuestion = go.GetComponent<QuestionQuizz>(); break;
				case eInteractionType.Sondage: mQuestion = go.GetComponent<QuestionSondage>(); break;
				case eInteractionType.Cibles: mQuestion = go.GetComponent<QuestionCibles>(); break;
				default: GameObject.Destroy(go); mQuestion = null; return;
			}
			mQuestion.Init(InteractionsManager.mRootQuestions,
				r => EventsManagerLecteur.OnUserRepondAQuestion(this, r),
				r => EventsManagerLecteur.OnUserClicContinuerQuestion(this, r),
				() => EventsManagerLecteur.OnUserClicCloseQuestion(this),
				false);
			mQuestion.BuildResponsesByInteraction(this, null);
		}

		string QuestionName()
		{
			switch (mType)
			{
				case eInteractionType.Jump: return "Saut";
				default: return mType.ToString();
			}
		}

		public void OpenQuestion()
		{
			if (mQuestion == null)
				UpdateQuestionByTag();
			if (mQuestion != null)
				mQuestion.Open();
		}

		public void CloseQuestion(bool immediately)
		{
			if (mQuestion != null)
				mQuestion.Close(immediately);
		}
	}
}
