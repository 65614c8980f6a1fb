/*
 * Drives a login panel found by path under the scene's Canvas, wrapping it in a WindowBase that
 * all the static methods share. Init looks up the two buttons and the two input fields and wires
 * their click handlers. Every public entry point calls Init lazily while mRoot is still null, so
 * any of them can be the first call. Open refills the fields from PlayerPrefs. The enter button
 * writes the fields back, then hands them to SessionManager.Login, whose callback closes the panel
 * only on success.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DaldeVio
{
    public class WindowLoginEditeur_OLD
    {
        /// <summary>
        /// Both fields are static, so one panel serves every caller, and a null mRoot doubles as
        /// the "not yet initialised" flag.
        /// </summary>
        static private WindowBase mBase;
        static private GameObject mRoot;
        //--------------------------------------------
        static private InputField mField_Username;
        static private InputField mField_Password;
        static private GameObject ButtonEnter;
        static private GameObject ButtonCancel;

        //--------------------------------------------
        // system
        //--------------------------------------------

        public static void Init()
        {
            mRoot = GameObject.Find("Canvas").transform.Find("Windows/WindowLoginEditeur").gameObject;
            mBase = new WindowBase(mRoot);

            ButtonEnter = mBase.mRoot.transform.Find("Image/ButtonEnter").gameObject;
            ButtonCancel = mBase.mRoot.transform.Find("Image/ButtonAnnuler").gameObject;

            mField_Username = mBase.mRoot.transform.Find("Image/InputFieldUsername").GetComponent<InputField>();
            mField_Password = mBase.mRoot.transform.Find("Image/InputFieldPassword").GetComponent<InputField>();

            // Init must run only once, because each call adds another listener to the same
            // buttons; the mRoot null checks below keep it to a single run.
            ButtonCancel.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                Close();
            });

            ButtonEnter.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                // The values are stored before the login result is known, so the next Open shows
                // them again even after a failed attempt.
                PlayerPrefs.SetString("LoginEditeur", mField_Username.text);
                PlayerPrefs.SetString("PasswordEditeur", mField_Password.text);
                SessionManager.Login(mField_Username.text, mField_Password.text,
                    delegate (bool res, UserDesc ud)
                    {
                        if (res == true)
                        {
                            Close();
                        }
                        else
                        {

                        }
                    });
            });
        }

        public static void Reset()
        {
        }

        //--------------------------------------------
        static public bool IsOpen()
        {
            if (mRoot == null)
            {
                Init();
            }
            return mBase.IsOpen();
        }
        static public void Open(System.Action cb = null)
        {
            if (mRoot == null)
            {
                Init();
            }
            mField_Username.text = PlayerPrefs.GetString("LoginEditeur");
            mField_Password.text = PlayerPrefs.GetString("PasswordEditeur");
            mBase.Open(delegate () { }, 0.3f);
        }
        static public void Close(System.Action cb = null)
        {
            if (mRoot == null)
            {
                Init();
            }
            mBase.Close(cb, 0.3f);
        }
        static public void Show(bool show)
        {
            if (mRoot == null)
            {
                Init();
            }
            mBase.Show(show);
        }

    }

}
