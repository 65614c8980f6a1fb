using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Xml;
using System.IO;
using System.Xml.Schema;

using MimeVex;
using DaldeVio.nsSelectionManager;
using DaldeVio.nsFileExplorer;

namespace DaldeVio.nsVideoLine
    
{
	//---------------------------------------------------------------------------------------------------
    //---------------------------------------------------------------------------------------------------
    //---------------------------------------------------------------------------------------------------
    public class MarkerItem : BaseItem
	{
		public	MarkerLine						markerLine;
		public 	GameObject                      go;
        public  Marker                          marker;
     	public 	System.Action<MarkerItem>		mOnClic;
		
		protected List<BaseItem> 	allItemToDrag = new List<BaseItem>();
		
		/// <summary>
		/// markerLine is taken from baseLine, then set again by Init from the same argument.
		/// </summary>
		public MarkerItem( System.Action<MarkerItem> onClic, Marker _marker, MarkerLine _markerLine ) : base(eLineItemType.Marker,_markerLine)
		{
			markerLine = (MarkerLine)baseLine;
			Init(_marker, _markerLine);
			mOnClic = onClic;
		}

        /// <summary>
        /// Nothing is restored from the reader, and no GameObject is created, so go and marker stay
        /// null.
        /// </summary>
        public MarkerItem(XmlTextReader rdr, MarkerLine _markerLine) :
                                        base(eLineItemType.Marker, _markerLine)
        {

        }
        
        /// <summary>
        /// Nulls go after destroying it, so a second call does nothing.
        /// </summary>
        public override void Destroy()
		{
            if (go != null)
            	GameObject.Destroy( go );
            go = null;
		}
		
		void Init( Marker _marker, MarkerLine _markerLine)
		{
            marker = _marker;
			markerLine = _markerLine;
			
            // Prefab "Prefabs/Marker" must exist and carry MarkerBehavior and Image components,
            // which later calls fetch without checks.
            go = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Marker"));
            go.transform.SetParent(markerLine.mRight.transform);
            UITools.ResetScale(go, true);
            UITools.SetPosition(go, 0, 0);

            // The position is first reset to zero after parenting, then placed at the marker time
            // below.
            go.AddComponent<GenericEventsController>().AddEventCallback( OnEventsCallback );
            go.GetComponent<MarkerBehavior>().mMarkerItem = this;
            go.GetComponent<MarkerBehavior>().SetValue(_marker.mLabel);

			// Lets the selection system delete this marker through the editor event, and toggles
			// its highlight on select or deselect.
			SelectionManager.RegisterCallback( go, ( GameObject g ) => 
			{
				EventsManagerEditeur.OnDeleteMarker( this );
			},
			( GameObject g, bool show ) =>
			{
				SetSelectedState(show);
			} );

			bool aimented;
			float pix = markerLine.PositionMsToPix( marker.mStartMs, out aimented );
            UITools.SetPosition(go, pix, 0);
            // Hidden when the marker time falls outside the visible timeline range.
            go.SetActive(markerLine.ClipIsVisibleInTimeline(marker.mStartMs, 0));
            SetSelectedState(false);
		}
		
		//-------------------------------------------------------------------------------
		// playhead en Ms
		// Call for dragging and EditTImeLine set position menu
		public override void SetPosition( float posMs )
		{
            // Keeps the marker between zero and the video length before converting it to pixels,
            // so the stored time and the displayed spot agree.
            posMs = Mathf.Clamp(posMs,0, MainLogicEditeur.mTimeLine.GetVideoMax());
            bool aimented;
			float pix = markerLine.PositionMsToPix( posMs, out aimented );
            UITools.SetPosition(go, pix, 0);

            MainLogicEditeur.SetDebugText( "pix=" + pix + "   ms=" + posMs );
			marker.SetStartMs( posMs );
			InvokeOnSetPosition(posMs);
		}
		
		//-------------------------------------------------------------------------------
		// Position de la ligne par rapport au clip (release ou droit calculé en pos - releaseTime) pour le dragAndDrop
        public override float GetPosition(bool takeInCoutCropOnClips)
		{
			return marker.GetStartMs();
		}

        /// <summary>
        /// A marker has no length, so the drag clamps below treat it as a single point.
        /// </summary>
        public override float GetLocalStartMs()
        {
            return 0;
        }

        public override float GetLocalEndMs()
        {
            return 0;
        }

        public override float GetLocalLenMS()
        {
            return 0;
        }

        /// <summary>
        /// A marker never blocks a drop, so it alone never raises the can-not-be-placed count.
        /// </summary>
        public override bool ItemCanBePlacedAtGivenPosition(float posMs)
        {
            return true;
        }

		public override void SetDropPossibleColor( bool dropPossible )
		{
		}
		
		//---------------------------------------------------------------------
		// Show the selection picto on top on the item
		public override void SetSelectedState( bool selected )
		{
            // White means selected, grey means not selected.
            go.GetComponent<Image>().color = selected ? new Color32(255, 255, 255, 255) : new Color32(167, 167, 167, 255);
		}
		
		
		//---------------------------------------------------------------------------------------------------
		// pos in ms
		public void UpdateDisplay()
		{
			bool aimented;
			float pix = markerLine.PositionMsToPix( marker.mStartMs, out aimented );
            UITools.SetPosition(go, pix, 0);
			go.SetActive( markerLine.ClipIsVisibleInTimeline(marker.mStartMs, 0) );
		}
				
        //---------------------------------------------------------------------------------------------------
        // Callback, clics & drag
        private void OnEventsCallback(GenericEventsController.eEventType type, BaseEventData eventData)
        {
			switch( type )
			{
			
			// Gets a fresh list from the selection manager, records the undo start state, then
			// stores each item's offset from the mouse and from this marker so the group moves
			// together.
			case GenericEventsController.eEventType.BeginDrag :
               	allItemToDrag.Clear();
          		allItemToDrag = SelectionManager.BuildSelectedClipMarkerItemList();
				UndoManager.RecStartState( allItemToDrag, eUndoAction.DragMediaClip );
				
				offsetDragMS = baseLine.ConvertMousePositionToMs();
				foreach( BaseItem it in allItemToDrag )
				{
					it.offsetDragMS = offsetDragMS - it.GetPosition(false);
					it.positionBeforeDrag = it.GetPosition(false);
					it.offsetByMasterSelectedBeforeDrag = it.GetPosition(false) - GetPosition(false);
				}
				break;
			
			// Remembers the press time so Up can tell a short click from a long press or drag.
			case GenericEventsController.eEventType.Down :
	            mTimeOnDown = Time.time;
				if( mOnClic != null )
					mOnClic(this);
				break;
				
			case GenericEventsController.eEventType.Up :
	            if (((PointerEventData)eventData).button == PointerEventData.InputButton.Right)
                {
					EventsManagerEditeur.OnRightClicMarker( marker );
                }
				
	            // A short click without left Control selects only this marker; with Control the
	            // existing selection stays as it is.
	            if (Time.time - mTimeOnDown < Settings.SimpleClicDuration)
	            {
	                if (!Input.GetKey(KeyCode.LeftControl))
	                    SelectionManager.Select(go, false);
	            }
				break;
				
			case GenericEventsController.eEventType.Drag :

				// Moves only while the pointer is over a video, marker or tag line; elsewhere the
				// items stay where they last were.
				bool videoLineMouseVideoOrWav = false;
				if( DragManager.MouseIsOnVideoLine() == true )
					videoLineMouseVideoOrWav = true;
				if( DragManager.MouseIsOnMarkerLine() == true )
					videoLineMouseVideoOrWav = true;
				if( DragManager.MouseIsOnTagLine() == true )
					videoLineMouseVideoOrWav = true;
					
				if( videoLineMouseVideoOrWav == true )
				{
	                float mousePosMS = markerLine.ConvertMousePositionToMs();
					// Reset before each drag step; PositionneDuringDrag presumably raises it when
					// an item cannot be placed.
					mNumerOfClipThatCanNotBePlacedDuringDrag = 0;
					
	                float newPos =  mousePosMS - offsetDragMS;
	                PositionneDuringDrag( this, newPos, true);
	
	                foreach (BaseItem it in allItemToDrag)
	                {
	                    if (it != this)
	                    {
	                        // Followers are placed from the leader's position after it moves,
	                        // keeping their original spacing.
	                        newPos = this.GetPosition(false) + it.offsetByMasterSelectedBeforeDrag;
	                        PositionneDuringDrag(it, newPos, false);
	                    }
	                }
				}
                break;
				
			// Each item is clamped to [0, SequenceMaxMS] by its local start and length. If any
			// item could not be placed during the drag, every item returns to its position before
			// the drag.
			case GenericEventsController.eEventType.EndDrag :
					
	            float posMs = baseLine.ConvertMousePositionToMs();

                foreach (BaseItem it in allItemToDrag)
                {
                    float newPos = posMs - it.offsetDragMS;
	                if (newPos+it.GetLocalStartMs() < 0)
	                    newPos = -it.GetLocalStartMs();
	
	                if (newPos+it.GetLocalStartMs() + it.GetLocalLenMS() > Settings.SequenceMaxMS)
	                    newPos = (float)(Settings.SequenceMaxMS - it.GetLocalStartMs() - it.GetLocalLenMS());
	
                    if (mNumerOfClipThatCanNotBePlacedDuringDrag > 0)
					{
						newPos = it.positionBeforeDrag;
					}

                    it.SetPosition(newPos);
					it.SetDropPossibleColor(true);
                }
				
				// The undo end state is recorded after all positions are set, pairing with
				// RecStartState from BeginDrag.
				UndoManager.RecEndState( allItemToDrag, eUndoAction.DragMediaClip );
				MainLogicEditeur.mTimeLine.ShowAimentationLine(false,0.0f);
            	break;
			
			case GenericEventsController.eEventType.Enter :
				break;
			
			case GenericEventsController.eEventType.Exit :
				break;
			}
		}    
		
		/// <summary>
		/// Returns the snapped time when snapping to a marker applies within the pixel range, else
		/// p unchanged.
		/// </summary>
		public override float ComputeAimentation( float p, out bool aimented, out float aimentedPos )
        {
			aimented = false;
			float pos;
            if( AimentationTools.Aimentation(AimentationTools.eTypeOfObjectToAimentated.Marker,
                                             p,
                                             Settings.VideoLineAimentationPixelsLen, out pos, out aimentedPos) == true )
			{
                p = pos;
                aimented = true;
			}
            return p;
        }

        public bool TagIsVisibleInTimeline()
        {
            return markerLine.ClipIsVisibleInTimeline(marker.mStartMs, 0);
        }
		
        /// <summary>
        /// Markers are not saved with the line; their data goes through MarkerManager.
        /// </summary>
        public override void ReadSequence( System.IO.MemoryStream ms )
        {
        }

        public override void WriteSequence(System.IO.MemoryStream ms)
        {
        }

        public override void ReadSequence(XmlTextReader rdr)
        {
        }

        public override void WriteSequence(XmlTextWriter writer)
        {
        }
    }
	
	//---------------------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------------------
	public class MarkerLine : BaseLine
	{
		public MarkerLine()
		{

		}

		void    Start()
		{
			typeLine		= eLineType.Marker;
			
			mRight 		= transform.Find( "LineElements/Right" ).gameObject;
			mRight.GetComponent<GenericEventsController>().AddEventCallback( OnEventsCallback );
		}

		void    Update()
		{
		}

        //---------------------------------------------------------------------------------------------------
        // Doit false si le clip n'est pas du type "marker
        public override bool IsCompatibleItem(eLineItemType t)
        {
			if( t == eLineItemType.Marker )
				return true;
            return false;
        }

        public override bool IsCompatibleFileType(eFileType ft)
        {
			if( ft == eFileType.Image )
				return true;
			if( ft == eFileType.Video )
				return true;
			if( ft == eFileType.Audio )
				return true;
			if( ft == eFileType.TextZone )
				return true;
			if( ft == eFileType.Shape )
				return true;
			if( ft == eFileType.Button )
				return true;
			
			return false;
        }

        public override bool IsCompatibleInteractionType(eInteractionType it)
        {
            return false;
        }
		
		public override bool IsCompatibleClip( ClipItem c )
		{
			return false;
		}
				
        private void OnEventsCallback(GenericEventsController.eEventType type, BaseEventData eventData)
        {
			switch( type )
			{
			case GenericEventsController.eEventType.BeginDrag :
				break;
			
			case GenericEventsController.eEventType.Down :
				EventsManagerEditeur.ClicOrDragOnLines(false, this);
				break;
				
			case GenericEventsController.eEventType.Drag :
				EventsManagerEditeur.ClicOrDragOnLines(true, this);
				break;
					
			case GenericEventsController.eEventType.EndDrag :
				break;
			
			case GenericEventsController.eEventType.Enter :
				DragManager.OnEnterMarkerLine(this);
				break;
			
			case GenericEventsController.eEventType.Exit :
				DragManager.OnExitMarkerLine();
				break;
			}
		}

		public override void Clean()
		{
			base.Clean();
			
			// Each marker's GameObject is destroyed before the list is emptied; the cast assumes
			// the list holds only MarkerItem.
			foreach( MarkerItem it in mAllItems )
			{
				it.Destroy();
			}
			mAllItems.Clear();
		
			UpdateDisplay();
		}

        //---------------------------------------------------------------------------------------------------
        // Update display position on GUI
		public override void UpdateDisplay()
		{
			foreach( MarkerItem it in mAllItems )
			{
				it.UpdateDisplay();
			}
		}
		
		//---------------------------------------------------------------------------------------------------------
		// Add a media onVideo line at &
        public BaseItem AddItemInLine(System.Action<MarkerItem> onClic, float posMS, System.Object obj)
        {
            Marker marker    = (Marker)obj;
            MarkerItem vidItem  = new MarkerItem(onClic, marker, this);
			mAllItems.Add( vidItem );
			UpdateDisplay();
			return vidItem;
		}
        
		public override BaseItem AddItemInLine(float posMS, object obj)
		{
			// Markers need a click callback, so only the overload above may be used.
			throw new System.Exception( "Ne doit jamais arriver la" );
		}

		public override void AddExistingItemInLine(BaseItem vid)
		{
		}

        //---------------------------------------------------------------------------------------------------------
        // Delete media on line
        override public void RemoveItemInLine( BaseItem it )
		{
            // The marker is removed from the manager first, then from this line, then its
            // GameObject is destroyed.
            MarkerManager.RemoveMarker( ( ( MarkerItem ) it ).marker );
            mAllItems.Remove ( it );
			it.Destroy();
		}
        
		#region SAVE AND LOAD

        public override void ReadSequence(XmlTextReader rdr)
        {
        }

        public override void WriteSequence(XmlTextWriter writer)
        {
        }

        public override void ReadSequence(System.IO.MemoryStream ms)
        {
        }
        public override void WriteSequence(System.IO.MemoryStream ms)
        {
        }
		
		#endregion
	}
}
