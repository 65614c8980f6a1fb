/*
 * Keeps an in-memory cache of media properties (size, and for videos also duration and whether
 * video and audio are present) keyed by media file name, and persists it as a text file with one
 * entry per line. LoadDatas replaces the cache from that file and immediately rewrites it,
 * dropping entries it does not keep. The Add methods insert or replace entries, and callers check
 * HasMedia or HasMediaWithSameDate before using the getters. All state is static and shared.
 */
using System.Collections.Generic;
using System;
using System.IO;

namespace DaldeVio.nsFileExplorer
{
    public class CacheMediaFeaturesManager
    {
        /// <summary>
        /// Keyed by each entry's mediaName; lookups compare the exact string, so the same file
        /// written two ways gives two entries.
        /// </summary>
        static Dictionary<string, MediaFeature> mList = new Dictionary<string, MediaFeature>();
        /// <summary>
        /// Set by the Add methods and cleared by a successful SaveDatas.
        /// </summary>
        static bool needToBeSaved = false;

        public CacheMediaFeaturesManager()
        {

        }

        public static void Init()
        {

        }


        /// <summary>
        /// Clears the cache first, so a missing file leaves it empty. Any exception stops the load,
        /// keeping only the entries read so far and skipping the rewrite. Examples are an unknown
        /// type name or a second line with the same media name, where Dictionary.Add throws.
        /// </summary>
        public static void LoadDatas(string filename)
        {
            mList.Clear();
            try
            {
                if (!File.Exists(filename))
                    return;

                string[] lines = File.ReadAllLines(filename);

                foreach (var line in lines)
                {
                    eFileType ft = ExtractFileType(line);

                    MediaFeature mf = null;
                    switch (ft)
                    {
                        case eFileType.Video: mf = new MediaFeatureVideo(line); break;
                        case eFileType.Image: mf = new MediaFeatureImage(line); break;
                        case eFileType.Sequence: UnityEngine.Debug.LogError("Not take in count"); break;
                        case eFileType.Audio: UnityEngine.Debug.LogError("Not take in count"); break;
                        default: UnityEngine.Debug.LogError("Not take in count"); break;
                    }

                    // Entries flagged needToBeRemoved and lines of other types are left out.
                    if (mf != null && !mf.needToBeRemoved)
                        mList.Add(mf.mediaName, mf);
                }

                // The rewrite drops every skipped line, so the file then holds only the entries
                // that loaded.
                SaveDatas(filename);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.Message.ToString());
            }
        }

        /// <summary>
        /// Field 1 of a ';'-separated line names the type. A null line or one with fewer than two
        /// fields gives Unknow, and Enum.Parse throws on a name that is not an eFileType member.
        /// </summary>
        public static eFileType ExtractFileType(string str)
        {
            if (str == null)
                return eFileType.Unknow;

            var strFields = str.Split(';');
            if (strFields.Length < 2)
                return eFileType.Unknow;

            eFileType ft = (eFileType)Enum.Parse(typeof(eFileType), strFields[1]);
            return ft;
        }

        /// <summary>
        /// Joins the entry strings with newlines and no trailing newline, and overwrites the file
        /// even when the cache is empty.
        /// </summary>
        public static void SaveDatas(string filename)
        {
            string st = string.Empty;
            foreach (var mi in mList)
            {
                st += (st.Length > 0 ? "\n" : string.Empty) + mi.Value.GetString();
            }

            try
            {
                File.WriteAllText(filename, st);
                needToBeSaved = false;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.Message.ToString());
            }
        }

        public static bool HasMedia(string url)
        { 
            return mList.ContainsKey(url);
        }


        /// <summary>
        /// True only when the entry exists, the file exists and the file's local last-write time in
        /// ticks equals the stored dateLastChange; any exception also gives false.
        /// </summary>
        public static bool HasMediaWithSameDate(string mediaFilename)
        {
            try
            {
                if (!mList.ContainsKey(mediaFilename))
                    return false;

                if (!File.Exists(mediaFilename))
                    return false;

                long dt = File.GetLastWriteTime(mediaFilename).Ticks;
                if (dt != mList[mediaFilename].dateLastChange)
                    return false;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.Message.ToString());
                return false;
            }

            return true;
        }

        public static MediaFeature GetMediaFeature(string url)
        {
            if (!mList.ContainsKey(url))
                return null;

            return mList[url];
        }

        /// <summary>
        /// Replaces any entry with the same name, so a re-probed file keeps only its newest data.
        /// </summary>
        public static void AddMediaVideo(string mediaFilename, int width, int height, float duration,
            bool vid, bool aud)
        {
            MediaFeatureVideo mf = new MediaFeatureVideo(mediaFilename, (int)width, (int)height, duration, vid, aud);

            if (mList.ContainsKey(mediaFilename))
                mList.Remove(mediaFilename);
            mList.Add(mediaFilename, mf);

            needToBeSaved = true;
        }


        /// <summary>
        /// The outputs are zero or false when the name is absent; an entry stored as an image makes
        /// the cast throw InvalidCastException.
        /// </summary>
        public static bool GetMediaFeatureVideo(string url,
            out int w, out int h, out float duration, out bool vid, out bool aud)
        {
            w = h = 0;
            duration = 0f;
            vid = aud = false;

            if (!mList.ContainsKey(url))
                return false;

            if (mList.ContainsKey(url))
            {
                MediaFeatureVideo mf = (MediaFeatureVideo)mList[url];
                w = mf.width;
                h = mf.height;
                duration = mf.duration;
                vid = mf.hasVideo;
                aud = mf.hasAudio;
            }

            return true;
        }

        // -----


        public static void AddMediaImage(string mediaFilename, int width, int height)
        {
            MediaFeatureImage mf = new MediaFeatureImage(mediaFilename, (int)width, (int)height);

            if (mList.ContainsKey(mediaFilename))
                mList.Remove(mediaFilename);
            mList.Add(mediaFilename, mf);

            needToBeSaved = true;
        }


        /// <summary>
        /// The outputs are zero when the name is absent; an entry stored as a video makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public static bool GetMediaFeatureImage(string url,
            out int w, out int h)
        {
            w = h = 0;

            if (!mList.ContainsKey(url))
                return false;

            if (mList.ContainsKey(url))
            {
                MediaFeatureImage mf = (MediaFeatureImage)mList[url];
                w = mf.width;
                h = mf.height;
            }

            return true;
        }

    }
}
