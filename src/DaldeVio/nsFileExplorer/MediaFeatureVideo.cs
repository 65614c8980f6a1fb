/*
 * Caches a video's name, type, modification ticks, size, duration and video and audio flags as one
 * semicolon-separated line. Its constructors either parse that line back or read the file's write
 * time.
 */
using System;
using System.IO;

namespace DaldeVio.nsFileExplorer
{
    public class MediaFeatureVideo : MediaFeature
    {
        // video
        public int width;
        public int height;
        public float duration;
        public bool hasAudio;
        public bool hasVideo;

        /// <summary>
        /// Expects the eight fields GetString writes:
        /// name;type;ticks;width;height;duration;hasVideo;hasAudio. A line with fewer than eight
        /// makes an index throw, which the catch turns into needToBeRemoved; an unknown type name
        /// does the same.
        /// </summary>
        public MediaFeatureVideo(string mediaFilename) : base(mediaFilename)
        {
            if (mediaFilename == null) return;

            string[] tab = mediaFilename.Split(';');

            try
            {
                mediaName = tab[0];
                fileType = (eFileType)System.Enum.Parse(typeof(eFileType), tab[1]);
                Int64.TryParse(tab[2], out dateLastChange);

                Int32.TryParse(tab[3], out width);
                Int32.TryParse(tab[4], out height);
                if (tab.Length > 5)
                {
                    float.TryParse(tab[5], out duration);
                }
                // Fields 6 and 7 are video then audio, matching the order in GetString.
                bool.TryParse(tab[6], out hasVideo);
                bool.TryParse(tab[7], out hasAudio);
            }
            catch (Exception exp)
            {
                UnityEngine.Debug.LogError(exp.Message.ToString());
                needToBeRemoved = true;
            }
        }

        public MediaFeatureVideo(string mediaFilename, Int32 w, Int32 h,float dur, bool vid, bool aud) : base(mediaFilename, eFileType.Video)
        {
            mediaName = mediaFilename;
            if (mediaFilename == null) return;

            if (System.IO.File.Exists(mediaFilename))
            {
                width = w;
                height = h;
                duration = dur;
                hasVideo = vid; 
                hasAudio = aud; 
                // The write time is stored as ticks, the integer form that the parsing constructor
                // reads back.
                dateLastChange = System.IO.File.GetLastWriteTime(mediaFilename).Ticks;
            }
            else
            {
                needToBeRemoved = true;
            }
        }

        public override string GetString()
        {
            // Bools print as True or False, which bool.TryParse accepts when the line is read
            // back.
            return mediaName
                + ";" + fileType
                + ";" + dateLastChange
                + ";" + width
                + ";" + height
                + ";" + duration
                + ";" + hasVideo
                + ";" + hasAudio;
        }
    }
}
