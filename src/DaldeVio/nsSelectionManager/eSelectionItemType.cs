/*
 * Seven kinds of item a selection can hold, two under the stated limit.
 */
namespace DaldeVio.nsSelectionManager
{
    public enum eSelectionItemType //Do not exceed 9 types
    {
        Clip,
        ChutierFolder, ChutierFile, ChutierVignette,
        Marker,
        ZoneOptions_Zone, ZoneOptions_Titre
    }
}
