/*
 * Editor panel for a jump interaction, where a single dropdown chooses the marker that
 * Interaction_Saut.mMarqueurDest points to. Init lists a localized "none" entry followed by every
 * key of MarkerManager.mMarkerList, selects the stored destination, and records each real user
 * change with UndoManager. UpdateDisplay re-selects the stored destination without recording undo,
 * by raising ignoreCallback around the assignment. Creating or deleting a marker flags ZoneOptions
 * for a rebuild.
 */
using MimeVex;
using JsonFx.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZoneOptions_Saut : ZoneOptions_base
{
    GameObject Dropdown_Marker;

    bool initDone = false;
    /// <summary>
    /// Set by UpdateDisplay while it assigns dp.value, so the onValueChanged call that follows
    /// records no undo.
    /// </summary>
    bool ignoreCallback = false;

    // Use this for initialization
    void Start()
    {
    }

    void OnDestroy()
    {
        MarkerManager.onMarkerCreated -= Func_onMarkerCreated;
        MarkerManager.onMarkerDeleted -= Func_onMarkerDeleted;
    }

    public void Init()
    {
        // fetch marqueurs

        Dropdown_Marker = transform.Find("line_marqueur/Dropdown").gameObject;

        // Ajouter les marqueurs
        List<Dropdown.OptionData> OptionsDataList = new List<Dropdown.OptionData>();

        Dropdown dp = Dropdown_Marker.GetComponent<Dropdown>();
        dp.ClearOptions();
        OptionsDataList.Clear();

        int valInt = 0;
        int mark = 0;
        OptionsDataList.Add(new Dropdown.OptionData(Localisation.GetString("Editeur_ZoneOptions_Titre_Saut_No", false)));
        mark++;
        foreach (KeyValuePair<string, Marker> dic in MarkerManager.mMarkerList)
        {
            OptionsDataList.Add(new Dropdown.OptionData(dic.Key));
            if ((mClipItem.mInteraction as Interaction_Saut).mMarqueurDest == dic.Key)
            {
                // Option index equals mark: 0 is the none entry and markers start at 1, so a
                // destination matching the second marker selects index 2. With no match, the index
                // stays 0.
                valInt = mark;
            }
            mark++;
        }

        dp = Dropdown_Marker.GetComponent<Dropdown>();
        dp.AddOptions(OptionsDataList);
        // A destination naming no listed marker selects index 0, and the next statement then
        // clears the destination to empty.
        dp.value = valInt;

        (mClipItem.mInteraction as Interaction_Saut).mMarqueurDest = (dp.value == 0) ? string.Empty : dp.options[dp.value].text;

        // Set Listerneners
        dp = Dropdown_Marker.GetComponent<Dropdown>();
        dp.onValueChanged.AddListener((int val) =>
        {
            // Get the target value.
            string markerTarget = val == 0 ? string.Empty : dp.options[val].text;

            // Check if there is a change.
            if (markerTarget != (mClipItem.mInteraction as Interaction_Saut).mMarqueurDest)
            {
                // Only a real change reaches this point, so re-selecting the same marker creates
                // no undo step.
                if (!ignoreCallback)
                {
                    UndoManager.RecStartState(mClipItem.mInteraction, eUndoAction.Jump_SomethingChange);
                }

                (mClipItem.mInteraction as Interaction_Saut).mMarqueurDest = markerTarget;

                if (!ignoreCallback)
                {
                    UndoManager.RecEndState(mClipItem.mInteraction, eUndoAction.Jump_SomethingChange);
                }
            }
        });

        // Add callbacks for marker rename/delete
        MarkerManager.onMarkerCreated += new EventHandler(Func_onMarkerCreated);
        MarkerManager.onMarkerDeleted += new EventHandler(Func_onMarkerDeleted);

        UpdateLocalisationsInUI();
        // Set last, so Update keeps calling Init until it has completed.
        initDone = true;
    }

    public void Func_onMarkerCreated(object sender, EventArgs args)
    {
        ZoneOptions.SetNeedToRebuild();
    }
    public void Func_onMarkerDeleted(object sender, EventArgs args)
    {
        ZoneOptions.SetNeedToRebuild();
    }

    void Update()
    {
        if (!initDone)
        {
            Init();
            UpdateLocalisationsInUI();
            UpdateDatas();
        }
    }

    public void UpdateDisplay()
    {
        Dropdown dp = Dropdown_Marker.GetComponent<Dropdown>();

        ignoreCallback = true;

        // Starts at 1 to skip the none entry, which matches the option order Init built from the
        // same marker enumeration.
        int mark = 1;
        int valInt = 0;
        foreach (KeyValuePair<string, Marker> dic in MarkerManager.mMarkerList)
        {
            if ((mClipItem.mInteraction as Interaction_Saut).mMarqueurDest == dic.Key)
            {
                valInt = mark;
            }
            mark++;
        }

        // If the value changes, the listener writes the destination without an undo record because
        // ignoreCallback is set.
        dp.value = valInt;

        ignoreCallback = false;
    }

    public override void UpdateLocalisationsInUI()
    {
        if (!initDone)
            return;
    }

    public void UpdateDatas()
    {
        if (mClipItem == null)
            return;
        if (!initDone)
            return;
    }

}
