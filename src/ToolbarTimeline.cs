/*
 * Drives the timeline toolbar: a static current tool plus static helpers that highlight buttons
 * found under the toolbar instance. Mode tools (Selection, MovePiste, MoveMultiPistes, Duplicate)
 * become current and exclusively highlighted. Prev and Next seek the video to the nearest marker
 * without changing the tool, and Settings opens a window. Each ToolbarTimeline_Button routes its
 * click to OnClicTool.
 */
using MimeVex;
using DaldeVio;
using UnityEngine;
using UnityEngine.UI;

public class ToolbarTimeline : MonoBehaviour
{

    public enum eTool
    {
        None,
        Selection,
        Prev,
        Next,
        MovePiste,
        MoveMultiPistes,
        Duplicate,
        Settings
    }

    /// <summary>
    /// Set in Start. The static helpers that walk the buttons throw a null reference if they are
    /// called before then.
    /// </summary>
    static GameObject mToolbar = null;
    static eTool mCurrentSelectedTool;

    // ----------------------------
    // ----------------------------

    void Start()
    {
        mToolbar = gameObject;

        transform.Find("Button_AjoutPiste").GetComponent<Button>().onClick.AddListener(() =>
        {
            EventsManagerEditeur.OnClicAddNewLine();
        });

        // Deferring the first highlight by a frame lets each button's Start, which resets its
        // sprite to unselected, run first so the reset does not overwrite the highlight.
        AsynchronousTaskManager.ExecuteInSomeFrames(1, (obj) =>
        {
            Select(eTool.Selection);
        });
    }

    // ----------------------------
    // ----------------------------

    void Update()
    {

    }

    static public eTool GetCurrentTool()
    {
        return mCurrentSelectedTool;
    }

    /// <summary>
    /// This changes the tool without touching any button sprite.
    /// </summary>
    static public void SetCurrentTool(eTool t)
    {
        mCurrentSelectedTool = t;
    }

    /// <summary>
    /// Only active buttons are found, because GetComponentsInChildren skips inactive objects by
    /// default.
    /// </summary>
    static public void UnSelectAll()
    {
        ToolbarTimeline_Button[] buttons = mToolbar.GetComponentsInChildren<ToolbarTimeline_Button>();
        foreach (var bt in buttons)
        {
            bt.Select(false);
        }
    }

    /// <summary>
    /// This highlights the matching buttons but does not unhighlight the others. Call UnSelectAll
    /// first to get an exclusive highlight.
    /// </summary>
    static public void Select(eTool tool)
    {
        mCurrentSelectedTool = tool;
        ToolbarTimeline_Button[] buttons = mToolbar.GetComponentsInChildren<ToolbarTimeline_Button>();
        foreach (var bt in buttons)
        {
            if (bt.tool == tool)
            {
                bt.Select(true);
            }
        }
    }

    static public void OnClicTool(ToolbarTimeline_Button bt)
    {
        switch (bt.tool)
        {
            case eTool.Selection:
                {
                    // Clicking the tool that is already current does nothing. Otherwise the tool
                    // becomes current and only this button stays highlighted.
                    if (mCurrentSelectedTool != bt.tool)
                    {
                        mCurrentSelectedTool = bt.tool;
                        UnSelectAll();
                        bt.Select(true);
                    }
                    else
                    {

                    }
                }
                break;


            // Seeks to the start of the marker before the timeline's current time. If no marker is
            // found, nothing happens, and the current tool stays as it is.
            case eTool.Prev:
                float curPos = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();
                Marker m = MarkerManager.GetPreviousMarkerBeforeGivenPos(curPos); 
                if (m != null)
                {
                    MainLogicBase.GetInterfaceLecteurVideo().SeekAtMs(m.GetStartMs(), null);
                }
                break;

            case eTool.Next:
                // curPos reuses the variable declared in the Prev case, because all sections of a
                // switch share one scope.
                curPos = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();
                Marker m2 = MarkerManager.GetNextMarkerAfterGivenPos(curPos);
                if (m2 != null)
                {
                    MainLogicBase.GetInterfaceLecteurVideo().SeekAtMs(m2.GetStartMs(), null);
                }
                break;


            case eTool.MovePiste:
                if (mCurrentSelectedTool != bt.tool)
                {
                    mCurrentSelectedTool = bt.tool;
                    UnSelectAll();
                    bt.Select(true);
                }
                else
                {

                }
                break;

            case eTool.MoveMultiPistes:
                if (mCurrentSelectedTool != bt.tool)
                {
                    mCurrentSelectedTool = bt.tool;
                    UnSelectAll();
                    bt.Select(true);
                }
                else
                {

                }
                break;

            case eTool.Duplicate:
                {
                    if (mCurrentSelectedTool != bt.tool)
                    {
                        mCurrentSelectedTool = bt.tool;
                        UnSelectAll();
                        bt.Select(true);
                    }
                }
                break;

            
            // Opens the settings window without changing the current tool or any highlight. None
            // has no case, so clicking it is ignored.
            case eTool.Settings:
                {                    
                    WindowSequenceSettings.Open(null, false);
                }
                break;

        }
    }
    

}
