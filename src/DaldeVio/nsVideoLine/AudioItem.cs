/*
 * Represents an audio clip on the timeline as a MediaItem of type Audio, built from a
 * file-explorer tree entry at a start time or from a sequence XML reader, and adds its own section
 * to the debug GUI.
 */
using UnityEngine;
using System.Xml;
using UnityEngine.UI;
using DaldeVio.nsFileExplorer;

namespace DaldeVio.nsVideoLine
{
    public class AudioItem : MediaItem
    {
        #region MONOBEHAVIOUR
        public AudioItem(itemTree it, float _startMS, VideoLine _videoLine)
            : base(it, _startMS, _videoLine, eLineItemType.Audio)
        {
        }
        public AudioItem(XmlTextReader rdr, VideoLine _videoLine)
            : base(rdr, _videoLine, eLineItemType.Audio)
        {
        }
        #endregion
        #region GET/SET PROPERTIES
        public override void DoGUI(string prevTab, bool onlyImportant)
        {
            base.DoGUI(prevTab, onlyImportant);

            // Three extra spaces nest this label under the base item's labels, which the base
            // DoGUI prints just above.
            string tab = prevTab + "   ";
            GUILayout.Label(tab + "AUDIO ITEM");
            if (!onlyImportant)
            {
            }
            GUI.color = Color.white;
        }
        #endregion
        #region INPUTS
        #endregion
        #region CALLS
        #endregion
    }
}
