/*
 * Contract for an element that can be shown, refreshed, typed and given an Interaction.
 */
using UnityEngine;

public interface ScreenElement
{
    void Show(bool show);
    bool IsShow();
    void UpdateDisplay();
    eScreenElementType GetScreenElementType();
    GameObject GetGo();
    void SetInteraction(MimeVex.Interaction it);
    bool ExistInteraction();
}
