/*
 * Static coordinator for two alternative screen arrangements. `Init` must run first: it caches the
 * two layout roots and the three content panels under `Canvas`, all found at their `Layout1`
 * positions, and then restores the saved settings. `DisplayLayout` reparents the three panels into
 * the slots of the chosen root, stretches them to their anchors, schedules a one-frame-later
 * refresh of the timeline, video preview, tags, text zones and shapes, and saves. Panel sizes are
 * the `minWidth`/`minHeight` of `LayoutElement`s and round-trip through `PlayerPrefs` in
 * `SaveConfiguration` and `LoadConfiguration`.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DaldeVio;


/// <summary>
/// Gère les différents systèmes de layout, objets parents 
/// </summary>
public class LayoutManager
{
    public enum eLayout
    {
        Affichage1,
        Affichage2
    }

    /// <summary>
    /// Starts as `Affichage1`. It is changed only by `DisplayLayout` and `LoadConfiguration`, and
    /// it is read by the save code and the `GetPath_` helpers.
    /// </summary>
    private static eLayout mCurrentLayout = eLayout.Affichage1;

    // Parties
    static GameObject mPart_RootAffichage1;
    static GameObject mPart_RootAffichage2;

    static GameObject mPart_Zone;
    static GameObject mPart_Screen;
    static GameObject mPart_Timeline;

    public static void Init()
    {
        // `GameObject.Find` only finds active objects, so `Canvas` must be active when `Init`
        // runs. A missing child makes `.gameObject` throw.
        mPart_RootAffichage1 = GameObject.Find("Canvas").transform.Find("Layout1").gameObject;
        mPart_RootAffichage2 = GameObject.Find("Canvas").transform.Find("Layout2").gameObject;

        mPart_Zone = GameObject.Find("Canvas").transform.Find("Layout1/TopPart/HorizontalLayout/LeftPart/Content_Zone").gameObject;
        mPart_Screen = GameObject.Find("Canvas").transform.Find("Layout1/TopPart/HorizontalLayout/RightPart/Content_Screen").gameObject;
        mPart_Timeline = GameObject.Find("Canvas").transform.Find("Layout1/DownPart/Content_Timeline").gameObject;

        // When no layout was ever saved, `LoadConfiguration` returns early and `DisplayLayout` is
        // not called, so the scene keeps its authored arrangement.
        LoadConfiguration();
    }

    public static void Process()
    {

    }

    public static void DisplayLayout(eLayout l)
    {
        switch (l)
        {
            case eLayout.Affichage1:
                {
                    // Affike le root
                    mPart_RootAffichage1.SetActive(true);
                    mPart_RootAffichage2.SetActive(false);

                    mPart_Zone.transform.SetParent(mPart_RootAffichage1.transform.Find("TopPart/HorizontalLayout/LeftPart"));
                    // Zeroing both offsets makes the panel's rectangle coincide with its anchor
                    // rectangle. With stretched anchors this fills the new slot whatever offsets
                    // the panel carried from its previous parent.
                    mPart_Zone.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                    mPart_Zone.GetComponent<RectTransform>().offsetMax = Vector2.zero;

                    mPart_Screen.transform.SetParent(mPart_RootAffichage1.transform.Find("TopPart/HorizontalLayout/RightPart"));
                    mPart_Screen.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                    mPart_Screen.GetComponent<RectTransform>().offsetMax = Vector2.zero;

                    mPart_Timeline.transform.SetParent(mPart_RootAffichage1.transform.Find("DownPart"));
                    mPart_Timeline.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                    mPart_Timeline.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                }
                break;
            case eLayout.Affichage2:
                {
                    // Affike le root
                    mPart_RootAffichage1.SetActive(false);
                    mPart_RootAffichage2.SetActive(true);

                    mPart_Zone.transform.SetParent(mPart_RootAffichage2.transform.Find("LeftPart"));
                    mPart_Zone.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                    mPart_Zone.GetComponent<RectTransform>().offsetMax = Vector2.zero;

                    mPart_Screen.transform.SetParent(mPart_RootAffichage2.transform.Find("RightPart/VerticalLayout/TopPart"));
                    mPart_Screen.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                    mPart_Screen.GetComponent<RectTransform>().offsetMax = Vector2.zero;

                    mPart_Timeline.transform.SetParent(mPart_RootAffichage2.transform.Find("RightPart/VerticalLayout/DownPart"));
                    mPart_Timeline.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                    mPart_Timeline.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                }
                break;
        }

        // Runs through `AsynchronousTaskManager` with a count of 1 instead of directly. It is the
        // same refresh sequence as `OnUserUseHandToChangeSize` plus `UpdateGraduations`, minus the
        // save, which runs immediately below.
        AsynchronousTaskManager.ExecuteInSomeFrames(
            1,
            (o) =>
            {
                // On met à jour certaine chose
                MainLogicEditeur.mTimeLine.UpdateGraduations();
                MainLogicEditeur.mTimeLine.UpdateCurseurPosition();
                MainLogicEditeur.mTimeLine.UpdateCurseurPositionVideoPreview();

                MainLogicEditeur.mTimeLine.lecteurVideoTimeline.SetVideoRatio(MimeVex.Settings.VideoRatio);
                MainLogicEditeur.mTimeLine.lecteurVideoTimeline.UpdateAllPlaneUI();

                MimeVex.TagsManager.UpdateTagsUIFactor();
                MimeVex.TextZoneClipManager.Redraw();
                MimeVex.ShapeManager.Redraw();
            },
            null);

        // Recorded after reparenting so the save stores the layout just shown. When reached from
        // `LoadConfiguration`, it writes the just-loaded values back unchanged.
        mCurrentLayout = l;

        SaveConfiguration();
    }

    /// <summary>
    /// Méthode appellé indirectement par chacune des poignées que l'on bouge à la souris
    /// </summary>
    public static void OnUserUseHandToChangeSize()
    {
        // Met à jour le cadre vidéo de la Preview
        
        MainLogicEditeur.mTimeLine.lecteurVideoTimeline.SetVideoRatio(MimeVex.Settings.VideoRatio);
        MainLogicEditeur.mTimeLine.lecteurVideoTimeline.UpdateAllPlaneUI();

        MainLogicEditeur.mTimeLine.UpdateCurseurPosition();
        MainLogicEditeur.mTimeLine.UpdateCurseurPositionVideoPreview();


        MimeVex.TagsManager.UpdateTagsUIFactor();


        MimeVex.TextZoneClipManager.Redraw();
        MimeVex.ShapeManager.Redraw();

        
        // Called on every drag step of a `LayoutHand`, so `PlayerPrefs` is written once per mouse
        // movement during a resize.
        SaveConfiguration();
    }


    /// <summary>
    /// Stores the layout index and four sizes: `Layout1`'s left-part width and top-part height, and
    /// `Layout2`'s top-part height and left-part width. Both roots are saved regardless of which
    /// one is current, so switching layouts keeps each arrangement's sizes.
    /// </summary>
    public static void SaveConfiguration()
    {
        PlayerPrefs.SetInt("CurrentLayout", (int)mCurrentLayout);

        float smallestValue = 0;

        smallestValue = mPart_RootAffichage1.transform.Find("TopPart/HorizontalLayout/LeftPart").GetComponent<LayoutElement>().minWidth;
        PlayerPrefs.SetFloat("Layout1_LeftPart", smallestValue);

        smallestValue = mPart_RootAffichage1.transform.Find("TopPart").GetComponent<LayoutElement>().minHeight;
        PlayerPrefs.SetFloat("Layout1_TopPart", smallestValue);

        smallestValue = mPart_RootAffichage2.transform.Find("RightPart/VerticalLayout/TopPart").GetComponent<LayoutElement>().minHeight;
        PlayerPrefs.SetFloat("Layout2_TopPart", smallestValue);

        smallestValue = mPart_RootAffichage2.transform.Find("LeftPart").GetComponent<LayoutElement>().minWidth;
        PlayerPrefs.SetFloat("Layout2_LeftPart", smallestValue);
    }

    public static void LoadConfiguration()
    {
        // Only the `CurrentLayout` key is checked. The four float keys are read without their own
        // check, and any missing one reads as 0 from `GetFloat` and becomes that panel's minimum
        // size.
        if (!PlayerPrefs.HasKey("CurrentLayout"))
        {
            return;
        }


        // The stored int is cast without a range check. A value other than 0 or 1 matches no case
        // in `DisplayLayout`, and the `GetPath_` helpers then return `string.Empty`.
        mCurrentLayout = (eLayout)PlayerPrefs.GetInt("CurrentLayout");


        float smallestValue = 0;

        smallestValue = PlayerPrefs.GetFloat("Layout1_LeftPart");
        mPart_RootAffichage1.transform.Find("TopPart/HorizontalLayout/LeftPart").GetComponent<LayoutElement>().minWidth = smallestValue;

        smallestValue = PlayerPrefs.GetFloat("Layout1_TopPart");
        mPart_RootAffichage1.transform.Find("TopPart").GetComponent<LayoutElement>().minHeight = smallestValue;

        smallestValue = PlayerPrefs.GetFloat("Layout2_TopPart");
        mPart_RootAffichage2.transform.Find("RightPart/VerticalLayout/TopPart").GetComponent<LayoutElement>().minHeight = smallestValue;

        smallestValue = PlayerPrefs.GetFloat("Layout2_LeftPart");
        mPart_RootAffichage2.transform.Find("LeftPart").GetComponent<LayoutElement>().minWidth = smallestValue;


        DisplayLayout(mCurrentLayout);
    }


    /// <summary>
    /// Each `GetPath_` helper returns a path below `Canvas` that ends in a slash, ready for a child
    /// name to be appended. The two strings mirror where `DisplayLayout` parents `mPart_Zone`,
    /// `mPart_Screen` and `mPart_Timeline` for each layout.
    /// </summary>
    public static string GetPath_Chutier()
    {
        switch (mCurrentLayout)
        {
            case eLayout.Affichage1:
                return "Layout1/TopPart/HorizontalLayout/LeftPart/Content_Zone/Onglets/Chutier/";
            case eLayout.Affichage2:
                return "Layout2/LeftPart/Content_Zone/Onglets/Chutier/";
            default:
                return string.Empty;
        }
    }

    public static string GetPath_VisuSequence()
    {
        switch (mCurrentLayout)
        {
            case eLayout.Affichage1:
                return "Layout1/TopPart/HorizontalLayout/RightPart/Content_Screen/VisuSequence/";
            case eLayout.Affichage2:
                return "Layout2/RightPart/VerticalLayout/TopPart/Content_Screen/VisuSequence/";
            default:
                return string.Empty;
        }
    }

    public static string GetPath_VisuChutier()
    {
        switch (mCurrentLayout)
        {
            case eLayout.Affichage1:
                return "Layout1/TopPart/HorizontalLayout/RightPart/Content_Screen/VisuChutier/";
            case eLayout.Affichage2:
                return "Layout2/RightPart/VerticalLayout/TopPart/Content_Screen/VisuChutier/";
            default:
                return string.Empty;
        }
    }

    public static string GetPath_Timeline()
    {
        switch (mCurrentLayout)
        {
            case eLayout.Affichage1:
                return "Layout1/DownPart/Content_Timeline/Timeline/";
            case eLayout.Affichage2:
                return "Layout2/RightPart/VerticalLayout/DownPart/Content_Timeline/Timeline/";
            default:
                return string.Empty;
        }
    }
    public static string GetPath_Zone()
    {
        switch (mCurrentLayout)
        {
            case eLayout.Affichage1:
                return "Layout1/TopPart/HorizontalLayout/LeftPart/Content_Zone/VerticalLayout/ZoneOptions/";
            case eLayout.Affichage2:
                return "Layout2/LeftPart/Content_Zone/VerticalLayout/ZoneOptions/";
            default:
                return string.Empty;
        }
    }
}
