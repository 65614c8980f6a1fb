/*
 * Saves the params held in GameData.mParams to a local text file, one "id=value" pair per line,
 * and reads string values back from them. LoadParamsFile empties mParams and refills it from the
 * file, and WriteParamsFile saves the current entries in the same format. The getters look up
 * three fixed ids and return an empty string when an id is missing.
 */
using UnityEngine;
using Data;
using AldaRix;
using System.Collections.Generic;
using UnityEngine.UI;

public class Params
{
    public static string GetFTP_Login()
    {
        // A key that is present but whose value isn't a string yields null through the as cast,
        // not an empty string.
        return (Data.GameData.mParams.ContainsKey("mimevex.ftp_login")) ? (Data.GameData.mParams["mimevex.ftp_login"].value as string) : string.Empty;
    }

    public static string GetFTP_Password()
    {
        return (Data.GameData.mParams.ContainsKey("mimevex.ftp_password")) ? (Data.GameData.mParams["mimevex.ftp_password"].value as string) : string.Empty;
    }

    public static string GetFTP_Host()
    {
        return (Data.GameData.mParams.ContainsKey("mimevex.ftp_host")) ? (Data.GameData.mParams["mimevex.ftp_host"].value as string) : string.Empty;
    }

    //--------------------------------------------------------------------
    public static void LoadParamsFile()
    {
        // mParams is emptied before reading, so a missing file leaves no params, and a failure
        // part-way leaves only the pairs parsed before it.
        Data.GameData.mParams.Clear();
        try
        {
            if (System.IO.File.Exists(MimeVex.Settings.LecteurParamsPathname))
            {
                string txt = System.IO.File.ReadAllText(MimeVex.Settings.LecteurParamsPathname);
                // Empty lines, including the one after a trailing newline, are skipped by the
                // length check below.
                string[] strings = txt.Split(new char[] { '\n' });
                foreach (string s in strings)
                {
                    if (s.Length > 0)
                    {
                        string[] str = s.Split(new char[] { '=' }, 2);
                        // Any line without an '=' stops parsing, so every following line is
                        // dropped; only the first '=' separates the id from the value.
                        if (str.Length != 2)
                        {
                            Debug.LogError("Pas le bom nombre de parametres dans Params: "+ s);
                            break;
                        }

                        string pId = str[0];
                        string pValue = str[1];

                        // Dictionary.Add throws on an id repeated in the file; the catch below
                        // then shows the error dialog and keeps the entries added so far.
                        Data.GameData.mParams.Add(pId, new Param(pId, pValue));
                    }
                }
            }
            else
            {
                Debug.Log("No params file exist.");
            }
        }
        catch (System.Exception e)
        {
            // Any exception, from reading the file or from a duplicate id, opens an error dialog
            // that includes the exception text.
            DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_023") + "\nParams.LoadParamsFile " + e.ToString());
        }
    }

    //--------------------------------------------------------------------
    public static void WriteParamsFile()
    {
        try
        {
            // Creates the data folder when it is missing, before the file is written.
            if (!System.IO.Directory.Exists(MimeVex.Settings.LecteurDataPath))
            {
                System.IO.Directory.CreateDirectory(MimeVex.Settings.LecteurDataPath);
            }

            // Entries are joined in dictionary enumeration order with no trailing newline; ids a
            // and b give "a=1\nb=2".
            string s = string.Empty;
            foreach (KeyValuePair<string, Param> kdv in Data.GameData.mParams)
            {
                // Values are written as-is, so a newline in a value produces a file that
                // LoadParamsFile reads back wrongly.
                s += ((s == string.Empty) ? string.Empty : "\n") + kdv.Value.id + "=" + kdv.Value.value;
            }

            System.IO.File.WriteAllText(MimeVex.Settings.LecteurParamsPathname, s);
            Debug.Log("WriteParamsFile: " + MimeVex.Settings.LecteurParamsPathname);
        }
        catch (System.Exception)
        {
            // Unlike the load path, this error dialog leaves out the exception text.
            DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_023") + "\nParams.WriteParamsFile");
        }
    }
}
