/*
 * Drives the top toolbar: Start stores its GameObject in a static field, and the static methods
 * act on tool buttons beneath it. A click arrives from a ToolbarTop_Button carrying its eTool.
 * OnClicTool ignores every tool except the four file explorer ones while no sequence is open;
 * otherwise it switches the editor to Editor mode and stops playback, then sends the tool to a
 * window, filter, event or undo action. UnSelectAll needs Start to have run first, since it reads
 * the stored toolbar object.
 */
using MimeVex;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;//PointDownEvent
using DaldeVio;
using DaldeVio.nsFileExplorer;
using DaldeVio.nsSelectionManager;
//--------------------------------------------------------
public class ToolbarTop : MonoBehaviour
{
    /// <summary>
    /// The tool ids assigned to each ToolbarTop_Button; the four Chutier values open the file
    /// explorer and are the only ones accepted while no sequence is open.
    /// </summary>
    public enum eTool
    {
        None,
        Chutier,
        ChutierImage,
        ChutierVideo,
        ChutierSound,
        Text,
        Shape,
        Button,
        Cibles,
        Quizz,
        Sondage,
        Categorie,
        Pause,
        Saut,
        Marqueur,
        Export,
        Undo,
        Redo
    }

    // ** VARIABLES
    static GameObject mToolbar = null;
    static eTool mCurrentSelectedTool; 

    // ** Mono
    void Start()
    {
        // Stored statically so the static callbacks can reach the toolbar; if several ToolbarTop
        // objects start, the last one is kept.
        ToolbarTop.mToolbar = this.gameObject;
    }


    void Update()
    {
    }

    // ** Methods
    public static void UnSelectAll()
    {
        // GetComponentsInChildren skips inactive children by default, so inactive buttons keep
        // their current sprite.
        ToolbarTop_Button[] buttons = mToolbar.GetComponentsInChildren<ToolbarTop_Button>();
        foreach (var bt in buttons)
        {
            bt.Select(false);
        }
    }//---fct

    // callback
    public static void OnClicTool(ToolbarTop_Button bt)
    {
        //if no sequence open, prevent clic tools
        if( bt.tool != eTool.Chutier
            && bt.tool != eTool.ChutierImage
            && bt.tool != eTool.ChutierVideo
            && bt.tool != eTool.ChutierSound
            && MainLogicEditeur.mTimeLine.ASequenceIsOpen() == false)
            return;

        // Reached only after the guard passes: each accepted click sets Editor mode and stops the
        // video before the chosen tool acts.
        MainLogicEditeur.SetMode(MainLogicBase.eMode.Editor, false);
        MainLogicBase.GetInterfaceLecteurVideo().Stop();       //--Pause video !

        // Tools without a case, such as None, still switch mode and stop the video but do nothing
        // else.
        switch (bt.tool)
        {
            case eTool.Chutier:
                {
                    // it's a bit tricky to open a zone options from inside a static method
                    ZoneOptions.OpenWindow(ZoneOptions.eWindowType.FileExplorer, null);
                    // The plain Chutier tool clears the file type filter; the three cases below
                    // open the same window but filter on Image, Video or Audio.
                    DaldeVio.nsFileExplorer.FileExplorer.RemoveFilter(true);
                }
                break;

            case eTool.ChutierImage:
                {
                    // it's a bit tricky to open a zone options from inside a static method
                    ZoneOptions.OpenWindow(ZoneOptions.eWindowType.FileExplorer, null);
                    DaldeVio.nsFileExplorer.FileExplorer.SetFilter(eFileType.Image, true);
                }
                break;

            case eTool.ChutierVideo:
                {
                    // it's a bit tricky to open a zone options from inside a static method
                    ZoneOptions.OpenWindow(ZoneOptions.eWindowType.FileExplorer, null);
                    DaldeVio.nsFileExplorer.FileExplorer.SetFilter(eFileType.Video, true);
                }
                break;

            case eTool.ChutierSound:
                {
                    // it's a bit tricky to open a zone options from inside a static method
                    ZoneOptions.OpenWindow(ZoneOptions.eWindowType.FileExplorer, null);
                    DaldeVio.nsFileExplorer.FileExplorer.SetFilter(eFileType.Audio, true);
                }
                break;

            case eTool.Text:
                {
                    EventsManagerEditeur.OnClicButtonAddText();
                }
                break;

            case eTool.Shape:
                {
                    EventsManagerEditeur.OnClicButtonAddShape();
                }
                break;

            case eTool.Button:
                {
                    EventsManagerEditeur.OnClicButtonAddButton();
                }
                break;

            case eTool.Cibles:
                {
                    EventsManagerEditeur.OnClicButtonAddCibles();
                }
                break;

            case eTool.Quizz:
                {
                    EventsManagerEditeur.OnClicButtonAddQuizz();
                }
                break;

            case eTool.Sondage:
                {
                    EventsManagerEditeur.OnClicButtonAddSondage();
                }
                break;

            case eTool.Categorie:
                {
                    // The selection is cleared before the Categories window opens.
                    SelectionManager.UnSelectAll();
                    ZoneOptions.OpenWindow(ZoneOptions.eWindowType.Categories, null);
                }
                break;

            case eTool.Pause:
                {
                    EventsManagerEditeur.OnClicButtonAddPause();
                }
                break;
            case eTool.Saut:
                {
                    EventsManagerEditeur.OnClicButtonAddJump();
                }
                break;
            case eTool.Marqueur:
                {
                    // The marker goes at the timeline's current position, in milliseconds.
                    var posMsCrs = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();

                    EventsManagerEditeur.OnAddMarker(posMsCrs);
                }
                break;

            case eTool.Export:
                {
                    // Holding left Control during the click opens the direct export window instead
                    // of the regular one; right Control is not checked.
                    bool isLeftCtrlDown = Input.GetKey(KeyCode.LeftControl);

                    if (isLeftCtrlDown == true)
                    {
                        WindowExportDirectly.Open(null);
                    }
                    else
                    {
                        WindowExport.Open(null, false);
                    }
                }
                break;
            case eTool.Undo:
                {
                    // Undo and Redo go straight to UndoManager but are still subject to the
                    // open-sequence guard, the mode switch and the stop above.
                    UndoManager.Undo();
                }
                break;
            case eTool.Redo:
                {
                    UndoManager.Redo();
                }
                break;
        }
    }//---fct
}//---class
