/*
 * Loads string tables for one or more languages from Resources text files and serves lookups for
 * the current language. Init reads every file named lang, or lang_ followed by a SystemLanguage
 * name, and parses [Section] headers as language names and ID = text lines as entries. It then
 * checks that each section name is a SystemLanguage name and that each language has every ID of
 * the others. ReadLanguage restores the language saved under the PlayerPrefs key UsedLanguage, or
 * falls back to the first loaded one. SetLang switches and saves the language and makes every
 * LocalizeText refresh, and GetString and its variants initialise on demand.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class Localisation
{

    #region Event
    /// <summary>
    /// Raised by ReApplyLanguage after the UI texts are marked dirty; the sender is the current
    /// language name.
    /// </summary>
    public static event EventHandler onApplyLocalisation;

    public static void ReApplyLanguage()
    {
        LocalizeUI();

        if (onApplyLocalisation != null)
            onApplyLocalisation(mLangue, EventArgs.Empty);
    }

    public static void LocalizeUI()
    {
        // FindObjectsOfTypeAll also returns inactive components, so hidden texts refresh on their
        // next Update once active.
        LocalizeText[] texts = Resources.FindObjectsOfTypeAll<LocalizeText>();
        foreach (LocalizeText text in texts)
        {
            text.SetDirty();
        }
    }

    #endregion




    /// <summary>
    /// Maps a language name to a table of ID to text; filled by IniFileToHastable and read by every
    /// lookup.
    /// </summary>
    static Dictionary<string, Dictionary<string, string>> LangSections = new Dictionary<string, Dictionary<string, string>>();
    /// <summary>
    /// Set only once at least one section has loaded; while it is false, GetString retries Init on
    /// every call.
    /// </summary>
    public static bool initDone = false;

    public static void Init()
    {
        if (initDone)
        {
            return;
        }

        // Cleared so a retried Init starts empty; sections are added with Dictionary.Add, so a
        // section name seen twice, in one file or across files, throws.
        LangSections.Clear();

        List<string> langFieldList = new List<string>();
        langFieldList.Add("lang");

        //System languages
        foreach (SystemLanguage lang in Enum.GetValues(typeof(SystemLanguage)))
        {
            // Builds names such as lang_English; every file found is parsed into the same table,
            // so several files can contribute sections.
            langFieldList.Add("lang_" + lang);
        }


        foreach (string langField in langFieldList)
        {
            TextAsset txtFile = Resources.Load(langField, typeof(TextAsset)) as TextAsset;
            if (txtFile != null)
            {
                Debug.Log("Localisation process file: " + langField + ".txt");
                IniFileToHastable(txtFile);

            }

        }

        if (LangSections.Count == 0)
        {
            Debug.LogError("ERROR Lang file not found !!!");
            return;
        }


        // The result of checkLang only shows in the log; initDone is set even when the check
        // fails.
        checkLang();


        initDone = true;

    }

    #region IO



    /// <summary>
    /// Stops at the first problem. Example: if English has the ID title and French lacks it, the
    /// error names title, English and French, and false is returned.
    /// </summary>
    public static bool checkLang()
    {
        if (LangSections == null)
            return false;

        foreach (var pair in LangSections)
        {
            Debug.Log("Found Language: " + pair.Key);

            // Enum.IsDefined with a string matches enum names exactly and case-sensitively, so
            // sections must be named like English, not english.
            if (!IsASystemLanguage("" + pair.Key))
            {
                Debug.LogError(pair.Key + " n'est pas une langue reconnue par le systeme");
                return false;
            }

            Dictionary<string, string> currentLangSection = pair.Value;

            // each lang we need same id than each lang
            foreach (var pair2 in LangSections)
            {
                Dictionary<string, string> langToCheckSection = pair2.Value;

                if (pair.Key != pair2.Key)
                foreach (var pairInlang in currentLangSection)
                {
                    if (!langToCheckSection.ContainsKey(pairInlang.Key))
                    {
                        Debug.LogError("Check Lang Error - ID \"" + pairInlang.Key + "\" in lang \"" + pair.Key + "\" is not found in lang \"" + pair2.Key + "\"");
                        return false;
                    }
                }
            }
        }

        return true;
    }

    public static bool IsASystemLanguage(string lang)
    {
        return Enum.IsDefined(typeof(SystemLanguage), lang);
    }

    public static string GetLocalizedResourceFolder(string path, string language)
    {

        return "language\\" + path;
    }

    #endregion



    static string mLangue;

    public static string GetLangue()
    {
        return mLangue;
    }

    /// <summary>
    /// Position in the dictionary's enumeration, the same order GetLangList returns; an unknown or
    /// unset language also gives 0.
    /// </summary>
    public static int GetLangueIndex()
    {
        int i = 0;
        foreach (var lang in LangSections)
        {
            if (mLangue == lang.Key)
                return i;

            i++;
        }

        return 0;
    }

    /// <summary>
    /// An unknown name is logged and changes nothing; otherwise the choice is saved under
    /// UsedLanguage and applied to the UI at once.
    /// </summary>
    public static void SetLang(string lang)
    {
        if (LangSections == null)
            return;

        if (!LangSections.ContainsKey(lang))
        {
            Debug.LogError("Lang Error. Lang: \"" + lang + "\" inconue !!! Verifier le fichier de langue.");
            return;
        }


        mLangue = lang;
        PlayerPrefs.SetString("UsedLanguage", mLangue);
        ReApplyLanguage();

    }

    /// <summary>
    /// Only sets mLangue; unlike SetLang it neither marks texts dirty nor raises
    /// onApplyLocalisation.
    /// </summary>
    public static void ReadLanguage()
    {
        Init();

        mLangue = string.Empty;

        if (PlayerPrefs.HasKey("UsedLanguage"))
        {
            mLangue = PlayerPrefs.GetString("UsedLanguage", string.Empty);
        }

        // Falls back to the first language in enumeration order, or to an empty string when
        // nothing loaded.
        if (!LangExist(mLangue))
        {
            List<string> list = GetLangList();
            mLangue = (list.Count > 0) ? list[0] : string.Empty;
        }

        if (mLangue == string.Empty)
        {
            Debug.LogError("Aucun language n'a pu etre selectionné !!");
        }
    }

    public static bool LangExist(string language)
    {
        if (LangSections == null)
            return false;

        return LangSections.ContainsKey(language);

    }

    public static List<string> GetLangList()
    {
        List<string> res = new List<string>();


        if (LangSections == null)
            return res;

        foreach (var pair in LangSections)
        {
            res.Add(pair.Key);
        }

        return res;
    }

    public static bool ExistString(string language, string sentenceID)
    {

        if (LangSections == null)
            return false;


        if (!LangSections.ContainsKey(language))
            return false;

        Dictionary<string, string> currentLangSection = LangSections[language];

        if (!currentLangSection.ContainsKey(sentenceID))
            return false;

        return true;
    }

    public static bool ExistString(string sentenceID)
    {
        return ExistString(mLangue, sentenceID);
    }

    /// <summary>
    /// Checks existence first, so a missing ID returns the ID itself without the error log
    /// GetString would write.
    /// </summary>
    public static string GetStringOrId(string sentenceID)
    {
        if (!ExistString(sentenceID))
            return sentenceID;

        return GetString(mLangue, sentenceID);
    }

    public static string GetStringOrEmpty(string sentenceID)
    {
        if (!ExistString(sentenceID))
            return string.Empty;

        return GetString(mLangue, sentenceID);
    }

    /// <summary>
    /// debugMode is always taken from MimeVex.Settings.mLocalisationDebugMode, whatever the caller
    /// passes.
    /// </summary>
    public static string GetString(string sentenceID, bool debugMode = false)
    {
        debugMode = MimeVex.Settings.mLocalisationDebugMode;
        return GetString(mLangue, sentenceID, debugMode);
    }


    /// <summary>
    /// Checks in order: initialisation, debug masking, language, then ID. Each failure returns a
    /// marker string (Error Init, ######, Error, or ## followed by the ID) instead of throwing.
    /// </summary>
    public static string GetString(string language, string sentenceID, bool debugMode = false)
    {
        if (!initDone)
        {
            Init();
        }

        if (!initDone)
        {
            return "Error Init";
        }

        if (debugMode)
        {
            return "######";
        }

        if (LangSections == null)
            return "Error";

        if (language == null || !LangSections.ContainsKey(language))
        {
            Debug.LogError("language Error. Lang: \"" + language + "\" inconue !!! Verifier le fichier de langue.");
            return "Error";
        }
        Dictionary<string, string> currentLangSection = LangSections[language];



        if (!currentLangSection.ContainsKey(sentenceID))
        {
            Debug.LogError("Lang Error. ID: \"" + sentenceID + "\" introuvable dans la langue \"" + language + "\"");
            return "## " + sentenceID;
        }
        string str = currentLangSection[sentenceID];
        // Parsing trims spaces at both ends of each value, so '$' lets a value keep them: $Score$
        // becomes " Score ". Every '$' turns into a space, so none survives.
        str = str.Replace("$", " ");
        return str;
    }

    /// <summary>
    /// Splits on '\n' only; with CRLF text the '\r' stays on each line, and because removeSpace
    /// trims only spaces it remains at the end of values.
    /// </summary>
    public static void IniFileToHastable(TextAsset txtFile)
    {
        char[] sepChar = { '\n' };
        string[] strList = txtFile.text.Split(sepChar);



        Dictionary<string, string> currentLangSection = null;

        for (int i = 0; i < strList.Length; i++)
        {

            string line = strList[i];


            if (isCommentLine(line))
            {
                continue;
            }

            // A header starts a new table that receives the following lines until the next header.
            if (isNewSection(line))
            {
                string newSection = getNewSection(line);
                currentLangSection = new Dictionary<string, string>();
                LangSections.Add(newSection, currentLangSection);
            }
            else
            {

                // Lines with no '=' or with more than one are skipped, so a value containing '='
                // is dropped.
                string[] pair = line.Split('=');
                if (pair.Length == 2)
                {
                    string ID = removeSpace(pair[0]);
                    string msg = removeSpace(pair[1]);


                    // Pairs before the first header are ignored; for a duplicate ID the first
                    // value is kept and the later one is logged.
                    if (currentLangSection != null)
                    {
                        if (currentLangSection.ContainsKey(ID))
                        {
                            Debug.LogError("Localisation: cette key existe deja: " + ID);
                        }
                        else
                        {
                            // Turns the two characters backslash and n, as written in the file,
                            // into a real line break.
                            msg = msg.Replace(@"\n", "\n");

                            currentLangSection.Add(ID, msg);

                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// A line counts as a comment only if it starts with // after leading and trailing spaces are
    /// trimmed.
    /// </summary>
    static bool isCommentLine(string line)
    {
        line = removeSpace(line);

        if (line.Length < 2)
            return false;

        if (line.Substring(0, 2) == "//")
            return true;
        return false;
    }


    /// <summary>
    /// Needs '[' as the very first character, with no leading spaces, and a ']' at index 3 or
    /// later, so names have at least two characters: [EN] passes, [A] does not.
    /// </summary>
    static bool isNewSection(string line)
    {
        if (line.Length <= 3)
            return false;

        if (line[0] == '[')
        {
            for (int c = 1; c < line.Length; c++)
            {
                if (c > 2 && line[c] == ']')
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the text between '[' and the first ']'; without a ']' it returns an empty string.
    /// </summary>
    static string getNewSection(string line)
    {
        string res = string.Empty;

        for (int c = 1; c < line.Length; c++)
        {
            if (line[c] == ']')
            {
                return res;
            }
            res += line[c];
        }
        return string.Empty;
    }

    /// <summary>
    /// Trims only ' ' characters from both ends, not tabs. Example: "  ab c " gives "ab c", while
    /// an empty or all-space string comes back unchanged. The second pass builds the kept
    /// characters in reverse, and the final loop restores their order.
    /// </summary>
    static string removeSpace(string str)
    {

        string s1 = string.Empty;
        string s2 = string.Empty;
        string s3 = string.Empty;

        bool hadChar = false;

        // ligne vide
        for (int i = 0; i < str.Length; i++)
        {

            if (str[i] != ' ')
            {
                s1 += str[i];
                hadChar = true;
            }
            else if (hadChar == true)
            {
                s1 += str[i];
            }
        }

        if (hadChar == false)
        {
            s1 = str;
        }

        // ligne vide pleine d'espace
        hadChar = false;
        for (int i = s1.Length - 1; i >= 0; i--)
        {
            if (s1[i] != ' ')
            {
                s2 += s1[i];
                hadChar = true;
            }
            else if (hadChar == true)
            {
                s2 += s1[i];
            }
        }

        if (hadChar == false)
        {
            s3 = s1;
        }
        else
        {
            // on remet dans le sens
            s3 = string.Empty;
            for (int i = s2.Length - 1; i >= 0; i--)
            {
                s3 += s2[i];
            }
        }

        return s3;

    }
}
