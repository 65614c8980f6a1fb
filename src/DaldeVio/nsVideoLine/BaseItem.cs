using UnityEngine;
using System;
using System.Xml;
using UnityEngine.EventSystems;
using System.IO;
using MimeVex;

namespace DaldeVio.nsVideoLine
{
    /// <summary>
    /// Base of every timeline element: id, owning line, drag bookkeeping and type classification.
    /// </summary>
    public abstract class BaseItem : LoadSaveSequence
    {
        //changements de position
        public delegate void SetPositionEventHandler(object sender, float posMs, EventArgs e);
        public delegate void SetSizeEventHandler(object sender, float lenMs, EventArgs e);

        #region VARIABLES
        public string id;   //identifiant GUID généré à la main (on ne gènère pas d'ID lors du ReadSequence)
        public BaseLine baseLine;   public eLineItemType itemType = eLineItemType.None;
        /// <summary>
        /// Only meaningful for items that can be dragged.
        /// </summary>
        public float offsetDragMS = 0;  //utiliser lors d'un DragAndDrop : nousfixe l'offset clique souris par rapport à la piste sur laquelle on doit faire le drop
                                        //uniquement valable sur les items qui sont susceptibles d'être draggés
        public BaseLine baseLineAtDragStart;    //uniquement en local, ne doit pas être sauvegardé
        public float lastValidPosMS;    //si drag alors la position dans la timeline a un instant t doit etre valide sinon : GameObject transparent
        public float positionBeforeDrag;        //Position du media avant le drag (pour gérer le mAllowDrag lors des déplacements d'items supplémentaires)
        /// <summary>
        /// Lets non-master items keep their spacing with the master item while several are dragged
        /// together.
        /// </summary>
        public float offsetByMasterSelectedBeforeDrag;  //quand on drag plusieurs objet dans la timeline. L'objet maitre est celui sur lequel on clic..
                                                        // ..les objets non maitre sont marqués comme tel, cette variable stock la différence de position ENTRE l'objet maitre & cet item
        public int mNumerOfClipThatCanNotBePlacedDuringDrag = 0;// c'est le nombre de clip (dont nous somme le perrent) qui peuvent pas être placé à cause des limites de la timeLine
        public float mTimeOnDown = 0f;
        #endregion
        #region MONOBEHAVIOUR
        public BaseItem(eLineItemType _itemType, BaseLine _baseLine)
        {
            // A new GUID for every constructed item; loading code can overwrite it with the saved
            // id.
            id = Guid.NewGuid().ToString();
            itemType = _itemType;
            baseLine = _baseLine;
        }

        public event SetPositionEventHandler onSetPosition;
        public event SetSizeEventHandler onChangeSize;

        public abstract void Destroy();
        #endregion
        #region INIT

        public virtual void DoGUI(string prevTab, bool onlyImportant)
        {
            string tab = prevTab + "   ";
            GUILayout.Label(tab + "BASE ITEM");
            GUILayout.Label(tab + "id: " + id);
            GUILayout.Label(tab + "itemType: " + itemType);
            if (!onlyImportant)
            {
                GUILayout.Label(tab + "baseLine id: " + (baseLine == null ? "NULL" : baseLine.mId));
                GUILayout.Label(tab + "offsetDragMS: " + offsetDragMS);
                GUILayout.Label(tab + "baseLineAtDragStart id: " + (baseLineAtDragStart == null ? "NULL" : baseLineAtDragStart.mId));
                GUILayout.Label(tab + "lastValidPosMS: " + lastValidPosMS);
                GUILayout.Label(tab + "positionBeforeDrag: " + positionBeforeDrag);
                GUILayout.Label(tab + "offsetByMasterSelectedBeforeDrag: " + offsetByMasterSelectedBeforeDrag);
                GUILayout.Label(tab + "mNumerOfClipThatCanNotBePlacedDuringDrag: " + mNumerOfClipThatCanNotBePlacedDuringDrag);
                GUILayout.Label(tab + "mTimeOnDown: " + mTimeOnDown);
            }
            GUI.color = Color.white;
        }

        #endregion
        #region GET/SET PROPERTIES
        public abstract void SetPosition(float posMs);
        /// <summary>
        /// Retourne la position globale réelle.
        /// takeInCoutCropOnClips = true : position attencdue par le client, clip coupé
        /// takeInCoutCropOnClips = false : position non coupée
        /// </summary>
        public abstract float GetPosition(bool takeInCoutCropOnClips);
        public abstract float GetLocalStartMs();
        public abstract float GetLocalEndMs();
        public abstract float GetLocalLenMS();
        public abstract bool ItemCanBePlacedAtGivenPosition(float posMs);
        public abstract void SetDropPossibleColor(bool dropPossible);
        public abstract void SetSelectedState(bool selected);
        protected void InvokeOnSetPosition(float posMs)
        {
            if (onSetPosition != null)
                onSetPosition(this, posMs, EventArgs.Empty);
        }
        protected void InvokeOnChangeSize(float lenMs)
        {
            if (onChangeSize != null)
                onChangeSize(this, lenMs, EventArgs.Empty);
        }

        public virtual void HideAllExceptVideo()
        {
        }
        public virtual void RestaureFromHideAllExceptVideo()
        {
        }
        public bool IsAGraphicalClip()
        {
            return IsAGraphicalClip(itemType);
        }
        /// <summary>
        /// Any type not listed logs an error and counts as non-graphical.
        /// </summary>
        public static bool IsAGraphicalClip(eLineItemType itemType)
        {
            switch (itemType)
            {
                case eLineItemType.Video:
                case eLineItemType.Image:
                case eLineItemType.TextZone:
                case eLineItemType.Shape:
                case eLineItemType.Bouton:
                    return true;
                case eLineItemType.Audio:
                case eLineItemType.Marker:
                case eLineItemType.Tag:
                case eLineItemType.PonctualPause:
                case eLineItemType.PonctualSaut:
                case eLineItemType.PonctualQuizz:
                case eLineItemType.PonctualSondage:
                case eLineItemType.PonctualCible:
                    return false;
                default:
                    Debug.LogError("Item non pris en compte: " + itemType);
                    break;
            }
            return false;
        }

        /// <summary>
        /// Markers and tags are not clips; any unlisted type logs an error and returns false.
        /// </summary>
        public bool IsAClip()
        {
            switch (itemType)
            {
                case eLineItemType.Video:
                case eLineItemType.Audio:
                case eLineItemType.Image:
                case eLineItemType.TextZone:
                case eLineItemType.Shape:
                case eLineItemType.Bouton:
                case eLineItemType.PonctualPause:
                case eLineItemType.PonctualSaut:
                case eLineItemType.PonctualQuizz:
                case eLineItemType.PonctualSondage:
                case eLineItemType.PonctualCible:
                    return true;
                case eLineItemType.Marker:
                case eLineItemType.Tag:
                    return false;
                default:
                    Debug.LogError("Item non pris en compte: " + itemType);
                    break;
            }
            return false;
        }
        public bool IsMediaPlayable()
        {
            switch (itemType)
            {
                case eLineItemType.Video:
                case eLineItemType.Audio:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Position le media à l'endroit demandé mais s'assure qu'il soit pas en dehors de la timeline
        /// </summary>
        /// <param name="bi"></param>
        /// <param name="p"></param>
        public float PositionneDuringDrag(BaseItem bi, float p, bool aimentation)
        {
            //si le clip dépasse du cadre de la timeline ...
            if (p + bi.GetLocalStartMs() < 0)
            {
                p = -bi.GetLocalStartMs();
            }
            if (p + bi.GetLocalStartMs() + bi.GetLocalLenMS() > Settings.SequenceMaxMS)
            {
                p = (float)Settings.SequenceMaxMS - bi.GetLocalStartMs() - bi.GetLocalLenMS();
            }
            // Snapping only happens while left Control is held.
            if (aimentation && Input.GetKey(KeyCode.LeftControl))
            {
                bool aimented = false;
                float aimentedPos = 0;
                p = ComputeAimentation(p, out aimented, out aimentedPos);
                MainLogicEditeur.mTimeLine.ShowAimentationLine(aimented, aimentedPos);
            }
            //Durant le drag Positionne l'image en selfixiant pas sur le lane
            //on check uniquement les clips qui sont pas déjà dans ce lane sinon ce serait chiant
            if (bi.ItemCanBePlacedAtGivenPosition(p))
            {
                bi.SetDropPossibleColor(true);
                bi.lastValidPosMS = p;      //dès qu'on trouve un lane propice on doit sauvegarder le temp validé
            }
            else
            {
                bi.SetDropPossibleColor(false);
                // The counter goes up on this item, not on bi, so the master item tracks failures
                // for every dragged item.
                mNumerOfClipThatCanNotBePlacedDuringDrag++;
            }
            bi.SetPosition(p);
            return p;
        }

        //Renvoi la position 
        public virtual float ComputeAimentation(float p, out bool aimented, out float aimentedPos)
        {
            aimented = false;
            aimentedPos = 0.0f;
            return 0f;
        }
        #endregion

        #region SAVE & LOAD XML
        public virtual void ReadSequence(XmlTextReader rdr)
        {
        }
        public virtual void WriteSequence(XmlTextWriter writer)
        {

        }
        public virtual void WriteSequence(MemoryStream ms)
        {
        }
        public virtual void ReadSequence(MemoryStream ms)
        {
        }
        #endregion
        #region INPUTS/CALLS
        #endregion
    }
}
