/*
 * Stores a snapshot of a quiz interaction's settings and answer list so that an undo record can
 * write them back later. ExtractData copies the scalar fields and builds a new list of answers,
 * each made by passing the live answer to the cReponse constructor. Apply fetches the live
 * interaction by itemId and goes through ApplyData to ApplyOnInteraction. ApplyOnInteraction
 * restores the fields, swaps in fresh answer copies and then refreshes or rebuilds the quiz
 * options window.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Security.Cryptography;
using JsonFx.Json;
using DaldeVio;
using DaldeVio.nsVideoLine;
using MimeVex;

public class Undo_Interaction_Quizz : Undo_Interaction {

    protected bool mAutorizeUserAbord = false;
    /// <summary>
    /// Stays null until ExtractData runs, and then holds separate answer objects, so later edits to
    /// the live quiz leave the snapshot unchanged.
    /// </summary>
    protected List<Interaction_Quizz.cReponse> mReponsesList = null;
    protected string mActionOnAllCorrect = string.Empty;
    protected string mActionOnError = string.Empty;

    protected string mQuestionString = string.Empty;

    protected string mCategorie = string.Empty;
    protected string mCategorieID = string.Empty;
    /// <summary>
    /// The defaults 1 and 99 only apply until ExtractData overwrites them with the interaction's
    /// own limits.
    /// </summary>
    protected int mMinimalResponsesCount = 1;
    protected int mMaximalResponsesCount = 99;

    public Undo_Interaction_Quizz(Interaction_Quizz item, eUndoAction act) : base(item, act) { }

    public override void ExtractData(Interaction i) {
        base.ExtractData(i);
        Interaction_Quizz item = i as Interaction_Quizz;

        mActionOnAllCorrect = item.mActionOnAllCorrect;
        mActionOnError = item.mActionOnError;

        mQuestionString = item.mQuestionString;

        mCategorie = item.mCategorie;
        mCategorieID = item.mCategorieID;

        mAutorizeUserAbord = item.mAutorizeUserAbord;
        mMinimalResponsesCount = item.mMinimalResponsesCount;
        mMaximalResponsesCount = item.mMaximalResponsesCount;

        // A new list is made on every extraction, so extracting again replaces the snapshot rather
        // than appending to it.
        mReponsesList = new List<Interaction_Quizz.cReponse>();

        // Reponses list
        foreach (Interaction_Quizz.cReponse reponse in item.mReponsesList) {
            mReponsesList.Add(new Interaction_Quizz.cReponse(reponse));
        }
    }

    public override void Apply(eUndoState state, UndoReccord rec) {
        base.Apply(state, rec);

        // The target is looked up by id at apply time rather than kept as a reference from
        // extraction.
        Interaction i = InteractionsManager.GetInteractionById(itemId);
        Interaction_Quizz item = i as Interaction_Quizz;

        this.ApplyData(i);
    }

    /// <summary>
    /// Any T is cast to Interaction, so an argument of another type arrives as null.
    /// </summary>
    public override void ApplyData<T>(T item) {
        ApplyOnInteraction(item as Interaction);
    }

    public override void ApplyOnInteraction(Interaction i) {
        base.ApplyOnInteraction(i);
        Interaction_Quizz item = i as Interaction_Quizz;
        item.mActionOnAllCorrect = mActionOnAllCorrect;
        item.mActionOnError = mActionOnError;

        item.mQuestionString = mQuestionString;

        item.mCategorie = mCategorie;
        item.mCategorieID = mCategorieID;

        item.mAutorizeUserAbord = mAutorizeUserAbord;
        item.mMinimalResponsesCount = mMinimalResponsesCount;
        item.mMaximalResponsesCount = mMaximalResponsesCount;

        // Clearing first makes the live list match the snapshot's count exactly, so 4 live answers
        // and a 2-answer snapshot end with 2.
        item.mReponsesList.Clear();
        // Reponses list
        foreach (Interaction_Quizz.cReponse reponse in mReponsesList) {
            // Copies of the snapshot's cReponse objects are inserted, so the snapshot stays intact.
            item.mReponsesList.Add(new Interaction_Quizz.cReponse(reponse));
        }

        // If the quiz options window object exists, only its display is refreshed; otherwise, when
        // the clip passes IsAClip, the clip is selected and the window is rebuilt and initialised.
        if (ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Quizz] != null) {
            ZoneOptions_Quizz zoQuizz = ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Quizz].GetComponent<ZoneOptions_Quizz>();
            if (zoQuizz != null) {

                zoQuizz.UpdateDisplay();
            }
        } else if (item.mClip.IsAClip()) {
            EventsManagerEditeur.OnClicClip(item.mClip);
            // This runs after OnClicClip, so the build reads whatever current window type and clip
            // item that call leaves.
            ZoneOptions.BuildWindow(ZoneOptions.mCurrentWindowType, ZoneOptions.mCurrentClipItem, true);

            ZoneOptions_Quizz zoQuizz = ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Quizz].GetComponent<ZoneOptions_Quizz>();
            zoQuizz.Init();
        }
    }

    public override void UpdateClipInteraction(Undo_Interaction uI, ClipItem clip) {
        base.UpdateClipInteraction(uI, clip);
        // The snapshot passed in as uI is written onto the clip's own interaction object.
        uI.ApplyOnInteraction(clip.mInteraction as Interaction_Quizz);
    }
}
