/*
 * Editor panel for a quiz interaction. It binds the category, question, success and error actions,
 * abort permission, minimum and maximum answer counts, and a list of answer rows to the
 * Interaction_Quizz held by mClipItem. Init runs from the first Update. It finds child widgets by
 * path, loads their values from the interaction, and attaches listeners that write each edit
 * straight back. UpdateDisplay rebuilds the answer rows from the interaction's response list and
 * keeps at least two. Each row's callbacks wrap deletes, inserts and edits in UndoManager
 * start/end pairs. Creating or deleting a marker only flags ZoneOptions for a rebuild.
 */
using MimeVex;
using JsonFx.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZoneOptions_Quizz : ZoneOptions_base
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

    /// <summary>
    /// Guards Update and UpdateDisplay, which both call Init while this is false; Init sets it to
    /// true just before calling UpdateDisplay.
    /// </summary>
    bool initDone = false;

    /// <summary>
    /// Cached cast of mClipItem.mInteraction, null when that interaction is not an
    /// Interaction_Quizz; the toggle's initial state falls back to false in that case.
    /// </summary>
    Interaction_Quizz Interaction;

    /// <summary>
    /// Editor rows in creation order, kept in step with the interaction's responses by
    /// UpdateDisplay, AddReponse and the delete callback.
    /// </summary>
    List<ReponseQuizzEdition> mReponsesList = new List<ReponseQuizzEdition>();

    // Use this for initialization
    void Start()
    {
    }
    /// <summary>
    /// Removes the handlers Init added, so MarkerManager no longer calls into a destroyed panel.
    /// </summary>
    void OnDestroy()
    {
        MarkerManager.onMarkerCreated -= Func_onMarkerCreated;
        MarkerManager.onMarkerDeleted -= Func_onMarkerDeleted;
    }
    public void Init()
    {
        initDone = false;

        // récupération des composants
        Dropdown_Category = transform.Find("LineA/line_categorie/Dropdown").gameObject;
        InputField_Question = transform.Find("LineA/line_question/InputField").gameObject;
        Dropdown_ActionOk = transform.Find("LineB/Actions/Dropdown_ok").gameObject;
        Dropdown_ActionBad = transform.Find("LineB/Actions/Dropdown_bad").gameObject;
        Checkbox_AutorizeUserAbord = transform.Find("LineB/Options/line_autorizeAbord/Toggle").gameObject;
        InputField_MinimalResponsesCount = transform.Find("LineB/Options/line_minimalResponse/InputField").gameObject;
        InputField_MaximalResponsesCount = transform.Find("LineB/Options/line_maximalResponse/InputField").gameObject;

        Content_Choix = transform.Find("LineC/Quizz_line_choix/Scroll View/Viewport/Content").gameObject;

        Interaction = mClipItem.mInteraction as Interaction_Quizz;

        // Ajouter les catégories
        List<Dropdown.OptionData> OptionsDataList = new List<Dropdown.OptionData>();

        Dropdown iDpCat = Dropdown_Category.GetComponent<Dropdown>();

        DropdownExt iDpCatExt = iDpCat.GetComponent<DropdownExt>();

        // Fills the category dropdown, then selects the entry whose ID matches the stored
        // mCategorieID.
        CategoriesManager.BuildCategoriesDropDownExtList(iDpCatExt);
        int catIndex = CategoriesManager.FindIndexInCategoriesDropDownExtListByID(
            iDpCatExt, 
            (mClipItem.mInteraction as Interaction_Quizz).mCategorieID);
        iDpCatExt.SetValue(catIndex);

        // When the selection carries no Categorie, the first option's text is stored together with
        // an empty ID.
        iDpCat.onValueChanged.AddListener((int val) =>
        {
            Categorie cat = (Categorie)(Dropdown_Category.GetComponent<DropdownExt>().GetSelectedData());
            if (cat != null)
            {
                (mClipItem.mInteraction as Interaction_Quizz).mCategorie = cat.ToString();
                (mClipItem.mInteraction as Interaction_Quizz).mCategorieID = cat.mID;
            }
            else
            {
                (mClipItem.mInteraction as Interaction_Quizz).mCategorie = Dropdown_Category.GetComponent<Dropdown>().options[0].text;
                (mClipItem.mInteraction as Interaction_Quizz).mCategorieID = string.Empty;
            }
            return;
        });



        Dropdown dp;

        // Action quizz OK
        dp = Dropdown_ActionOk.GetComponent<Dropdown>();
        // The predicate lets the helper pick the option whose text equals the stored action. The
        // assignment after the call then rewrites the stored action from the dropdown's value, so
        // index 0 stores empty and any other index stores that option's text.
        ZoneOptions.Helper_FillDropdownMaker(
            dp,
            (string val) => { return val == (mClipItem.mInteraction as Interaction_Quizz).mActionOnAllCorrect; }
            );
        (mClipItem.mInteraction as Interaction_Quizz).mActionOnAllCorrect = (dp.value == 0) ? string.Empty : dp.options[dp.value].text;

        // Action quizz bad
        dp = Dropdown_ActionBad.GetComponent<Dropdown>();
        ZoneOptions.Helper_FillDropdownMaker(
            dp,
            (string val) => { return val == (mClipItem.mInteraction as Interaction_Quizz).mActionOnError; }
            );

        (mClipItem.mInteraction as Interaction_Quizz).mActionOnError = (dp.value == 0) ? string.Empty : dp.options[dp.value].text;

        // Set Listerneners
        dp = Dropdown_ActionOk.GetComponent<Dropdown>();
        // Index 0 ("none") stores the empty string, as Init does.
        dp.onValueChanged.AddListener((int val) =>
        {
            // dp is a single local captured by both listeners and reassigned after this one is
            // attached. Each listener therefore re-fetches its own dropdown before reading
            // options; without this it would read whichever dropdown dp last held.
            dp = Dropdown_ActionOk.GetComponent<Dropdown>();
            (mClipItem.mInteraction as Interaction_Quizz).mActionOnAllCorrect = (val == 0) ? string.Empty : dp.options[val].text;
        });
        dp = Dropdown_ActionBad.GetComponent<Dropdown>();
        dp.onValueChanged.AddListener((int val) =>
        {
            dp = Dropdown_ActionBad.GetComponent<Dropdown>();
            (mClipItem.mInteraction as Interaction_Quizz).mActionOnError = (val == 0) ? string.Empty : dp.options[val].text;
        });

        // Set Question TxT
        InputField_Question.GetComponent<InputField>().text = (mClipItem.mInteraction as Interaction_Quizz).mQuestionString;
        // Written only when editing ends, not on every keystroke.
        InputField_Question.GetComponent<InputField>().onEndEdit.AddListener((string val) =>
        {
            (mClipItem.mInteraction as Interaction_Quizz).mQuestionString = val;
        });

        // Autorize user abord
        Checkbox_AutorizeUserAbord.GetComponent<Toggle>().isOn = Interaction != null ? Interaction.mAutorizeUserAbord : false;
        Checkbox_AutorizeUserAbord.GetComponent<Toggle>().onValueChanged.AddListener((bool val) =>
        {
            // Uses the cached Interaction instead of re-casting mClipItem.mInteraction.
            Interaction.mAutorizeUserAbord = val;
        });

        // Responses Count
        InputField_MinimalResponsesCount.GetComponent<InputField>().text = ((mClipItem.mInteraction as Interaction_Quizz).mMinimalResponsesCount) + string.Empty;
        // Empty or non-numeric text restores the stored value. When the minimum rises above the
        // maximum, the maximum is raised to match. For example, with min 3 and max 2, both become 3.
        InputField_MinimalResponsesCount.GetComponent<InputField>().onEndEdit.AddListener((string val) =>
        {
            int count;
            if (!int.TryParse(val, out count))
            {
                InputField_MinimalResponsesCount.GetComponent<InputField>().text = Interaction.mMinimalResponsesCount + string.Empty;
                return;
            }
            (mClipItem.mInteraction as Interaction_Quizz).mMinimalResponsesCount = count;
            if (Interaction.mMaximalResponsesCount < Interaction.mMinimalResponsesCount)
            {
                InputField_MaximalResponsesCount.GetComponent<InputField>().text = Interaction.mMinimalResponsesCount + string.Empty;
                Interaction.mMaximalResponsesCount = Interaction.mMinimalResponsesCount;
            }
        });

        InputField_MaximalResponsesCount.GetComponent<InputField>().text = ((mClipItem.mInteraction as Interaction_Quizz).mMaximalResponsesCount) + string.Empty;
        // Mirrors the minimum listener. Non-numeric text restores the stored maximum, and a
        // maximum below the minimum is raised back to it: with min 3 and an entered max of 1, both
        // the field and the interaction end up with 3.
        InputField_MaximalResponsesCount.GetComponent<InputField>().onEndEdit.AddListener((string val) =>
        {
            int count;
            if (!int.TryParse(val, out count))
            {
                InputField_MaximalResponsesCount.GetComponent<InputField>().text = Interaction.mMaximalResponsesCount + string.Empty;
                return;
            }
            (mClipItem.mInteraction as Interaction_Quizz).mMaximalResponsesCount = count;
            if (Interaction.mMaximalResponsesCount < Interaction.mMinimalResponsesCount)
            {
                InputField_MaximalResponsesCount.GetComponent<InputField>().text = Interaction.mMinimalResponsesCount + string.Empty;
                Interaction.mMaximalResponsesCount = Interaction.mMinimalResponsesCount;
            }
        });

        // Add callbacks for marker rename/delete
        MarkerManager.onMarkerCreated += new EventHandler(Func_onMarkerCreated);
        // Both handlers only request a rebuild from ZoneOptions; OnDestroy unsubscribes them.
        MarkerManager.onMarkerDeleted += new EventHandler(Func_onMarkerDeleted);

        // Update ui
        initDone = true;
        // initDone is already true here because UpdateDisplay calls Init whenever it is false,
        // which would otherwise recurse.
        UpdateDisplay();
        UpdateLocalisationsInUI();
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
        // Deferred setup: until Init completes, each frame calls Init and then the two update
        // methods.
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
    /// Linear search comparing rows with ==; returns the row's position in mReponsesList, or -1
    /// when it is absent.
    /// </summary>
    public int GetItemIndex(ReponseQuizzEdition item)
    {
        int i = 0;
        foreach (ReponseQuizzEdition a in mReponsesList)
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
    /// Creates the model response first, then its editor row, so the interaction and the row list
    /// grow together.
    /// </summary>
    public void AddReponse(ReponseQuizzEdition afterThisItem, bool displayAddButton)
    {
        Interaction_Quizz.cReponse ir = (mClipItem.mInteraction as Interaction_Quizz).AddReponse();
        AddReponse(afterThisItem, displayAddButton, ir);
    }
    public void AddReponse(ReponseQuizzEdition afterThisItem, bool displayAddButton, Interaction_Quizz.cReponse ir)
    {
        // The callbacks handle the row's delete, add and edit actions. Delete does nothing while
        // only two rows remain, which preserves the two-row minimum that UpdateDisplay enforces.
        // Otherwise it removes the model response, the row object and the list entry inside one
        // undo record.
        ReponseQuizzEdition rNewItem = new ReponseQuizzEdition(Content_Choix, ir, true, (ReponseQuizzEdition r) =>
        {
            // Check if we can remove this item
            if (mReponsesList.Count > 2)
            {
                UndoManager.RecStartState(mClipItem.mInteraction, eUndoAction.Quizz_DeleteReponse);
                (mClipItem.mInteraction as Interaction_Quizz).RemoveReponse(r.mInteractionResponse);
                r.Destroy();
                mReponsesList.Remove(r);
                UpdateDisplayAddButton();
                UndoManager.RecEndState(mClipItem.mInteraction, eUndoAction.Quizz_DeleteReponse);
            }
        }, (ReponseQuizzEdition r) =>
        {
            // Creates a fresh model response with its + hidden; UpdateDisplayAddButton then moves
            // + to the last row.
            UndoManager.RecStartState(mClipItem.mInteraction, eUndoAction.Quizz_AddReponse);
            AddReponse(r, false);
            UndoManager.RecEndState(mClipItem.mInteraction, eUndoAction.Quizz_AddReponse);
        }, (ReponseQuizzEdition r, bool beforeChange) => {
            // A call with true opens an undo record and a call with false closes it, so a row must
            // report both sides of each edit.
            if (beforeChange)
            {
                UndoManager.RecStartState(mClipItem.mInteraction, eUndoAction.Quizz_SomethingChange);
            }
            if (!beforeChange)
            {
                UndoManager.RecEndState(mClipItem.mInteraction, eUndoAction.Quizz_SomethingChange);
            }
        });

        // This choice lasts only until the UpdateDisplayAddButton call below, which hides +
        // everywhere and shows it on the last row, the one just added.
        rNewItem.DisplayAddButton(displayAddButton);
        mReponsesList.Add(rNewItem);
        UpdateDisplayAddButton();
    }

    public void UpdateDisplay()
    {
        // Only acts on a direct call made before Init; during Init itself initDone is already
        // true.
        if (!initDone) Init();

        // Delete all options
        while (Content_Choix.transform.childCount > 0)
        {
            // DestroyImmediate lowers childCount at once; the deferred Destroy would leave it
            // unchanged and this loop would never end.
            DestroyImmediate(Content_Choix.transform.GetChild(Content_Choix.transform.childCount - 1).gameObject);
        }
        mReponsesList.Clear();

        // Reget all options
        foreach (Interaction_Quizz.cReponse iCR in (mClipItem.mInteraction as Interaction_Quizz).mReponsesList)
        {
            // Wraps existing model responses without creating new ones.
            AddReponse(null, false, iCR);
        }

        // Create extra children, if not enough
        while (mReponsesList.Count < 2)
        {
            // Padding adds responses to the interaction itself, so opening a quiz that has 0
            // responses leaves it with 2.
            AddReponse(null, false);
        }

        // Toggle the display + button on the last child
        mReponsesList[mReponsesList.Count - 1].DisplayAddButton(true);
    }
    /// <summary>
    /// Needs at least one row: on an empty list the index is -1 and the access throws.
    /// </summary>
    public void UpdateDisplayAddButton()
    {
        foreach (ReponseQuizzEdition rqe in mReponsesList)
        {
            rqe.DisplayAddButton(false);
        }

        mReponsesList[mReponsesList.Count - 1].DisplayAddButton(true);
    }
}
