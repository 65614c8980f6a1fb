/*
 * Holds one tag's data and time span, its position in homogeneous coordinates of the tags' root,
 * its on-screen object built from the skin and, once needed, its question. A tag is made new at a
 * given time, or read from XML attributes or a binary stream that mirror its two WriteSequence
 * methods field for field. Each way ends by building the tag's UI. The UI is rebuilt from the skin
 * and placed by UpdateTagUIFactor, and clicks in the player open the question, which is made on
 * first open from the tag's type and statements. Static helpers convert between milliseconds and
 * mm:ss text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using DaldeVio;
using DaldeVio.nsVideoLine;
using AldaRix;

namespace MimeVex
{
	/// <summary>
	/// A floating tag over the video: a label, an intro and its statements, shown between its start
	/// and end; the player opens its question when it is clicked.
	/// </summary>
	public class Tag
	{
		public enum eState { PasRepondu, DejaRepondu, EnCoursDeReponse }

		public string mId;
		public eTagType mType;
		public string mLabel = string.Empty;
		public string mIntro = string.Empty;
		public string mStatements = string.Empty;
		public string mCategorie = string.Empty;
		public string mCategorieID = string.Empty;
		public float mStartMs;
		public float mEndMs;
		public bool mPauseVideo = false;
		public bool mAutoLaunchContent = false;
		public bool mNeverDie = false;
		public bool mInfiniteWakeUp = false;
		public bool mVideoLoopDuringTagLifetime = false;
		public string mActionOnAllCorrect = string.Empty;
		public string mActionOnError = string.Empty;
		public bool mUseTextureinsteadLabel = false;
		public string mTextureFileName = string.Empty;
		public Texture2D mTextureForLabel;
		public QuestionBase mQuestion;
		public InterfaceLecteurVideo mInterfaceLecteurVideo;
		public TagItem mTagMarqueurOnTimeline;
		/// <summary>
		/// Offset from the pointer to the tag's position, in screen units, set by ComputeDragOffset
		/// at the start of a drag.
		/// </summary>
		public Vector2 mDragOffsetScreen = Vector2.zero;

		/// <summary>Position of the tag's centre, in homogeneous coordinates of the video.</summary>
		Vector3 mPosHom;
		float mCustomScale = 1;
		/// <summary>
		/// Answer state, set and read only through SetState and GetState.
		/// </summary>
		eState mState = eState.PasRepondu;
		GameObject mGo;

		public Tag(eTagType type, Vector3 posHom, float ms, InterfaceLecteurVideo ilv)
		{
			// A new tag gets a fresh GUID and lasts Settings.MinimalTimeMSForLoopTag from ms.
			mId = Guid.NewGuid().ToString();
			mType = type;
			mPosHom = posHom;
			mStartMs = ms;
			mEndMs = ms + Settings.MinimalTimeMSForLoopTag;
			mInterfaceLecteurVideo = ilv;
			RebuildTagUI();
		}

		public Tag(XmlTextReader rdr, InterfaceLecteurVideo ilv)
		{
			mInterfaceLecteurVideo = ilv;
			// The reader is moved to the next TAG element before its attributes are read; a
			// missing number or bool attribute throws in its Parse call.
			SequenceManager.ReadUntilNextElement(rdr, "TAG");
			mId = rdr.GetAttribute("Id");
			mType = (eTagType)Enum.Parse(typeof(eTagType), rdr.GetAttribute("Type"));
			mLabel = rdr.GetAttribute("Label");
			mIntro = rdr.GetAttribute("Intro");
			mStatements = rdr.GetAttribute("Statements");
			mCategorie = rdr.GetAttribute("Categorie");
			mCategorieID = rdr.GetAttribute("CategorieID");
			mStartMs = float.Parse(rdr.GetAttribute("StartMs"), CultureInfo.InvariantCulture);
			mEndMs = float.Parse(rdr.GetAttribute("EndMs"), CultureInfo.InvariantCulture);
			mPosHom = SequenceManager.ReadAttribute<Vector3>(rdr, "Position");
			mPauseVideo = bool.Parse(rdr.GetAttribute("PauseVideo"));
			mAutoLaunchContent = bool.Parse(rdr.GetAttribute("AutoLaunchContent"));
			mNeverDie = bool.Parse(rdr.GetAttribute("NeverDie"));
			mInfiniteWakeUp = bool.Parse(rdr.GetAttribute("InfiniteWakeUp"));
			mVideoLoopDuringTagLifetime = bool.Parse(rdr.GetAttribute("VideoLoopDuringTagLifetime"));
			mActionOnAllCorrect = rdr.GetAttribute("ActionOnAllCorrect");
			mActionOnError = rdr.GetAttribute("ActionOnError");
			mUseTextureinsteadLabel = bool.Parse(rdr.GetAttribute("UseTextureInsteadLabel"));
			mTextureFileName = rdr.GetAttribute("TextureFileName");
			// The label picture is loaded from the thumbs folder by file name, whereas the binary
			// form carries the picture itself.
			LoadTexture();
			RebuildTagUI();
		}

		public Tag(MemoryStream ms, InterfaceLecteurVideo ilv)
		{
			mInterfaceLecteurVideo = ilv;
			mId = SequenceManager.ReadString(ms);
			mType = (eTagType)Enum.Parse(typeof(eTagType), SequenceManager.ReadString(ms));
			mLabel = SequenceManager.ReadString(ms);
			mIntro = SequenceManager.ReadString(ms);
			mStatements = SequenceManager.ReadString(ms);
			mCategorie = SequenceManager.ReadString(ms);
			mCategorieID = SequenceManager.ReadString(ms);
			mStartMs = SequenceManager.ReadFloat(ms);
			mEndMs = SequenceManager.ReadFloat(ms);
			// Only x and y are stored in the stream, so z is read as 0.
			mPosHom = new Vector3(SequenceManager.ReadFloat(ms), SequenceManager.ReadFloat(ms), 0);
			mPauseVideo = SequenceManager.ReadBool(ms);
			mAutoLaunchContent = SequenceManager.ReadBool(ms);
			mNeverDie = SequenceManager.ReadBool(ms);
			mInfiniteWakeUp = SequenceManager.ReadBool(ms);
			mVideoLoopDuringTagLifetime = SequenceManager.ReadBool(ms);
			mActionOnAllCorrect = SequenceManager.ReadString(ms);
			mActionOnError = SequenceManager.ReadString(ms);
			mUseTextureinsteadLabel = SequenceManager.ReadBool(ms);
			mTextureFileName = SequenceManager.ReadString(ms);
			// An empty buffer means there is no picture; when there is one, the 10x10 size is
			// replaced by the PNG's own size.
			byte[] png = SequenceManager.ReadBuffer(ms);
			if (png.Length > 0)
			{
				mTextureForLabel = new Texture2D(10, 10);
				mTextureForLabel.LoadImage(png);
			}
			RebuildTagUI();
		}

		/// <summary>
		/// The reader looks attributes up by name, so their order is free but the names must match,
		/// including the capitalised UseTextureInsteadLabel.
		/// </summary>
		public void WriteSequence(XmlTextWriter writer)
		{
			writer.WriteStartElement("TAG");
			SequenceManager.WriteAttribute(writer, "Id", mId);
			SequenceManager.WriteAttribute(writer, "Type", mType + "");
			SequenceManager.WriteAttribute(writer, "Label", mLabel);
			SequenceManager.WriteAttribute(writer, "Intro", mIntro);
			SequenceManager.WriteAttribute(writer, "Statements", mStatements);
			SequenceManager.WriteAttribute(writer, "Categorie", mCategorie);
			SequenceManager.WriteAttribute(writer, "CategorieID", mCategorieID);
			SequenceManager.WriteAttribute(writer, "StartMs", mStartMs.ToString("R", CultureInfo.InvariantCulture));
			SequenceManager.WriteAttribute(writer, "EndMs", mEndMs.ToString("R", CultureInfo.InvariantCulture));
			SequenceManager.WriteAttribute<Vector3>(writer, "Position", mPosHom);
			SequenceManager.WriteAttribute(writer, "PauseVideo", mPauseVideo + "");
			SequenceManager.WriteAttribute(writer, "AutoLaunchContent", mAutoLaunchContent + "");
			SequenceManager.WriteAttribute(writer, "NeverDie", mNeverDie + "");
			SequenceManager.WriteAttribute(writer, "InfiniteWakeUp", mInfiniteWakeUp + "");
			SequenceManager.WriteAttribute(writer, "VideoLoopDuringTagLifetime", mVideoLoopDuringTagLifetime + "");
			SequenceManager.WriteAttribute(writer, "ActionOnAllCorrect", mActionOnAllCorrect);
			SequenceManager.WriteAttribute(writer, "ActionOnError", mActionOnError);
			SequenceManager.WriteAttribute(writer, "UseTextureInsteadLabel", mUseTextureinsteadLabel + "");
			SequenceManager.WriteAttribute(writer, "TextureFileName", mTextureFileName);
			writer.WriteEndElement();
		}

		/// <summary>The label's picture travels inside the .fvo, since the player has no thumbs folder.</summary>
		public void WriteSequence(MemoryStream ms)
		{
			// The stream carries no names, so the MemoryStream constructor must read these fields
			// in exactly this order.
			SequenceManager.WriteString(ms, mId);
			SequenceManager.WriteString(ms, mType + "");
			SequenceManager.WriteString(ms, mLabel);
			SequenceManager.WriteString(ms, mIntro);
			SequenceManager.WriteString(ms, mStatements);
			SequenceManager.WriteString(ms, mCategorie);
			SequenceManager.WriteString(ms, mCategorieID);
			SequenceManager.WriteFloat(ms, mStartMs);
			SequenceManager.WriteFloat(ms, mEndMs);
			SequenceManager.WriteFloat(ms, mPosHom.x);
			SequenceManager.WriteFloat(ms, mPosHom.y);
			SequenceManager.WriteBool(ms, mPauseVideo);
			SequenceManager.WriteBool(ms, mAutoLaunchContent);
			SequenceManager.WriteBool(ms, mNeverDie);
			SequenceManager.WriteBool(ms, mInfiniteWakeUp);
			SequenceManager.WriteBool(ms, mVideoLoopDuringTagLifetime);
			SequenceManager.WriteString(ms, mActionOnAllCorrect);
			SequenceManager.WriteString(ms, mActionOnError);
			SequenceManager.WriteBool(ms, mUseTextureinsteadLabel);
			SequenceManager.WriteString(ms, mTextureFileName);
			// An empty buffer is written when there is no picture.
			SequenceManager.WriteBuffer(ms, mTextureForLabel != null ? mTextureForLabel.EncodeToPNG() : new byte[0]);
		}

		void LoadTexture()
		{
			// An empty name or a missing file leaves mTextureForLabel as it was.
			string path = Settings.TagThumbsPath + "/" + mTextureFileName;
			if (string.IsNullOrEmpty(mTextureFileName) || !File.Exists(path))
				return;
			mTextureForLabel = new Texture2D(10, 10);
			mTextureForLabel.LoadImage(File.ReadAllBytes(path));
		}

		// ----------------------------- TIME TEXT ------------------------------ //

		static readonly Regex sTimeRegex = new Regex(@"^\s*(\d+):([0-5]\d)(\.(\d{1,2}))?\s*$");

		/// <summary>"mm:ss", or "mm:ss.cc" with hundredths, as MS2String writes it.</summary>
		public static bool IsValidStringMS(string s)
		{
			return s != null && sTimeRegex.IsMatch(s);
		}

		public static float String2MS2(string s)
		{
			// Text that does not match, null included, gives 0.
			Match m = sTimeRegex.Match(s ?? "");
			if (!m.Success)
				return 0;
			float ms = int.Parse(m.Groups[1].Value) * 60000f + int.Parse(m.Groups[2].Value) * 1000f;
			if (m.Groups[4].Success)
				ms += int.Parse(m.Groups[4].Value.PadRight(2, '0')) * 10f;
			return ms;
		}

		public static string MS2String(float ms, bool centiemes)
		{
			// The time is truncated to whole ms; for example, 90500 gives min 1, sec 30 and, with
			// hundredths, "01:30.50".
			int total = (int)ms;
			int min = total / 60000;
			int sec = (total - min * 60000) / 1000;
			string res = min.ToString("00") + ":" + sec.ToString("00");
			if (centiemes)
				res += "." + ((total % 1000) / 10).ToString("00");
			return res;
		}

		// ----------------------------- STATE ------------------------------ //

		public void SetState(eState s)
		{
			mState = s;
		}

		public eState GetState()
		{
			return mState;
		}

		public float GetLenMs()
		{
			return mEndMs - mStartMs;
		}

		public bool IsCurrentlyActive()
		{
			float pos = mInterfaceLecteurVideo.GetCurrentPositionMs();
			// Both ends are included, unlike a shape's display span, which excludes its end.
			return pos >= mStartMs && pos <= mEndMs;
		}

		public void SetTagMarqueurOnTimeline(TagItem item)
		{
			mTagMarqueurOnTimeline = item;
			// The new item is also passed to the live object's TagBehavior, which RebuildTagUI
			// otherwise fills from this field.
			if (mGo != null)
				mGo.GetComponent<TagBehavior>().mTagMarqueurOnTimeline = item;
		}

		public void SeekToTagPosition(Action cbEnd)
		{
			mInterfaceLecteurVideo.SeekAtMs(mStartMs, cbEnd);
		}

		// ----------------------------- UI ------------------------------ //

		/// <summary>Builds the tag's object from the current skin, under the tags' root.</summary>
		public void RebuildTagUI()
		{
			// The old object's visibility is carried over, so a tag built for the first time
			// starts hidden.
			bool show = mGo != null && mGo.activeSelf;
			if (mGo != null)
				GameObject.Destroy(mGo);
			mGo = SkinManager.BuildTag(TagsManager.mRootTags);
			mGo.name = "Tag_" + mId;
			TagBehavior tb = mGo.AddComponent<TagBehavior>();
			tb.mTag = this;
			tb.mTagMarqueurOnTimeline = mTagMarqueurOnTimeline;
			tb.mPathToTextObject = "Label";
			// The click opens the question only outside the editor.
			mGo.GetComponent<Button>().onClick.AddListener(() =>
			{
				if (MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
					EventsManagerLecteur.OnUserClicOnTagToOpenQuestion(this);
			});
			UpdateUI();
			mGo.SetActive(show);
		}

		public void UpdateUI()
		{
			if (mGo == null)
				return;
			mGo.GetComponent<TagBehavior>().UpdateDataFromTag();
			Image img = mGo.GetComponent<Image>();
			// The picture is used only when the option is on and a picture was loaded; otherwise
			// the sprite is cleared.
			img.sprite = (mUseTextureinsteadLabel && mTextureForLabel != null) ? Sprite.Create(mTextureForLabel, new Rect(0, 0, mTextureForLabel.width, mTextureForLabel.height), new Vector2(0.5f, 0.5f)) : null;
			UpdateTagUIFactor();
		}

		/// <summary>Places and scales the tag for the current size of the video.</summary>
		public void UpdateTagUIFactor()
		{
			if (mGo == null)
				return;
			UITools.SetAnchorPreset(mGo, eAnchorPresets.BottomLeft);
			// The position is converted against the tags' root each time this runs, so the
			// placement follows that root's current size.
			UITools.SetPosition(mGo, UITools.HomogeneCoord_to_ui(TagsManager.mRootTags, mPosHom, false));
			UITools.SetScale(mGo, mCustomScale);
		}

		public void ResetCustomScale()
		{
			mCustomScale = 1;
			UpdateTagUIFactor();
		}

		public void Show(bool show)
		{
			if (mGo != null)
				mGo.SetActive(show);
		}

		public void ShowIcons(bool show)
		{
			if (mGo == null)
				return;
			Transform icons = mGo.transform.Find("TagIcones");
			if (icons != null)
				icons.gameObject.SetActive(show);
		}

		public void ComputeDragOffset(Vector2 screenPos)
		{
			// Call this at drag start, before SetTagPositionOnScreen, so the tag keeps its grab
			// point instead of jumping to the pointer.
			mDragOffsetScreen = (Vector2)mGo.transform.position - screenPos;
		}

		public void SetTagPositionOnScreen(Vector2 screenPos)
		{
			// The pointer plus the stored offset is turned into homogeneous coordinates of the
			// tags' root, and the object is then placed again.
			mPosHom = UITools.ScreenPosition_to_HomogeneCoordInRectangle(TagsManager.mRootTags, screenPos + mDragOffsetScreen);
			UpdateTagUIFactor();
		}

		public void Destroy()
		{
			// The question is closed immediately before its object is destroyed.
			CloseQuestion(true);
			if (mQuestion != null)
				GameObject.Destroy(mQuestion.gameObject);
			if (mGo != null)
				GameObject.Destroy(mGo);
		}

		// ----------------------------- QUESTION ------------------------------ //

		/// <summary>Builds the question of the tag's type from its statements, wired to the player's events.</summary>
		public void UpdateQuestionByTag()
		{
			// Any previous question object is destroyed and a new one is made, so edited
			// statements and type are picked up.
			if (mQuestion != null)
				GameObject.Destroy(mQuestion.gameObject);
			GameObject go;
			// Each of the three question types has its own prefab; any other tag type uses the
			// universal question.
			switch (mType)
			{
				case eTagType.QuestionChoixSimple:
					go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/QuestionChoixSimple"));
					mQuestion = go.GetComponent<QuestionChoixSimple>();
					break;
				case eTagType.QuestionChoixMultiples:
					go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/QuestionChoixMultiple"));
					mQuestion = go.GetComponent<QuestionChoixMultiple>();
					break;
				case eTagType.CiblesOnVideo:
					go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/QuestionCibles"));
					mQuestion = go.GetComponent<QuestionCibles>();
					break;
				default:
					go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/QuestionTagUniversel"));
					mQuestion = go.GetComponent<QuestionTagUniversel>();
					break;
			}
			go.transform.SetParent(TagsManager.mRootQuestions.transform, false);
			// The answer, continue and close callbacks pass this tag to the player's event
			// handlers.
			mQuestion.Init(TagsManager.mRootQuestions,
				r => EventsManagerLecteur.OnUserRepondAQuestion(this, r),
				r => EventsManagerLecteur.OnUserClicContinuerQuestion(this, r),
				() => EventsManagerLecteur.OnUserClicCloseQuestion(this),
				false);
			mQuestion.BuildResponsesByStatement(mId, mIntro, mStatements, mCategorie);
		}

		public void OpenQuestion()
		{
			// The question is built on first open and reused after that, until UpdateQuestionByTag
			// replaces it.
			if (mQuestion == null)
				UpdateQuestionByTag();
			mQuestion.Open();
		}

		public void CloseQuestion(bool immediately)
		{
			if (mQuestion != null)
				mQuestion.Close(immediately);
		}
	}
}
