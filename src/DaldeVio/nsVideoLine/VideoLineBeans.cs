/*
 * Enumerations for timeline line kinds, the kinds of item placed on lines, and modes for cropping
 * media.
 */
using UnityEngine;

namespace DaldeVio.nsVideoLine
{
    public enum eLineType
    {
        Video, Audio, Marker, Tag
    }

    public enum eLineItemType
    {
        None, Video, Audio, Image, TextZone, Marker, Tag, Shape, Bouton, PonctualPause, PonctualSaut, PonctualQuizz, PonctualSondage, PonctualCible
    }

    public enum CroppingMode { CropWithBandes, CropAndLoosePart, Custom }
}
