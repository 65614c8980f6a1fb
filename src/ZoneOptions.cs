/*
 * Drives an editor side panel that shows one of three child windows: a file explorer, a categories
 * window, or an options window whose scrollable content is rebuilt from prefabs to edit one clip
 * item. Start caches the three windows and seeds a per-type dictionary of built lines. OpenWindow
 * hides all three windows, rebuilds the options content through BuildWindow, then shows the window
 * that matches the requested type. BuildWindow remembers the last type and clip item in static
 * fields and skips the work when both are unchanged unless forced; SetNeedToRebuild asks for a
 * forced rebuild, which Update performs on the next frame. Static helpers fill dropdowns whose
 * first entry is a localized "no" choice.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;


using MimeVex;
using DaldeVio.nsVideoLine;





public class ZoneOptions : MonoBehaviour
{
	static ZoneOptions mInstance;


	/// <summary>
	/// The window references are static, so every caller shares them. They stay null until Start
	/// runs, which is why OpenWindow checks mInitDone first.
	/// </summary>
	public static GameObject mWindowFileExplorer = null;
	public static GameObject mWindowOptions = null;
	public static GameObject mWindowOptionsContent = null;
	public static GameObject mWindowCategories = null;


	/// <summary>
	/// Becomes true only at the end of Start, once every window reference is resolved; until then
	/// OpenWindow returns without doing anything.
	/// </summary>
	static bool mInitDone = false;

	void Start()
	{
		mInstance = this;

		// These paths must match the child hierarchy exactly, since a missing child makes Find
		// return null and the .gameObject access throw.
		mWindowFileExplorer = transform.Find( "FileExplorer" ).gameObject;
		mWindowOptions = transform.Find( "Window_Options" ).gameObject;
		mWindowOptionsContent = mWindowOptions.transform.Find( "Scroll View/Viewport/Content" ).gameObject;
		mWindowCategories = transform.Find( "Window_Categories" ).gameObject;

		// Seeds one null entry per eWindowType, so every key exists before BuildWindow writes to
		// and resets the entries through the indexer.
		foreach( eWindowType type in System.Enum.GetValues( typeof( eWindowType ) ) )
		{
			mLineGameobject.Add( type, null );
		}

		// The file explorer starts visible, which matches the FileExplorer initial value of
		// mCurrentWindowType.
		mWindowFileExplorer.SetActive( true );
		mWindowOptions.SetActive( false );
		mWindowCategories.SetActive( false );

		mInitDone = true;
	}




	/// <summary>
	/// Maps a window type to the line GameObject built for it in the current build. BuildWindow
	/// sets every entry back to null before rebuilding, so an entry is non-null only for a line
	/// created by the latest build. Base lines fill Shape, Button, Video, Image and Audio;
	/// interaction lines fill Saut, Cibles, Quizz, Sondage and Pause. The Text base line is never
	/// stored.
	/// </summary>
	public static Dictionary<ZoneOptions.eWindowType, GameObject> mLineGameobject = new Dictionary<ZoneOptions.eWindowType, GameObject>();








	/// <summary>
	/// Checks the flag once per frame, so several SetNeedToRebuild calls within one frame lead to a
	/// single forced rebuild.
	/// </summary>
	void Update()
	{
		if ( mNeedToRebuild )
		{
			ReBuildWindow( true );
		}
	}






	/// <summary>
	/// Start and BuildWindow walk these members with Enum.GetValues, so a new member gets a
	/// dictionary key automatically. OpenWindow and BuildWindow must still handle it in their
	/// switches, or they log an error.
	/// </summary>
	public enum eWindowType
	{
		FileExplorer,
		Text,
		Image,
		Video,
		Audio,
		Cibles,
		Quizz,
		Sondage,
		Saut,
		Shape,
		Pause,
		Button,
		Categories
	}

	/// <summary>
	/// Holds the state of the last build; BuildWindow compares its arguments with these two fields
	/// to decide whether to skip.
	/// </summary>
	public static eWindowType mCurrentWindowType = eWindowType.FileExplorer;
	public static ClipItem mCurrentClipItem = null;
	/// <summary>
	/// obj is cast to ClipItem, so any other object type throws. Null is fine for FileExplorer and
	/// Categories. Every options type except Audio reads ci.mInteraction in BuildWindow, so those
	/// types need a non-null item.
	/// </summary>
	public static void OpenWindow( eWindowType w, object obj = null )
	{
		if ( !mInitDone )
		{
			return;
		}
		// Hides all three windows first, so exactly one is visible after the switch. Only a value
		// outside the enum reaches the default branch, and that case leaves all three hidden.
		mWindowFileExplorer.SetActive( false );
		mWindowOptions.SetActive( false );
		mWindowCategories.SetActive( false );

		// Runs before the window is shown. For FileExplorer and Categories it still clears the
		// options content and records the type. Reopening the same type with the same item does
		// not rebuild.
		BuildWindow( w, (ClipItem)obj );

		switch ( w )
		{
			case eWindowType.FileExplorer:
				mWindowFileExplorer.SetActive( true );
				break;
			case eWindowType.Categories:
				mWindowCategories.SetActive( true );
				break;

			case eWindowType.Text:
			case eWindowType.Image:
			case eWindowType.Video:
			case eWindowType.Audio:
			case eWindowType.Cibles:
			case eWindowType.Quizz:
			case eWindowType.Sondage:
			case eWindowType.Saut:
			case eWindowType.Shape:
			case eWindowType.Pause:
			case eWindowType.Button:
				mWindowOptions.SetActive( true );
				break;

			default:
				Debug.LogError( "Element non pris en compte !!!" );
				break;
		}
	}


	/// <summary>
	/// Translates the clip's eLineItemType into a window type; item must be non-null because
	/// itemType is read right away. An unmapped type only logs an error, so the visible window
	/// stays as it was.
	/// </summary>
	public static void OpenWindowByClipItem( ClipItem item )
	{
		switch ( item.itemType )
		{
		case eLineItemType.TextZone:
			OpenWindow( eWindowType.Text, item );
			break;

		case eLineItemType.PonctualPause:
			OpenWindow( eWindowType.Pause, item );
			break;

		case eLineItemType.PonctualQuizz:
			OpenWindow( eWindowType.Quizz, item );
			break;

		case eLineItemType.PonctualSondage:
			OpenWindow( eWindowType.Sondage, item );
			break;

		case eLineItemType.PonctualCible:
			OpenWindow( eWindowType.Cibles, item );
			break;

		case eLineItemType.PonctualSaut:
			OpenWindow( eWindowType.Saut, item );
			break;

		case eLineItemType.Video:
			OpenWindow( eWindowType.Video, item );
			break;

		case eLineItemType.Image:
			OpenWindow( eWindowType.Image, item );
			break;

		case eLineItemType.Audio:
			OpenWindow( eWindowType.Audio, item );
			break;

		case eLineItemType.Shape:
			OpenWindow( eWindowType.Shape, item );
			break;

		case eLineItemType.Bouton:
			OpenWindow( eWindowType.Button, item );
			break;

		default:
			Debug.LogError( "non gere !!! " + item.itemType );
			break;
		}
	}






	/// <summary>
	/// Set by SetNeedToRebuild and cleared by ReBuildWindow, so a pending request is consumed by
	/// the next rebuild, whoever triggers it.
	/// </summary>
	static bool mNeedToRebuild = false;
	public static void SetNeedToRebuild( )
	{
		mNeedToRebuild = true;
	}





	/// <summary>
	/// Passes the stored type and item back into BuildWindow. Without force, its early return
	/// always fires, so ReBuildWindow() does nothing and only ReBuildWindow(true) rebuilds.
	/// </summary>
	public static void ReBuildWindow( bool force = false )
	{
		mNeedToRebuild = false;
		BuildWindow( mCurrentWindowType, mCurrentClipItem, force );
	}




	public static void BuildWindow( eWindowType w, ClipItem ci, bool force = false )
	{
		// Skips when both the type and the item match the last build under ==; for example,
		// opening Video for the same clip twice builds the lines only once.
		if ( mCurrentWindowType == w && mCurrentClipItem == ci && !force )
		{
			return;
		}

		// The old lines are destroyed below, so the entries are cleared first to keep them from
		// pointing at destroyed objects.
		foreach( eWindowType type in System.Enum.GetValues( typeof( eWindowType ) ) )
		{
			mLineGameobject[type] = null;
		}

		mCurrentWindowType = w;
		mCurrentClipItem = ci;

		// DestroyImmediate is needed here because Destroy is deferred to the end of the frame.
		// With Destroy, childCount would never drop inside this loop and it would not end, and the
		// old lines would sit next to the new ones.
		while ( mWindowOptionsContent.transform.childCount > 0 )
		{
			DestroyImmediate( mWindowOptionsContent.transform.GetChild( 0 ).gameObject );
		}

		// Each builder parents its line to the content as it is created, so the display order is
		// creation order: base line, then separator, then interaction line.
		switch ( w )
		{
			case eWindowType.FileExplorer:
				break;
			case eWindowType.Categories:
				break;

			// The Text base line is built but its result is discarded, so mLineGameobject[Text]
			// stays null.
			case eWindowType.Text:
			{
				AddBaseLine_Text( ci );
				AddBaseLine_Separation();
				if ( ci.mInteraction != null )
				{
					AddLine_Interaction( ci.mInteraction );
				}
				break;
			}

			// Quizz, Sondage, Cibles, Saut and Pause show only an interaction line. If the item
			// has no interaction, the content stays empty. The entry is keyed by the interaction's
			// type, not by w.
			case eWindowType.Quizz:
			{
				if ( ci.mInteraction != null )
				{
					AddLine_Interaction( ci.mInteraction );
				}
				break;
			}

			case eWindowType.Sondage:
			{
				if ( ci.mInteraction != null )
				{
					AddLine_Interaction( ci.mInteraction );
				}
				break;
			}

			case eWindowType.Cibles:
			{
				if ( ci.mInteraction != null )
				{
					AddLine_Interaction( ci.mInteraction );
				}
				break;
			}

			case eWindowType.Saut:
			{
				if ( ci.mInteraction != null )
				{
					AddLine_Interaction( ci.mInteraction );
				}
				break;
			}

			case eWindowType.Pause:
			{
				if ( ci.mInteraction != null )
				{
					AddLine_Interaction( ci.mInteraction );
				}
				break;
			}

			case eWindowType.Shape:
			{
				mLineGameobject[eWindowType.Shape] = AddBaseLine_Forme( ci );
				AddBaseLine_Separation();
				if ( ci.mInteraction != null )
				{
					AddLine_Interaction( ci.mInteraction );
				}
				break;
			}

			case eWindowType.Button:
			{
				mLineGameobject[eWindowType.Button] = AddBaseLine_Bouton( ci );
				AddBaseLine_Separation();
				if ( ci.mInteraction != null )
				{
					AddLine_Interaction( ci.mInteraction );
				}
				break;
			}

			case eWindowType.Video:
			{
				mLineGameobject[eWindowType.Video] = AddBaseLine_Video( ci );
				AddBaseLine_Separation();
				if ( ci.mInteraction != null )
				{
					AddLine_Interaction( ci.mInteraction );
				}
				break;
			}

			case eWindowType.Image:
			{
				mLineGameobject[eWindowType.Image] = AddBaseLine_Image( ci );
				AddBaseLine_Separation();
				if ( ci.mInteraction != null )
				{
					AddLine_Interaction( ci.mInteraction );
				}
				break;
			}

			// Audio gets only its base line, with no separator and no interaction line.
			case eWindowType.Audio:
			{
				mLineGameobject[eWindowType.Audio] = AddBaseLine_Audio( ci );
				break;
			}

			default:
				Debug.LogError( "Element non pris en compte !!!" );
				break;
		}
	}




	/// <summary>
	/// Builds the line for the interaction's kind and passes it.mClip rather than the clip item
	/// being edited. For example, a Jump interaction fills mLineGameobject[Saut] whatever window is
	/// open.
	/// </summary>
	public static void AddLine_Interaction( Interaction it )
	{
		if ( it == null )
		{
			return;
		}
		switch ( it.mType )
		{
		case eInteractionType.Jump:
			mLineGameobject[eWindowType.Saut] = AddLine_Saut( it.mClip );
			break;

		case eInteractionType.Cibles:
			mLineGameobject[eWindowType.Cibles] = AddLine_Cibles( it.mClip );
			break;

		case eInteractionType.Quizz:
			mLineGameobject[eWindowType.Quizz] = AddLine_Quizz( it.mClip );
			break;

		case eInteractionType.Sondage:
			mLineGameobject[eWindowType.Sondage] = AddLine_Sondage( it.mClip );
			break;

		case eInteractionType.Pause:
			mLineGameobject[eWindowType.Pause] = AddLine_Pause( it.mClip );
			break;

		default:
			Debug.LogError( "Non géré !!" );
			break;
		}
	}





	/// <summary>
	/// Every base line uses the same Line_base prefab and shows only the tool child for its kind.
	/// All six tools are set explicitly, so their states in the prefab do not matter. The title
	/// text is localized, and the icon comes from ZoneOptions_LineBaseIcons on the prefab root.
	/// </summary>
	public static GameObject AddBaseLine_Text( ClipItem ci )
	{
		// The prefab is loaded through Resources on each call; the cast throws if the asset at
		// this path is not a GameObject.
		GameObject clIn = (GameObject)Instantiate( Resources.Load( "Prefabs/NewUI2017/ZoneOptions/Line_base" ) );
		clIn.SetActive( true );
		clIn.transform.SetParent( mWindowOptionsContent.transform );
		UITools.ResetScale( clIn );

		clIn.transform.Find( "Left/Outil_Bouton" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Forme" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Texte" ).gameObject.SetActive( true );
		clIn.transform.Find( "Left/Outil_Image" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Video" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Sound" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Titre/Text" ).GetComponent<Text>().text = Localisation.GetString( "Editeur_ZoneOptions_Titre_Text" );
		clIn.transform.Find( "Left/Titre/Image" ).GetComponent<Image>().sprite = clIn.GetComponent<ZoneOptions_LineBaseIcons>().iconText;

		// The tool component gets the clip item after its child has been activated above.
		clIn.transform.Find( "Left/Outil_Texte" ).GetComponent<ZoneOptions_ClipText>().SetClipItem( ci );

		clIn.transform.Find( "Right/Interactivitee" ).gameObject.SetActive( true );
		// The interactivity panel on the right is activated and bound to the same clip item as the
		// tool.
		clIn.transform.Find( "Right/Interactivitee" ).GetComponent<ZoneOptions_Interactivite>().SetClipItem( ci );

		return clIn;
	}

	/// <summary>
	/// Same steps as the Text line, but it enables Outil_Forme, binds ZoneOptions_ClipShape and
	/// uses the shape title and icon.
	/// </summary>
	public static GameObject AddBaseLine_Forme( ClipItem ci )
	{
		GameObject clIn = (GameObject)Instantiate( Resources.Load( "Prefabs/NewUI2017/ZoneOptions/Line_base" ) );
		clIn.SetActive( true );
		clIn.transform.SetParent( mWindowOptionsContent.transform );
		UITools.ResetScale( clIn );

		clIn.transform.Find( "Left/Outil_Bouton" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Forme" ).gameObject.SetActive( true );
		clIn.transform.Find( "Left/Outil_Texte" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Image" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Video" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Sound" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Titre/Text" ).GetComponent<Text>().text = Localisation.GetString( "Editeur_ZoneOptions_Titre_Forme" );
		clIn.transform.Find( "Left/Outil_Forme" ).GetComponent<ZoneOptions_ClipShape>().SetClipItem( ci );
		clIn.transform.Find( "Left/Titre/Image" ).GetComponent<Image>().sprite = clIn.GetComponent<ZoneOptions_LineBaseIcons>().iconShape;

		clIn.transform.Find( "Right/Interactivitee" ).gameObject.SetActive( true );
		clIn.transform.Find( "Right/Interactivitee" ).GetComponent<ZoneOptions_Interactivite>().SetClipItem( ci );

		return clIn;
	}

	/// <summary>
	/// Same steps as the Text line, but it enables Outil_Bouton, binds ZoneOptions_ClipButton and
	/// uses the button title and icon.
	/// </summary>
	public static GameObject AddBaseLine_Bouton( ClipItem ci )
	{
		GameObject clIn = (GameObject)Instantiate( Resources.Load( "Prefabs/NewUI2017/ZoneOptions/Line_base" ) );
		clIn.SetActive( true );
		clIn.transform.SetParent( mWindowOptionsContent.transform );
		UITools.ResetScale( clIn );

		clIn.transform.Find( "Left/Outil_Bouton" ).gameObject.SetActive( true );
		clIn.transform.Find( "Left/Outil_Forme" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Texte" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Image" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Video" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Sound" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Titre/Text" ).GetComponent<Text>().text = Localisation.GetString( "Editeur_ZoneOptions_Titre_Bouton" );
		clIn.transform.Find( "Left/Outil_Bouton" ).GetComponent<ZoneOptions_ClipButton>().SetClipItem( ci );
		clIn.transform.Find( "Left/Titre/Image" ).GetComponent<Image>().sprite = clIn.GetComponent<ZoneOptions_LineBaseIcons>().iconButton;

		clIn.transform.Find( "Right/Interactivitee" ).gameObject.SetActive( true );
		clIn.transform.Find( "Right/Interactivitee" ).GetComponent<ZoneOptions_Interactivite>().SetClipItem( ci );

		return clIn;
	}

	/// <summary>
	/// Same steps as the Text line, but it enables Outil_Image, binds ZoneOptions_ClipImage and
	/// uses the image title and icon.
	/// </summary>
	public static GameObject AddBaseLine_Image( ClipItem ci )
	{
		GameObject clIn = (GameObject)Instantiate( Resources.Load( "Prefabs/NewUI2017/ZoneOptions/Line_base" ) );
		clIn.SetActive( true );
		clIn.transform.SetParent( mWindowOptionsContent.transform );
		UITools.ResetScale( clIn );

		clIn.transform.Find( "Left/Outil_Bouton" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Forme" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Texte" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Image" ).gameObject.SetActive( true );
		clIn.transform.Find( "Left/Outil_Video" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Sound" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Titre/Text" ).GetComponent<Text>().text = Localisation.GetString( "Editeur_ZoneOptions_Titre_Image" );
		clIn.transform.Find( "Left/Outil_Image" ).GetComponent<ZoneOptions_ClipImage>().SetClipItem( ci );
		clIn.transform.Find( "Left/Titre/Image" ).GetComponent<Image>().sprite = clIn.GetComponent<ZoneOptions_LineBaseIcons>().iconImage;

		clIn.transform.Find( "Right/Interactivitee" ).gameObject.SetActive( true );
		clIn.transform.Find( "Right/Interactivitee" ).GetComponent<ZoneOptions_Interactivite>().SetClipItem( ci );

		return clIn;
	}

	/// <summary>
	/// Same steps as the Text line, but it enables Outil_Video, binds ZoneOptions_ClipVideo and
	/// uses the video title and icon.
	/// </summary>
	public static GameObject AddBaseLine_Video( ClipItem ci )
	{
		GameObject clIn = (GameObject)Instantiate( Resources.Load( "Prefabs/NewUI2017/ZoneOptions/Line_base" ) );
		clIn.SetActive( true );
		clIn.transform.SetParent( mWindowOptionsContent.transform );
		UITools.ResetScale( clIn );

		clIn.transform.Find( "Left/Outil_Bouton" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Forme" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Texte" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Image" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Video" ).gameObject.SetActive( true );
		clIn.transform.Find( "Left/Outil_Sound" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Titre/Text" ).GetComponent<Text>().text = Localisation.GetString( "Editeur_ZoneOptions_Titre_Video" );
		clIn.transform.Find( "Left/Outil_Video" ).GetComponent<ZoneOptions_ClipVideo>().SetClipItem( ci );
		clIn.transform.Find( "Left/Titre/Image" ).GetComponent<Image>().sprite = clIn.GetComponent<ZoneOptions_LineBaseIcons>().iconVideo;

		clIn.transform.Find( "Right/Interactivitee" ).gameObject.SetActive( true );
		clIn.transform.Find( "Right/Interactivitee" ).GetComponent<ZoneOptions_Interactivite>().SetClipItem( ci );

		return clIn;
	}

	/// <summary>
	/// Unlike the other base lines, it never touches Right/Interactivitee, so that panel keeps
	/// whatever state the prefab gives it.
	/// </summary>
	public static GameObject AddBaseLine_Audio( ClipItem ci )
	{
		GameObject clIn = (GameObject)Instantiate( Resources.Load( "Prefabs/NewUI2017/ZoneOptions/Line_base" ) );
		clIn.SetActive( true );
		clIn.transform.SetParent( mWindowOptionsContent.transform );
		UITools.ResetScale( clIn );

		clIn.transform.Find( "Left/Outil_Bouton" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Forme" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Texte" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Image" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Video" ).gameObject.SetActive( false );
		clIn.transform.Find( "Left/Outil_Sound" ).gameObject.SetActive( true );
		clIn.transform.Find( "Left/Titre/Text" ).GetComponent<Text>().text = Localisation.GetString( "Editeur_ZoneOptions_Titre_Audio" );
		clIn.transform.Find( "Left/Outil_Sound" ).GetComponent<ZoneOptions_ClipAudio>().SetClipItem( ci );
		clIn.transform.Find( "Left/Titre/Image" ).GetComponent<Image>().sprite = clIn.GetComponent<ZoneOptions_LineBaseIcons>().iconSound;

		return clIn;
	}


	/// <summary>
	/// Interaction lines each use their own prefab and bind the clip before the line is activated
	/// and parented, the reverse of the order used for base lines.
	/// </summary>
	public static GameObject AddLine_Pause( ClipItem ci )
	{
		GameObject clIn = (GameObject)Instantiate( Resources.Load( "Prefabs/NewUI2017/ZoneOptions/Line_Pause" ) );
		clIn.GetComponent<ZoneOptions_Pause>().SetClipItem( ci );
		clIn.SetActive( true );
		clIn.transform.SetParent( mWindowOptionsContent.transform );
		UITools.ResetScale( clIn );

		return clIn;
	}
	/// <summary>
	/// Same steps as AddLine_Pause, using the Line_Saut prefab and ZoneOptions_Saut.
	/// </summary>
	public static GameObject AddLine_Saut( ClipItem ci )
	{
		GameObject clIn = (GameObject)Instantiate( Resources.Load( "Prefabs/NewUI2017/ZoneOptions/Line_Saut" ) );
		clIn.GetComponent<ZoneOptions_Saut>().SetClipItem( ci );
		clIn.SetActive( true );
		clIn.transform.SetParent( mWindowOptionsContent.transform );
		UITools.ResetScale( clIn );

		return clIn;
	}
	/// <summary>
	/// Same steps as AddLine_Pause, using the Line_Quizz prefab and ZoneOptions_Quizz.
	/// </summary>
	public static GameObject AddLine_Quizz( ClipItem ci )
	{
		GameObject clIn = (GameObject)Instantiate( Resources.Load( "Prefabs/NewUI2017/ZoneOptions/Line_Quizz" ) );
		clIn.GetComponent<ZoneOptions_Quizz>().SetClipItem( ci );
		clIn.SetActive( true );
		clIn.transform.SetParent( mWindowOptionsContent.transform );
		UITools.ResetScale( clIn );

		return clIn;
	}
	/// <summary>
	/// Same steps as AddLine_Pause, using the Line_Sondage prefab and ZoneOptions_Sondage.
	/// </summary>
	public static GameObject AddLine_Sondage( ClipItem ci )
	{
		GameObject clIn = (GameObject)Instantiate( Resources.Load( "Prefabs/NewUI2017/ZoneOptions/Line_Sondage" ) );
		clIn.GetComponent<ZoneOptions_Sondage>().SetClipItem( ci );
		clIn.SetActive( true );
		clIn.transform.SetParent( mWindowOptionsContent.transform );
		UITools.ResetScale( clIn );

		return clIn;
	}
	/// <summary>
	/// Same steps as AddLine_Pause, using the Line_Cibles prefab and ZoneOptions_Cibles.
	/// </summary>
	public static GameObject AddLine_Cibles( ClipItem ci )
	{
		GameObject clIn = (GameObject)Instantiate( Resources.Load( "Prefabs/NewUI2017/ZoneOptions/Line_Cibles" ) );
		clIn.GetComponent<ZoneOptions_Cibles>().SetClipItem( ci );
		clIn.SetActive( true );
		clIn.transform.SetParent( mWindowOptionsContent.transform );
		UITools.ResetScale( clIn );

		return clIn;
	}




	/// <summary>
	/// Adds a plain divider line; BuildWindow places one between a base line and the interaction
	/// line that follows it.
	/// </summary>
	public static GameObject AddBaseLine_Separation()
	{
		GameObject clIn = (GameObject)Instantiate( Resources.Load( "Prefabs/NewUI2017/ZoneOptions/Line_separation" ) );
		clIn.SetActive( true );
		clIn.transform.SetParent( mWindowOptionsContent.transform );
		UITools.ResetScale( clIn );

		return clIn;
	}



	/// <summary>
	/// Fills dp with the localized "no" entry at index 0, then one option per marker key in the
	/// enumeration order of MarkerManager.mMarkerList. The predicate is called once per key, and
	/// the last match wins. For markers A, B and C with only B matching, the options are [No, A, B,
	/// C] and the result is 2. If A and C both match, the result is 3. With no match, the result is
	/// 0.
	/// </summary>
	public static int Helper_FillDropdownMaker( Dropdown dp, System.Func<string, bool> isSelectedFunc )
	{
		List<Dropdown.OptionData> Options = new List<Dropdown.OptionData>();
		dp.ClearOptions();
		Options.Clear();

		int index = 0;
		int selectedIndex = 0;
		Options.Add( new Dropdown.OptionData( Localisation.GetString( "Editeur_ZoneOptions_Titre_Saut_No" ) ) );
		index = 1;
		foreach( KeyValuePair<string, Marker> mk in MimeVex.MarkerManager.mMarkerList )
		{

			Options.Add( new Dropdown.OptionData( mk.Key ) );
			if ( isSelectedFunc.Invoke( mk.Key ) )
			{
				selectedIndex = index;
			}
			index++;
		}

		dp.AddOptions( Options );
		// Assigning value can fire the dropdown's onValueChanged listeners. The method returns the
		// same index it sets here.
		dp.value = selectedIndex;
		return selectedIndex;
	}


	/// <summary>
	/// Adds only the localized "no" entry and never calls isSelectedFunc, so the dropdown always
	/// ends with a single option and the method always returns 0.
	/// </summary>
	public static int Helper_FillDropdownCategory( Dropdown dp, System.Func<string, bool> isSelectedFunc )
	{
		List<Dropdown.OptionData> Options = new List<Dropdown.OptionData>();
		dp.ClearOptions();
		Options.Clear();

		int index = 0;
		int selectedIndex = 0;
		Options.Add( new Dropdown.OptionData( Localisation.GetString( "Editeur_ZoneOptions_Titre_Saut_No" ) ) );
		index = 1;

		dp.AddOptions( Options );
		dp.value = selectedIndex;
		return selectedIndex;
	}

}
