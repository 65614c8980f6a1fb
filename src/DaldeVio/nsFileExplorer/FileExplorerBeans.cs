/*
 * Enumerations for the file explorer's display mode and the kinds of entry it lists.
 */
using UnityEngine.UI;

namespace DaldeVio.nsFileExplorer
{
    public enum eDisplayMode { Unknow, Vignetes, List }
    public enum eFileType { Directoy, Unknow, Video, Sequence, Image, Audio, TextZone, Shape, Button, Error }
}
