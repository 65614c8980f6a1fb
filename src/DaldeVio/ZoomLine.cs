/*
 * Drives a zoom bar made of three draggable handles (left, center, right) that picks a visible
 * window of the timeline as two fractions: a start point and a length, each in 0..1 of the full
 * track. Start finds the child elements, measures the usable width, wires the three handle
 * callbacks and restores the last window from PlayerPrefs. Each handle records the mouse position
 * and the current fractions on Down, then recomputes the fractions from the total mouse offset on
 * every Drag. Every change passes through UpdateLineDisplay, which clamps, resizes the layout,
 * saves the fractions and refreshes the timeline.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MimeVex;

namespace DaldeVio
{
    public class ZoomLine : MonoBehaviour
    {
        public TimeLineEditeur timeline;
    
        /// <summary>
        /// Handles and spacer found by path in Start; `space` is an invisible spacer whose width
        /// pushes the center handle to the start position.
        /// </summary>
        GameObject left;
        GameObject right;
        GameObject center;
        GameObject space;
        GameObject lineElements;
        /// <summary>
        /// Start of the visible window as a fraction of the whole track, 0 = far left.
        /// </summary>
        float mProgressStart = 0;
        /// <summary>
        /// Width of the visible window as a fraction of the track; drags keep it at or above
        /// mProgressLenMin.
        /// </summary>
        float mProgressLen = 0.5f;
        float mProgressLenMin = 0.05f;
    
        /// <summary>
        /// Track width in layout units left for the spacer and center after subtracting both
        /// handles' minimum widths; fractions are multiplied by it to get widths.
        /// </summary>
        float mMaxSize;
        /// <summary>
        /// Anchor state shared by all three handles: each Drag measures from the Down position, not
        /// from the previous frame, so a Drag must follow a Down on the same handle.
        /// </summary>
        Vector3 mMousePosAtBeginDrag;
        /// <summary>
        /// Holds the start fraction for the left and center handles but the length fraction for the
        /// right handle.
        /// </summary>
        float mValueAtBeginDrag;
        float mValueAtBeginDrag2;
    
        // Use this for initialization
        void Start()
        {
            lineElements = transform.Find("LineElements").gameObject;
            space = transform.Find("LineElements/Space").gameObject;
            left = transform.Find("LineElements/Left").gameObject;
            center = transform.Find("LineElements/Center").gameObject;
            right = transform.Find("LineElements/Right").gameObject;
    
            // Measured once here, so later changes to the bar's width are not reflected in
            // mMaxSize. Example: 500 wide with 50 per handle gives 400.
            mMaxSize = lineElements.GetComponent<RectTransform>().rect.width - left.GetComponent<LayoutElement>().minWidth - right.GetComponent<LayoutElement>().minWidth;
    
            left.GetComponent<GenericEventsController>().AddEventCallback(OnEventsCallback_Left);
            center.GetComponent<GenericEventsController>().AddEventCallback(OnEventsCallback_Center);
            right.GetComponent<GenericEventsController>().AddEventCallback(OnEventsCallback_Right);
    
            
            // Restores the last saved window; the field defaults are used when no value has been
            // saved yet.
            mProgressStart = PlayerPrefs.GetFloat("ZoomLine_ProgressStart", mProgressStart);
            mProgressLen = PlayerPrefs.GetFloat("ZoomLine_ProgressLen", mProgressLen);
            
            
            UpdateLineDisplay();
        }
    
        // Update is called once per frame
        void Update()
        {
    
        }
    
        public float GetProgressStart()
        {
            return (mProgressStart);
        }
    
        public float GetProgressLen()
        {
            return (mProgressLen);
        }
    
        /// <summary>
        /// Trims the length so the window ends at or before 1, then sets widths: with mMaxSize 400,
        /// start 0.25 and length 0.5 give a spacer of 100 and a center of 200.
        /// </summary>
        public void UpdateLineDisplay()
        {
            if ((mProgressStart + mProgressLen) > 1)
            {
                mProgressLen = (1 - mProgressStart);
            }
    
            center.GetComponent<LayoutElement>().minWidth = mProgressLen * mMaxSize;
            space.GetComponent<LayoutElement>().minWidth = mProgressStart * mMaxSize;
    
            // Saved on every call, so each Drag frame writes both values.
            PlayerPrefs.SetFloat("ZoomLine_ProgressStart", mProgressStart);
            PlayerPrefs.SetFloat("ZoomLine_ProgressLen", mProgressLen);
    
            // The timeline is optional; with none assigned only the bar itself is updated.
            if (timeline != null)
            {
                timeline.UpdateGraduations();
                timeline.UpdateDisplay();
            }
    
        }
    
        /// <summary>
        /// Sets the center width directly in layout units without touching mProgressLen, so the
        /// next UpdateLineDisplay overwrites it.
        /// </summary>
        public void SetCenterStart(float len)
        {
            center.GetComponent<LayoutElement>().minWidth = len;
        }
    
        /// <summary>
        /// Same as SetCenterStart but takes a fraction of mMaxSize; mProgressLen is still left
        /// unchanged.
        /// </summary>
        public void SetCenterStartProgress(float len) // from 0 to 1
        {
            center.GetComponent<LayoutElement>().minWidth = len * mMaxSize;
        }
        
        //---------------------------------------------------------------
        void OnEventsCallback_Left(GenericEventsController.eEventType type, BaseEventData eventData)
        {
            Debug.Log(type);
            switch (type)
            {
                case GenericEventsController.eEventType.BeginDrag:
                    break;
                case GenericEventsController.eEventType.Down:
                    mMousePosAtBeginDrag = Input.mousePosition;
                    mValueAtBeginDrag = mProgressStart;
                    mValueAtBeginDrag2 = mProgressLen;
                    break;
                case GenericEventsController.eEventType.Drag:
    
                    Vector3 deltaPos = Input.mousePosition - mMousePosAtBeginDrag;
                    // Converts the mouse offset into a fraction of the track: an 80 pixel move
                    // with a screen factor of 1 and mMaxSize 400 gives 0.2.
                    float factor = (deltaPos.x / MainLogicBase.GetScreenFactor().x) / mMaxSize;
                    
                    // Moving the left edge shifts the start and shrinks the length by the same
                    // amount, so the right edge stays where it was.
                    mProgressStart = mValueAtBeginDrag + factor;
                    if (mProgressStart < 0)
                    {
                        // if already zero diff
                        float diff = Mathf.Abs(mProgressStart);

                        // Pulls start back to 0 and trims factor by the same overshoot so the
                        // right edge stays put: begin start 0.1, length 0.5, factor -0.3 gives
                        // start 0, factor -0.1, length 0.6.
                        factor = factor + diff;
                        mProgressStart = mProgressStart + diff;
                    }


                    mProgressLen = mValueAtBeginDrag2 - factor;

                    // Enforces the minimum length by moving start left instead: begin start 0.2,
                    // length 0.3, factor 0.28 gives length 0.02, so length becomes 0.05 and start
                    // 0.45, keeping the right edge at 0.5.
                    if (mProgressLen < mProgressLenMin)
                    {
                        float diff = (mProgressLenMin - mProgressLen);
                        mProgressLen = mProgressLenMin;
                        mProgressStart = mProgressStart - diff;
                    }
    
    
                    UpdateLineDisplay();
                    break;
                case GenericEventsController.eEventType.EndDrag:
                    break;
            }
        }
    
        void OnEventsCallback_Center(GenericEventsController.eEventType type, BaseEventData eventData)
        {
    
            switch (type)
            {
                case GenericEventsController.eEventType.BeginDrag:
                    break;
                case GenericEventsController.eEventType.Down:
                    mMousePosAtBeginDrag = Input.mousePosition;
                    mValueAtBeginDrag = mProgressStart;
                    break;
                case GenericEventsController.eEventType.Drag:
                    Vector3 deltaPos = Input.mousePosition - mMousePosAtBeginDrag;
                    float factor = (deltaPos.x / MainLogicBase.GetScreenFactor().x) / mMaxSize;
    
                    // Moves the whole window without changing its length, clamped so it stays
                    // within 0..1: length 0.3 and a computed start of 0.9 give 0.7.
                    mProgressStart = mValueAtBeginDrag + factor;
                    if (mProgressStart < 0)
                    {
                        mProgressStart = 0;
                    }
                    if ((mProgressStart + mProgressLen) > 1)
                    {
                        mProgressStart = (1 - mProgressLen);
                    }
    
    
                    UpdateLineDisplay();
                    break;
                case GenericEventsController.eEventType.EndDrag:
                    break;
            }
        }
    
        void OnEventsCallback_Right(GenericEventsController.eEventType type, BaseEventData eventData)
        {
    
            switch (type)
            {
                case GenericEventsController.eEventType.BeginDrag:
                    break;
                case GenericEventsController.eEventType.Down:
                    mMousePosAtBeginDrag = Input.mousePosition;
                    // For the right handle the saved value is the length, since only the right
                    // edge moves.
                    mValueAtBeginDrag = mProgressLen;
                    break;
                case GenericEventsController.eEventType.Drag:
                    Vector3 deltaPos = Input.mousePosition - mMousePosAtBeginDrag;
                    float val = (deltaPos.x / MainLogicBase.GetScreenFactor().x) / mMaxSize;
                    mProgressLen = mValueAtBeginDrag + val;
                    // Keeps the length in 0.05..1; UpdateLineDisplay then trims it so start plus
                    // length does not exceed 1.
                    mProgressLen = Mathf.Clamp(mProgressLen, mProgressLenMin, 1); 
  
                    UpdateLineDisplay();
                    break;
                case GenericEventsController.eEventType.EndDrag:
                    break;
            }
        }
    }
}
