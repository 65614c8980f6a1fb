/*
 * Coordinates drag-and-drop on a timeline editor, keeping in static fields which file item,
 * interaction type or clip copy is being dragged and which timeline line the pointer is over. Each
 * drag kind has a begin, drag and end handler. Begin checks the editor mode and stores the dragged
 * thing. Drag converts the mouse to milliseconds, clamps at zero, optionally applies aimentation
 * while Left Shift is held, and moves a flying item on the hovered video line. End clears the
 * state, restores the cursor, adds the item through EventsManagerEditeur when the line accepts it,
 * and offers file items to any hovered LineOfTree. The enter and exit handlers maintain
 * mMouseIsOnLine, which every MouseIsOn check and current line accessor reads, and the drag and
 * end handlers return early unless a begin handler has stored state first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using MimeVex;
using DaldeVio.nsVideoLine;
using UnityEngine.UI;
using DaldeVio.nsFileExplorer;

namespace DaldeVio
{
    /// <summary>
    /// Every member is static, so one drag state is shared by the whole editor: one file item, one
    /// interaction type and one copy source can be held at a time, in three separate fields.
    /// </summary>
    public class DragManager
    {

        /// <summary>
        /// An interaction drag is in progress exactly when this differs from eInteractionType.No.
        /// OnBeginDragInteraction sets it and OnEndDragInteraction resets it to No.
        /// </summary>
        public static eInteractionType mDragingInteractionType;
        /// <summary>
        /// Fallback start time, in milliseconds, for a video file drop when the pointer is not on a
        /// video line. This class only reads it; a negative value such as the initial -1 becomes 0
        /// ms after the clamp in the video handlers.
        /// </summary>
        public static float mFlyingVideoLastGoodPosition = -1f;

        /// <summary>
        /// Set by each OnBeginDragOf*File handler, but only after the mode and Ready checks pass.
        /// It is cleared by the end handlers and by Escape in Process. Its being non-null is what
        /// mDragingFile tests, so a refused begin makes the later drag and end calls return at
        /// once.
        /// </summary>
        public static itemTree mDragingFileItem;            // TheItemTree of the file beeing draging, we use it in VideoLine to check compatibility during drag event
        /// <summary>
        /// This class only reads it: the video file handlers cast it to VideoLine as a fallback
        /// target, and the end handlers and OnEnterVideoLine hide its flying item.
        /// </summary>
        public static ClipLine mFlyingVideoLastGoodLine;    // Last good Line where to drop a draging video file
        /// <summary>
        /// Non-null only between OnBeginDragClipCopy and OnEndDragClipCopy. It drives
        /// mDragingClipCopy and the compatibility checks in the video line enter and exit handlers.
        /// </summary>
        public static ClipItem mDragingClipCopySource;

        /// <summary>
        /// Set by the enter handlers for video, tag and marker lines and cleared by their exit
        /// handlers; the audio line handlers leave it unchanged. All the typed accessors below read
        /// this one field.
        /// </summary>
        public static BaseLine mMouseIsOnLine;                  // null if mouse is not on a VideoLine

        /// <summary>
        /// Derived flags so callers never compare the raw fields directly.
        /// </summary>
        public static bool mDragingInteraction { get { return mDragingInteractionType != eInteractionType.No; } }
        public static bool mDragingFile { get { return mDragingFileItem != null; } }
        public static bool mDragingClipCopy { get { return mDragingClipCopySource != null; } }

        /// <summary>
        /// Each typed accessor returns null unless the hovered line has the matching typeLine, so
        /// the cast is only made on a line of that type. The handlers call currentVideoLine right
        /// after a MouseIsOnVideoLine test for this reason.
        /// </summary>
        public static AudioLine currentAudioLine { get { return MouseIsOnAudioLine() ? (AudioLine)mMouseIsOnLine : null; } }
        public static VideoLine currentVideoLine { get { return MouseIsOnVideoLine() ? (VideoLine)mMouseIsOnLine : null; } }
        public static TagsLine currentTagsLine { get { return MouseIsOnTagLine() ? (TagsLine)mMouseIsOnLine : null; } }
        public static MarkerLine currentMarkerLine { get { return MouseIsOnMarkerLine() ? (MarkerLine)mMouseIsOnLine : null; } }


		// ***********************************************************************

		public static void Init()
		{
		}

		/// <summary>
		/// Cancels a file drag while Escape is held. It clears the dragged item, restores the
		/// default cursor and hides the flying item on a hovered video line. Input.GetKey is true
		/// on every frame the key is down, and once the item is null the drag and end handlers for
		/// files return at once.
		/// </summary>
		static public void Process()
        {  
            if (mDragingFile && Input.GetKey(KeyCode.Escape))
            {
                mDragingFileItem = null;
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                if (MouseIsOnVideoLine())
                {
                    currentVideoLine.ShowFlyingVideoItem(false);
                }
            }
        }

        /// <summary>
        /// Each check tests for null first, so with no hovered line all four return false and the
        /// typed accessors return null.
        /// </summary>
        public static bool MouseIsOnVideoLine() { return (mMouseIsOnLine != null) && (mMouseIsOnLine.typeLine == eLineType.Video); }
        public static bool MouseIsOnAudioLine() { return (mMouseIsOnLine != null) && (mMouseIsOnLine.typeLine == eLineType.Audio); }
        public static bool MouseIsOnTagLine() { return (mMouseIsOnLine != null) && (mMouseIsOnLine.typeLine == eLineType.Tag); }
        public static bool MouseIsOnMarkerLine() { return (mMouseIsOnLine != null) && (mMouseIsOnLine.typeLine == eLineType.Marker); }

		// ***********************************************************************
		#region Video file

		public static void OnBeginDragOfVideoFile(itemTree item)
        {
            // Drags only start in Editor mode and for items in the Ready state; otherwise nothing
            // is stored and the rest of the gesture is ignored.
            if (MainLogicBase.GetMode() != MainLogicBase.eMode.Editor) return;
            if (item.GetState() != itemTree.eState.Ready) return;

            // A zero hotspot puts the cursor image's top-left corner at the pointer; passing null
            // later restores the system cursor.
            Cursor.SetCursor(Resources.Load<Texture2D>("Cursors/icon_video2"), Vector2.zero, CursorMode.Auto);
            mDragingFileItem = item;
        }
        /// <summary>
        /// Ends a video file drag. It drops onto the hovered video line or, failing that, the last
        /// good line and position, after clamping and optional aimentation, and only if the line
        /// accepts the start and duration. It then passes the item to every hovered LineOfTree.
        /// </summary>
        public static void OnEndDragOfVideoFile(itemTree item, PointerEventData eventData)
        {
            if (!mDragingFile)
                return;

            // We can't drop a virtual item
            if (item.videoDurationMs <= 0)
            {
                // Cleanup is done here because this early return skips the shared reset below.
                mDragingFileItem = null;
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                return;
            }
            
            if (mDragingFile && MouseIsOnVideoLine())
            {
                Debug.LogWarning("Drop d'un fichier video ici !!!!!!");
            }

            // The drag state is cleared before placement, so later code in this method must use
            // the item parameter, not mDragingFileItem.
            mDragingFileItem = null;
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);

            // Dropped must be done in MouseIsOnVideoLine line if ok 
            // or last good line (from draging) if not.
            VideoLine vLinedropped = MouseIsOnVideoLine() ? currentVideoLine : (VideoLine)mFlyingVideoLastGoodLine;
            // The time comes from the same line choice as vLinedropped. For example, with the
            // pointer off all lines and mFlyingVideoLastGoodPosition still -1, pMS becomes 0 after
            // the clamp.
            float pMS = MouseIsOnVideoLine() ? currentVideoLine.ConvertMousePositionToMs() : mFlyingVideoLastGoodPosition;
            if (pMS < 0) pMS = 0;

            const bool enableAimentation = true;
            // This aimentation block recurs in every drag and end handler, so the flying item and
            // the final drop get the same adjusted time. The line shown by ShowAimentationLine
            // reflects the latest call only.
            if (enableAimentation && Input.GetKey(KeyCode.LeftShift))
            {
                bool aimented;
                float aimentedPos;
                // Passing the item duration lets ComputeAimentation consider the whole clip span,
                // not just its start.
                float newPos = ComputeAimentation(pMS, item.videoDurationMs, out aimented, out aimentedPos);
                MainLogicEditeur.mTimeLine.ShowAimentationLine(aimented, aimentedPos);
                pMS = newPos;
            }

            // Null when the pointer is off video lines and no last good line is set; then nothing
            // is placed, but the LineOfTree loop still runs.
            if (vLinedropped != null)
            {
                vLinedropped.ShowFlyingVideoItem(false);

                // The mode is checked again at drop time, and placement needs both the start time
                // and the duration to fit on the line.
                if (MainLogicBase.GetMode() == MainLogicBase.eMode.Editor && vLinedropped.FlyingVideoItemCanBePlacedAtGivenPosition(pMS, item.videoDurationMs))
                {
                    EventsManagerEditeur.OnAddByDrag_FileItem(vLinedropped, pMS, item);
                }
            }

            // PointerEventData.hovered lists the GameObjects under the pointer. Every one with a
            // LineOfTree component receives OnMoveFileOnFolder, whether or not a timeline drop
            // happened above.
            foreach (var o in eventData.hovered)
            {
                LineOfTree lot = o.GetComponent<LineOfTree>();
                if (lot != null)
                {
                    lot.OnMoveFileOnFolder(item);
                    Debug.LogWarning(o.name);
                }
            }
        }
		/// <summary>
		/// Updates the flying item while a video file is dragged. Off a video line it keeps using
		/// the last good line and position rather than hiding anything, so the flying item stays
		/// where it last fit.
		/// </summary>
		public static void OnDragOfVideoFile(itemTree item)
        {
            if (!mDragingFile)
                return;
            // We can't drop a virtual item
            if (item.videoDurationMs <= 0)
                return;

            // Same line and time choice as the end handler, so the drop lands where the flying
            // item was last shown.
            VideoLine vLineDrag = MouseIsOnVideoLine() ? currentVideoLine : (VideoLine)mFlyingVideoLastGoodLine;
            float pMS = MouseIsOnVideoLine() ? currentVideoLine.ConvertMousePositionToMs() : mFlyingVideoLastGoodPosition;
            if (pMS < 0) pMS = 0;

            const bool enableAimentation = true;
            if (enableAimentation && Input.GetKey(KeyCode.LeftShift))
            {
                bool isAimented;
                float aimentedPos;
                float newPos = ComputeAimentation(pMS, item.videoDurationMs, out isAimented, out aimentedPos);
                MainLogicEditeur.mTimeLine.ShowAimentationLine(isAimented, aimentedPos);
                pMS = newPos;
            }

            if (vLineDrag != null)
            {
                // The line receives name, start and duration to draw the flying item.
                vLineDrag.SetFlyingVideoItem(item.name, pMS, item.videoDurationMs); 
            }
        }
        #endregion
        #region Audio file

        /// <summary>
        /// Same start rules and cursor as a video file drag.
        /// </summary>
        public static void OnBeginDragOfAudioFile(itemTree item)
        {
            if (MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
                return;

            if (item.GetState() != itemTree.eState.Ready)
                return;


            Cursor.SetCursor(Resources.Load<Texture2D>("Cursors/icon_video2"), Vector2.zero, CursorMode.Auto);
            mDragingFileItem = item;
        }
        /// <summary>
        /// Ends an audio file drag. Only a hovered video line is considered, with no last good line
        /// fallback, and the drop depends on the line's FlyingVideoItemIsDropPossibleState rather
        /// than a test of pMS and duration.
        /// </summary>
        public static void OnEndDragOfAudioFile(itemTree item, PointerEventData eventData)
        {
            if (!mDragingFile)
                return;

            if (mDragingFile && MouseIsOnVideoLine())
            {
                Debug.LogWarning("Drop d'un fichier audio ici !!!!!!");
            }

            mDragingFileItem = null;
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            if (MouseIsOnVideoLine())
            {
                // The flying item is hidden before the time is read; the drop decision is then
                // asked of the line.
                currentVideoLine.ShowFlyingVideoItem(false);
                float pMS = currentVideoLine.ConvertMousePositionToMs();
                if (pMS < 0) pMS = 0;

                const bool enableAimentation = true;
                if (enableAimentation && Input.GetKey(KeyCode.LeftShift))
                {
                    bool aimented;
                    float aimentedPos;
                    float newPos = ComputeAimentation(pMS, item.videoDurationMs, out aimented, out aimentedPos);
                    MainLogicEditeur.mTimeLine.ShowAimentationLine(aimented, aimentedPos);
                    pMS = newPos;
                }

                if (currentVideoLine.FlyingVideoItemIsDropPossibleState())
                {
                    EventsManagerEditeur.OnAddByDrag_FileItem(currentVideoLine, pMS, item);
                }
            }

            
            foreach (var o in eventData.hovered)
            {
                LineOfTree lot = o.GetComponent<LineOfTree>();
                if (lot != null)
                {
                    lot.OnMoveFileOnFolder(item);
                    Debug.LogWarning(o.name);
                }
            }
        }
		/// <summary>
		/// Moves the flying item on a hovered video line; anywhere else it hides flying items on
		/// every video line through the timeline.
		/// </summary>
		public static void OnDragOfAudioFile(itemTree item)
        {
            if (!mDragingFile)
                return;
            
            if (mDragingFile && MouseIsOnVideoLine())
            {
                float pMS = currentVideoLine.ConvertMousePositionToMs();
                if (pMS < 0) pMS = 0;

                const bool enableAimentation = true;
                if (enableAimentation && Input.GetKey(KeyCode.LeftShift))
                {
                    bool isAimented;
                    float aimentedPos;
                    float newPos = ComputeAimentation(pMS, item.videoDurationMs, out isAimented, out aimentedPos);
                    MainLogicEditeur.mTimeLine.ShowAimentationLine(isAimented, aimentedPos);
                    pMS = newPos;
                }

                currentVideoLine.SetFlyingVideoItem(item.name, pMS, item.videoDurationMs);
            }
            else
            {
                // This is the path taken when the pointer is off video lines, so no flying item is
                // left behind.
                MainLogicEditeur.mTimeLine.HideFlyingVideoItemInAllVideoLine();
            }
        }

        #endregion
        #region TEXT file

        /// <summary>
        /// Same start rules and cursor as the other file kinds.
        /// </summary>
        public static void OnBeginDragOfTextZoneFile(itemTree item)
        {
            if (MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
                return;

            if (item.GetState() != itemTree.eState.Ready)
                return;

            Cursor.SetCursor(Resources.Load<Texture2D>("Cursors/icon_video2"), Vector2.zero, CursorMode.Auto);
            mDragingFileItem = item;
        }
		/// <summary>
		/// Ends a text zone drag. Unlike the video and audio end handlers, mDragingFileItem is
		/// cleared only after placement, so the inner mDragingFile test still sees the drag.
		/// </summary>
		public static void OnEndDragOfTextZoneFile(itemTree item, PointerEventData eventData)
        {
            if (!mDragingFile)
                return;

            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            if (MouseIsOnVideoLine())
            {
                float pMS = currentVideoLine.ConvertMousePositionToMs();
                if (pMS < 0) pMS = 0;

                if (mDragingFile)
                {
                    const bool enableAimentation = true;
                    if (enableAimentation && Input.GetKey(KeyCode.LeftShift))
                    {
                        bool isAimented;
                        float aimentedPos;
                        float newPos = ComputeAimentation(pMS, item.videoDurationMs, out isAimented, out aimentedPos);
                        MainLogicEditeur.mTimeLine.ShowAimentationLine(isAimented, aimentedPos);
                        pMS = newPos;
                    }

                    Debug.LogWarning("Drop d'un Text ici !!!!!!");
                    if (currentVideoLine.FlyingVideoItemIsDropPossibleState())
                    {
                        EventsManagerEditeur.OnAddByDrag_FileItem(currentVideoLine, pMS,item);
                    }
                }
                currentVideoLine.ShowFlyingVideoItem(false);
            }

            // Also hides the flying item on the last good line, which matters when the drop ends
            // away from a video line.
            if (mFlyingVideoLastGoodLine != null)
                mFlyingVideoLastGoodLine.ShowFlyingVideoItem(false);
            mDragingFileItem = null;

            foreach (var o in eventData.hovered)
            {
                LineOfTree lot = o.GetComponent<LineOfTree>();
                if (lot != null)
                {
                    lot.OnMoveFileOnFolder(item);
                    Debug.LogWarning(o.name);
                }
            }
        }
		/// <summary>
		/// Same update rule as the audio drag: move on a video line, otherwise hide on all video
		/// lines.
		/// </summary>
		public static void OnDragOfTextZoneFile(itemTree item)
        {
            if (!mDragingFile)
                return;

            if (mDragingFile && MouseIsOnVideoLine())
            {
                float pMS = currentVideoLine.ConvertMousePositionToMs();
                if (pMS < 0) pMS = 0;

                const bool enableAimentation = true;
                if (enableAimentation && Input.GetKey(KeyCode.LeftShift))
                {
                    bool isAimented;
                    float aimentedPos;
                    float newPos = ComputeAimentation(pMS, item.videoDurationMs, out isAimented, out aimentedPos);
                    MainLogicEditeur.mTimeLine.ShowAimentationLine(isAimented, aimentedPos);
                    pMS = newPos;
                }

                currentVideoLine.SetFlyingVideoItem(item.name, pMS, item.videoDurationMs);
            }
            else
            {
                MainLogicEditeur.mTimeLine.HideFlyingVideoItemInAllVideoLine();
            }
        }
        #endregion
        #region Shape file

        /// <summary>
        /// Same start rules and cursor as the other file kinds.
        /// </summary>
        public static void OnBeginDragOfShapeFile(itemTree item)
        {
            if (MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
                return;

            if (item.GetState() != itemTree.eState.Ready)
                return;

            Cursor.SetCursor(Resources.Load<Texture2D>("Cursors/icon_video2"), Vector2.zero, CursorMode.Auto);
            mDragingFileItem = item;
        }
		/// <summary>
		/// Shape drops follow the text zone flow: clamp, optional aimentation,
		/// FlyingVideoItemIsDropPossibleState check, then hide flying items and clear the item.
		/// </summary>
		public static void OnEndDragOfShapeFile(itemTree item, PointerEventData eventData)
        {
            if (!mDragingFile)
                return;

            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            if (MouseIsOnVideoLine())
            {
                float pMS = currentVideoLine.ConvertMousePositionToMs();
                if (mDragingFile)
                {
                    if (pMS < 0) pMS = 0;

                    const bool enableAimentation = true;
                    if (enableAimentation && Input.GetKey(KeyCode.LeftShift))
                    {
                        bool isAimented;
                        float aimentedPos;
                        float newPos = ComputeAimentation(pMS, item.videoDurationMs, out isAimented, out aimentedPos);
                        MainLogicEditeur.mTimeLine.ShowAimentationLine(isAimented, aimentedPos);
                        pMS = newPos;
                    }

                    Debug.LogWarning("Drop d'un Shape ici !!!!!!");
                    if (currentVideoLine.FlyingVideoItemIsDropPossibleState())
                    {
                        EventsManagerEditeur.OnAddByDrag_FileItem(currentVideoLine, pMS,item);
                    }
                }
                currentVideoLine.ShowFlyingVideoItem(false);
            }

            if (mFlyingVideoLastGoodLine != null)
                mFlyingVideoLastGoodLine.ShowFlyingVideoItem(false);
            mDragingFileItem = null;

            foreach (var o in eventData.hovered)
            {
                LineOfTree lot = o.GetComponent<LineOfTree>();
                if (lot != null)
                {
                    lot.OnMoveFileOnFolder(item);
                    Debug.LogWarning(o.name);
                }
            }
        }
		/// <summary>
		/// Same update rule as the other non-video file drags.
		/// </summary>
		public static void OnDragOfShapeFile(itemTree item)
        {
            if (!mDragingFile)
                return;
            if (mDragingFile && MouseIsOnVideoLine())
            {
                float pMS = currentVideoLine.ConvertMousePositionToMs();
                if (pMS < 0) pMS = 0;

                const bool enableAimentation = true;
                if (enableAimentation && Input.GetKey(KeyCode.LeftShift))
                {
                    bool isAimented;
                    float aimentedPos;
                    float newPos = ComputeAimentation(pMS, item.videoDurationMs, out isAimented, out aimentedPos);
                    MainLogicEditeur.mTimeLine.ShowAimentationLine(isAimented, aimentedPos);
                    pMS = newPos;
                }

                currentVideoLine.SetFlyingVideoItem(item.name, pMS, item.videoDurationMs);

            }
            else
            {
                MainLogicEditeur.mTimeLine.HideFlyingVideoItemInAllVideoLine();
            }
        }

        #endregion
        #region Button file

        /// <summary>
        /// Same start rules and cursor as the other file kinds.
        /// </summary>
        public static void OnBeginDragOfButtonFile(itemTree item)
        {
            if (MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
                return;

            if (item.GetState() != itemTree.eState.Ready)
                return;

            Cursor.SetCursor(Resources.Load<Texture2D>("Cursors/icon_video2"), Vector2.zero, CursorMode.Auto);
            mDragingFileItem = item;
        }
		/// <summary>
		/// Button drops follow the text zone flow, ending with the LineOfTree loop.
		/// </summary>
		public static void OnEndDragOfButtonFile(itemTree item, PointerEventData eventData)
        {
            if (!mDragingFile)
                return;

            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            if (MouseIsOnVideoLine())
            {
                float pMS = currentVideoLine.ConvertMousePositionToMs();
                if (mDragingFile)
                {
                    if (pMS < 0) pMS = 0;

                    const bool enableAimentation = true;
                    if (enableAimentation && Input.GetKey(KeyCode.LeftShift))
                    {
                        bool isAimented;
                        float aimentedPos;
                        float newPos = ComputeAimentation(pMS, item.videoDurationMs, out isAimented, out aimentedPos);
                        MainLogicEditeur.mTimeLine.ShowAimentationLine(isAimented, aimentedPos);
                        pMS = newPos;
                    }

                    Debug.LogWarning("Drop d'un Button ici !!!!!!");
                    if (currentVideoLine.FlyingVideoItemIsDropPossibleState())
                    {
                        EventsManagerEditeur.OnAddByDrag_FileItem(currentVideoLine, pMS,item);
                    }
                }
                currentVideoLine.ShowFlyingVideoItem(false);
            }

            if (mFlyingVideoLastGoodLine != null)
                mFlyingVideoLastGoodLine.ShowFlyingVideoItem(false);
            mDragingFileItem = null;

            foreach (var o in eventData.hovered)
            {
                LineOfTree lot = o.GetComponent<LineOfTree>();
                if (lot != null)
                {
                    lot.OnMoveFileOnFolder(item);
                    Debug.LogWarning(o.name);
                }
            }
        }
		/// <summary>
		/// Same update rule as the other non-video file drags.
		/// </summary>
		public static void OnDragOfButtonFile(itemTree item)
        {
            if (!mDragingFile)
                return;

            if (mDragingFile && MouseIsOnVideoLine())
            {
                float pMS = currentVideoLine.ConvertMousePositionToMs();
                if (pMS < 0) pMS = 0;

                const bool enableAimentation = true;
                if (enableAimentation && Input.GetKey(KeyCode.LeftShift))
                {
                    bool isAimented;
                    float aimentedPos;
                    float newPos = ComputeAimentation(pMS, item.videoDurationMs, out isAimented, out aimentedPos);
                    MainLogicEditeur.mTimeLine.ShowAimentationLine(isAimented, aimentedPos);
                    pMS = newPos;
                }

                currentVideoLine.SetFlyingVideoItem(item.name, pMS, item.videoDurationMs);
            }
            else
            {
                MainLogicEditeur.mTimeLine.HideFlyingVideoItemInAllVideoLine();
            }
        }

        #endregion
        #region Interaction
        /// <summary>
        /// Interactions are not file items, so only the mode is checked. Passing
        /// eInteractionType.No leaves mDragingInteraction false and the drag ignored.
        /// </summary>
        public static void OnBeginDragInteraction(eInteractionType interaction)
        {
            if (MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
                return;

            Cursor.SetCursor(Resources.Load<Texture2D>("Cursors/icon_video2"), Vector2.zero, CursorMode.Auto);
            mDragingInteractionType = interaction;
        }
        /// <summary>
        /// Ends an interaction drag. On a hovered video line it clamps the time, optionally applies
        /// aimentation, and adds a clip of the dragged type if
        /// FlyingInteractionCanBePlacedAtGivenPosition accepts the time. The type is reset to No in
        /// every case that gets past the first guard.
        /// </summary>
        public static void OnEndDragInteraction(eInteractionType interaction, PointerEventData eventData)
        {
            if (!mDragingInteraction)
                return;

            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            if (MouseIsOnVideoLine())
            {
                float pMS = currentVideoLine.ConvertMousePositionToMs();
                if (mDragingInteraction)
                {
                    if (pMS < 0) pMS = 0;

                    const bool enableAimentation = true;
                    if (enableAimentation && Input.GetKey(KeyCode.LeftShift))
                    {
                        bool isAimented;
                        float aimentedPos;
                        // Duration 0 makes the span p to p + 0, so only the start point is used
                        // for aimentation.
                        float newPos = ComputeAimentation(pMS, 0, out isAimented, out aimentedPos);
                        MainLogicEditeur.mTimeLine.ShowAimentationLine(isAimented, aimentedPos);
                        pMS = newPos;
                    }

                    if (currentVideoLine.FlyingInteractionCanBePlacedAtGivenPosition(pMS))
                    {
                        EventsManagerEditeur.OnAddByDrag_PauseQuizzJumpCibles(currentVideoLine, pMS, interaction);
                    }
                }
            }

            // The interaction flying item is hidden on the last good line, not the hovered one.
            if (mFlyingVideoLastGoodLine != null)
                mFlyingVideoLastGoodLine.ShowFlyingInteraction(false);

            mDragingInteractionType = eInteractionType.No;
        }
		/// <summary>
		/// Each frame on a video line it sets the type, then the time, then makes the flying
		/// interaction visible; off video lines it hides flying items on every video line.
		/// </summary>
		public static void OnDragInteraction(eInteractionType interaction)
        {
            if (!mDragingInteraction)
                return;

            if (mDragingInteraction && MouseIsOnVideoLine())
            {
                float pMS = currentVideoLine.ConvertMousePositionToMs();
                if (pMS < 0) pMS = 0;

                const bool enableAimentation = true;
                if (enableAimentation && Input.GetKey(KeyCode.LeftShift))
                {
                    bool isAimented;
                    float aimentedPos;
                    float newPos = ComputeAimentation(pMS, 0, out isAimented, out aimentedPos);
                    MainLogicEditeur.mTimeLine.ShowAimentationLine(isAimented, aimentedPos);
                    pMS = newPos;
                }

                // The type is set before the position and the visibility, so the line can update
                // the flying interaction with both in place.
                currentVideoLine.SetFlyingInteractionType(interaction);
                currentVideoLine.SetFlyingInteraction(pMS);
                currentVideoLine.ShowFlyingInteraction(true);
            }
            else
            {
                MainLogicEditeur.mTimeLine.HideFlyingVideoItemInAllVideoLine();
            }
        }
        #endregion
        #region image file

        /// <summary>
        /// Same start rules and cursor as the other file kinds.
        /// </summary>
        public static void OnBeginDragOfImageFile(itemTree item)
        {
            if (MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
                return;

            if (item.GetState() != itemTree.eState.Ready)
                return;

            Cursor.SetCursor(Resources.Load<Texture2D>("Cursors/icon_video2"), Vector2.zero, CursorMode.Auto);
            mDragingFileItem = item;
        }
		/// <summary>
		/// Image drops follow the audio flow: the item is cleared first, then only a hovered video
		/// line is used, with FlyingVideoItemIsDropPossibleState deciding the drop.
		/// </summary>
		public static void OnEndDragOfImageFile(itemTree item, PointerEventData eventData)
        {
            if (!mDragingFile)
                return;

            if (mDragingFile && MouseIsOnVideoLine())
            {
                Debug.LogWarning("Drop d'une image ici !!!!!!");
            }

            mDragingFileItem = null;
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            if (MouseIsOnVideoLine())
            {
                currentVideoLine.ShowFlyingVideoItem(false);
                float pMS = currentVideoLine.ConvertMousePositionToMs();
                if (pMS < 0) pMS = 0;

                const bool enableAimentation = true;
                if (enableAimentation && Input.GetKey(KeyCode.LeftShift))
                {
                    bool aimented;
                    float aimentedPos;
                    float newPos = ComputeAimentation(pMS, item.videoDurationMs, out aimented, out aimentedPos);
                    MainLogicEditeur.mTimeLine.ShowAimentationLine(aimented, aimentedPos);
                    pMS = newPos;
                }

                if (currentVideoLine.FlyingVideoItemIsDropPossibleState())
                {
                    EventsManagerEditeur.OnAddByDrag_FileItem(currentVideoLine, pMS, item);
                }
            }

            foreach (var o in eventData.hovered)
            {
                LineOfTree lot = o.GetComponent<LineOfTree>();
                if (lot != null)
                {
                    lot.OnMoveFileOnFolder(item);
                    Debug.LogWarning(o.name);
                }
            }

        }
		/// <summary>
		/// Same update rule as the other non-video file drags.
		/// </summary>
		public static void OnDragOfImageFile(itemTree item)
        {
            if (!mDragingFile)
                return;

            if (mDragingFile && MouseIsOnVideoLine())
            {
                float pMS = currentVideoLine.ConvertMousePositionToMs();
                if (pMS < 0) pMS = 0;

                const bool enableAimentation = true;
                if (enableAimentation && Input.GetKey(KeyCode.LeftShift))
                {
                    bool isAimented;
                    float aimentedPos;
                    float newPos = ComputeAimentation(pMS, item.videoDurationMs, out isAimented, out aimentedPos);
                    MainLogicEditeur.mTimeLine.ShowAimentationLine(isAimented, aimentedPos);
                    pMS = newPos;
                }

                currentVideoLine.SetFlyingVideoItem(item.name, pMS, item.videoDurationMs);
            }
            else
            {
                MainLogicEditeur.mTimeLine.HideFlyingVideoItemInAllVideoLine();
            }

        }

        #endregion

        /// <summary>
        /// Returns the start time after aimentation. AimentationTools gets the span p to p +
        /// clipDuration, p as the reference and the pixel threshold from Settings. For example, p
        /// 1000 with duration 4000 passes 1000 to 5000. On success p becomes refPosMs and aimented
        /// is true; otherwise p comes back unchanged with aimented false. aimentedPos is whatever
        /// the tools wrote to it.
        /// </summary>
        public static float ComputeAimentation(float p, float clipDuration, out bool aimented, out float aimentedPos)
        {
            aimented = false;

            float refPosMs;
            if (AimentationTools.AimentationOfClip(p, p + clipDuration, p, Settings.VideoLineAimentationPixelsLen, out refPosMs, out aimentedPos, null))
            {
                p = refPosMs;
                aimented = true;
            }

            return p;
        }

        #region Unknown file

        /// <summary>
        /// Unknown files get a different cursor and never reach the timeline: their end handler
        /// only clears state and offers the item to hovered LineOfTree objects.
        /// </summary>
        public static void OnBeginDragOfUnknowFile(itemTree item)
        {
            if (MainLogicBase.GetMode() != MainLogicBase.eMode.Editor)
                return;

            if (item.GetState() != itemTree.eState.Ready)
                return;

            Cursor.SetCursor(Resources.Load<Texture2D>("Cursors/icon_files"), Vector2.zero, CursorMode.Auto);
            mDragingFileItem = item;
        }
        public static void OnEndDragOfUnknowFile(itemTree item, PointerEventData eventData)
        {
            if (!mDragingFile)
                return;

            mDragingFileItem = null;

            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);

            foreach (var o in eventData.hovered)
            {
                LineOfTree lot = o.GetComponent<LineOfTree>();
                if (lot != null)
                {
                    lot.OnMoveFileOnFolder(item);
                    Debug.LogWarning(o.name);
                }
            }
        }
        /// <summary>
        /// No flying item exists for unknown files, so nothing is updated during the drag.
        /// </summary>
        public static void OnDragOfUnknowFile(itemTree item)
        {
            if (!mDragingFile)
                return;
        }

        #endregion
        // *** DRAG CLIP ***

        public static void OnBeginDragClip(ClipItem clip, float posMs)
        {
            // Records where inside the clip it was grabbed. For example, posMs 2500 on a clip
            // starting at 2000 gives 500, so the clip keeps that distance from the mouse. The
            // starting line is saved so the end handler can move the clip back.
            clip.offsetDragMS = posMs - clip.startMS;
            clip.baseLineAtDragStart = clip.baseLine;
        }
        /// <summary>
        /// Ends a clip move. Each dragged item is recomputed from the mouse and its offset, then
        /// reverted to its position before the drag if any item could not be placed during the
        /// drag. The final states are recorded for undo.
        /// </summary>
        public static void OnEndDragClip(ClipItem clip)
        {
           
            // Read from the clip's current line, which OnDragClip may have changed during the
            // drag.
            float posMs = clip.baseLine.ConvertMousePositionToMs();
            
            foreach (BaseItem bi in clip.allItemToDrag)
            {
                // Each item subtracts its own offsetDragMS from the shared mouse time.
                float targetMs = posMs - bi.offsetDragMS;
                // PositionneDuringDrag returns the adjusted time, which replaces the raw target; only the
                // master snaps, as during the drag.
                targetMs = clip.PositionneDuringDrag(bi, targetMs, (object)bi == (object)clip);
                
                // OnDragClip resets this count to 0 each frame before positioning. Any non-zero
                // value makes every item, not only the failing one, go back to positionBeforeDrag.
                if (clip.mNumerOfClipThatCanNotBePlacedDuringDrag > 0)
                {
                    targetMs = bi.positionBeforeDrag;

                    // Only the master, dragged alone, can have changed line.
                    if ((object)bi == (object)clip && clip.baseLine != clip.baseLineAtDragStart)
                        clip.ReplaceClipInOtherline(clip, clip.baseLineAtDragStart);
                }

                // Applied to every item, and the drop color is reset, so no item stays marked as
                // not droppable.
                bi.SetPosition(targetMs);
                bi.SetDropPossibleColor(true);
            }

            // Undo
            UndoManager.RecEndState(clip.allItemToDrag, eUndoAction.DragPonctualClip);
        }
        /// <summary>
        /// Moves a dragged clip each frame. Only the listed item types, and only over a video line,
        /// may move; everything else leaves the clips where they are.
        /// </summary>
        public static void OnDragClip(ClipItem clip)
        {
            // At the same time, check if we are on a compatible peudo diablo line
            bool itemIsCompatibleWithStream = false;
            // Types not listed fall through with the flag false, so they never move or change
            // line.
            switch (clip.itemType)
            {
                case eLineItemType.Video:
                case eLineItemType.Audio:
                case eLineItemType.Image:
                case eLineItemType.TextZone:
                case eLineItemType.Shape:
                case eLineItemType.Bouton:
                case eLineItemType.PonctualPause:
                case eLineItemType.PonctualSaut:
                case eLineItemType.PonctualQuizz:
                case eLineItemType.PonctualSondage:
                case eLineItemType.PonctualCible:
                    if (MouseIsOnVideoLine())
                        itemIsCompatibleWithStream = true;
                    break;
            }

            if (itemIsCompatibleWithStream)
            {
                // Same line: the master goes to the mouse time minus its grab offset with
                // aimentation on. Each other item then goes to the master's resulting position
                // plus its offset from the master. For example, mouse 3200 and offset 500 put the
                // master at 2700, and a follower 1000 ms after it at 3700.
                if (mMouseIsOnLine == clip.baseLine)    // Drag in the same stream
                {
                    float targetMs = clip.baseLine.ConvertMousePositionToMs();
                    MainLogicEditeur.SetDebugText("Good  " + targetMs);
                    // Reset before positioning so the count covers this frame only; OnEndDragClip
                    // reads it.
                    clip.mNumerOfClipThatCanNotBePlacedDuringDrag = 0;
                    float posMs = targetMs - clip.offsetDragMS;
                    clip.PositionneDuringDrag(clip, posMs, true);
                    foreach (BaseItem bi in clip.allItemToDrag)
                    {
                        if ((object)bi != (object)clip)
                        {
                            // Read after the master has been placed, so followers track its
                            // adjusted position, not the raw mouse time.
                            posMs = clip.GetPosition(false) + bi.offsetByMasterSelectedBeforeDrag;
                            clip.PositionneDuringDrag(bi, posMs, false);
                        }
                    }

                }
                else  // Change stream
                if (clip.allItemToDrag.Count == 1)  // If there are more than 1 selected clips in the group, don't allow changing stream.
                {
                    // Only a single dragged clip may change line; with a group on another line
                    // nothing moves this frame.
                    Debug.Log("Changement de line de " + clip.baseLine.name + " --> " + mMouseIsOnLine.name);
                    clip.ReplaceClipInOtherline(clip, mMouseIsOnLine);
                }
            }
        }

        // ***** COPY ****
        public static void OnBeginDragClipCopy(ClipItem srcClip)
        {
            // Shows the flying item that matches the source clip type on the hovered video line: a
            // video item for media clips, an interaction for ponctual clips.
            mDragingClipCopySource = srcClip;
            switch (srcClip.mClipType)
            {
                case ClipItem.eClipType.MediaClip:
                    currentVideoLine.ShowFlyingVideoItem(true);
                    break;
                case ClipItem.eClipType.PonctualClip:
                    currentVideoLine.ShowFlyingInteraction(true);
                    break;
            }
        }
        /// <summary>
        /// Ends a clip copy. On a hovered video line it creates a new clip at the mouse time, with
        /// no clamp or aimentation, copies kind-specific parameters, then copies or adds the source
        /// interaction.
        /// </summary>
        public static void OnEndDragClipCopy(ClipItem srcClip)
        {
            if (mDragingClipCopy && MouseIsOnVideoLine())
            {
                Debug.LogWarning("Copy d'un clip ici !!!!!!");
            }
            // Cleared before the copy is made; the srcClip parameter carries the source from here
            // on.
            mDragingClipCopySource = null;
            if (MouseIsOnVideoLine())
            {
                // Holds whichever clip the branches below create, so the interaction copy after
                // them applies to any kind.
                ClipItem copiedClip = null;

                currentVideoLine.ShowFlyingVideoItem(false);
                float pMS = currentVideoLine.ConvertMousePositionToMs();

                // Text zones, shapes and buttons are created like media clips, then get their own
                // parameters copied from the source; buttons reuse the text zone copy.
                if (srcClip.itemType == eLineItemType.TextZone)
                {
                    Debug.LogWarning("Copy d'un Text ici !!!!!!");
                    TextItem textItem = (TextItem)MainLogicEditeur.mTimeLine.AddVideoInTimeline(currentVideoLine, pMS, (MediaItem)srcClip);
                    TextZoneClipManager.CopyTextZoneParamToAnother(((TextItem)srcClip).textZone, textItem.textZone);
                    copiedClip = textItem;
                }
                else
                if (srcClip.itemType == eLineItemType.Shape)
                {
                    Debug.LogWarning("Copy d'un Shape ici !!!!!!");
                    ShapeItem textItem = (ShapeItem)MainLogicEditeur.mTimeLine.AddVideoInTimeline(currentVideoLine, pMS, (MediaItem)srcClip);
                    ShapeManager.CopyShapeParamToAnother(((ShapeItem)srcClip).shape, textItem.shape);
                    copiedClip = textItem;
                }
                else
                if (srcClip.itemType == eLineItemType.Bouton)
                {
                    Debug.LogWarning("Copy d'un Bouton ici !!!!!!");
                    ButtonItem textItem = (ButtonItem)MainLogicEditeur.mTimeLine.AddVideoInTimeline(currentVideoLine, pMS, (MediaItem)srcClip);
                    TextZoneClipManager.CopyTextZoneParamToAnother(((ButtonItem)srcClip).textZone, textItem.textZone);
                    copiedClip = textItem;
                }
                else
                {
                    // Remaining clips are created by clip type: media clips from the source media
                    // item, ponctual clips from the source interaction type.
                    switch (srcClip.mClipType)
                    {
                        case ClipItem.eClipType.MediaClip:
                            copiedClip = (ClipItem)MainLogicEditeur.mTimeLine.AddVideoInTimeline(currentVideoLine, pMS, (MediaItem)srcClip);
                            currentVideoLine.ShowFlyingVideoItem(false);
                            break;
                        case ClipItem.eClipType.PonctualClip:
                            PonctualItem ponctSrcClip = (PonctualItem)srcClip;
                            // Only the interaction type is passed here; the interaction's other
                            // settings are copied after the branches.
                            copiedClip = (ClipItem)MainLogicEditeur.mTimeLine.AddPonctualClipInTimeline(currentVideoLine, pMS, ponctSrcClip.mInteraction.mType);
                            currentVideoLine.ShowFlyingInteraction(false);
                            break;
                    }

                }


                //Copy other param; a stand-alone marker's constructor has made its interaction already
                if(srcClip.mInteraction!=null && copiedClip.mInteraction!=null)
                    copiedClip.mInteraction.CopyFromSource(srcClip.mInteraction);
                else if(srcClip.mInteraction!=null)
                    InteractionsManager.AddInteraction(srcClip.mInteraction, copiedClip);
            }

        }
        /// <summary>
        /// Moves the copy's flying item with the mouse, using the source clip's localLenMS as its
        /// length. No clamp or aimentation is applied.
        /// </summary>
        public static void OnDragClipCopy(ClipItem srcClip)
        {
            if (mDragingClipCopy && MouseIsOnVideoLine())
            {
                float pMS = currentVideoLine.ConvertMousePositionToMs();
                switch (srcClip.mClipType)
                {
                    case ClipItem.eClipType.MediaClip:
                        currentVideoLine.SetFlyingVideoItem(((MediaItem)srcClip).item.name, pMS, srcClip.localLenMS);
                        break;
                    case ClipItem.eClipType.PonctualClip:
                        currentVideoLine.SetFlyingInteraction(pMS);
                        break;
                }

            }
        }



        // ***** EVENT ****

        public static void OnEnterVideoLine(VideoLine vl)
        {
            // The hovered line is stored first, so the casts below and later MouseIsOnVideoLine
            // tests see it.
            mMouseIsOnLine = vl;
            // A file's flying item moves here only if the line accepts its file type; the one on
            // the last good line is hidden so just one shows.
            if (mDragingFile && vl.IsCompatibleFileType(mDragingFileItem.fileType))
            {
                if (mFlyingVideoLastGoodLine != null)
                    mFlyingVideoLastGoodLine.ShowFlyingVideoItem(false);
                ((VideoLine)mMouseIsOnLine).ShowFlyingVideoItem(true);
            }
            // Same handover for interaction drags, checked against the line's accepted interaction
            // types.
            if (mDragingInteraction && vl.IsCompatibleInteractionType(mDragingInteractionType))
            {
                if (mFlyingVideoLastGoodLine != null)
                    mFlyingVideoLastGoodLine.ShowFlyingInteraction(false);
                ((VideoLine)mMouseIsOnLine).ShowFlyingInteraction(true);
            }

            // Copy drags show the video flying item on any line that accepts the source clip.
            if (mDragingClipCopy && vl.IsCompatibleClip(mDragingClipCopySource))
            {
                ((VideoLine)mMouseIsOnLine).ShowFlyingVideoItem(true);
            }

        }
        /// <summary>
        /// Clears the hovered line. It hides the flying item only for a compatible copy drag; file
        /// and interaction flying items stay visible here.
        /// </summary>
        public static void OnExitVideoLine(VideoLine vl)
        {
            if (mMouseIsOnLine == null) return;
            if (mMouseIsOnLine.typeLine != eLineType.Video)
            {
                // Reached when the stored line is not a video line, meaning the enter and exit
                // calls did not pair up.
                Debug.LogError("Anormal");
            }

            if (mDragingClipCopy && vl.IsCompatibleClip(mDragingClipCopySource))
            {
                vl.ShowFlyingVideoItem(false);
            }
            mMouseIsOnLine = null;
        }
        
        /// <summary>
        /// Tags lines only update the hovered line; no flying items are shown there.
        /// </summary>
        public static void OnEnterTagsLine(TagsLine tl)
        {
            mMouseIsOnLine = tl;
        }
        /// <summary>
        /// Clears the hovered line whatever it currently is.
        /// </summary>
        public static void OnExitTagsLine()
        {
            mMouseIsOnLine = null;
        }


        /// <summary>
        /// Entering or leaving an audio line does not change mMouseIsOnLine.
        /// </summary>
        public static void OnEnterAudioLine(AudioLine tl)
        {
            ;
        }
        public static void OnExitAudioLine()
        {
            ;
        }

        /// <summary>
        /// Marker lines only update the hovered line, like tags lines.
        /// </summary>
        public static void OnEnterMarkerLine(MarkerLine ml)
        {
            mMouseIsOnLine = ml;
        }
        /// <summary>
        /// Clears the hovered line whatever it currently is.
        /// </summary>
        public static void OnExitMarkerLine()
        {
            mMouseIsOnLine = null;
        }


    }

}
