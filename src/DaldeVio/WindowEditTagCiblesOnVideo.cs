/*
 * Runs one editor window, built from static state, for a Tag whose content is cibles, zones and
 * titres drawn over a still frame of the video. Init finds every widget once by its fixed path
 * under "Canvas" and wires the listeners. Open loads a Tag into the widgets, rebuilds its zones,
 * cibles and titres from the Tag's statements text, grabs a screenshot at the tag's position as
 * the background and animates the window in. The Done button runs CheckCoherence, then writes the
 * widgets back through UpdateTagFromUI and closes. Init must run before any widget is touched, so
 * IsOpen, Open, Close and Show call it when mRoot is still null.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using MimeVex;
using Cible = CiblesOnVideo.Cible;
using Zone = CiblesOnVideo.Zone;
using Titre_OLD = CiblesOnVideo.Titre_OLD;

namespace DaldeVio
{


    /// <summary>
    /// Every member is static, so there is one window and one edited Tag at a time, shared by all
    /// callers.
    /// </summary>
    public class WindowEditTagCiblesOnVideo
    {
        //---------------------
        static WindowBase mBase;
        /// <summary>
        /// Stays null until Init runs, and serves as the "initialised" flag checked by Process,
        /// IsOpen, Open, Close and Show.
        /// </summary>
        static GameObject mRoot = null;

        /// <summary>
        /// Its text becomes the Tag's label, and CheckCoherence requires it to be non-empty.
        /// </summary>
        static GameObject mInputField_Label = null;
        /// <summary>
        /// Turned on automatically whenever auto-launch or the video loop is switched on, but never
        /// turned off by them.
        /// </summary>
        static GameObject mTogle_PauseVideo = null;

        static GameObject mInputField_Categorie = null;
        /// <summary>
        /// UpdateTagFromUI reads the category from the text of this dropdown's selected option.
        /// </summary>
        static GameObject mDropdown_Categorie = null;

        static GameObject mTogle_AutoLaunchContent = null;
        /// <summary>
        /// When on, this forces pause and auto-launch on, and it needs a start-to-end span of at
        /// least the loop minimum.
        /// </summary>
        static GameObject mTogle_VideoLoopDuringTagLifetime = null;
        static GameObject mTogle_NeverDie = null;
        static GameObject mTogle_InfiniteWakeUp = null;
        /// <summary>
        /// The start and end fields hold time text that Tag.IsValidStringMS validates and
        /// Tag.String2MS2 turns into a float.
        /// </summary>
        static GameObject mInputField_Start = null;
        static GameObject mInputField_End = null;
        /// <summary>
        /// Optional: an empty text passes the checks; otherwise MarkerManager.IsValidTimeField must
        /// accept it.
        /// </summary>
        static GameObject mInputField_ActionOnAllCorrect = null;
        static GameObject mInputField_ActionOnError = null;
        static GameObject mInputField_Path = null;

        static GameObject mTogle_UseImage = null;
        static GameObject mImage = null;

        /// <summary>
        /// Fills the video area; SetVideoRatio insets mBackgroundGoodSize inside it to match the
        /// video's aspect, and the Image child shows the screenshot.
        /// </summary>
        static GameObject mBackground = null;
        static GameObject mBackgroundGoodSize = null;
        static GameObject mBackgroundGoodSizeImage = null;

        /// <summary>
        /// Holds the screenshot shown behind the cibles; Open destroys the previous one before
        /// taking a new one, so only one is held.
        /// </summary>
        static Texture2D mTextureOfVideo = null;

        /// <summary>
        /// Each Cible is given both parents: this grid in the step-4 panel and mRootCiblesVideo
        /// over the frame.
        /// </summary>
        static GameObject mRootCibles = null;
        static GameObject mRootCiblesVideo = null;
        static GameObject mRootZoneVideo = null;
        static GameObject mRootTitres = null;
        static GameObject mRootEtape4 = null;

        /// <summary>
        /// Each list mirrors the children of its root; Open empties the roots and the lists
        /// together, so they start in step.
        /// </summary>
        private static List<Cible> mCiblesList = new List<Cible>();
        private static List<Zone> mZonesList = new List<Zone>();
        private static List<Titre_OLD> mTitresList = new List<Titre_OLD>();

        /// <summary>
        /// An eight-colour palette; each cible takes one, so a colour links a cible to the zones it
        /// has been dropped on.
        /// </summary>
        public static Color[] mColorsStaticForCibles = { Color.red,
                                                            Color.green,
                                                            Color.blue,
                                                            Color.cyan,
                                                            Color.magenta,
                                                            Color.yellow,
                                                            new Color(1f,0.5f, 0f),
                                                            new Color(0f,0.5f, 0f) };
        /// <summary>
        /// A pool taken from the front and returned to the back. After Open it holds red to dark
        /// green in declared order; adding three cibles takes red, green and blue, and deleting the
        /// green one appends it after dark green, so the next cible gets cyan.
        /// </summary>
        private static List<Color> mUnusedColors = new List<Color>();

        /// <summary>
        /// Set by a cible's first (Cible,int) handler and cleared by its third; while it is set,
        /// hovering a zone previews that cible's colour.
        /// </summary>
        static Cible mCurrentSelectedCible = null;

        /// <summary>
        /// The zone under the pointer, maintained by the zone enter and exit callbacks and read
        /// when a cible's third handler runs.
        /// </summary>
        static Zone mZoneWeAreOver = null;

        /// <summary>
        /// Set only by Open; UpdateTagFromUI, the image picker and CheckCoherence dereference it,
        /// so they need Open to have run first.
        /// </summary>
        static Tag mTag = null;

        /// <summary>
        /// Looks up every widget by its hierarchy path; any missing path throws at .gameObject.
        /// AddListener stacks handlers, so this must run only once, which the mRoot null checks
        /// ensure.
        /// </summary>
        public static void Init()
        {
            // Root
            mRoot = GameObject.Find("Canvas").transform.Find("Windows/WindowEditTagCiblesOnVideo").gameObject;

            // Base
            mBase = new WindowBase(mRoot);

            // Steps one to three sit in Part1; step four and the video sit in Part2.
            string pathToEtape = "Window/VerticalLayout/Part1/HorizontalLayout/Part1_etape1/VertivalLayout/Part2/";
            string pathToEtape2 = "Window/VerticalLayout/Part1/HorizontalLayout/Part2_etape2/VertivalLayout/Part2/";
            string pathToEtape3 = "Window/VerticalLayout/Part1/HorizontalLayout/Part3_etape3/VertivalLayout/Part2/";
            string pathToEtape4 = "Window/VerticalLayout/Part2/HorizontalLayout/Part1_etape4/VertivalLayout/Part2/";
            string pathToVideo = "Window/VerticalLayout/Part2/HorizontalLayout/Part2_video/";


            mInputField_Label = mRoot.transform.Find(pathToEtape + "Text Label/Field_Text/Foreground/InputField").gameObject;

            mInputField_Categorie = mRoot.transform.Find(pathToEtape + "Categorie/Field_Text/Foreground/InputField").gameObject;
            mDropdown_Categorie = mRoot.transform.Find(pathToEtape + "Categorie/Dropdown/Dropdown").gameObject;

            mTogle_UseImage = mRoot.transform.Find(pathToEtape + "Option Label/Toggle_UseImage").gameObject;
            mInputField_Path = mRoot.transform.Find(pathToEtape + "Option Label/Field_Path/Foreground/InputField").gameObject;
            mImage = mRoot.transform.Find(pathToEtape + "Image").gameObject;

            mTogle_PauseVideo = mRoot.transform.Find(pathToEtape2 + "Launch Option/ToogleLayout/Toggle_PauseVideo").gameObject;
            mTogle_AutoLaunchContent = mRoot.transform.Find(pathToEtape2 + "Launch Option/ToogleLayout/Toggle_AutoLaunch").gameObject;
            mTogle_NeverDie = mRoot.transform.Find(pathToEtape2 + "Launch Option/ToogleLayout/Toggle_NeverDie").gameObject;
            mTogle_InfiniteWakeUp = mRoot.transform.Find(pathToEtape2 + "Launch Option/ToogleLayout/Toggle_InfiniteWakeUp").gameObject;
            mTogle_VideoLoopDuringTagLifetime = mRoot.transform.Find(pathToEtape2 + "Launch Option/ToogleLayout/Toggle_VideoLoopDuringTagLifetime").gameObject;

            mInputField_Start = mRoot.transform.Find(pathToEtape2 + "Display Time/InputField_TimeStart/Foreground/InputField").gameObject;
            mInputField_End = mRoot.transform.Find(pathToEtape2 + "Display Time/InputField_TimeEnd/Foreground/InputField").gameObject;

            mInputField_ActionOnAllCorrect = mRoot.transform.Find(pathToEtape3 + "Action On All Correct/InputField_Time/Foreground/InputField").gameObject;
            mInputField_ActionOnError = mRoot.transform.Find(pathToEtape3 + "Action On Wrong/InputField_Time/Foreground/InputField").gameObject;

            mRootEtape4 = mRoot.transform.Find(pathToEtape4 ).gameObject;

            mBackground = mRoot.transform.Find(pathToVideo + "BackgroundVideo").gameObject;
            mBackgroundGoodSize = mRoot.transform.Find(pathToVideo + "BackgroundVideo/BackgroundGoodSize").gameObject;
            mBackgroundGoodSizeImage = mRoot.transform.Find(pathToVideo + "BackgroundVideo/BackgroundGoodSize/Image").gameObject;


            mRootCibles = mRoot.transform.Find(pathToEtape4 + "Cibles/GridLayout").gameObject;
            mRootCiblesVideo = mRoot.transform.Find(pathToVideo + "BackgroundVideo/BackgroundGoodSize/RootCibles").gameObject;
            mRootZoneVideo = mRoot.transform.Find(pathToVideo + "BackgroundVideo/BackgroundGoodSize/RootZones").gameObject;
            mRootTitres = mRoot.transform.Find(pathToVideo + "BackgroundVideo/BackgroundGoodSize/RootTitres").gameObject;


            // After Start is edited, the handler first pulls End up to Start if End is earlier,
            // then clamps each field to the video length, then turns the loop off if the span is
            // too short. For example, with start 15000, end 9000 and a video max of 10000, End
            // becomes 15000, and then both fields clamp to 10000.
            mInputField_Start.GetComponent<InputField>().onEndEdit.AddListener((string str) =>
            {
                if ( Tag.IsValidStringMS( mInputField_Start.GetComponent<InputField>().text ) && Tag.IsValidStringMS(mInputField_End.GetComponent<InputField>().text) )
                {
                    float val1 = Tag.String2MS2( mInputField_Start.GetComponent<InputField>().text );
                    float val2 = Tag.String2MS2( mInputField_End.GetComponent<InputField>().text );
                    if ( val2 < val1 )
                    {
                        // Only End moves here, because Start is the value the user has just set.
                        mInputField_End.GetComponent<InputField>().text = Tag.MS2String( val1, true );
                    }
                }

                if ( Tag.IsValidStringMS( mInputField_Start.GetComponent<InputField>().text ) )
                {
                    float val = Tag.String2MS2( mInputField_Start.GetComponent<InputField>().text );
                    // Text that is not valid is left as it is here; CheckCoherence marks it later.
                    if ( val > MainLogicEditeur.mTimeLine.GetVideoMax() )
                    {
                        mInputField_Start.GetComponent<InputField>().text = Tag.MS2String( MainLogicEditeur.mTimeLine.GetVideoMax() ,true);
                    }
                }

                if ( Tag.IsValidStringMS( mInputField_End.GetComponent<InputField>().text ) )
                {
                    float val = Tag.String2MS2( mInputField_End.GetComponent<InputField>().text );
                    if ( val > MainLogicEditeur.mTimeLine.GetVideoMax() )
                    {
                        mInputField_End.GetComponent<InputField>().text = Tag.MS2String( MainLogicEditeur.mTimeLine.GetVideoMax() ,true);
                    }
                }

                // control the min time for loop
                if ( Tag.IsValidStringMS( mInputField_Start.GetComponent<InputField>().text ) && Tag.IsValidStringMS( mInputField_End.GetComponent<InputField>().text ) && mTogle_VideoLoopDuringTagLifetime.GetComponent<Toggle>().isOn )
                {
                    // Switching the loop off here fires the loop listener with false, which does
                    // nothing in that case, so pause and auto-launch stay on.
                    float val1 = Tag.String2MS2( mInputField_Start.GetComponent<InputField>().text );
                    float val2 = Tag.String2MS2( mInputField_End.GetComponent<InputField>().text );
                    if ( (val2 - val1) < Settings.MinimalTimeMSForLoopTag )
                    {
                        // off the loop
                        mTogle_VideoLoopDuringTagLifetime.GetComponent<Toggle>().isOn = false;
                    }
                }

            } );

            // Mirrors the Start handler, but on a conflict it pushes Start down to End. For
            // example, start 8000 with end edited to 6000 sets start to 6000, and then both fields
            // are clamped to the video length.
            mInputField_End.GetComponent<InputField>().onEndEdit.AddListener((string str) =>
            {
                if ( Tag.IsValidStringMS( mInputField_Start.GetComponent<InputField>().text ) && Tag.IsValidStringMS( mInputField_End.GetComponent<InputField>().text ) )
                {
                    float val1 = Tag.String2MS2( mInputField_Start.GetComponent<InputField>().text );
                    float val2 = Tag.String2MS2( mInputField_End.GetComponent<InputField>().text );
                    if ( val1 > val2 )
                    {
                        mInputField_Start.GetComponent<InputField>().text = Tag.MS2String( val2, true );
                    }
                }

                if ( Tag.IsValidStringMS( mInputField_Start.GetComponent<InputField>().text ) )
                {
                    float val = Tag.String2MS2( mInputField_Start.GetComponent<InputField>().text );
                    if ( val > MainLogicEditeur.mTimeLine.GetVideoMax() )
                    {
                        mInputField_Start.GetComponent<InputField>().text = Tag.MS2String( MainLogicEditeur.mTimeLine.GetVideoMax() ,true);
                    }
                }

                if ( Tag.IsValidStringMS( mInputField_End.GetComponent<InputField>().text ) )
                {
                    float val = Tag.String2MS2( mInputField_End.GetComponent<InputField>().text );
                    if ( val > MainLogicEditeur.mTimeLine.GetVideoMax() )
                    {
                        mInputField_End.GetComponent<InputField>().text = Tag.MS2String( MainLogicEditeur.mTimeLine.GetVideoMax() ,true);
                    }
                }

                // control the min time for loop
                if ( Tag.IsValidStringMS( mInputField_Start.GetComponent<InputField>().text ) && Tag.IsValidStringMS( mInputField_End.GetComponent<InputField>().text ) && mTogle_VideoLoopDuringTagLifetime.GetComponent<Toggle>().isOn )
                {
                    float val1 = Tag.String2MS2( mInputField_Start.GetComponent<InputField>().text );
                    float val2 = Tag.String2MS2( mInputField_End.GetComponent<InputField>().text );
                    if ( (val2 - val1) < Settings.MinimalTimeMSForLoopTag )
                    {
                        // off the loop
                        mTogle_VideoLoopDuringTagLifetime.GetComponent<Toggle>().isOn = false;
                    }
                }

            } );


            // AUto Launch content => Pause Video
            mTogle_AutoLaunchContent.GetComponent<Toggle>().onValueChanged.AddListener((bool val) =>
            {
                // Only switching auto-launch on has an effect; switching it off leaves pause as it
                // is.
                if ( val == true )
                {
                    mTogle_PauseVideo.GetComponent<Toggle>().isOn = true;
                }
            } );


            // Video loop during tag lifetime => Pause Video && Auto launch content
            mTogle_VideoLoopDuringTagLifetime.GetComponent<Toggle>().onValueChanged.AddListener((bool val) =>
            {
                // Pause and auto-launch are turned on before the span check, so they stay on even
                // if the loop is refused just below.
                if ( val == true )
                {
                    mTogle_PauseVideo.GetComponent<Toggle>().isOn = true;
                }
                if ( val == true )
                {
                    mTogle_AutoLaunchContent.GetComponent<Toggle>().isOn = true;
                }

                // control the min time for loop
                if ( val == true && Tag.IsValidStringMS( mInputField_Start.GetComponent<InputField>().text ) && Tag.IsValidStringMS( mInputField_End.GetComponent<InputField>().text ) )
                {
                    float val1 = Tag.String2MS2( mInputField_Start.GetComponent<InputField>().text );
                    float val2 = Tag.String2MS2( mInputField_End.GetComponent<InputField>().text );
                    // Unlike the two time-field handlers, refusing the loop here also shows an
                    // error message to the user.
                    if ( (val2 - val1) < Settings.MinimalTimeMSForLoopTag )
                    {
                        // off the loop
                        DialogBox.Open( DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString( "Dialog_MSG_007", false ) } );
                        // This re-enters the same listener with false, where no branch runs, so
                        // there is no loop of events.
                        mTogle_VideoLoopDuringTagLifetime.GetComponent<Toggle>().isOn = false;
                    }
                }


            } );

            // Add cible
            mRootEtape4.transform.Find( "Add Cible" ).GetComponent<Button>().onClick.AddListener( () =>
            {
                // AddCible returns without a message once Settings.MaxTypeCibles is reached.
                AddCible();
            } );

            // Add Zone
            mRootEtape4.transform.Find( "Add Zone" ).GetComponent<Button>().onClick.AddListener( () =>
            {
                AddZone();
            } );

            // Add Titre
            mRootEtape4.transform.Find( "Add Titre" ).GetComponent<Button>().onClick.AddListener( () =>
            {
                AddTitre();
            } );

            // selectionner image
            mRoot.transform.Find( pathToEtape + "Option Label/Button_SelectImage" ).GetComponent<Button>().onClick.AddListener( () =>
            {
                // On OK, the handler stores the chosen name in the Tag, loads
                // Settings.TagThumbsPath + "/" + name into the Tag's texture and shows it. It then
                // writes every widget into the Tag and rebuilds the Tag's UI, so the Tag keeps
                // these values even if the window is later cancelled.
                DialogBox.Open( DialogBox.eType.SelectPng, ( DialogBox.eResponse rep, object[] parametres ) =>
                {
                    switch ( rep )
                    {
                        case DialogBox.eResponse.OK:
                            {
                                // Null parameters give an empty name; the name is stored and shown
                                // before the load is tried, so it stays even when the load fails.
                                string filename = ( parametres != null ) ? (string)parametres[0] : string.Empty;
                                mTag.mTextureFileName = filename;
                                mInputField_Path.GetComponent<InputField>().text = mTag.mTextureFileName;
                                try
                                {
                                    if ( mTag.mTextureForLabel == null )
                                    {
                                        // The 10x10 size is only a placeholder; LoadImage replaces
                                        // both the size and the pixels.
                                        mTag.mTextureForLabel = new Texture2D( 10, 10 );
                                    }

                                    byte[] bytes = File.ReadAllBytes( Settings.TagThumbsPath + "/" + mTag.mTextureFileName );
                                    mTag.mTextureForLabel.LoadImage( bytes );
                                    // The sprite covers the whole loaded texture, with a centred
                                    // pivot.
                                    mImage.GetComponent<Image>().sprite = Sprite.Create( mTag.mTextureForLabel, new Rect( 0.0f, 0.0f, 
                                                                          mTag.mTextureForLabel.width, 
                                                                          mTag.mTextureForLabel.height),
                                                                          new Vector2( 0.5f, 0.5f ) );
                                    mImage.SetActive( true );
                                    UpdateTagFromUI();
                                    mTag.RebuildTagUI(); // force the tag to update itself
                                }
                                catch(Exception ex)
                                {
                                    // Any failure while reading, decoding or updating is logged
                                    // and reported, and the window stays open.
                                    Debug.LogError( ex.ToString() );
                                    DialogBox.Open( DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString( "Dialog_ERROR_023", false ) + "\nDaldeVio.WindowEditTagCiblesOnVideo.Init" } );
                                }
                            }
                            break;
                        case DialogBox.eResponse.CANCEL:
                            break;
                        default:
                            break;
                    }
                }, null );
            } );

            // Close
            mRoot.transform.Find( "Window/VerticalLayout/Part3/HorizontalLayout/Button_Done" ).GetComponent<Button>().onClick.AddListener( () =>
            {
                // When CheckCoherence fails, the faulty fields stay marked red and the window
                // stays open.
                if ( CheckCoherence( true ) )
                {
                    UpdateTagFromUI();
                    mTag.RebuildTagUI();
                    mTag.UpdateUI();
                    // The tag's times may have changed, so the timeline's tag line is redrawn.
                    MainLogicEditeur.mTimeLine.tagsLine.UpdateDisplay();
                    Close();
                }
            } );

            // Cancel
            mRoot.transform.Find( "Window/VerticalLayout/Part3/HorizontalLayout/Button_Cancel" ).GetComponent<Button>().onClick.AddListener( () =>
            {
                // Nothing is written back to the Tag here; the zones, cibles and titres built in
                // the window are cleared by the next Open.
                Close();
            } );


        }



        /// <summary>
        /// Forwards to each cible's Process, and does nothing before Init; it does not check
        /// whether the window is open.
        /// </summary>
        public static void Process()
        {
            if ( mRoot == null )
            {
                return;
            }

            foreach ( Cible c in mCiblesList )
            {
                c.Process();
            }


        }




        /// <summary>
        /// Compares colours with alpha forced to 1 on both sides (Color is a struct, so only local
        /// copies change). A red of alpha 0.5 therefore matches a zone of opaque red. The loop
        /// walks backwards so removals do not skip entries.
        /// </summary>
        public static void RemoveZonesByColor( Color c )
        {
            c.a = 1f;
            for ( int i = ( mZonesList.Count - 1 ) ; i >= 0 ; --i )
            {
                Zone z = mZonesList[i];
                Color c2 = z.GetColor();
                c2.a = 1f;
                if ( c == c2 )
                {
                    mZonesList.Remove( z );
                    z.Destroy();
                }
            }
        }

        /// <summary>
        /// Uses the same colour match as RemoveZonesByColor, but turns the matching zones white
        /// instead of removing them; a cible's delete callback calls it for its colour.
        /// </summary>
        public static void UnColorZonesByColor( Color c )
        {
            c.a = 1f;
            for ( int i = ( mZonesList.Count - 1 ) ; i >= 0 ; --i )
            {
                Zone z = mZonesList[i];
                Color c2 = z.GetColor();
                c2.a = 1f;
                if ( c == c2 )
                {
                    // Both AffectColor and SetColor are called, as in the cible drop handler.
                    z.AffectColor( Color.white );
                    z.SetColor( Color.white );
                }
            }
        }

        //--------------------------------------
        public static void AddZone( string statements = "" )
        {
            // Builds a zone under mRootZoneVideo with its own cZone and callbacks. The delete
            // callback destroys the zone and removes it from the list; the enter callback records
            // the zone and previews the selected cible's colour; the exit callback clears the
            // record.
            Zone z = new Zone( mRootZoneVideo, new Interaction_Cibles.cZone(),
                ( Zone tmp ) => // on deleting current zone
                {
                    tmp.Destroy();
                    mZonesList.Remove( tmp );
                },
                ( Zone tmp ) => // on mouse pointer enter
                {
                    mZoneWeAreOver = tmp;
                    if ( mCurrentSelectedCible != null )
                    {
                        // The preview uses SetColor only; AffectColor is called only when the
                        // cible's third handler runs while this zone is hovered.
                        tmp.SetColor( mCurrentSelectedCible.GetColor() );
                    }

                },
                ( Zone tmp ) => // on mouse pointer exit
                {
                    mZoneWeAreOver = null;
                },
                null,
                null,
                true, true

            );
            mZonesList.Add( z );

            return;

        }





        /// <summary>
        /// Creates a cible coloured from the front of the pool, placed in both the grid and the
        /// frame, with access to mZonesList. Its first (Cible,int) handler selects it and stops its
        /// flying item from taking raycasts, so the zone under the pointer can still get enter and
        /// exit events. The third handler undoes that and colours the hovered zone.
        /// </summary>
        public static void AddCible( string statements = "" )
        {
            if ( mCiblesList.Count >= Settings.MaxTypeCibles )
            {
                return;
            }

            // When the pool is empty, the colour is black; Remove then finds nothing, and every
            // extra cible is black.
            Color c = mUnusedColors.Count > 0 ? mUnusedColors[0] : Color.black;
            mUnusedColors.Remove( c );

            Cible cible = new Cible( mRootCibles, new Interaction_Cibles.cCible(), mRootCiblesVideo, mBackgroundGoodSize, c, true, mZonesList, false, false,
            ( Cible tmp ) =>
            {
                // remove zones same color
                UnColorZonesByColor( tmp.GetColor() );

                tmp.Destroy();

                mCiblesList.Remove( tmp );
                mUnusedColors.Add( tmp.GetColor() );
            },
            ( Cible tmp, int i ) =>
            {
                mCurrentSelectedCible = tmp;

                tmp.currentflyingCible.GetComponent<FlyingItemUI>().SetRaycastTarget( false );

            },
            ( Cible tmp, int i ) =>
            {

            },
            ( Cible tmp, int i ) =>
            {
                tmp.currentflyingCible.GetComponent<FlyingItemUI>().SetRaycastTarget( true );
                // The selection is cleared before the hovered zone is coloured, so later hovers
                // stop previewing.
                mCurrentSelectedCible = null;
                if ( mZoneWeAreOver != null )
                {
                    mZoneWeAreOver.AffectColor( tmp.GetColor() );
                    mZoneWeAreOver.SetColor( tmp.GetColor() );
                }
            },
            null,
            null,
            null
            );

            mCiblesList.Add( cible );

        }



        /// <summary>
        /// When a statement line is given, UpdateByStatement restores the titre from it; that line
        /// is one produced by BuildStatement in UpdateTagFromUI.
        /// </summary>
        public static void AddTitre( string statements = "" )
        {
            Titre_OLD t = new Titre_OLD( mRootTitres, true,
                ( Titre_OLD tmp ) =>
                {
                    tmp.Destroy();

                    mTitresList.Remove( tmp );
                } );
            mTitresList.Add( t );

            if ( string.IsNullOrEmpty( statements ) == false )
            {
                t.UpdateByStatement( statements );
            }
        }

        /// <summary>
        /// Runs every check without stopping, so every faulty field gets marked. When colorize is
        /// set, each field is first reset to neutral and then marked as an error if it fails. It
        /// returns true only if no check fails. Equal start and end times pass here, unless the
        /// loop is on.
        /// </summary>
        public static bool CheckCoherence( bool colorize )
        {
            bool isFinallyCorrected = true;

            if ( colorize ) { SetAsUnknow( mInputField_Label ); }
            if ( mInputField_Label.GetComponent<InputField>().text == string.Empty )
            {
                if ( colorize ) { SetAsError( mInputField_Label ); }
                isFinallyCorrected = false;
            }

            if ( colorize ) { SetAsUnknow( mInputField_Start ); }
            if ( Tag.IsValidStringMS( mInputField_Start.GetComponent<InputField>().text ) == false  )
            {
                if ( colorize ) { SetAsError( mInputField_Start ); }
                isFinallyCorrected = false;
            }

            if ( colorize ) { SetAsUnknow( mInputField_End ); }
            if ( Tag.IsValidStringMS( mInputField_End.GetComponent<InputField>().text ) == false  )
            {
                if ( colorize ) { SetAsError( mInputField_End ); }
                isFinallyCorrected = false;
            }

            if ( Tag.IsValidStringMS( mInputField_Start.GetComponent<InputField>().text ) && Tag.IsValidStringMS( mInputField_End.GetComponent<InputField>().text ) )
            {
                float val1 = Tag.String2MS2( mInputField_Start.GetComponent<InputField>().text );
                float val2 = Tag.String2MS2( mInputField_End.GetComponent<InputField>().text );
                if ( val1 > val2 )
                {
                    if ( colorize ) { SetAsError( mInputField_End ); }
                    isFinallyCorrected = false;
                }
            }

            if ( Tag.IsValidStringMS( mInputField_Start.GetComponent<InputField>().text ) && Tag.IsValidStringMS( mInputField_End.GetComponent<InputField>().text ) && mTogle_VideoLoopDuringTagLifetime.GetComponent<Toggle>().isOn )
            {
                float val1 = Tag.String2MS2( mInputField_Start.GetComponent<InputField>().text );
                float val2 = Tag.String2MS2( mInputField_End.GetComponent<InputField>().text );
                // When the loop is on, End must exceed Start by more than 2000: start 1000 with
                // end 3000 fails, and end 3001 passes.
                if ( val2 <= (val1 + 2000.0f) )
                {
                    if ( colorize ) { SetAsError( mInputField_End ); }
                    isFinallyCorrected = false;
                }
            }

            // An empty action field is accepted; only non-empty text goes to
            // MarkerManager.IsValidTimeField.
            if ( colorize ) { SetAsUnknow( mInputField_ActionOnAllCorrect ); }
            if ( mInputField_ActionOnAllCorrect.GetComponent<InputField>().text != string.Empty &&
                MarkerManager.IsValidTimeField( mInputField_ActionOnAllCorrect.GetComponent<InputField>().text ) == false )
            {
                if ( colorize ) { SetAsError( mInputField_ActionOnAllCorrect ); }
                isFinallyCorrected = false;
            }

            if ( colorize ) { SetAsUnknow( mInputField_ActionOnError ); }
            if ( mInputField_ActionOnError.GetComponent<InputField>().text != string.Empty &&
                MarkerManager.IsValidTimeField( mInputField_ActionOnError.GetComponent<InputField>().text ) == false )
            {
                if ( colorize ) { SetAsError( mInputField_ActionOnError ); }
                isFinallyCorrected = false;
            }

            // Label must be unique for cibles
            foreach ( Cible c in mCiblesList )
            {
                // Every cible whose label is shared is marked, so two cibles with the same label
                // are both shown as errors.
                if ( HowManyCibleHaveGivenLabel( c.GetText() ) > 1 )
                {
                    if ( colorize ) { SetAsError( c.GetTextObject() ); }
                    isFinallyCorrected = false;
                }
            }



            // The image pair is reset and marked whatever colorize says, and this step reads mTag,
            // so Open must have set it.
            SetAsUnknow( mInputField_Path );
            SetAsUnknow( mTogle_UseImage );
            if ( mTogle_UseImage.GetComponent<Toggle>().isOn == true && mTag.mTextureForLabel == null )
            {
                SetAsError( mInputField_Path );
                SetAsError( mTogle_UseImage );
                isFinallyCorrected = false;
            }
            

            return isFinallyCorrected;
        }


        /// <summary>
        /// Counts cibles whose text equals the label exactly, with case-sensitive string equality;
        /// it returns 0 for an empty list.
        /// </summary>
        public static int HowManyCibleHaveGivenLabel( string label )
        {
            int count = 0;
            foreach ( Cible c in mCiblesList )
            {
                if ( c.GetText() == label )
                {
                    count++;
                }
            }

            return count;
        }

     

        /// <summary>
        /// Resets the main fields and each cible's text object to the neutral state; Open calls it
        /// before loading a Tag.
        /// </summary>
        public static void UnColorize()
        {
            SetAsUnknow( mInputField_Label );
            SetAsUnknow( mInputField_Categorie );
            SetAsUnknow( mInputField_Start );
            SetAsUnknow( mInputField_End );
            SetAsUnknow( mInputField_ActionOnAllCorrect );
            SetAsUnknow( mInputField_ActionOnError );
            SetAsUnknow( mTogle_PauseVideo );

            foreach ( Cible cible in mCiblesList )
            {
                SetAsUnknow( cible.GetTextObject() );
            }
        }

        /// <summary>
        /// Needs a ColorizeUiByState component on that very object; without it, the call only logs
        /// a warning and changes nothing.
        /// </summary>
        public static void SetAsUnknow( GameObject go )
        {
            ColorizeUiByState cols = go.GetComponent<ColorizeUiByState>();
            if ( cols != null )
            {
                cols.SetState( ColorizeUiByState.eState.Unknow );
            }
            else
            {
                Debug.LogWarning( "Object " + go.name + " have not ColorizeUiByState component !!!" );
            }

        }

        /// <summary>
        /// Marks the object with the error colour state, and, like SetAsUnknow, only logs a warning
        /// when the component is missing.
        /// </summary>
        public static void SetAsError( GameObject go )
        {
            ColorizeUiByState cols = go.GetComponent<ColorizeUiByState>();
            if ( cols != null )
            {
                cols.SetState( ColorizeUiByState.eState.Error );
            }
            else
            {
                Debug.LogWarning( "Object " + go.name + " have not ColorizeUiByState component !!!" );
            }

        }




        public static void Reset()
        {

        }


        /// <summary>
        /// Copies every widget into mTag and rebuilds the statements text. The category is the text
        /// of the dropdown option at its current value, so the dropdown needs at least one option.
        /// </summary>
        public static void UpdateTagFromUI()
        {
            mTag.mLabel = mInputField_Label.GetComponent<InputField>().text;
            mTag.mCategorie = mDropdown_Categorie.GetComponent<Dropdown>().options[mDropdown_Categorie.GetComponent<Dropdown>().value].text;
            mTag.mPauseVideo = mTogle_PauseVideo.GetComponent<Toggle>().isOn;
            mTag.mAutoLaunchContent = mTogle_AutoLaunchContent.GetComponent<Toggle>().isOn;
            mTag.mNeverDie = mTogle_NeverDie.GetComponent<Toggle>().isOn;
            mTag.mInfiniteWakeUp = mTogle_InfiniteWakeUp.GetComponent<Toggle>().isOn;
            mTag.mVideoLoopDuringTagLifetime = mTogle_VideoLoopDuringTagLifetime.GetComponent<Toggle>().isOn;


            // Statements
            string statements = string.Empty;
            // The text is written in the same order UpdateFromTag reads it: zones, cibles, then
            // titres, each with a "name=count" header and one line each.
            statements += "Zones count=" + mZonesList.Count;
            // Zone and cible lines carry only an index. Two zones, one cible and no titres give
            // "Zones count=2", "Zone 0", "Zone 1", "Cibles count=1", "Cible 0", "Titres count=0",
            // joined by newlines.
            int ind = 0;
            foreach ( Zone z in mZonesList )
            {
                statements += "\nZone " + ind;
                ind++;
            }
            statements += "\nCibles count=" + mCiblesList.Count;
            ind = 0;
            foreach ( Cible c in mCiblesList )
            {
                statements += "\nCible " + ind;
                ind++;
            }
            statements += "\nTitres count=" + mTitresList.Count;
            ind = 0;
            foreach ( Titre_OLD t in mTitresList )
            {
                // Each titre writes its own line through BuildStatement, which gets the titre's
                // index.
                statements += "\n" + t.BuildStatement( ind );

                ind++;
            }

            Debug.LogWarning( statements );

            mTag.mStatements = statements;


            // On the Done path CheckCoherence has already accepted these texts; the image picker
            // calls this method without that check.
            mTag.mStartMs = Tag.String2MS2( mInputField_Start.GetComponent<InputField>().text );
            mTag.mEndMs = Tag.String2MS2( mInputField_End.GetComponent<InputField>().text );
            mTag.mActionOnAllCorrect = mInputField_ActionOnAllCorrect.GetComponent<InputField>().text;
            mTag.mActionOnError = mInputField_ActionOnError.GetComponent<InputField>().text;


            // The texture file name is not set here; only the image picker writes it.
            mTag.mUseTextureinsteadLabel = mTogle_UseImage.GetComponent<Toggle>().isOn;


        }

        /// <summary>
        /// Fills the widgets from mTag and recreates zones, cibles and titres from its statements.
        /// It only adds items, so it relies on Open having emptied the roots, the lists and the
        /// colour pool just before.
        /// </summary>
        public static void UpdateFromTag()
        {
            mInputField_Label.GetComponent<InputField>().text = mTag.mLabel;
            mDropdown_Categorie.GetComponent<Dropdown>().ClearOptions();
            List<Dropdown.OptionData> listOfCategories = CategoriesManager.BuildCategoriesDropDownList();
            int indLabel = CategoriesManager.FindIndexInCategoriesDropDownList( listOfCategories, mTag.mCategorie );
            mDropdown_Categorie.GetComponent<Dropdown>().AddOptions( listOfCategories );
            // When the category is not found, the first option is selected.
            mDropdown_Categorie.GetComponent<Dropdown>().value = indLabel >= 0 ? indLabel : 0; // return -1 if nothing found
            // The times come first, as the loop's listener checks them; the loop turns auto-launch
            // and pause on, and auto-launch turns pause on, so each is set before the ones it turns on.
            mInputField_Start.GetComponent<InputField>().text = Tag.MS2String( mTag.mStartMs, true );
            // Each toggle assignment fires its listener when the value changes, so later
            // assignments can see values that earlier ones forced on.
            mInputField_End.GetComponent<InputField>().text = Tag.MS2String( mTag.mEndMs, true );
            mTogle_NeverDie.GetComponent<Toggle>().isOn = mTag.mNeverDie;
            mTogle_InfiniteWakeUp.GetComponent<Toggle>().isOn = mTag.mInfiniteWakeUp;
            mTogle_VideoLoopDuringTagLifetime.GetComponent<Toggle>().isOn = mTag.mVideoLoopDuringTagLifetime;
            mTogle_AutoLaunchContent.GetComponent<Toggle>().isOn = mTag.mAutoLaunchContent;
            mTogle_PauseVideo.GetComponent<Toggle>().isOn = mTag.mPauseVideo;


            // Build statements
            if ( string.IsNullOrEmpty( mTag.mStatements ) == false )
            {
                int ind = 0;

                string[] lines = mTag.mStatements.Split( '\n' );

                int count = Int32.Parse( lines[ind].Split( '=' )[1] );
                ind++;
                for ( int i = 0 ; i < count ; i++ )
                {
                    AddZone( lines[ind] );
                    ind++;
                }

                count = Int32.Parse( lines[ind].Split( '=' )[1] );
                ind++;
                for ( int i = 0 ; i < count ; i++ )
                {
                    // AddCible still applies the cap and the pool, so restored cibles take pool
                    // colours in order, and any past the cap are skipped while their line is still
                    // consumed.
                    AddCible( lines[ind] );
                    ind++;
                }

                count = Int32.Parse( lines[ind].Split( '=' )[1] );
                ind++;
                for ( int i = 0 ; i < count ; i++ )
                {
                    AddTitre( lines[ind] );
                    ind++;
                }
            }




            // Action fields are filled as stored, empty strings included.
            mInputField_ActionOnAllCorrect.GetComponent<InputField>().text = mTag.mActionOnAllCorrect;
            mInputField_ActionOnError.GetComponent<InputField>().text = mTag.mActionOnError;


            // The picture is shown only when the Tag already holds a texture; a stored file name
            // alone is just shown as text.
            mTogle_UseImage.GetComponent<Toggle>().isOn = mTag.mUseTextureinsteadLabel;
            mInputField_Path.GetComponent<InputField>().text = mTag.mTextureFileName;
            if ( mTag.mTextureForLabel != null )
            {
                mImage.SetActive( true );
                mImage.GetComponent<Image>().sprite = Sprite.Create( mTag.mTextureForLabel, new Rect( 0.0f, 0.0f, 
                                                                 mTag.mTextureForLabel.width, 
                                                                 mTag.mTextureForLabel.height),
                                                                 new Vector2( 0.5f, 0.5f ) );
            }
            else
            {
                mImage.SetActive( false );
            }

        }




        //from Vector3 parentSize
        public static void SetVideoRatio( float ratio )
        {
            // Insets mBackgroundGoodSize so it keeps the video's aspect ratio, centred in
            // mBackground. A 1600x900 parent with ratio 4/3 gives a width of 1200 and side margins
            // of 200 each; a 1000x1000 parent with ratio 16/9 gives a height of 562.5 and top and
            // bottom margins of 218.75.
            Vector2 parentSize = UITools.GetSizeRect( mBackground );

            Vector2 offsetMin = mBackgroundGoodSize.GetComponent<RectTransform>().offsetMin;
            Vector2 offsetMax = mBackgroundGoodSize.GetComponent<RectTransform>().offsetMax;

            float parentRatio = parentSize.x / parentSize.y;
            // A parent wider than the video leaves bars on the left and right; otherwise the bars
            // go on top and bottom.
            if ( parentRatio > ratio )
            {
                Vector2 o = new Vector2( ratio * parentSize.y, parentSize.y );
                // resize with vertical marge
                float a = (parentSize.x - o.x) / 2.0f; // use this a generic value for margin (left and right . by clean beging left an other right)
                                                       //clean verison offsetMin
                offsetMin.x = a; // by clean
                offsetMin.y = 0.0f;
                //clean version offsetMax
                offsetMax.x = -a; // by clean
                offsetMax.y = 0.0f;
            }
            else
            {
                Vector2 o = new Vector2( parentSize.x, parentSize.x / ratio );
                // resize with horizontal marge
                float a = (parentSize.y - o.y) / 2.0f; // use this a generic value for margin (left and right . by clean beging left an other right)
                                                       //clean verison offsetMin
                offsetMin.x = 0.0f;
                offsetMin.y = a; // by clean
                                 //clean version offsetMax
                offsetMax.x = 0.0f;
                offsetMax.y = -a; // by clean

            }

            // Offsets are plain Vector2 copies, so they must be written back for the change to
            // apply.
            mBackgroundGoodSize.GetComponent<RectTransform>().offsetMin = offsetMin;
            mBackgroundGoodSize.GetComponent<RectTransform>().offsetMax = offsetMax;

        }








        //--------------------------------------
        //--------------------------------------
        //--------------------------------------
        public static bool IsOpen()
        {
            // Creates the window on first use, so asking whether it is open also wires it up.
            if ( mRoot == null ) { Init(); }
            return mBase.IsOpen();
        }

        /// <summary>
        /// Order matters: the ratio is set, then the old items are destroyed and the pool is
        /// refilled, then the widgets are loaded from the Tag and checked, and only after the seek
        /// does the window open.
        /// </summary>
        public static void Open( Tag tag, Action cb = null )
        {
            if ( mRoot == null ) { Init(); }

            mTag = tag;

            // Set up video ratio
            SetVideoRatio( Settings.VideoRatio );

            // total reset
            // we remove all zones, and all cibles
            while ( mRootCibles.transform.childCount > 0 )
            {
                // DestroyImmediate removes the child at once, so childCount drops each pass; with
                // a deferred Destroy this loop would never end.
                UnityEngine.Object.DestroyImmediate( mRootCibles.transform.GetChild( mRootCibles.transform.childCount - 1 ).gameObject );
            }
            mCiblesList.Clear();


            while ( mRootZoneVideo.transform.childCount > 0 )
            {
                UnityEngine.Object.DestroyImmediate( mRootZoneVideo.transform.GetChild( mRootZoneVideo.transform.childCount - 1 ).gameObject );
            }
            mZonesList.Clear();

            while ( mRootTitres.transform.childCount > 0 )
            {
                UnityEngine.Object.DestroyImmediate( mRootTitres.transform.GetChild( mRootTitres.transform.childCount - 1 ).gameObject );
            }
            mTitresList.Clear();


            // Refills the pool in palette order, so the first restored cible is always red.
            mUnusedColors.Clear();
            foreach ( Color c in mColorsStaticForCibles )
            {
                mUnusedColors.Add( c );
            }


            UnColorize();
            UpdateFromTag();
            // Colouring now shows right away any faults of the stored Tag.
            CheckCoherence( true );

            // Need seek first  THEN freeze and after we can affectt texture (don't seek after affect or we will have new videoframe and not the screenshot)
            MainLogicEditeur.mTimeLine.lecteurVideoTimeline.HideAllExceptVideo();
            // The window opens only inside the seek callback, after the screenshot is in place, so
            // it never shows an empty background.
            mTag.SeekToTagPosition( () =>
            {
                if ( mTextureOfVideo != null )
                {
                    // The previous screenshot is destroyed before it is replaced, so each Open
                    // keeps a single texture.
                    UnityEngine.Object.Destroy( mTextureOfVideo );
                }
                mTextureOfVideo = MainLogicEditeur.mTimeLine.lecteurVideoTimeline.Screenshot();
                mBackgroundGoodSizeImage.GetComponent<RawImage>().texture = mTextureOfVideo;
                MainLogicEditeur.mTimeLine.lecteurVideoTimeline.RestaureFromHideAllExceptVideo();

                // open animation
                mBase.Open( () =>
                {
                }, 0.3f );

            } );


        }

        /// <summary>
        /// Passes the callback to the closing animation, which uses the same 0.3 duration as
        /// opening.
        /// </summary>
        public static void Close( Action cb = null )
        {
            if ( mRoot == null ) { Init(); }
            mBase.Close( cb, 0.3f );
        }

        /// <summary>
        /// Toggles visibility through the base without playing any animation.
        /// </summary>
        public static void Show( bool show )
        {
            if ( mRoot == null ) { Init(); }
            mBase.Show( show );
        }
    }
}
