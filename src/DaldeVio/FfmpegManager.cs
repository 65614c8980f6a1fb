/*
 * Builds an ffmpeg command that renders stacked video tracks and audio tracks into one exported
 * file, writes its filter graph to a script file, and can start ffmpeg as a separate process.
 * Command first appends every input (-i) in a fixed order, then builds a filter graph that refers
 * to those inputs by number, so the input loops and the filter loops over each list must stay in
 * step. The three CommandLineAdd helpers each append one input to the shared command string and
 * return that fragment for the readable trace. The returned FfmpegItem wraps the process and
 * decides whether Kill has any effect.
 */
using MimeVex;
using static DaldeVio.nsExportManager.ExportItem;
using DaldeVio.nsVideoLine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace DaldeVio
{
    public class FfmpegManager
    {
        /// <summary>
        /// Pairs a started ffmpeg process with text buffers for its output; mKillAuthorised is
        /// fixed at construction and gates Kill.
        /// </summary>
        public class FfmpegItem
        {
            public Process mProcess;
            /// <summary>
            /// mSbOutput and mSbError are filled only by the stream handlers that CommandOLD
            /// attaches; Command attaches none.
            /// </summary>
            public StringBuilder mSbOutput;
            public StringBuilder mSbError;
            /// <summary>
            /// Latest stderr line, written only by CommandOLD's error handler.
            /// </summary>
            public string mLastLine;
            public bool mKillAuthorised;
            //--

            public FfmpegItem(Process p, bool killAuthorised)
            {
                mProcess = p;
                mSbOutput = new StringBuilder();
                mSbError = new StringBuilder();
                mKillAuthorised = killAuthorised;
            }

            public bool HasExited()
            {
                // Process.HasExited throws when no process was ever started for this object.
                return mProcess.HasExited;
            }

            /// <summary>
            /// Does nothing for an item created with kill not authorised, which is how Command
            /// builds items in debug mode, so that ffmpeg keeps running in its visible window.
            /// </summary>
            public void Kill()
            {
                if (!mKillAuthorised)
                    return;

                if (mProcess != null)
                    mProcess.Kill();
            }
        }

        public FfmpegManager()
        {
        }

        /// <summary>
        /// Each inner list is one track whose items play one after another, and tracks stack in
        /// list order. Returns null when the ffmpeg executable is missing, when the video list is
        /// null or empty, or when only the command line was requested; in the last case the out
        /// strings are filled. listPistesAudios must be non-null, and every item path must be
        /// non-empty because its first character is read.
        /// </summary>
        public static FfmpegItem Command(List<List<cVideoSource>> listPistesVideos, List<List<cVideoSource>> listPistesAudios, string sequenceName,
            bool generateFfmpegCommandLineButNotExecute, out string oCommandLine, out string oHumanReadableCommandLine, bool debugMode)
        {
            oCommandLine = string.Empty;
            oHumanReadableCommandLine = string.Empty;

            if (!File.Exists(Settings.FfmpegPath))
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_ERROR_003") });
                return null;
            }

            if (listPistesVideos == null || listPistesVideos.Count == 0)
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_ERROR_004") });
                return null;
            }

            // ---  Calcul de la durée de export video
            float forcedDuration = 0f;

            // Creation de la string inputs
            string commandLinecurrent = "-y ";  //  On ajoute un -y apres le ffmpeg , pour sonsigner un overwrite de la sortie

            string stringTmp = string.Empty;

            oHumanReadableCommandLine += "\nSOURCES VIDEOS\n";
            // First pass over video tracks: a '#' colour item adds one input, and a file item adds
            // two (a transparent black back, then the file), in exactly the order the filter pass
            // numbers them.
            for (int nbLine = 0; nbLine < listPistesVideos.Count; nbLine++)
            {
                var listPisteVideo = listPistesVideos[nbLine];

                // forcedDuration ends as the largest endMs over every video and audio item, and is
                // used here only in the final log line, in seconds.
                foreach (var video in listPisteVideo)
                {
                    // Recuperation de la duration totale de la video (la plus grande)
                    if (video.endMs >= forcedDuration)
                        forcedDuration = video.endMs;

                    // Sources video
                    //--
                    if (video.path[0] == '#')
                    {
                        // The text after '#' goes straight into the lavfi colour source, which
                        // lasts localLenMs and has its alpha set to zero by the format argument.
                        string color = video.path.Substring(1);
                        stringTmp = CommandLineAddInputColor(ref commandLinecurrent, color, Settings.VideoResolution, (int)video.localLenMs, "argb,colorchannelmixer=aa=0");
                        oHumanReadableCommandLine += "#Color Video\n";
                        oHumanReadableCommandLine += stringTmp + "\n\n";
                    }
                    else //  Piste Video
                    {
                        // Ajout d'un back transparent pour permettre aux videos suivantes de pouvoir etre rendues en alphachannel (
                        // si on ne fait pas ca,- les videos suivantes ne seront pas en alpha, car il ne processe pas l'alpha)
                        stringTmp = CommandLineAddInputColor(ref commandLinecurrent, "black", Settings.VideoResolution, 0, "argb,colorchannelmixer=aa=0");
                        // The back above is created with duration 0, so no d= is added and the
                        // source never ends on its own; a trim or the overlay's shortest option in
                        // the filter pass decides where it stops.
                        oHumanReadableCommandLine += "#Video (pour Back overlay de la suivante)\n";
                        oHumanReadableCommandLine += stringTmp + "\n\n";

                        stringTmp = CommandLineAddInputVideo(ref commandLinecurrent, video.path);
                        oHumanReadableCommandLine += "#Video\n";
                        oHumanReadableCommandLine += stringTmp + "\n\n";
                    }
                }
            }

            // Sources Audios
            //--
            oHumanReadableCommandLine += "\nSOURCES AUDIOS\n";
            // Audio inputs follow all video inputs. The audio filter pass advances its input
            // number by one per item, so it relies on one input per item here, in this same order.
            foreach (var listPisteAudio in listPistesAudios)
            {
                foreach (var audio in listPisteAudio)
                {
                    if (audio.endMs >= forcedDuration)
                        forcedDuration = audio.endMs;

                    // Muted items and '#' items get a silent source of localLenMs instead of any
                    // file audio.
                    if (audio.path[0] == '#' || audio.mute)
                    {
                        string color = audio.path.Substring(1);
                        stringTmp = CommandLineAddInputSilence(ref commandLinecurrent, (int)audio.localLenMs);
                        oHumanReadableCommandLine += "#Audio Silence\n";
                        oHumanReadableCommandLine += stringTmp + "\n\n";
                    }
                    else
                    {
                        // Video and audio items take the sound from the file itself, and an image
                        // item gets silence of its own length.
                        if (audio.itemType == eLineItemType.Video || audio.itemType == eLineItemType.Audio)
                            stringTmp = CommandLineAddInputVideo(ref commandLinecurrent, audio.path);

                        if (audio.itemType == eLineItemType.Image)
                            stringTmp = CommandLineAddInputSilence(ref commandLinecurrent, (int)audio.localLenMs);

                        oHumanReadableCommandLine += "#Audio from line " + audio.itemType + "\n";
                        oHumanReadableCommandLine += stringTmp + "\n\n";
                    }
                }
            }

            //-- FFMPEG for VIDEO
            //--
            int indexSrcGlobal = 0;
            // indexSrcGlobal is the ffmpeg input number where the current track's inputs start;
            // indexSrcCurrentLine numbers the items of a track and is used only to build unique
            // labels.
            int indexSrcCurrentLine;
            // Accumulates the whole filter graph that is later written to the script file.
            string stringTmp2 = string.Empty;

            //// Creation des pistes videos
            oHumanReadableCommandLine += "\nFILTRES VIDEOS\n";
            // Receives each finished track's output label for the overlay chain below.
            List<string> overlayList = new List<string>();

            List<cVideoSource> videoSourceInvalidPreventTestAfter = new List<cVideoSource>();

            for (int nbLine = 0; nbLine < listPistesVideos.Count; nbLine++)
            {
                oHumanReadableCommandLine += "\n\n  LINE " + nbLine + "\n";
                var piste = listPistesVideos[nbLine];
                indexSrcCurrentLine = 0;
                // Counts the inputs this track uses: one per colour item and two per file item.
                // Example: a track [colour, file] starting at input 0 uses 0 for the colour, 1 for
                // the black back and 2 for the file, ends at 3, and indexSrcGlobal then grows by
                // 3.
                int indexSrcCurrentLine1 = 0;
                string stringSrcSeq = string.Empty;
                oHumanReadableCommandLine += "  On CONCAT toutes les sources de cette LINE\n";
                foreach (var video in piste)
                {
                    // Sources Video
                    //--

                    string spMp4 = ((int)Settings.VideoResolution.x) + "x" + ((int)Settings.VideoResolution.y);
                    string spMp4bis = ((int)Settings.VideoResolution.x) + ":" + ((int)Settings.VideoResolution.y);

                    // Back : Decoupe de la video
                    // fifo (généré 100.000 images en memoire comme meem seriae que pour les video)
                    if (video.path[0] == '#')
                    {
                        // A colour input is cut from localStartMs for localLenMs and retimed to
                        // start at zero for the concat; for example, 1500 and 2000 ms give
                        // trim=start=1.5:duration=2.
                        float start = video.localStartMs / 1000.0f;
                        float duration = video.localLenMs / 1000.0f;
                        stringTmp = "[" + (indexSrcGlobal + indexSrcCurrentLine1) + ":v]trim=start=" + start.ToString(CultureInfo.InvariantCulture) + ":duration=" + duration.ToString(CultureInfo.InvariantCulture) + ",setpts=PTS-STARTPTS[pisteVideo" + nbLine + "_VIDEO_" + indexSrcCurrentLine + "];";
                        stringTmp2 += stringTmp;
                        oHumanReadableCommandLine += "    Source Couleur: " + stringTmp + "\n\n";
                    }
                    else
                    {
                        // The item's own pixel size, used to scale the file before it is placed on
                        // the full-resolution back.
                        string spSrcVideoAndImage = ((int)video.size.x) + "x" + ((int)video.size.y);

                        // Preparation des videos source - scale + crop + trim
                        float start = video.localStartMs / 1000.0f;
                        float duration = video.localLenMs / 1000.0f;

                        string rezBack = string.Empty;
                        string rezFront = string.Empty;

                        // Image: the back is trimmed to the item length, and the image is scaled,
                        // or passed through with null when it already matches the output and is
                        // centred; the image itself is not trimmed.
                        if (video.itemType == eLineItemType.Image)
                        {
                            rezBack = "[" + (indexSrcGlobal + indexSrcCurrentLine1) + ":v]trim=start=0:duration=" + duration.ToString(CultureInfo.InvariantCulture) + ",fifo[pisteVideo" + nbLine + "_VIDEO_" + indexSrcCurrentLine + "_BACK]";
                            // Moves from the back input to the file input that follows it.
                            indexSrcCurrentLine1++;
                            if (video.ItemIsSameSizeLikeOutputAndPerfectlyCentered())
                                rezFront = "[" + (indexSrcGlobal + indexSrcCurrentLine1) + ":v]null[pisteVideo" + nbLine + "_VIDEO_" + indexSrcCurrentLine + "_FRONT]";
                            else
                                rezFront = "[" + (indexSrcGlobal + indexSrcCurrentLine1) + ":v]scale=" + spSrcVideoAndImage + "[pisteVideo" + nbLine + "_VIDEO_" + indexSrcCurrentLine + "_FRONT]";
                        }
                        else
                        {
                            // Video: the back stays unbounded, and the file is scaled unless it
                            // already fits, then cut to its window and retimed to start at zero.
                            rezBack = "[" + (indexSrcGlobal + indexSrcCurrentLine1) + ":v]fifo[pisteVideo" + nbLine + "_VIDEO_" + indexSrcCurrentLine + "_BACK]";
                            indexSrcCurrentLine1++;
                            if (video.ItemIsSameSizeLikeOutputAndPerfectlyCentered())
                                rezFront = "[" + (indexSrcGlobal + indexSrcCurrentLine1) + ":v]trim=start=" + start.ToString(CultureInfo.InvariantCulture) + ":duration=" + duration.ToString(CultureInfo.InvariantCulture) + ",setpts=PTS-STARTPTS[pisteVideo" + nbLine + "_VIDEO_" + indexSrcCurrentLine + "_FRONT]";
                            else
                                rezFront = "[" + (indexSrcGlobal + indexSrcCurrentLine1) + ":v]scale=" + spSrcVideoAndImage + ",trim=start=" + start.ToString(CultureInfo.InvariantCulture) + ":duration=" + duration.ToString(CultureInfo.InvariantCulture) + ",setpts=PTS-STARTPTS[pisteVideo" + nbLine + "_VIDEO_" + indexSrcCurrentLine + "_FRONT]";
                        }

                        // Puis fusion des 2 piste en les decalant
                        // useFirstEndingStream:
                        // 0 : la fin de la video en sortie sera la fin de la video la plus longue (avec image transparente pour la continuité du back)
                        // 1 : la fin de la video en sortie sera la fin de la la video de FRONT si != NULL
                        // De base utilisation de 1, si c'est une image, on prend le temps de la video du background, sinon, de celui de la video devant
                        int useFirstEndingStream = video.itemType == eLineItemType.Image ? 0 : 1;
                        // Places the front's top-left corner at video.position on the back. The
                        // result gets the same per-item label a colour item produces directly, so
                        // concat treats both kinds alike.
                        string rezOverlay = "[pisteVideo" + nbLine + "_VIDEO_" + indexSrcCurrentLine + "_BACK] [pisteVideo" + nbLine + "_VIDEO_" + indexSrcCurrentLine + "_FRONT]" + " overlay=x=" + video.position.x.ToString(CultureInfo.InvariantCulture) + ":y=" + video.position.y.ToString(CultureInfo.InvariantCulture) + ":shortest=" + useFirstEndingStream + "[pisteVideo" + nbLine + "_VIDEO_" + indexSrcCurrentLine + "];";

                        stringTmp = rezBack + ";" + rezFront + ";" + rezOverlay;

                        oHumanReadableCommandLine += "    Source Video (Overlay Back+Front): " + stringTmp + "\n\n";

                        stringTmp2 += stringTmp;
                    }

                    // Each item, colour or file, contributes one segment label, so the concat
                    // below receives piste.Count inputs in timeline order.
                    stringSrcSeq += "[pisteVideo" + nbLine + "_VIDEO_" + indexSrcCurrentLine + "]";

                    indexSrcCurrentLine++;
                    // Counts the item's last input; with the increment inside the file branch,
                    // this gives two inputs per file item and one per colour item.
                    indexSrcCurrentLine1++;
                }

                //--

                // Puis CONCAT pour créér une piste "complete"
                stringTmp = stringSrcSeq + " concat=n=" + piste.Count + ":v=1:a=0 [pisteVideo" + nbLine + "];";
                // concat joins the segments end to end into pisteVideo{line}, video only, so a
                // track's length is the sum of its segment lengths.
                stringTmp2 += stringTmp;
                oHumanReadableCommandLine += "    CONCAT: " + stringTmp + "\n\n\n";

                overlayList.Add("[pisteVideo" + nbLine + "]");
                // The next track's inputs start right after this track's last input.
                indexSrcGlobal += indexSrcCurrentLine1;
            }

            // Puis Overlay sur les pistes
            oHumanReadableCommandLine += "  OVERLAY sur les pistes precedement générées\n";
            // Tracks are stacked in list order with track 0 at the bottom. For three tracks,
            // [pisteVideo0][pisteVideo1] gives [overlay0], then [overlay0][pisteVideo2] gives
            // [overlay1], which is converted into [v]. With shortest=1, each step ends with the
            // shorter of its two layers.
            if (overlayList.Count >= 2)
            {
                string currentOverlay = overlayList[0];
                overlayList.RemoveAt(0);
                int indexOverlay = 0;
                while (overlayList.Count > 0)
                {
                    stringTmp = currentOverlay + overlayList[0] + " overlay=shortest=1:x=0:y=0 [overlay" + indexOverlay + "];";
                    stringTmp2 += stringTmp;
                    oHumanReadableCommandLine += "    add overlay: " + stringTmp + "\n";

                    currentOverlay = "[overlay" + indexOverlay + "]";
                    overlayList.RemoveAt(0);
                    indexOverlay++;
                }
                // On reformat en YUV420 YUV420 columns first and then rows (ffmpeg -pix_fmts)
                stringTmp = currentOverlay + "format=pix_fmts=yuv420p|rgb24[v]";
                stringTmp2 += stringTmp;
                oHumanReadableCommandLine += "    add overlay: " + stringTmp + "\n\n";
            }
            else if (overlayList.Count == 1) // On a une seule piste
            {
                // On reformat en YUV420 YUV420 columns first and then rows (ffmpeg -pix_fmts)
                stringTmp = "[pisteVideo0]" + "format=pix_fmts=yuv420p|rgb24[v]";
                stringTmp2 += stringTmp;
                oHumanReadableCommandLine += "    add overlay vide: " + stringTmp + "\n\n";
            }
            else // pas de piste
            {
                // On ne met pas de piste video
            }

            //  //-- FFMPEG for AUDIO
            //  //--

            oHumanReadableCommandLine += "\nFILTRES AUDIOS\n";
            // Collects each audio track's label as input for amix.
            string stringAudioToConcat = string.Empty;

            if (listPistesAudios.Count > 0)
            {
                // The video graph ends at [v] without a semicolon, so one is added before the
                // audio chains.
                stringTmp2 += ";";

                // Creation des pistes audios
                //--
                for (int nbLine = 0; nbLine < listPistesAudios.Count; nbLine++)
                {
                    oHumanReadableCommandLine += "  LINE " + nbLine + "\n";
                    indexSrcCurrentLine = 0;

                    var piste = listPistesAudios[nbLine];
                    // Counts this track's inputs, one per item, offset by indexSrcGlobal, which by
                    // now includes every video input and all earlier audio tracks.
                    int indexSrcCurrentLine2 = 0;
                    string srcSeqStringTmp = string.Empty;
                    foreach (var audio in piste)
                    {
                        // Sources Audio
                        //--
                        if (audio.path[0] == '#' || audio.mute)
                        {

                            // Silent and muted inputs pass through anull, so the segment keeps the
                            // silence source's own length of localLenMs.
                            stringTmp = "[" + (indexSrcCurrentLine2 + indexSrcGlobal) + ":a]anull[pisteAudio" + nbLine + "_AUDIO_" + indexSrcCurrentLine + "];";
                            stringTmp2 += stringTmp;
                            oHumanReadableCommandLine += "    Source null: " + stringTmp + "\n";
                        }
                        else
                        {
                            string spMp4 = ((int)Settings.VideoResolution.x) + "x" + ((int)Settings.VideoResolution.y);
                            string spMp4bis = ((int)Settings.VideoResolution.x) + ":" + ((int)Settings.VideoResolution.y);

                            float start = audio.localStartMs / 1000.0f;
                            float duration = audio.localLenMs / 1000.0f;
                            // Cuts the source window, applies the item's volume and restarts
                            // timestamps at zero; for example, localStartMs 2000, localLenMs 3000
                            // and volume 0.5 give atrim=start=2:duration=3,volume=0.5.
                            stringTmp = "[" + (indexSrcGlobal + indexSrcCurrentLine2) + ":a]" + "atrim=start=" + start.ToString(CultureInfo.InvariantCulture) + ":duration=" + duration.ToString(CultureInfo.InvariantCulture) + ",volume=" + audio.volume.ToString(CultureInfo.InvariantCulture) + ",asetpts=PTS-STARTPTS[pisteAudio" + nbLine + "_AUDIO_" + indexSrcCurrentLine + "];";

                            stringTmp2 += stringTmp;
                            oHumanReadableCommandLine += "    Source audio: " + stringTmp + "\n";

                        }
                        srcSeqStringTmp += "[pisteAudio" + nbLine + "_AUDIO_" + indexSrcCurrentLine + "]";

                        indexSrcCurrentLine++;
                        indexSrcCurrentLine2++;
                    }

                    //--

                    // Puis CONCAT pour créér une piste "complete"
                    stringTmp = srcSeqStringTmp + " concat=n=" + piste.Count + ":v=0:a=1 [pisteAudio" + nbLine + "];";
                    // concat joins the audio segments end to end into pisteAudio{line}, audio
                    // only.
                    stringTmp2 += stringTmp;
                    oHumanReadableCommandLine += "    CONCAT: " + stringTmp + "\n";

                    stringAudioToConcat += "[pisteAudio" + nbLine + "]";
                    indexSrcGlobal += indexSrcCurrentLine2;
                }

                // Mixes all audio tracks into [a]; duration=first makes the mix last as long as
                // audio track 0.
                stringTmp = stringAudioToConcat + " amix=inputs=" + listPistesAudios.Count + ":duration=first [a]";
                stringTmp2 += stringTmp;
                oHumanReadableCommandLine += "  MIX: " + stringTmp + "\n";
            }



            // Ecretitude du fichier de commande
            // Chemin complet de du fichier de filtre
            string filterPathname = Path.GetFullPath(Settings.ExportPath) + "/" + sequenceName + "/" + Settings.FilterFilename;
            // Ajout de l'argument relatif -filter_complex_script
            commandLinecurrent += " -filter_complex_script \"" + filterPathname + "\"";

            try
            {
                // Creates ExportPath/sequenceName when needed and writes the graph there, where
                // ffmpeg reads it through -filter_complex_script instead of taking it from the
                // argument string.
                Directory.CreateDirectory(Path.GetDirectoryName(filterPathname));
                File.WriteAllText(filterPathname, stringTmp2);
            }
            catch (Exception e)
            {
                // A write failure is logged and shown to the user, but the command is still built
                // and, unless only generation was requested, started.
                Debug.LogError(string.Empty + e.Message);
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_ERROR_023") + "\nDaldeVio.FfmpegManager.Command" });
            }

            oHumanReadableCommandLine += "\nFINAL\n";

            // -g 20 permet d'avoir le seek sur la heatmap en presque temps réel, sans -g on a des freeze
            // Seek LIVE (avec moins de performance), utilse -g20 dans les commandes
            if (Settings.UserVideoExportFfmpegGopSize <= 0)
                Settings.UserVideoExportFfmpegGopSize = 20;

            // A non-positive GOP setting is first replaced by 20 in Settings itself. [a] is mapped
            // only when audio tracks exist, because the graph defines it only then.
            if (listPistesAudios.Count > 0)
                stringTmp = " -map \"[v]\" -map \"[a]\" -g " + Settings.UserVideoExportFfmpegGopSize + " \"" + Path.GetFullPath(Settings.ExportPath) + "/" + sequenceName + "/" + Settings.ExportVideoName + "\"";
            else
                stringTmp = " -map \"[v]\" -g " + Settings.UserVideoExportFfmpegGopSize + " \"" + Path.GetFullPath(Settings.ExportPath) + "/" + sequenceName + "/" + Settings.ExportVideoName + "\"";
            commandLinecurrent += stringTmp;

            oHumanReadableCommandLine += stringTmp + "\n";

            // ADD PROGRESS
            commandLinecurrent += " -progress \"" + Path.GetFullPath(Settings.ExportPath) + "/" + sequenceName + "/" + Settings.ProgressFileName + "\"";

            // The command line is complete here; the -progress option has ffmpeg write key=value
            // progress lines to a file next to the export, which is the way to follow this run
            // because its streams are not captured.
            oCommandLine = commandLinecurrent;

            Debug.LogWarning("FFMPEG  Command: " + commandLinecurrent);

            Debug.LogWarning("Longeur finale theoroque du fichier de sortie: " + (forcedDuration / 1000.0f));

            // Generate-only mode returns null after both out strings are filled, without starting
            // anything.
            if (generateFfmpegCommandLineButNotExecute)
            {
                return null;
            }

            Process p = new Process();

            // In debug mode the item is created with kill disabled.
            FfmpegItem ffmpegItem = new FfmpegItem(p, debugMode ? false : true);

            p.StartInfo.FileName = Settings.FfmpegPath;
            p.StartInfo.Arguments = commandLinecurrent;
            p.StartInfo.WindowStyle = (debugMode ? ProcessWindowStyle.Normal : ProcessWindowStyle.Hidden);
            // With UseShellExecute true, nothing is redirected and no handlers are attached, so
            // the buffers of items from this method stay empty.
            p.StartInfo.UseShellExecute = true;

            // A false result from Start is only logged; the item is returned either way.
            bool statusOfStart = p.Start();

            if (statusOfStart == false)
            {
                Debug.LogError("Process Start error");
            }

            if (ffmpegItem == null)
                Debug.Log("Item Process NULL");

            return ffmpegItem;
        }

        /// <summary>
        /// Builds and starts a single-track variant that mixes one video sequence, the audio of
        /// those same videos, and each audio track. The graph goes inline with -filter_complex, and
        /// ffmpeg's output and error streams are captured into the returned item.
        /// </summary>
        public static FfmpegItem CommandOLD(List<cVideoSource> videoList, List<cVideoSource> audioList, List<List<cVideoSource>> listPistesAudios, string sequenceName, out string oCommandLine)
        {
            oCommandLine = string.Empty;

            if (!File.Exists(Settings.FfmpegPath))
            {
                DialogBox.Open(DialogBox.eType.Message, null, new object[] { Localisation.GetString("Dialog_ERROR_005") });
                return null;
            }

            string commandLinecurrent = "-y ";

            // Sources video
            foreach (var video in videoList)
            {
                // Colour inputs here get no format suffix, and the filter below passes them
                // through with null and no trim.
                if (video.path[0] == '#')
                    CommandLineAddInputColor(ref commandLinecurrent, video.path.Substring(1), Settings.VideoResolution, (int)video.localLenMs, string.Empty);
                else
                    CommandLineAddInputVideo(ref commandLinecurrent, video.path);
            }

            // Sources audio des videos
            foreach (var video in videoList)
            {
                // A second input per video supplies its audio, or silence when the video is muted
                // or a colour; these follow all video inputs, so their numbers start at
                // videoList.Count.
                if (video.path[0] == '#' || video.mute)
                    CommandLineAddInputSilence(ref commandLinecurrent, (int)video.localLenMs);
                else
                    CommandLineAddInputVideo(ref commandLinecurrent, video.path);
            }

            // Sources des pistes audios
            foreach (var listPisteAudio in listPistesAudios)
            {
                foreach (var audio in listPisteAudio)
                {
                    if (audio.path[0] == '#' || audio.mute)
                        CommandLineAddInputSilence(ref commandLinecurrent, (int)audio.localLenMs);
                    else
                        CommandLineAddInputVideo(ref commandLinecurrent, audio.path);
                }
            }

            int indexSrcGlobal = 0;
            // The inline graph opens with a quote here and is closed just before the -map options.
            commandLinecurrent += " -filter_complex \"";

            // Piste video : scale + crop + trim puis concat
            int indexSrc = 0;
            string srcSeq = string.Empty;
            foreach (var video in videoList)
            {
                if (video.path[0] == '#')
                {
                    commandLinecurrent += "[" + (indexSrcGlobal + indexSrc) + ":v]null[video" + indexSrc + "];";
                }
                else
                {
                    string spMp4 = ((int)Settings.VideoResolution.x) + "x" + ((int)Settings.VideoResolution.y);
                    string spMp4bis = ((int)Settings.VideoResolution.x) + ":" + ((int)Settings.VideoResolution.y);
                    float start = video.localStartMs / 1000.0f;
                    float duration = video.localLenMs / 1000.0f;
                    // Scales up while keeping the aspect ratio until the frame is covered, then
                    // crops to the output size, so every segment has the resolution concat needs.
                    commandLinecurrent += "[" + (indexSrcGlobal + indexSrc) + ":v]scale=" + spMp4 + ":force_original_aspect_ratio=increase,crop=" + spMp4bis + ",trim=start=" + start.ToString(CultureInfo.InvariantCulture) + ":duration=" + duration.ToString(CultureInfo.InvariantCulture) + ",setpts=PTS-STARTPTS[video" + indexSrc + "];";
                }
                srcSeq += "[video" + indexSrc + "]";
                indexSrc++;
            }
            commandLinecurrent += srcSeq + " concat=n=" + videoList.Count + ":v=1:a=0 [v];";
            indexSrcGlobal += indexSrc;

            // Audio des videos
            indexSrc = 0;
            srcSeq = string.Empty;
            foreach (var audio in audioList)
            {
                if (audio.path[0] == '#' || audio.mute)
                {
                    commandLinecurrent += "[" + (indexSrc + indexSrcGlobal) + ":a]anull[audioFromVideos" + indexSrc + "];";
                }
                else
                {
                    float start = audio.localStartMs / 1000.0f;
                    float duration = audio.localLenMs / 1000.0f;
                    commandLinecurrent += "[" + (indexSrc + indexSrcGlobal) + ":a]atrim=start=" + start.ToString(CultureInfo.InvariantCulture) + ":duration=" + duration.ToString(CultureInfo.InvariantCulture) + ",asetpts=PTS-STARTPTS[audioFromVideos" + indexSrc + "];";
                }
                srcSeq += "[audioFromVideos" + indexSrc + "]";
                indexSrc++;
            }
            commandLinecurrent += srcSeq + " concat=n=" + audioList.Count + ":v=0:a=1 [audioFromVideos];";
            indexSrcGlobal += indexSrc;

            // Pistes audios
            string stringAudioToMix = "[audioFromVideos]";
            // The videos' own audio is the first mix input, so amix takes the track count plus one
            // inputs and duration=first follows that audio.
            for (int nbLine = 0; nbLine < listPistesAudios.Count; nbLine++)
            {
                var piste = listPistesAudios[nbLine];
                indexSrc = 0;
                srcSeq = string.Empty;
                foreach (var audio in piste)
                {
                    if (audio.path[0] == '#' || audio.mute)
                    {
                        commandLinecurrent += "[" + (indexSrc + indexSrcGlobal) + ":a]anull[pisteAudio" + nbLine + "_audio" + indexSrc + "];";
                    }
                    else
                    {
                        float start = audio.localStartMs / 1000.0f;
                        float duration = audio.localLenMs / 1000.0f;
                        commandLinecurrent += "[" + (indexSrc + indexSrcGlobal) + ":a]atrim=start=" + start.ToString(CultureInfo.InvariantCulture) + ":duration=" + duration.ToString(CultureInfo.InvariantCulture) + ",asetpts=PTS-STARTPTS[pisteAudio" + nbLine + "_audio" + indexSrc + "];";
                    }
                    srcSeq += "[pisteAudio" + nbLine + "_audio" + indexSrc + "]";
                    indexSrc++;
                }
                commandLinecurrent += srcSeq + " concat=n=" + piste.Count + ":v=0:a=1 [pisteAudio" + nbLine + "];";
                stringAudioToMix += "[pisteAudio" + nbLine + "]";
                indexSrcGlobal += indexSrc;
            }

            commandLinecurrent += stringAudioToMix + " amix=inputs=" + (listPistesAudios.Count + 1) + ":duration=first [a]";
            commandLinecurrent += "\" -map \"[v]\" -map \"[a]\" \"" + Path.GetFullPath(Settings.ExportPath) + "/" + sequenceName + "/" + Settings.ExportVideoName + "\"";

            oCommandLine = commandLinecurrent;

            Debug.LogWarning("FFMPEG  Command: " + commandLinecurrent);

            Process p = new Process();

            FfmpegItem ffmpegItem = new FfmpegItem(p, true);

            p.StartInfo.FileName = Settings.FfmpegPath;
            p.StartInfo.Arguments = commandLinecurrent;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.StartInfo.UseShellExecute = false;

            // The handlers run on threads other than the caller's and append to the item's
            // buffers; mLastLine keeps the latest stderr line, the stream where ffmpeg writes its
            // log and status.
            p.OutputDataReceived += (sender, args) =>
            {
                ffmpegItem.mSbOutput.AppendLine(args.Data);
            };
            p.ErrorDataReceived += (sender, args) =>
            {
                ffmpegItem.mLastLine = args.Data;
                ffmpegItem.mSbError.AppendLine(args.Data);
            };

            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;

            // The handlers and redirection must be set before Start, and the asynchronous reads
            // can begin only after it.
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();

            return ffmpegItem;
        }

        /// <summary>
        /// Appends an input with the absolute path, resolved against the current directory, in
        /// double quotes, and returns that fragment.
        /// </summary>
        public static string CommandLineAddInputVideo(ref string commandlinecurrent, string videoPathname)
        {
            string input = " -i \"" + Path.GetFullPath(videoPathname) + "\"";
            commandlinecurrent += input;
            return input;
        }

        /// <summary>
        /// Adds a lavfi colour source at the given resolution and 30 fps; durationMs 2500 adds
        /// :d=2.5, while 0 or less leaves it endless. A non-empty format is appended inside the
        /// same lavfi description, so Command's argb,colorchannelmixer=aa=0 turns the colour into
        /// fully transparent frames.
        /// </summary>
        public static string CommandLineAddInputColor(ref string commandlinecurrent, string color, Vector2 resolution, int durationMs, string format)
        {
            string input = " -f lavfi -i color=color=" + color + ":s=" + (int)resolution.x + "x" + (int)resolution.y + ":r=30";

            if (durationMs > 0)
                input += ":d=" + (durationMs / 1000f).ToString(CultureInfo.InvariantCulture);

            if (!string.IsNullOrEmpty(format))
                input += ",format=" + format;

            commandlinecurrent += input;
            return input;
        }

        /// <summary>
        /// Adds a silent lavfi audio source of the given length; 1500 ms gives duration=1.5.
        /// </summary>
        public static string CommandLineAddInputSilence(ref string commandlinecurrent, int durationMs)
        {
            string input = " -f lavfi -i aevalsrc=exprs=0:duration=" + (durationMs / 1000f).ToString(CultureInfo.InvariantCulture);
            commandlinecurrent += input;
            return input;
        }
    }
}
