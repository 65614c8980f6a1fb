/*
 * Coordinates the editor timeline in a Unity scene: it owns the video lines, audio lines, tag,
 * marker and zoom lines, and it keeps the playhead position and the longest media end. Every
 * millisecond-to-pixel conversion comes from the zoom line's visible start and length, multiplied
 * by Settings.SequenceMaxMS, measured against the width of the graduations zone. Start caches
 * child objects and hooks up events, but Update waits until that zone has a positive width before
 * it creates the first video line and draws anything. Adding or deleting a video line always ends
 * in ApplyCoherenceInLineNameAndReOrder, which keeps the list order, the UI sibling order and the
 * names in step. XML read and write go through the lines in list order.
 */
namespace DaldeVio {
	using MimeVex;
	using DaldeVio.nsFileExplorer;
	using DaldeVio.nsVideoLine;
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	/// <summary>
	/// Timeline component; as a LoadSaveSequence it reads and writes the TIMELINE element, with
	/// each video line nested inside it.
	/// </summary>
	public class TimeLineEditeur : MonoBehaviour,LoadSaveSequence {
		public MarkerLine markerLine;
		public TagsLine tagsLine;
		public AudioLine[] audioLines;
		/// <summary>
		/// Index 0 is the first line created; Clean keeps it while removing the others, and the UI
		/// shows the lines in reverse order (index 0 as the last sibling).
		/// </summary>
		public List<VideoLine> videoLines=new List<VideoLine>();
		public ZoomLine zoomLine;
		public GameObject cursorLine;
		public GameObject aimentationLine;
		public GameObject cursor;
        public LecteurVideoTimeline lecteurVideoTimeline;
        public GameObject maskNoSequence;
		/// <summary>
		/// Stays false until Update sees a positive graduations width; UpdateCurseurPosition does
		/// nothing before then.
		/// </summary>
		private bool	hasbeenInitialized;
		private GameObject	mZoneGraduations;
		private GameObject	mRootGraduations;
		private Text	mTextPosition;
		private GameObject	mRight;
		/// <summary>
		/// Largest end position over all video and audio lines, rebuilt by
		/// OnVideosPlacementChange_ReComputeVideoMax.
		/// </summary>
		private float	mVideoMax;
		/// <summary>
		/// Playhead in milliseconds, shared by the cursor, the position label and the managers
		/// refreshed in UpdateDisplay and SetCurrentPositionMS.
		/// </summary>
		private float	mCurrentPositionMs;
		private GameObject	mRootLines;
		

		/* ---------------------------------------------------- */
		private void Start() {		
			// These paths must match the prefab hierarchy; a missing child makes Find return null,
			// and the .gameObject access then throws.
			mRight = transform.Find("LineElements/Right").gameObject;
			mZoneGraduations = transform.Find("LineElements/Right/Part_Graduations/ZoneGraduations").gameObject;
			mRootGraduations = transform.Find("LineElements/Right/Part_Graduations/Graduations").gameObject;
			mTextPosition = transform.Find("LineElements/Left/Text").GetComponent<Text>();
			mRootLines = transform.parent.Find("Pistes/Scroll View/Viewport/Content").gameObject;
			zoomLine.timeline = this;
			// The first video line and the graduations are built in Update, not here, because
			// every pixel conversion divides by the graduations zone width.
			hasbeenInitialized = false;
			mCurrentPositionMs = 0;
			ShowAimentationLine(false);
            ShowMaskNoSequence(true);
			// Down and Drag events on the right-hand area are routed to OnRightEventsCallback.
			mRight.AddComponent<GenericEventsController>().AddEventCallback(OnRightEventsCallback);
			maskNoSequence.transform.Find("Button_NouvelleSequence").GetComponent<Button>().onClick.AddListener ( delegate { EventsManagerEditeur.OnClicMaskNewSequence();});
			// Any file explorer refresh also redraws the whole timeline.
			FileExplorer.onUpdateAll.AddListener(delegate {UpdateDisplay();});
		}

		/* ---------------------------------------------------- */
		private void Update() {
			if(!hasbeenInitialized) {
				// Runs once: the first frame where layout has given the zone a width does the
				// setup and sets the flag.
				if(mZoneGraduations.GetComponent<RectTransform>().rect.width>0) {
					// -1 appends the line and makes it the first sibling.
					AddVideoLine(-1);	// crée une ligne pour la vidéo
					tagsLine.timeline = this;
					markerLine.timeline = this;
					zoomLine.UpdateLineDisplay();
					UpdateGraduations();
					UpdateDisplay();
					hasbeenInitialized = true;
				}
			}
		}

		/* ---------------------------------------------------- */
		public bool	ASequenceIsOpen() {
            // A sequence counts as open exactly when the mask reports itself hidden; since
            // activeInHierarchy is used, an inactive ancestor also reads as open.
            return !IsShowMaskNoSequence();
        }

		/* ---------------------------------------------------- */
		public void	Clean() {
			// reset 
			// - VideoLine
			foreach(var vl in videoLines) {
				// Each line clears its own clips before the extra video lines are deleted.
				vl.Clean();
			}
			foreach(var itv in audioLines) {
				itv.Clean();
			}

			while(videoLines.Count>1) {
				DeleteVideoLine(videoLines[1]);
			}

			tagsLine.Clean();
			markerLine.Clean();
			mCurrentPositionMs = 0;
			// With the clips cleared, the maximum is rebuilt from what the lines now report, and
			// the player is re-seeked through SeekAtSamePos.
			OnVideosPlacementChange_ReComputeVideoMax();
			UpdateDisplay();
            // Only this call checks the player for null before using it.
            if(lecteurVideoTimeline!=null)  lecteurVideoTimeline.Reset();
		}

		/// <summary>
		/// Only Down and Drag do anything: both forward to EventsManagerEditeur.ClicOrDragOnLines,
		/// with true meaning a drag; every other event type is ignored.
		/// </summary>
		private void OnRightEventsCallback(GenericEventsController.eEventType type,BaseEventData eventData) {
			switch(type) {
				case GenericEventsController.eEventType.BeginDrag:
					break;
				case GenericEventsController.eEventType.Down:
					EventsManagerEditeur.ClicOrDragOnLines(false, null);
					break;
				case GenericEventsController.eEventType.Drag:
					EventsManagerEditeur.ClicOrDragOnLines(true, null);
					break;
				case GenericEventsController.eEventType.EndDrag:
					break;
				case GenericEventsController.eEventType.Enter:
					break;
				case GenericEventsController.eEventType.Exit:
					break;
			}
		}
		
		/* ---------------------------------------------------- */
		public void UpdateDisplay() {
			foreach(var vl in videoLines) {
				vl.UpdateDisplay();
			}
			foreach(var itv in audioLines) {
				itv.UpdateDisplay();
			}
			tagsLine.UpdateDisplay();
			markerLine.UpdateDisplay();
			UpdateCurseurGivingPosition(mCurrentPositionMs);
			TagsManager.UpdateDisplay();
			InteractionsManager.UpdateDisplay();
			if(Settings.TEMP_XMANAGER==false) {
				TextZoneClipManager.UpdateDisplay();
				ShapeManager.UpdateDisplay();
			}
		}

		/* ---------------------------------------------------- */
		public void SetCurrentPositionMS(float posMS) {
			mCurrentPositionMs = posMS;
			UpdateCurseurGivingPosition(mCurrentPositionMs);
			TagsManager.UpdateDisplay();
			InteractionsManager.UpdateDisplay();
			if(Settings.TEMP_XMANAGER==false) {
				TextZoneClipManager.UpdateDisplay();
				ShapeManager.UpdateDisplay();
			}
		}

		/* ---------------------------------------------------- */
		public void UpdateCurseurGivingPosition(float posMS) {
			PositionneCurseur(posMS);
			// The label shows hundredths, unlike the graduation labels.
			mTextPosition.text = ConvertMSToString(posMS, true);
		}

		/* ---------------------------------------------------- */
		public void UpdateCurseurPosition() {
			if(!hasbeenInitialized) return;
			PositionneCurseur(mCurrentPositionMs);
		}

		/* ---------------------------------------------------- */
		public void UpdateCurseurPositionVideoPreview() {
			// Sends the preview transport the timeline position together with the player's own
			// maximum, not mVideoMax.
			lecteurVideoTimeline.customTransport.PositionneCurseur(GetCurrentPositionMs(),lecteurVideoTimeline.GetVideoMaxMs());
		}

		/* ---------------------------------------------------- */
		public void UpdateGraduations() {
			// Children are destroyed and rebuilt on every call, so this must run again after any
			// zoom or width change.
			if(mZoneGraduations==null) return;

			int i;
			// Destroy is deferred to the end of the frame, so childCount stays stable and indexing
			// by i reaches every child.
			for(i=0;i<mZoneGraduations.transform.childCount;i++) {
				Destroy(mZoneGraduations.transform.GetChild(i).gameObject);
			}
			for(i=0;i<mRootGraduations.transform.childCount;i++) {
				Destroy(mRootGraduations.transform.GetChild(i).gameObject);
			}

			// Example: a 1000 px zone with a visible length of 300000 ms gives at most 20 ticks,
			// so 15000 ms per tick.
			double espacementMinimum = 50.0;			// 50 pix d'espacement minimum entre chaque graduations
			var nbGraduMax = Mathf.FloorToInt(mZoneGraduations.GetComponent<RectTransform>().rect.width/(float)espacementMinimum);		// nb graduations maximum a afficher
			double durationMsVisible = zoomLine.GetProgressLen() * Settings.SequenceMaxMS;
			var intervalMsEntreDeuxGraduations = durationMsVisible / (double)nbGraduMax ;		// interval en MS entre deux graduations - arrondi superieur
			// Rounds the step up to whole seconds; 15000 stays 15000, while 14200 would become
			// 15000 and 300 would become 1000.
			intervalMsEntreDeuxGraduations = Mathf.CeilToInt((float)(intervalMsEntreDeuxGraduations/1000.0))*1000;
			// With 300000 ms visible and a 15000 ms step this gives 20 ticks, each grElemWidthPix
			// = 50 px wide.
			var nbGraduations = Mathf.FloorToInt((float)(durationMsVisible/intervalMsEntreDeuxGraduations));
			var grElemWidthPix = (double)mZoneGraduations.GetComponent<RectTransform>().rect.width / (double)nbGraduations;		// interval entre deux grad en pix
			var pixPerMs = mZoneGraduations.GetComponent<RectTransform>().rect.width/durationMsVisible;

			double positMs = zoomLine.GetProgressStart()*Settings.SequenceMaxMS;
			// decallagePix is in milliseconds: the gap from the visible start to the next multiple
			// of the step. Starting at 61000 with a 15000 step, decallageMS is 1000 and the first
			// tick lands at 75000.
			var decallageMS = positMs%intervalMsEntreDeuxGraduations;
			var decallagePix = (decallageMS>0?(intervalMsEntreDeuxGraduations-decallageMS):0);
			double posPix = Mathf.FloorToInt((float)(decallagePix*pixPerMs));
			positMs = (positMs+decallagePix);
			// When the view starts between ticks, one extra graduation is placed left of the zone
			// (at -1000 ms × pixPerMs, about -3.3 px here) so the gap before the first tick is
			// filled.
			if(decallagePix!=0) {
				var gr=Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Graduation"));
				gr.transform.SetParent(mRootGraduations.transform);
				UITools.ResetScale(gr);
				UITools.SetPosition(gr,(float)-(decallageMS*pixPerMs),0);
				UITools.SetSize(gr,(float)grElemWidthPix,17);
			}

			// The loop uses <=, so it creates nbGraduations+1 ticks, and the last one may fall at
			// or past the right edge.
			for(i=0;i<=nbGraduations;i++) {
				bool dummy;
				posPix = PositionMsToPix((float)positMs,out dummy);
				var txt = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/TextTimeOfGraduation"));
				txt.transform.SetParent(mZoneGraduations.transform);
				UITools.ResetScale(txt);
				txt.GetComponent<Text>().text = ConvertMSToString((float)positMs);
				// The label sits 2 px right of its tick and 2 px down.
				UITools.SetPosition(txt,(float)posPix+2,-2);

				var gr = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/Graduation"));
				gr.transform.SetParent(mRootGraduations.transform);
				UITools.ResetScale(gr);
				UITools.SetPosition(gr,(float)posPix,0);
				UITools.SetSize(gr,(float)grElemWidthPix,17);
				positMs += intervalMsEntreDeuxGraduations;
			}
		}

		/* ---------------------------------------------------- */
		public static string ConvertMSToString(float ms,bool dispCentiemes=false) {
			// Formatting is delegated to Tag.MS2String, so graduations, the cursor label and tags
			// all share one format.
			return Tag.MS2String(ms,dispCentiemes);
		}

		/* ---------------------------------------------------- */
		public float PositionMsToPix(float ms,out bool isInsideVisibleTimeline) {
			var durationMsVisible = zoomLine.GetProgressLen()*Settings.SequenceMaxMS;
			var debutMsVisible = zoomLine.GetProgressStart()*Settings.SequenceMaxMS;
			var pixPerMs = (double)mZoneGraduations.GetComponent<RectTransform>().rect.width/durationMsVisible;

			isInsideVisibleTimeline = (ms>=debutMsVisible && ms<debutMsVisible+durationMsVisible);
			var posMSrelative = (ms-debutMsVisible);
			return (float)(posMSrelative*pixPerMs);
		}

		/* ---------------------------------------------------- */
		public float PositionPixToMs(float pix) {
			var durationMsVisible = zoomLine.GetProgressLen()*Settings.SequenceMaxMS;
			var debutMsVisible = zoomLine.GetProgressStart()*Settings.SequenceMaxMS;
			var msPerPix = (double)durationMsVisible/mZoneGraduations.GetComponent<RectTransform>().rect.width;
			return (float)(debutMsVisible+pix*msPerPix);
		}

		/* ---------------------------------------------------- */
		public bool VideoIsVisibleInTimeline(float startMs, float lenMs) {
			var durationMsVisible = zoomLine.GetProgressLen()*Settings.SequenceMaxMS;
			var debutMsVisible = zoomLine.GetProgressStart()*Settings.SequenceMaxMS;
			var endMs = startMs+lenMs;
			if(startMs>=debutMsVisible && startMs < debutMsVisible+durationMsVisible) return true;
			if(endMs>=debutMsVisible && endMs < debutMsVisible+durationMsVisible) return true;
			if(debutMsVisible>=startMs && debutMsVisible<=endMs) return true;
			if(debutMsVisible+durationMsVisible>=startMs && debutMsVisible+durationMsVisible<=endMs) return true;
			return false;
		}

		
		/* ---------------------------------------------------- */
		public float MsToPix(float ms) {
			var durationMsVisible = zoomLine.GetProgressLen()*Settings.SequenceMaxMS;
			var debutMsVisible = zoomLine.GetProgressStart()*Settings.SequenceMaxMS;
			var pixPerMs = (double)mZoneGraduations.GetComponent<RectTransform>().rect.width/durationMsVisible;

			return (float)(ms*pixPerMs);
		}

		/* ---------------------------------------------------- */
		public float PixToMs(float pix) {
			var durationMsVisible = zoomLine.GetProgressLen()*Settings.SequenceMaxMS;
			var debutMsVisible = zoomLine.GetProgressStart()*Settings.SequenceMaxMS;
			var msPerPix = (double)durationMsVisible/mZoneGraduations.GetComponent<RectTransform>().rect.width;
			// Duration counterpart of PositionPixToMs, also without an offset.
			return (float)(pix*msPerPix);
		}

		
		/* ---------------------------------------------------- */
		public float GetPixPositionInTimelineRectGivingScreenPosition(float pos) {
			// Uses the canvas camera and only the x of the point; the result is x local to the
			// right-hand rect.
			var camera = mRight.GetComponentInParent<Canvas>().worldCamera;
			Vector2 localPos;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(mRight.GetComponent<RectTransform>(),new Vector2(pos,0),camera,out localPos);
			return localPos.x;
		}

		/* ---------------------------------------------------- */
		public MediaItem	GetVideoToDisplayAtTime(float pos, out int videoLineIndex) {
			for(var i=0;i<videoLines.Count;i++) {
				var vi = videoLines[i].GetVideoActiveAtTime(pos);
				videoLineIndex = i;
				if(vi!=null) return vi;
			}
			videoLineIndex = -1;
			return null;
		}

		/* ---------------------------------------------------- */
		public void ClearAllVideoLine() {
			while(videoLines.Count>0) DeleteVideoLine(videoLines[0]);
		}

		/* ---------------------------------------------------- */
		public void HideFlyingVideoItemInAllVideoLine() {
			foreach(var vl in videoLines) {
				vl.ShowFlyingVideoItem(false);
				vl.ShowFlyingInteraction(false);
			}
		}

        /* ---------------------------------------------------- */
        public VideoLine AddVideoLine(int index,Action<VideoLine> cbAfterCreate=null) {
			// The creation callback is stored on the line rather than called here.
			var gobase = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/NewUI2017/Timeline/VideoLine"));
			// Name and label use the count before insertion; ApplyCoherenceInLineNameAndReOrder
			// rewrites both at the end.
			gobase.name = "VideoLine "+videoLines.Count;
			gobase.transform.SetParent(mRootLines.transform);
			UITools.ResetScale(gobase);
			var vl = gobase.GetComponent<VideoLine>();
			vl.Init();

			vl.mId = System.Guid.NewGuid().ToString();

			// A non-negative index inserts at that position; a negative one appends.
			if(index>=0) {
				videoLines.Insert(index,vl);
			} else {
				videoLines.Add(vl);
			}

			// reorder display callback
			if(index>=0) {
				// The sibling order mirrors the list: with 3 lines, inserting at 1 gives sibling
				// 3-1-1 = 1. An appended line has the highest index, so it becomes the first
				// sibling.
				gobase.transform.SetSiblingIndex(videoLines.Count-index-1);
			} else {		// if index<0, insert the element at the beginning of the timelines
				gobase.transform.SetAsFirstSibling();
			}
			vl.mCallbackCreation = cbAfterCreate;
			gobase.GetComponent<VideoLine>().timeline = this;
			gobase.transform.Find("LineElements/Left/Content/BoxText/Text").GetComponent<Text>().text = Localisation.GetString("Editeur_Timeline_LineVideo") + " " + videoLines.Count;
			// The delete button is disabled only when the new line is the sole line; nothing here
			// re-enables it later.
			if(videoLines.Count==1) {
				gobase.transform.Find("LineElements/Left/Content/BoxDelete").GetComponent<Button>().interactable = false;
			}
			// The player receives the raw index, including -1 for an append.
			lecteurVideoTimeline.OnNewVideoLine(index);
			ApplyCoherenceInLineNameAndReOrder();
			return vl;
		}

		/* ---------------------------------------------------- */
		public VideoLine GetVideoLineById(string id) {
			// Linear search on the GUID given at creation; null when nothing matches.
			foreach(var vl in videoLines) {
				if(vl.mId==id) return vl;
			}
			return null;
		}

		/* ---------------------------------------------------- */
		public void DeleteVideoLine(ClipLine c) {
			// The player is told first, while the line is still listed and not yet cleaned. The
			// cast throws InvalidCastException for a ClipLine that is not a VideoLine.
			lecteurVideoTimeline.OnDeleteVideoLine(c);
			c.Clean();
			videoLines.Remove((VideoLine)c);
			Destroy(c.gameObject);
			ApplyCoherenceInLineNameAndReOrder();
		}

		/* ---------------------------------------------------- */
		public void UpdateApparenceUIAllClip() {
			// on reset
			foreach(var vl in videoLines) {
				var cl = vl.GetClipList();
				foreach(var cp in cl) {
					cp.mClipItemBehavior.isWarning = false;
				}
			}
			foreach(var vl in videoLines) {
				var cl = vl.GetClipList();
				foreach(var cp in cl) {
					cp.mClipItemBehavior.UpdateApparenceUI();
				}
			}
		}

		/* ---------------------------------------------------- */
		/*  Ne prend en compte que des videolines
		 */
		public bool GivenClipHavePlageCommune(ClipItem clip0,ClipItem clip1) {
			if(clip0.croppedStartMS > clip1.croppedStartMS && clip0.croppedStartMS < clip1.croppedEndMS) return true;
			if(clip0.croppedEndMS   > clip1.croppedStartMS && clip0.croppedEndMS   < clip1.croppedEndMS) return true;
			if(clip1.croppedStartMS > clip0.croppedStartMS && clip1.croppedStartMS < clip0.croppedEndMS) return true;
			if(clip1.croppedEndMS   > clip0.croppedStartMS && clip1.croppedEndMS   < clip0.croppedEndMS) return true;
			// les deux sont identiques
			if(clip1.croppedStartMS == clip0.croppedStartMS) return true;
			if(clip1.croppedEndMS   == clip0.croppedEndMS) return true;
			return false;
		}

		/* ---------------------------------------------------- */
		public bool GivenClipHaveScreenSpaceCommun(ClipItem clip0,ClipItem clip1) {
			// Non-graphical clips never share screen space; Rect.Overlaps uses strict comparisons,
			// so rects that only touch at an edge do not count.
			if(clip0.IsAGraphicalClip()==false || clip1.IsAGraphicalClip()==false) return false;
			var clipA = (GraphicItem)clip0;
			var clipB = (GraphicItem)clip1;
			Rect r1 = clipA.GetScreenRectHom();
			Rect r2 = clipB.GetScreenRectHom();
			bool res = r1.Overlaps(r2);
			return res;
		}

		/* ---------------------------------------------------- */
		public bool CheckIfGivenClipMustBeWarning(ClipItem clip,out ClipItem otherClip) {
			otherClip = null;
			if(clip.mClipType != ClipItem.eClipType.MediaClip) return false;

			// Resetting first means a graphical clip whose overlap has gone loses its flag.
			if(clip.IsAGraphicalClip()) ((GraphicItem)clip).mCetElementRecouvreUnElementDynamique = false;
			var lineIndex = clip.clipLine.GetLineIndex();

			foreach(var vl in videoLines) {
				var clip_list = vl.GetClipList();
				foreach(var clip2 in clip_list) {
					var clipIsDyn = clip2.IsDynamicClip();
					var lineIndex2 = clip2.clipLine.GetLineIndex();

					if(clip2 != clip) {		// on ne se compare pas a soi...
						// otherClip is set for every clip compared, so on a false result it holds
						// the last clip looked at, not null.
						otherClip = clip2;
						// A dynamic clip is never warned; the check sits inside the loop, so it
						// still sets otherClip once.
						if(((MediaItem)clip).IsDynamicClip()) continue;
						if(clipIsDyn==true && lineIndex2<lineIndex) {
							if(GivenClipHavePlageCommune(clip2,clip)) {
								if(GivenClipHaveScreenSpaceCommun(clip2,clip)) {
									// trouvée
									switch(clip.itemType) {
										case eLineItemType.Image:
											((GraphicItem)clip).mCetElementRecouvreUnElementDynamique = true;
											return false;
										case eLineItemType.Video:
											((GraphicItem)clip).mCetElementRecouvreUnElementDynamique = true;
											return true;
										default:
											return false;
									}
								}
							}
						}
					}
				}
			}
			return false;
		}

		/* ---------------------------------------------------- */
		public VideoLine GetFirstAvailableLineToAddClipAtGivenPos(float posMs,float clipDurationMs) {
			// Returns the first line, in index order, reporting space over [posMs,
			// posMs+clipDurationMs]; null when every line is busy.
			foreach(var vl in videoLines) {
				bool res = vl.SpaceAvailableToPlaceAClipExceptMe(posMs,posMs + clipDurationMs, null);
				if(res) return vl;
			}
			return null;
		}

		/* ---------------------------------------------------- */
		public void GetFirstAvailableLineToAddClipAtGivenPosOrCreateNewLine(float posMs,float clipDurationMs,Action<VideoLine> cbEnd) {
			var vl = GetFirstAvailableLineToAddClipAtGivenPos(posMs,clipDurationMs);
			if(vl != null) {
				if(cbEnd != null) cbEnd(vl);
				return;
			} else {
				// pas de place autour de la position, on créé donc une nouvelle ligne pour pouvoir ajouter un clip
				vl = MainLogicEditeur.mTimeLine.AddVideoLine(-1,delegate(VideoLine _vl){
					if(cbEnd!=null) cbEnd(_vl);
				});
			}
		}

		/* ---------------------------------------------------- */
		public void ApplyCoherenceInLineNameAndReOrder() {
			for(int i=0;i<videoLines.Count;i++) {
				videoLines[i].gameObject.name = "VideoLine "+i;
				videoLines[i].transform.SetSiblingIndex(videoLines.Count-i-1);
				videoLines[i].mMediaPlayer.gameObject.name = "MediaPlayerForVideo "+i;
				videoLines[i].mPlaneVideoUI.gameObject.name = "PlaneVideoUI "+i;
				videoLines[i].mPlaneVideoUI.transform.parent.gameObject.name = "Piste_"+i;
				videoLines[i].mPlaneVideoUI.transform.parent.SetSiblingIndex(i);
				videoLines[i].gameObject.transform.Find("LineElements/Left/Content/BoxText/Text").GetComponent<Text>().text = Localisation.GetString("Editeur_Timeline_LineVideo") + " " + (i+1);
			}
		}

		/* ---------------------------------------------------- */
		public int SearchClipLineIndexInVideoLines(ClipLine c) {
			// Compares references; -1 when the line is not a video line of this timeline.
			for(int i=0;i<videoLines.Count;i++) {
				if(videoLines[i] == c) return i;
			}
			return -1;
		}

		/* ---------------------------------------------------- */
		public BaseItem AddPonctualClipInTimeline(VideoLine line,float posMS,MimeVex.eInteractionType interactionType) {
			// Thin wrapper: the line builds the item itself.
			var res = line.AddPonctualItemInLine(posMS,interactionType);
			return res;
		}

		/* ---------------------------------------------------- */
		public BaseItem AddVideoInTimeline(VideoLine line,float posMS,itemTree it) {
			var res = line.AddItemInLine(posMS,it);
			return res;
		}

		/* ---------------------------------------------------- */
		public BaseItem AddVideoInTimeline(VideoLine line,float posMS,MediaItem srcClip) {
			// Passes both the source clip's item and the clip, so the line can copy details from
			// the existing clip.
			var res = line.AddItemInLineDetails(posMS,srcClip.item,srcClip);
			return res;
		}

		/* ---------------------------------------------------- */
		/* return false if such itemTree is not found in the actual Timeline 
		 */
		public bool CheckIfGivenItemTreeIsUsedInTimeline(itemTree it) {
			// Video lines are searched, then audio lines; the first clip whose item is the same
			// reference ends the search.
			foreach(var vl in videoLines) {
				var cl = vl.GetClipList();
				foreach(var cp in cl) {
					if(cp.item==it) return true;
				}
			}
			foreach(var itv in audioLines) {
				var cl = itv.GetClipList();
				foreach(var cp in cl) {
					if(cp.item==it) return true;
				}
			}
			return false;
		}

		/* ---------------------------------------------------- */
		/* Recompute the bigger video duration (timecode) 
		 */
		public void OnVideosPlacementChange_ReComputeVideoMax() {
			// Starts from zero, so lines that report only zero or negative positions leave the
			// maximum at 0.
			mVideoMax = 0;
			for(int i=0;i<videoLines.Count;i++) {
				var lgMs = videoLines[i].ComputeMaxVideoPosition();
				if(lgMs>mVideoMax) mVideoMax = lgMs;
			}
			for(int i=0;i<audioLines.Length;i++) {
				var lgMs = audioLines[i].ComputeMaxVideoPosition();
				if(lgMs>mVideoMax) mVideoMax = lgMs;
			}
			// Re-seeks the player at its current position so it reflects the new placement.
			lecteurVideoTimeline.SeekAtSamePos(null);
		}

		/* ---------------------------------------------------- */
		/* return false if this timeline is not coherent
		 */
		public bool IsCoherent() {
			// Does not stop at the first failure: every line's IsCoherent is called.
			bool isCoherent = true;
			for(int i=0;i<videoLines.Count;i++) {
				if(videoLines[i].IsCoherent()==false) {
					isCoherent = false;
				}
			}
			for(int i=0;i<audioLines.Length;i++) {
				if(audioLines[i].IsCoherent()==false) {
					isCoherent = false;
				}
			}
			return isCoherent;
		}


		/* ---------------------------------------------------- */
		/* list all BaseItems concerned by posMs 
		 */
		public BaseItem[] GetAllItemAfterPosition(float posMs) {
			// Concatenates the results of all video lines in index order, then all audio lines;
			// duplicates are not removed.
			List<BaseItem> L = new List<BaseItem>();
			for(int i=0;i<videoLines.Count;i++) {
				var r = videoLines[i].GetAllItemAfterPosition(posMs);
				foreach(var item in r) {
					L.Add(item);
				}
			}
			for(int i=0;i<audioLines.Length;i++) {
				var r = audioLines[i].GetAllItemAfterPosition(posMs);
				foreach(var item in r) {
					L.Add(item);
				}
			}
			return L.ToArray();
		}

		/* ---------------------------------------------------- */
		public BaseItem GetItemById(string id) {
			// Searches the video lines in order, then the marker line; audio and tag lines are not
			// searched.
			for(int i=0;i<videoLines.Count;i++) {
				var item = videoLines[i].GetItemById(id);
				if(item!=null) return item;
			}
			var resmark = markerLine.GetItemById(id);
			if(resmark!=null) return resmark;
			return null;
		}

		/* ---------------------------------------------------- */
		public void PositionneCurseur(float posMS) {
			// MS to percents
			var perc =  posMS / (float)Settings.SequenceMaxMS; 
			perc = Mathf.Clamp01(perc);

			bool isInsideVisibleTimeline;
			// The cursor is placed at y = 9 inside the right-hand rect (bottom-left anchor), then
			// mapped into the parent's space so it can be drawn above the lines.
			var pixPos = PositionMsToPix(posMS,out isInsideVisibleTimeline);
			
			var localPos = UITools.UiInRectangle_to_UiInRectangle(mRight,new Vector2(pixPos,9),eAnchorPresets.BottomLeft,transform.parent.gameObject);
			UITools.SetPosition(cursor,localPos);
			// Outside the visible range the cursor is hidden, not clamped to an edge.
			cursor.SetActive(isInsideVisibleTimeline);

			// cursorLine is optional; the cursor itself is not null-checked.
			if(cursorLine != null) {
				UITools.SetPosition(cursorLine,localPos);
				cursorLine.SetActive(isInsideVisibleTimeline);
			}
		}

		/* ---------------------------------------------------- */
		public void ShowAimentationLine(bool show,float posMS=0) {
			// MS to percents
			var perc =  posMS / (float)Settings.SequenceMaxMS; 
			perc = Mathf.Clamp01(perc);

			bool isInsideVisibleTimeline;
			var pixPos = PositionMsToPix(posMS,out isInsideVisibleTimeline);
			
			var localPos = UITools.UiInRectangle_to_UiInRectangle(mRight,new Vector2(pixPos,9),eAnchorPresets.BottomLeft,transform.parent.gameObject);
			// Its position is updated only when shown; hiding ignores posMS.
			if(show) {
				UITools.SetPosition(aimentationLine,localPos);
				aimentationLine.SetActive(isInsideVisibleTimeline);
			} else {
				aimentationLine.SetActive(false);
			}

		}

		/* ---------------------------------------------------- */
		public float ConvertMousePositionToMs() {
			return ConvertScreenPositionToMs(Input.mousePosition.x);
		}

		/* ---------------------------------------------------- */
		public float ConvertScreenPositionToMs(float posx) {
			// Screen x goes to local pixels, then through the zoom to milliseconds.
			var pixPos = GetPixPositionInTimelineRectGivingScreenPosition(posx); // retourne la position x, en pix relative a TimelineEditeur dans la viewport (prend en compte le scroll)
			var newMs = PositionPixToMs(pixPos);
			return newMs;
		}

		/* ---------------------------------------------------- */
		public float GetVideoMax() {
			return mVideoMax;
		}

		/* ---------------------------------------------------- */
		public float GetCurrentPositionMs() {
			return mCurrentPositionMs;
		}

		/* ---------------------------------------------------- */
		public void ShowMaskNoSequence(bool show) {
			maskNoSequence.SetActive(show);
		}

		/* ---------------------------------------------------- */
		public bool IsShowMaskNoSequence() {
			return maskNoSequence.activeInHierarchy;
		}

		/* ---------------------------------------------------- */
		#region Read/Write

		/* ---------------------------------------------------- */
		public virtual void ReadSequence(XmlTextReader rdr) {
			// int.Parse throws when the attribute is missing or not a number.
			var videoLinesCount = int.Parse(rdr.GetAttribute("videoLinesCount"));
			while(videoLines.Count<videoLinesCount) AddVideoLine(-1);
			foreach(var vl in videoLines) {
				// Every line reads from the same reader in list order, so lines must be read back
				// in the order WriteSequence wrote them.
				vl.ReadSequence(rdr);
			}
		}

		/* ---------------------------------------------------- */
		public virtual void WriteSequence(XmlTextWriter writer) {
			writer.WriteStartElement("TIMELINE");
			// The count is written first so ReadSequence can create enough lines before reading
			// them.
			SequenceManager.WriteAttribute(writer,"videoLinesCount",""+videoLines.Count);
			foreach(var vl in videoLines) {
				vl.WriteSequence(writer);
			}
			writer.WriteEndElement();
		}

		/* ---------------------------------------------------- */
		public virtual void WriteSequence(System.IO.MemoryStream ms) {
		}

		/* ---------------------------------------------------- */
		public virtual void ReadSequence(System.IO.MemoryStream ms) {
		}
		#endregion
	}
}
