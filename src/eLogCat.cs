/*
 * Categories for log messages, one value per area named below.
 */
using UnityEngine;

public enum eLogCat
{
    WebserviceDornenex,
    Attributs,
    DataManager,
    UsersManager,
    ContentsManager,
    FTPManager,
    ResponsesManager,
    LecteurVideoManager,
    Skin,
    VideoLine
}
