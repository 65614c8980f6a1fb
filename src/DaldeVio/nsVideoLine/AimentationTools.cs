using System.Collections.Generic;
using UnityEngine;

namespace DaldeVio.nsVideoLine
{
    /// <summary>
    /// Snapping helpers for the timeline: each overload gathers every target within a pixel-derived
    /// threshold, then keeps the single closest one.
    /// </summary>
    public class AimentationTools
    {
        /// <summary>
        /// Identifies the object being dragged, so that it never snaps onto its own kind of
        /// element.
        /// </summary>
        public enum eTypeOfObjectToAimentated
        {
            Curseur,
            Clip,
            Tag,
            Marker
        }

        public class sAimentationInfo
        {
            /// <summary>
            /// Both values are in milliseconds; pos is the snap target and dist is signed, so
            /// adding it to the dragged position lands exactly on pos.
            /// </summary>
            public float pos = 0f;           // pos est la position en MS de l'élement sur lequelle on va s'aimenter
            public float dist = 0f;          // dist c'est la distance en MS entre la position en MS de l'élement sur lequelle on va s'aimenter et le clip qu'on déplace
            public sAimentationInfo(float _pos, float _dist) { pos = _pos; dist = _dist; }
        }

        /// <summary>
        /// Fonction appelée par le curseur de temps, les markers, les tags ou les clips lors d'un déplacement
        /// </summary>
        /// <param name="typeOfObj">Le type de l'objet appelant la fonction d'aimentation</param>
        /// <param name="newPosMS">La position en ms du clip qu'on souhaite déplacer</param>
        /// <param name="pix">Le nombre de pixel à partir duquel on doit commencer à chercher les éléments sur lequels s'aimanter</param>
        /// <param name="oAimentedStartPos">Position du debut du clip si il y avait aimentation</param>
        /// <param name="oAimentedPos">Pos de l'element sur lequel on s'aimenante</param>
        public static bool Aimentation(eTypeOfObjectToAimentated typeOfObj, float newPosMS, int pix, out float oAimentedStartPos, out float oAimentedPos)
        {
            // The threshold is converted from pixels to milliseconds, so the snap distance on
            // screen stays the same at every zoom level.
            float posMinMs = MainLogicEditeur.mTimeLine.PixToMs(pix);
            List<sAimentationInfo> allEligiblesPosMs = new List<sAimentationInfo>();
            float dist;
            #region COURSEUR
            //On recupere notre position par rapport le curseur de temps
            //il serait injuste que le reste des éléments soit à un niveau supérieur au curseur, le curseur est donc en premier lieu
            if (typeOfObj != eTypeOfObjectToAimentated.Curseur)
            {
                // The comparison below is strict, so a target exactly posMinMs away is not
                // eligible.
                dist = MainLogicEditeur.mTimeLine.GetCurrentPositionMs() - newPosMS;
                if (Mathf.Abs(dist) < posMinMs)
                {
                    allEligiblesPosMs.Add(new sAimentationInfo(MainLogicEditeur.mTimeLine.GetCurrentPositionMs(), dist));
                }
            }
            #endregion
            #region MARKER
            // A dragged marker skips all markers, including itself, so it can't snap onto its own
            // current position.
            if (typeOfObj != eTypeOfObjectToAimentated.Marker)
            {
                foreach (MarkerItem m in MainLogicEditeur.mTimeLine.markerLine.mAllItems)
                {
                    dist = m.marker.mStartMs - newPosMS;
                    if (Mathf.Abs(dist) < posMinMs)
                    {
                        allEligiblesPosMs.Add(new sAimentationInfo(m.marker.mStartMs, dist));
                    }
                }
            }
            #endregion
            #region TAGS
            // Tags use their marker's position: the tag's own, or its interaction clip's cropped
            // position, which is the position the client sees.
            if (typeOfObj != eTypeOfObjectToAimentated.Tag)
            {
                foreach (TagItem t in MainLogicEditeur.mTimeLine.tagsLine.mAllItems)
                {
                    dist = t.GetPosition(true) - newPosMS;
                    if (Mathf.Abs(dist) < posMinMs)
                    {
                        allEligiblesPosMs.Add(new sAimentationInfo(t.GetPosition(true), dist));
                    }
                }
            }
            #endregion
            #region VIDEOS / AUDIOS
            //On recupere nos items dans un tableau de BaseLine
            List<BaseLine> allBaseLines = new List<BaseLine>();
            // Video lines come first, then audio lines; with equal distances the earlier entry
            // wins, so this order decides ties.
            for (int i = 0; i < MainLogicEditeur.mTimeLine.videoLines.Count; i++)
            {
                allBaseLines.Add(MainLogicEditeur.mTimeLine.videoLines[i]);
            }
            for (int i = 0; i < MainLogicEditeur.mTimeLine.audioLines.Length; i++)
            {
                allBaseLines.Add(MainLogicEditeur.mTimeLine.audioLines[i]);
            }
            for (int l = 0; l < allBaseLines.Count; l++)
            {
                List<BaseItem> items = allBaseLines[l].GetItemList();
                // The foreach casts every item to ClipItem, so a line holding any other BaseItem
                // would throw InvalidCastException here.
                foreach (ClipItem cl in items)
                {
                    // Both the cropped start and the cropped end of each clip are snap targets.
                    dist = cl.croppedStartMS - newPosMS;
                    if (Mathf.Abs(dist) < posMinMs)
                    {
                        allEligiblesPosMs.Add(new sAimentationInfo(cl.croppedStartMS, dist));
                    }
                    dist = cl.croppedEndMS - newPosMS;
                    if (Mathf.Abs(dist) < posMinMs)
                    {
                        allEligiblesPosMs.Add(new sAimentationInfo(cl.croppedEndMS, dist));
                    }
                }
            }
            #endregion

            // If no target was collected, the result is false and oAimentedStartPos is newPosMS
            // unchanged.
            bool res = ComputeAllElligiblesPosition(allEligiblesPosMs, newPosMS, out oAimentedStartPos, out oAimentedPos);
            return res;
        }
        /// <summary>
        /// Cette fonction s'occupe ensuite de récupérer la position en ms dont la position en zone de temps par rapport à la position de la souris est la plus petite
        /// </summary>
        /// <param name="allEligiblesPosMs"></param>
        /// <param name="newPosMS"></param>
        public static bool ComputeAllElligiblesPosition(List<sAimentationInfo> allEligiblesPosMs, float newPosMS, out float oAimentedStartPos, out float oAimentedPos)
        {
            // Picks the candidate with the smallest absolute dist. The strict < keeps the first of
            // several equal distances, so insertion order matters. Example: newPosMS 1000,
            // candidates with dist -30 and +20 give 1020.
            oAimentedStartPos = 0f;
            oAimentedPos = 0f;
            float distTempsMin = float.MaxValue;
            // Starting from newPosMS means an empty list returns the position untouched.
            float timePosMsAimented = newPosMS;
            bool res = false;
            foreach (sAimentationInfo info in allEligiblesPosMs)
            {
                float distancePosTemp = info.dist;
                if (Mathf.Abs(distancePosTemp) < distTempsMin)
                {
                    distTempsMin = Mathf.Abs(distancePosTemp);
                    // Only the dist offset is applied to newPosMS. In the two-edge overload dist
                    // was measured from an edge, so the whole clip shifts by the same amount that
                    // edge needs.
                    timePosMsAimented = newPosMS + (distancePosTemp);
                    res = true;
                    oAimentedPos = info.pos;
                }
            }
            oAimentedStartPos = timePosMsAimented;
            return res;
        }

        /// <summary>
        /// Builds the clip's visible span from the requested position. A media clip spans
        /// localStartMS to localStartMS + localLenMS past newPosMS; a ponctual clip has zero
        /// length. Example: newPosMS 2000, localStart 500, len 3000 gives 2500 to 5500.
        /// </summary>
        public static bool AimentationOfClip(ClipItem clip, float newPosMS, int pix, out float oAimentedStartPos, out float oAimentedPos)
        {
            float clipStartMs = 0f;
            float clipEndMs = 0f;
            // Any other clip type leaves both edges at 0, so it will snap against time zero.
            switch (clip.mClipType)
            {
                case ClipItem.eClipType.MediaClip:
                    MediaItem mClip = (MediaItem)clip;
                    clipStartMs = newPosMS + mClip.localStartMS;
                    clipEndMs = clipStartMs + mClip.localLenMS;
                    break;
                case ClipItem.eClipType.PonctualClip:
                    clipStartMs = newPosMS;
                    clipEndMs = clipStartMs;
                    break;
            }
            // The dragged clip is skipped, so it never snaps onto its own edges.
            return AimentationOfClip(clipStartMs, clipEndMs, newPosMS, pix, out oAimentedStartPos, out oAimentedPos, clip);
        }
        /// <summary>
        /// Fonction appelée par les clips lors d'un déplacement
        /// </summary>
        /// <param name="itemPosMs">La position en ms de l'élément qu'on souhaite déplacer</param>
        /// <param name="newPosMS">La position en ms à laquelle on souhaite mettre le clip</param>
        /// <param name="pix">Le nombre de pixel à partir duquel on doit commencer à chercher les éléments sur lequels s'aimanter</param>
        /// <param name="oAimentedStartPos">Position du debut du clip si il y avait aimentation</param>
        /// <param name="oAimentedPos">Pos de l'element sur lequel on s'aimenante</param>
        public static bool AimentationOfClip(float itemPosMs, float newPosMS, int pix, out float oAimentedStartPos, out float oAimentedPos)
        {
            // A single position, like a ponctual clip: its end edge is its start.
            return AimentationOfClip(itemPosMs, itemPosMs, newPosMS, pix, out oAimentedStartPos, out oAimentedPos, null);
        }
        /// <summary>
        /// Tests both edges of the moving span against every target. A match on either edge yields
        /// a dist that moves the whole span, so newPosMS shifts by that dist.
        /// </summary>
        public static bool AimentationOfClip(float itemStartMs, float itemEndMs, float newPosMS, int pix, out float oAimentedStartPos, out float oAimentedPos, ClipItem clipToAvoid)
        {
            List<sAimentationInfo> allEligiblesPosMs = new List<sAimentationInfo>();
            float clipStartMs = itemStartMs;
            float clipEndMs = itemEndMs;
            float posMinMs = MainLogicEditeur.mTimeLine.PixToMs(pix);
            // Targets are measured from the clip edges, not from newPosMS, but the result is
            // applied to newPosMS in ComputeAllElligiblesPosition.
            float dist = MainLogicEditeur.mTimeLine.GetCurrentPositionMs() - clipStartMs;
            #region COURSEUR
            //On s'aimente par rapport le curseur de temps
            if (Mathf.Abs(dist) < posMinMs)
            {
                allEligiblesPosMs.Add(new sAimentationInfo(MainLogicEditeur.mTimeLine.GetCurrentPositionMs(), dist));
            }
            dist = MainLogicEditeur.mTimeLine.GetCurrentPositionMs() - clipEndMs;
            if (Mathf.Abs(dist) < posMinMs)
            {
                allEligiblesPosMs.Add(new sAimentationInfo(MainLogicEditeur.mTimeLine.GetCurrentPositionMs(), dist));
            }
            #endregion
            #region MARKER
            //On s'aimente par rapport les markers
            foreach (MarkerItem m in MainLogicEditeur.mTimeLine.markerLine.mAllItems)
            {
                dist = m.marker.mStartMs - clipStartMs;
                if (Mathf.Abs(dist) < posMinMs)
                {
                    allEligiblesPosMs.Add(new sAimentationInfo(m.marker.mStartMs, dist));
                }
                dist = m.marker.mStartMs - clipEndMs;
                if (Mathf.Abs(dist) < posMinMs)
                {
                    allEligiblesPosMs.Add(new sAimentationInfo(m.marker.mStartMs, dist));
                }
            }
            #endregion
            #region TAGS
            //On s'aimente par rapport les tags
            foreach (TagItem t in MainLogicEditeur.mTimeLine.tagsLine.mAllItems)
            {
                dist = t.GetPosition(true) - clipStartMs;
                if (Mathf.Abs(dist) < posMinMs)
                {
                    allEligiblesPosMs.Add(new sAimentationInfo(t.GetPosition(true), dist));
                }
                dist = t.GetPosition(true) - clipEndMs;
                if (Mathf.Abs(dist) < posMinMs)
                {
                    allEligiblesPosMs.Add(new sAimentationInfo(t.GetPosition(true), dist));
                }
            }
            #endregion
            #region VIDEOS / AUDIOS
            //On recupere nos items dans un tableau de BaseLine
            List<BaseLine> allBaseLines = new List<BaseLine>();
            for (int i = 0; i < MainLogicEditeur.mTimeLine.videoLines.Count; i++)
            {
                allBaseLines.Add(MainLogicEditeur.mTimeLine.videoLines[i]);
            }
            for (int i = 0; i < MainLogicEditeur.mTimeLine.audioLines.Length; i++)
            {
                allBaseLines.Add(MainLogicEditeur.mTimeLine.audioLines[i]);
            }
            for (int l = 0; l < allBaseLines.Count; l++)
            {
                List<BaseItem> items = allBaseLines[l].GetItemList();
                foreach (ClipItem cl in items)
                {
                    switch (cl.mClipType)
                    {
                        case ClipItem.eClipType.MediaClip:
                            MediaItem mClip = (MediaItem)cl;
                            //Mediaclip : on s'aimente sur le debut et sur la fin
                            if (mClip != clipToAvoid)
                            {
                                dist = mClip.croppedStartMS - clipStartMs;
                                if (Mathf.Abs(dist) < posMinMs)
                                {
                                    allEligiblesPosMs.Add(new sAimentationInfo(mClip.croppedStartMS, dist));
                                }
                                dist = mClip.croppedEndMS - clipStartMs;
                                if (Mathf.Abs(dist) < posMinMs)
                                {
                                    allEligiblesPosMs.Add(new sAimentationInfo(mClip.croppedEndMS, dist));
                                }
                                dist = mClip.croppedStartMS - clipEndMs;
                                if (Mathf.Abs(dist) < posMinMs)
                                {
                                    allEligiblesPosMs.Add(new sAimentationInfo(mClip.croppedStartMS, dist));
                                }
                                dist = mClip.croppedEndMS - clipEndMs;
                                if (Mathf.Abs(dist) < posMinMs)
                                {
                                    allEligiblesPosMs.Add(new sAimentationInfo(mClip.croppedEndMS, dist));
                                }
                            }
                            break;
                        // Ponctual clips have one instant, so only startMS is tested against both
                        // edges.
                        case ClipItem.eClipType.PonctualClip:
                            PonctualItem pClip = (PonctualItem)cl;
                            //PonctualClip : on s'aimente sur le début
                            if (pClip != clipToAvoid)
                            {
                                dist = pClip.startMS - clipStartMs;
                                if (Mathf.Abs(dist) < posMinMs)
                                {
                                    allEligiblesPosMs.Add(new sAimentationInfo(pClip.startMS, dist));
                                }
                                dist = pClip.startMS - clipEndMs;
                                if (Mathf.Abs(dist) < posMinMs)
                                {
                                    allEligiblesPosMs.Add(new sAimentationInfo(pClip.startMS, dist));
                                }
                            }
                            break;
                    }                    
                }
            }
            #endregion
            bool res = ComputeAllElligiblesPosition(allEligiblesPosMs, newPosMS, out oAimentedStartPos, out oAimentedPos);
            return res;
        }
    }
}
