/*
 * Undo record for a button item that snapshots every property of its text zone, from text and font
 * through colours to the image-button frame, on top of the graphic-item data. Apply first lets the
 * base chain restore position and graphic settings. It then looks the button up by id and hands it
 * to ApplyData, which pushes each saved value back through the text zone setters.
 */
using UnityEngine;
using DaldeVio.nsVideoLine;
using DaldeVio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MimeVex;

public class Undo_ButtonItem : Undo_GraphicItem
{
    protected string id;
    protected string text;
    protected string fontName;
    protected FontStyle fontStyle;
    protected float fontSizeHom;
    protected Vector3 posHom;
    protected Vector2 sizeHom;
    protected Color colorText;
    protected Color colorBackground;
    protected Color ibColorBackground;
    protected Color ibColorCadre;
    protected bool showImageButton;
    protected float ibCadreHeight;

    public Undo_ButtonItem(ButtonItem item, eUndoAction act)
        :base(item,act)
    {
    }
    public override void ExtractData(BaseItem bi)
    {
        base.ExtractData(bi);
        // Throws InvalidCastException if bi is not a ButtonItem.
        ButtonItem item = (ButtonItem)bi;
        id = item.id;
        text = item.textZone.GetText();
        fontName = item.textZone.GetFontName();
        fontStyle = item.textZone.GetFontStyle();
        fontSizeHom = item.textZone.GetHomFontSize();
        posHom = item.textZone.GetPositionHom();
        sizeHom = item.textZone.GetSizeHom();
        colorText = item.textZone.GetColorText();
        colorBackground = item.textZone.GetColorTextBackground();
        ibColorBackground = item.textZone.GetImageButtonColorBackground();
        ibColorCadre = item.textZone.GetImageButtonColorCadre();
        showImageButton = item.textZone.IsShowImageButton();
        ibCadreHeight = item.textZone.GetImageButtonCadreHeight();

    }
    public override void Apply(eUndoState state, UndoReccord rec)
    {
        base.Apply(state, rec);

        ButtonItem item = (ButtonItem)MainLogicEditeur.mTimeLine.GetItemById(itemId);
        // A button removed from the timeline since the snapshot is skipped silently.
        if (item == null) return;

        ApplyData(item);
    }
    public override void ApplyData<T>(T item)
    {
        // A type parameter cannot be cast straight to a class, so the value goes through object
        // first; a non-button throws here.
        ButtonItem bi = (ButtonItem)(object)item;

        bi.textZone.SetText(text, false);
        bi.textZone.SetFontByName(fontName, false);
        bi.textZone.SetFontStyle(fontStyle, false);
        bi.textZone.SetHomFontSize(fontSizeHom, false);
        bi.textZone.SetPositionHom(posHom, false);
        bi.textZone.SetSizeHom(sizeHom, false);
        bi.textZone.SetColorText(colorText, false);
        bi.textZone.SetColorTextBackground(colorBackground, false);
        // The image-button colour and frame-height setters receive true as their second argument,
        // unlike the other setters.
        bi.textZone.SetImageButtonColorBackground(ibColorBackground, true);
        bi.textZone.SetImageButtonColorCadre(ibColorCadre, true);
        bi.textZone.ShowImageButton(showImageButton, false);
        bi.textZone.SetImageButtonCadreHeight(ibCadreHeight, true);


    }
}
