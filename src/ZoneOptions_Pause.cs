/*
 * Shows a pause interaction's click-to-play option as one toggle bound to
 * Interaction_Pause.mClicToPlay. Init runs on the first Update: it loads the toggle from the clip,
 * attaches an undo-recorded listener and hides the row for ponctual items. UpdateDisplay re-reads
 * the model later.
 */
using DaldeVio.nsVideoLine;
using MimeVex;
using UnityEngine.UI;
using UnityEngine;

public class ZoneOptions_Pause : ZoneOptions_base
{

    GameObject Checkbox_ClicToPlay;

    void Start()
    {

    }

    bool initDone = false;
    public void Init()
    {

        Checkbox_ClicToPlay = transform.Find("line_clicToPlay/Toggle").gameObject;

        UpdateLocalisationsInUI();

        // The cast requires the clip's interaction to be an Interaction_Pause; with no interaction
        // the toggle starts off.
        Checkbox_ClicToPlay.GetComponent<Toggle>().isOn = mClipItem.mInteraction != null ? ((MimeVex.Interaction_Pause)mClipItem.mInteraction).mClicToPlay : false;

        Checkbox_ClicToPlay.GetComponent<Toggle>().onValueChanged.AddListener((val) =>
        {
            UndoManager.RecStartState<Interaction>((MimeVex.Interaction_Pause)mClipItem.mInteraction, eUndoAction.InteractionState);
            ((MimeVex.Interaction_Pause)mClipItem.mInteraction).mClicToPlay = val;
            UndoManager.RecEndState<Interaction>((MimeVex.Interaction_Pause)mClipItem.mInteraction, eUndoAction.InteractionState);
        });
        // The row is hidden for ponctual items. Forcing the toggle off after the listener is
        // attached also writes false to mClicToPlay when it was on.
        if (mClipItem.IsPonctualItem())
        {
            Checkbox_ClicToPlay.GetComponent<Toggle>().isOn = false;            
            Checkbox_ClicToPlay.transform.parent.gameObject.SetActive(false);
        }

        initDone = true;
    }
    void Update()
    {
        if (!initDone)
        {
            Init();
            UpdateLocalisationsInUI();
        }
    }

    public void UpdateDisplay()
    {
        Checkbox_ClicToPlay.GetComponent<Toggle>().isOn = mClipItem.mInteraction != null ? ((MimeVex.Interaction_Pause)mClipItem.mInteraction).mClicToPlay : false;
    }

    //LOCALS
    public override void UpdateLocalisationsInUI()
    {
        if (!initDone)
            return;
    }
}
