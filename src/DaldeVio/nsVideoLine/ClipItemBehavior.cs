/*
 * Draws one timeline clip as a UI rectangle on its line and turns pointer input on it into edits
 * of the underlying item. The abstract base holds the item and its line, tints the Content image
 * by item type, selection and drop state, and leaves the sizing of the Cadre frame to subclasses.
 * The media subclass converts the MediaItem's times to pixels through the line, shows icons,
 * thumbnail, warning and hatching, and handles its two crop handles and volume bar, with each edit
 * wrapped in a pair of undo start and end records. The punctual subclass places a zero-length
 * marker at its start time with an interaction icon. Init must run before UpdateApparenceUI,
 * because the item and line it reads are set there.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using JsonFx.Json;
using UnityEngine.EventSystems;
using System.Diagnostics;

using debug = UnityEngine.Debug;
using DaldeVio.nsFileExplorer;
using MimeVex;

namespace DaldeVio.nsVideoLine
{
	#region base class ClipItemBehavior
	/// <summary>
	/// Shared base for timeline clip views. Each subclass calls Init with its own item type and
	/// supplies SetCadreSizeForEntireVideo.
	/// </summary>
	public abstract class ClipItemBehavior : MonoBehaviour
	{
		/// <summary>
		/// Assigned at runtime by Init, so it is hidden from the inspector.
		/// </summary>
		[HideInInspector]
		public ClipItem mClipItem;

		/// <summary>
		/// Frame shown while a handle is pressed or dragged; the media subclass keeps its width
		/// equal to the clip's width.
		/// </summary>
		public GameObject Cadre;
		/// <summary>
		/// UpdateColorUI finds the child by the name "Content" rather than through this field, so
		/// the child's name must stay "Content".
		/// </summary>
		public GameObject Content;

		/// <summary>
		/// Display-only copies of the item's times, refreshed every frame by the subclasses'
		/// Update; these classes never read them back.
		/// </summary>
		[Header("Inforation Datas (RO)")]
		[Tooltip("StartMS (RO)")]
		public int	InfoStartMS;
		[Tooltip("LenMS (RO)")]
		public int	InfoLenMS;
		[Tooltip("EndMS (RO)")]
		public int	InfoEndMS;
		[Tooltip("Local StartMS (RO)")]
		public int	InfoLocalStartMS;
		[Tooltip("Local LenMS (RO)")]
		public int	InfoLocalLenMS;
		[Tooltip("Local EndMS (RO)")]
		public int	InfoLocalEndMS;

		/// <summary>
		/// Taken from the item's baseLine in Init. It supplies every ms-to-pixel and mouse-to-ms
		/// conversion.
		/// </summary>
		[HideInInspector]
		public BaseLine mLine;

		/// <summary>
		/// Gap between the cursor time and the dragged edge at BeginDrag. Each Drag subtracts it so
		/// the edge keeps its distance from the cursor. Example: cursor at 5200 ms over an edge at
		/// 5000 ms gives 200; when the cursor later reaches 6000 ms, the edge moves to 5800 ms.
		/// </summary>
		protected float mOffsetDragMS;
		/// <summary>
		/// True between a handle's BeginDrag and EndDrag, so the Up event that comes before EndDrag
		/// leaves Cadre visible.
		/// </summary>
		protected bool mDragging;
	
		/// <summary>
		/// Selects the Content alpha (255 or 123) and, in the media subclass, black or white text.
		/// </summary>
		public	bool	isSelected;
		/// <summary>
		/// Drives the "Content/Hachures" overlay.
		/// </summary>
		public	bool	isCorrupted;
	
		/// <summary>
		/// When false, UpdateColorUI paints Content red whatever the item type.
		/// </summary>
		public bool isDropPossible = true;

		/// <summary>
		/// The media subclass copies the clip width into Cadre; the punctual subclass does nothing.
		/// </summary>
		public abstract void SetCadreSizeForEntireVideo();
	
		//------------------------------------------------------------------------------------------------
		void Start()
		{
		}
	
		//------------------------------------------------------------------------------------------------
		protected void Init(BaseItem _videoItem)
		{
			// The explicit cast throws InvalidCastException if the item is not a ClipItem.
			mClipItem		= (ClipItem)_videoItem;
			// The line comes from the item itself, so all later conversions use the line the item
			// belongs to.
			mLine			= _videoItem.baseLine;
	
			//size plus pour cadre
			SetCadreSizeForEntireVideo();
		}
		 
		//------------------------------------------------------------------------------------------------
		public virtual void UpdateColorUI()
		{
			// White stays the color when mClipItem is null and for the Marker and Tag types, which
			// have no color of their own.
			Color32 c = new Color32(255, 255, 255, 255);
			if (mClipItem != null)
			{
				// Each file or graphic type gets its own hue; all punctual types share one blue.
				switch (mClipItem.itemType)
				{
					case eLineItemType.Audio: c = new Color32(255, 0, 255, 255); break;
					case eLineItemType.Video: c = new Color32(0, 255, 255, 255); break;
					case eLineItemType.Image: c = new Color32(255, 255, 0, 255); break;
					case eLineItemType.TextZone: c = new Color32(128, 255, 128, 255); break;
					case eLineItemType.Shape: c = new Color32(255, 128, 255, 255); break;
					case eLineItemType.Bouton: c = new Color32( 0, 128, 255, 255); break;
					case eLineItemType.Marker: break;
					case eLineItemType.Tag: break;

					//--------------------------------------
					case eLineItemType.PonctualPause:
					// These cases fall through to the single blue below.
					case eLineItemType.PonctualSaut:
					case eLineItemType.PonctualQuizz:
					case eLineItemType.PonctualSondage:
					case eLineItemType.PonctualCible:
						c = new Color32(96, 169, 255, 255); break;
				}
			}

			// Drop feedback overrides the type color. Both branches of the ternary give 255, so
			// the red is fully opaque whether or not the clip is selected.
			if (!isDropPossible)
			{
				transform.Find("Content").GetComponent<UnityEngine.UI.Image>().color = new Color32(255, 0, 0, (byte)(isSelected ? 255 : 255));
			}
			else
			{
				// Keeps the type hue but sets alpha to 255 when selected and 123 otherwise, so
				// unselected clips are drawn semi-transparent.
				transform.Find("Content").GetComponent<UnityEngine.UI.Image>().color = new Color32(c.r, c.g, c.b, (byte)(isSelected ? 255 : 123));
			}
		}

		//------------------------------------------------------------------------------------------------
		 public void UpdateApparenceUIGivingPix(float posPix, float lenPix)
		{
			// Places and sizes the clip from pixel values the caller has already computed, with no
			// ms conversion through the line. Content starts at 0 and fills the whole width at
			// height 38.
			UITools.SetPosition(gameObject, posPix, 0);
			UITools.SetSize(gameObject, lenPix, 0);

			UITools.SetPosition(Content, 0, 0);
			UITools.SetSize(Content, lenPix, 38);
	 
			// Cadre is resized last so it picks up the width set just above.
			SetCadreSizeForEntireVideo();
		}

		//------------------------------------------------------------------------------------------------
		public void SetSelectedState(bool selected)
		{
			// The flag is stored before the repaint, because UpdateColorUI reads it.
			isSelected = selected;
			UpdateColorUI();
		}

		//------------------------------------------------------------------------------------------------
		public void SetDropPossibleColor(bool dropPossible)
		{
			// Same order as SetSelectedState: store the flag, then repaint.
			isDropPossible		= dropPossible;
			UpdateColorUI();
		}
	}
    #endregion

    //##################################################################################################
    public class MediaItemBehavior : ClipItemBehavior
    {
        /// <summary>
        /// The same object as mClipItem, kept with its MediaItem type for volume, crop and file
        /// fields.
        /// </summary>
        [HideInInspector]
        public MediaItem mMediaItem;

        /// <summary>
        /// Crop handles. Init registers their events with OnEventsCallback_HandLeft and
        /// OnEventsCallback_HandRight.
        /// </summary>
        public GameObject HandLeft;
        public GameObject HandRight;
        public GameObject IconWarning;
        public GameObject IconInteraction;
        public GameObject IconType;
        public GameObject Vignette;
        public Sprite iconPause;
        public Sprite iconQuizz;
        public Sprite iconSondage;
        public Sprite iconCibles;
        public Sprite iconSaut;
        public Sprite iconText;
        public Sprite iconBouton;
        public Sprite iconShape;
        /// <summary>
        /// Volume bar. Its "ImageFront" fill shows the level, and its pointer events go to
        /// OnEventsCallback_Volume.
        /// </summary>
        public GameObject Volume;
        public GameObject VolumeTooltip;
        public GameObject Text;

        /// <summary>
        /// Set on BeginDrag and cleared on EndDrag. Drag applies a volume only while it is true,
        /// and Up records undo only while it is false, so a plain click and a drag each produce
        /// exactly one undo entry.
        /// </summary>
        [HideInInspector]
        public bool mUsingVolume;

        /// <summary>
        /// Result of the timeline's conflict check, recomputed on each UpdateApparenceUI and shown
        /// through IconWarning.
        /// </summary>
        public bool isWarning;

        /// <summary>
        /// Volume before the press, saved in Down. It is restored briefly so the undo start state
        /// holds the old value.
        /// </summary>
        private float volAtStart;

        //------------------------------------------------------------------------------------------------
        public void Init(MediaItem _videoItem)
        {
            // Kept as a typed reference; base.Init then stores the same object as mClipItem and
            // takes its line.
            mMediaItem = _videoItem;

            base.Init(mMediaItem);

            // Each interactive part gets its own GenericEventsController, so every callback
            // receives only that part's events.
            HandLeft.AddComponent<GenericEventsController>().AddEventCallback(OnEventsCallback_HandLeft);
            HandRight.AddComponent<GenericEventsController>().AddEventCallback(OnEventsCallback_HandRight);

            Volume.AddComponent<GenericEventsController>().AddEventCallback(OnEventsCallback_Volume);

            // The tooltip stays hidden until the volume bar is pressed.
            ShowVolumeTooltip(false);
        }

        //------------------------------------------------------------------------------------------------
        void Update()
        {
            // Update can run before Init has assigned the item, so nothing is done until then.
            if (mMediaItem != null)
            {
                // The casts to int drop any fraction of a millisecond.
                InfoStartMS = (int)mMediaItem.startMS;
                InfoLenMS = (int)mMediaItem.lenMS;
                InfoEndMS = (int)mMediaItem.endMS;
                InfoLocalStartMS = (int)mMediaItem.localStartMS;
                InfoLocalLenMS = (int)mMediaItem.localLenMS;
                InfoLocalEndMS = (int)mMediaItem.localEndMS;

                // Si media de type image, il faut s'assurer que lenMS == localLenMS
                if (mMediaItem.itemType == eLineItemType.Image)
                {
                    // An image has no internal timeline, so its content must span the whole clip
                    // from offset 0. UpdateApparenceUI runs only when a correction was actually
                    // made.
                    if (mMediaItem.localLenMS != mMediaItem.lenMS)
                    {
                        mMediaItem.localStartMS = 0;
                        mMediaItem.localLenMS = mMediaItem.lenMS;

                        UpdateApparenceUI();
                    }
                }
            }
        }

        //------------------------------------------------------------------------------------------------
        public void UpdateApparenceUI()
        {
            bool isOnScreen;
            // The on-screen flag is not used; the clip is positioned either way.
            float posPix = mLine.PositionMsToPix(mMediaItem.startMS, out isOnScreen);
            UITools.SetPosition(this.gameObject, posPix, 0);

            // The outer rectangle spans lenMS. Content is then placed inside it at localStartMS
            // and sized to localLenMS, so those local values are offsets within the clip's own
            // rectangle.
            float lenPix = mLine.MsToPix(mMediaItem.lenMS);
            UITools.SetSize(this.gameObject, lenPix, 0);

            posPix = mLine.MsToPix(mMediaItem.localStartMS);
            UITools.SetPosition(Content, posPix, 0);
            lenPix = mLine.MsToPix(mMediaItem.localLenMS);
            UITools.SetSize(Content, lenPix, 0);

            // A null interaction maps to No, which hides the icon.
            SetIconInteraction(mMediaItem.mInteraction != null ? mMediaItem.mInteraction.mType : eInteractionType.No);
            SetIconType(mMediaItem.itemType);
            SetIconVignete();

            // The timeline is asked on every redraw, so moving another clip updates this warning
            // the next time this clip is redrawn.
            ComputeIsWarningFlag();
            IconWarning.SetActive(isWarning);

            UpdateColorUI();

            // Only file-backed types are checked. Other types keep their current isCorrupted
            // value, which is false by default.
            if (mMediaItem.itemType == eLineItemType.Audio || mMediaItem.itemType == eLineItemType.Image || mMediaItem.itemType == eLineItemType.Video)
            {
                // The clip is marked corrupted when it has no source item or the file explorer
                // cannot find that item's path.
                if (mMediaItem.item == null || FileExplorer.GetItemByPath(mMediaItem.item.path) == null)
                {
                    isCorrupted = true;
                }
                else
                {
                    isCorrupted = false;
                }
            }
            transform.Find("Content/Hachures").gameObject.SetActive(isCorrupted);

            SetCadreSizeForEntireVideo();

            // Besides the fill, SetVolume clamps and writes the value back to mMediaItem.volume
            // and refreshes the tooltip text.
            SetVolume(mMediaItem.volume);

            // The volume bar appears only for Video and Audio.
            switch (mMediaItem.itemType)
            {
                case eLineItemType.Video:
                case eLineItemType.Audio:
                    Volume.SetActive(true);
                    break;

                default:
                    Volume.SetActive(false);
                    break;
            }
        }

        //------------------------------------------------------------------------------------------------
        public void ComputeIsWarningFlag()
        {
            ClipItem conflictClip = null;
            bool oldIsWarning = isWarning;
            // Asks the timeline whether this clip conflicts with another; only the boolean result
            // is kept.
            isWarning = MainLogicEditeur.mTimeLine.CheckIfGivenClipMustBeWarning(mClipItem, out conflictClip);
        }

        //------------------------------------------------------------------------------------------------
        public override void SetCadreSizeForEntireVideo()
        {
            // Copies the clip rectangle's width into Cadre's sizeDelta.x and leaves Cadre's height
            // unchanged.
            Vector2 rtVideo = UITools.GetSizeRect(this.gameObject);
            RectTransform rt = Cadre.GetComponent<RectTransform>();
            Vector2 size = rt.sizeDelta;
            size.x = rtVideo.x;
            rt.sizeDelta = size;
        }

        //------------------------------------------------------------------------------------------------
        public void SetIconInteraction(eInteractionType it)
        {
            // The icon is shown first; only the No case hides it. An interaction type not listed
            // here keeps whatever sprite it already had.
            IconInteraction.SetActive(true);

            switch (it)
            {
                case eInteractionType.Pause:		IconInteraction.transform.Find("Image").GetComponent<Image>().sprite = iconPause; break;
                case eInteractionType.Jump:			IconInteraction.transform.Find("Image").GetComponent<Image>().sprite = iconSaut; break;
                case eInteractionType.Quizz:		IconInteraction.transform.Find("Image").GetComponent<Image>().sprite = iconQuizz; break;
                case eInteractionType.Sondage:		IconInteraction.transform.Find("Image").GetComponent<Image>().sprite = iconSondage; break;
                case eInteractionType.Cibles:		IconInteraction.transform.Find("Image").GetComponent<Image>().sprite = iconCibles; break;
                case eInteractionType.No:			IconInteraction.SetActive(false); break;
            }
        }

        //------------------------------------------------------------------------------------------------
        public void SetIconType(eLineItemType type)
        {
            // Only Bouton, Shape and TextZone show a type icon; every other type hides it.
            IconType.SetActive(true);

            switch (type)
            {
                case eLineItemType.Bouton:			IconType.transform.Find("Image").GetComponent<Image>().sprite = iconBouton; break;
                case eLineItemType.Shape:			IconType.transform.Find("Image").GetComponent<Image>().sprite = iconShape; break;
                case eLineItemType.TextZone:		IconType.transform.Find("Image").GetComponent<Image>().sprite = iconText; break;

                default:							IconType.SetActive(false); break;
            }
        }

        //------------------------------------------------------------------------------------------------
        public void SetIconVignete()
        {
            // Video and Image show the item's thumbnail. Audio keeps the thumbnail object visible
            // with its current sprite, and every other type hides it.
            Vignette.SetActive(true);

            switch (mMediaItem.itemType)
            {
                case eLineItemType.Video:
                case eLineItemType.Image:
                    // The thumbnail is read from the source item, so mMediaItem.item must be set
                    // for these two types.
                    Texture2D t = mMediaItem.item.GetVigneteTexture();
                    // A new Sprite is created only when the texture has changed, so redraws do not
                    // allocate a sprite each time.
                    if (Vignette.transform.Find("Image").GetComponent<Image>().sprite.texture != t)
                    {
                        // Update image
                        Vignette.transform.Find("Image").GetComponent<Image>().sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
                    }
                    break;

                case eLineItemType.Audio:
                    Vignette.SetActive(true);
                    break;

                default:
                    Vignette.SetActive(false);
                    break;
            }
        }

        //------------------------------------------------------------------------------------------------
        void OnEventsCallback_HandLeft(GenericEventsController.eEventType type, BaseEventData eventData)
        {

            switch (type)
            {
                	//------------------------------------------------------------------------------------------------
				case GenericEventsController.eEventType.BeginDrag:
					{
						// The offset is measured against croppedStartMS, and the undo start state
						// is recorded before any change so the crop can be undone as one step.
						float timeCursorMs			= mLine.ConvertMousePositionToMs();

                        mOffsetDragMS = timeCursorMs - mMediaItem.croppedStartMS;
                        Cadre.SetActive(true);
						mDragging = true;

                        UndoManager.RecStartState<MediaItem>(mMediaItem, eUndoAction.CropMediaClipByLeft);
                    }
					break;
        
            	//------------------------------------------------------------------------------------------------
				case GenericEventsController.eEventType.Down:
					{
						// Pressing the handle shows the frame even before any drag begins.
						Cadre.SetActive(true);
					}
					break; 

                    //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.Up:
					{
						// For a plain click Up hides the frame. During a drag Up arrives before
						// EndDrag, so the frame is left for EndDrag to hide.
						if(mDragging == false)
                      		Cadre.SetActive(false);
					}
					break;

                //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.Drag:
                    {
                        // The new start is applied only while the mouse is over a line.
                        if (DragManager.mMouseIsOnLine != null)
                        {
							float timeCursorMs			= mLine.ConvertMousePositionToMs();
							// Cursor time minus the saved offset gives the new start, and it is
							// clamped so it never falls below 0.
							float newStartMS			= timeCursorMs - mOffsetDragMS;
							if (newStartMS < 0)
								 newStartMS = 0;

							// Snapping happens only while LeftControl is held.
							bool applyAimentation = true;
							if (applyAimentation && Input.GetKey(KeyCode.LeftControl))
							{
								bool 	aimentationOnStart;
								float	aimentationMS;
								// ComputeAimentation returns the snapped time; its out values tell
								// the timeline where to draw the guide line.
								float newPosMSAimentation = DragManager.ComputeAimentation(newStartMS, 0, out aimentationOnStart, out aimentationMS);
								MainLogicEditeur.mTimeLine.ShowAimentationLine(aimentationOnStart, aimentationMS);
								newStartMS = newPosMSAimentation;
							}

							mMediaItem.SetlocalStartMS(newStartMS, true);
                        }
                    }
                    break;

                //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.EndDrag:
                    {
                        Cadre.SetActive(false);
						mDragging = false;

                        // Closes the undo pair opened at BeginDrag with the same action.
                        UndoManager.RecEndState<MediaItem>(mMediaItem, eUndoAction.CropMediaClipByLeft);
					}
					break;

                //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.Enter:
                    {
                        // Shows a grab cursor, loaded from Resources, while the pointer is over
                        // the left handle.
                        Cursor.SetCursor(Resources.Load<Texture2D>("Cursors/icon_videoGrabLeft"), Vector2.zero, CursorMode.Auto);
                    }
                    break;

                //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.Exit:
                    {
                        // A null texture restores the system cursor.
                        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                    }
                    break;
            }
        }

        //------------------------------------------------------------------------------------------------
        void OnEventsCallback_HandRight(GenericEventsController.eEventType type, BaseEventData eventData)
        {
            switch (type)
            {
                //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.BeginDrag:
                    {
						float timeCursorMs			= mLine.ConvertMousePositionToMs();

                        // Mirrors the left handle, but measures the offset against croppedEndMS.
                        // Example: cursor at 9100 ms over an end at 9000 ms gives 100, so a cursor
                        // at 8500 ms sets the end to 8400 ms.
                        mOffsetDragMS = timeCursorMs - mMediaItem.croppedEndMS;
                        Cadre.SetActive(true);
						mDragging = true;

                        UndoManager.RecStartState<MediaItem>(mMediaItem, eUndoAction.CropMediaClipByRight);
                    }
                    break;

                //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.Down:
                    {
						Cadre.SetActive(true);
					}
					break;
                    //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.Up:
					{
						if(mDragging == false)
                        	Cadre.SetActive(false);
					}
                    break;

                //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.Drag:
                    {
                        if (DragManager.mMouseIsOnLine != null)
                        {
							float timeCursorMs			= mLine.ConvertMousePositionToMs();
							// The new end is clamped at 0 the same way as the start on the left
							// handle.
							float newEndMS				= timeCursorMs - mOffsetDragMS;
							if (newEndMS < 0)
								 newEndMS = 0;

							bool applyAimentation = true;
							if (applyAimentation && Input.GetKey(KeyCode.LeftControl))
							{
								bool 	aimentationOnStart;
								float	aimentationMS;
								float newPosMSAimentation = DragManager.ComputeAimentation(newEndMS, 0, out aimentationOnStart, out aimentationMS);

								MainLogicEditeur.mTimeLine.ShowAimentationLine(aimentationOnStart, aimentationMS);
								newEndMS = newPosMSAimentation;
							}
							// Applies the new end with the same call shape as SetlocalStartMS on
							// the left handle.
							mMediaItem.SetlocalEndMS(newEndMS, true);
                        }
                    }
                    break;

                //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.EndDrag:
                    {
                        Cadre.SetActive(false);
						mDragging = false;

                        // Closes the CropMediaClipByRight undo pair opened at BeginDrag.
                        UndoManager.RecEndState<MediaItem>(mMediaItem, eUndoAction.CropMediaClipByRight);
					}
					break;

                //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.Enter:
                    {
                        // Shows a right-grab cursor while the pointer is over the right handle.
                        Cursor.SetCursor(Resources.Load<Texture2D>("Cursors/icon_videoGrabRight"), Vector2.zero, CursorMode.Auto);
                    }
                    break;

                //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.Exit:
                    {
                        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                    }
                    break;
            }
        }

        //------------------------------------------------------------------------------------------------
        void OnEventsCallback_Volume(GenericEventsController.eEventType type, BaseEventData eventData)
        {
            switch (type)
            {
                //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.BeginDrag:
                    {
                        // The volume from before the press, saved by Down, is kept so that EndDrag
                        // can rebuild the before/after pair for undo.
                        mUsingVolume = true;
                    }
                    break;

                case GenericEventsController.eEventType.Down:
                    {
                        // Down fires before BeginDrag. It saves the prior volume, then jumps
                        // straight to the clicked height, using the normalized y within the bar as
                        // the volume.
                        volAtStart = GetVolume();

                        ShowVolumeTooltip(true);
                        Vector2 dragPoint = UITools.ScreenPosition_to_HomogeneCoordInRectangle(Volume, Input.mousePosition);
                        float f = dragPoint.y;
                        SetVolume(f);
                    }
                    break;

                case GenericEventsController.eEventType.Up:
                    {
                        ShowVolumeTooltip(false);

                        // For a click without a drag, the old value is put back only long enough
                        // to record the undo start, then the new value is reapplied and recorded
                        // as the end state.
                        if (!mUsingVolume)
                        {
                            float mokneyVol = GetVolume();
                            SetVolume(volAtStart);
                            UndoManager.RecStartState<MediaItem>(mMediaItem, eUndoAction.Audio_SetVolume);
                            SetVolume(mokneyVol);
                            UndoManager.RecEndState<MediaItem>(mMediaItem, eUndoAction.Audio_SetVolume);
                        }
                    }
                    break;

                //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.Drag:
                    {
                        // Ignored until BeginDrag has set mUsingVolume.
                        if (mUsingVolume)
                        {
                            Vector2 dragPoint = UITools.ScreenPosition_to_HomogeneCoordInRectangle(Volume, Input.mousePosition);
                            float f = dragPoint.y;
                            SetVolume(f);
                        }
                    }
                    break;

                //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.EndDrag:
                    {
                        // Drags are recorded here rather than in Up, because mUsingVolume is still
                        // true when Up runs.
                        mUsingVolume = false;

                        ShowVolumeTooltip(false);

                        // Same swap as in Up: restore volAtStart, record the start state, set the
                        // dragged value, record the end state. Example: 0.8 dragged to 0.3 records
                        // 0.8 then 0.3.
                        float mokneyVol = GetVolume();
                        SetVolume(volAtStart);
                        debug.LogWarning("Sound " + volAtStart + "-->" + mokneyVol);
                        UndoManager.RecStartState<MediaItem>(mMediaItem, eUndoAction.Audio_SetVolume);
                        SetVolume(mokneyVol);
                        UndoManager.RecEndState<MediaItem>(mMediaItem, eUndoAction.Audio_SetVolume);
                    }
                    break;

                //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.Enter:
                    {
                    }
                    break;

                //------------------------------------------------------------------------------------------------
                case GenericEventsController.eEventType.Exit:
                    {
                    }
                    break;
            }
        }

        //------------------------------------------------------------------------------------------------
        public override void UpdateColorUI()
        {
            // Black text on selected clips and white otherwise; then the base class colors
            // Content.
            Text.GetComponent<Text>().color = isSelected ? Color.black : Color.white;

            base.UpdateColorUI();
        }

        //------------------------------------------------------------------------------------------------
        private void SetVolume(float val)
        {
            // The fill receives the raw value, while the item stores it clamped to 0..1. The
            // tooltip rounds to a whole percent; for example, 0.456 becomes 45.6, rounds to 46 and
            // shows "46%".
            Volume.transform.Find("ImageFront").GetComponent<Image>().fillAmount = val;
            mMediaItem.volume = Mathf.Clamp01(val);
            SetVolumeTooltipText(((int)(Mathf.Round(mMediaItem.volume * 100))) + "%");
        }

        //------------------------------------------------------------------------------------------------
        private float GetVolume()
        {
            return mMediaItem.volume;
        }

        //------------------------------------------------------------------------------------------------
        private void ShowVolumeTooltip(bool show)
        {
            VolumeTooltip.SetActive(show);
        }

        //------------------------------------------------------------------------------------------------
        private void SetVolumeTooltipText(string text)
        {
            VolumeTooltip.transform.Find("Text").GetComponent<Text>().text = text;
        }
    }

    //##################################################################################################
    public class PonctualItemBehavior : ClipItemBehavior
	{
		/// <summary>
		/// Assigned in Init; punctual items have no length or volume.
		/// </summary>
		[HideInInspector]
		public PonctualItem mPonctualItem;
	
		public Sprite iconPause;
		public Sprite iconQuizz;
		public Sprite iconSondage;
		public Sprite iconCibles;
		public Sprite iconSaut;
	
		//------------------------------------------------------------------------------------------------
		public void Init(PonctualItem _videoItem)
		{
			// Typed reference, also stored by base.Init as mClipItem.
			mPonctualItem	= _videoItem;
	
			base.Init(mPonctualItem);
		}
	
		//------------------------------------------------------------------------------------------------
		void Update()
		{
			if(mPonctualItem != null)
			{
				// A punctual item is a single instant, so its length and local times are 0 and its
				// end equals its start.
				InfoStartMS			= (int)mPonctualItem.startMS;
				InfoLenMS			= 0;
				InfoEndMS			= InfoStartMS;
				InfoLocalStartMS	= 0;
				InfoLocalLenMS		= 0;
				InfoLocalEndMS		= 0;
			}
		}
	
		//------------------------------------------------------------------------------------------------
		public void UpdateApparenceUI()
		{
			bool isOnScreen;
			// Only the position is set. The marker's width is not changed, because the item has no
			// length.
			float posPix = mLine.PositionMsToPix(mPonctualItem.startMS, out isOnScreen);
			UITools.SetPosition(this.gameObject, posPix, 0);

            // Unlike the media class, this reads mInteraction without a null check, so it must be
            // set before this call.
            SetIconInteraction(mPonctualItem.mInteraction.mType);
			UpdateColorUI();
	
			// Punctual items reference no file, so the hatching is always hidden.
			isCorrupted = false;
			transform.Find("Content/Hachures").gameObject.SetActive(isCorrupted);
	
            // A no-op for this class, since its override below is empty.
            SetCadreSizeForEntireVideo();
		}
	
		//------------------------------------------------------------------------------------------------
		public void SetIconInteraction(eInteractionType it)
		{
			// The icon is shown by default; only the No case hides it.
			transform.Find("Content/Icon").gameObject.SetActive(true);
	
			switch(it)
			{
				case eInteractionType.Pause:		transform.Find("Content/Icon").GetComponent<Image>().sprite = iconPause; break;
				case eInteractionType.Jump:			transform.Find("Content/Icon").GetComponent<Image>().sprite = iconSaut; break;
				case eInteractionType.Quizz:		transform.Find("Content/Icon").GetComponent<Image>().sprite = iconQuizz; break;
				case eInteractionType.Sondage:		transform.Find("Content/Icon").GetComponent<Image>().sprite = iconSondage;break;
				case eInteractionType.Cibles:		transform.Find("Content/Icon").GetComponent<Image>().sprite = iconCibles;	break;
				case eInteractionType.No:			transform.Find("Content/Icon").gameObject.SetActive(false); break;
			}
		}

        //------------------------------------------------------------------------------------------------
        public override void SetCadreSizeForEntireVideo()
        {
        }
    }
}
