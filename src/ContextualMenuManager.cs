using MimeVex;
using DaldeVio;
using DaldeVio.nsFileExplorer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Static menu shared by every right-click target and drop-down; only one menu exists at a time, so
/// opening a new one clears the previous entries.
/// </summary>
public class ContextualMenuManager
{
    public enum eContextualMenuTarget
    {
        FileExplorer_File,  // clic droit sur un item dans la file explorer
        FileExplorer_Folder,// clic droit sur un item dans la file explorer
        VideoLine,          // clic droit est l'espace vide derriere la vido line
        AudioLine,          // clic droit est l'espace vide derriere l'audio line
        TagsLine,           // clic droit est l'espace vide derriere la tag line
        MarkerLine,         // clic droit est l'espace vide derriere la marker line
        ClipVideo,          // clic droit sur un item video
        ClipAudio,          // clic droit sur un item audio
        ClipText,           // clic droit sur un item text
        MarkerInLine,       // clic droit sur un marqueur
        TagInLine,          // clic droit sur un marqueur
        Screen,             // clic droit sur l'ecran  noir
        VideoInScreen,      // clic droit sur la video qui est a l'ecran
        TagInScreen,        // clic droit sur tag qui est a l'ecran
        ClipImage,          // clic droit sur un item image
        Menu_Fichier,       // clic sur le menu fichier
        Menu_Edition,       // clic sur le menu edition
        Menu_Affichage,     // clic sur le menu affichage
        Menu_Aide,          // clic sur le menu aide
    }
    
    public enum eItemAction
    {
        AddTagChoixSimple,
        AddTagChoixMultiple,
        AddTagUniversel,
        AddTagCibles,
        AddMarker,
        FileExplorerDeleteItem,
        FileExplorerRenameItem,
        FileExplorerShowInExplorerItem,
        ClipVideoDelete,
        ClipAudioDelete,
        ClipTextDelete,
        ClipImageDelete,
        TagDelete,
        MarkerDelete,
        TagEdit,
        VideoCrop1,
        VideoCrop2,
        CreateTextZone,
        NouvelleSequence,
        NouveauProjet,
        OuvrirProjet,
        FermerProjet,
        ProjectSettings,
        Enregistrer,
        EnregistrerSous,
        ClonerSequence,
        Parametres,
        Exporter,
        Quitter,
        Annuler,
        Refaire,
        Affichage1,
        Affichage2,
        Aide,
        OpenLogsFolder,
        About,
    }
    
    public enum eMode
    {
        ContextualMenu,
        StandardMenu,
    }
    
    private static GameObject mMenu;

    private static Vector2 mMousePositionAtOpenMenu;
    private static GameObject mGameobjectClicedAtOpenMenu;
    private static ContextualMenuManager.eMode mCurrentMode;

    /// <summary>
    /// Must run before any other member, since every method dereferences mMenu; throws if "Canvas"
    /// or "ContextualMenu/Menu" is missing from the scene.
    /// </summary>
    public static void Init()
    {
	    mMenu = GameObject.Find("Canvas").transform.Find("ContextualMenu/Menu").gameObject;

        // The container is activated once here; afterwards only Menu and Back are toggled by Show.
        mMenu.transform.parent.gameObject.SetActive(true);

        Show(false);

        // permet d'interagir avec le menu avec la souris exterrieure no clicante
        mMenu.transform.parent.Find("Back").GetComponent<Button>().onClick.AddListener(delegate {
            CloseMenu();
        });
    }

    /// <summary>
    /// Meant to be called every frame; does nothing while the menu is hidden or has no entries.
    /// </summary>
    public static void Process()
    {
        if (mMenu.activeInHierarchy && mMenu.transform.childCount > 0)
        {
            switch (mCurrentMode)
            {
                case eMode.ContextualMenu:
                    // si la souris sort du popup je le ferme
                    if (UITools.ScreenPointIsInRect(mMenu, Input.mousePosition))
                    {
                        // si je suis dans le popup on ignore l'event
                    }
                    else
                    {
                        CloseMenu();
                    }
                    break;

                case eMode.StandardMenu:
                    // je ferme le menu que quand le panel (a ecran) est clique pour permettre d'interagir avec la vido via la souris
                    break;
            }
        }
    }

    /// <summary>
    /// Menu and Back are always shown or hidden together; a visible Back without the menu would
    /// swallow clicks.
    /// </summary>
    public static void Show(bool show)
    {
        Debug.Log("ContextualMenu Show: " + show);
	    mMenu.SetActive(show);
        mMenu.transform.parent.Find("Back").gameObject.SetActive(show);
    }

    public static void RemoveAllItemInMenu()
    {
        // DestroyImmediate is needed because Destroy is deferred, childCount would never drop and
        // the loop would not end.
        while (mMenu.transform.childCount > 0)
        {
            Object.DestroyImmediate(mMenu.transform.GetChild(0).gameObject);
	    }
    }

    /// <summary>
    /// Must run after every AddItemInMenu call: the first entry loses its divider, then the top cap
    /// goes first and the bottom cap last.
    /// </summary>
    public static void ArrangeMenu()
    {
        // Only the first real entry is changed, before AddTopInMenu moves it to index 1.
        if (mMenu.transform.childCount >= 1)mMenu.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/NewUI2017/MenuContextuel/item_background_dividerNo");
        AddTopInMenu();
        AddDownInMenu();
    }

    /// <summary>
    /// Sprite and text keys are built from the enum name, so renaming an eItemAction value needs
    /// matching "icon_" textures and "Editeur_MenuContextuel_" strings ("_T" holds the shortcut
    /// text).
    /// </summary>
    public static void AddItemInMenu(eContextualMenuTarget fromTarget, eItemAction act)
    {
        var go = Object.Instantiate( Resources.Load<GameObject>("Prefabs/NewUI2017/MenuContextuel/ItemContextualMenu") );

        go.transform.SetParent(mMenu.transform, false);
        UITools.ResetScale(go, true);

        // fromTarget and act are captured per entry, so each button keeps the target it was opened
        // for.
        go.GetComponent<Button>().onClick.AddListener(delegate {
            OnSelectAction( fromTarget, act );
        });

        go.transform.Find("Image/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/NewUI2017/MenuContextuel/icon_" + act);
        go.transform.Find("Textes/Text").GetComponent<Text>().text = Localisation.GetString("Editeur_MenuContextuel_" + act, false);
        go.transform.Find("Textes/Touches").GetComponent<Text>().text = Localisation.GetString("Editeur_MenuContextuel_" + act + "_T", false);
        go.transform.Find("Image").GetComponent<Image>().color = new Color32(232, 232, 232, 255);
        go.transform.Find("Image/Image").GetComponent<Image>().color = new Color32(144, 144, 144, 255);
        Debug.Log("AddItemInMenu " + act);
    }

    public static void AddTopInMenu()
    {
        var go = Object.Instantiate(Resources.Load<GameObject>("Prefabs/NewUI2017/MenuContextuel/ItemContextualMenuUp"));

        go.transform.SetParent(mMenu.transform, false);
        // The top cap is moved to first sibling because it is added after the entries.
        go.transform.SetAsFirstSibling();
        UITools.ResetRectTransform(go);
    }

    public static void AddDownInMenu()
    {
        var go = Object.Instantiate(Resources.Load<GameObject>("Prefabs/NewUI2017/MenuContextuel/ItemContextualMenuDown"));

        go.transform.SetParent(mMenu.transform, false);
        UITools.ResetRectTransform(go);
    }

    /// <summary>
    /// Every action closes the menu afterwards, including unknown ones that fall through the
    /// switch.
    /// </summary>
    public static void OnSelectAction(eContextualMenuTarget fromTarget, eItemAction act)
    {
        Debug.Log("Done Action: " + act);

        switch (act)
        {
            case eItemAction.NouveauProjet:
                EventsManagerEditeur.OnNewProject();
                break;
            case eItemAction.OuvrirProjet:
                EventsManagerEditeur.OnOpenProject();
                break;
            case eItemAction.FermerProjet:
                EventsManagerEditeur.OnCloseProject();
                break;
            case eItemAction.ProjectSettings:
                EventsManagerEditeur.OnProjectSettings();
                break;
            case eItemAction.NouvelleSequence:
                EventsManagerEditeur.OnNewSequence();
                break;
            case eItemAction.Enregistrer:
                EventsManagerEditeur.OnSaveSequence(null);
                break;
            case eItemAction.EnregistrerSous:
                EventsManagerEditeur.OnSaveAsSequence(null);
                break;
            case eItemAction.ClonerSequence:
                EventsManagerEditeur.OnCloneSequence();
                break;
            case eItemAction.Parametres:
                WindowParametres.Open(null);
                break;
            case eItemAction.Exporter:
                WindowExport.Open(null, false);
                break;
            case eItemAction.Quitter:
                EventsManagerEditeur.OnQuit();
                break;

            case eItemAction.Annuler:
                UndoManager.Undo();
                break;
            case eItemAction.Refaire:
                UndoManager.Redo();
                break;

            case eItemAction.Affichage1:
                LayoutManager.DisplayLayout(LayoutManager.eLayout.Affichage1);
                break;
            case eItemAction.Affichage2:
                LayoutManager.DisplayLayout(LayoutManager.eLayout.Affichage2);
                break;

            case eItemAction.Aide:
                EventsManagerEditeur.OnHelp();
                break;
            case eItemAction.OpenLogsFolder:
                EventsManagerEditeur.OnOpenLogsFolder();
                break;
            case eItemAction.About:
                WindowAbout.Open(null);
                break;

            case eItemAction.AddTagUniversel:
                // On the screen the raw mouse position is passed; from the timeline it is turned
                // into milliseconds, so the handlers get different kinds of argument.
                if(fromTarget == eContextualMenuTarget.Screen || fromTarget == eContextualMenuTarget.VideoInScreen)
                {// si je suis a l'ecran je recupere la position de la souris
                    EventsManagerEditeur.OnAddSimpleTag( mMousePositionAtOpenMenu );
                }
                else
                {// si je suis dans la timeline je recupere l'endroit oui'on a clique puis position
                    // Uses the mouse position stored at opening, not the current one, since the
                    // pointer has moved onto the menu entry.
                    var ms_positionplayhead1 = MainLogicEditeur.mTimeLine.ConvertScreenPositionToMs(mMousePositionAtOpenMenu.x);
                    EventsManagerEditeur.OnAddSimpleTag( ms_positionplayhead1 );
                }
                break;
            case eItemAction.AddTagChoixSimple:
                if (fromTarget == eContextualMenuTarget.Screen || fromTarget == eContextualMenuTarget.VideoInScreen)
                {// si je suis a l'ecran je recupere la position de la souris
                    EventsManagerEditeur.OnAddSingleChoiseTag(mMousePositionAtOpenMenu);
                }
                else
                {// si je suis dans la timeline je recupere l'endroit oui'on a clique puis position
                    var ms_positionplayhead2 = MainLogicEditeur.mTimeLine.ConvertScreenPositionToMs(mMousePositionAtOpenMenu.x);
                    EventsManagerEditeur.OnAddSingleChoiseTag(ms_positionplayhead2);
                }
                break;
            case eItemAction.AddTagChoixMultiple:
                if (fromTarget == eContextualMenuTarget.Screen || fromTarget == eContextualMenuTarget.VideoInScreen)
                {// si je suis a l'ecran je recupere la position de la souris
                    EventsManagerEditeur.OnAddMultiChoiseTag(mMousePositionAtOpenMenu);
                }
                else
                {// si je suis dans la timeline je recupere l'endroit oui'on a clique puis position
                    var ms_positionplayhead3 = MainLogicEditeur.mTimeLine.ConvertScreenPositionToMs(mMousePositionAtOpenMenu.x);
                    EventsManagerEditeur.OnAddMultiChoiseTag(ms_positionplayhead3);
                }
                break;
            case eItemAction.AddTagCibles:
                if (fromTarget == eContextualMenuTarget.Screen || fromTarget == eContextualMenuTarget.VideoInScreen)
                {// si je suis a l'ecran je recupere la position de la souris
                    EventsManagerEditeur.OnAddCiblesTag(mMousePositionAtOpenMenu);
                }
                else
                {// si je suis dans la timeline je recupere l'endroit oui'on a clique puis position
                    var ms_positionplayhead4 = MainLogicEditeur.mTimeLine.ConvertScreenPositionToMs(mMousePositionAtOpenMenu.x);
                    EventsManagerEditeur.OnAddCiblesTag(ms_positionplayhead4);
                }
                break;
                
            case eItemAction.AddMarker:
                // From a timeline line the marker goes where the click was; from anywhere else it
                // goes at the playhead.
                if(fromTarget == eContextualMenuTarget.MarkerLine || fromTarget == eContextualMenuTarget.VideoLine || fromTarget == eContextualMenuTarget.AudioLine || fromTarget == eContextualMenuTarget.TagsLine)
                {// si je suis dans la timeline je recupere l'endroit oui'on a clique puis position
                    var ms_positionplayhead5 = MainLogicEditeur.mTimeLine.ConvertScreenPositionToMs(mMousePositionAtOpenMenu.x);
                    EventsManagerEditeur.OnAddMarker(ms_positionplayhead5);
                }
                else
                {// si je suis a l'ecran je recupere le temps ou est le playhead
                    var ms_positionplayhead5 = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();
                    EventsManagerEditeur.OnAddMarker(ms_positionplayhead5);
                }
                break;

            // The clicked object may carry any of the three file-explorer line components; each
            // one present gets the action.
            case eItemAction.FileExplorerDeleteItem:
                {
                    var fl = mGameobjectClicedAtOpenMenu.GetComponent<LineOfFileList>();
                    var vl = mGameobjectClicedAtOpenMenu.GetComponent<LineOfVigneteList>();
                    var tl = mGameobjectClicedAtOpenMenu.GetComponent<LineOfTree>();
                    if (fl != null)
                    {
                        FileExplorer.DeleteItem(fl.mItem, true, null);
                    }
                    if (vl != null)
                    {
                        FileExplorer.DeleteItem(vl.mItem, true, null);
                    }
                    if (tl != null)
                    {
                        FileExplorer.DeleteItem(tl.mItem, true, null);
                    }
                    break;
                }
            case eItemAction.FileExplorerRenameItem:
                {
                    var fl = mGameobjectClicedAtOpenMenu.GetComponent<LineOfFileList>();
                    var vl = mGameobjectClicedAtOpenMenu.GetComponent<LineOfVigneteList>();
                    var tl = mGameobjectClicedAtOpenMenu.GetComponent<LineOfTree>();

                    if (fl != null)
                    {
                        FileExplorer.RenameItem(fl.mItem);
                    }
                    if (vl != null)
                    {
                        FileExplorer.RenameItem(vl.mItem);
                    }
                    if (tl != null)
                    {
                        FileExplorer.RenameItem(tl.mItem);
                    }
                    break;
                }
            case eItemAction.FileExplorerShowInExplorerItem:
                {
                    var fl = mGameobjectClicedAtOpenMenu.GetComponent<LineOfFileList>();
                    var vl = mGameobjectClicedAtOpenMenu.GetComponent<LineOfVigneteList>();
                    var tl = mGameobjectClicedAtOpenMenu.GetComponent<LineOfTree>();

                    if (fl != null)
                    {
                        FileExplorer.ShowInExplorer(fl.mItem);
                    }
                    if (vl != null)
                    {
                        FileExplorer.ShowInExplorer(vl.mItem);
                    }
                    if (tl != null)
                    {
                        FileExplorer.ShowInExplorer(tl.mItem);
                    }
                    break;
                }
            case eItemAction.ClipVideoDelete:
            case eItemAction.ClipAudioDelete:
            case eItemAction.ClipTextDelete:
            case eItemAction.ClipImageDelete:
                    // The four clip-delete actions share one path through MediaItemBehavior.
                    var MediaBehavior = mGameobjectClicedAtOpenMenu.GetComponent<DaldeVio.nsVideoLine.MediaItemBehavior>();
                    if (MediaBehavior != null)
                    {
                        EventsManagerEditeur.OnClicDeleteItemInLine(MediaBehavior.mMediaItem);
                    }
                    break;
            case eItemAction.TagDelete:
                {
                    var tag = mGameobjectClicedAtOpenMenu.GetComponent<TagBehavior>();
                    var tagitem = mGameobjectClicedAtOpenMenu.GetComponent<TagItemBehavior>();
                    if (tag != null)
                    {
                        EventsManagerEditeur.OnClicDeleteItemInLine(tag.mTagMarqueurOnTimeline);
                    }
                    if (tagitem != null)
                    {
                        EventsManagerEditeur.OnClicDeleteItemInLine(tagitem.mTagMarqueurOnTimeline);
                    }
                    break;
                }
            case eItemAction.MarkerDelete:
                {
                    var tag = mGameobjectClicedAtOpenMenu.GetComponent<MarkerBehavior>();
                    if (tag != null)
                    {
                        tag.mMarkerItem.markerLine.RemoveItemInLine(tag.mMarkerItem);
                    }
                    break;
                }
            case eItemAction.TagEdit:
                {
                        EventsManagerEditeur.OnNotImplemented("");
                        break;
                }
            case eItemAction.VideoCrop1:
                EventsManagerEditeur.OnCrop1();
                break;
            case eItemAction.VideoCrop2:
                EventsManagerEditeur.OnCrop2();
                break;

            case eItemAction.CreateTextZone:
                {
                    var ms_positionplayhead20 = MainLogicEditeur.mTimeLine.ConvertScreenPositionToMs(mMousePositionAtOpenMenu.x);
                    // Expects the clicked object to sit two levels below a VideoLine; otherwise
                    // nothing is created.
                    var line = mGameobjectClicedAtOpenMenu.transform.parent.parent.GetComponent<DaldeVio.nsVideoLine.VideoLine>();
                    if (line != null)
                    {
                        var mediaitem = MainLogicEditeur.mTimeLine.AddVideoInTimeline(
                            line,
                            ms_positionplayhead20,
                            FileExplorer.GetItemNewText())
                            as DaldeVio.nsVideoLine.TextItem;
                    }
                    break;
                }
        }
        CloseMenu();
    }

    public static void OpenMenu( eContextualMenuTarget target, GameObject go, eMode mode)
    {
        OpenMenu(target, go, mode, Vector2.zero);
    }
    /// <summary>
    /// screenPos is used only in StandardMenu mode; contextual mode reads Input.mousePosition.
    /// </summary>
    public static void OpenMenu( eContextualMenuTarget target, GameObject go, eMode mode, Vector2 screenPos)
    {
        Debug.Log("OpenMenu : " + target + "  mode=" + mode + "    pos="+screenPos);

        // je memorise l'item sur lequel j'ai ouvert le menu contextuel
        mGameobjectClicedAtOpenMenu = go;

        // je memorise la position de souris a l'ouverture du menu contextuel
        mMousePositionAtOpenMenu = Input.mousePosition;
        mCurrentMode = mode;

        // je clean le menu contextuel
        RemoveAllItemInMenu();

        // je rempli le menu avec des elements en fonction de cible du clic
        switch (target)
        {
            case eContextualMenuTarget.Menu_Fichier:
                // File, edit, view and help menus open only in Editor mode; returning here
                // leaves the menu emptied but hidden.
                if (MimeVex.MainLogicBase.GetMode() != MimeVex.MainLogicBase.eMode.Editor) return;
                AddItemInMenu(target, eItemAction.NouveauProjet);
                AddItemInMenu(target, eItemAction.OuvrirProjet);
                AddItemInMenu(target, eItemAction.FermerProjet);
                AddItemInMenu(target, eItemAction.ProjectSettings);
                AddItemInMenu(target, eItemAction.NouvelleSequence);
                AddItemInMenu(target, eItemAction.Enregistrer);
                AddItemInMenu(target, eItemAction.ClonerSequence);
                AddItemInMenu(target, eItemAction.Parametres);
                AddItemInMenu(target, eItemAction.Exporter);
                AddItemInMenu(target, eItemAction.Quitter);
                break;
            case eContextualMenuTarget.Menu_Edition:
                if (MimeVex.MainLogicBase.GetMode() != MimeVex.MainLogicBase.eMode.Editor) return;
                AddItemInMenu(target, eItemAction.Annuler);
                AddItemInMenu(target, eItemAction.Refaire);
                break;
            case eContextualMenuTarget.Menu_Affichage:
                if (MimeVex.MainLogicBase.GetMode() != MimeVex.MainLogicBase.eMode.Editor) return;
                AddItemInMenu(target, eItemAction.Affichage1);
                AddItemInMenu(target, eItemAction.Affichage2);
                break;
            case eContextualMenuTarget.Menu_Aide:
                if (MimeVex.MainLogicBase.GetMode() != MimeVex.MainLogicBase.eMode.Editor) return;
                AddItemInMenu(target, eItemAction.Aide);
                AddItemInMenu(target, eItemAction.OpenLogsFolder);
                AddItemInMenu(target, eItemAction.About);
                break;

            case eContextualMenuTarget.FileExplorer_File:
            case eContextualMenuTarget.FileExplorer_Folder:
                AddItemInMenu(target, eItemAction.FileExplorerDeleteItem);
                AddItemInMenu(target, eItemAction.FileExplorerRenameItem);
                AddItemInMenu(target, eItemAction.FileExplorerShowInExplorerItem);
                break;
            // Targets without a case here (clips, tags, markers, screen) return with the menu
            // emptied and not shown.
            default:
                return;
        }

        // Entries must exist before sizing and placement, since GetSizeRect reads the menu.
        ArrangeMenu();

        switch (mCurrentMode)
        {
            case eMode.ContextualMenu:
                {// je repositionne a la souris
                    // j'enleve un petit offset a la souris car il ne faut pas que ca soit pile sous la souris sinon le OnMouseEnter est declench tout de se suite et ferme le popup
                    Vector2 pos = UITools.ScreenPosition_to_UiInRectangle(mMenu.transform.parent.gameObject, Input.mousePosition - new Vector3(10, -10, 0));

                    Vector2 menu_to_move = UITools.GetSizeRect(mMenu);
                    Vector2 canvas_res = UITools.GetCanvasResolution(mMenu);

                    // si je sors en bas je remonte
                    if (pos.y - menu_to_move.y < 0)
                    {
                        // If the bottom would go below 0 the menu is lifted; with a height of 200
                        // it is placed at y = 210.
                        pos.y = menu_to_move.y + 10;
                    }

                    // si je sors a droite je decalle vers la gauche
                    if (pos.x + menu_to_move.x > canvas_res.x)
                    {
                        // Shifted left by its width minus 30; with a width of 180 x drops by 150.
                        pos.x -= (menu_to_move.x - 30);
                    }

                    UITools.SetPosition(mMenu, pos);
                }
                break;

            case eMode.StandardMenu:
                {// je repositionne juste sous le btn
                    // Placed 35 px below the button's screen position.
                    Vector2 pos = UITools.ScreenPosition_to_UiInRectangle(mMenu.transform.parent.gameObject, screenPos + new Vector2(0, -35));
                    UITools.SetPosition(mMenu, pos);
                }
                break;
        }

        Show(true);
    }
    public static void CloseMenu()
    {
        Debug.Log("CloseMenu");
        Show(false);
    }
}
