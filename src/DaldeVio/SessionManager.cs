/*
 * Keeps the editor's login session and server content lists in static state, and passes each
 * server reply back through an optional callback. Login stores the token and user, then loads the
 * content list and the chutier list one after the other before raising onLogin; the later calls
 * reuse mToken from that login. Each network method first checks network availability, wraps its
 * request in StartSablier and StopSablier, and opens a localised error DialogBox on failure. The
 * Build and FindIndex helpers read mContenusList in stored order, so the indexes they return line
 * up with the dropdown options built from it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

namespace DaldeVio
{
	public class SessionManager
	{
		/// <summary>
		/// GetContenus replaces this whole list; it is private, so other code reaches it only
		/// through the Build and FindIndex helpers.
		/// </summary>
		static private List<Webservice.ContenuEditeur>			mContenusList				= new List<Webservice.ContenuEditeur>();
		/// <summary>
		/// Holds the chutier items from the last successful GetContenusChutier; it is public, and
		/// Destroy is called on each item before the list is refilled.
		/// </summary>
		static public List<Webservice.ContenuChutierEditeur>	mContenusChutierList		= new List<Webservice.ContenuChutierEditeur>();

		/// <summary>
		/// Raised only after a successful login and after the two list loads that follow it have
		/// both called back, whatever their results.
		/// </summary>
		static public event EventHandler onLogin;

		/// <summary>
		/// Raised only when the server confirms the logout; the local session is cleared either
		/// way.
		/// </summary>
		static public event EventHandler onLogout;

		/// <summary>
		/// Holds the token from the last successful login; Logout sets it to an empty string rather
		/// than null.
		/// </summary>
		static string							mToken							= null;
		static UserDesc							mUserConnected					= null;


		/// <summary>
		/// Clears the user but leaves mToken as it is; GetToken still returns null afterwards
		/// because it checks the user first.
		/// </summary>
		static public void Init()
		{
			mUserConnected = null;
		}

		static public void Login(string username, string password, Action<bool, UserDesc> cb)
		{
			// Without network, cb gets false and null at once and no request is sent.
			if(!MimeVex.MainLogicBase.NetworkAvailable())
			{
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_MSG_013"));

				if(cb != null)
					cb(false, null);
				return;
			}

			Sablier.StartSablier(GameObject.Find("Canvas").GetComponent<UnityEngine.Canvas>(), "Login");

			// cb is called on the server reply, not before; on success it runs before the content
			// lists are reloaded, so the lists may still be stale inside cb.
			Webservice.LoginEditeur(username, password, (bool _res, string _prenom_nom, string _role, string _token) =>
			{
				Sablier.StopSablier();
				if(_res)
				{
					mToken = _token;
					// Expects first and last name separated by ';': 'Ana;Roy' gives prenom 'Ana'
					// and nom 'Roy'.
					string[] _split = _prenom_nom.Split(';');

					string _prenom			= _split[0];
					string _nom				= _split[1];
					string[] _libraries		= null;

					// The password is kept in the UserDesc and the library list is left null.
					mUserConnected = new UserDesc(_prenom, _nom, username, null, password, _role, _libraries);

					if(cb != null)
						cb(true, mUserConnected);

					// Tints the login button green for the connected state; the failure branch and
					// Logout set it back to white.
					GameObject.Find("Canvas").transform.Find("BareTop/bt_login").GetComponent<Image>().color		= new Color32(128, 255, 111, 255);

					// The two loads run in sequence and their results are ignored, so onLogin
					// fires even if either one fails.
					GetContenus((bool res2) =>
					{
						GetContenusChutier((bool res3) =>
						{
							if(onLogin != null)
								onLogin(null, EventArgs.Empty);
						});
					});
				}
				else
				{
					DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_012"));

					if(cb != null)
						cb(false, null);

					// reset skin login
					GameObject.Find("Canvas").transform.Find("BareTop/bt_login").GetComponent<Image>().color		= Color.white;
				}
			});
		}

		static public void Logout(Action<bool> cb)
		{
			// Without network the session is kept and cb gets false.
			if(!MimeVex.MainLogicBase.NetworkAvailable())
			{
				if(cb != null)
					cb(false);
				return;
			}
			// When nobody is logged in, this returns without calling cb.
			if(!IsUserConnected())
				return;

			Sablier.StartSablier(GameObject.Find("Canvas").GetComponent<UnityEngine.Canvas>(), "Logout");

			Webservice.LogoutEditeur(GetToken(), (bool _res, string _err) =>
			{
				Sablier.StopSablier();

				GameObject.Find("Canvas").transform.Find("BareTop/bt_login").GetComponent<Image>().color						= Color.white;

				// The session is cleared before _res is checked, so a failed server logout still
				// leaves the client logged out.
				mToken					= string.Empty;
				mUserConnected			= null;

				if(_res)
				{
					if(onLogout != null)
						onLogout(null, EventArgs.Empty);

					if(cb != null)
						cb(true);
				}	
				else
				{
					if(cb != null)
						cb(false);
				}
			});
		}

		/// <summary>
		/// Reloads the chutier list with the token stored at login; the old items are replaced only
		/// on success, so a failure keeps the previous list.
		/// </summary>
		static public void GetContenusChutier(Action<bool> cb)
		{
			if(!MimeVex.MainLogicBase.NetworkAvailable())
			{
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_MSG_013"));

				if(cb != null)
					cb(false);
				return;
			}

			Sablier.StartSablier(GameObject.Find("Canvas").GetComponent<UnityEngine.Canvas>(), "Chutier");

			Webservice.GetContenusChutierEditeur(mToken, (bool _res, List<Webservice.ContenuChutierEditeur> list, string error) =>
			{
				Sablier.StopSablier();
				if(_res)
				{
					// Each old item gets Destroy before the clear; each new item is added and then
					// starts its own thumbnail download, which finishes later.
					foreach(Webservice.ContenuChutierEditeur ce in mContenusChutierList)
					{
						ce.Destroy();
					}

					mContenusChutierList.Clear();

					foreach(Webservice.ContenuChutierEditeur ce in list)
					{
						mContenusChutierList.Add(ce);

						DownloadThumb(ce);
					}

					if(cb != null)
						cb(true);
				}
				else
				{
					DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_024") + "\nGetContenusChutier\n" + error);

					if(cb != null)
						cb(false);
				}	
			});
		}

		/// <summary>
		/// Fetches the item's thumb path from the host server and swaps in a new texture only on a
		/// completed request; any other result leaves the current texture and the callback
		/// untouched.
		/// </summary>
		static public void DownloadThumb(Webservice.ContenuChutierEditeur c)
		{
			// download thumb
			RequestManagerUNet.DownloadFile("http://" + MimeVex.Settings.HostServer + "/" + c.thumb, (RequestManagerUNet.eRequestResult res, byte[] data, string error) =>
			{
				if(res == RequestManagerUNet.eRequestResult.Complete)
				{
					// The previous texture is destroyed first, so repeated downloads for the same
					// item don't leave it behind.
					if(c.tex != null)
						GameObject.Destroy(c.tex);

					// LoadImage resizes the texture to the decoded image, so 128 by 128 is only
					// the starting size.
					c.tex	= new Texture2D(128, 128);
					c.tex.LoadImage(data);
					
					// Notifies whoever set the callback that the new texture is in place.
					if(c.callbackOnThumbBecomeReady != null)
						c.callbackOnThumbBecomeReady();
				}
			}, (RequestManagerUNet.cRequest r) =>
			{
			});
		}

		/// <summary>
		/// Creates a content titled titre with "French" as its language string, then reloads the
		/// content list so the new entry can be found by id; cb gets -1 when creation fails, and
		/// the real id with false when only the reload fails.
		/// </summary>
		static public void CreateContenus(string titre, Action<bool, int> cb)
		{
			if(!MimeVex.MainLogicBase.NetworkAvailable())
			{
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_MSG_013"));

				if(cb != null)
					cb(false, -1);
				return;
			}

			Sablier.StartSablier(GameObject.Find("Canvas").GetComponent<UnityEngine.Canvas>(), "Create Content");

			Webservice.CreateContenusEditeur(mToken, titre, "" + SystemLanguage.French, (bool _res, int id, string error) =>
			{
				Sablier.StopSablier();
				if(_res)
				{
					GetContenus((bool _res2) =>
					{
						if(_res2)
						{
							if(cb != null)
								cb(true, id);
						}
						else
						{
							if(cb != null)
								cb(false, id);
						}
					});
				}
				else
				{
					DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_024") + "\nCreateContenus\n" + error);

					if(cb != null)
						cb(false, -1);
				}	
			});
		}

		/// <summary>
		/// Sends langue for the content identified by contenuToken, then reloads the content list
		/// on success so its localisations are current.
		/// </summary>
		static public void CreateContenuLangue(string contenuToken, string langue, Action<bool> cb)
		{
			if(!MimeVex.MainLogicBase.NetworkAvailable())
			{
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_MSG_013"));

				if(cb != null)
					cb(false);
				return;
			}

			Sablier.StartSablier(GameObject.Find("Canvas").GetComponent<UnityEngine.Canvas>(), "Create Content Language");

			Webservice.UpdateContenusEditeur(mToken, contenuToken, langue, (bool _res, string error, int errorCode) =>
			{
				Sablier.StopSablier();
				if(_res)
				{
					GetContenus((bool _res2) =>
					{
						if(_res2)
						{
							if(cb != null)
								cb(true);
						}
						else
						{
							if(cb != null)
								cb(false);
						}
					});
				}
				else
				{
					// An errorCode of 0 is shown as a warning with its own message; any other code
					// gets the generic error dialog with the server text.
					if(errorCode == 0)
						DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Warning, null, Localisation.GetString("Dialog_MSG_016"));
					else
						DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_024") + "\nCreateContenuLangue\n" + error);

					if(cb != null)
						cb(false);
				}	
			});
		}

		/// <summary>
		/// Replaces mContenusList with the server list on success and keeps the old list on
		/// failure; unlike the chutier list, old entries get no Destroy call.
		/// </summary>
		static public void GetContenus(Action<bool> cb)
		{
			if(!MimeVex.MainLogicBase.NetworkAvailable())
			{
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_MSG_013"));

				if(cb != null)
					cb(false);
				return;
			}

			Sablier.StartSablier(GameObject.Find("Canvas").GetComponent<UnityEngine.Canvas>(), "Content");

			Webservice.GetContenusEditeur(mToken, (bool _res, List<Webservice.ContenuEditeur> list, string error) =>
			{
				Sablier.StopSablier();
				if(_res)
				{
					mContenusList.Clear();
					
					foreach(Webservice.ContenuEditeur ce in list)
					{
						mContenusList.Add(ce);
					}
					
					if(cb != null)
						cb(true);
				}
				else
				{
					DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_024") + "\nGetContenus\n" + error);

					if(cb != null)
						cb(false);
				}	
			});
		}

		/// <summary>
		/// Asks the server whether dataSize may be uploaded; on success code and error go to cb as
		/// received, and on failure cb gets nulls.
		/// </summary>
		static public void CanUploadContentOfGivenSize(int dataSize, Action<bool, string, string> cb)
		{
			if(!MimeVex.MainLogicBase.NetworkAvailable())
			{
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_MSG_013"));

				if(cb != null)
					cb(false, null, null);
				return;
			}

			Sablier.StartSablier(GameObject.Find("Canvas").GetComponent<UnityEngine.Canvas>(), "Get Permission size");

			Webservice.PermissionToUpload(mToken, dataSize, (bool _res, string code, string error) =>
			{
				Sablier.StopSablier();
				if(_res)
				{
					if(cb != null)
						cb(true, code, error);
				}
				else
				{
					DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_024") + "\nPermissionToUpload\n" + error);

					if(cb != null)
						cb(false, null, null);
				}	
			});
		}

		/// <summary>
		/// Options follow mContenusList order, so a dropdown index equals the index returned by the
		/// FindIndexInContentList methods.
		/// </summary>
		static public List<Dropdown.OptionData> BuildContenusDropDownList()
		{
			List<Dropdown.OptionData> ret	= new List<Dropdown.OptionData>();

			foreach(Webservice.ContenuEditeur ce in mContenusList)
			{
				Dropdown.OptionData dd = new Dropdown.OptionData(ce.titre);
				ret.Add(dd);
			}

			return ret;
		}

		/// <summary>
		/// Returns a new list of the same entries, so adding to it or removing from it leaves
		/// mContenusList unchanged.
		/// </summary>
		static public List<Webservice.ContenuEditeur> BuildContenusList()
		{
			List<Webservice.ContenuEditeur> ret	= new List<Webservice.ContenuEditeur>();

			foreach(Webservice.ContenuEditeur ce in mContenusList)
			{
				ret.Add(ce);
			}

			return ret;
		}

		/// <summary>
		/// Returns the position of the first entry with this id, or -1 when there is none or the
		/// list is empty.
		/// </summary>
		static public int FindIndexInContentListById(int id)
		{
			int i = 0;

			foreach(Webservice.ContenuEditeur ce in mContenusList)
			{
				if(ce.id == id)
					return i;

				i++;
			}

			return -1;
		}

		/// <summary>
		/// Same search by code with string equality: first match or -1.
		/// </summary>
		static public int FindIndexInContentListByCode(string code)
		{
			int i = 0;

			foreach(Webservice.ContenuEditeur ce in mContenusList)
			{
				if(ce.code == code)
					return i;

				i++;
			}

			return -1;
		}

		/// <summary>
		/// Same search by title: first match or -1.
		/// </summary>
		static public int FindIndexInContentListByTitre(string titre)
		{
			int i = 0;

			foreach(Webservice.ContenuEditeur ce in mContenusList)
			{
				if(ce.titre == titre)
					return i;

				i++;
			}

			return -1;
		}

		/// <summary>
		/// Gives one option per localisation code, in the order of ce.localisations, which matches
		/// FindIndexInContenuLanguesDropDownList.
		/// </summary>
		static public List<Dropdown.OptionData> BuildContenuLanguesDropDownList(Webservice.ContenuEditeur ce)
		{
			List<Dropdown.OptionData> ret	= new List<Dropdown.OptionData>();

			foreach(Webservice.ContenuEditeur.Localisation l in ce.localisations)
			{
				Dropdown.OptionData dd	= new Dropdown.OptionData(l.code);
				ret.Add(dd);
			}

			return ret;
		}

		static public List<string> BuildContenuLanguesList(Webservice.ContenuEditeur ce)
		{
			List<string> ret	= new List<string>();

			foreach(Webservice.ContenuEditeur.Localisation l in ce.localisations)
			{
				ret.Add(l.code);
			}

			return ret;
		}

		static public int FindIndexInContenuLanguesDropDownList(Webservice.ContenuEditeur ce, string langue)
		{
			// Only this language helper accepts a null ce, returning -1; the others need a
			// non-null ce.
			if(ce == null)
				return -1;

			int i = 0;

			foreach(Webservice.ContenuEditeur.Localisation l in ce.localisations)
			{
				if(l.code == langue)
					return i;

				i++;
			}

			return -1;
		}

		static public List<Dropdown.OptionData> BuildContenuUnusedLanguesDropDownList(Webservice.ContenuEditeur ce)
		{
			List<Dropdown.OptionData> ret	= new List<Dropdown.OptionData>();

			List<string> list				= BuildContenuUnusedLanguesList(ce);

			foreach(string s in list)
			{
				Dropdown.OptionData dd	= new Dropdown.OptionData(s);
				ret.Add(dd);
			}

			return ret;
		}

		/// <summary>
		/// Starts from the name of every SystemLanguage value and removes each localisation code,
		/// so codes must be written as enum names: a content localised in "French" and "English"
		/// yields every other name. A code that matches no name removes nothing, and List.Remove
		/// drops only one occurrence per code.
		/// </summary>
		static public List<string> BuildContenuUnusedLanguesList(Webservice.ContenuEditeur ce)
		{
			List<string> ret	= new List<string>();

			foreach(SystemLanguage culture in Enum.GetValues(typeof(SystemLanguage)))
			{
				ret.Add("" + culture);
			}

			foreach(Webservice.ContenuEditeur.Localisation l in ce.localisations)
			{
				ret.Remove(l.code);
			}

			return ret;
		}

		static public bool IsUserConnected()
		{
			return mUserConnected != null;
		}

		static public UserDesc GetUserConnected()
		{
			return mUserConnected;
		}

		/// <summary>
		/// Returns null whenever no user is connected, even if mToken still holds a value.
		/// </summary>
		static public string GetToken()
		{
			if(!IsUserConnected())
				return null;

			return mToken;
		}
	}
}
