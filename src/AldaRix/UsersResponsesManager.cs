/*
 * Keeps each learner's question responses in a static dictionary keyed by username, saves them to
 * a local JSON file and uploads them through a webservice. Content events and answered questions
 * create a User entry on first use and record into it. Only the Player mode gates recording; role
 * and connection checks decide whose data counts. TryToSendDataOfCurrentUser uploads one connected
 * user and, on an "OK" reply, drops that user and rewrites the file. TryToSendAllData replays this
 * for every stored user by logging each in with saved credentials. The eState field blocks a
 * second send while one is marked in progress.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AldaRix.UsersResponsesSystem;
using MimeVex;
using JsonFx.Json;
using System.IO;

namespace AldaRix
{
    public class UsersResponsesManager
    {
        /// <summary>
        /// Only two states exist; SendingData is set by TryToSendDataOfCurrentUser for the span of
        /// one send, and TryToSendAllData and TryToSendDataOfCurrentUser both refuse to start
        /// unless the state is Nothing.
        /// </summary>
        public enum eState
        {
            Nothing,
            SendingData
        };
        static float mElapsedTime;

        /// <summary>
        /// Shared by every caller because the class is fully static; read only through GetState and
        /// changed only through SetState.
        /// </summary>
        static eState mState = eState.Nothing;
        /// <summary>
        /// Grows with every AddCommandDebugLine call and is never trimmed here, so it holds the
        /// whole send history since start-up.
        /// </summary>
        static string mDebugString = string.Empty;

        /// <summary>
        /// Key is the username, value holds that user's recorded responses; the same key set is
        /// written to and read from the responses file, so the file is an object of username to
        /// user data.
        /// </summary>
        static public Dictionary<string, User> mUsersDic = new Dictionary<string, User>();

        static public void Init()
        {
            SetState(eState.Nothing);
        }

        /// <summary>
        /// Dispatches on the current state; neither state has work to do here.
        /// </summary>
        static public void Process()
        {
            switch (mState)
            {
                case eState.Nothing:
                    {

                        break;
                    }
            }
        }

        /// <summary>
        /// Empties memory only; the file keeps its contents until WriteDataFromFile runs.
        /// </summary>
        static public void Clear()
        {
            mUsersDic.Clear();
        }

        /// <summary>
        /// Clearing first and then writing makes the file hold an empty user map, so the stored
        /// responses are lost on disk as well.
        /// </summary>
        static public void CleanAll()
        {
            mUsersDic.Clear();
            WriteDataFromFile();
        }

        /// <summary>
        /// Marks the start of the current content for the connected user; a missing session is
        /// logged, and non-learner sessions are ignored without logging.
        /// </summary>
        static public void OnContenuLanceForCurrentUserAndCurrentContent()
        {
            if (UsersManager.IsUserConnected() == false)
            {
                LogManager.Log(eLogCat.ResponsesManager + string.Empty, "OnContenuLanceForCurrentUserAndCurrentContent: Impossile lorsqu'aucun utilisateur n'est logué", true);
                return;
            }

            // Only the "ROLE_APPRENANT" role has its activity tracked, so other roles leave the
            // dictionary untouched.
            if (UsersManager.GetUserConnected().role != "ROLE_APPRENANT") return;

            string username = UsersManager.GetUserConnected().username;
            // Entries are created lazily, so the first event for a username adds an empty User
            // before it is updated.
            if (mUsersDic.ContainsKey(username) == false) mUsersDic.Add(username, new User());

            mUsersDic[username].OnContenuLanceForCurrentContent();
        }

        static public void OnContenuTermineForCurrentUserAndCurrentContent()
        {
            if (UsersManager.IsUserConnected() == false)
            {
                LogManager.Log(eLogCat.ResponsesManager + string.Empty, "OnContenuTermineForCurrentUserAndCurrentContent: Impossile lorsqu'aucun utilisateur n'est logué", true);
                return;
            }

            if (UsersManager.GetUserConnected().role != "ROLE_APPRENANT") return;

            string username = UsersManager.GetUserConnected().username;
            if (mUsersDic.ContainsKey(username) == false) mUsersDic.Add(username, new User());

            mUsersDic[username].OnContenuTermineForCurrentContent();
        }
        
        /// <summary>
        /// Unlike the other entry points, this one checks no role, so any connected user in Player
        /// mode gets a debug question added.
        /// </summary>
        static public void AddResponseForCurrentUser_DEBUG(int i)
        {
            if (MainLogicBase.GetMode() != MainLogicBase.eMode.Player) return;
            
            
            if (UsersManager.IsUserConnected() == false)
            {
                LogManager.Log(eLogCat.ResponsesManager + string.Empty, "TryToSendDataOfCurrentUser: Impossile lorsqu'aucun utilisateur n'est logué", true);
                return;
            }
            
            string username = UsersManager.GetUserConnected().username;
            if (mUsersDic.ContainsKey(username) == false) mUsersDic.Add(username, new User());

            mUsersDic[username].AddQuestion_DEBUG(i);
        }        
        /// <summary>
        /// Takes the user from the current session, then delegates to
        /// AddResponseForGivenUserAndCurrentContent, which repeats the Player mode check and does
        /// the recording.
        /// </summary>
        static public void AddResponseForCurrentUserAndCurrentContent(QuestionBase q, bool isANotAnsweredQuestion)
        {
            if (MainLogicBase.GetMode() != MainLogicBase.eMode.Player) return;            
            
            if (UsersManager.IsUserConnected() == false)
            {
                LogManager.Log(eLogCat.ResponsesManager + string.Empty, "TryToSendDataOfCurrentUser: Impossile lorsqu'aucun utilisateur n'est logué", true);
                return;
            }

            // Non-learner answers are dropped with only a Unity log line, so they never reach the
            // dictionary or the file.
            if (UsersManager.GetUserConnected().role != "ROLE_APPRENANT")
            {
                Debug.Log("Cette reponse n'est pas envoyée car elle ne provient pas d'un apprenant (mais d'un client)");
                return;
            }
            
            string username = UsersManager.GetUserConnected().username;

            AddResponseForGivenUserAndCurrentContent(username, q, isANotAnsweredQuestion);
        }
        /// <summary>
        /// Can record for a username other than the session's, with no connection or role check; a
        /// User entry is added even when no content is current, so an empty entry can appear.
        /// </summary>
        static public void AddResponseForGivenUserAndCurrentContent(string username, QuestionBase q, bool isANotAnsweredQuestion)
        {
            if (MainLogicBase.GetMode() != MainLogicBase.eMode.Player) return;            
            
            Debug.Log("AddResponseForGivenUserAndCurrentContent");
            if (mUsersDic.ContainsKey(username) == false) mUsersDic.Add(username, new User());
            // The question is filed under the current content's code and the language of its
            // selected localized version, so a null current content means nothing is recorded and
            // an error is logged.
            ContentSystem.ContentDesc currentContent = ContentsManager.GetCurrentContent();
            if (currentContent != null)
            {
                mUsersDic[username].AddQuestion(currentContent.code, currentContent.mSelectedLocalizedContent.mSystemLanguage, q, isANotAnsweredQuestion);
            }
            else LogManager.LogError(eLogCat.ResponsesManager + string.Empty, "AddResponseForGivenUser: Il n'y a pas de contenu courant", true);
        }

        /// <summary>
        /// Uploads every stored user in turn by logging each one in with their saved password,
        /// sending, then logging out; cb(false) is returned at once on any refused precondition,
        /// and cb(true) only once the main task ends.
        /// </summary>
        static public void TryToSendAllData(Action<bool> cb)
        {
            Debug.Log("TryToSendAllData");
            
            AddCommandDebugLine("# TryToSendAllData - " + Time.time);
            
            // Each refusal below adds a line to the command debug log and calls cb(false) without
            // creating any task.
            if (MainLogicBase.NetworkAvailable() == false)
            {
                AddCommandDebugLine("  ->ERROR: NetworkAvailable False");
                cb(false);
                return;
            }

            // Any session connected with a token blocks the batch, since each subtask opens its
            // own login session for the user it sends.
            if (UsersManager.IsUserConnected() && UsersManager.UserIsConnectedWithToken())
            {
                LogManager.Log(eLogCat.ResponsesManager + string.Empty, "TryToSendAllData: Impossile lorsque l'utilisateur est connecté", true);
                AddCommandDebugLine("  ->ERROR: TryToSendAllData: Impossile lorsque l'utilisateur est connecté");
                cb(false);
                return;
            }

            if (UsersManager.UserIsConnectedWithToken())
            {
                AddCommandDebugLine("  ->ERROR: UserIsConnectedWithToken TRUE");
                cb(false);
                return;
            }

            // A send already marked in progress blocks the batch, so the two send paths do not
            // overlap through this state.
            if (GetState() != eState.Nothing)
            {
                AddCommandDebugLine("  ->ERROR: State != Nothing");
                cb(false);
                return;
            }

            // The main task is created first so each user's subtask can be attached to it before
            // StartMainTask runs them.
            AsynchronousTaskManager.CreateMainTask("TryToSendAllData", true);

            foreach (KeyValuePair<string, User> kvp in mUsersDic)
            {                
                // Each iteration of the loop has its own kvp, so each subtask's lambda sends the
                // user it was created for.
                AsynchronousTaskManager.AddSubTask("TryToSendAllData", "user_" + kvp.Key, (subTask, frameCount, elapsedTime, datas) => {

                    string username = kvp.Key;

                    UserDesc userDesc = UsersManager.UsersListContainGivenUser(username);
                    if (userDesc != null)
                    {
                        // Logs in with the stored password for this username; the send below runs
                        // inside the login callback because TryToSendDataOfCurrentUser needs a
                        // connected, token-holding session.
                        string password = UserDesc.UnCryptPassword(userDesc.cryptedPassword);

                        UsersManager.LoginSpecial(username, password, (res, userDesc2) => {
                            if (res)
                            {
                                // TryToSendDataOfCurrentUser removes this user from the dictionary
                                // and rewrites the file after a send, so later subtasks see only what is left.
                                TryToSendDataOfCurrentUser((result) =>
                                {
                                    UsersManager.Logout((result2) =>
                                    {
                                        AddCommandDebugLine("  ->[Logout] OK: sent for user " + username);
                                        Debug.Log("OK sent for user " + username);

                                        GA.OnEvent(GA.eEvent.LecteurSendResultats, username);
                                        AsynchronousTaskManager.AskToTerminateSubTask("TryToSendAllData", subTask.id);
                                    });
                                });
                            }
                            else
                            {
                                AddCommandDebugLine("  ->ERROR: TryToSendAllData: Le user " + username + " n'est pas reconnu par le webservice.");
                                LogManager.LogError(eLogCat.ResponsesManager + string.Empty, "TryToSendAllData: Le user " + username + " n'est pas reconnu par le webservice.", true);
                                AsynchronousTaskManager.AskToTerminateSubTask("TryToSendAllData", subTask.id);
                            }
                        });
                    }
                    else
                    {
                        AddCommandDebugLine("  ->ERROR: TryToSendAllData: Le user " + username + " n'est pas reconnu par le usersManager.");
                        LogManager.LogError(eLogCat.ResponsesManager + string.Empty, "TryToSendAllData: Le user " + username + " n'est pas reconnu par le usersManager.", true);
                        // A username missing from UsersManager's list ends its subtask at once and
                        // its data stays stored.
                        return AsynchronousTaskManager.eSubTaskReturn.Terminate;
                    }
                    // Login is still pending, so the subtask stays alive until one of the
                    // callbacks above calls AskToTerminateSubTask.
                    return AsynchronousTaskManager.eSubTaskReturn.StopCallbackButNotTerminate;
                }, null);
            }

            // The hourglass is shown for the whole batch and removed only in the main task's end
            // callback.
            Sablier.StartSablier(GameObject.Find("Canvas").GetComponent<Canvas>(), "Sending Data", 1f, Color.white, Color.black, true);
            // The callback runs once all subtasks are terminated, so cb(true) means every user was
            // attempted, not that every upload was accepted.
            AsynchronousTaskManager.StartMainTask("TryToSendAllData", (subTaskId) =>
            {
                Debug.Log("Main Task Terminee");
                AddCommandDebugLine("  ->END: TryToSendAllData");
                Sablier.StopSablier();
                cb(true);
            });
        }

        /// <summary>
        /// Sends the connected user's stored responses; only a missing session gives cb(false),
        /// while no network, no token or a busy state give cb(true) without sending anything.
        /// </summary>
        static public void TryToSendDataOfCurrentUser(Action<bool> cb)
        {
            AddCommandDebugLine("# TryToSendDataOfCurrentUser - " + Time.time);
            Debug.Log("TryToSendDataOfCurrentUser");

            // With no network the data stays stored and is reported as handled, so callers carry
            // on.
            if (MainLogicBase.NetworkAvailable() == false)
            {
                cb(true);
                return;
            }

            if (UsersManager.IsUserConnected() == false)
            {
                AddCommandDebugLine("  ->ERROR: TryToSendDataOfCurrentUser: Impossile lorsqu'aucun utilisateur n'est logué");
                LogManager.Log(eLogCat.ResponsesManager + string.Empty, "TryToSendDataOfCurrentUser: Impossile lorsqu'aucun utilisateur n'est logué", true);
                cb(false);
                return;
            }

            // A session without a token cannot authenticate the upload, so nothing is sent and the
            // data is kept.
            if (UsersManager.UserIsConnectedWithToken() == false)
            {
                AddCommandDebugLine("  ->ERROR: UserIsConnectedWithToken False");
                cb(true);
                return;
            }

            if (GetState() != eState.Nothing)
            {
                AddCommandDebugLine("  ->ERROR: State != Nothing (" + GetState() + ")");
                cb(true);
                return;
            }

            // Marks the send in progress so a second call, or TryToSendAllData, is refused until
            // the state returns to Nothing.
            SetState(eState.SendingData);

            Sablier.StartSablier(GameObject.Find("Canvas").GetComponent<Canvas>(), "Sending Data", 1f, Color.white, Color.black, true);
            
            string username = UsersManager.GetUserConnected().username;
            string jsonStr = BuildJSon(username);

            AddCommandDebugLine("  ->JSON:\n" + jsonStr + "\n");
            

            Debug.Log("JSON=\n" + jsonStr);

            // BuildJSon returns an empty string for a user with no entry, which skips the
            // webservice call entirely.
            if (string.IsNullOrEmpty(jsonStr) == false)
            {
                // Local data is cleared once the server has kept it, so a failed upload is sent
                // again the next time.
                Webservice.SendReponses((ob1, ob2) => {
                    string result = (string)ob2;
                    AddCommandDebugLine("  ->SendReponse Result: " + result);
                    if (result == "OK")
                    {
                        // Only the user just sent is removed, and the rewrite then persists the
                        // remaining users.
                        mUsersDic.Remove(username);
                        // On supprime les données d'une sauvegarde précédente VU QUE C'EST DIFFICILE/IMPOSSIBLE de vérifier qu'il s'agit des mêmes data
                        WriteDataFromFile();
                    }
                },
                jsonStr, UsersManager.GetToken());
            }
            // The state and hourglass are reset right after SendReponses is called, not inside its
            // callback, so the dictionary removal and file rewrite for an "OK" result happen in
            // the callback.
            SetState(eState.Nothing);

            Sablier.StopSablier();
            cb(true);
        }

        // Debug only
        static public string GetCommandsDebug()
        {
            return mDebugString;
        }

        /// <summary>
        /// Lists each stored username with "Ok" when UsersManager still knows the user, the same
        /// lookup TryToSendAllData relies on to find a password.
        /// </summary>
        static public string DumpStateDebug()
        {
            string result = string.Empty;

            foreach (KeyValuePair<string, User> kvp in mUsersDic)
            {
                string username = kvp.Key;

                result += "User : " + username + "\n";
                UserDesc userDesc = UsersManager.UsersListContainGivenUser(username);
                if (userDesc != null)
                {
                    result += "  Ok\n";
                }
                else
                {
                    result += "  User UNKNOW\n";
                }
            }

            return result;
        }
        static public void AddCommandDebugLine(string str)
        {
            mDebugString += str + "\n";
        }
        
/// <summary>
/// Serializes a fixed list under "contenus", producing an object whose "contenus" array holds
/// "Test1", "Test2" and "Test3"; it does not touch mUsersDic.
/// </summary>
static public string BuildJSonTest()
{
    List<string> result = new List<string>();
    result.Add("Test1");
    result.Add("Test2");
    result.Add("Test3");

    Dictionary<string, object> obj = new Dictionary<string, object>();
    obj.Add( "contenus", result.ToArray());
    string jsonStr = JsonWriter.Serialize(obj);

    return jsonStr;
}
        /// <summary>
        /// Produces the upload body for one user from that user's own BuildJSonObject; an unknown
        /// username yields an empty string rather than an empty JSON object.
        /// </summary>
        static public string BuildJSon(string username)
        {
            object obj = null;

            if (mUsersDic.ContainsKey(username) == false) return string.Empty;
            
            obj = mUsersDic[username].BuildJSonObject();
            string jsonStr = JsonWriter.Serialize(obj);
            
            return jsonStr;
        }

        /// <summary>
        /// Builds an object with one property per username holding that user's object, the same
        /// shape ReadDataFromFile parses back into User instances.
        /// </summary>
        static public string BuildJSonForAllUsers()
        {
            object obj = null;

            Dictionary<string, object> ind = new Dictionary<string, object>();
            foreach (KeyValuePair<string, User> kvp in mUsersDic)
            {
                obj = kvp.Value.BuildJSonObject();
                ind.Add(kvp.Key, obj);
            }
            
            string jsonStr = JsonWriter.Serialize(ind);

            return jsonStr;
        }

        /// <summary>
        /// Replaces the in-memory responses with the file's contents; a missing file leaves the
        /// dictionary empty.
        /// </summary>
        static public void ReadDataFromFile()
        {
            // Clearing first means a read or parse failure leaves only the users added before the
            // exception.
            Clear();

            try
            {
                if (File.Exists(Settings.LecteurResponsesPathname) == true)
                {

                    string json = File.ReadAllText(Settings.LecteurResponsesPathname);
                    System.Object o = JsonReader.Deserialize(json);
                        
                    // The file's top level must be a JSON object; any other shape makes this cast
                    // throw, which the catch below reports to the user.
                    Dictionary<string, object> map = (Dictionary<string, object>)o;

                    foreach( KeyValuePair<string, object>  kvp in map)
                    {
                        mUsersDic.Add(kvp.Key, new User(kvp.Value));
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are logged and shown in an error dialog, not rethrown, so callers
                // cannot tell a failed read from an empty file.
                LogManager.Log(eLogCat.ResponsesManager + string.Empty, "ReadDataFromFile: Erreur : " + e.Message, true);
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_ERROR_023", false) + "\nAldaRix.UsersResponsesManager.ReadDataFromFile" });
            }
        }

        /// <summary>
        /// Overwrites the whole file with every user in memory, so removing a user and then calling
        /// this is what removes that user from disk.
        /// </summary>
        static public void WriteDataFromFile()
        {
            try
            {
                File.WriteAllText(Settings.LecteurResponsesPathname, BuildJSonForAllUsers());
            }
            catch (Exception e)
            {
                LogManager.Log(eLogCat.ResponsesManager + string.Empty, "WriteDataFromFile: Erreur : " + e.Message, true);
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_ERROR_023", false) + "\nAldaRix.UsersResponsesManager.WriteDataFromFile" });
            }
        }

        /// <summary>
        /// Setting the current state again only logs a warning and skips the exit and enter hooks.
        /// </summary>
        static public void SetState(eState st)
        {
            if (mState == st)
            {
                Debug.LogWarning("SetState avec meme state: " + st);
                return;
            }
            Debug.Log("SetState : " + st);

            // Hooks run in the order exit old, enter new, and mState is assigned only after both,
            // so during the hooks GetState still returns the old state.
            OnExitState(mState);
            OnEnterState(st);
            mState = st;
            mElapsedTime = 0f;
        }

        static public void OnExitState(eState exitedState)
        {
            switch (exitedState)
            {
                case eState.Nothing:
                    {
                        break;
                    }
            }
        }

        static public void OnEnterState(eState enteredState)
        {
            switch (enteredState)
            {
                case eState.Nothing:
                    {
                        break;
                    }
            }
        }

        static public eState GetState()
        {
            return mState;
        }

    }
}
