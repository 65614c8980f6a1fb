/*
 * Turns menu, video player, interaction, tag, login and toolbar events into calls on the shared
 * managers (contents, user responses, windows, video player) and into dialogs and analytics
 * events. Every handler is static and keeps no state of its own; the current content, the user's
 * responses and the open windows live in those managers. In the main menu, a content becomes
 * current only after its sequence has loaded on the player. Interaction and tag clicks follow the
 * same order: set the element's state, refresh and record its question, then seek, stop or resume
 * the video.
 */
using JsonFx.Json;
using System;
using MimeVex;
using UnityEngine;
using AldaRix;
using ContentSystem;
using UnityEngine.UI;

namespace AldaRix
{
	public class EventsManagerLecteur
	{

		#region Bindings other Events-Manager
		
		#region Menu Principal
		/// <summary>
		/// Clears the current content, then writes the stored responses and tries to send the
		/// current user's data; the send callback ignores its result.
		/// </summary>
		public static void OnOpenMenuPrincipal()
		{
			ContentsManager.SetCurrentContent(null);

			UsersResponsesManager.WriteDataFromFile();
			UsersResponsesManager.TryToSendDataOfCurrentUser(delegate(bool res) {

			});
		}
		
		/// <summary>
		/// Acts on the state of the selected localized content; a null selection returns at once,
		/// before the log and analytics event at the end.
		/// </summary>
		public static void OnUserClicItemInMenuPrincipal(ContentSystem.ContentDesc c)
		{
			if (c.mSelectedLocalizedContent == null)
				return;
			
			switch(c.mSelectedLocalizedContent.GetState())
			{
			case LocalizedContentDesc.eState.Downloading :
				
				// A click on a downloading item pauses it only when the network is available;
				// offline the click changes nothing.
				if (MainLogicBase.NetworkAvailable() == true)
					c.mSelectedLocalizedContent.PauseDownload();
				
				break;
			case LocalizedContentDesc.eState.DownloadPaused :
				
				if (MainLogicBase.NetworkAvailable() == true)
				{
					GA.OnEvent(GA.eEvent.LecteurContinueLoadContent, c.code);
					c.mSelectedLocalizedContent.StartDownload();
				}
				
				break;
			// Unlike the resume case above, starting a fresh download also refreshes the menu
			// item's display.
			case LocalizedContentDesc.eState.CanBeDonwloaded :
				
				if (MainLogicBase.NetworkAvailable() == true)
				{
					GA.OnEvent(GA.eEvent.LecteurLoadContent, c.code);
					c.mSelectedLocalizedContent.StartDownload();
					c.mItemMenu.UpdateDisplay();
				}

				break;
			// Corrupted, Nothing and Error change nothing; the click only reaches the log and
			// analytics event after the switch.
			case LocalizedContentDesc.eState.Corrupted :
				
				
				break;
			case LocalizedContentDesc.eState.Nothing :
				
				break;			
			case LocalizedContentDesc.eState.Ready :
			{
				// err is filled through the out parameter and is appended to the error dialog if
				// loading fails.
				string err = string.Empty;
				// The hourglass stays up while the sequence loads; it is stopped in both
				// branches of the callback.
				Sablier.StartSablier(GameObject.Find("Canvas").GetComponent<Canvas>(), "Loading Sequence", 1.0f, Color.white, Color.black, true);
				// On success the windows are swapped to VisuSequence, and only then is c made the
				// current content; on failure the hourglass stops and the current content stays as
				// it was.
				LecteurVideoManager.LoadContentOnLecteurVideo(c.mSelectedLocalizedContent, out err, delegate(bool res) {
					if (res == true)
					{
						WindowsManager.CloseCurrentWindows();
						WindowsManager.OpenWindow(WindowsManager.eWindow.VisuSequence);
						ContentsManager.SetCurrentContent(c);
						Sablier.StopSablier();
					}
					else
					{
						Sablier.StopSablier();
						DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[]{Localisation.GetString("Dialog_ERROR_006")+"\n"+err});
					}
				});
				break;
			}
			case LocalizedContentDesc.eState.Error :

				
				break;
				
			}

			// Runs after the switch whatever the state, without waiting for the sequence-load
			// callback.
			Debug.Log("Clic sur un Item du menu: " + c.code);
			GA.OnEvent(GA.eEvent.LecteurSelectContent, c.code);

		}
		
		/// <summary>
		/// Deletion is refused while the content is downloading; otherwise the user confirms first,
		/// and only OK logs, cleans the local files and refreshes the item.
		/// </summary>
		public static void OnUserClicDeleteItemInMenuPrincipal(ContentSystem.ContentDesc c)
		{
			if (c.mSelectedLocalizedContent == null)
				return;

			if (c.mSelectedLocalizedContent.GetState() == LocalizedContentDesc.eState.Downloading)
				return;
				
			WindowDialog.Open(WindowDialog.eType.DeleteContent, delegate(DialogBox.eResponse rep2, object[] parametres2) {
				
				//ON NE QUITTE PAS MEME SI LA REPONSE EST: Yes ou No
				switch(rep2)
				{
				case DialogBox.eResponse.OK :
					GA.OnEvent(GA.eEvent.LecteurDeleteContent, c.code);
					c.CleanLocalContent();
					c.mItemMenu.UpdateDisplay();
					
					break;
				case DialogBox.eResponse.CANCEL :
					return;
				}
				
			}, null);
		}
		
		/// <summary>
		/// The content argument is not used; the same warning is shown for any content.
		/// </summary>
		public static void OnUserStartDownloadOnBadContent(LocalizedContentDesc c)
		{
			
			DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Warning, null, new object[]{Localisation.GetString("Dialog_ERROR_007")});
			return;
			
		}

		/// <summary>
		/// The chosen language is applied to the parent content description, using the system
		/// language stored on the localized entry.
		/// </summary>
		public static void OnUserSelectLanguageOnMenu(LocalizedContentDesc c)
		{
			c.mContentDesc.SetLanguage(c.mSystemLanguage);
		}
		#endregion //Menu Principal

		#region LecteurVideo
		//Envoie du à LecteurVideoManager.OnVideoStart
		public static void OnContentVideoStart()
		{
			// Records the start for the current user and content, then sends the analytics event.
			UsersResponsesManager.OnContenuLanceForCurrentUserAndCurrentContent();
			GA.OnEvent(GA.eEvent.LecteurVideoStart);
		}
		
		//Envoie par LecteurVideoManager.OnVideoStop si la video est arrette normalement
		public static void OnContentVideoTermine()
		{
			// Completion is always recorded, but the player returns to the main menu only when the
			// main logic is in the VideoPlayer state.
			UsersResponsesManager.OnContenuTermineForCurrentUserAndCurrentContent();
			
			if (MainLogicLecteur.GetState() == MainLogicLecteur.eState.VideoPlayer)
			{
				WindowsManager.CloseCurrentWindows();
				WindowsManager.OpenWindow(WindowsManager.eWindow.MenuPrincipal);
			}
		}
		//Envoie par LecteurVideoManager.OnVideoStop si la video est arrettee par l'utilisateur via le bouton 'stop' hors d'un contexte de sleep mode
		public static void OnContentVideoIsClosedByUser()
		{
			//sauvegarder les reponses non repondues
			foreach(Tag t in TagsManager.mTagList)
			{
				// Only tags whose question has a non-null but empty response list are recorded,
				// with the flag true; e.g. of three tags (one answered, one with no question, one
				// with Count 0) a single response is sent.
				if (t.mQuestion != null && t.mQuestion.mReponsesState != null && t.mQuestion.mReponsesState.Count == 0)
				{
					Debug.Log("Envoi de la question non repondue: " + t.mQuestion.mId + " / " + t.mQuestion.mTitreText);
					UsersResponsesManager.AddResponseForCurrentUserAndCurrentContent(t.mQuestion, true);
				}
			}
		}
		#endregion //LecteurVideo

		#region Errors lecteurs
		
		//reception d'un event RequestLoadError
		public static void OnLoadContentsError(LocalizedContentDesc lcd)
		{
			// The content argument is not used; a fixed error message is shown.
			DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[]{Localisation.GetString("Dialog_ERROR_022")});
		}

		#endregion //Errors lecteurs

		#region Interaction

		public static void OnPlayingInteractionBecomeVisible(Interaction t)
		{
			// Reacts only in Player or EditorSimulatePlayer mode; a pausing interaction stops the
			// video and seeks back to its clip start.
			if (MainLogicBase.GetMode() == MainLogicBase.eMode.Player || MainLogicBase.GetMode() == MainLogicBase.eMode.EditorSimulatePlayer)
			{
				Debug.LogWarning("Tag Become Visible !!! " + t.mID);
				
				if (t.mPauseVideo == true)
				{
					t.mInterfaceLecteurVideo.Stop();
					t.mInterfaceLecteurVideo.SeekAtMs(t.mClipDatas.mStartMs, null);
				}
			}
		}
		public static void OnPlayingInteractionBecomeUnVisible(Interaction t)
		{
			
			// Closes the question with true, whatever the mode.
			t.CloseQuestion(true);
		}

		/// <summary>
		/// Clicks count only in the two player modes; the interaction is shown unless its clip must
		/// hide, then handled by type.
		/// </summary>
		static public void OnUserClicOnInteractionToOpenQuestion(Interaction t,bool callByAutoLaunch = false)
		{
			if (MainLogicBase.GetMode() == MainLogicBase.eMode.Player || MainLogicBase.GetMode() == MainLogicBase.eMode.EditorSimulatePlayer)
			{			
				Debug.Log("OnUserClicOnInteractionToOpenQuestion state = "+t.GetState());
				t.Show(!t.mHideClipWhenInteractionActivated);

				switch(t.mType)
				{
				case eInteractionType.Pause :
				{
					Interaction_Pause i2 = ((Interaction_Pause)t);

					// In Player mode the global video manager toggles playback; a paused video
					// resumes only if mClicToPlay is set. When it pauses an interaction with no
					// clip, it seeks to clip start + 1, e.g. 5000 becomes 5001.
					if (MainLogicBase.GetMode() == MainLogicBase.eMode.Player)
					{
						if (LecteurVideoManager.IsPaused() == true)
						{
							if (i2.mClicToPlay == true)
								LecteurVideoManager.Play();
						}
						else
						{
							LecteurVideoManager.Pause();
							if (t.HaveAssociatedClip() == false)
								t.mInterfaceLecteurVideo.SeekAtMs(t.mClipDatas.mStartMs+1f, null);
							
						}
					}
					else //in editor we don't use LecteurVideoManager
					{
						// In the other mode the interaction's own player interface is toggled with
						// the same rules.
						if ( i2.mInterfaceLecteurVideo.IsPlaying() == true)
						{
							i2.mInterfaceLecteurVideo.Stop();
							if (t.HaveAssociatedClip() == false)
								t.mInterfaceLecteurVideo.SeekAtMs(t.mClipDatas.mStartMs+1f, null);
						}
						else
						{
							if (i2.mClicToPlay == true)
								i2.mInterfaceLecteurVideo.Play();
						}
					}

					// A pause interaction counts as answered at once: the question is refreshed,
					// passed and recorded with false. The state becomes DejaRepondu only when a
					// clip is attached.
					t.UpdateQuestionByTag();
					((QuestionPause)(t.mQuestion)).OnPassed();
					UsersResponsesManager.AddResponseForCurrentUserAndCurrentContent(t.mQuestion, false);
					if (t.HaveAssociatedClip() == true)
						t.SetState(Interaction.eState.DejaRepondu);

					break;
				}
				case eInteractionType.Jump :
				{
					Interaction_Saut i2 = ((Interaction_Saut)t);
					t.UpdateQuestionByTag();
					((QuestionSaut)(t.mQuestion)).OnPassed();
					UsersResponsesManager.AddResponseForCurrentUserAndCurrentContent(t.mQuestion, false);
					if (t.HaveAssociatedClip() == true)
						t.SetState(Interaction.eState.DejaRepondu);

					// A non-empty destination marker is converted to milliseconds and sought with
					// the extra flag true; an empty one just resumes playback where it is.
					if (string.IsNullOrEmpty(i2.mMarqueurDest) == false)
					{
						//Jump a une seconde si le champ le permet
						float time = MarkerManager.ConvertTimeFieldToTimeMs(i2.mMarqueurDest);
						
						t.mInterfaceLecteurVideo.SeekAtMs(time, null, true);
					}
					else
						t.mInterfaceLecteurVideo.Play();
					

					break;
				}
				// Quiz, poll and target interactions are set to EnCoursDeReponse before their
				// question opens. Playback stops unless the video loops during the response.
				case eInteractionType.Quizz :
				{
					((Interaction_Quizz)t).SetState(Interaction.eState.EnCoursDeReponse);
					t.UpdateQuestionByTag();
					t.OpenQuestion();
				
					//Stop Lecture
					if (t.mLoopVideoDuringUserResponse == false)
					{
						t.mInterfaceLecteurVideo.Stop();
						// For quiz and poll, the seek to clip start + 1 happens only when the
						// interaction was launched automatically.
						if (callByAutoLaunch == true)
							t.mInterfaceLecteurVideo.SeekAtMs(t.mClipDatas.mStartMs+1f, null);
					}

					break;
				}
				case eInteractionType.Sondage :
				{
					((Interaction_Sondage)t).SetState(Interaction.eState.EnCoursDeReponse);
					t.UpdateQuestionByTag();
					t.OpenQuestion();
					
					//Stop Lecture
					if (t.mLoopVideoDuringUserResponse == false)
					{
						
						t.mInterfaceLecteurVideo.Stop();
						if (callByAutoLaunch == true)
							t.mInterfaceLecteurVideo.SeekAtMs(t.mClipDatas.mStartMs+1f, null);
					}
					break;
				}
				// Targets differ from quiz and poll: when playback stops, the seek to clip start +
				// 1 happens whether or not the launch was automatic.
				case eInteractionType.Cibles :
				{
					((Interaction_Cibles)t).SetState(Interaction.eState.EnCoursDeReponse);
					t.UpdateQuestionByTag();
					t.OpenQuestion();
					
					//Stop Lecture
					if (t.mLoopVideoDuringUserResponse == false)
					{
						
						t.mInterfaceLecteurVideo.Stop();
						t.mInterfaceLecteurVideo.SeekAtMs(t.mClipDatas.mStartMs+1f, null);
					}
					break;
				}


				// No, and any type without a case, leaves the interaction shown but does nothing
				// else.
				case eInteractionType.No :

					break;
				}
			}
		}

		/// <summary>
		/// Marks the interaction answered whether or not a clip is attached, restores its
		/// visibility, closes the question with false and resumes playback.
		/// </summary>
		public static void OnUserClicCloseQuestion(Interaction t)
		{
			if (MainLogicBase.GetMode() == MainLogicBase.eMode.Player || MainLogicBase.GetMode() == MainLogicBase.eMode.EditorSimulatePlayer)
			{
				if (t.HaveAssociatedClip() == true)
				{
					t.SetState(Interaction.eState.DejaRepondu);
				}
				else
				{
					t.SetState(Interaction.eState.DejaRepondu);
				}
				t.Show(!t.mHideClipWhenInteractionActivated);
				t.CloseQuestion(false);
				t.mInterfaceLecteurVideo.Play();
			}
		}
		
		/// <summary>
		/// t must implement Interface_ActionByResponse, or the explicit cast throws
		/// InvalidCastException.
		/// </summary>
		public static void OnUserClicContinuerQuestion(Interaction t, bool result)
		{
			t.SetState(Interaction.eState.DejaRepondu);
			t.Show(!t.mHideClipWhenInteractionActivated);
			Interface_ActionByResponse ique = (Interface_ActionByResponse)t;
			// The result picks the all-correct or the error action. A time field that is not valid
			// skips the seek, so playback resumes from the current position.
			if (result == true)
			{
				if (MarkerManager.IsValidTimeField(ique.GetActionOnAllCorrect()) == true)
				{
					float time = MarkerManager.ConvertTimeFieldToTimeMs(ique.GetActionOnAllCorrect());
					
					t.mInterfaceLecteurVideo.SeekAtMs(time, null, true);
				}
			}
			else
			{
				if (MarkerManager.IsValidTimeField(ique.GetActionOnError()) == true)
				{
					float time = MarkerManager.ConvertTimeFieldToTimeMs(ique.GetActionOnError());
					t.mInterfaceLecteurVideo.SeekAtMs(time, null, true);
				}
			}
			// State, visibility and seek apply in every mode; closing the question and resuming
			// playback happen only in the two player modes.
			if (MainLogicBase.GetMode() == MainLogicBase.eMode.Player || MainLogicBase.GetMode() == MainLogicBase.eMode.EditorSimulatePlayer)
			{
				t.CloseQuestion(false);
				t.mInterfaceLecteurVideo.Play();
			}
		}


		/// <summary>
		/// Only logs the answer; recording happens elsewhere.
		/// </summary>
		public static void OnUserRepondAQuestion(Interaction t, bool result)
		{
			Debug.Log("Le User a repondu: "+result+"    a la question "+t.GetQuestionString()+"    ID="+t.mID);
		}
		#endregion //Interaction


		#region Tag
		//reception du message DataTagBecomeVisible de TagsManager
		public static void OnPlayingTagBecomeVisible(Tag t)
		{
			// Same as the interaction version, but seeks back to the tag's own mStartMs.
			if (MainLogicBase.GetMode() == MainLogicBase.eMode.Player || MainLogicBase.GetMode() == MainLogicBase.eMode.EditorSimulatePlayer)
			{
				Debug.LogWarning("Tag Become Visible !!! " + t.mLabel);
				
				if (t.mPauseVideo == true)
				{
					t.mInterfaceLecteurVideo.Stop();
					t.mInterfaceLecteurVideo.SeekAtMs(t.mStartMs, null);
				}
			}
		}

		//reception du message DataTagBecomeUnVisible de TagsManager
		public static void OnPlayingTagBecomeUnVisible(Tag t)
		{
			t.CloseQuestion(true);
		}
		
		//reception du message IncreaseStateValue de DatasTagNewLogic
		static public void OnUserClicOnTagToOpenQuestion(Tag t)
		{
			// A Label tag is answered on click without opening a question. It is recorded, then
			// any non-empty mActionOnAllCorrect is sought, or playback resumes. Other types open
			// their question and stop the video unless it loops during the tag's lifetime.
			if (MainLogicBase.GetMode() == MainLogicBase.eMode.Player || MainLogicBase.GetMode() == MainLogicBase.eMode.EditorSimulatePlayer)
			{			
				if (t.mType == eTagType.Label)
				{
					
					t.SetState(Tag.eState.DejaRepondu);
					t.UpdateQuestionByTag();
					((QuestionTagUniversel)(t.mQuestion)).OnPassed();
					UsersResponsesManager.AddResponseForCurrentUserAndCurrentContent(t.mQuestion, false);

					
					//faire le jump
					if (string.IsNullOrEmpty(t.mActionOnAllCorrect) == false)
					{
						//Jump a une seconde si le champ le permet
						float time = MarkerManager.ConvertTimeFieldToTimeMs(t.mActionOnAllCorrect);
						
						t.mInterfaceLecteurVideo.SeekAtMs(time, null, true);
					}
					else
						t.mInterfaceLecteurVideo.Play();
				}
				else
				{
					t.SetState(Tag.eState.EnCoursDeReponse);
					t.UpdateQuestionByTag();
					t.OpenQuestion();
					
					//Stop Lecture
					if (t.mVideoLoopDuringTagLifetime == false)
					{
						
						t.mInterfaceLecteurVideo.Stop();
					}
				}

				// Hides the tag in both branches once the click is handled.
				t.Show(false);
			}
		}

		//reception du message CloseEditQuestion
		public static void OnUserClicCloseQuestion(Tag t)
		{
			// Playback resumes only if the tag paused the video or the video was not looping. E.g.
			// mPauseVideo false with looping on means it never stopped, so Play is not called.
			if (MainLogicBase.GetMode() == MainLogicBase.eMode.Player || MainLogicBase.GetMode() == MainLogicBase.eMode.EditorSimulatePlayer)
			{
				t.SetState(Tag.eState.DejaRepondu);
				t.Show(false);
				t.CloseQuestion(false);
				if (t.mPauseVideo == true || t.mVideoLoopDuringTagLifetime == false)
					t.mInterfaceLecteurVideo.Play();
			}
		}

		//reception du message UserClicContinuerOnTag
		public static void OnUserClicContinuerQuestion(Tag t, bool result)
		{
			// Mirrors the interaction version: the tag always hides, and the seek targets come
			// from the tag's own fields.
			t.SetState(Tag.eState.DejaRepondu);
			t.Show(false);
			
			if (result == true)
			{
				if (MarkerManager.IsValidTimeField(t.mActionOnAllCorrect) == true)
				{
					float time = MarkerManager.ConvertTimeFieldToTimeMs(t.mActionOnAllCorrect);
					t.mInterfaceLecteurVideo.SeekAtMs(time, null, true);
				}
			}
			else
			{
				if (MarkerManager.IsValidTimeField(t.mActionOnError) == true)
				{
					float time = MarkerManager.ConvertTimeFieldToTimeMs(t.mActionOnError);
					t.mInterfaceLecteurVideo.SeekAtMs(time, null, true);
				}
			}
			if (MainLogicBase.GetMode() == MainLogicBase.eMode.Player || MainLogicBase.GetMode() == MainLogicBase.eMode.EditorSimulatePlayer)
			{
				t.CloseQuestion(false);
				t.mInterfaceLecteurVideo.Play();
			}
		}
		
		
		//reception du message UserRepond de DatasTagNewLogic
		public static void OnUserRepondAQuestion(Tag t, bool result)
		{
			// Only logs the answer.
			Debug.Log("Le User a repondu: "+result+"    a la question "+t.mIntro+"    ID="+t.mId);
		}
		#endregion //Tag

		/// <summary>
		/// The text zone, shape and web-service receivers below accept their events and do nothing.
		/// </summary>
		public static void OnPlayingTextZoneBecomeVisible(TextZoneClip t)
		{
			
		}
		
		public static void OnPlayingTextZoneBecomeUnVisible(TextZoneClip t)
		{
			
		}
		
		public static void OnPlayingShapeBecomeVisible(Shape t)
		{			
		}
		
		public static void OnPlayingShapeBecomeUnVisible(Shape t)
		{
		}
		
		
		public static void OnDataJustUpdatedFromWebService()
		{
			
		}
		
		//Receiver d'un message de EventsManager un evenement UpdateGetLanguageCode
		//lancer les actions pour initialiser officiellement tout apres que les data aient ete chargee
		public static void InitAfterDataLoaded()
		{
		}
		#endregion //Bindings other Events-Manager









		#region User Interface Bindings (Will be called by User Interactions)
		
		#region About Barre
		public static void OnClicBarreSettings()
		{
			// Closes the current windows before opening Settings; the main menu button further
			// down follows the same order.
			WindowsManager.CloseCurrentWindows();
			WindowsManager.OpenWindow(WindowsManager.eWindow.Settings);
		}
		
		public static void OnClicBarreLogout()
		{
			// The hourglass covers the logout. The callback ignores its result and always returns
			// to the Login window.
			Sablier.StartSablier(GameObject.Find("Canvas").GetComponent<Canvas>(), "Logout", 1.0f, Color.white, Color.black, true);
			UsersManager.Logout(delegate (bool res)
			                    {
				Sablier.StopSablier();
				
				WindowsManager.CloseCurrentWindows();
				WindowsManager.OpenWindow(WindowsManager.eWindow.Login);
			}
			                    );
		}
		
		public static void OnClicBarreQuit()
		{	
			// Unity ignores Application.Quit inside the editor.
			Application.Quit();	
		}
		
		public static void OnClicBarreDebug()
		{
			// The debug button toggles the debug window between open and closed.
			if (WindowDebug.IsOpen() == true)
			{
				WindowDebug.Close();
			}
			else
			{
				WindowDebug.Open();
			}
		}
		
		
		public static void OnClicBarreMenu()
		{
			WindowsManager.CloseCurrentWindows();
			WindowsManager.OpenWindow(WindowsManager.eWindow.MenuPrincipal);
		}
		
		public static void OnClicBarreHelp()
		{
			// Opens the help address kept in Settings.
			Application.OpenURL(Settings.UrlForHelpLecteur);
		}
		#endregion //About Barre
		
		
		#region Login
		
		/// <summary>
		/// First and last names are lowercased, so a null value throws NullReferenceException. An
		/// empty first or last name shows the bad-login dialog and returns before
		/// UsersManager.Login is called.
		/// </summary>
		public static void OnUserClicLogin(string prenom, string nom, string password)
		{
			//force tout en minuscule
			prenom = prenom.ToLower();
			nom = nom.ToLower();
			
			
			//validation des formulaires
			
			//prenom
			//la premiere lettre doit entre a et z
			if (prenom == string.Empty || prenom[0] < 'a' && prenom[0] > 'z')
			{
				OnUserClicLogin_BadLogInfo();
				return;
			}
			
			//nom
			//la premiere lettre doit entre a et z
			if (nom == string.Empty || nom[0] < 'a' && nom[0] > 'z')
			{
				OnUserClicLogin_BadLogInfo();
				return;
			}
			
			UsersManager.Login(prenom, nom, password);
			
		}
		
		
		/// <summary>
		/// Only the username is lowercased; the password is passed unchanged.
		/// </summary>
		public static void OnUserClicLogin(string username, string password)
		{
			//force tout en minuscule
			username = username.ToLower();
			
			
			UsersManager.Login(username, password);
			
		}
		
		/// <summary>
		/// A guest skips UsersManager entirely: the login window closes and the main menu opens.
		/// </summary>
		public static void OnUserClicLoginGuest()
		{
			
			
			WindowsManager.CloseWindow(WindowsManager.eWindow.Login);
			
			OnUserEnterAfterLogin();
		}
		
		
		/// <summary>
		/// The login window closes, then warnings follow: one for a user with no authorised
		/// contents, and one, only when online, for any role other than ROLE_APPRENANT. Neither
		/// stops the flow.
		/// </summary>
		public static void OnUserLogin_LoginOk(UserDesc user)
		{
			WindowsManager.CloseWindow(WindowsManager.eWindow.Login);

			if (user.mContenusAutorises.Count == 0)
			{
				DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[]{Localisation.GetString("Dialog_ERROR_008")});
			}

			if (user.role != "ROLE_APPRENANT")
			{

				if (MainLogicBase.NetworkAvailable() == true)
				{
					DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Information, null, new object[]{Localisation.GetString("Dialog_MSG_015")});
				}
			}
			

			// Thumbnails download asynchronously under the hourglass, which stops in the callback.
			// The main menu opens right away without waiting, then the login is logged with the
			// username.
			Sablier.StartSablier(GameObject.Find("Canvas").GetComponent<Canvas>(), "Loading thumbs", 1.0f, Color.white, Color.black, true);
			Sablier.SetText("Load Thumbs");
			ContentsManager.DownloadAllContentsThumbsIfNeededForUserAsync(
				delegate
				{
					Sablier.StopSablier();
				}
			);

			OnUserEnterAfterLogin();

			
			GA.OnEvent(GA.eEvent.LecteurLogin, user.username);
		}
		
		

		public static void OnUserEnterAfterLogin()
		{
			
			WindowsManager.OpenWindow(WindowsManager.eWindow.MenuPrincipal);
		}
		
		public static void OnUserClicLogin_BadLogInfo()
		{
			DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[]{Localisation.GetString("Dialog_ERROR_009")});
		}
		
		public static void OnUserClicLogin_UserUnknowInLocalFile()
		{
			DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[]{Localisation.GetString("Dialog_ERROR_010")});
			
			GA.OnEvent(GA.eEvent.LecteurLoginError_UserUnknowInLocalFile);
		}
		
		public static void OnUserClicLogin_UserUnknowInDatabase()
		{
			DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[]{Localisation.GetString("Dialog_ERROR_011")});
			
			GA.OnEvent(GA.eEvent.LecteurLoginError_UserUnknowInDatabase);
		}
		
		//tous les cas sont geres par catch/try sauf ceux a communiquer explicitement
		public static void OnUserClicLogin_LoginExplicitError(string str)
		{
			// The explicit error text is appended to the dialog and also sent as the analytics
			// label.
			DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[]{Localisation.GetString("Dialog_ERROR_012")+"\n"+str});
			
			GA.OnEvent(GA.eEvent.LecteurLoginError, str);
		}
		
		//si l'utilisateur essaie de se connecter de nouveau en etant deja connecter
		public static void OnUserClicLogin_UserAlreadyConnected()
		{
			DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[]{Localisation.GetString("Dialog_ERROR_013")});
		}
		#endregion //Login
		
		#region Logout
		//si l'utilisateur essaie de se DE connecter alors qu'il n'est pas connecter
		public static void OnUserLogout_NoUserConnected()
		{
			DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[]{Localisation.GetString("Dialog_ERROR_014")});
		}
		
		public static void OnUserLogout_Error(string err)
		{
			DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[]{Localisation.GetString("Dialog_ERROR_015")+":\n"+err});
		}
		#endregion //Logout
		
		#region Debug Parameters
		public static void OnUserClicReset()
		{
			
			// Only OK wipes data, in this order: contents, users, all PlayerPrefs, then user
			// responses. The dialog text comes from Dialog_MSG_004.
			DialogBox.Open(DialogBox.eType.MessageOkCancel, DialogBox.eInfoType.Warning, delegate(DialogBox.eResponse rep2, object[] parametres2) {
				
				//ON NE QUITTE PAS MEME SI LA REPONSE EST: Yes ou No
				switch(rep2)
				{
				case DialogBox.eResponse.OK :
					
					ContentsManager.CleanAll();
					UsersManager.CleanAll();
					PlayerPrefs.DeleteAll();
					
					UsersResponsesManager.CleanAll();
					break;
				case DialogBox.eResponse.CANCEL :
					return;
				}
				
			}, new object[]{Localisation.GetString("Dialog_MSG_004")});
			
			
		}
		
		#endregion //Debug Parameters
		
		
		
		#region VisuSequence
		
		public static void OnUserClicBigPlay()
		{
			
			// Resets tag and interaction states so a replay starts with every question unanswered.
			TagsManager.ResetTagsState();
			InteractionsManager.ResetTagsState();
			
		}
		
		public static void OnUserClicPlayVideo()
		{
			// The big-play overlay is closed only in Player mode and only if it is open.
			if(MainLogicBase.GetMode() == MainLogicBase.eMode.Player)
			{
				if (WindowVisuSequence.IsOpenBigPlay() == true)
					WindowVisuSequence.CloseBigPlay();
			}
		}
		#endregion
		
		#region VideoLecteur
		
		
		#endregion
		
		
		
		
		
		
		#region Events on Applications Events
		
		

		
		//si le sequenciel lu n'est pas dans la bonne version
		public static void OnReadSequenceFileBadVersion(string editorVersion, string sequenceFileVersion)
		{
			// Fills %1% to %4% with the file version, editor version, player version and minimal
			// supported version. E.g. a file at 2 read by a player needing 3 shows both numbers in
			// one message, also sent to analytics.
			string str = Localisation.GetString("Dialog_ERROR_016");
			
			str = str.Replace("%1%", sequenceFileVersion);
			str = str.Replace("%2%", editorVersion);
			str = str.Replace("%3%", Settings.LECTEUR_VERSION);
			str = str.Replace("%4%", string.Empty+Settings.LECTEUR_SUPPORTED_MINIMAL_FVO_FILE_VERSION);
			
			DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[]{str});
			
			
			GA.OnEvent(GA.eEvent.LecteurReadSequenceFileBadVersion, str);
		}
		
		public static void OnScreenSizeChange()
		{
			
			//recalculer le vidmode de la videoTextu
			LecteurVideoManager.GetLecteurVideo().SetVideoRatio(Settings.VideoRatio);
			
			TextZoneClipManager.Redraw();
			
			ShapeManager.Redraw();
			
			InteractionsManager.Redraw();
		}
		
		#endregion Events on Applications Events
		#endregion
	}
}
