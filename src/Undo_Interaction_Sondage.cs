/*
 * Captures a poll interaction's question, category, abort flag, answer-count limits and answers,
 * so an undo step can put them back. ExtractData copies these from the live poll, making a new
 * answer object for each entry. Apply looks the poll up by itemId and passes it through ApplyData
 * to ApplyOnInteraction. ApplyOnInteraction writes the values back, rebuilds the answer list from
 * copies and updates the poll options window.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Security.Cryptography;
using JsonFx.Json;
using DaldeVio;
using DaldeVio.nsVideoLine;
using MimeVex;

public class Undo_Interaction_Sondage : Undo_Interaction {

    protected bool mAutorizeUserAbord = false;
    /// <summary>
    /// Null until ExtractData fills it with independent answer objects taken from the poll.
    /// </summary>
    protected List<Interaction_Sondage.cReponse> mReponsesList = null;

    protected string mQuestionString = string.Empty;

    protected string mCategorie = string.Empty;
    protected string mCategorieID = string.Empty;
    /// <summary>
    /// These limits are placeholders until ExtractData copies the poll's own values.
    /// </summary>
    protected int mMinimalResponsesCount = 1;
    protected int mMaximalResponsesCount = 99;

    public Undo_Interaction_Sondage(Interaction_Sondage item, eUndoAction act) : base(item, act) { }

    public override void ExtractData(Interaction i) {
        base.ExtractData(i);
        Interaction_Sondage item = i as Interaction_Sondage;

        mQuestionString = item.mQuestionString;

        mCategorie = item.mCategorie;
        mCategorieID = item.mCategorieID;

        mAutorizeUserAbord = item.mAutorizeUserAbord;
        mMinimalResponsesCount = item.mMinimalResponsesCount;
        mMaximalResponsesCount = item.mMaximalResponsesCount;

        // Starting a new list means a second extraction does not keep answers from the first.
        mReponsesList = new List<Interaction_Sondage.cReponse>();

        // Reponses list
        foreach (Interaction_Sondage.cReponse reponse in item.mReponsesList) {
            mReponsesList.Add(new Interaction_Sondage.cReponse(reponse));
        }
    }

    public override void Apply(eUndoState state, UndoReccord rec) {
        base.Apply(state, rec);

        // The poll is resolved from itemId each time Apply runs.
        Interaction i = InteractionsManager.GetInteractionById(itemId);
        Interaction_Sondage item = i as Interaction_Sondage;

        this.ApplyData(i);
    }

    public override void ApplyData<T>(T item) {
        ApplyOnInteraction(item as Interaction);
    }

    public override void ApplyOnInteraction(Interaction i) {
        base.ApplyOnInteraction(i);
        Interaction_Sondage item = i as Interaction_Sondage;

        item.mQuestionString = mQuestionString;

        item.mCategorie = mCategorie;
        item.mCategorieID = mCategorieID;

        item.mAutorizeUserAbord = mAutorizeUserAbord;
        item.mMinimalResponsesCount = mMinimalResponsesCount;
        item.mMaximalResponsesCount = mMaximalResponsesCount;

        // After clearing, the poll holds exactly as many answers as the snapshot, each a new
        // object, so the snapshot can be applied again unchanged.
        item.mReponsesList.Clear();
        // Reponses list
        foreach (Interaction_Sondage.cReponse reponse in mReponsesList) {
            // Copies of the snapshot's cReponse objects are inserted, so the snapshot stays intact.
            item.mReponsesList.Add(new Interaction_Sondage.cReponse(reponse));
        }

        // An existing poll options window is only refreshed; without one, a clip that passes
        // IsAClip is selected and the window is built and then initialised.
        if (ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Sondage] != null) {
            ZoneOptions_Sondage zoSondage = ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Sondage].GetComponent<ZoneOptions_Sondage>();
            if (zoSondage != null) {

                zoSondage.UpdateDisplay();
            }
        } else if (item.mClip.IsAClip()) {
            EventsManagerEditeur.OnClicClip(item.mClip);
            ZoneOptions.BuildWindow(ZoneOptions.mCurrentWindowType, ZoneOptions.mCurrentClipItem, true);

            ZoneOptions_Sondage zoSondage = ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Sondage].GetComponent<ZoneOptions_Sondage>();
            zoSondage.Init();
        }
    }

    public override void UpdateClipInteraction(Undo_Interaction uI, ClipItem clip) {
        base.UpdateClipInteraction(uI, clip);
        // Applies the snapshot uI to the interaction attached to the given clip.
        uI.ApplyOnInteraction(clip.mInteraction as Interaction_Sondage);
    }
}
