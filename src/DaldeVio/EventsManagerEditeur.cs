/*
 * Static handlers that the editor's menus, buttons, timeline, file explorer and dialogs call in
 * response to user actions, each turning one action into calls on the project, sequence, timeline,
 * tag, interaction, selection, undo, category and export managers. Most timeline additions use the
 * same steps: read the playhead time, find or create a free line, add the clip, record one
 * Add_CLIP undo step, then select the clip so the options panel opens for it. The sequence
 * commands all go through OnSaveSequence and its variants, which work through WindowDialog
 * callbacks. Any work that must follow a save is passed in as cbAfterSave and runs only after a
 * save has actually been written. State is shared only through the static managers and
 * MainLogicEditeur.mTimeLine, whose GetVideoMax value decides whether a save prompt appears.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using MimeVex;
using DaldeVio.nsVideoLine;
using DaldeVio.nsFileExplorer;
using DaldeVio.nsExportManager;
using System.IO;
using DaldeVio.nsSelectionManager;

namespace DaldeVio
{
    /// <summary>
    /// Every member is static, so callers use the class directly and handlers share state only
    /// through the managers they call.
    /// </summary>
    public class EventsManagerEditeur
    {
        static System.Action<DialogBox.eResponse, object[]> cbActionNewOnFinishSave = null;
        static System.Action<DialogBox.eResponse, object[]> cbActionSaveAsOnFinishSave = null;
        static System.Action<DialogBox.eResponse, object[]> cbActionCloneOnFinishSave = null;
        static System.Action<DialogBox.eResponse, object[]> cbActionOpenSeqOnFinishSave = null;

        static System.Action cbActionQuitForeFullyTag;
        static System.Action cbActionQuitOnFinishSave;
        static System.Action cbActionQuitForceChange;

        /// <summary>
        /// Both OnNewProject and OnOpenProject open the same project window, so any difference
        /// between the two actions is not made in this class.
        /// </summary>
        public static void OnNewProject()
        {
            WindowProjects.Open();
        }

        public static void OnOpenProject()
        {
            WindowProjects.Open();
        }

        public static void OnCloseProject()
        {
            // The current project is closed before the project list is reopened, and the
            // no-sequence mask is then shown so the timeline does not keep showing content from
            // the closed project.
            ProjectManager.Close();
            WindowProjects.Open();
            // remet l'interface à zero
            MainLogicEditeur.mTimeLine.ShowMaskNoSequence(true);
        }

        public static void OnProjectSettings()
        {
            ProjectItem prj = ProjectManager.GetCurrentProject();
            // With no current project loaded, the settings command does nothing.
            if (prj != null)
            {
                WindowProjectSettings.Open(prj, null, null);
            }
        }

        public static void OnSuppProject(ProjectItem prj)
        {
            // Deletion is passed straight to ProjectManager, with no confirmation dialog at this
            // level.
            ProjectManager.DeleteProject(prj);
        }

        public static void OnOpenFolderProject(ProjectItem prj)
        {
            // Returns quietly if the project folder no longer exists, so Process.Start is never
            // given a missing path.
            if (Directory.Exists(prj.path) == false)
                return;

            var proc = new Process();
            proc.StartInfo.FileName = prj.path;
            proc.StartInfo.Arguments = string.Empty;
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            // With UseShellExecute set, the operating system shell opens the folder path with its
            // default handler instead of running it as a program. Stream redirection must stay
            // off, because .NET rejects redirection combined with shell execute.
            proc.StartInfo.UseShellExecute = true;
            proc.StartInfo.RedirectStandardOutput = false;
            proc.StartInfo.RedirectStandardError = false;
            proc.Start();
        }

        /// <summary>
        /// The mask is hidden first; the prompt then appears only when the timeline has content. OK
        /// saves and then resets, CANCEL resets without saving, and any other response leaves the
        /// current sequence untouched.
        /// </summary>
        public static void OnNewSequence()
        {
            UnityEngine.Debug.Log("New Sequence");

            // cache le mode
            MainLogicEditeur.mTimeLine.ShowMaskNoSequence(false);

            // A positive GetVideoMax is taken to mean the current sequence holds something worth
            // saving. At zero the prompt is skipped and the sequence is reset at once.
            if (MainLogicEditeur.mTimeLine.GetVideoMax() > 0)
            {
                WindowDialog.Open(WindowDialog.eType.VoulezVousSauvegarderSequenceEnCours, (DialogBox.eResponse rep, object[] parametres) =>
                {
                    switch (rep)
                    {
                        case DialogBox.eResponse.OK:
                            // The reset is passed as cbAfterSave, so it runs only after the save
                            // completes. If OnSaveSequence asks for a name and the user cancels or
                            // leaves it empty, the reset never happens and the old sequence stays
                            // in place.
                            OnSaveSequence(() =>
                            {
                                SequenceManager.Clean();
                                SequenceManager.SetTitre("New Sequence");
                                // The menubar text is read back through GetTitre rather than taken
                                // from the literal, so it shows exactly what SequenceManager
                                // stored.
                                MenubarTop.SetSequenceText(SequenceManager.GetTitre());
                                WindowSequenceSettings.Open(null, false);
                            });
                            break;
                        case DialogBox.eResponse.CANCEL:
                            SequenceManager.Clean();
                            SequenceManager.SetTitre("New Sequence");
                            MenubarTop.SetSequenceText(SequenceManager.GetTitre());
                            WindowSequenceSettings.Open(null, false);
                            break;
                    }
                });
            }
            else
            {
                SequenceManager.Clean();
                SequenceManager.SetTitre("New Sequence");
                MenubarTop.SetSequenceText(SequenceManager.GetTitre());
                WindowSequenceSettings.Open(null, false);
            }
        }

        public static void OnCloneSequence()
        {
            UnityEngine.Debug.Log("Clone Sequence");
            // A clone needs a saved, named source sequence; with an unnamed one the command does
            // nothing.
            if (!SequenceManager.SequenceIsNamed())
            {
                return;
            }

            // cache le mode
            MainLogicEditeur.mTimeLine.ShowMaskNoSequence(false);

            // Unlike OnNewSequence, no branch calls SequenceManager.Clean, so the timeline content
            // is kept and only the title changes before the settings window opens with its second
            // argument set to true.
            if (MainLogicEditeur.mTimeLine.GetVideoMax() > 0)
            {
                WindowDialog.Open(WindowDialog.eType.VoulezVousSauvegarderSequenceEnCours, (DialogBox.eResponse rep, object[] parametres) =>
                {
                    switch (rep)
                    {
                        case DialogBox.eResponse.OK:
                            OnSaveSequence(() =>
                            {
                                SequenceManager.SetTitre("New Sequence COPY");
                                MenubarTop.SetSequenceText(SequenceManager.GetTitre());
                                WindowSequenceSettings.Open(null, true);
                            });
                            break;
                        case DialogBox.eResponse.CANCEL:
                            SequenceManager.SetTitre("New Sequence COPY");
                            MenubarTop.SetSequenceText(SequenceManager.GetTitre());
                            WindowSequenceSettings.Open(null, true);
                            break;
                    }
                });
            }
            else
            {
                SequenceManager.SetTitre("New Sequence COPY");
                MenubarTop.SetSequenceText(SequenceManager.GetTitre());
                WindowSequenceSettings.Open(null, true);
            }
        }

        public static void OnCopySequence()
        {
            UnityEngine.Debug.Log("Copy");

            // This prompt appears every time, without the GetVideoMax or SequenceIsNamed checks
            // used by the other sequence commands. After a save or a cancel, CleanSequenceName is
            // called while the content is kept.
            WindowDialog.Open(WindowDialog.eType.VoulezVousSauvegarderSequenceEnCours, (DialogBox.eResponse rep, object[] parametres) =>
            {
                switch (rep)
                {
                    case DialogBox.eResponse.OK:
                        OnSaveSequence(() =>
                        {
                            SequenceManager.CleanSequenceName();
                        });
                        break;
                    case DialogBox.eResponse.CANCEL:
                        SequenceManager.CleanSequenceName();
                        break;
                }
            });
        }

        /// <summary>
        /// There are two paths. A named sequence is saved at once and cbAfterSave runs
        /// synchronously before the method returns. An unnamed one opens a naming dialog, and
        /// cbAfterSave runs later from inside the dialog handlers, only on a branch that actually
        /// saves.
        /// </summary>
        public static void OnSaveSequence(System.Action cbAfterSave = null)
        {
            UnityEngine.Debug.Log("Save");

            // The named branch writes to the sequence's existing file and does not refresh the
            // file explorer, because the file is already listed there.
            if (SequenceManager.SequenceIsNamed())
            {
                SequenceManager.Save();
                DialogBox.OpenMessageEphemere(Settings.DurationSavedMessage, null, Localisation.GetString("Dialog_MSG_025"));
                if (cbAfterSave != null)
                    cbAfterSave();
            }
            else
            {
                WindowDialog.Open(WindowDialog.eType.NomDeSequence, (DialogBox.eResponse rep, object[] parametres) =>
                {
                    switch (rep)
                    {
                        case DialogBox.eResponse.OK:
                            // The typed name is expected in parametres[0]. Null parametres give an
                            // empty name, and the return below leaves only this dialog handler, so
                            // nothing is saved and cbAfterSave is not called.
                            var sequenceName = (parametres != null) ? ((string)(parametres[0])) : string.Empty;
                            if (string.IsNullOrEmpty(sequenceName))
                            {
                                return;
                            }

                            // The target file is built from the chutier folder; for example, the
                            // name "intro" gives ChutierPath + "/intro.seq".
                            var filepath = Settings.ChutierPath + "/" + sequenceName + ".seq";
                            // When a file with that name already exists, a second dialog asks
                            // whether to overwrite it. Only OK saves; CANCEL drops the whole save,
                            // including cbAfterSave.
                            if (File.Exists(filepath))
                            {
                                WindowDialog.Open(WindowDialog.eType.EcraserFichier, (DialogBox.eResponse rep2, object[] parametres2) =>
                                {
                                    switch (rep2)
                                    {
                                        case DialogBox.eResponse.OK:
                                            // Save takes no path, so the chosen file must be set
                                            // on SequenceManager before Save is called, or the
                                            // write would not go to the new name.
                                            SequenceManager.SetSequencePathfile(filepath);
                                            SequenceManager.Save();
                                            DialogBox.OpenMessageEphemere(Settings.DurationSavedMessage, null, Localisation.GetString("Dialog_MSG_025"));
                                            // The explorer is refreshed after writing so the newly
                                            // saved sequence appears in the chutier list.
                                            FileExplorer.UpdateAll();
                                            if (cbAfterSave != null)
                                                cbAfterSave();
                                            break;
                                        case DialogBox.eResponse.CANCEL:
                                            break;
                                    }
                                });
                            }
                            else
                            {
                                SequenceManager.SetSequencePathfile(filepath);
                                SequenceManager.Save();
                                DialogBox.OpenMessageEphemere(Settings.DurationSavedMessage, null, Localisation.GetString("Dialog_MSG_025"));
                                FileExplorer.UpdateAll();
                                if (cbAfterSave != null)
                                    cbAfterSave();
                            }
                            break;
                        case DialogBox.eResponse.CANCEL:
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// The same flow as OnSaveSequence, but the name comes from the filename argument instead
        /// of a dialog. The named branch saves without showing the saved message. An empty filename
        /// on an unnamed sequence returns without saving and without calling cbAfterSave.
        /// </summary>
        public static void OnSaveSequenceGivenName(string filename, System.Action cbAfterSave = null)
        {
            UnityEngine.Debug.Log("Save");

            if (SequenceManager.SequenceIsNamed())
            {
                SequenceManager.Save();
                if (cbAfterSave != null)
                    cbAfterSave();
            }
            else
            {
                if (string.IsNullOrEmpty(filename))
                {
                    return;
                }

                var filepath = Settings.ChutierPath + "/" + filename + ".seq";
                // Only an existing target file needs user input here. A new file is written
                // synchronously, and cbAfterSave then runs before the method returns.
                if (File.Exists(filepath))
                {
                    WindowDialog.Open(WindowDialog.eType.EcraserFichier, (DialogBox.eResponse rep2, object[] parametres2) =>
                    {
                        switch (rep2)
                        {
                            case DialogBox.eResponse.OK:
                                SequenceManager.SetSequencePathfile(filepath);
                                SequenceManager.Save();
                                DialogBox.OpenMessageEphemere(Settings.DurationSavedMessage, null, Localisation.GetString("Dialog_MSG_025"));
                                // When an existing file is overwritten, its explorer entry is
                                // flagged for a hard update before UpdateAll, so the entry already
                                // listed is rebuilt from the new content and not just kept in the
                                // list.
                                var it = FileExplorer.GetItemByPath(filepath);
                                it.NeedToBeHardUpdated();
                                FileExplorer.UpdateAll();
                                if (cbAfterSave != null)
                                    cbAfterSave();
                                break;
                            case DialogBox.eResponse.CANCEL:
                                break;
                        }
                    });
                }
                else
                {
                    SequenceManager.SetSequencePathfile(filepath);
                    SequenceManager.Save();
                    DialogBox.OpenMessageEphemere(Settings.DurationSavedMessage, null, Localisation.GetString("Dialog_MSG_025"));
                    FileExplorer.UpdateAll();
                    if (cbAfterSave != null)
                        cbAfterSave();
                }
            }
        }

        /// <summary>
        /// Save As works only for a sequence that already has a name; unnamed sequences go through
        /// OnSaveSequence's naming branch instead. cbAfterSave follows the same rule: it runs only
        /// after a file is written.
        /// </summary>
        public static void OnSaveAsSequence(System.Action cbAfterSave = null)
        {
            UnityEngine.Debug.Log("SaveAs");
            if (!SequenceManager.SequenceIsNamed())
            {
                return;
            }

            // The trailing object array pre-fills the naming dialog with the current sequence
            // name, so the user edits it rather than typing it from scratch.
            WindowDialog.Open(WindowDialog.eType.NomDeSequence, (DialogBox.eResponse rep, object[] parametres) =>
            {
                switch (rep)
                {
                    case DialogBox.eResponse.OK:
                        var sequenceName = (parametres != null) ? ((string)(parametres[0])) : string.Empty;
                        if (string.IsNullOrEmpty(sequenceName))
                        {
                            return;
                        }
                        // The typed name is passed through
                        // WindowSequenceSettings.RemoveBadCharacters before it becomes part of the
                        // file path.
                        sequenceName = WindowSequenceSettings.RemoveBadCharacters(sequenceName);
                        var filepath = Settings.ChutierPath + "/" + sequenceName + ".seq";
                        // The overwrite check runs on the sanitised name, because that is the file
                        // that would actually be written.
                        if (File.Exists(filepath))
                        {
                            WindowDialog.Open(WindowDialog.eType.EcraserFichier, (DialogBox.eResponse rep2, object[] parametres2) =>
                            {
                                switch (rep2)
                                {
                                    case DialogBox.eResponse.OK:
                                        SequenceManager.SetSequencePathfile(filepath);
                                        SequenceManager.Save();
                                        DialogBox.OpenMessageEphemere(Settings.DurationSavedMessage, null, Localisation.GetString("Dialog_MSG_025"));
                                        FileExplorer.UpdateAll();
                                        if (cbAfterSave != null)
                                            cbAfterSave();
                                        break;
                                    case DialogBox.eResponse.CANCEL:
                                        break;
                                }
                            });
                        }
                        else
                        {
                            SequenceManager.SetSequencePathfile(filepath);
                            SequenceManager.Save();
                            DialogBox.OpenMessageEphemere(Settings.DurationSavedMessage, null, Localisation.GetString("Dialog_MSG_025"));
                            FileExplorer.UpdateAll();
                            if (cbAfterSave != null)
                                cbAfterSave();
                        }
                        break;
                    case DialogBox.eResponse.CANCEL:
                        break;
                }
            }, new object[] { SequenceManager.GetSequenceName() });
        }

        public static void OnQuit()
        {
            // Quitting always asks for confirmation. Only OK calls Application.Quit, and the
            // current sequence is not saved or checked on this path.
            DialogBox.Open(DialogBox.eType.MessageOkCancel, DialogBox.eInfoType.Warning, (DialogBox.eResponse rep, object[] parametres) =>
            {
                switch (rep)
                {
                    case DialogBox.eResponse.OK:
                        Application.Quit();
                        break;
                    case DialogBox.eResponse.CANCEL:
                        break;
                }
            }, Localisation.GetString("Dialog_MSG_005"));
        }

        public static void OnHelp()
        {
            // Opens the configured help address with the system's default handler.
            Application.OpenURL(Settings.UrlForHelpEditeur);
        }
        public static void OnOpenLogsFolder()
        {
            // The logs folder sits under Settings.DataPath. If it does not exist yet, nothing is
            // opened.
            var dirPath = Settings.DataPath + "/Logs";
            if (Directory.Exists(dirPath) == false)
                return;

            // Same shell-open steps as OnOpenFolderProject, pointed at the logs folder.
            var proc = new Process();
            proc.StartInfo.FileName = dirPath;
            proc.StartInfo.Arguments = string.Empty;
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            proc.StartInfo.UseShellExecute = true;
            proc.StartInfo.RedirectStandardOutput = false;
            proc.StartInfo.RedirectStandardError = false;
            proc.Start();
        }

        public static void OnClicLogin()
        {
            // One button does both jobs: a connected user is logged out with no follow-up
            // callback, and otherwise the login window opens.
            if (SessionManager.IsUserConnected())
            {
                SessionManager.Logout(null);
            }
            else
            {
                WindowLoginEditeur.Open(null);
            }
        }

        public static void OnCrop1()
        {
            // Applies the CropWithBandes mode to each selected clip that is a media clip of video
            // or image type; every other selected clip is skipped.
            var selectedClips = MainLogicEditeur.BuildSelectedClipList();

            foreach (var clip in selectedClips)
            {
                if (clip.mClipType != DaldeVio.nsVideoLine.ClipItem.eClipType.MediaClip)
                    continue;
                var mi = (MediaItem)clip;
                if (mi == null)
                    continue;
                if (mi.itemType != eLineItemType.Video && mi.itemType != eLineItemType.Image)
                    continue;
                var mixi = (GraphicItem)mi;
                // The mode is stored on the clip, while the custom position and display size
                // belong to the clip's VideoLine. The position is reset to zero so an earlier
                // offset does not carry into the new crop, and the display is then resized for the
                // mode just set.
                mixi.mCroppingMode = CroppingMode.CropWithBandes;
                ((VideoLine)mixi.baseLine).mPlaneVideoUI.mCustomPosition = Vector2.zero;
                ((VideoLine)mixi.baseLine).UpdateVideoDisplaySize(mixi.mCroppingMode);
            }
        }
        public static void OnCrop2()
        {
            // Same steps as OnCrop1, but with the CropAndLoosePart mode.
            var selectedClips = MainLogicEditeur.BuildSelectedClipList();

            foreach (var clip in selectedClips)
            {
                if (clip.mClipType != DaldeVio.nsVideoLine.ClipItem.eClipType.MediaClip)
                    continue;
                var mi = (MediaItem)clip;
                if (mi == null)
                    continue;
                if (mi.itemType != eLineItemType.Video && mi.itemType != eLineItemType.Image)
                    continue;
                var mixi = (GraphicItem)mi;
                // If two selected clips share one VideoLine, that line is reset and resized once
                // per clip, and the last clip processed sets its final state.
                mixi.mCroppingMode = CroppingMode.CropAndLoosePart;
                ((VideoLine)mixi.baseLine).mPlaneVideoUI.mCustomPosition = Vector2.zero;
                ((VideoLine)mixi.baseLine).UpdateVideoDisplaySize(mixi.mCroppingMode);
            }
        }
        static public void OnFullScreen()
        {
            // Any open tooltip is closed after switching, so a tooltip from the button just
            // clicked does not stay over the full-screen view. The switch is also reported to
            // analytics.
            MainLogicEditeur.StartFullScreen();
            TooltipsManager.OnExitTooltip(null);

            GA.OnEvent(GA.eEvent.EditorFullscreen);
        }

        static public void OnBackFullScreen()
        {
            // Leaving full screen also closes tooltips, but no analytics event is sent.
            MainLogicEditeur.StopFullScreen();
            TooltipsManager.OnExitTooltip(null);
        }

        /// <summary>
        /// Each tag type has three overloads. One places the tag at the current playhead, one at a
        /// given time in milliseconds, and one at the playhead with an on-screen position. Every
        /// overload sends that type's analytics event.
        /// </summary>
        static public void OnAddCiblesTag()
        {
            float posMS = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();
            var tag = MimeVex.TagsManager.AddTag(MimeVex.eTagType.CiblesOnVideo, posMS);

            GA.OnEvent(GA.eEvent.EditorAddTag_Cibles);
        }

        /// <summary>
        /// This overload never reads the timeline, so the caller controls the tag's time
        /// completely.
        /// </summary>
        static public void OnAddCiblesTag(float posMS)
        {
            var tag = MimeVex.TagsManager.AddTag(MimeVex.eTagType.CiblesOnVideo, posMS);

            GA.OnEvent(GA.eEvent.EditorAddTag_Cibles);
        }

        /// <summary>
        /// The screen position sets only where the tag is drawn over the video. The tag's time
        /// still comes from the playhead, not from the click.
        /// </summary>
        static public void OnAddCiblesTag(Vector2 screenPos)
        {
            float posMS = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();

            var tag = MimeVex.TagsManager.AddTag(MimeVex.eTagType.CiblesOnVideo, posMS);
            tag.SetTagPositionOnScreen(screenPos);

            GA.OnEvent(GA.eEvent.EditorAddTag_Cibles);
        }

        /// <summary>
        /// Single-choice question tags use the same three overloads as the target tags, with the
        /// QuestionChoixSimple type.
        /// </summary>
        static public void OnAddSingleChoiseTag()
        {
            float posMS = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();
            var tag = MimeVex.TagsManager.AddTag(MimeVex.eTagType.QuestionChoixSimple, posMS);

            GA.OnEvent(GA.eEvent.EditorAddTag_SingleChoise);
        }

        static public void OnAddSingleChoiseTag(float posMS)
        {
            var tag = MimeVex.TagsManager.AddTag(MimeVex.eTagType.QuestionChoixSimple, posMS);

            GA.OnEvent(GA.eEvent.EditorAddTag_SingleChoise);
        }

        static public void OnAddSingleChoiseTag(Vector2 screenPos)
        {
            float posMS = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();

            var tag = MimeVex.TagsManager.AddTag(MimeVex.eTagType.QuestionChoixSimple, posMS);
            tag.SetTagPositionOnScreen(screenPos);

            GA.OnEvent(GA.eEvent.EditorAddTag_SingleChoise);
        }

        /// <summary>
        /// Multiple-choice question tags use the same pattern with the QuestionChoixMultiples type.
        /// </summary>
        static public void OnAddMultiChoiseTag()
        {
            float posMS = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();

            var tag = MimeVex.TagsManager.AddTag(MimeVex.eTagType.QuestionChoixMultiples, posMS);

            GA.OnEvent(GA.eEvent.EditorAddTag_MultiChoise);
        }

        static public void OnAddMultiChoiseTag(float posMS)
        {

            var tag = MimeVex.TagsManager.AddTag(MimeVex.eTagType.QuestionChoixMultiples, posMS);

            GA.OnEvent(GA.eEvent.EditorAddTag_MultiChoise);
        }

        static public void OnAddMultiChoiseTag(Vector2 screenPos)
        {
            float posMS = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();

            var tag = MimeVex.TagsManager.AddTag(MimeVex.eTagType.QuestionChoixMultiples, posMS);
            tag.SetTagPositionOnScreen(screenPos);

            GA.OnEvent(GA.eEvent.EditorAddTag_MultiChoise);
        }

        /// <summary>
        /// Plain label tags use the same pattern with the Label type.
        /// </summary>
        static public void OnAddSimpleTag()
        {
            float posMS = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();

            var tag = MimeVex.TagsManager.AddTag(MimeVex.eTagType.Label, posMS);

            GA.OnEvent(GA.eEvent.EditorAddTag_Simple);
        }

        static public void OnAddSimpleTag(float posMS)
        {
            var tag = MimeVex.TagsManager.AddTag(MimeVex.eTagType.Label, posMS);

            GA.OnEvent(GA.eEvent.EditorAddTag_Simple);
        }

        static public void OnAddSimpleTag(Vector2 screenPos)
        {
            float posMS = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();

            var tag = MimeVex.TagsManager.AddTag(MimeVex.eTagType.Label, posMS);
            tag.SetTagPositionOnScreen(screenPos);

            GA.OnEvent(GA.eEvent.EditorAddTag_Simple);
        }

        /// <summary>
        /// A left click here and a right click on the tag's diamond (OnRightClicTagLosange) both
        /// open the same tag editor.
        /// </summary>
        static public void OnClicEditTag(MimeVex.Tag t)
        {
            MimeVex.TagsManager.EditTag(t);
        }

        static public void OnClicDeleteTag(MimeVex.Tag t, MimeVex.TagBehavior tb)
        {
            // The tag is deleted through its timeline marker, so it follows the same removal path
            // as the trash button on timeline items.
            OnClicDeleteItemInLine(t.mTagMarqueurOnTimeline);
        }

        static public void OnRightClicTagLosange(MimeVex.Tag t)
        {
            MimeVex.TagsManager.EditTag(t);
        }

        static public void OnChangeInteractionOnUiClip(MediaItem clip, MimeVex.eInteractionType newValue)
        {
            // The start state is recorded before anything changes and the end state after the new
            // interaction is attached. Together they bracket the removal and the addition as one
            // SwitchInteraction undo step.
            UndoManager.RecStartState(clip.mInteraction, eUndoAction.SwitchInteraction);
            var oldInteraction = clip.mInteraction;
            // The old interaction is detached without removing its clip, so the clip stays on the
            // timeline to receive the new one. A clip with no interaction just gets the new one
            // added.
            if (clip.mInteraction != null)
                MimeVex.InteractionsManager.RemoveInteractionWithoutRemoveClip(clip.mInteraction);
            MimeVex.InteractionsManager.AddInteraction(newValue, clip);
            // AddInteraction attaches the new interaction to clip.mInteraction, and the end state
            // is read from there.
            var newInteraction = clip.mInteraction;
            UndoManager.RecEndState(clip.mInteraction, eUndoAction.SwitchInteraction);
        }

        static public BaseItem OnAddByDrag_PauseQuizzJumpCibles(VideoLine line, float posMs, MimeVex.eInteractionType interaction)
        {
            // A drag-and-drop adds a point clip at the exact line and time given by the drop. It
            // is then recorded as one Add_CLIP undo step.
            var ret = MainLogicEditeur.mTimeLine.AddPonctualClipInTimeline(line, posMs, interaction);

            UndoManager.RecStartEndState(ret, eUndoAction.Add_CLIP);

            // Only a real clip is selected, which also opens its options panel through OnClicClip.
            // Any other returned item is just returned to the caller.
            if (ret.IsAClip())
            {
                OnClicClip((ClipItem)ret);
            }
            return ret;
        }

        static public BaseItem OnAddByDrag_FileItem(VideoLine line, float posMs, itemTree item)
        {
            // Dropping a file item follows the same steps, but AddVideoInTimeline builds the clip
            // from the explorer item.
            var ret = MainLogicEditeur.mTimeLine.AddVideoInTimeline(line, posMs, item);

            UndoManager.RecStartEndState(ret, eUndoAction.Add_CLIP);

            if (ret.IsAClip())
            {
                OnClicClip((ClipItem)ret);
            }

            return ret;
        }

        static public void OnAddPause()
        {
            // A pause is a point clip, so a duration of 0 is passed and only the playhead time
            // must be free on the line.
            float posMs = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();

            // The free-line search either finds a line with room at posMs or creates one, then
            // passes it to the callback. The clip, its undo record and its selection are all made
            // only when that callback runs.
            MainLogicEditeur.mTimeLine.GetFirstAvailableLineToAddClipAtGivenPosOrCreateNewLine(posMs, 0.0f,
                (VideoLine vl) =>
                {
                    var ret = MainLogicEditeur.mTimeLine.AddPonctualClipInTimeline(vl, posMs, MimeVex.eInteractionType.Pause);

                    UndoManager.RecStartEndState(ret, eUndoAction.Add_CLIP);

                    if (ret.IsAClip())
                    {
                        OnClicClip((ClipItem)ret);
                    }
                });
        }

        static public void OnClicButtonAddPause()
        {
            // The toolbar button simply forwards to OnAddPause.
            OnAddPause();
        }

        static public void OnAddMarker(float pos)
        {
            float maxveo = MainLogicEditeur.mTimeLine.GetVideoMax();
            // Markers are clamped to the end of the timeline content. For example, with
            // GetVideoMax at 12000 and pos at 15000, the marker is placed at 12000.
            if (pos > maxveo) pos = maxveo;

            MarkerItem MI = null;
            var ret = MarkerManager.AddMarker(pos, out MI);

            // The undo step records the marker item returned through the out parameter, because
            // that is the object that appears on the marker line.
            UndoManager.RecStartEndState<BaseItem>(MI, eUndoAction.Add_CLIP);
        }

        static public void OnDeleteMarker(MarkerItem omi)
        {
            // The marker is removed both from MarkerManager's data and from the timeline's marker
            // line, so the two stay in step. No undo step is recorded for this removal.
            MarkerManager.RemoveMarker(omi.marker);
            MainLogicEditeur.mTimeLine.markerLine.RemoveItemInLine(omi);
        }

        static public void OnRightClicMarker(MimeVex.Marker m)
        {
            UnityEngine.Debug.LogWarning("Edit Marker to do !!");
        }
        static public void OnClicMarker(MarkerItem item)
        {
            // With Shift held, a click toggles this marker in the current selection. Select's
            // second argument carries that Shift state, as in OnClicClip.
            if (Input.GetKey(KeyCode.LeftShift))
            {
                if (SelectionManager.IsSelected(item.go) == false)
                {
                    SelectionManager.Select(item.go, true);
                }
                else
                {
                    SelectionManager.UnSelect(item.go);
                }
            }
            else
            {
                // Without Shift, clicking an unselected marker makes it the only selection.
                // Clicking one that is already selected leaves the selection unchanged.
                if (SelectionManager.IsSelected(item.go) == false)
                {
                    SelectionManager.Select(item.go, false);
                }
            }
        }

        static public void OnClicButtonAddText()
        {
            float posMs = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();
            // Text clips have a length, so the free-line search reserves TextZoneClipDurationMS
            // from the playhead. The new text item comes from FileExplorer.GetItemNewText.
            MainLogicEditeur.mTimeLine.GetFirstAvailableLineToAddClipAtGivenPosOrCreateNewLine(posMs, MimeVex.Settings.TextZoneClipDurationMS,
                (VideoLine vl) =>
                {
                    var ret = (TextItem)MainLogicEditeur.mTimeLine.AddVideoInTimeline(vl, posMs, FileExplorer.GetItemNewText());

                    UndoManager.RecStartEndState<BaseItem>(ret, eUndoAction.Add_CLIP);

                    if (ret.IsAClip())
                    {
                        OnClicClip(ret);
                    }
                });
        }

        static public void OnClicButtonAddQuizz()
        {
            float posMs = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();
            // Quiz clips are point clips with zero duration. Their handler, like the sondage,
            // target and jump handlers below, differs from OnAddPause only in the interaction
            // type.
            MainLogicEditeur.mTimeLine.GetFirstAvailableLineToAddClipAtGivenPosOrCreateNewLine(posMs, 0.0f,
                (VideoLine vl) =>
                {
                    PonctualItem_Quizz ret = (PonctualItem_Quizz)MainLogicEditeur.mTimeLine.AddPonctualClipInTimeline(vl, posMs, MimeVex.eInteractionType.Quizz);

                    UndoManager.RecStartEndState<BaseItem>(ret, eUndoAction.Add_CLIP);

                    if (ret.IsAClip())
                    {
                        OnClicClip(ret);
                    }
                });
        }

        static public void OnClicButtonAddSondage()
        {
            float posMs = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();
            // Sondage clips use the same zero-duration point-clip steps as the quiz clip.
            MainLogicEditeur.mTimeLine.GetFirstAvailableLineToAddClipAtGivenPosOrCreateNewLine(posMs, 0.0f,
                (VideoLine vl) =>
                {
                    PonctualItem_Sondage ret = (PonctualItem_Sondage)MainLogicEditeur.mTimeLine.AddPonctualClipInTimeline(vl, posMs, MimeVex.eInteractionType.Sondage);

                    UndoManager.RecStartEndState<BaseItem>(ret, eUndoAction.Add_CLIP);

                    if (ret.IsAClip())
                    {
                        OnClicClip(ret);
                    }
                });
        }

        static public void OnClicButtonAddCibles()
        {
            float posMs = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();
            // Target (Cibles) clips use the same zero-duration point-clip steps as the quiz clip.
            MainLogicEditeur.mTimeLine.GetFirstAvailableLineToAddClipAtGivenPosOrCreateNewLine(posMs, 0.0f,
                (VideoLine vl) =>
                {
                    PonctualItem_Cibles ret = (PonctualItem_Cibles)MainLogicEditeur.mTimeLine.AddPonctualClipInTimeline(vl, posMs, MimeVex.eInteractionType.Cibles);

                    UndoManager.RecStartEndState<BaseItem>(ret, eUndoAction.Add_CLIP);

                    if (ret.IsAClip())
                    {
                        OnClicClip(ret);
                    }
                });
        }

        static public void OnClicButtonAddShape()
        {
            float posMs = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();
            // Shape clips reserve ShapeClipDurationMS on the chosen line, and their item comes
            // from FileExplorer.GetItemNewShape.
            MainLogicEditeur.mTimeLine.GetFirstAvailableLineToAddClipAtGivenPosOrCreateNewLine(posMs, MimeVex.Settings.ShapeClipDurationMS,
                (VideoLine vl) =>
                {
                    var ret = (ShapeItem)MainLogicEditeur.mTimeLine.AddVideoInTimeline(vl, posMs, FileExplorer.GetItemNewShape());

                    UndoManager.RecStartEndState<BaseItem>(ret, eUndoAction.Add_CLIP);

                    if (ret.IsAClip())
                    {
                        OnClicClip(ret);
                    }
                });
        }

        static public void OnClicButtonAddJump()
        {
            float posMs = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();
            // Jump clips use the same zero-duration point-clip steps as the quiz clip.
            MainLogicEditeur.mTimeLine.GetFirstAvailableLineToAddClipAtGivenPosOrCreateNewLine(posMs, 0.0f,
                (VideoLine vl) =>
                {
                    var ret = MainLogicEditeur.mTimeLine.AddPonctualClipInTimeline(vl, posMs, MimeVex.eInteractionType.Jump);

                    UndoManager.RecStartEndState(ret, eUndoAction.Add_CLIP);

                    if (ret.IsAClip())
                    {
                        OnClicClip((ClipItem)ret);
                    }
                });
        }

        static public void OnClicButtonAddButton()
        {
            float posMs = MainLogicEditeur.mTimeLine.GetCurrentPositionMs();
            // Button clips reserve ButtonClipDurationMS, and their item comes from
            // FileExplorer.GetItemNewButton.
            MainLogicEditeur.mTimeLine.GetFirstAvailableLineToAddClipAtGivenPosOrCreateNewLine(posMs, MimeVex.Settings.ButtonClipDurationMS,
                (VideoLine vl) =>
                {
                    var ret = (ButtonItem)MainLogicEditeur.mTimeLine.AddVideoInTimeline(vl, posMs, FileExplorer.GetItemNewButton());

                    UndoManager.RecStartEndState<BaseItem>(ret, eUndoAction.Add_CLIP);

                    if (ret.IsAClip())
                    {
                        OnClicClip(ret);
                    }
                });
        }

        static public void OnSelectVideoFileOnExplorer(itemTree it)
        {
            // Selecting a file in the explorer loads it into the chutier preview player. Video,
            // audio and image files each have their own loader.
            MainLogicEditeur.LoadVideoOnLecteurVideoChutier(it.path);
        }

        static public void OnSelectAudioFileOnExplorer(itemTree it)
        {
            MainLogicEditeur.LoadAudioOnLecteurVideoChutier(it.path);
        }

        static public void OnSelectImageFileOnExplorer(itemTree it)
        {
            MainLogicEditeur.LoadImageOnLecteurVideoChutier(it.path);
        }

        static public void OnSelectTextZoneFileOnExplorer(itemTree it)
        {
            // Text zones, sequences, unknown files and error entries all use the generic loader,
            // which is also given the item's fileType.
            MainLogicEditeur.LoadGenericFileOnLecteurVideoChutier(it.path, it.fileType);
        }

        static public void OnSelectSequenceFileOnExplorer(itemTree it)
        {
            MainLogicEditeur.LoadGenericFileOnLecteurVideoChutier(it.path, it.fileType);
        }

        static public void OnSelectUnknowFileOnExplorer(itemTree it)
        {
            MainLogicEditeur.LoadGenericFileOnLecteurVideoChutier(it.path, it.fileType);
        }

        static public void OnSelectErrorFileOnExplorer(itemTree it)
        {
            MainLogicEditeur.LoadGenericFileOnLecteurVideoChutier(it.path, it.fileType);
        }

        static public void OnDeleteVideoFileOnExplorer()
        {
        }

        static public void OnDoubleClicSequenceFileOnExplorer(itemTree it)
        {
            // A double-click loads the sequence file directly, with no prompt to save the sequence
            // currently open.
            SequenceManager.Load(it.path);
        }


        // Clic du bouton poubelle sous clip oudans timeline marker ou une ligne
        static public void OnClicDeleteItemInLine(BaseItem item)
        {
            // A selected graphical clip is unselected before it is removed, so the selection does
            // not keep a reference to a removed object.
            if (item.IsAGraphicalClip() && MainLogicEditeur.IsSelectedClip((ClipItem)item) == true)
            {
                SelectionManager.UnSelect(((ClipItem)item).go);
            }

            // On video and audio lines, the item is treated as a clip. A clip that carries an
            // interaction is handed to InteractionsManager.RemoveInteraction instead of being
            // removed from its line directly.
            if ((item.baseLine.typeLine == eLineType.Video || item.baseLine.typeLine == eLineType.Audio))
            {
                var cliclip = (ClipItem)item;
                if (cliclip.mInteraction == null)
                {
                    item.baseLine.RemoveItemInLine(item);
                }
                else
                {
                    MimeVex.InteractionsManager.RemoveInteraction(cliclip.mInteraction);
                }
            }
            else
            {
                // Items on any other line type, such as markers, are removed from their line
                // directly.
                item.baseLine.RemoveItemInLine(item);
            }

            // Refresh UI on right side
            ZoneOptions.OpenWindow(ZoneOptions.eWindowType.FileExplorer);
        }

        static public void OnUnselectAll()
        {
            UnityEngine.Debug.Log("OnUnselectAll");
            // Only when the last selected item is compatible with the clip type is the options
            // panel switched back to the file explorer and its filter cleared. Other kinds of
            // selection leave the panel as it is.
            var item = SelectionManager.GetLastSelectableItem();
            if (item != null && SelectionManager.IsCompatible(item.type, eSelectionItemType.Clip))
            {
                ZoneOptions.OpenWindow(ZoneOptions.eWindowType.FileExplorer);// une fois sur le clip ok
                FileExplorer.RemoveFilter();
            }
        }

        static public void ClicOrDragOnLines(bool dragInsteadClic, BaseLine line)
        {
            // The mouse position is converted to a timeline time. With Shift held, snapping may
            // replace it: if Aimentation finds a target within VideoLineAimentationPixelsLen, its
            // t1 is used. For example, a click at 5230 ms near an object at 5000 ms seeks to 5000.
            float posMS = MainLogicEditeur.mTimeLine.ConvertMousePositionToMs();

            float t1, t2;
            if (Input.GetKey(KeyCode.LeftShift) && AimentationTools.Aimentation(AimentationTools.eTypeOfObjectToAimentated.Curseur, posMS, Settings.VideoLineAimentationPixelsLen, out t1, out t2))
            {
                posMS = t1;
            }

            // The player seeks to the chosen time, and the selection is then cleared, so clicking
            // an empty part of the lines also deselects everything.
            MainLogicEditeur.mTimeLine.lecteurVideoTimeline.ManualSeekAtMs(posMS, null);
            SelectionManager.UnSelectAll();
        }

        static public void OnClicClipScreen(MediaItem item)
        {
            // Clicks on a media clip, shape, text or button drawn on the video screen all forward
            // to OnClicClip, so they select exactly as a click on the timeline does.
            OnClicClip(item);
        }
        static public void OnClicShapeScreen(ShapeItem item)
        {
            OnClicClip(item);
        }
        static public void OnClicTextScreen(TextItem item)
        {
            OnClicClip(item);
        }
        static public void OnClicBoutonScreen(ButtonItem item)
        {
            OnClicClip(item);
        }

        static public void OnClicClip(ClipItem item)
        {
            UnityEngine.Debug.Log("OnClicClip");
            // Holding Shift adds the clip to the selection, and without it the clip replaces the
            // selection. The options panel then opens for the clip's type.
            SelectionManager.Select(item.go, Input.GetKey(KeyCode.LeftShift));
            ZoneOptions.OpenWindowByClipItem(item);
        }

        static public void OnSelectClip(ClipItem item)
        {
            // Video and image clips have their borders drawn by their VideoLine's display. Shapes,
            // text zones and buttons draw their own borders. Any other clip type gets no border.
            if (item.itemType == eLineItemType.Video || item.itemType == eLineItemType.Image)
            {
                ((VideoLine)(item.clipLine)).ShowVideoDisplayBorders(true);
            }
            if (item.itemType == eLineItemType.Shape || item.itemType == eLineItemType.TextZone || item.itemType == eLineItemType.Bouton)
            {
                ((GraphicItem)item).ShowBorders(true);
            }
        }

        static public void OnUnSelectClip(ClipItem item)
        {
            // Mirrors OnSelectClip so that each border shown on selection is hidden again on
            // unselection.
            if (item.itemType == eLineItemType.Video || item.itemType == eLineItemType.Image)
            {
                ((VideoLine)(item.clipLine)).ShowVideoDisplayBorders(false);
            }
            if (item.itemType == eLineItemType.Shape || item.itemType == eLineItemType.TextZone || item.itemType == eLineItemType.Bouton)
            {
                ((GraphicItem)item).ShowBorders(false);
            }
        }

        static public void OnClicMaskNewSequence()
        {
            // Clicking the no-sequence mask goes through the full OnNewSequence flow, including
            // its save prompt.
            OnNewSequence();
        }

        static public void OnClicAddNewLine()
        {
            // The undo step is recorded after the line is created, because the new line object is
            // what gets recorded.
            var newline = MainLogicEditeur.mTimeLine.AddVideoLine(-1);
            UndoManager.RecStartEndState(newline, eUndoAction.AddVideoLine);
        }

        static public void OnClicDeleteLine(ClipLine cl)
        {
            // The undo step is recorded before the deletion, while the line and its contents still
            // exist to be captured.
            UndoManager.RecStartEndState((VideoLine)cl, eUndoAction.DeleteVideoLine);
            MainLogicEditeur.mTimeLine.DeleteVideoLine(cl);
        }

        /// <summary>
        /// Called when toggling visualisation state flag
        /// </summary>
        static public void OnClicVideoButtonVideoLine(VideoLine vl)
        {
            // The flag is switched first, and the timeline end is then recomputed, because
            // GetVideoMax drives the save prompts and the marker clamping. The line is redrawn
            // last so it shows the new flag.
            vl.SwitchVisualisationFlagState();
            MainLogicEditeur.mTimeLine.OnVideosPlacementChange_ReComputeVideoMax();
            vl.UpdateDisplay();
        }

        /// <summary>
        /// Called when toggling audio flag state
        /// </summary>
        static public void OnClicSoundButtonClipLine(ClipLine cl)
        {
            // Same order as the visualisation toggle, but for the line's audio flag.
            cl.SwitchAudioFlagState();
            MainLogicEditeur.mTimeLine.OnVideosPlacementChange_ReComputeVideoMax();
            cl.UpdateDisplay();
        }

        static public void OnSelectSkin(Skin skin)
        {
            // The tags UI is rebuilt after the skin changes, so tags already shown pick up the new
            // skin.
            SkinManager.SelectSkin(skin.mName);
            MimeVex.TagsManager.RebuildTagsUI();
        }

        public static void OnAddCategorie(MimeVex.Categorie parent_cat, System.Action<bool> cbEnd)
        {
            // cbEnd gets true after the category is added and false on cancel. An empty name
            // returns without adding anything and without calling cbEnd, so the caller receives no
            // notice in that case.
            WindowDialog.Open(WindowDialog.eType.NomDeCategorie, (DialogBox.eResponse rep, object[] parametres) =>
            {
                switch (rep)
                {
                    case DialogBox.eResponse.OK:
                        var catName = (parametres != null) ? ((string)(parametres[0])) : string.Empty;
                        if (string.IsNullOrEmpty(catName))
                        {
                            return;
                        }

                        MimeVex.CategoriesManager.AddCategorie(parent_cat, catName);
                        if (cbEnd != null)
                            cbEnd(true);
                        break;
                    case DialogBox.eResponse.CANCEL:
                        if (cbEnd != null)
                            cbEnd(false);
                        break;
                }
            });
        }
        public static void OnSuppCategorie(MimeVex.Categorie cat, System.Action cbEnd)
        {
            // The category is removed at once, with no confirmation, before cbEnd is called.
            MimeVex.CategoriesManager.RemoveCategorie(cat);
            if (cbEnd != null)
                cbEnd();
        }
        public static void OnEditCategorie(MimeVex.Categorie cat, System.Action<bool> cbEnd)
        {
            // Same callback rules as OnAddCategorie. The naming dialog is pre-filled with the
            // category's current label through the trailing argument.
            WindowDialog.Open(WindowDialog.eType.NomDeCategorie, (DialogBox.eResponse rep, object[] parametres) =>
            {
                switch (rep)
                {
                    case DialogBox.eResponse.OK:
                        var catName = (parametres != null) ? ((string)(parametres[0])) : string.Empty;
                        if (string.IsNullOrEmpty(catName))
                        {
                            return;
                        }

                        MimeVex.CategoriesManager.RenameCategorie(cat, catName);
                        if (cbEnd != null)
                            cbEnd(true);
                        break;
                    case DialogBox.eResponse.CANCEL:
                        if (cbEnd != null)
                            cbEnd(false);
                        break;
                }
            }, cat.mLabel);
        }


        public static void OnCategorieNameAlreadyExist(string name)
        {
            // Both category-name errors show a fixed localised message.
            DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_019"));
        }

        public static void OnCategorieNameBad(string name)
        {
            DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_020"));
        }

        public static void OnReadSequenceFileBadVersion(string editorVersion, string sequenceFileVersion)
        {
            // The localised template's placeholders are filled in this order: %1% with the
            // sequence file's version, %2% with the editor version, %3% with LECTEUR_VERSION, and
            // %4% with the minimal supported file version, turned into text by the "" +
            // concatenation.
            var errTxt = Localisation.GetString("Dialog_ERROR_017");
            errTxt = errTxt.Replace("%1%", sequenceFileVersion);
            errTxt = errTxt.Replace("%2%", editorVersion);
            errTxt = errTxt.Replace("%3%", Settings.LECTEUR_VERSION);
            errTxt = errTxt.Replace("%4%", "" + Settings.LECTEUR_SUPPORTED_MINIMAL_FVO_FILE_VERSION);

            DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, errTxt);
            // The same filled-in text is also sent as the analytics payload.
            GA.OnEvent(GA.eEvent.EditorReadSequenceFileBadVersion, errTxt);
        }


        public static void OnClicMode()
        {
            // After the mode switch, tag and interaction states are reset before any display
            // update. This stops a tag or interaction from carrying its open state from the
            // previous mode into the redraw.
            MainLogicEditeur.SwitchMode();
            MimeVex.TagsManager.ResetTagsState();
            MimeVex.InteractionsManager.ResetTagsState();
            MimeVex.TagsManager.UpdateDisplay();
            MimeVex.InteractionsManager.UpdateDisplay();
            MimeVex.TextZoneClipManager.UpdateDisplay();
            MimeVex.ShapeManager.UpdateDisplay();

            GA.OnEvent(GA.eEvent.EditorSwitchMode);
        }

        public static void OnAddExport(ExportItem it)
        {
            // Adding an export here only reports an analytics event.
            GA.OnEvent(GA.eEvent.EditorExport);
        }
        public static void OnSuppExport(ExportItem it)
        {
            // Deleting an export is delegated directly to ExportsManager.
            ExportsManager.DeleteExport(it);
        }

        public static void OnExportSuccess(ExportItem it)
        {
            GA.OnEvent(GA.eEvent.EditorOnExportSuccess);
        }

        public static void OnExportFail(ExportItem it)
        {
            // The output log and error log are joined with a newline and sent together as the
            // analytics payload for the failure.
            var log = it.mOutputLog + "\n" + it.mErrorLog;
            GA.OnEvent(GA.eEvent.EditorOnExportFail, log);
        }

        public static void OnExportFvoDone()
        {
            // Both FVO export results are shown as fixed localised messages.
            DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_MSG_006"));
        }
        public static void OnExportFvoFail()
        {
            DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_021"));
        }

        public static void OnOpenCloudExport(ExportItem it, string token)
        {
            // Without a token, nothing is opened.
            if (string.IsNullOrEmpty(token))
            {
                return;
            }
            // The token is placed after the '#' in the address, in its fragment part, which
            // browsers do not send to the server in the request.
            Application.OpenURL(Settings.GetHostServerApi() + "login-ok?url=video#" + token);
        }


        public static void OnOpenFolderExport(ExportItem it)
        {
            // Opens the export's output folder with the same shell-open steps as
            // OnOpenFolderProject, and does nothing if the folder is missing.
            if (Directory.Exists(it.mPath) == false)
                return;

            var proc = new Process();
            proc.StartInfo.FileName = it.mPath;
            proc.StartInfo.Arguments = string.Empty;
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            proc.StartInfo.UseShellExecute = true;
            proc.StartInfo.RedirectStandardOutput = false;
            proc.StartInfo.RedirectStandardError = false;
            proc.Start();
        }

        public static void OnClicLogOutputExport(ExportItem it)
        {
            // The text uses Unity rich-text color tags for the three headings, with the command
            // line, output log and error log separated by blank lines.
            var str = string.Empty;
            str += "<color=red>Command line:</color>\n" + it.mCommandLine;
            str += "\n\n";
            str += "<color=red>Log outout:</color>\n" + it.mOutputLog;
            str += "\n\n";
            str += "<color=red>Log error:</color>\n" + it.mErrorLog;
            DialogBox.Open(DialogBox.eType.BigMessage, null, str);
        }

        public static void OnUpload(ExportItem it)
        {
            // Uploading requires a logged-in user; otherwise an error dialog is shown and nothing
            // is uploaded.
            if (!SessionManager.IsUserConnected())
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_INFO"), Localisation.GetString("Dialog_MSG_017"));
                return;
            }

            var isAlreadyHere = false;
            List<Webservice.ContenuEditeur> list = SessionManager.BuildContenusList();
            // The export's content is looked up by title, and the index found is used in the list
            // from BuildContenusList, so both calls must order contents the same way. A negative
            // index means no content with that title exists yet.
            var contentIndex = SessionManager.FindIndexInContentListByTitre(it.GetCurrentContenu());
            if (contentIndex >= 0)
            {
                if (list[contentIndex].LangueExist(it.GetCurrentLanguage()))
                    isAlreadyHere = true;
            }

            // If that content already has the export's language, a confirmation with %langage% and
            // %contenu% filled in is shown first. Only OK uploads.
            if (isAlreadyHere)
            {
                var strErr = Localisation.GetString("Dialog_MSG_018");
                strErr = strErr.Replace("%langage%", it.GetCurrentLanguage());
                strErr = strErr.Replace("%contenu%", it.GetCurrentContenu());
                DialogBox.Open(DialogBox.eType.MessageOkCancel, (DialogBox.eResponse rep, object[] parametres) =>
                {
                    switch (rep)
                    {
                        case DialogBox.eResponse.OK:
                            it.UploadIfAuthorized(() => { });
                            break;
                        case DialogBox.eResponse.CANCEL:
                            break;
                    }
                }, Localisation.GetString("Dialog_INFO"), strErr);
            }
            else
            {
                it.UploadIfAuthorized(() => { });
            }
        }

        public static void OnEditeurSeek(float ms, bool manualSeek)
        {
            // Only manual seeks close open tags and interactions, so ordinary playback leaves them
            // open.
            if (manualSeek)
            {
                MimeVex.TagsManager.CloseAllTags();
                MimeVex.InteractionsManager.CloseAllTags();
            }
        }

        public static void OnScreenSizeChange()
        {
            // The video ratio is set before the player planes are rebuilt, so they use the current
            // ratio. The tag scale factor, text zones and shapes are then updated for the new
            // size.
            MainLogicEditeur.mTimeLine.lecteurVideoTimeline.SetVideoRatio(MimeVex.Settings.VideoRatio);
            MainLogicEditeur.mTimeLine.lecteurVideoTimeline.UpdateAllPlaneUI();
            MimeVex.TagsManager.UpdateTagsUIFactor();
            MimeVex.TextZoneClipManager.Redraw();
            MimeVex.ShapeManager.Redraw();
        }

        public static void OnNotImplemented(string str = "")
        {
            // The optional detail string is added on a new line below the localised notice, and a
            // warning is also written to the Unity log.
            DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Warning, null, Localisation.GetString("Dialog_INFO"), Localisation.GetString("Dialog_NOT_IMPLENTED") + "\n" + str);
            Debug.LogWarning("NOT IMPLEMENTED");
        }
    }

}
