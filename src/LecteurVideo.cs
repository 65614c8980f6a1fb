/*
 * Concrete video player that adds nothing to LecteurVideoBase.
 */
using UnityEngine;

public class LecteurVideo : LecteurVideoBase
{
    public LecteurVideo()
    {

    }
}
