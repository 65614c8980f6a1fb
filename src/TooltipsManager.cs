/*
 * Shows hover tooltips after the mouse rests, tints UI Images by input focus or by a state value,
 * and opens colour pickers positioned next to a reference object. TooltipsManager keeps static
 * state: OnEnterTooltip records the hovered Tooltips, OnExitTooltip clears it, and Process, called
 * every frame after Init, lays out and shows the shared panel once the mouse has stayed still long
 * enough. ColorPickerManager creates its picker prefabs and a button on first use, and clicking
 * that button closes whichever picker it was wired to.
 */
using UnityEngine;
using UnityEngine.UI;
using MimeVex;
using System;

#region Tooltips manager

public class TooltipsManager
{
	public enum eTooltipMode
	{
		UnderMouse,
		FixedPos
	}
	
	public enum eTooltip
	{
		None,
		Toolbar_Icon_Chutier,
		Toolbar_Icon_ChutierImage,
		Toolbar_Icon_ChutierVideo,
		Toolbar_Icon_ChutierSound,
		Toolbar_Icon_OutilsText,
		Toolbar_Icon_OutilsShape,
		Toolbar_Icon_OutilsButton,
		Toolbar_Icon_OutilsCibles,
		Toolbar_Icon_OutilsQuizz,
		Toolbar_Icon_OutilsSondage,
		Toolbar_Icon_Categories,
		Toolbar_Icon_TempsPause,
		Toolbar_Icon_TempsJump,
		Toolbar_Icon_TempsMarker,
		Toolbar_Icon_Undo,
		Toolbar_Icon_Redo,

		ToolbarPreview_Icon_FullScreenOn,
		ToolbarPreview_Icon_FullScreenOff,
		ToolbarPreview_Icon_Prev,
		ToolbarPreview_Icon_Next,
		ToolbarPreview_Icon_Play,
		ToolbarPreview_Icon_Stop,
		ToolbarPreview_Icon_Crop1,
		ToolbarPreview_Icon_Crop2,
		ToolbarPreview_Icon_EditorPlayer,
		ToolbarPreview_Icon_Player_OLD,
		
		ToolbarTimeline_Icon_Cursor,
		ToolbarTimeline_Icon_MarkerPrev,
		ToolbarTimeline_Icon_MarkerNext,
		ToolbarTimeline_Icon_SingleLine,
		ToolbarTimeline_Icon_MultiLine,
		ToolbarTimeline_Icon_Copy,
		ToolbarTimeline_Icon_AddLine,
		
		Topbar_Icon_Login,
		Topbar_Icon_Help,
		Topbar_Icon_Close,

		ZoneOptions_Button,
		ZoneOptions_Shape,
		ZoneOptions_Category,
		ZoneOptions_Jump_GoToMarker,
		ZoneOptions_Interaction,
		ZoneOptions_Interaction_LaunchOption,
		ZoneOptions_Interaction_HideClip,
		ZoneOptions_Interaction_InfiniteWakeUp,
		ZoneOptions_Interaction_Loop,

		ZoneOptions_Quizz_Question,
		ZoneOptions_Quizz_Categorie,
		ZoneOptions_Quizz_AutorizeUserAbord,
		ZoneOptions_Quizz_MinResponses,
		ZoneOptions_Quizz_MaxResponses,
		ZoneOptions_Quizz_Choix,
		ZoneOptions_Quizz_Actions,

		ZoneOptions_Sondage_Question,
		ZoneOptions_Sondage_Categorie,
		ZoneOptions_Sondage_AutorizeUserAbord,
		ZoneOptions_Sondage_MinResponses,
		ZoneOptions_Sondage_MaxResponses,
		ZoneOptions_Sondage_Choix,
		ZoneOptions_Sondage_Actions,

		ZoneOptions_Cibles_Question,
		ZoneOptions_Cibles_Categorie,
		ZoneOptions_Cibles_CreateZone,
		ZoneOptions_Cibles_CreateTarget,
		ZoneOptions_Cibles_Actions,

		Timeline_VideoLine_Delete,
		Timeline_VideoLine_Mute,
		Timeline_VideoLine_ShowHide,

		ZoneOptions_Export,
		Toolbar_Icon_Chutier_AddFolder,
		Toolbar_Icon_Chutier_Importer,
		Toolbar_Icon_Chutier_Download,
		Toolbar_Icon_Chutier_VignetesList,
		Toolbar_Icon_Chutier_FileList,
		ToolbarTimeline_Icon_Settings,
		ToolbarTimeline_Icon_NewSequence,

		Window_Parametres_Language,
		Window_SequenceSettings_Language,
		Window_SequenceSettings_Titre,
		Window_ProjectSettings_Project,
	}

	/// <summary>
	/// Shared across all tooltips; Init must run before Process or Show, or these are still null.
	/// </summary>
	static GameObject mTooltipObj=null;
	static GameObject mArrow=null;
	static Tooltips mTooltip=null;

	/// <summary>
	/// Restarted whenever the mouse moves; mMousePosition is the position last seen moving.
	/// </summary>
	static float mElapsedTimeInaction=0f;
	static Vector3 mMousePosition=Vector3.zero;

	public static void Init()
	{
		// Requires an object named "Canvas" with a direct child "Tooltips", which itself has an
		// "Arrow" child; the panel starts hidden.
		mTooltipObj = GameObject.Find("Canvas").transform.Find("Tooltips").gameObject;

		mArrow = mTooltipObj.transform.Find("Arrow").gameObject;

		Show(false);
	}

	public static void Process()
	{
		// Nothing happens while no tooltip source is hovered.
		if(mTooltip!=null)
		{
			// Any change in mouse position, however small, goes to the reset branch below.
			if(mMousePosition==Input.mousePosition)
			{
				mElapsedTimeInaction+=Time.deltaTime;

				// With a 0.5 s setting at 60 fps, the panel appears on about the 31st still frame;
				// after that, layout and text are recomputed on every still frame.
				if(mElapsedTimeInaction>Settings.TooltipsTimeBeforeDisplay)
				{
					switch(mTooltip.mode)
					{
						case eTooltipMode.UnderMouse:

							// Bottom-left pivot puts the panel's lower-left corner at the cursor,
							// so it grows up and to the right.
							UITools.SetPivotPosition(mTooltipObj,eAnchorPivotPosition.BottomLeft,false);

							UITools.SetAnchorPreset(mArrow,eAnchorPresets.BottomLeft,false);

							Vector2 szTip = UITools.GetSizeRect(mTooltipObj);

							Vector2 posCanvasResolution = UITools.ScreenPosition_to_CanvasResolution(mTooltipObj,Input.mousePosition);

							UITools.SetPosition(mTooltipObj,posCanvasResolution,eScreenOrigin.DownLeft);

							Vector2 canvasRes = UITools.GetCanvasResolution(mTooltipObj);
							// Example: cursor x=100, panel width 200 gives -100, so the
							// bottom-left layout is kept; cursor x=1800 on a 1920-wide canvas
							// gives 2000 > 1920, so the pivot flips to bottom-right and the panel
							// extends left of the cursor.
							if((posCanvasResolution.x-szTip.x)<0)
							{
								UITools.SetPivotPosition(mTooltipObj,eAnchorPivotPosition.BottomLeft,false);
								UITools.SetAnchorPreset(mArrow,eAnchorPresets.BottomLeft,false);
								UITools.SetPosition(mArrow,10,0);
							}
							else
								if((posCanvasResolution.x+szTip.x)>canvasRes.x)
							{
								UITools.SetPivotPosition(mTooltipObj,eAnchorPivotPosition.BottomRight,false);
								UITools.SetAnchorPreset(mArrow,eAnchorPresets.BottomRight,false);
							}
							// In this mode the arrow is hidden whatever anchor it was given above.
							mArrow.SetActive(false);

							break;

						case eTooltipMode.FixedPos:
							// Default layout centres the panel and its arrow over the anchor point
							// of the source object.
							UITools.SetPivotPosition(mTooltipObj,eAnchorPivotPosition.BottomCenter,false);
							UITools.SetAnchorPreset(mArrow,eAnchorPresets.BottomCenter,false);
							UITools.SetPosition(mArrow,0,0);

							// The target point comes from the Tooltips component's own position
							// and anchor settings, converted into canvas units.
							Vector2 objPosCanvasResolution = UITools.UiInRectangle_to_CanvasResolution(mTooltip.gameObject,mTooltip.positionForFixedPosMode,mTooltip.anchorForFixedPosMode);

							Vector2 tipSize = UITools.GetSizeRect(mTooltipObj);
							Vector2 canvasRes2 = UITools.GetCanvasResolution(mTooltipObj);

							// Half the width is tested because the default pivot is centred.
							// Example: point x=50, width 200 gives -50, so the panel is anchored
							// at its left edge and shifted 10 left, putting the arrow at 10 over
							// the point.
							if((objPosCanvasResolution.x-tipSize.x/2)<0)
							{
								UITools.SetPivotPosition(mTooltipObj,eAnchorPivotPosition.BottomLeft,false);
								UITools.SetAnchorPreset(mArrow,eAnchorPresets.BottomLeft,false);
								UITools.SetPosition(mArrow,10,0);
								UITools.SetPosition(mTooltipObj,objPosCanvasResolution+new Vector2(-10,0),eScreenOrigin.DownLeft);
							}
							else
								if((objPosCanvasResolution.x+tipSize.x)>canvasRes2.x)
							{
								UITools.SetPivotPosition(mTooltipObj,eAnchorPivotPosition.BottomRight,false);
								UITools.SetAnchorPreset(mArrow,eAnchorPresets.BottomRight,false);
								// Mirror of the left case: bottom-right pivot, arrow 10 in from
								// the right edge, panel shifted 10 right.
								UITools.SetPosition(mArrow,-10,0);
								UITools.SetPosition(mTooltipObj,objPosCanvasResolution,eScreenOrigin.DownLeft);
								UITools.SetPosition(mTooltipObj,objPosCanvasResolution+new Vector2(+10,0),eScreenOrigin.DownLeft);
							}
							else
							{
								UITools.SetPosition(mTooltipObj,objPosCanvasResolution+new Vector2(0,0),eScreenOrigin.DownLeft);
							}
	
							mArrow.SetActive(true);
							break;
					} // switch(mTooltip.mode)
					
					// Text is localised from "Tooltip_" plus the source's tooltipStr, for example
					// "Tooltip_Undo".
					mTooltipObj.transform.Find("Text").GetComponent<Text>().text =Localisation.GetString("Tooltip_"+mTooltip.tooltipStr,false);
					Show(true);
				} // Temps d'attente avant affichage
				else
					Show(false);
			}
			else
			{
				// Moving does not hide an already shown panel; the next still frame hides it
				// because the timer restarted from zero.
				mElapsedTimeInaction = 0f;
				mMousePosition = Input.mousePosition;
			}
		} // Tooltip existant
	}
	
	public static void Show(bool show)
	{
		mTooltipObj.SetActive(show);
	}

	public static void OnEnterTooltip(Tooltips t)
	{
		mTooltip = t;
	}

	/// <summary>
	/// The argument is ignored; any exit hides the panel and clears the current source.
	/// </summary>
	public static void OnExitTooltip(Tooltips t)
	{
		Show(false);
		mTooltip = null;
	}
}
#endregion

/// <summary>
/// Start records the target Image's colour, then Update repaints it each frame with colorFocus
/// while the InputField has focus and the recorded colour otherwise.
/// </summary>
[RequireComponent(typeof(InputField))]
public class ColorizeUiByInputFieldFocus : MonoBehaviour
{
	public GameObject objectToColorize = null;
	public bool forceObjectToColorizeIsParent = false;
	public Color colorFocus=Color.white;
	Color colorOrig = Color.white;

	// Use this for initialization
	void Start () 
	{
		// When set, the parent replaces any object assigned in the inspector.
		if(forceObjectToColorizeIsParent)
		{
			objectToColorize = this.transform.parent.gameObject;
		}

		if(objectToColorize==null) return;

		// Start assumes the target has an Image, while Update tolerates its absence.
		colorOrig = objectToColorize.GetComponent<Image>().color;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(objectToColorize==null) return;
		
		Image img = objectToColorize.GetComponent<Image>();
		if(img==null) return;

		img.color = GetComponent<InputField>().isFocused?colorFocus:colorOrig;
	}
}

/// <summary>
/// Runs in edit mode so inspector changes, through OnValidate, recolour the Images without entering
/// play mode.
/// </summary>
[ExecuteInEditMode]
public class ColorizeUiByState : MonoBehaviour 
{
	public enum eState
	{
		Unknow,
		Ok,
		Error
	}

	[System.Serializable]
	public class paramState
	{
		public GameObject objectToColorize = null;
		public Color colorUnknow=Color.white;
		public Color colorOk=Color.green;
		public Color colorError=Color.red;

		public paramState()
		{
			colorUnknow=Color.white;
			colorOk=Color.green;
			colorError=Color.red;
		}
	}

	public eState state=eState.Unknow;
	public paramState[] settings;

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	void OnValidate()
	{
		UpdateUI();
	}

	public void SetState(eState st)
	{
		state=st;
		UpdateUI();
	}

	/// <summary>
	/// Applies the colour for the current state to each entry; entries without an object or without
	/// an Image are skipped.
	/// </summary>
	protected void UpdateUI()
	{
		foreach(paramState s in settings)
		{
			if(s.objectToColorize==null) continue;

			Image img = s.objectToColorize.GetComponent<Image>();
			if(img==null) continue;

			switch(state)
			{
			case eState.Unknow: img.color = s.colorUnknow; break;
			case eState.Ok: img.color = s.colorOk; break;
			case eState.Error: img.color = s.colorError; break;
			}
		}
	}
}

public class ColorPickerManager
{
	/// <summary>
	/// Guards Init so every Open call reuses the same three instances.
	/// </summary>
	static bool initDone=false;

	static GameObject mPicker=null;
	static GameObject mPicker2=null;
	static GameObject mCacheButton=null;

	public static void Init()
	{
		if(initDone) return;

		// CacheButton
		mCacheButton = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/NewUI2017/ZoneOptions/CacheButton"));
		mCacheButton.transform.SetParent(GameObject.Find("Canvas").transform);
		UITools.ResetScale(mCacheButton,true);
		// Zero offsets make the button's rect match its anchors exactly.
		mCacheButton.GetComponent<RectTransform>().offsetMin = Vector2.zero;
		mCacheButton.GetComponent<RectTransform>().offsetMax = Vector2.zero;
		mCacheButton.SetActive(false);

		// Picker (V1)
		mPicker = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/ColorPicker"));
		mPicker.transform.SetParent(GameObject.Find("Canvas").transform);
		UITools.ResetScale(mPicker,true);
		UITools.SetAnchorPreset(mPicker,eAnchorPresets.BottomLeft,false);
		mPicker.SetActive(false);

		// Picker (V2 : vc3ColorPicker)
		mPicker2 = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/vc3ColourPicker"));
		mPicker2.transform.SetParent(GameObject.Find("Canvas").transform);
		UITools.ResetScale(mPicker2,true);
		UITools.SetAnchorPreset(mPicker2,eAnchorPresets.BottomLeft,false);
		mPicker2.SetActive(false);

		initDone=true;
	}

	/// <summary>
	/// The button's listeners are replaced on each call, so only the latest picker is closed by a
	/// click on it.
	/// </summary>
	public static void OpenPicker(GameObject objectRefPosition,Vector2 offset,Color origColor,Action<Color> cbOnSelect)
	{
		Init();

		UnityEngine.Events.UnityAction f = delegate {
			ClosePicker();
		};


		mCacheButton.GetComponent<Button>().onClick.RemoveAllListeners();
		mCacheButton.GetComponent<Button>().onClick.AddListener(f);

		mPicker.SetActive(true);
		mCacheButton.SetActive(true);
		
		// Placed at the reference object's bottom-left corner in canvas units plus offset.
		Vector2 pos = UITools.GetPositionInCanvasResolution(objectRefPosition,eAnchorPresets.BottomLeft);
		UITools.SetPosition(mPicker,pos.x+offset.x,pos.y+offset.y);
		
		// Listeners are removed before CurrentColor is set and the new one added after, so any
		// change event raised by that assignment reaches no caller.
		mPicker.GetComponent<ColorPicker>().onValueChanged.RemoveAllListeners();
		mPicker.GetComponent<ColorPicker>().CurrentColor = origColor;
		mPicker.GetComponent<ColorPicker>().onValueChanged.AddListener(delegate(Color c) {
			cbOnSelect(c);
		});
	}

	public static void ClosePicker()
	{
		mPicker.SetActive(false);
		mCacheButton.SetActive(false);
	}


	/// <summary>
	/// Returns the picker component so the caller can adjust it further.
	/// </summary>
	public static MyColorPicker.vc3ColorPicker OpenPicker2(GameObject objectRefPosition,Vector2 offset,Color origColor
	                                 ,Action<Color> cbOnSelect,Action<Color> cbEndByOk,Action<Color> cbEndByCancel)
	{
		Init();
		
		UnityEngine.Events.UnityAction f = delegate {
			ClosePicker2();
		};
		
		
		mCacheButton.GetComponent<Button>().onClick.RemoveAllListeners();
		mCacheButton.GetComponent<Button>().onClick.AddListener(f);
		
		mPicker2.SetActive(true);
		mCacheButton.SetActive(true);
		
		Vector2 pos = UITools.GetPositionInCanvasResolution(objectRefPosition,eAnchorPresets.BottomLeft);
		UITools.SetPosition(mPicker2,pos.x+offset.x,pos.y+offset.y);

		MyColorPicker.vc3ColorPicker picker = mPicker2.GetComponent<MyColorPicker.vc3ColorPicker>();
		// Clears callbacks left by a previous caller before installing new ones.
		picker.ResetCallback();
		picker.DefaultColor = origColor;
		picker.CurrentColour.GetComponent<Image>().color = origColor;
		picker.SetAxisFromColour(origColor);
		// Ok passes the chosen colour and closes; Cancel passes origColor back so the caller can
		// restore it, then closes; the update callback fires on each change. Null callbacks are
		// skipped. A click on the button closes the picker without calling Cancel.
		picker.PickColor(
			// OK End By Ok
			delegate (Color col) 
		  {
			if(cbEndByOk!=null)
			{
				cbEndByOk(col);
			}
			ClosePicker2();
		}, 
			// Cancel End By Cancel 
			delegate {
				if(cbEndByCancel!=null)
				{
					cbEndByCancel(origColor);
				}
				ClosePicker2();
			}, 
			// Update callback
			delegate (Color col) {
				if(cbOnSelect!=null)
				{
					cbOnSelect(col);
				}
			}
		);


		return picker;
	}

	
	/// <summary>
	/// Like ClosePicker, assumes an Open call has already run Init.
	/// </summary>
	public static void ClosePicker2()
	{
		mPicker2.SetActive(false);
		mCacheButton.SetActive(false);
	}


}
