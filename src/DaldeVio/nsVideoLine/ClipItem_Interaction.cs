/*
 * Defines five point-in-time timeline items, one per interaction kind, each a thin subclass of
 * PonctualItem that only hands the base a fixed pair of line item type and interaction type. Every
 * class has two constructors. One creates a new item at a millisecond position on a clip line. The
 * other rebuilds the item from an XML reader while a sequence loads. Any behaviour beyond that
 * pairing lives in PonctualItem.
 */
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Xml;
using DaldeVio.nsFileExplorer;
using MimeVex;
using UnityEngine.UI;
using UnityEngine;

namespace DaldeVio.nsVideoLine
{
    public class PonctualItem_Cibles : PonctualItem
    {
        /// <summary>
        /// Only this creation path logs a warning, so every freshly placed Cibles item shows up in
        /// the log; items read from XML are built silently.
        /// </summary>
        public PonctualItem_Cibles(float _posMs, ClipLine _clipLine) : base(eLineItemType.PonctualCible, _posMs, _clipLine, eInteractionType.Cibles)
        {
            Debug.LogWarning("##### Creation CIBLES clip");
        }

        public PonctualItem_Cibles(XmlTextReader rdr, ClipLine _clipLine) : base(eLineItemType.PonctualCible, rdr, _clipLine, eInteractionType.Cibles)
        {
        }
    }

    /// <summary>
    /// The Jump interaction is paired with the PonctualSaut line item type, so code switching on
    /// eLineItemType must look for PonctualSaut to find jump items.
    /// </summary>
    public class PonctualItem_Jump : PonctualItem
    {
        public PonctualItem_Jump(float _posMs, ClipLine _clipLine) : base(eLineItemType.PonctualSaut, _posMs, _clipLine, eInteractionType.Jump)
        {
            Debug.LogWarning("##### Creation JUMP clip");
        }
        public PonctualItem_Jump(XmlTextReader rdr, ClipLine _clipLine) : base(eLineItemType.PonctualSaut, rdr, _clipLine, eInteractionType.Jump)
        {
        }
    }

    public class PonctualItem_Pause : PonctualItem
    {
        public PonctualItem_Pause(float _posMs, ClipLine _clipLine) : base(eLineItemType.PonctualPause, _posMs, _clipLine, eInteractionType.Pause)
        {
            Debug.LogWarning("##### Creation PAUSE clip");
        }
        /// <summary>
        /// Same pairing as the position constructor, so an item saved and reloaded keeps both its
        /// line item type and its interaction type.
        /// </summary>
        public PonctualItem_Pause(XmlTextReader rdr, ClipLine _clipLine) : base(eLineItemType.PonctualPause, rdr, _clipLine, eInteractionType.Pause)
        {
        }
    }

    public class PonctualItem_Quizz : PonctualItem
    {
        public PonctualItem_Quizz(float _posMs, ClipLine _clipLine) : base(eLineItemType.PonctualQuizz, _posMs, _clipLine, eInteractionType.Quizz)
        {
            Debug.LogWarning("##### Creation QUIZZ clip");
        }

        public PonctualItem_Quizz(XmlTextReader rdr, ClipLine _clipLine) : base(eLineItemType.PonctualQuizz, rdr, _clipLine, eInteractionType.Quizz)
        {
        }
    }

    public class PonctualItem_Sondage : PonctualItem
    {
        public PonctualItem_Sondage(float _posMs, ClipLine _clipLine) : base(eLineItemType.PonctualSondage, _posMs, _clipLine, eInteractionType.Sondage)
        {
            Debug.LogWarning("##### Creation SONDAGE clip");
        }

        public PonctualItem_Sondage(XmlTextReader rdr, ClipLine _clipLine) : base(eLineItemType.PonctualSondage, rdr, _clipLine, eInteractionType.Sondage)
        {
        }
    }
}
