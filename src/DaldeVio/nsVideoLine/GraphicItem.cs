/*
 * GraphicItem adds on-screen placement to a media clip: a cropping mode, a centre offset and a
 * scale, all in a space where the full screen measures 1 on each axis. ComputeSizeByCropping
 * derives position and scale from the video's aspect ratio and the output resolution, and
 * GetDownLeftPositionHom and GetScreenRectHom turn them into a bottom-left screen rectangle. Each
 * Invoke method refreshes every clip's look on the timeline before raising its event.
 * WriteSequence writes the placement attributes and an optional INTERACTION child element, and
 * ReadSequence reads them back in the same order. ImageItem fixes the item type to Image and adds
 * a label to the debug GUI.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Xml;

using MimeVex;
using DaldeVio.nsFileExplorer;

namespace DaldeVio.nsVideoLine
{        
	//---------------------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------------------------
	public class GraphicItem : MediaItem
    {                
        /// <summary>
        /// Picks how ComputeSizeByCropping sizes the item; in Custom mode position and scale are
        /// left as they are.
        /// </summary>
        public CroppingMode                            	mCroppingMode;
        /// <summary>
        /// Offset of the item's centre from the screen centre; GetDownLeftPositionHom adds 0.5 to
        /// it, so zero means centred.
        /// </summary>
        public Vector2                                 	mCustomPosition;
        /// <summary>
        /// Width and height as fractions of the screen; a value of 1 spans the whole axis.
        /// </summary>
        public Vector2                                 	mCustomScale;
        public ScreenElement                           	mScreenElement;
        public bool                                    	mCetElementRecouvreUnElementDynamique;
		
        public GraphicItem( itemTree it, float _startMS, VideoLine _videoLine, eLineItemType _itemType ) : 
                                                        base( it, _startMS, _videoLine, _itemType )
        {
            // mCroppingMode still holds its default value here, so the initial size follows that
            // mode.
            ComputeSizeByCropping( mCroppingMode );
        }

        public GraphicItem( XmlTextReader rdr, VideoLine _videoLine, eLineItemType _itemType ) :
                                                        base( rdr, _videoLine, _itemType )
        {

        }

		//---------------------------------------------------------------------------------------------------
		// D E L E G A T E S 
		
		public delegate void SetScreenPositionEventHandler( object sender, Vector2 homPos, System.EventArgs e );
		public delegate void SetScreenSizeEventHandler( object sender, Vector2 homPos, System.EventArgs e );																													
		public delegate void SetScreenObjectEventHandler( object sender, UnityEngine.Object obj, System.EventArgs e );																													
		
		public event SetScreenPositionEventHandler  	onChangeScreenPosition;
		public event SetScreenSizeEventHandler      	onChangeScreenSize;
		public event SetScreenObjectEventHandler       	onChangeScreenObject;
		
        public override void	DoGUI( string prevTab, bool onlyImportant )
		{
			base.DoGUI( prevTab, onlyImportant );
			string s = prevTab + "   ";
			
			//---------------------
			// Important
			GUILayout.Label( s + "GRAPHIC ITEM" );
			GUILayout.Label( s + "mCroppingMode: " + mCroppingMode );
			GUILayout.Label( s + "mCustomPosition: " + mCustomPosition.x + " , " + mCustomPosition.y );
			GUILayout.Label( s + "mCustomScale: " + mCustomScale.x + " , " + mCustomScale.y );
			GUILayout.Label( s + "GetScreenRectHom: " + GetScreenRectHom() );
			GUILayout.Label( s + "GetDownLeftPositionHom: " + GetDownLeftPositionHom() );
			GUILayout.Label( s + "mCetElementRecouvreUnElementDynamique: " + mCetElementRecouvreUnElementDynamique );
			GUILayout.Label( s + "mScreenElement: " + ( mScreenElement == null ? "NULL" : "not null" ) );
			
			GUI.color = Color.white;
		}
		
		/// <summary>
		/// Raises the position and size events only; the screen-object event is not raised here.
		/// </summary>
		virtual public void		InvokeAllEvents()
		{
			InvokeOnChangeScreenPosition( mCustomPosition );
			InvokeOnChangeScreenSize( mCustomScale );
		}
		
		public void	InvokeOnChangeScreenPosition( Vector2 homPos )
		{
			// The timeline refresh runs even when no listener is subscribed.
			baseLine.timeline.UpdateApparenceUIAllClip();
			if (onChangeScreenPosition != null)
			{
				onChangeScreenPosition(this, homPos, System.EventArgs.Empty);
			}
		}
	
		public void	InvokeOnChangeScreenSize( Vector2 homSize )
		{
			baseLine.timeline.UpdateApparenceUIAllClip();
			if (onChangeScreenSize != null)
			{
				onChangeScreenSize(this, homSize, System.EventArgs.Empty);
			}
		}
		
		public void	InvokeOnChangeScreenObject( UnityEngine.Object ob )
		{
			baseLine.timeline.UpdateApparenceUIAllClip();
	        if (onChangeScreenObject != null)
			{
				onChangeScreenObject(this, ob, System.EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// The rectangle starts at the bottom-left corner and takes mCustomScale as its size.
		/// </summary>
		virtual public Rect	GetScreenRectHom()
		{
			Vector2 posHom = GetDownLeftPositionHom();
			Rect r = new Rect( posHom, mCustomScale );
			return r;
		}
		
		virtual public Vector2 GetDownLeftPositionHom()
		{
			// Example: position (0.1, 0) and scale (0.5, 1) give (-0.15, -0.5), and adding 0.5
			// gives (0.35, 0), so the rect covers x 0.35 to 0.85 and y 0 to 1.
			Vector2 homPos = mCustomPosition - new Vector2(mCustomScale.x/2.0f, mCustomScale.y/2.0f );
			homPos += new Vector2(0.50f,0.50f);
			return homPos;
		}
		
		virtual public void ShowBorders(bool show)
		{
		}
		
        /// <summary>
        /// With no interaction attached the clip is always shown.
        /// </summary>
        public bool             ClipMustBeHidenOnScreen()
        {
            if (mInteraction == null)
                return false;

            return mInteraction.mClipMustBeHidenOnScreen;
        }
		
		//---------------------------------------------------------------------------------------------------
		// COMPUTE CROP
        public void ComputeSizeByCropping( CroppingMode cm )
        {
            int wImg = item.videoWidth;
            int hImg = item.videoHeight;
            float ratioImage = (float)wImg / hImg;
            float ratioEcran = Settings.VideoResolution.x / Settings.VideoResolution.y;

            switch (cm)
            {
                case CroppingMode.CropWithBandes:
                    mCustomPosition = Vector2.zero;
                    // Example: a 16:9 screen (1.778) and a 4:3 image (1.333) give a scale of
                    // (0.75, 1), so the whole image shows with bands on the left and right.
                    if (ratioEcran > ratioImage)
                        mCustomScale    = new Vector2(ratioImage / ratioEcran, 1.0f);
                    else
                        mCustomScale    = new Vector2(1.0f, ratioEcran / ratioImage);
                    break;

                case CroppingMode.CropAndLoosePart:
                    mCustomPosition = Vector2.zero;
                    // Same 16:9 screen and 4:3 image: the scale is (1, 1.333), so the image fills
                    // the width and its top and bottom fall off screen.
                    if (ratioEcran > ratioImage)
                        mCustomScale    = new Vector2(1.0f, ratioEcran / ratioImage);
                    else
                        mCustomScale    = new Vector2(ratioImage / ratioEcran, 1.0f);
                    break;

                case CroppingMode.Custom:
                    // Custom keeps whatever position and scale were set by hand or loaded.
                    break;
            }
        }

        //---------------------------------------------------------------------------------------------------
        // SERIALIZABLE

        public override void    ReadSequence(XmlTextReader rdr)
        {
            base.ReadSequence( rdr );

            // Enum.Parse throws if the attribute is missing or holds an unknown name, so the saved
            // enum names must match CroppingMode.
            mCroppingMode   = (CroppingMode)Enum.Parse(typeof(CroppingMode), rdr.GetAttribute("mCroppingMode"));
            mCustomPosition = SequenceManager.ReadAttribute<Vector2>(rdr, "mCustomPosition");
            mCustomScale    = SequenceManager.ReadAttribute<Vector2>(rdr, "mCustomScale");

            // WriteSequence stores this as "True" or "False", which bool.Parse accepts; a missing
            // attribute makes it throw.
            bool interactionExist = bool.Parse(rdr.GetAttribute("InteractionExist"));
            if (interactionExist == true)
            {
                // The reader must be moved onto the INTERACTION element before its type attribute
                // can be read.
                SequenceManager.ReadUntilNextElement(rdr, "INTERACTION");
                eInteractionType interactionType = (eInteractionType)Enum.Parse(typeof(eInteractionType), rdr.GetAttribute("InteractionType"));
                // The interaction manager reads the rest of the element and attaches the
                // interaction to this item.
                InteractionsManager.AddInteraction(rdr, interactionType, this);
            }
        }

        public override void    WriteSequence(XmlTextWriter writer)
        {
            // All attributes, the base class's included, must be written before the INTERACTION
            // child element starts, or the writer rejects them.
            base.WriteSequence(writer);

            SequenceManager.WriteAttribute(writer, "mCroppingMode",  mCroppingMode.ToString());
            SequenceManager.WriteAttribute<Vector2>(writer, "mCustomPosition", mCustomPosition);
            SequenceManager.WriteAttribute<Vector2>(writer, "mCustomScale", mCustomScale);

            // Concatenating a bool with an empty string gives "True" or "False", which
            // ReadSequence parses back.
            SequenceManager.WriteAttribute(writer, "InteractionExist", (mInteraction != null) + "");
            if (mInteraction != null)
            {
                // The interaction writes its own content inside this element, after its type
                // attribute.
                writer.WriteStartElement("INTERACTION");
                SequenceManager.WriteAttribute(writer, "InteractionType", mInteraction.mType + "");
                mInteraction.WriteSequence( writer );
                writer.WriteEndElement();
            }
        }

    }


    //---------------------------------------------------------------------------------------------------
    //---------------------------------------------------------------------------------------------------
    //---------------------------------------------------------------------------------------------------
    public class ImageItem : GraphicItem
	{
		public ImageItem( itemTree it, float _startMS, VideoLine _videoLine ) :
												base( it, _startMS, _videoLine, eLineItemType.Image )
		{
			// Logs each image item built from a file-tree item; loading from XML does not log.
			Debug.Log( "Create IMAGE" );
		}

        public ImageItem(XmlTextReader rdr, VideoLine _videoLine) :
                                                base(rdr, _videoLine, eLineItemType.Image)
        {
                                                             
        }

		public override void	DoGUI( string prevTab, bool onlyImportant )
		{
			// The base labels come first, then this class's own heading.
			base.DoGUI( prevTab, onlyImportant );
			string s = prevTab + "   ";
			
			//---------------------
			// Important
			GUILayout.Label( s + "IMAGE ITEM" );
			
			GUI.color = Color.white;
		}
    }
}
