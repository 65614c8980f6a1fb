/*
 * Undo record for a pause interaction that keeps its click-to-play flag. Apply finds the
 * interaction by id and passes it to ApplyOnInteraction, which restores the flag and then
 * refreshes the pause options panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DaldeVio.nsVideoLine;
using DaldeVio;
using MimeVex;

public class Undo_Interaction_Pause : Undo_Interaction
{
    protected bool mClicToPlay;
    public Undo_Interaction_Pause(MimeVex.Interaction_Pause item, eUndoAction act) : base(item, act)
    {
    }
    public override void ExtractData(MimeVex.Interaction i)
    {
        base.ExtractData(i);

        MimeVex.Interaction_Pause item = (MimeVex.Interaction_Pause)i;
        mClicToPlay = item.mClicToPlay;
    }
    public override void Apply(eUndoState state, UndoReccord rec)
    {
        base.Apply(state, rec);

        Interaction it = InteractionsManager.GetInteractionById(itemId);
        MimeVex.Interaction_Pause item = (MimeVex.Interaction_Pause)it;

        ApplyOnInteraction(it);
    }
    public override void ApplyOnInteraction(MimeVex.Interaction i)
    {
        base.ApplyOnInteraction(i);

        MimeVex.Interaction_Pause item = (MimeVex.Interaction_Pause)i;
        item.mClicToPlay = mClicToPlay;

        // If the pause panel already exists it is just redrawn; otherwise, for a clip, the clip is
        // selected, the current options window is rebuilt with its clip item, and the new pause
        // panel is initialised.
        if (ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Pause] != null)
        {
            ZoneOptions_Pause pause = ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Pause].GetComponent<ZoneOptions_Pause>();
            if (pause != null)
            {
                pause.UpdateDisplay();
            }
        }
        else
        {
            // besoin d'actualiser la fenetre d'option de pause si on rejoue le video
            if (item.mClip.IsAClip())
            {
                EventsManagerEditeur.OnClicClip(item.mClip);
                ZoneOptions.BuildWindow(ZoneOptions.mCurrentWindowType, ZoneOptions.mCurrentClipItem, true);
                // Relies on BuildWindow having created the pause panel entry.
                ZoneOptions_Pause pause = ZoneOptions.mLineGameobject[ZoneOptions.eWindowType.Pause].GetComponent<ZoneOptions_Pause>();
                pause.Init();
            }
        }
    }
    public override void UpdateClipInteraction(Undo_Interaction uI, ClipItem clip)
    {
        base.UpdateClipInteraction(uI, clip);
        // Writes the state held by uI, not this record, onto the clip's interaction; the cast
        // throws if that interaction is not a pause.
        uI.ApplyOnInteraction((MimeVex.Interaction_Pause)clip.mInteraction);
    }
}
