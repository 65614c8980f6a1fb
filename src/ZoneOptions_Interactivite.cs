/*
 * Builds and drives the options panel that picks a clip's interaction type and its shared
 * settings: launch mode, hiding the clip on activation, infinite wake-up, and looping video while
 * the user responds. On the first Update, Init finds the controls under fixed child paths, fills
 * the dropdowns with localised labels, loads values from mClipItem.mInteraction and attaches
 * listeners. A type change is passed to EventsManagerEditeur and marks ZoneOptions for rebuild.
 * The other controls write straight into the interaction between undo start and end records.
 * UpdateDisabledOptions then enables, dims or forces off the controls that do not apply.
 */
using DaldeVio;
using DaldeVio.nsVideoLine;
using MimeVex;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System;

public class ZoneOptions_Interactivite : ZoneOptions_base {

    /// <summary>
    /// Declaration order must match the dropdown rows: UpdateLocalisationsInUI builds one option
    /// per value in this order, and the listener casts the selected index straight back to this
    /// enum, so index 2 means Saut. Each name is also the suffix of its localisation key.
    /// </summary>
    public enum eInteractionsInUI
    {
        Aucune,
        Pause,
        Saut,
        Quizz,
        Sondage,
        Cible
    }

    /// <summary>
    /// Controls found by Init under fixed child paths; UpdateDisabledOptions dims each one through
    /// the CanvasGroup on its parent row.
    /// </summary>
    GameObject Dropdown_Interactivitee;
    GameObject Dropdown_LaunchOption;
    GameObject Checkbox_HideClipWhenInteractionActivated;
    GameObject Checkbox_InfiniteWakeUp;
    GameObject Checkbox_Loop;

    /// <summary>
    /// Index 0 of the launch dropdown means click to launch and index 1 means auto launch; Init and
    /// its listener map mAutoLaunchContent to and from these indices.
    /// </summary>
    public enum eAutoLaunchOptionInUI
    {
        ClicToLaunch,
        AutoLaunch
    }

    /// <summary>
    /// False until Init has run to its end. Update calls Init while it is false, and
    /// UpdateLocalisationsInUI returns at once while it is false because the controls are not found
    /// yet.
    /// </summary>
    bool initDone = false;

    void Start()
    {
    }

    void Init()
    {

		//find elements
		Dropdown_Interactivitee = transform.Find("line_interaction/Dropdown").gameObject;
		Dropdown_LaunchOption = transform.Find("line_launchOption/Dropdown").gameObject;
		Checkbox_HideClipWhenInteractionActivated = transform.Find("line_neverDie/Toggle").gameObject;
		Checkbox_InfiniteWakeUp = transform.Find("line_infiniteWakeUp/Toggle").gameObject;
        Checkbox_Loop = transform.Find("line_loop/Toggle").gameObject;

		// initDone is raised only for this call, so UpdateLocalisationsInUI fills both dropdowns
		// with options before values are assigned below. It is then lowered again, so the panel
		// still counts as uninitialised until Init ends.
		initDone = true;
		UpdateLocalisationsInUI ();
		initDone = false;

        //Update dropdown
        Dropdown dpd;
		List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();

        // Row 0 (Aucune) is the default for a clip with no interaction; otherwise the interaction
        // type picks the matching row, e.g. Jump gives row 2, Saut.
        dpd = Dropdown_Interactivitee.GetComponent<Dropdown>();
        dpd.value = 0;
        int selection = 0;
        if (mClipItem.mInteraction != null)
    {
            switch (mClipItem.mInteraction.mType)
            {
                case eInteractionType.Pause:
                    {
                        dpd.value = 1;
                        selection = 1;
                        break;
                    }
                case eInteractionType.Jump:
                    {
                        dpd.value = 2;
                        selection = 2;
                        break;
                    }
                case eInteractionType.Quizz:
                    {
                        dpd.value = 3;
                        selection = 3;
                        break;
                    }
                case eInteractionType.Sondage:
                    {
                        dpd.value = 4;
                        selection = 4;
                        break;
                    }
                case eInteractionType.Cibles:
                    {
                        dpd.value = 5;
                        selection = 5;
                        break;
                    }
            }
        }

        dpd = Dropdown_Interactivitee.GetComponent<Dropdown>();
        // Removes earlier non-persistent handlers so only the handler added below reacts to a new
        // selection.
        dpd.onValueChanged.RemoveAllListeners();

        dpd.onValueChanged.AddListener(delegate (int val) {

            // Maps the row back to the model type, e.g. row 5 becomes Cible and then
            // eInteractionType.Cibles.
            eInteractionsInUI inter = (eInteractionsInUI)val;
            eInteractionType itype = eInteractionType.No;

            switch (inter)
            {
                case eInteractionsInUI.Aucune:
                    itype = eInteractionType.No;
                    break;

                case eInteractionsInUI.Cible:
                    itype = eInteractionType.Cibles;
                    break;

                case eInteractionsInUI.Quizz:
                    itype = eInteractionType.Quizz;
                    break;

                case eInteractionsInUI.Sondage:
                    itype = eInteractionType.Sondage;
                    break;

                case eInteractionsInUI.Saut:
                    itype = eInteractionType.Jump;
                    break;

                case eInteractionsInUI.Pause:
                    itype = eInteractionType.Pause;
                    break;
            }

            // The change event and rebuild fire only when there is no interaction yet or the
            // chosen type differs from the current one; reselecting the current type just
            // refreshes enabled states.
            if ((mClipItem.mInteraction == null) ||
                (mClipItem.mInteraction != null && mClipItem.mInteraction.mType != itype))
            {
                ///change type
                EventsManagerEditeur.OnChangeInteractionOnUiClip((MediaItem)mClipItem, itype);
                ZoneOptions.SetNeedToRebuild();
            }
            // Runs for every selection so the dependent controls follow the new interaction state.
            UpdateDisabledOptions();

        });

        //Update AUTOLAUNCH
        dpd = Dropdown_LaunchOption.GetComponent<Dropdown>();
        dpd.value = 0;
        if (mClipItem.mInteraction != null && mClipItem.mInteraction.mAutoLaunchContent == true)
        {
            dpd.value = 1;
        }

        dpd = Dropdown_LaunchOption.GetComponent<Dropdown>();
        dpd.onValueChanged.AddListener(delegate (int val) {

            // Start and end records bracket the write so a launch mode change is undone as one
            // InteractionState step. The handler expects an existing interaction;
            // UpdateDisabledOptions disables this dropdown when there is none.
            UndoManager.RecStartState<Interaction>(mClipItem.mInteraction, eUndoAction.InteractionState);

            eAutoLaunchOptionInUI inter = (eAutoLaunchOptionInUI)val;

            // The flag is cleared first and set again only for AutoLaunch, so any index other than
            // 1 stores false.
            mClipItem.mInteraction.mAutoLaunchContent = false;

            switch (inter)
            {
                case eAutoLaunchOptionInUI.ClicToLaunch:
                    break;

                case eAutoLaunchOptionInUI.AutoLaunch:
                    mClipItem.mInteraction.mAutoLaunchContent = true;
                    break;
            }

            UndoManager.RecEndState<Interaction>(mClipItem.mInteraction, eUndoAction.InteractionState);
        });

        // With no interaction each toggle starts off. Each toggle listener below wraps its single
        // field write in undo start and end records, like the launch listener.
        Checkbox_HideClipWhenInteractionActivated.GetComponent<Toggle>().isOn = mClipItem.mInteraction != null ? mClipItem.mInteraction.mHideClipWhenInteractionActivated : false;
        Checkbox_HideClipWhenInteractionActivated.GetComponent<Toggle>().onValueChanged.AddListener((val) =>
        {
            UndoManager.RecStartState<Interaction>(mClipItem.mInteraction, eUndoAction.InteractionState);
            mClipItem.mInteraction.mHideClipWhenInteractionActivated = val;
            UndoManager.RecEndState<Interaction>(mClipItem.mInteraction, eUndoAction.InteractionState);
        });

        Checkbox_InfiniteWakeUp.GetComponent<Toggle>().isOn = mClipItem.mInteraction != null ? mClipItem.mInteraction.mInfiniteWakeUp : false;
        Checkbox_InfiniteWakeUp.GetComponent<Toggle>().onValueChanged.AddListener((val) =>
        {
            UndoManager.RecStartState<Interaction>(mClipItem.mInteraction, eUndoAction.InteractionState);
            mClipItem.mInteraction.mInfiniteWakeUp = val;
            UndoManager.RecEndState<Interaction>(mClipItem.mInteraction, eUndoAction.InteractionState);
        });
        
        Checkbox_Loop.GetComponent<Toggle>().isOn = mClipItem.mInteraction != null ? mClipItem.mInteraction.mLoopVideoDuringUserResponse : false;
        Checkbox_Loop.GetComponent<Toggle>().onValueChanged.AddListener((val) =>
        {
            UndoManager.RecStartState<Interaction>(mClipItem.mInteraction, eUndoAction.InteractionState);
            mClipItem.mInteraction.mLoopVideoDuringUserResponse = val;
            UndoManager.RecEndState<Interaction>(mClipItem.mInteraction, eUndoAction.InteractionState);
        });

        // Called after all listeners are attached, so any toggle it forces off from on also pushes
        // false into the interaction through those listeners.
        UpdateDisabledOptions();

        //refresh locals
        initDone = true;
		UpdateLocalisationsInUI ();
    }

	/// <summary>
	/// Init runs on the first frame the component updates; because Init ends with initDone true,
	/// later frames skip this block.
	/// </summary>
	void Update()
	{
		if (!initDone) 
		{
			Init ();
            UpdateLocalisationsInUI ();
            UpdateDatas();
        }
	}

    public void UpdateDisabledOptions()
    {
        // Audio clips cannot choose an interaction type: the dropdown is disabled and its row
        // dimmed to 0.2 alpha, and nothing in this method enables it again.
        if(mClipItem.itemType == eLineItemType.Audio)
        {
            Dropdown_Interactivitee.GetComponent<Dropdown>().enabled = false;
            Dropdown_Interactivitee.transform.parent.GetComponent<CanvasGroup>().alpha = 0.2f;
        }

        // The launch, hide, wake-up and loop options apply only when the clip has an interaction;
        // without one they are disabled and dimmed to 0.2.
        bool state = mClipItem.mInteraction != null;

        Dropdown_LaunchOption.GetComponent<Dropdown>().enabled = state;
        Checkbox_HideClipWhenInteractionActivated.GetComponent<Toggle>().enabled = state;
        Checkbox_InfiniteWakeUp.GetComponent<Toggle>().enabled = state;
        Checkbox_Loop.GetComponent<Toggle>().enabled = state;

        Dropdown_LaunchOption.transform.parent.GetComponent<CanvasGroup>().alpha = state ? 1 : 0.2f;
        Checkbox_HideClipWhenInteractionActivated.transform.parent.GetComponent<CanvasGroup>().alpha = state ? 1 : 0.2f;
        Checkbox_InfiniteWakeUp.transform.parent.GetComponent<CanvasGroup>().alpha = state ? 1 : 0.2f;
        Checkbox_Loop.transform.parent.GetComponent<CanvasGroup>().alpha = state ? 1 : 0.2f;

        //Never die profilisation
        if(state == true)
        {
            // Video clips cannot hide on activation, so the toggle is forced off and locked. If it
            // was on, Unity fires its listener, which clears the interaction's flag too. Other
            // item types keep the toggle usable.
            if(mClipItem.itemType == eLineItemType.Video)
            {
                Checkbox_HideClipWhenInteractionActivated.GetComponent<Toggle>().isOn = false;
                Checkbox_HideClipWhenInteractionActivated.GetComponent<Toggle>().enabled = false;
                Checkbox_HideClipWhenInteractionActivated.transform.parent.GetComponent<CanvasGroup>().alpha = 0.2f;
            }
            else
            {
                Checkbox_HideClipWhenInteractionActivated.GetComponent<Toggle>().enabled = true;
                Checkbox_HideClipWhenInteractionActivated.transform.parent.GetComponent<CanvasGroup>().alpha = 1.0f;
            }

            //LOOP profilisation
            if (mClipItem.mInteraction.mType == eInteractionType.Cibles || mClipItem.mInteraction.mType == eInteractionType.Quizz || mClipItem.mInteraction.mType == eInteractionType.Sondage)
            {
                // This branch is reached only for Cibles, Quizz and Sondage; every other type,
                // Pause and Jump included, gets the loop toggle forced off and locked in the else
                // branch.
                Checkbox_Loop.GetComponent<Toggle>().enabled = true;
                Checkbox_Loop.transform.parent.GetComponent<CanvasGroup>().alpha = 1.0f;
            }
            else
            {
                Checkbox_Loop.GetComponent<Toggle>().isOn = false;
                Checkbox_Loop.GetComponent<Toggle>().enabled = false;
                Checkbox_Loop.transform.parent.GetComponent<CanvasGroup>().alpha = 0.2f;
            }
        }

    }

	//LOCALS
	public override void UpdateLocalisationsInUI()
    {
		if (!initDone)
			return;

		//Translate dropdown
        Dropdown dpd;
        
		List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();

		// ClearOptions drops the rows, so the current index is kept and reassigned after the
		// labels are rebuilt.
		dpd = Dropdown_Interactivitee.GetComponent<Dropdown>();
		int currentselection = dpd.value;

		dpd.ClearOptions();
		options.Clear();
		foreach (eInteractionsInUI et in Enum.GetValues(typeof(eInteractionsInUI))) 
		{
			// Each label key joins a prefix with the enum name, e.g.
			// Editeur_ZoneOptions_Interaction_Quizz; rows follow enum declaration order.
			options.Add(new Dropdown.OptionData( Localisation.GetString("Editeur_ZoneOptions_Interaction_"+et, false )));			
		}
		dpd.AddOptions (options);
		dpd.value = currentselection;


        // As with the interaction dropdown, the selected index is saved before ClearOptions.
        dpd = Dropdown_LaunchOption.GetComponent<Dropdown>();
        currentselection = dpd.value;
        dpd.ClearOptions();
        options.Clear();
        foreach (eAutoLaunchOptionInUI et in Enum.GetValues(typeof(eAutoLaunchOptionInUI)))
        {
            options.Add(new Dropdown.OptionData(Localisation.GetString("Editeur_ZoneOptions_LaunchOption_" + et, false)));
        }
        dpd.AddOptions(options);
        dpd.value = currentselection;
    }

    public void UpdateDatas()
    {
        if (mClipItem == null) return;
        if (!initDone) return;
    }

}
