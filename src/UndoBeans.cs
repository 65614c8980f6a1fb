/// <summary>
/// Each action the undo system can record has an explicit value from 0 to 66, so inserting or
/// reordering members cannot renumber the others; eUndoState says whether an entry is being undone
/// or redone.
/// </summary>
public enum eUndoAction
{
    MarkerState = 0,
    ClipState = 1,
    ClipChangeLine = 2,
    SuppTimelineItem = 3,

    ChutierMoveFile = 4,
    ChutierSuppFile = 5,

    BaseItemState = 6,
    InteractionState = 7,

    SwitchInteraction = 8,
    SomethingChangeInCategories = 9,

    /// <summary>
    /// From here to the Sondage item pair, each Add value is even and its Delete value is the next
    /// odd number, for example Add_AudioItem 26 and Delete_AudioItem 27.
    /// </summary>
    AddVideoLine = 10, DeleteVideoLine = 11,

    AddInteraction = 12, DeleteInteraction = 13,

    Add_CLIP = 14, Delete_CLIP = 15,

    Add_VideoItem = 16, Delete_VideoItem = 17,
    Add_ImageItem = 18, Delete_ImageItem = 19,
    Add_ButtonItem = 20, Delete_ButtonItem = 21,
    Add_ShapeItem = 22, Delete_ShapeItem = 23,
    Add_TextItem = 24, Delete_TextItem = 25,

    Add_AudioItem = 26, Delete_AudioItem = 27,

    Add_MarkerItem = 28, Delete_MarkerItem = 29,

    Add_CiblesItem = 30, Delete_CiblesItem = 31,
    Add_JumpItem = 32, Delete_JumpItem = 33,
    Add_PauseItem = 34, Delete_PauseItem = 35,
    Add_QuizzItem = 36, Delete_QuizzItem = 37,
    Add_SondageItem = 38, Delete_SondageItem = 39,

    DragPonctualClip = 40,

    DragMediaClip = 41, CropMediaClipByLeft = 42, CropMediaClipByRight = 43,

    MoveGraphicClipOnScreen = 44, ResizeGraphicClipOnScreen = 45,

    // Cibles ...
    Cibles_AddZoneInteraction = 46, Cibles_DeleteZoneInteraction = 47, Cibles_ZonePolygonChange = 48,
    Cibles_AddCibleInteraction = 49, Cibles_DeleteCibleInteraction = 50,
    Cibles_AffectColorToZone = 51,
    Cibles_ChangeCibleCounter = 52,
    Cibles_ChangeTitre = 53,

    //Quizz ...
    Quizz_AddReponse = 54, Quizz_DeleteReponse = 55,
    Quizz_SomethingChange = 56,

    // Sondage ...
    Sondage_AddReponse = 57, Sondage_DeleteReponse = 58,
    Sondage_SomethingChange = 59,

    // Jump ...
    Jump_AddReponse = 60, Jump_DeleteReponse = 61,
    Jump_SomethingChange = 62,

    // Shape ...
    Shape_ChangeColor = 63, Shape_ChangePolygonPoints = 64,


    // Audio ...
    Audio_SetVolume = 65,

    // Marker ...
    Marker_Move = 66,
}

/// <summary>
/// Direction in which a recorded action is replayed.
/// </summary>
public enum eUndoState { Undo, Redo }
