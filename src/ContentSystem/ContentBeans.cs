/*
 * Enumerations for whether content exists, its file kind and its origin.
 */
namespace ContentSystem
{
    public enum eContentExist { Exist, NotExist, Unknow }
    public enum eContentFileType { Video, Xml, Thumb }
    public enum eContentFromType { Internal, External }
}
