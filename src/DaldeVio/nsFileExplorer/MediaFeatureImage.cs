/*
 * Caches an image's name, file type, modification ticks and pixel size, and writes them to or
 * reads them from one semicolon-separated line.
 */
using System;
using System.IO;

namespace DaldeVio.nsFileExplorer
{
    public class MediaFeatureImage : MediaFeature
    {
        // image
        public int width;
        public int height;

        /// <summary>
        /// Parses a line written by GetString, for example "a.png;Image;1000;640;480". An unknown
        /// type name or fewer than five fields throws inside the try and marks the record for
        /// removal; a malformed number only leaves that field at 0.
        /// </summary>
        public MediaFeatureImage(string mediaFilename) : base(mediaFilename)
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
            }
            catch (Exception exp)
            {
                UnityEngine.Debug.LogError(exp.Message.ToString());
                needToBeRemoved = true;
            }
        }

        public MediaFeatureImage(string mediaFilename, Int32 w, Int32 h) : base(mediaFilename, eFileType.Image)
        {
            mediaName = mediaFilename;
            if (mediaFilename == null) return;

            if (System.IO.File.Exists(mediaFilename))
            {
                width = w;
                height = h;
                // The write time is stored as ticks, the same integer form that GetString writes
                // and the parsing constructor reads.
                dateLastChange = System.IO.File.GetLastWriteTime(mediaFilename).Ticks;
            }
            else
            {
                needToBeRemoved = true;
            }
        }

        public override string GetString()
        {
            return mediaName
                + ";" + fileType
                + ";" + dateLastChange
                + ";" + width
                + ";" + height;
        }
    }
}
