/*
 * Base for cached media metadata records, built either from a serialized line or from a file path.
 * A null line or a missing file sets needToBeRemoved; subclasses add their own fields and define
 * GetString.
 */
using System;
using System.IO;

namespace DaldeVio.nsFileExplorer
{
    public abstract class MediaFeature
    {
        // default
        public eFileType fileType;
        public string mediaName;
        public abstract string GetString();
        public long dateLastChange;
        public bool needToBeRemoved;

        public MediaFeature(string str)
        {
            needToBeRemoved = false;
            // A null line marks the record for removal and leaves every other field at its
            // default.
            if (str == null)
            {
                needToBeRemoved = true;
                return;
            }
        }

        public MediaFeature(string mediaFilename, eFileType type)
        {
            // default
            mediaName = mediaFilename;
            fileType = type;
            if (System.IO.File.Exists(mediaFilename))
            {
                DateTime dt = System.IO.File.GetLastWriteTime(mediaFilename);
            }
            else
            {
                needToBeRemoved = true;
            }
        }
    }
}
