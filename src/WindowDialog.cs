/*
 * Turns a small set of named editor dialogs into calls on DialogBox. Open first maps each dialog
 * kind to a base layout: plain message, OK/Cancel, or text field with OK/Cancel. It then picks the
 * localized title and message keys and, for field dialogs, a pre-filled value taken from the first
 * extra argument. A final switch forwards layout, info type, the caller's callback and the strings
 * to DialogBox.Open. OpenMessage and OpenMessageInformation are shortcuts for a single-button
 * message whose callback ignores the response.
 */
using UnityEngine;
using System;

public class WindowDialog
{
    /// <summary>
    /// These are the layouts Open can forward. Each case of its last switch calls the DialogBox
    /// type of the same name, except SelectPng and BigMessage, which open nothing.
    /// </summary>
    public enum eBaseType : int
    {
        Message,
        MessageOkCancel,
        MessageFieldOkCancel,
        MessageDropdownOkCancel,
        MessageProgressOkCancel,
        SelectPng,
        BigMessage
    };

    /// <summary>
    /// These are the dialog kinds callers ask for; each one fixes its layout, info type and
    /// localization keys in Open.
    /// </summary>
    public enum eType : int
    {
        NomDeSequence,
        NomDeCategorie,
        EcraserFichier,
        EcraserExport,
        EcraserProjet,
        VoulezVousSauvegarderSequenceEnCours,
        LaSequenceDoitEtreSauvegardee,
        DeleteContent,
        Rename
    };

    /// <summary>
    /// idDesc is a localization key, not display text.
    /// </summary>
    public static void OpenMessageInformation(string idDesc = "", Action cbOk = null)
    {
        OpenMessage(DialogBox.eInfoType.Information, "Dialog_INFO", idDesc, cbOk);
    }

    public static void OpenMessage(DialogBox.eInfoType infoType, string idTitre = "", string idDesc = "", Action cbOk = null)
    {
        DialogBox.eType t = DialogBox.eType.Message;
        // Both arguments are looked up as keys through GetStringOrEmpty, and the array goes to
        // DialogBox as its display parameters.
        object[] o = new object[] { Localisation.GetStringOrEmpty(idTitre), Localisation.GetStringOrEmpty(idDesc) };
        // The wrapper discards the response and parameters, so cbOk, when given, runs for any
        // response DialogBox reports.
        DialogBox.Open(t, infoType, delegate (DialogBox.eResponse r, object[] obj)
        {
            if (cbOk != null)
            {
                cbOk();
            }
        }
        , o);
    }

    public static void Open(eType type, Action<DialogBox.eResponse, object[]> callback, params object[] parametres)
    {
        // This immediately invoked lambda picks the layout. Every named eType value is listed, so
        // the Message fallback only catches integers cast to eType. Example: Rename gives
        // MessageFieldOkCancel, and DeleteContent gives MessageOkCancel.
        eBaseType t = (new Func<eBaseType>(delegate ()
        {
            switch (type)
            {
                case eType.EcraserFichier:
                case eType.EcraserExport:
                case eType.EcraserProjet:
                case eType.DeleteContent:
                case eType.VoulezVousSauvegarderSequenceEnCours:
                    return eBaseType.MessageOkCancel;
                case eType.LaSequenceDoitEtreSauvegardee:
                    return eBaseType.Message;
                case eType.NomDeSequence:
                case eType.NomDeCategorie:
                case eType.Rename:
                    return eBaseType.MessageFieldOkCancel;
            }
            return eBaseType.Message;
        }))();

        // s3 stays empty except for field dialogs, where it becomes the text field's starting
        // value.
        string s1 = string.Empty;
        string s2 = string.Empty;
        string s3 = string.Empty;
        DialogBox.eInfoType i = DialogBox.eInfoType.Information;
        switch (type)
        {
            case eType.EcraserFichier:
                i = DialogBox.eInfoType.Information;
                s1 = Localisation.GetString("Dialog_ECRASE_FICHIER", false);
                s2 = Localisation.GetString("Dialog_ECRASE_FICHIER_msg", false);
                break;
            case eType.EcraserExport:
                i = DialogBox.eInfoType.Information;
                s1 = Localisation.GetString("Dialog_ECRASE_EXPORT", false);
                s2 = Localisation.GetString("Dialog_ECRASE_EXPORT_msg", false);
                break;
            case eType.EcraserProjet:
                i = DialogBox.eInfoType.Information;
                s1 = Localisation.GetString("Dialog_ECRASE_PROJET", false);
                s2 = Localisation.GetString("Dialog_ECRASE_PROJET_msg", false);
                break;
            case eType.DeleteContent:
                // DeleteContent is the only kind shown with the Warning type; all others use
                // Information.
                i = DialogBox.eInfoType.Warning;
                s1 = Localisation.GetString("Dialog_DELETE", false);
                s2 = Localisation.GetString("Dialog_DELETE_msg", false);
                break;
            case eType.VoulezVousSauvegarderSequenceEnCours:
                i = DialogBox.eInfoType.Information;
                s1 = Localisation.GetString("Dialog_NOUVELLE_SEQUENCE", false);
                s2 = Localisation.GetString("Dialog_NOUVELLE_SEQUENCE_msg", false);
                break;
            case eType.LaSequenceDoitEtreSauvegardee:
                i = DialogBox.eInfoType.Information;
                s1 = Localisation.GetString("Dialog_EXPORT", false);
                s2 = Localisation.GetString("Dialog_EXPORT_msg", false);
                break;
            case eType.NomDeSequence:
                i = DialogBox.eInfoType.Information;
                s1 = Localisation.GetString("Dialog_NOM_SEQUENCE", false);
                s2 = Localisation.GetString("Dialog_NOM_SEQUENCE_msg", false);
                // parametres[0] must be a string or null, since any other type makes the cast
                // throw. Example: Open(eType.Rename, cb, "MyScene") sets s3 to "MyScene" before
                // the lookup below.
                s3 = parametres != null && parametres.Length >= 1 ? (string)(parametres[0]) : string.Empty;
                s3 = Localisation.GetStringOrId(s3);
                break;
            case eType.NomDeCategorie:
                i = DialogBox.eInfoType.Information;
                s1 = Localisation.GetString("Dialog_NOM_CATEGORIE", false);
                s2 = Localisation.GetString("Dialog_NOM_CATEGORIE_msg", false);
                s3 = parametres != null && parametres.Length >= 1 ? (string)(parametres[0]) : string.Empty;
                s3 = Localisation.GetStringOrId(s3);
                break;
            case eType.Rename:
                i = DialogBox.eInfoType.Information;
                s1 = Localisation.GetString("Dialog_RENAME", false);
                s2 = Localisation.GetString("Dialog_RENAME_msg", false);
                s3 = parametres != null && parametres.Length >= 1 ? (string)(parametres[0]) : string.Empty;
                s3 = Localisation.GetStringOrId(s3);
                break;
            default:
                // Only integers cast to eType reach this branch. The dialog still opens as a plain
                // message with empty title and text.
                Debug.LogError("NON Gere !!!!");
                break;
        }

        switch (t)
        {
            case eBaseType.MessageOkCancel:
                DialogBox.Open(DialogBox.eType.MessageOkCancel, i, callback, s1, s2);
                break;
            case eBaseType.Message:
                DialogBox.Open(DialogBox.eType.Message, i, callback, s1, s2);
                break;
            case eBaseType.MessageFieldOkCancel:
                // Only the field layout receives s3, as a third string parameter.
                DialogBox.Open(DialogBox.eType.MessageFieldOkCancel, i, callback, s1, s2, s3);
                break;
            case eBaseType.MessageDropdownOkCancel:
                DialogBox.Open(DialogBox.eType.MessageDropdownOkCancel, i, callback, s1, s2);
                break;
            case eBaseType.MessageProgressOkCancel:
                DialogBox.Open(DialogBox.eType.MessageProgressOkCancel, i, callback, s1, s2);
                break;
            // The layout mapping above never selects these two.
            case eBaseType.SelectPng:
                break;
            case eBaseType.BigMessage:
                break;
            default:
                break;
        }

    }

}
