/*
 * Captures the full look of a text clip for undo and redo. This covers the text, the font name,
 * style and size, the position and size, and the text and background colors. It also covers the
 * image-button background, frame color, visibility and frame height. ExtractData reads each value
 * from the clip's textZone. Apply runs the base step, finds the item by its stored id and, if it
 * still exists, has ApplyData write every value back through the matching setter.
 */
using UnityEngine;

using MimeVex;
using DaldeVio.nsVideoLine;


public class Undo_TextItem : Undo_GraphicItem
{
    protected string id;
    protected string text;
    protected string fontName;
    protected FontStyle fontStyle ;
    protected float fontSizeHom ;
    protected Vector3 posHom ;
    protected Vector2 sizeHom ;
    protected Color colorText;
    protected Color colorBackground ;

    protected Color ibColorBackground;
    protected Color ibColorCadre;
    protected bool showImageButton;
    protected float ibCadreHeight;

    public Undo_TextItem(TextItem item, eUndoAction act) : base(item, act)
    {
    }

    public override void ExtractData(BaseItem bi)
    {
        base.ExtractData(bi);

        TextItem ci = (TextItem)bi;

         id = ci.id;
         text = ci.textZone.GetText();
         fontName = ci.textZone.GetFontName();
         fontStyle = ci.textZone.GetFontStyle() ;
         // Font size, position and size are read in their Hom form, and ApplyData restores them
         // with the matching Hom setters, so both sides work in the same form.
         fontSizeHom = ci.textZone.GetHomFontSize() ;
         posHom = ci.textZone.GetPositionHom() ;
         sizeHom = ci.textZone.GetSizeHom() ;
         colorText = ci.textZone.GetColorText();
         colorBackground = ci.textZone.GetColorTextBackground() ;

        ibColorBackground = ci.textZone.GetImageButtonColorBackground();
        ibColorCadre = ci.textZone.GetImageButtonColorCadre();
        showImageButton = ci.textZone.IsShowImageButton();
        ibCadreHeight = ci.textZone.GetImageButtonCadreHeight();

    }

    public override void Apply(eUndoState state, UndoReccord rec)
    {

        base.Apply(state, rec);

        TextItem mi = (TextItem)DaldeVio.MainLogicEditeur.mTimeLine.GetItemById(itemId);

        // When no clip has the stored id, Apply ends after the base step and nothing is written
        // back.
        if (mi == null)
        {
            return;
        }
        ApplyData(mi);

    }

    public override void ApplyData<T>(T item)
    {

        TextItem ti = (TextItem)(object)item;

        // Each of the eight text-zone setters here is passed false as its second argument, as is
        // ShowImageButton below; the other three image-button setters take only the value.
        ti.textZone.SetText(text,false);
        ti.textZone.SetFontByName(fontName,false);
        ti.textZone.SetFontStyle( fontStyle,false);
        ti.textZone.SetHomFontSize(fontSizeHom,false);
        ti.textZone.SetPositionHom(posHom,false);
        ti.textZone.SetSizeHom(sizeHom,false);
        ti.textZone.SetColorText(colorText,false);
        ti.textZone.SetColorTextBackground(colorBackground,false);

        ti.textZone.SetImageButtonColorBackground(ibColorBackground);
        ti.textZone.SetImageButtonColorCadre(ibColorCadre);
        ti.textZone.ShowImageButton(showImageButton, false);
        ti.textZone.SetImageButtonCadreHeight(ibCadreHeight);

    }
}
