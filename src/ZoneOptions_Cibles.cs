/*
 * Builds an editor panel for a "cibles" interaction. The panel shows a still frame of the video,
 * with polygon zones drawn on it, coloured cibles in a side list and titles placed over it. The
 * first Update calls Init. Init resolves child widgets by path and binds the dropdowns and buttons
 * to fields of the interaction. It captures a screenshot at the tag position, subscribes to clip
 * and marker events that OnDestroy later releases, and then calls UpdateDisplay to rebuild every
 * view from the interaction's lists. A zone belongs to a cible when the two share a colour,
 * ignoring alpha, and that link is written back into each cible's mAssociatedZonesList. Most edits
 * are wrapped in matching UndoManager RecStartState and RecEndState calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

using MimeVex;
using DaldeVio;
using DaldeVio.nsVideoLine;
using DaldeVio.nsSelectionManager;


public class ZoneOptions_Cibles : ZoneOptions_base
{
	/// <summary>
	/// Widget references resolved by path in Init; they stay null until Init has run.
	/// </summary>
	GameObject					Dropdown_Category;
	GameObject					Dropdown_ActionOk;
	GameObject					Dropdown_ActionBad;
	GameObject					Button_CreerZone;
	GameObject					Button_CreerCible;

	GameObject					Content_Cibles;
	GameObject					mBackground;
	GameObject					mBackgroundGoodSize;
	GameObject					mBackgroundGoodSizeImage;

	/// <summary>
	/// Background screenshot. Each new capture destroys the previous texture first, so only one is
	/// held at a time.
	/// </summary>
	Texture2D					mTextureOfVideo;

	ZoneOptionsSubPart_TextField	mTextField;

	/// <summary>
	/// Set at the very end of Init. Until then Update keeps calling Init, and
	/// UpdateLocalisationsInUI returns without doing anything.
	/// </summary>
	bool mInitDone	= false;

	/// <summary>
	/// View objects that mirror the interaction's lists of cibles, zones and titles; UpdateDisplay
	/// clears and refills them.
	/// </summary>
	List<global::CiblesOnVideo.Cible> mCiblesList	= new List<global::CiblesOnVideo.Cible>();
	List<global::CiblesOnVideo.Zone> mZonesList		= new List<global::CiblesOnVideo.Zone>();
	List<global::CiblesOnVideo.Titre> mTitresList	= new List<global::CiblesOnVideo.Titre>();

	/// <summary>
	/// Casts the clip item's interaction, so it throws InvalidCastException if the clip holds
	/// another kind of interaction.
	/// </summary>
	MimeVex.Interaction_Cibles mInteraction { get { return (MimeVex.Interaction_Cibles)mClipItem.mInteraction; } }

	global::CiblesOnVideo.Cible				mCurrentSelectedCible	= null;	//initialisé pendant drag&drop des cibles
	global::CiblesOnVideo.Zone				mZoneWeAreOver			= null; //initialisé lors d'un enter d'une zone, utilisé pendant le drag&drop
	MimeVex.QuestionCibles				mQuestion				= null;

	/// <summary>
	/// Eight-colour palette. Colour is the only link between a cible and its zones, so two cibles
	/// sharing a colour would claim the same zones.
	/// </summary>
	public Color[] mColorsStaticForCibles =
	{
		Color.red,
		Color.green,
		Color.blue,
		Color.cyan,
		Color.magenta,
		Color.yellow,
		new Color(1,0.5f,0),
		new Color(0,0.5f,0),
	};

	/// <summary>
	/// Pool of free colours, filled from the palette in order during Init. Because AddCible takes
	/// index 0, the first cible gets red and the second green.
	/// </summary>
	List<Color>						mUnusedColors					= new List<Color>();

	GameObject						mRootCibles;
	GameObject						mRootCiblesVideo;
	GameObject						mRootZoneVideo;
	GameObject						mRootTitresVideo;

	GameObject						mRootQuestions;

	global::CiblesOnVideo.Titre		mTitre;

	public ZoneOptions_Cibles()
	{
	}
	void Start()
	{
	}
	void OnDestroy()
	{
		if(mClipItem!=null)
			mClipItem.onSetPosition -= Func_onSetPosition;
		MimeVex.MarkerManager.onMarkerCreated -= Func_onMarkerCreated;
		MimeVex.MarkerManager.onMarkerDeleted -= Func_onMarkerDeleted;
	}
	void Init_Titre()
	{
	}

	public void Init()
	{
		// These paths must match the prefab hierarchy. If a child is missing, Find returns null
		// and .gameObject throws a NullReferenceException.
		Dropdown_Category									= transform.Find("LineA/line_categorie/Dropdown").gameObject;
		Dropdown_ActionOk									= transform.Find("LineB/Dropdown_ok").gameObject;
		Dropdown_ActionBad									= transform.Find("LineB/Dropdown_bad").gameObject;
		Button_CreerZone									= transform.Find("LineC/Left/LineA/Button_AddZone").gameObject;
		Button_CreerCible									= transform.Find("LineC/Left/LineB/Button_AddCible").gameObject;
		Content_Cibles										= transform.Find("LineC/Left/Scroll View/Viewport/Content").gameObject;
		mBackground											= transform.Find("LineC/Right/Cadre/Image/BackgroundVideo").gameObject;
		mBackgroundGoodSize									= transform.Find("LineC/Right/Cadre/Image/BackgroundVideo/BackgroundGoodSize").gameObject;
		mBackgroundGoodSizeImage							= transform.Find("LineC/Right/Cadre/Image/BackgroundVideo/BackgroundGoodSize/Image").gameObject;
		mRootCibles											= transform.Find("LineC/Left/Scroll View/Viewport/Content").gameObject;
		mRootCiblesVideo									= transform.Find("LineC/Right/Cadre/Image/BackgroundVideo/BackgroundGoodSize/RootCibles").gameObject;
		mRootZoneVideo										= transform.Find("LineC/Right/Cadre/Image/BackgroundVideo/BackgroundGoodSize/RootZones").gameObject;
		mRootTitresVideo									= transform.Find("LineC/Right/Cadre/Image/BackgroundVideo/BackgroundGoodSize/RootTitres").gameObject;
		mRootQuestions										= transform.Find("LineC/Right/Cadre/Image/BackgroundVideo/BackgroundGoodSize/RootQuestions").gameObject;

		// The response view is instantiated under RootQuestions with its Image hidden, and every
		// callback passed to Init is empty.
		GameObject qc	= GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/QuestionCibles"));
		qc.GetComponent<Image>().enabled												= false;
		qc.SetActive(true);
		qc.transform.SetParent(mRootQuestions.transform);
		UITools.SetPosition(qc, 0, 0);
		UITools.ResetScale(qc, true);
		mQuestion											= qc.GetComponent<MimeVex.QuestionCibles>();
		mQuestion.Init(mRootQuestions, (bool result)=>
		{
		}, (bool result) =>
		{
		}, ()=>
		{
		}, true);
		// Responses are built one frame later. The check catches a panel destroyed in between,
		// since Unity's == reports destroyed objects as null.
		AsynchronousTaskManager.ExecuteInSomeFrames(1, (object o)=>
		{
			if(mBackgroundGoodSizeImage == null)
				return;	//appelé trop tard
			mQuestion.BuildResponsesByInteraction(mClipItem.mInteraction, GetListOfUsedColorForCibles(), true, false, false);
		}, null);

		foreach(Color c in mColorsStaticForCibles)
			mUnusedColors.Add(c);

		List<Dropdown.OptionData> options	= new List<Dropdown.OptionData>();

		// After the helper picks an entry, the field is rewritten from the actual selection: index
		// 0 stores an empty string, any other index stores the option text.
		Dropdown dp	= Dropdown_ActionOk.GetComponent<Dropdown>();
		ZoneOptions.Helper_FillDropdownMaker(dp, (string val)=>
		{
			return val == mInteraction.mActionOnAllCorrect;
		});
		mInteraction.mActionOnAllCorrect	= dp.value==0 ? string.Empty : dp.options[dp.value].text;
		dp	= Dropdown_ActionBad.GetComponent<Dropdown>();
		ZoneOptions.Helper_FillDropdownMaker(dp, (string val)=>
		{
			return val == mInteraction.mActionOnError;
		});
		mInteraction.mActionOnError			= dp.value==0 ? string.Empty : dp.options[dp.value].text;

		dp									= Dropdown_ActionOk.GetComponent<Dropdown>();
		// Both listeners capture the same local dp, which is reassigned before they ever run, so
		// each listener re-reads its own dropdown before indexing its options.
		dp.onValueChanged.AddListener((int val)=>
		{
			dp								= Dropdown_ActionOk.GetComponent<Dropdown>();
			mInteraction.mActionOnAllCorrect	= val==0 ? string.Empty : dp.options[val].text;
		});
		dp									= Dropdown_ActionBad.GetComponent<Dropdown>();
		dp.onValueChanged.AddListener((int val)=>
		{
			dp								= Dropdown_ActionBad.GetComponent<Dropdown>();
			mInteraction.mActionOnError		= val==0 ? string.Empty : dp.options[val].text;
		});

		Button_CreerZone.GetComponent<Button>().onClick.AddListener(()=>
		{
			// The start state is taken before the zone exists, but the end state is only recorded
			// two frames after AddZone.
			UndoManager.RecStartState(mClipItem.mInteraction, eUndoAction.Cibles_AddZoneInteraction);
			Interaction_Cibles.cZone iz	= mInteraction.AddZone();
			AddZone(iz);
			AsynchronousTaskManager.ExecuteInSomeFrames(2, (object data)=>
			{
				UndoManager.RecEndState(mClipItem.mInteraction, eUndoAction.Cibles_AddZoneInteraction);
			}, null);
		});
		Button_CreerCible.GetComponent<Button>().onClick.AddListener(()=>
		{
			// Enforces the same cap that AddCible checks, so a click at the limit records no undo
			// state.
			if(mCiblesList.Count >= MimeVex.Settings.MaxTypeCibles)
				return;
			UndoManager.RecStartState(mClipItem.mInteraction, eUndoAction.Cibles_AddCibleInteraction);
			Interaction_Cibles.cCible ic	= mInteraction.AddCible();
			// The callback rebuilds the responses with the colours currently in use, and cible
			// callbacks fire it whenever their display changes.
			CiblesOnVideo.Cible c	= AddCible(ic, (Interaction_Cibles.cCible _ic)=>	//Pour les valeurs par défaut, les choix par défaut ont besoin de connaitre les couleurs en services, qui sont généré avec AddCible ...
			{
				mQuestion.BuildResponsesByInteraction(mClipItem.mInteraction, GetListOfUsedColorForCibles(), true, false, false);
			});
			// AddCible returns null at the cible limit, hence the check.
			if(c != null)
				c.IncInstanceCount();
			UndoManager.RecEndState(mClipItem.mInteraction, eUndoAction.Cibles_AddCibleInteraction);
			mQuestion.BuildResponsesByInteraction(mClipItem.mInteraction, GetListOfUsedColorForCibles(), true, false, false);
		});

		DropdownExt dpe	= Dropdown_Category.GetComponent<DropdownExt>();
		CategoriesManager.BuildCategoriesDropDownExtList(dpe);
		int currentValue	= CategoriesManager.FindIndexInCategoriesDropDownExtListByID(dpe, mInteraction.mCategorieID);
		dpe.SetValue(currentValue);
		Dropdown_Category.GetComponent<Dropdown>().onValueChanged.AddListener((int val)=>
		{
			// If the selected entry has no category data, the category falls back to the first
			// option's text and an empty ID.
			Categorie cat = (MimeVex.Categorie)Dropdown_Category.GetComponent<DropdownExt>().GetSelectedData();
			if(cat != null)
			{
				mInteraction.mCategorie		= cat.ToString();
				mInteraction.mCategorieID		= cat.mID;
			}
			else
			{
				mInteraction.mCategorie		= Dropdown_Category.GetComponent<Dropdown>().options[0].text;
				mInteraction.mCategorieID		= string.Empty;
			}
		});

		// First fits the frame area to the video ratio. It then hides everything except the video,
		// seeks to the tag, screenshots, and restores the hidden items.
		SetVideoRatio(Settings.VideoRatio);
		MainLogicEditeur.mTimeLine.lecteurVideoTimeline.HideAllExceptVideo();
		mClipItem.mInteraction.SeekToTagPosition(()=>
		{
			if(mBackgroundGoodSizeImage == null)
				return;
			if(mTextureOfVideo != null)
				Destroy(mTextureOfVideo);
			mTextureOfVideo	= MainLogicEditeur.mTimeLine.lecteurVideoTimeline.Screenshot();
			mBackgroundGoodSizeImage.GetComponent<RawImage>().texture = mTextureOfVideo;
			MainLogicEditeur.mTimeLine.lecteurVideoTimeline.RestaureFromHideAllExceptVideo();
		});

		// Each of these subscriptions is removed again in OnDestroy.
		mClipItem.onSetPosition += Func_onSetPosition;
		MimeVex.MarkerManager.onMarkerCreated += Func_onMarkerCreated;
		MimeVex.MarkerManager.onMarkerDeleted += Func_onMarkerDeleted;

		UpdateDisplay();
		mInitDone			= true;
	}

	/// <summary>
	/// Recaptures the background whenever the clip position changes. Here the screenshot is taken
	/// even if the image is gone, but it is only assigned when the image still exists.
	/// </summary>
	public void Func_onSetPosition(object sender, float _posMs, System.EventArgs e)
	{
		MainLogicEditeur.mTimeLine.lecteurVideoTimeline.HideAllExceptVideo();
		mClipItem.mInteraction.SeekToTagPosition(()=>
		{
			if(mTextureOfVideo != null)
				Destroy(mTextureOfVideo);
			mTextureOfVideo	= MainLogicEditeur.mTimeLine.lecteurVideoTimeline.Screenshot();
			if(mBackgroundGoodSizeImage!=null)
			{
			mBackgroundGoodSizeImage.GetComponent<RawImage>().texture = mTextureOfVideo;
			}
			MainLogicEditeur.mTimeLine.lecteurVideoTimeline.RestaureFromHideAllExceptVideo();
		});
	}
	/// <summary>
	/// Marker creation and deletion only ask ZoneOptions to rebuild; nothing in this panel is
	/// changed directly.
	/// </summary>
	public void Func_onMarkerCreated(object sender, System.EventArgs args)
	{
		ZoneOptions.SetNeedToRebuild();
	}
	public void Func_onMarkerDeleted(object sender, System.EventArgs args)
	{
		ZoneOptions.SetNeedToRebuild();
	}
	void Update()
	{
		if(!mInitDone)
			Init();

		// Each frame, Process is run on every cible view in list order.
		foreach(global::CiblesOnVideo.Cible c in mCiblesList)
		{
			c.Process();
		}
	}
	public override void UpdateLocalisationsInUI()
	{
		if(!mInitDone)
			return;
		mTextField.UpdateLocalisationsInUI();
	}

	/// <summary>
	/// Colours come back in mCiblesList order, one per cible, including black when the pool ran
	/// dry.
	/// </summary>
	public List<Color> GetListOfUsedColorForCibles()
	{
		List<Color> cols	= new List<Color>();
		foreach(global::CiblesOnVideo.Cible c in mCiblesList)
		{
			cols.Add(c.GetColor());
		}
		return cols;
	}

	public void DeletedTitre(global::CiblesOnVideo.Titre t)
	{
		// Removes the title from the interaction and the view, then recomputes the colour links
		// between cibles and zones.
		mInteraction.RemoveTitre(t.mInteractionTitre);
		t.Destroy();
		mTitresList.Remove(t);
		ReComputeZoneAffectedToCiblesByTheirColor();
	}

	public global::CiblesOnVideo.Titre AddTitre(Interaction_Cibles.cTitre it)
	{
		// Only the fourth callback does work. It is called with beforeChange true and then false,
		// and it imports the title into the interaction on both calls.
		global::CiblesOnVideo.Titre t	= new global::CiblesOnVideo.Titre(mRootTitresVideo, it,
			(global::CiblesOnVideo.Titre _t)=>
			{
			},
			(global::CiblesOnVideo.Titre _t)=>
			{
			},
			(global::CiblesOnVideo.Titre _t)=>
			{
			},
			(global::CiblesOnVideo.Titre _t, bool beforeChange, MimeVex.TextZone.eTypeChange typeChange)=>
			{
				// Only position and size changes open and close an undo record. Other change types
				// still import but record nothing.
				bool shouldRegisterCallback	= false;
				switch(typeChange)
				{
				case TextZone.eTypeChange.TextZonePos:
				case TextZone.eTypeChange.TextZoneSize:
					shouldRegisterCallback	= true;
					break;
				}
				if(beforeChange && shouldRegisterCallback)
					UndoManager.RecStartState(mClipItem.mInteraction, eUndoAction.Cibles_ChangeTitre);

				it.ImportFromTitre(_t);

				if(!beforeChange && shouldRegisterCallback)
					UndoManager.RecEndState(mClipItem.mInteraction, eUndoAction.Cibles_ChangeTitre);
			},
			(TextZone _t)=>
			{
				// Left Ctrl toggles this item in a multi-selection; without it, the item replaces
				// the current selection.
				if(Input.GetKey(KeyCode.LeftControl))
				{
					if(SelectionManager.IsSelected(_t.mGo))
						SelectionManager.UnSelect(_t.mGo);
					else
						SelectionManager.Select(_t.mGo, true);
				}
				else
					SelectionManager.Select(_t.mGo, false);
			}, true, true, MimeVex.MainLogicBase.GetInterfaceLecteurVideo());

		mTitresList.Add(t);

		// Makes the title selectable in groups. The selection manager shows or hides its frame,
		// and a new title starts with its frame hidden.
		SelectableItem zsi	= t.mGo.AddComponent<SelectableItem>();
		zsi.type = eSelectionItemType.ZoneOptions_Titre;
		zsi.multiSelectionAuthorized = true;

		SelectionManager.RegisterCallback(t.mGo, (GameObject g)=>
		{
		}, (GameObject g, bool show)=>
		{
			t.ShowCadre(show);
		});
		t.ShowCadre(false);

		return t;
	}

	public void DeletedZone(global::CiblesOnVideo.Zone z)
	{
		// The undo bracket covers removal from the interaction, destruction of the view and the
		// recomputed colour links.
		UndoManager.RecStartState(mClipItem.mInteraction, eUndoAction.Cibles_DeleteZoneInteraction);
		mInteraction.RemoveZone(z.mInteractionZone);
		z.Destroy();
		mZonesList.Remove(z);
		ReComputeZoneAffectedToCiblesByTheirColor();
		UndoManager.RecEndState(mClipItem.mInteraction, eUndoAction.Cibles_DeleteZoneInteraction);
	}

	public void AddZone(Interaction_Cibles.cZone iz)
	{
		// The callbacks handle, in order: delete, pointer enter, pointer exit, click-to-select and
		// polygon edits. The last one opens undo before a change and closes it after.
		global::CiblesOnVideo.Zone z	= new global::CiblesOnVideo.Zone(mRootZoneVideo, iz,
			(global::CiblesOnVideo.Zone _z)=>
			{
				DeletedZone(_z);
			},
			(global::CiblesOnVideo.Zone _z)=>
			{
				// Remembers the hovered zone for the drop. A dragged cible only previews its
				// colour here through SetColor; AffectColor is called on drop.
				mZoneWeAreOver	= _z;
				if(mCurrentSelectedCible != null)
				{
					_z.SetColor(mCurrentSelectedCible.GetColor());
				}
			},
			(global::CiblesOnVideo.Zone _z)=>
			{
				mZoneWeAreOver	= null;
			},
			(global::CiblesOnVideo.Zone _z)=>
			{
				if(Input.GetKey(KeyCode.LeftControl))
				{
					if(SelectionManager.IsSelected(_z.polygon))
						SelectionManager.UnSelect(_z.polygon);
					else
						SelectionManager.Select(_z.polygon, true);
				}
				else
					SelectionManager.Select(_z.polygon, false);
			},
			(global::CiblesOnVideo.Zone _z, bool isBeforeChange) =>
			{
				if(isBeforeChange)
					UndoManager.RecStartState(mClipItem.mInteraction, eUndoAction.Cibles_ZonePolygonChange);
				else
					UndoManager.RecEndState(mClipItem.mInteraction, eUndoAction.Cibles_ZonePolygonChange);
			}, true, true);

		mZonesList.Add(z);

		SelectableItem zsi	= z.polygon.AddComponent<SelectableItem>();
		zsi.type = eSelectionItemType.ZoneOptions_Zone;
		zsi.multiSelectionAuthorized = true;

		// Deleting through the selection manager runs DeletedZone. Selected zones show their
		// handles at alpha 0.5, unselected ones at 0.
		SelectionManager.RegisterCallback(z.polygon, (GameObject g)=>
		{
			DeletedZone(z);
		}, (GameObject g, bool show)=>
		{
			z.polygon.GetComponent<UIPolygon>().SetHandAlpha(show ? 0.5f: 0f);
		});
		z.polygon.GetComponent<UIPolygon>().SetHandAlpha(0f);
	}

	public void DeleteCible(global::CiblesOnVideo.Cible c)
	{
		// Zones carrying this cible's colour are turned white before the view is destroyed. The
		// colour then goes back to the end of the pool, so it is reused after the other free
		// colours.
		UndoManager.RecStartState(mClipItem.mInteraction, eUndoAction.Cibles_DeleteCibleInteraction);
		mInteraction.RemoveCible(c.mInteractionCible);
		UnColorZonesByColor(c.GetColor());
		c.Destroy();
		mCiblesList.Remove(c);
		mUnusedColors.Add(c.GetColor());
		UndoManager.RecEndState(mClipItem.mInteraction, eUndoAction.Cibles_DeleteCibleInteraction);
	}
	/// <summary>
	/// La valeur retournée peut être null si le nombre maximal de cibles est atteint
	/// </summary>
	public global::CiblesOnVideo.Cible AddCible(Interaction_Cibles.cCible ic, Action<Interaction_Cibles.cCible> onNeedDisplayUpdate)
	{
		// Takes the first free colour, or black when the pool is empty; removing black when it is
		// absent from the pool changes nothing.
		Color col	= mUnusedColors.Count > 0 ? mUnusedColors[0]: Color.black;
		mUnusedColors.Remove(col);

		return AddCible(ic, onNeedDisplayUpdate, col);
	}
	/// <summary>
	/// La valeur retournée peut être null si le nombre maximal de cibles est atteint
	/// </summary>
	public global::CiblesOnVideo.Cible AddCible(Interaction_Cibles.cCible ic, Action<Interaction_Cibles.cCible> onNeedDisplayUpdate, Color col)
	{
		// Returns null once MaxTypeCibles cibles exist.
		if(mCiblesList.Count >= MimeVex.Settings.MaxTypeCibles)
			return null;

		// A zero alpha, as in a default Color, means no stored colour, so one is taken from the
		// pool instead.
		if(col.a == 0)
		{
			col	= mUnusedColors.Count > 0 ? mUnusedColors[0]: Color.black;
			mUnusedColors.Remove(col);
		}

		// Stores the colour on the interaction cible so a later UpdateDisplay recreates it with
		// the same colour.
		ic.mTempColor	= col;
		global::CiblesOnVideo.Cible c	= new global::CiblesOnVideo.Cible(mRootCibles, ic, mRootCiblesVideo, mBackgroundGoodSize, col, true,
			mZonesList,
			false,
			true,

			(global::CiblesOnVideo.Cible _c)=>
			{
				DeleteCible(_c);
				onNeedDisplayUpdate?.Invoke(ic);
			},

			(global::CiblesOnVideo.Cible _c, int cibleIndex)=>
			{
				// Drag start remembers the dragged cible and turns off raycasts on the flying
				// copy, so pointer enter and exit reach the zones underneath.
				mCurrentSelectedCible							= _c;
				_c.currentflyingCible.GetComponent<FlyingItemUI>().SetRaycastTarget(false);
			},
			(global::CiblesOnVideo.Cible _c, int cibleIndex)=>
			{
			},
			(global::CiblesOnVideo.Cible _c, int cibleIndex)=>
			{
				// On drop, raycasts come back on. If the cible was dropped over a zone, that zone
				// takes the cible's colour and the links are recomputed inside an undo bracket.
				_c.currentflyingCible.GetComponent<FlyingItemUI>().SetRaycastTarget(true);
				mCurrentSelectedCible							= null;					
				if(mZoneWeAreOver != null)
				{
					UndoManager.RecStartState(mClipItem.mInteraction, eUndoAction.Cibles_AffectColorToZone);
					mZoneWeAreOver.AffectColor(_c.GetColor());
					mZoneWeAreOver.SetColor(_c.GetColor());
					ReComputeZoneAffectedToCiblesByTheirColor();
					UndoManager.RecEndState(mClipItem.mInteraction, eUndoAction.Cibles_AffectColorToZone);
				}
			},
			(global::CiblesOnVideo.Cible _c, bool beforeChange)=>
			{
				// A counter change brackets the display update with undo start and end states.
				if(beforeChange)
					UndoManager.RecStartState(mClipItem.mInteraction, eUndoAction.Cibles_ChangeCibleCounter);
				onNeedDisplayUpdate?.Invoke(ic);			//il faut declancher un ajustement de l'interface
				if(!beforeChange)
					UndoManager.RecEndState(mClipItem.mInteraction, eUndoAction.Cibles_ChangeCibleCounter);
			},
			(global::CiblesOnVideo.Cible _c)=>
			{
				onNeedDisplayUpdate?.Invoke(ic);			//il faut declancher un ajustement de l'interface
			},
			(global::CiblesOnVideo.Cible _c)=>
			{
				onNeedDisplayUpdate?.Invoke(ic);			//il faut declancher un ajustement de l'interface
			});

		mCiblesList.Add(c);
		// Colours the zones listed in each cible's associated list, so zones saved with a cible
		// regain its colour.
		ColorizeZoneAffectedToCibles();
		return c;
	}
	/// <summary>
	/// Rebuilds each cible's zone list from colours alone, with alpha forced to 1. For example, a
	/// red cible (1,0,0,1) claims a zone shown as (1,0,0,0.5), while white zones match no palette
	/// cible.
	/// </summary>
	public void ReComputeZoneAffectedToCiblesByTheirColor()
	{
		foreach(global::CiblesOnVideo.Cible c in mCiblesList)
		{
			Color cc	= c.GetColor();
			cc.a		= 1;
			c.mInteractionCible.mAssociatedZonesList.Clear();
			foreach(global::CiblesOnVideo.Zone z in mZonesList)
			{
				Color zc	= z.GetColor();
				zc.a		= 1;
				if(zc == cc)
				{
					c.mInteractionCible.mAssociatedZonesList.Add(z.mInteractionZone);
				}
			}
		}
	}
	/// <summary>
	/// The reverse of the recompute: it turns each cible's list of interaction zones into zone
	/// colours.
	/// </summary>
	public void ColorizeZoneAffectedToCibles()
	{
		foreach(global::CiblesOnVideo.Cible c in mCiblesList)
		{
			Color color	= c.GetColor();

			foreach(global::CiblesOnVideo.Zone z in mZonesList)
			{
				if(c.mInteractionCible.mAssociatedZonesList.Contains(z.mInteractionZone))
				{
					z.AffectColor(color);
					z.SetColor(color);
				}
			}
		}
	}
	public void RemoveZonesByColor(Color _c)
	{
		Color c	= _c;
		c.a		= 1;
		// Walks the list backwards so that removing an item does not skip the next one. Only the
		// views are removed; the interaction's zone list is left as it is.
		for(int i=mZonesList.Count-1;i>=0;--i)
		{
			global::CiblesOnVideo.Zone z	= mZonesList[i];
			Color zc	= z.GetColor();
			zc.a		= 1;
			if( c== zc)
			{
				mZonesList.Remove(z);
				z.Destroy();
			}
		}
	}
	/// <summary>
	/// Zones matching the colour, alpha ignored, are reset to white, which links them to no palette
	/// cible.
	/// </summary>
	public void UnColorZonesByColor(Color _c)
	{
		Color c	= _c;
		c.a		= 1;
		for(int i=mZonesList.Count-1;i>=0;--i)
		{
			global::CiblesOnVideo.Zone z	= mZonesList[i];
			Color zc	= z.GetColor();
			zc.a		= 1;
			if( c== zc)
			{
				z.AffectColor(Color.white);
				z.SetColor(Color.white);
			}
		}
	}

	/// <summary>
	/// Letterboxes the frame area to the ratio using symmetric offsets. For example, an 800x400
	/// area with ratio 1.778 gives width 711.1 and side margins of 44.4; a 400x400 area gives
	/// height 225 and top and bottom margins of 87.5.
	/// </summary>
	public void SetVideoRatio(float ratio)
	{
		Vector2 areaForVideoSize						= UITools.GetSizeRect(mBackground);
		Vector2 areaForVideoOffsetMin					= mBackgroundGoodSize.GetComponent<RectTransform>().offsetMin;
		Vector2 areaForVideoOffsetMax					= mBackgroundGoodSize.GetComponent<RectTransform>().offsetMax;


		float wantedRatio								= areaForVideoSize.x / areaForVideoSize.y;

		if(wantedRatio > ratio)
		{
			Vector2 newSize								= new Vector2(ratio * areaForVideoSize.y, areaForVideoSize.y);
			float x0d									= (areaForVideoSize.x - newSize.x) / 2;
			areaForVideoOffsetMin.x						= x0d;
			areaForVideoOffsetMin.y						= 0;
			areaForVideoOffsetMax.x						= -x0d;
			areaForVideoOffsetMax.y						= 0;
		}
		else
		{
			Vector2 newSize								= new Vector2(areaForVideoSize.x, areaForVideoSize.x/ratio);
			float x0d									= (areaForVideoSize.y - newSize.y) / 2;
			areaForVideoOffsetMin.x						= 0;
			areaForVideoOffsetMin.y						= x0d;
			areaForVideoOffsetMax.x						= 0;
			areaForVideoOffsetMax.y						= -x0d;
		}
		mBackgroundGoodSize.GetComponent<RectTransform>().offsetMin		= areaForVideoOffsetMin;
		mBackgroundGoodSize.GetComponent<RectTransform>().offsetMax		= areaForVideoOffsetMax;
	}

	public void UpdateDisplay()
	{
		GameObject content	= Content_Cibles;

		// DestroyImmediate removes the child at once, so childCount drops on each pass. A deferred
		// Destroy would leave the count unchanged and the loop would never end.
		for(;mRootZoneVideo.transform.childCount>0;)
			GameObject.DestroyImmediate(mRootZoneVideo.transform.GetChild(mRootZoneVideo.transform.childCount-1).gameObject);
		mZonesList.Clear();
		// Zones are rebuilt before cibles because each AddCible colours the zones from mZonesList.
		foreach(Interaction_Cibles.cZone iz in mInteraction.mZonesList)
		{
			AddZone(iz);
		}

		for(;content.transform.childCount>0;)
			GameObject.DestroyImmediate(content.transform.GetChild(content.transform.childCount-1).gameObject);
		mCiblesList.Clear();
		// With no cibles, the responses are built with no colour list.
		if(mInteraction.mCiblesList.Count == 0)
		{
			mQuestion.BuildResponsesByInteraction(mClipItem.mInteraction, null, false, false, false);
		}
		else
		{
			foreach(Interaction_Cibles.cCible ic in mInteraction.mCiblesList)
			{
				// Passes each cible's stored colour, so a reload keeps the same colours as before.
				global::CiblesOnVideo.Cible c	= AddCible(ic, (Interaction_Cibles.cCible _ic)=>	//Pour les valeurs par défaut, les choix par défaut ont besoin de connaitre les couleurs en services, qui sont généré avec AddCible ...
				{
					mQuestion.BuildResponsesByInteraction(mClipItem.mInteraction, GetListOfUsedColorForCibles(), true, false, false);
				}, ic.mTempColor);
			}
			// Rebuilds the responses once more after every cible and colour exists.
			mQuestion.BuildResponsesByInteraction(mClipItem.mInteraction, GetListOfUsedColorForCibles(), true, false, false);
		}

		for(;mRootTitresVideo.transform.childCount>0;)
			GameObject.DestroyImmediate(mRootTitresVideo.transform.GetChild(mRootTitresVideo.transform.childCount-1).gameObject);
		mTitresList.Clear();
		// Only the first title is handed to the text field, which writes edits into
		// mQuestionString.
		mTitre					= null;
		foreach(Interaction_Cibles.cTitre it in mInteraction.mTitresList)
		{
			global::CiblesOnVideo.Titre t	= AddTitre(it);
			if(mTitre == null)
				mTitre					= t;
		}

		mTextField	= transform.Find("LineA/line_question/TextField").GetComponent<ZoneOptionsSubPart_TextField>();
		mTextField.Init(mTitre, (string str)=>
		{
			mInteraction.mQuestionString = str;
		});
		// During Init this call returns at once because mInitDone is still false, so
		// UpdateDisplayUI refreshes the text field directly.
		UpdateLocalisationsInUI();
		if(mTextField != null)
		{
			mTextField.UpdateDisplayUI();
		}
	}
}
