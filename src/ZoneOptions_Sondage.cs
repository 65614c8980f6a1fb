/*
 * Editor panel for a survey interaction, built like the quiz panel but without success or error
 * actions. It binds the category, question, abort permission, minimum and maximum answer counts,
 * and answer rows to the Interaction_Sondage held by mClipItem. Init runs from the first Update,
 * finds the widgets by path, loads their values and attaches listeners that write edits back.
 * Unlike the quiz panel, Init calls UpdateDisplay before setting initDone, and UpdateDisplay never
 * calls Init, so it needs Content_Choix to be found already. Row deletes, inserts and edits go
 * through UndoManager start/end pairs, and at least two rows are kept.
 */
using MimeVex;
using JsonFx.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZoneOptions_Sondage : ZoneOptions_base
{
    GameObject Dropdown_Category;
    GameObject InputField_Question;
    GameObject Dropdown_ActionOk;
    GameObject Dropdown_ActionBad;
    /// <summary>
    /// Parent of the answer rows; UpdateDisplay destroys all of its children before rebuilding
    /// them.
    /// </summary>
    GameObject Content_Choix;
    GameObject Checkbox_AutorizeUserAbord;
    GameObject InputField_MinimalResponsesCount;
    GameObject InputField_MaximalResponsesCount;

    bool initDone = false;

    /// <summary>
    /// Cached cast of mClipItem.mInteraction, null when it is not an Interaction_Sondage; the
    /// toggle's initial state then falls back to false.
    /// </summary>
    Interaction_Sondage Interaction;

    /// <summary>
    /// Editor rows in creation order, kept in step with the interaction's responses.
    /// </summary>
    List<ReponseSondageEdition> mReponsesList = new List<ReponseSondageEdition>();

    // Use this for initialization
    void Start()
    {
    }
    /// <summary>
    /// Removes the marker handlers Init added, so MarkerManager no longer calls a destroyed panel.
    /// </summary>
    void OnDestroy()
    {
        MarkerManager.onMarkerCreated -= Func_onMarkerCreated;
        MarkerManager.onMarkerDeleted -= Func_onMarkerDeleted;
    }
    public void Init()
    {

        // récupération des composants
        Dropdown_Category = transform.Find("LineA/line_categorie/Dropdown").gameObject;
        InputField_Question = transform.Find("LineA/line_question/InputField").gameObject;
        Checkbox_AutorizeUserAbord = transform.Find("LineB/Options/line_autorizeAbord/Toggle").gameObject;
        InputField_MinimalResponsesCount = transform.Find("LineB/Options/line_minimalResponse/InputField").gameObject;
        InputField_MaximalResponsesCount = transform.Find("LineB/Options/line_maximalResponse/InputField").gameObject;

        Content_Choix = transform.Find("LineC/Quizz_line_choix/Scroll View/Viewport/Content").gameObject;

        Interaction = mClipItem.mInteraction as Interaction_Sondage;

        // Ajouter les catégories
        List<Dropdown.OptionData> OptionsDataList = new List<Dropdown.OptionData>();

        Dropdown iDpCat = Dropdown_Category.GetComponent<Dropdown>();

        DropdownExt iDpCatExt = iDpCat.GetComponent<DropdownExt>();

        // Fills the category dropdown, then selects the entry whose ID matches the stored
        // mCategorieID.
        CategoriesManager.BuildCategoriesDropDownExtList(iDpCatExt);
        int catIndex = CategoriesManager.FindIndexInCategoriesDropDownExtListByID(
            iDpCatExt,
            (mClipItem.mInteraction as Interaction_Sondage).mCategorieID);
        iDpCatExt.SetValue(catIndex);

        // When the selection carries no Categorie, the first option's text is stored together with
        // an empty ID.
        iDpCat.onValueChanged.AddListener((int val) =>
        {
            Categorie cat = (Categorie)(Dropdown_Category.GetComponent<DropdownExt>().GetSelectedData());
            if (cat != null)
            {
                (mClipItem.mInteraction as Interaction_Sondage).mCategorie = cat.ToString();
                (mClipItem.mInteraction as Interaction_Sondage).mCategorieID = cat.mID;
            }
            else
            {
                (mClipItem.mInteraction as Interaction_Sondage).mCategorie = Dropdown_Category.GetComponent<Dropdown>().options[0].text;
                (mClipItem.mInteraction as Interaction_Sondage).mCategorieID = string.Empty;
            }
            return;
        });

        // Set Question TxT
        InputField_Question.GetComponent<InputField>().text = (mClipItem.mInteraction as Interaction_Sondage).mQuestionString;
        // Written only when editing ends, not on every keystroke.
        InputField_Question.GetComponent<InputField>().onEndEdit.AddListener((string val) =>
        {
            (mClipItem.mInteraction as Interaction_Sondage).mQuestionString = val;
        });

        // Autorize user abord
        Checkbox_AutorizeUserAbord.GetComponent<Toggle>().isOn = Interaction != null ? Interaction.mAutorizeUserAbord : false;
        Checkbox_AutorizeUserAbord.GetComponent<Toggle>().onValueChanged.AddListener((bool val) =>
        {
            Interaction.mAutorizeUserAbord = val;
        });

        // Responses Count
        InputField_MinimalResponsesCount.GetComponent<InputField>().text = ((mClipItem.mInteraction as Interaction_Sondage).mMinimalResponsesCount) + string.Empty;
        // Empty or non-numeric input restores the stored value. Raising the minimum above the maximum
        // pulls the maximum up to the same value.
        InputField_MinimalResponsesCount.GetComponent<InputField>().onEndEdit.AddListener((string val) =>
        {
            int count;
            if (!int.TryParse(val, out count))
            {
                InputField_MinimalResponsesCount.GetComponent<InputField>().text = Interaction.mMinimalResponsesCount + string.Empty;
                return;
            }
            (mClipItem.mInteraction as Interaction_Sondage).mMinimalResponsesCount = count;
            if (Interaction.mMaximalResponsesCount < Interaction.mMinimalResponsesCount)
            {
                InputField_MaximalResponsesCount.GetComponent<InputField>().text = Interaction.mMinimalResponsesCount + string.Empty;
                Interaction.mMaximalResponsesCount = Interaction.mMinimalResponsesCount;
            }
        });

        InputField_MaximalResponsesCount.GetComponent<InputField>().text = ((mClipItem.mInteraction as Interaction_Sondage).mMaximalResponsesCount) + string.Empty;
        // Mirrors the minimum listener: with min 4 and an entered max of 2, both the field and the
        // interaction end up with 4. Non-numeric text restores the stored maximum.
        InputField_MaximalResponsesCount.GetComponent<InputField>().onEndEdit.AddListener((string val) =>
        {
            int count;
            if (!int.TryParse(val, out count))
            {
                InputField_MaximalResponsesCount.GetComponent<InputField>().text = Interaction.mMaximalResponsesCount + string.Empty;
                return;
            }
            (mClipItem.mInteraction as Interaction_Sondage).mMaximalResponsesCount = count;
            if (Interaction.mMaximalResponsesCount < Interaction.mMinimalResponsesCount)
            {
                InputField_MaximalResponsesCount.GetComponent<InputField>().text = Interaction.mMinimalResponsesCount + string.Empty;
                Interaction.mMaximalResponsesCount = Interaction.mMinimalResponsesCount;
            }
        });

        // Add callbacks for marker rename/delete
        MarkerManager.onMarkerCreated += new EventHandler(Func_onMarkerCreated);
        // Both handlers only request a rebuild from ZoneOptions.
        MarkerManager.onMarkerDeleted += new EventHandler(Func_onMarkerDeleted);

        // Update ui
        UpdateDisplay();
        UpdateLocalisationsInUI();

        // Set after UpdateDisplay and UpdateLocalisationsInUI, so both run with initDone still
        // false and UpdateLocalisationsInUI returns at once.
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
        // Until Init completes, each frame calls Init and then the two update methods.
        if (!initDone)
        {
            Init();
            UpdateLocalisationsInUI();
            UpdateDatas();
        }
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

    /// <summary>
    /// Linear search using ==; returns the row's position, or -1 when it is absent.
    /// </summary>
    public int GetItemIndex(ReponseSondageEdition item)
    {
        int i = 0;
        foreach (ReponseSondageEdition a in mReponsesList)
        {
            if (a == item)
            {
                return i;
            }
            i++;
        }
        return -1;
    }

    /// <summary>
    /// Adds the model response first, then builds its editor row.
    /// </summary>
    public void AddReponse(ReponseSondageEdition afterThisItem, bool displayAddButton)
    {
        Interaction_Sondage.cReponse ir = (mClipItem.mInteraction as Interaction_Sondage).AddReponse();
        AddReponse(afterThisItem, displayAddButton, ir);
    }
    public void AddReponse(ReponseSondageEdition afterThisItem, bool displayAddButton, Interaction_Sondage.cReponse ir)
    {
        // Delete is ignored while only two rows remain. Otherwise it removes the model response,
        // the row and the list entry inside one undo record.
        ReponseSondageEdition rNewItem = new ReponseSondageEdition(Content_Choix, ir, true, (ReponseSondageEdition r) =>
        {
            // Check if we can remove this item
            if (mReponsesList.Count > 2)
            {
                UndoManager.RecStartState(mClipItem.mInteraction, eUndoAction.Sondage_DeleteReponse);
                (mClipItem.mInteraction as Interaction_Sondage).RemoveReponse(r.mInteractionResponse);
                r.Destroy();
                mReponsesList.Remove(r);
                UpdateDisplayAddButton();
                UndoManager.RecEndState(mClipItem.mInteraction, eUndoAction.Sondage_DeleteReponse);
            }
        }, (ReponseSondageEdition r) =>
        {
            // The new row's + starts hidden; UpdateDisplayAddButton moves + to the last row.
            UndoManager.RecStartState(mClipItem.mInteraction, eUndoAction.Sondage_AddReponse);
            AddReponse(r, false);
            UndoManager.RecEndState(mClipItem.mInteraction, eUndoAction.Sondage_AddReponse);
        }, (ReponseSondageEdition r, bool beforeChange) => {
            // True opens an undo record and false closes it, bracketing a single edit.
            if (beforeChange)
            {
                UndoManager.RecStartState(mClipItem.mInteraction, eUndoAction.Sondage_SomethingChange);
            }
            if (!beforeChange)
            {
                UndoManager.RecEndState(mClipItem.mInteraction, eUndoAction.Sondage_SomethingChange);
            }
        });

        // Overridden by UpdateDisplayAddButton below, which shows + only on the last row, the one
        // just added.
        rNewItem.DisplayAddButton(displayAddButton);
        mReponsesList.Add(rNewItem);
        UpdateDisplayAddButton();
    }

    /// <summary>
    /// Requires Init to have found Content_Choix and mClipItem to hold an Interaction_Sondage.
    /// </summary>
    public void UpdateDisplay()
    {
        // Delete all options
        while (Content_Choix.transform.childCount > 0)
        {
            // DestroyImmediate lowers childCount at once; the deferred Destroy would leave this
            // loop spinning.
            DestroyImmediate(Content_Choix.transform.GetChild(Content_Choix.transform.childCount - 1).gameObject);
        }
        mReponsesList.Clear();

        // Reget all options
        foreach (Interaction_Sondage.cReponse iCR in (mClipItem.mInteraction as Interaction_Sondage).mReponsesList)
        {
            // Wraps existing model responses without creating new ones.
            AddReponse(null, false, iCR);
        }

        // Create extra children, if not enough
        while (mReponsesList.Count < 2)
        {
            // Padding adds responses to the interaction itself: a survey with one response gains a
            // second.
            AddReponse(null, false);
        }

        // Toggle the display + button on the last child
        mReponsesList[mReponsesList.Count - 1].DisplayAddButton(true);
    }
    /// <summary>
    /// Needs at least one row; with none, the index is -1 and the access throws.
    /// </summary>
    public void UpdateDisplayAddButton()
    {
        foreach (ReponseSondageEdition rqe in mReponsesList)
        {
            rqe.DisplayAddButton(false);
        }

        mReponsesList[mReponsesList.Count - 1].DisplayAddButton(true);
    }
}
