/*
 * Builds, shows and retires modal dialog windows on a Unity UI host object. A static Init creates
 * or attaches that host and the list of live dialogs. The Open methods build a DialogBoxItem from
 * a prefab under Resources, show or hide its panels from the dialog type, and wire its buttons to
 * the caller's callback followed by Close. Each item fades in and out over 0.2 seconds through an
 * EffectsPro effect. The static Process must be called every frame: it advances each item's timer,
 * which can close it, and destroys at most one fully closed item per call. Init must run before
 * any Open or Process, since both use mList and mCanvas.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class DialogBox
{
	/// <summary>
	/// Picks the prefab and which Middle panels are shown, and fixes how the constructor reads the
	/// parametres array for that dialog.
	/// </summary>
	public enum eType
	{
		Message,
		MessageEphemere,
		MessageOkCancel,
		MessageFieldOkCancel,
		MessageDropdownOkCancel,
		MessageProgressOkCancel,
		SelectPng,
		BigMessage,
	}

	/// <summary>
	/// Only sets the colour of the title bar, through GetColorByInfoTypeDestroy; buttons and
	/// content are the same for each value.
	/// </summary>
	public enum eInfoType
	{
		Information,
		Warning,
		Error,
	}

	/// <summary>
	/// First argument of every callback; CANCEL always comes with null, and OK carries the field
	/// text, dropdown index or file name for the dialog types that collect one.
	/// </summary>
	public enum eResponse
	{
		OK,
		CANCEL,
	}

	/// <summary>
	/// Owns one instantiated window. It is open from construction; Close fades and deactivates it
	/// and then clears mIsOpen, after which the static Process calls Destroy.
	/// </summary>
	public class DialogBoxItem
	{
		private GameObject mGo;
		private eType mType;
		private eInfoType mInfoType;
		/// <summary>
		/// Stays true from construction until the closing fade ends; IsClosed reports its inverse.
		/// </summary>
		private bool mIsOpen = false;
		/// <summary>
		/// Set while a closing fade runs, so a second Close from a button or the timer does not
		/// start another fade.
		/// </summary>
		private bool mIsClosing = false;
		/// <summary>
		/// Seconds since opening, summed from Time.deltaTime in Process and never reset.
		/// </summary>
		private float mTime;
		/// <summary>
		/// A negative value means no auto-close; otherwise Process closes the dialog once mTime
		/// reaches it.
		/// </summary>
		private float mMaxTime = -1.0f;
		private Action<eResponse, object[]> mCallback;
		/// <summary>
		/// For MessageProgressOkCancel it holds the Image of the progress bar front, and being
		/// public it can be reached by code holding the item; the other types leave it null.
		/// </summary>
		public object mCustomObj;

		/// <summary>
		/// time becomes mMaxTime, parent receives the window, and each case below reads parametres
		/// in its own layout.
		/// </summary>
		public DialogBoxItem( eType _type, eInfoType _infoType, float time, GameObject parent, Action<eResponse, object[]> callback, params object[] parametres )
		{
			mCallback = callback;
			mType = _type;
			mInfoType = _infoType;

			mIsOpen = true;
			mMaxTime = time;
			mTime = 0.0f;

			switch ( mType )
			{
				case eType.Message:
					mGo = GameObject.Instantiate( Resources.Load<GameObject>( "DialogBox/DialogBox_GenericOk" ) );
					mGo.transform.Find( "Win/Down/Button_CANCEL" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Middle/PartField" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Middle/PartText" ).gameObject.SetActive( true );
					mGo.transform.Find( "Win/Middle/PartDropdown" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Middle/PartProgression" ).gameObject.SetActive( false );

					mGo.transform.Find( "Win/Top" ).GetComponent<Image>().color = GetColorByInfoTypeDestroy( mInfoType );

					// One parameter is the description, with the localised "Dialog_INFO" as title;
					// two or more give [0] as title and [1] as description. Open(eType.Message,
					// null, "Saved") shows "Saved" under the info title. An empty array fails the
					// Length == 1 test and reads [0], throwing IndexOutOfRangeException.
					mGo.transform.Find( "Win/Top/TextTitre" ).GetComponent<Text>().text = ( ( parametres.Length == 1 ) ? Localisation.GetString( "Dialog_INFO" ) : (string)parametres[0] );
					mGo.transform.Find( "Win/Middle/PartText/TextDesc" ).GetComponent<Text>().text = ( ( parametres.Length == 1 ) ? (string)parametres[0] : (string)parametres[1] );
					mGo.transform.Find( "Win/Down/Button_OK/Text" ).GetComponent<Text>().text = Localisation.GetString( "Dialog_OK" );
					mGo.transform.Find( "Win/Down/Button_OK" ).GetComponent<Button>().onClick.AddListener
					(
						() => {
							if ( mCallback != null )
								mCallback( eResponse.OK, null );
							Close();
						}
					);
				break;

				// Same layout as Message, but the OK button is hidden below, so the window only
				// goes away through its timer or a Close call.
				case eType.MessageEphemere:
					mGo = GameObject.Instantiate( Resources.Load<GameObject>( "DialogBox/DialogBox_GenericOk" ) );
					mGo.transform.Find( "Win/Down/Button_CANCEL" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Middle/PartField" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Middle/PartText" ).gameObject.SetActive( true );
					mGo.transform.Find( "Win/Middle/PartDropdown" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Middle/PartProgression" ).gameObject.SetActive( false );

					mGo.transform.Find( "Win/Top" ).GetComponent<Image>().color = GetColorByInfoTypeDestroy( mInfoType );

					mGo.transform.Find( "Win/Top/TextTitre" ).GetComponent<Text>().text = ( ( parametres.Length == 1 ) ? Localisation.GetString( "Dialog_INFO" ) : (string)parametres[0] );
					mGo.transform.Find( "Win/Middle/PartText/TextDesc" ).GetComponent<Text>().text = ( ( parametres.Length == 1 ) ? (string)parametres[0] : (string)parametres[1] );
					mGo.transform.Find( "Win/Down/Button_OK/Text" ).GetComponent<Text>().text = Localisation.GetString( "Dialog_OK" );
					mGo.transform.Find( "Win/Down/Button_OK" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Down/Button_OK" ).GetComponent<Button>().onClick.AddListener
					(
						() => {
							if ( mCallback != null )
								mCallback( eResponse.OK, null );
							Close();
						}
					);
				break;

				// Uses a separate prefab with a scroll view; the title is always "Dialog_INFO",
				// parametres[0] is the text, and the title bar colour is not set.
				case eType.BigMessage:
					mGo = GameObject.Instantiate( Resources.Load<GameObject>( "DialogBox/DialogBox_BigGenericOk" ) );
					mGo.transform.Find( "Win/Down/Button_CANCEL" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Top/TextTitre" ).GetComponent<Text>().text = Localisation.GetString( "Dialog_INFO" );
					mGo.transform.Find( "Win/Scroll View/Viewport/Content/TextDesc" ).GetComponent<Text>().text = (string)parametres[0];
					mGo.transform.Find( "Win/Down/Button_OK/Text" ).GetComponent<Text>().text = Localisation.GetString( "Dialog_OK" );
					mGo.transform.Find( "Win/Down/Button_OK" ).GetComponent<Button>().onClick.AddListener
					(
						() => {
							if ( mCallback != null )
								mCallback( eResponse.OK, null );
							Close();
						}
					);
				break;

				case eType.MessageOkCancel:
					mGo = GameObject.Instantiate( Resources.Load<GameObject>( "DialogBox/DialogBox_GenericOk" ) );
					mGo.transform.Find( "Win/Down/Button_CANCEL" ).gameObject.SetActive( true );
					mGo.transform.Find( "Win/Middle/PartField" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Middle/PartText" ).gameObject.SetActive( true );
					mGo.transform.Find( "Win/Middle/PartDropdown" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Middle/PartProgression" ).gameObject.SetActive( false );

					mGo.transform.Find( "Win/Top" ).GetComponent<Image>().color = GetColorByInfoTypeDestroy( mInfoType );

					mGo.transform.Find( "Win/Top/TextTitre" ).GetComponent<Text>().text = ( ( parametres.Length == 1 ) ? Localisation.GetString( "Dialog_INFO" ) : (string)parametres[0] );
					mGo.transform.Find( "Win/Middle/PartText/TextDesc" ).GetComponent<Text>().text = ( ( parametres.Length == 1 ) ? (string)parametres[0] : (string)parametres[1] );
					mGo.transform.Find( "Win/Down/Button_OK/Text" ).GetComponent<Text>().text = Localisation.GetString( "Dialog_OK" );
					// This type labels its Cancel button with "Dialog_NO", where the other types
					// use "Dialog_CANCEL".
					mGo.transform.Find( "Win/Down/Button_CANCEL/Text" ).GetComponent<Text>().text = Localisation.GetString( "Dialog_NO" );
					mGo.transform.Find( "Win/Down/Button_OK" ).GetComponent<Button>().onClick.AddListener
					(
						() => {
							if ( mCallback != null )
								mCallback( eResponse.OK, null );
							Close();
						}
					);
					mGo.transform.Find( "Win/Down/Button_CANCEL" ).GetComponent<Button>().onClick.AddListener
					(
						() => {
							if ( mCallback != null )
								mCallback( eResponse.CANCEL, null );
							Close();
						}
					);
				break;

				// parametres: [0] title, [1] prompt, optional [2] starting text; when [2] is
				// absent or null the field starts empty.
				case eType.MessageFieldOkCancel:
					mGo = GameObject.Instantiate( Resources.Load<GameObject>( "DialogBox/DialogBox_GenericOk" ) );
					mGo.transform.Find( "Win/Down/Button_CANCEL" ).gameObject.SetActive( true );
					mGo.transform.Find( "Win/Middle/PartField" ).gameObject.SetActive( true );
					mGo.transform.Find( "Win/Middle/PartText" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Middle/PartDropdown" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Middle/PartProgression" ).gameObject.SetActive( false );

					mGo.transform.Find( "Win/Top" ).GetComponent<Image>().color = GetColorByInfoTypeDestroy( mInfoType );

					mGo.transform.Find( "Win/Top/TextTitre" ).GetComponent<Text>().text = (string)parametres[0];
					mGo.transform.Find( "Win/Middle/PartField/TextDesc" ).GetComponent<Text>().text = (string)parametres[1];
					mGo.transform.Find( "Win/Down/Button_OK/Text" ).GetComponent<Text>().text = Localisation.GetString( "Dialog_OK" );
					mGo.transform.Find( "Win/Down/Button_CANCEL/Text" ).GetComponent<Text>().text = Localisation.GetString( "Dialog_CANCEL" );
					mGo.transform.Find( "Win/Middle/PartField/Field_Text/Foreground/InputField" ).GetComponent<InputField>().text = ( ( parametres != null ) && ( parametres.Length > 2 ) && ( parametres[2] != null ) ) ? ( (string)parametres[2] ) : string.Empty;
					UITools.SetFocusOnField( mGo.transform.Find( "Win/Middle/PartField/Field_Text/Foreground/InputField" ).GetComponent<InputField>() );

					mGo.transform.Find( "Win/Down/Button_OK" ).GetComponent<Button>().onClick.AddListener
					(
						() => {
							// The text is read when OK is clicked, so the callback receives the
							// edited value as its only element.
							string value = mGo.transform.Find( "Win/Middle/PartField/Field_Text/Foreground/InputField" ).GetComponent<InputField>().text;

							if ( mCallback != null )
								mCallback( eResponse.OK, new object[] { value } );
							Close();
						}
					);
					mGo.transform.Find( "Win/Down/Button_CANCEL" ).GetComponent<Button>().onClick.AddListener
					(
						() => {
							if ( mCallback != null )
								mCallback( eResponse.CANCEL, null );
							Close();
						}
					);
				break;

				// parametres: [0] title, [1] description, [2] a List<Dropdown.OptionData>, [3] a
				// boxed int starting index; other types in [2] or [3] make the casts throw
				// InvalidCastException.
				case eType.MessageDropdownOkCancel:
					mGo = GameObject.Instantiate( Resources.Load<GameObject>( "DialogBox/DialogBox_GenericOk" ) );
					mGo.transform.Find( "Win/Down/Button_CANCEL" ).gameObject.SetActive( true );
					mGo.transform.Find( "Win/Middle/PartField" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Middle/PartText" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Middle/PartDropdown" ).gameObject.SetActive( true );
					mGo.transform.Find( "Win/Middle/PartProgression" ).gameObject.SetActive( false );

					mGo.transform.Find( "Win/Top" ).GetComponent<Image>().color = GetColorByInfoTypeDestroy( mInfoType );

					mGo.transform.Find( "Win/Top/TextTitre" ).GetComponent<Text>().text = (string)parametres[0];
					mGo.transform.Find( "Win/Middle/PartDropdown/TextDesc" ).GetComponent<Text>().text = (string)parametres[1];
					mGo.transform.Find( "Win/Down/Button_OK/Text" ).GetComponent<Text>().text = Localisation.GetString( "Dialog_OK" );
					mGo.transform.Find( "Win/Down/Button_CANCEL/Text" ).GetComponent<Text>().text = Localisation.GetString( "Dialog_CANCEL" );

					// Clearing first drops any options stored in the prefab, so only the supplied
					// list appears.
					mGo.transform.Find( "Win/Middle/PartDropdown/Dropdown" ).GetComponent<Dropdown>().ClearOptions();
					mGo.transform.Find( "Win/Middle/PartDropdown/Dropdown" ).GetComponent<Dropdown>().AddOptions( (List<Dropdown.OptionData>)parametres[2] );
					mGo.transform.Find( "Win/Middle/PartDropdown/Dropdown" ).GetComponent<Dropdown>().value = (int)parametres[3];

					mGo.transform.Find( "Win/Down/Button_OK" ).GetComponent<Button>().onClick.AddListener
					(
						() => {
							// The selected index is read at click time and passed as a boxed int
							// in the callback's array.
							int indexValue = mGo.transform.Find( "Win/Middle/PartDropdown/Dropdown" ).GetComponent<Dropdown>().value;

							if ( mCallback != null )
								mCallback( eResponse.OK, new object[] { indexValue } );
							Close();
						}
					);
					mGo.transform.Find( "Win/Down/Button_CANCEL" ).GetComponent<Button>().onClick.AddListener
					(
						() => {
							if ( mCallback != null )
								mCallback( eResponse.CANCEL, null );
							Close();
						}
					);
				break;

				// Progress dialog: OK is hidden and only Cancel is wired; [0] is the title and [1]
				// the description.
				case eType.MessageProgressOkCancel:
					mGo = GameObject.Instantiate( Resources.Load<GameObject>( "DialogBox/DialogBox_GenericOk" ) );
					mGo.transform.Find( "Win/Down/Button_CANCEL" ).gameObject.SetActive( true );
					mGo.transform.Find( "Win/Middle/PartField" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Middle/PartText" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Middle/PartDropdown" ).gameObject.SetActive( false );
					mGo.transform.Find( "Win/Middle/PartProgression" ).gameObject.SetActive( true );

					mGo.transform.Find( "Win/Top" ).GetComponent<Image>().color = GetColorByInfoTypeDestroy( mInfoType );

					mGo.transform.Find( "Win/Top/TextTitre" ).GetComponent<Text>().text = (string)parametres[0];
					mGo.transform.Find( "Win/Middle/PartProgression/TextDesc" ).GetComponent<Text>().text = (string)parametres[1];
					mGo.transform.Find( "Win/Down/Button_CANCEL/Text" ).GetComponent<Text>().text = Localisation.GetString( "Dialog_CANCEL" );
					mGo.transform.Find( "Win/Down/Button_OK" ).gameObject.SetActive( false );

					mCustomObj = mGo.transform.Find( "Win/Middle/PartProgression/Progression/Front" ).GetComponent<Image>();

					mGo.transform.Find( "Win/Down/Button_CANCEL" ).GetComponent<Button>().onClick.AddListener
					(
						() => {
							if ( mCallback != null )
								mCallback( eResponse.CANCEL, null );
							Close();
						}
					);
				break;

				// Ignores parametres. OK returns whatever the filename field holds, typed by the
				// user or filled by clicking a list row.
				case eType.SelectPng:
					mGo = GameObject.Instantiate( Resources.Load<GameObject>( "DialogBox/DialogBox_SelectImage" ) );

					mGo.transform.Find( "Win/Top" ).GetComponent<Image>().color = GetColorByInfoTypeDestroy( mInfoType );
					mGo.transform.Find( "Win/Down/Button_OK/Text" ).GetComponent<Text>().text = Localisation.GetString( "Dialog_OK" );
					mGo.transform.Find( "Win/Down/Button_CANCEL/Text" ).GetComponent<Text>().text = Localisation.GetString( "Dialog_CANCEL" );

					mGo.transform.Find( "Win/Middle/PartSelectPng/InputField_Filename/Foreground/InputField" ).GetComponent<InputField>().text = string.Empty;
					mGo.transform.Find( "Win/Middle/PartSelectPng/InputField_Path/Foreground/InputField" ).GetComponent<InputField>().text = string.Empty;

					mGo.transform.Find( "Win/Down/Button_OK" ).GetComponent<Button>().onClick.AddListener
					(
						() => {
							string filename = mGo.transform.Find( "Win/Middle/PartSelectPng/InputField_Filename/Foreground/InputField" ).GetComponent<InputField>().text;

							if ( mCallback != null )
								mCallback( eResponse.OK, new object[] { filename } );
							Close();
						}
					);
					mGo.transform.Find( "Win/Down/Button_CANCEL" ).GetComponent<Button>().onClick.AddListener
					(
						() => {
							if ( mCallback != null )
								mCallback( eResponse.CANCEL, null );
							Close();
						}
					);

					// Must come after mGo is built, because the listing looks up children of mGo;
					// the path field is already set by its initializer before this body runs.
					SelectFile_UpdateListFile();
				break;
			}

			// Both fade lambdas and Close need EffectsPro and a CanvasGroup; the CanvasGroup is
			// only added when the prefab lacks one, since a second one would not be wanted on the
			// same object.
			mGo.AddComponent<EffectsPro>();

			if ( mGo.GetComponent<CanvasGroup>() == null )
				mGo.AddComponent<CanvasGroup>();

			// parent is mCanvas from the Open methods; if Init has not run it is null and this
			// line throws NullReferenceException.
			mGo.transform.SetParent( parent.transform );
			UITools.ResetScale( mGo );

			UITools.SetOffset( mGo, 0, 0, 0, 0 );
			// Find returns null when a prefab has no such button, hence the checks; OK is tinted
			// green and Cancel pink whatever the info type.
			Transform child = mGo.transform.Find( "Win/Down/Button_OK" );
			if ( child != null )
				child.GetComponent<Image>().color = new Color32( 30, 255, 0, 255 );
			child = mGo.transform.Find( "Win/Down/Button_CANCEL" );
			if ( child != null )
				child.GetComponent<Image>().color = new Color32( 255, 133, 133, 255 );

			// Alpha is zeroed before activation so no frame is drawn fully opaque. Normal frames
			// set alpha to the effect progress, and the End frame forces exactly 1.
			mGo.GetComponent<CanvasGroup>().alpha = 0.0f;
			mGo.SetActive( true );
			mGo.GetComponent<EffectsPro>().StartEffect
			(
				eEffectType.JustCount,
				0.2f,
				EffectBase.eAmortissement.Linear,
				( progress, value, previousProgress, type ) =>
				{
					if ( type == EffectBase.eFrameType.Normal )
					{
						mGo.GetComponent<CanvasGroup>().alpha = progress;
					}

					if ( type == EffectBase.eFrameType.End )
					{
						mGo.GetComponent<CanvasGroup>().alpha = 1.0f;
					}

					return ( true );
				}
			);
		}

		/// <summary>
		/// DestroyImmediate removes the window at once; the static Process calls this only after
		/// IsClosed is true.
		/// </summary>
		public void Destroy()
		{
			GameObject.DestroyImmediate( mGo );
		}

		/// <summary>
		/// Reads the three colours from MimeVex.Settings; a value outside the enum, such as
		/// (eInfoType)7, falls through to gray.
		/// </summary>
		public Color GetColorByInfoTypeDestroy( eInfoType infoType )
		{
			switch ( infoType )
			{
				case eInfoType.Information:
					return ( MimeVex.Settings.ColorForDialog_Info );

				case eInfoType.Warning:
					return ( MimeVex.Settings.ColorForDialog_Warning );

				case eInfoType.Error:
					return ( MimeVex.Settings.ColorForDialog_Error );
			}
			return ( Color.gray );
		}


		/// <summary>
		/// Private and never reassigned here, so every listing and file load uses this settings
		/// folder.
		/// </summary>
		private string SelectFile_CurrentPath = MimeVex.Settings.TagThumbsPath;
		/// <summary>
		/// File name whose row is drawn highlighted; compared with Path.GetFileName of each listed
		/// file.
		/// </summary>
		private string SelectFile_CurrentSelection = string.Empty;
		/// <summary>
		/// Created on the first selection and reused for later ones; destroyed at the end of the
		/// closing fade.
		/// </summary>
		private Texture2D SelectFile_Texture = null;

		/// <summary>
		/// Rebuilds the file list from scratch, one row per .png file, and shows the current folder
		/// in the path field.
		/// </summary>
		public void SelectFile_UpdateListFile()
		{
			//select file
			GameObject gameObjectList = mGo.transform.Find( "Win/Middle/PartSelectPng/Scroll View/Viewport/Content/Layout" ).gameObject;
			// DestroyImmediate is needed here: Destroy is deferred to the end of the frame, so
			// childCount would not drop and the loop would never end.
			while ( gameObjectList.transform.childCount > 0 )
				GameObject.DestroyImmediate( gameObjectList.transform.GetChild( 0 ).gameObject ); // remove all items

			mGo.transform.Find( "Win/Middle/PartSelectPng/InputField_Path/Foreground/InputField" ).GetComponent<InputField>().text = SelectFile_CurrentPath;

			try
			{
				// A missing or unreadable folder throws; the catch below logs it and leaves the
				// list empty.
				string[] files = System.IO.Directory.GetFiles( SelectFile_CurrentPath + "/" );
				for ( int fileIndex = 0; fileIndex < files.Length; fileIndex++ )
				{
					string filepath = files[fileIndex];

					// The comparison is exact and case-sensitive, so "a.png" is listed but "b.PNG"
					// is not.
					if ( System.IO.Path.GetExtension( filepath ) == ".png" )
					{
						GameObject go = GameObject.Instantiate( Resources.Load<GameObject>( "DialogBox/DialogBoxSelectFileItemFile" ) );
						go.transform.SetParent( gameObjectList.transform );
						UITools.ResetScale( go );

						go.transform.Find( "Text" ).GetComponent<Text>().text = System.IO.Path.GetFileName( filepath );

						// The selected row is drawn full white and the others light gray (200).
						if ( System.IO.Path.GetFileName( filepath ) == SelectFile_CurrentSelection )
							go.GetComponent<Image>().color = new Color32( 255, 255, 255, 255 );
						else
							go.GetComponent<Image>().color = new Color32( 200, 200, 200, 255 );

						string tmp = filepath;
						// Each row passes its own file name to SelectFile_SelectFileInList when
						// clicked.
						go.GetComponent<Button>().onClick.AddListener( () =>
							SelectFile_SelectFileInList( System.IO.Path.GetFileName( tmp ) )
						);
					}
				}
			}
			catch ( Exception e )
			{
				Debug.LogError( "Error: " + e.ToString() );
			}
		}

		/// <summary>
		/// Stores the choice, writes it to the filename field, rebuilds the list to move the
		/// highlight, then loads the file into the shared texture and shows it with its size.
		/// </summary>
		public void SelectFile_SelectFileInList( string filename )
		{
			SelectFile_CurrentSelection = filename;

			mGo.transform.Find( "Win/Middle/PartSelectPng/InputField_Filename/Foreground/InputField" ).GetComponent<InputField>().text = filename;
			SelectFile_UpdateListFile();

			try
			{
				// The 10 x 10 size is a placeholder; LoadImage resizes the texture to the decoded
				// image. If reading fails the inner catch logs it and the sprite below is still
				// built from the texture's previous contents.
				if ( SelectFile_Texture == null )
					SelectFile_Texture = new Texture2D( 10, 10 );
				
				try
				{
					byte[] bytes = System.IO.File.ReadAllBytes( SelectFile_CurrentPath + "/" + filename );
					SelectFile_Texture.LoadImage( bytes );
				}
				catch ( System.Exception exception )
				{
					Debug.LogError( exception.Message );
				}

				mGo.transform.Find( "Win/Middle/PartSelectPng/ImageSelection" ).GetComponent<Image>().sprite = Sprite.Create( SelectFile_Texture, new Rect( 0, 0, SelectFile_Texture.width, SelectFile_Texture.height ), new Vector2( 0.5f, 0.5f ) );
				// Shows the loaded size, for example "[256 x 128]".
				mGo.transform.Find( "Win/Down/TextResolution" ).GetComponent<Text>().text = "[" + SelectFile_Texture.width + " x " + SelectFile_Texture.height + "]";
			}
			catch ( Exception e )
			{
				Debug.LogError( "Error: " + e.ToString() );
			}
		}

		/// <summary>
		/// While open with a timer, tm can only raise mMaxTime: from 2, Update(5) gives 5 and a
		/// later Update(1) leaves 5. Dialogs with no timer (-1) are unaffected. On a closed item it
		/// sets mIsOpen again with tm as the timer, without showing the window again.
		/// </summary>
		public void Update( float tm )
		{
			if ( mIsOpen )
			{
				if ( ( mMaxTime >= 0.0f ) && ( mMaxTime < tm ) )
					mMaxTime = tm;
			}
			else
			{
				mIsOpen = true;
				mMaxTime = tm;
			}
		}

		/// <summary>
		/// Returns early when the window is already inactive or fading out. Raycasts are blocked
		/// first so its buttons cannot be clicked during the fade.
		/// </summary>
		public void Close()
		{
			if ( ( mGo.activeInHierarchy == false ) || mIsClosing )
				return;

			mIsClosing = true;
			mGo.GetComponent<CanvasGroup>().blocksRaycasts = false;
			mGo.GetComponent<EffectsPro>().StartEffect
			(
				eEffectType.JustCount,
				0.2f,
				EffectBase.eAmortissement.Linear,
				( progress, value, previousProgress, type ) =>
				{
					if ( type == EffectBase.eFrameType.Normal )
					{
						mGo.GetComponent<CanvasGroup>().alpha = 1.0f - progress;
					}

					// Only after the fade ends does the item count as closed, which lets the
					// static Process destroy it.
					if ( type == EffectBase.eFrameType.End )
					{
						mGo.GetComponent<CanvasGroup>().alpha = 0.0f;
						mIsOpen = false;
						mIsClosing = false;
						mGo.SetActive( false );

						if ( SelectFile_Texture != null )
							GameObject.Destroy( SelectFile_Texture );
					}

					return ( true );
				}
			);
		}

		public bool IsClosed()
		{
			return ( !mIsOpen );
		}

		/// <summary>
		/// Per-frame step called from the static Process. With OpenMessageEphemere(2, ...) the
		/// Close fade starts once about 2 seconds of frames have passed, and the window disappears
		/// 0.2 seconds later.
		/// </summary>
		public void Process()
		{
			if ( mIsOpen )
			{
				mTime += Time.deltaTime;
				if ( ( mMaxTime >= 0.0f ) && ( mTime >= mMaxTime ) && ( mIsClosing == false ) )
				{
					Close();
				}

				switch ( mType )
				{
					case eType.SelectPng:
						break;
				}
			}
			else
			{
			}
		}

		public void DrawGUI( int y )
		{
		}
	}

	/// <summary>
	/// Untyped list of DialogBoxItem objects; it keeps closed items until Process removes them.
	/// </summary>
	public static ArrayList mList;
	/// <summary>
	/// Parent object of every dialog window, set by either Init.
	/// </summary>
	public static GameObject mCanvas;

	public DialogBox()
	{
	}

	/// <summary>
	/// Creates its own screen-space overlay canvas, drawn above canvases with a lower sortOrder,
	/// scaled against masterResolution, with a GraphicRaycaster so dialog buttons get clicks.
	/// Calling Init again replaces mList and loses track of open items.
	/// </summary>
	public static void Init( Vector2 masterResolution, int sortOrder = 100 )
	{
		DialogBox.mCanvas = new GameObject( "Canvas_DialogBox" );

		Canvas renderCanvas = DialogBox.mCanvas.AddComponent<Canvas>();
		renderCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
		renderCanvas.sortingOrder = sortOrder;

		CanvasScaler scaler = DialogBox.mCanvas.AddComponent<CanvasScaler>();
		scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		scaler.referenceResolution = masterResolution;

		DialogBox.mCanvas.AddComponent<GraphicRaycaster>();

		DialogBox.mList = new ArrayList();
	}
	/// <summary>
	/// Places the host under an existing canvas, stretched to fill it; no raycaster is added here,
	/// so clicks depend on the root canvas having one.
	/// </summary>
	public static void Init( GameObject rootCanvas, int sortOrder = 100 )
	{
		DialogBox.mCanvas = new GameObject( "DialogBox" );
		DialogBox.mCanvas.AddComponent<RectTransform>();
		DialogBox.mCanvas.transform.SetParent( rootCanvas.transform );
		UITools.ResetRectTransform( DialogBox.mCanvas );
		UITools.SetAnchorPreset( DialogBox.mCanvas, eAnchorPresets.StretchStretch ); // Stretch All

		DialogBox.mList = new ArrayList();
	}

	/// <summary>
	/// Counts every listed item, including ones fading out or closed but not yet removed by
	/// Process.
	/// </summary>
	public static bool SomethingIsOoen()
	{
		return ( mList.Count > 0 );
	}

	/// <summary>
	/// Opens with no timer (-1). For Message it also reports to GA, passing parametres[0] as a
	/// string, or null when it is not one.
	/// </summary>
	public static DialogBoxItem Open( eType type, eInfoType infoType, Action<eResponse, object[]> callback, params object[] parametres )
	{
		if ( type == eType.Message )
			GA.OnDisplayScreen( GA.eScreen.DialogBox_Message, parametres[0] as string );

		DialogBoxItem item = new DialogBoxItem( type, infoType, -1.0f, mCanvas, callback, parametres );
		mList.Add( item );
		return ( item );
	}
	/// <summary>
	/// The dialog closes itself after duration seconds; its info type is always Information.
	/// </summary>
	public static DialogBoxItem OpenMessageEphemere( float duration, Action<eResponse, object[]> callback, params object[] parametres )
	{
		DialogBoxItem item = new DialogBoxItem( eType.MessageEphemere, eInfoType.Information, duration, mCanvas, callback, parametres );
		mList.Add( item );
		return ( item );
	}

	/// <summary>
	/// Same as the other Open, with the Information colour.
	/// </summary>
	public static DialogBoxItem Open( eType type, Action<eResponse, object[]> callback, params object[] parametres )
	{
		if ( type == eType.Message )
			GA.OnDisplayScreen( GA.eScreen.DialogBox_Message, parametres[0] as string );

		DialogBoxItem item = new DialogBoxItem( type, eInfoType.Information, -1.0f, mCanvas, callback, parametres );
		mList.Add( item );
		return ( item );
	}

	/// <summary>
	/// Two passes: every item is processed first, then the first closed item is destroyed and
	/// removed.
	/// </summary>
	public static void Process()
	{
		foreach ( DialogBoxItem item in mList )
		{
			item.Process();
		}

		foreach ( DialogBoxItem item in mList )
		{
			if ( item.IsClosed() )
			{
				item.Destroy();
				mList.Remove( item );
				// Removing from an ArrayList inside foreach would make the next step throw
				// InvalidOperationException, so the loop stops here and other closed items wait
				// for later calls.
				break;
			}
		}
	}

	public static void DrawGUI()
	{
	}
}
