/*
 * Drives the editor through text scripts of click, type, select, hover, drag, key, wait and dump
 * commands, then checks the printed dumps and the saved sequence for quizzes, polls, text colour,
 * clip interaction flags, old-style tags, jumps, pauses, targets and categories. Each test starts
 * from a fresh data folder, puts NewProject and NewSequence before its own steps and checks that
 * no exception was printed; most save with Ctrl+S before quit. Dump results are indexed in the
 * order the script asks for them, so moving a dump command shifts every later index.
 */
using System.IO;
using System.Linq;
using Xunit;
using static EditorJobTests;

/// <summary>Interactions edited in the editor's ZoneOptions panels, from its start.</summary>
public class InteractionJobTests : System.IDisposable
{
    /// <summary>
    /// xUnit creates an instance per test and disposes it afterwards, so handing off to a fresh
    /// EditorJobTests gives these tests that class's per-test cleanup.
    /// </summary>
    public void Dispose() => new EditorJobTests().Dispose();

    /// <summary>
    /// Ends with a slash so row names such as Line_Quizz(Clone) are appended directly; every
    /// segment, spaces and spellings included, has to match the scene hierarchy as it stands.
    /// </summary>
    const string Panel = "Canvas/Layout1/TopPart/HorizontalLayout/LeftPart/Content_Zone/VerticalLayout/ZoneOptions/Window_Options/Scroll View/Viewport/Content/";
    /// <summary>The Edit button of the tag just added, on the sequence's screen.</summary>
    const string EditTag = "click Canvas/Layout1/TopPart/HorizontalLayout/RightPart/Content_Screen/VisuSequence/Root/Image/VideoReader/VideoBackground/VideoBackgroundGoodSize/Video/RootTags/#1/TagIcones/Edit\nwait 1\n";
    /// <summary>
    /// Relative to a tag window's VerticalLayout: callers put their window prefix before it and a
    /// toggle name after it, so it has no leading slash but a trailing one.
    /// </summary>
    const string Launch = "Part1/HorizontalLayout/Part2_etape2/VertivalLayout/Part2/Launch Option/ToogleLayout/";
    /// <summary>
    /// Has no trailing slash; callers append a /CategorieItem_Add(Clone) or /CategorieItem(Clone)
    /// row, with #n to pick one by position.
    /// </summary>
    const string Categories = "Canvas/Layout1/TopPart/HorizontalLayout/LeftPart/Content_Zone/VerticalLayout/ZoneOptions/Window_Categories/Scroll View/Viewport/Content/Layout";

    [Fact]
    public void AQuizzsQuestionOptionsAndAnswersAreEditedAndSaved()
    {
        // choice is the prefix shared by the answer rows; a #n suffix picks the nth of them,
        // counting from 1.
        string data = NewData(), q = Panel + "Line_Quizz(Clone)", choice = q + "/LineC/Quizz_line_choix/Scroll View/Viewport/Content/line_quizz_choix(Clone)";
        // Trace: Paris goes into row 1 and is marked true, row 2's Add inserts a row, Lyon goes
        // into row 2 and row 3 is deleted, which leaves two answers.
        string output = Run(data, NewProject + NewSequence + "click Canvas/ToolbarTop/Button_Quizz\nwait 1\ntype " + q + "/LineA/line_question/InputField Capital?\n" +
            "click " + q + "/LineB/Options/line_autorizeAbord/Toggle\ntype " + q + "/LineB/Options/line_maximalResponse/InputField 2\n" +
            "type " + choice + "#1/InputField Paris\nclick " + choice + "#1/Check_vrai/Toggle\nclick " + choice + "#2/Button_Add\nwait 1\ntype " + choice + "#2/InputField Lyon\n" +
            "click " + choice + "#3/Button_Delete\nwait 1\nkey LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        string seq = SavedSequence(data);
        // Only the maximum was typed, so the minimum stays at 1; Count is 2 because of the add
        // followed by the delete.
        Assert.Contains("mQuestion=\"Capital?\" mCategorie=\"\" mCategorieID=\"\" mAutorizeUserAbord=\"True\" mMinimalResponsesCount=\"1\" mMaximalResponsesCount=\"2\" Count=\"2\">", seq);
        // Carriage returns are stripped so the two-line match, with its fixed indentation, holds
        // whatever line endings the save writes.
        Assert.Contains("<REPONSE label=\"Paris\" isTrue=\"True\" />\n        <REPONSE label=\"Lyon\" isTrue=\"False\" />", seq.Replace("\r", ""));
    }

    [Fact]
    public void ASondageGetsItsCategoryQuestionOptionsAndAnswers()
    {
        string data = NewData(), q = Panel + "Line_Sondage(Clone)", choice = q + "/LineC/Quizz_line_choix/Scroll View/Viewport/Content/line_sondage_choix(Clone)";
        // A category named Fire is created in the category dialog first, so the poll's dropdown
        // entry 1 saves as Fire, and its generated mCategorieID is matched only by its
        // hex-and-dash shape.
        string output = Run(data, NewProject + NewSequence + "click Canvas/ToolbarTop/Button_Categorie\nwait 1\nclick " + Categories + "/CategorieItem_Add(Clone)/Button_Add\n" +
            "wait 1\ntype " + DialogField + " Fire\nclick " + Dialog + "/Down/Button_OK\nwait 1\nclick Canvas/ToolbarTop/Button_Sondage\nwait 1\n" +
            "select " + q + "/LineA/line_categorie/Dropdown 1\ntype " + q + "/LineA/line_question/InputField Favourite?\nclick " + q + "/LineB/Options/line_autorizeAbord/Toggle\n" +
            "type " + q + "/LineB/Options/line_minimalResponse/InputField 3\ntype " + q + "/LineB/Options/line_maximalResponse/InputField 2\n" +
            "type " + choice + "#1/InputField Red\nclick " + choice + "#2/Button_Add\nwait 1\ntype " + choice + "#3/InputField Blue\nclick " + choice + "#1/Button_Delete\nwait 1\n" +
            "key LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        string seq = SavedSequence(data);
        // A maximum below the minimum comes back to the minimum.
        Assert.Matches("mQuestion=\"Favourite\\?\" mCategorie=\"Fire\" mCategorieID=\"[-0-9a-f]+\" mAutorizeUserAbord=\"True\" mMinimalResponsesCount=\"3\" mMaximalResponsesCount=\"3\" Count=\"2\">", seq);
        // Trace: Red goes into row 1, row 2's Add makes three rows, Blue goes into row 3 and row 1
        // is deleted. That removes Red and leaves the empty row and Blue, Count 2. Poll answers
        // carry no isTrue.
        Assert.Contains("<REPONSE label=\"\" />\n        <REPONSE label=\"Blue\" />", seq.Replace("\r", ""));
    }

    [Fact]
    public void ATextsColourIsPickedInTheColourPickerAndSaved()
    {
        string data = NewData(), picker = "Canvas/vc3ColourPicker(Clone)";
        // Order matters: the hex sets all four channels (FF, FF, FF, 80 give 1, 1, 1 and 128/255 ≈
        // 0.5019608), then green 0.5 and red 0 replace single channels, so blue and alpha come
        // from the hex.
        string output = Run(data, NewProject + NewSequence + "click Canvas/ToolbarTop/Button_Text\nwait 1\nclick " + Panel + "Line_base(Clone)/Left/Outil_Texte/TextField/Butons/Button_Color\nwait 1\n" +
            "dump " + picker + "\ntype " + picker + "/InputHex FFFFFF80\ntype " + picker + "/InputGreen 0.5\ntype " + picker + "/InputRed 0\nclick " + picker + "/OkButton\nwait 1\ndump " + picker + "\nkey LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        // dumps[0] is taken before anything is typed, and dumps[1] after the OK click.
        var dumps = Dumps(output);
        // The picker opens on the text's white, and closes on OK.
        Assert.Contains("InputHex [InputField \"FFFFFF\"]", dumps[0]);
        Assert.DoesNotContain("OkButton", dumps[1]);
        // A fraction is kept in the 0-1 scale, and a channel typed keeps the transparency.
        Assert.Contains("ColorText=\"0;0.5;1;0.5019608\"", SavedSequence(data));
    }

    [Fact]
    public void AClipGetsAnInteractionWhoseFlagsAreSavedAndUndone()
    {
        // flags sets the launch-option dropdown to entry 1 and clicks three toggles,
        // line_infiniteWakeUp last.
        string data = NewData(), i = Panel + "Line_base(Clone)/Right/Interactivitee";
        string flags = "select " + i + "/line_launchOption/Dropdown 1\nclick " + i + "/line_neverDie/Toggle\nclick " + i + "/line_loop/Toggle\nclick " + i + "/line_infiniteWakeUp/Toggle\nwait 1\n";
        // Dropdown entry 3 saves as Quizz. The script saves, undoes one step and then saves under
        // the name Undone, so the two files hold the state before and after the undo.
        string output = Run(data, NewProject + NewSequence + "click Canvas/ToolbarTop/Button_Text\nwait 1\nselect " + i + "/line_interaction/Dropdown 3\nwait 1\n" + flags +
            "key LeftControl+S\nwait 1\nkey LeftControl+Z\nwait 1\n" + string.Format(TimelineJobTests.SaveAs, "Undone") + "quit\n");
        NoException(output);
        string interaction = "<INTERACTION InteractionType=\"Quizz\" HideClipWhenInteractionActivated=\"True\" InfiniteWakeUp=\"{0}\" AutoLaunchContent=\"True\" LoopVideoDuringUserResponse=\"True\"";
        // Single() also requires that the first save wrote exactly one SequenceFile_*.seq. Only
        // InfiniteWakeUp differs between the files, so the undo reverted just the last toggle in
        // flags.
        Assert.Contains(string.Format(interaction, "True"), File.ReadAllText(Directory.GetFiles(Chutier(data), "SequenceFile_*.seq").Single()));
        Assert.Contains(string.Format(interaction, "False"), File.ReadAllText(Path.Combine(Chutier(data), "Undone.seq")));

        // A video clip is never hidden by its interaction, and only a question loops the video.
        data = NewData();
        // A fresh data folder keeps the first part's files apart; the dropped video clip is
        // selected and its dropdown entry 1 saves as Pause.
        output = Run(data, NewProject + NewSequence + TimelineJobTests.DropVideo() + "click " + TimelineJobTests.Clip + "\nwait 1\nselect " + i + "/line_interaction/Dropdown 1\nwait 1\n" +
            flags + "key LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        Assert.Contains("<INTERACTION InteractionType=\"Pause\" HideClipWhenInteractionActivated=\"False\" InfiniteWakeUp=\"True\" AutoLaunchContent=\"True\" LoopVideoDuringUserResponse=\"False\"", SavedSequence(data));
    }

    [Fact]
    public void AnOldLabelTagIsAddedAndEditedItsBadTimeAndMissingImageRefused()
    {
        // start takes text in the 00:01.00 form, which saves as StartMs 1000.
        string data = NewData(), w = "Canvas/Windows/WindowEditTagSimple/Window/VerticalLayout/Part1/HorizontalLayout/", start = w + "Part2_etape2/VertivalLayout/Part2/Display Time/InputField_TimeStart/Foreground/InputField";
        string label = w + "Part1_etape1/VertivalLayout/Part2/", png = "Canvas/DialogBox/DialogBox_SelectImage(Clone)/Win/";
        // done clicks Done and then dumps the window: a Button_Done in the dump means the tag was
        // refused, and its absence means the window closed.
        string done = "click " + w + "Part3_etape3/VertivalLayout/Part3/HorizontalLayout/Button_Done\nwait 1\ndump Canvas/Windows/WindowEditTagSimple\n";
        // Shown as an image, the tag needs one: it is picked among the tag images in the SelectPng dialog.
        string output = Run(data, NewProject + NewSequence + "click Canvas/ToolbarTags/Button_Simple\nwait 1\n" +
            EditTag +
            "type " + label + "Text Label/Field_Text/Foreground/InputField Exit\nclick " + label + "Option Label/Toggle_UseImage\n" + done +
            "type " + start + " zz\nclick " + label + "Option Label/Button_SelectImage\nwait 1\nclick " + png + "Middle/PartSelectPng/Scroll View/Viewport/Content/Layout/DialogBoxSelectFileItemFile(Clone)\n" +
            "click " + png + "Down/Button_OK\nwait 1\n" + done + "type " + start + " 00:01.00\n" + done + "key LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        // Three Done attempts: the first has a label and the image option but no image, the second
        // has an image from the SelectPng dialog but a start of zz, and the third a start of
        // 00:01.00. Only the last is accepted.
        var dumps = Dumps(output);
        Assert.Contains("Button_Done", dumps[0]);
        Assert.Contains("Button_Done", dumps[1]);
        Assert.DoesNotContain("Button_Done", dumps[2]);
        Assert.Contains("Type=\"Label\" Label=\"Exit\"", SavedSequence(data));
        // EndMs comes out at 2000 although no end was typed.
        Assert.Contains("StartMs=\"1000\" EndMs=\"2000\"", SavedSequence(data));
        Assert.Contains("UseTextureInsteadLabel=\"True\" TextureFileName=\"blank.png\"", SavedSequence(data));

        // Reopened, the tag is back on the tags line.
        string open = "click " + Files + "/ContentFile(Clone)/LineOfFileList\n";
        // The second run reuses the data folder and opens the saved work rather than creating new
        // work, then dumps the timeline's tags line.
        output = Run(data, "wait 2\nclick " + Row + "/Button\nwait 4\n" + open + open + "wait 2\ndump Canvas/Layout1/DownPart/Content_Timeline/Timeline/VerticalLayout/TimeLine/tagsLine\nquit\n");
        NoException(output);
        Assert.Contains("TagMarker(Clone)", Dumps(output)[0]);
    }

    [Theory]
    [InlineData("SingleChoise", "ChoixSimple", "QuestionChoixSimple")]
    [InlineData("MultiChoise", "ChoixMultiple", "QuestionChoixMultiples")]
    public void AnOldChoiceTagIsRefusedWithoutItsLabelOrWithABadActionThenSaved(string button, string window, string type)
    {
        // w follows the window argument, so one test covers both choice kinds; type is the Type
        // attribute that kind saves.
        string data = NewData(), w = "Canvas/Windows/WindowEditTag" + window + "/Window/VerticalLayout/";
        string label = w + "Part1/HorizontalLayout/Part1_etape1/VertivalLayout/Part2/Text Label/Field_Text/Foreground/InputField";
        string action = w + "Part1/HorizontalLayout/Part3_etape3/VertivalLayout/Part2/Action On All Correct/InputField_Time/Foreground/InputField";
        string done = "click " + w + "Part3/HorizontalLayout/Button_Done\nwait 1\ndump Canvas/Windows/WindowEditTag" + window + "\n";
        // Auto-launch turns pause on, which is turned off again: reopened after another tag, the tag keeps both.
        string launch = "click " + w + Launch + "Toggle_AutoLaunch\nclick " + w + Launch + "Toggle_PauseVideo\n";
        // Dump order: dumps[0] is Done on an empty tag, dumps[1] has the label Colour with the
        // action zz, dumps[2] has action 00:05.00, statements Red and the launch toggles, dumps[3]
        // follows labelling tag #2 Other, and dumps[4] follows reopening tag #1 and pressing Done.
        string output = Run(data, NewProject + NewSequence + "click Canvas/ToolbarTags/Button_" + button + "\nwait 1\n" +
            EditTag +
            done + "type " + label + " Colour\ntype " + action + " zz\n" + done + "type " + action + " 00:05.00\n" +
            "type " + w + "Part2/HorizontalLayout/Part1_etape4/VertivalLayout/Part2/Statements/Field_Text/Foreground/InputField Red\n" + launch + done +
            "click Canvas/ToolbarTags/Button_" + button + "\nwait 1\n" + EditTag.Replace("#1", "#2") + "type " + label + " Other\n" + done + EditTag + done + "key LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        var dumps = Dumps(output);
        Assert.Contains("Button_Done", dumps[0]);
        Assert.Contains("Button_Done", dumps[1]);
        Assert.DoesNotContain("Button_Done", dumps[2]);
        Assert.DoesNotContain("Button_Done", dumps[4]);
        // ActionOnAllCorrect is saved as the typed text, not in milliseconds; [^>]* keeps the
        // whole match inside the one element labelled Colour.
        Assert.Matches("Type=\"" + type + "\" Label=\"Colour\" Intro=\"\" Statements=\"Red\"[^>]* PauseVideo=\"False\" AutoLaunchContent=\"True\"[^>]* ActionOnAllCorrect=\"00:05.00\"", SavedSequence(data));
    }

    [Fact]
    public void AnOldTargetsTagRefusesTwoTargetsOfOneLabelThenSavesItsZoneAndTargets()
    {
        // step4 is the zone-and-target part of the window; GridLayout/#n picks the nth target's
        // field.
        string data = NewData(), w = "Canvas/Windows/WindowEditTagCiblesOnVideo/Window/VerticalLayout/", step4 = w + "Part2/HorizontalLayout/Part1_etape4/VertivalLayout/Part2/";
        // done dumps all of Canvas/Windows, so a dump that no longer holds the window shows it
        // closed.
        string done = "click " + w + "Part3/HorizontalLayout/Button_Done\nwait 1\ndump Canvas/Windows\n";
        string output = Run(data, NewProject + NewSequence + "click Canvas/ToolbarTags/Button_Cibles\nwait 1\n" +
            EditTag +
            "type " + w + "Part1/HorizontalLayout/Part1_etape1/VertivalLayout/Part2/Text Label/Field_Text/Foreground/InputField Sort\n" +
            "click " + step4 + "Add Zone\nclick " + step4 + "Add Cible\nclick " + step4 + "Add Cible\nwait 1\ntype " + step4 + "Cibles/GridLayout/#1/inputField Cat\n" +
            "type " + step4 + "Cibles/GridLayout/#2/inputField Cat\n" + done + "type " + step4 + "Cibles/GridLayout/#2/inputField Dog\n" + done + "key LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        var dumps = Dumps(output);
        // The first Done has two targets both labelled Cat and is refused; after the second is
        // renamed Dog, the next Done closes the window.
        Assert.Contains("WindowEditTagCiblesOnVideo", dumps[0]);
        Assert.DoesNotContain("WindowEditTagCiblesOnVideo", dumps[1]);
        // &#xA; is the XML escape of a newline, so Statements is multi-line text listing one zone,
        // two targets and no titles.
        Assert.Contains("Type=\"CiblesOnVideo\" Label=\"Sort\" Intro=\"\" Statements=\"Zones count=1&#xA;Zone 0&#xA;Cibles count=2&#xA;Cible 0&#xA;Cible 1&#xA;Titres count=0\"", SavedSequence(data));
    }

    [Fact]
    public void AnOldTargetsTagOpenedAfterAShortOneKeepsItsLoopAndLaunchOptions()
    {
        string data = NewData(), w = "Canvas/Windows/WindowEditTagCiblesOnVideo/Window/VerticalLayout/", label = w + "Part1/HorizontalLayout/Part1_etape1/VertivalLayout/Part2/Text Label/Field_Text/Foreground/InputField";
        string end = w + "Part1/HorizontalLayout/Part2_etape2/VertivalLayout/Part2/Display Time/InputField_TimeEnd/Foreground/InputField";
        // edit turns the #1 in EditTag into a {0} placeholder for string.Format; this holds only
        // because EditTag contains no other braces.
        string done = "click " + w + "Part3/HorizontalLayout/Button_Done\nwait 1\n", edit = EditTag.Replace("#1", "#{0}");
        // The first tag lasts 4 s and loops, with its pause turned off again; the second lasts 1 s.
        string output = Run(data, NewProject + NewSequence + TimelineJobTests.DropVideo() + "click Canvas/ToolbarTags/Button_Cibles\nwait 1\n" + string.Format(edit, 1) +
            "type " + label + " Loop\ntype " + end + " 00:04.00\n" +
            "click " + w + Launch + "Toggle_VideoLoopDuringTagLifetime\nclick " + w + Launch + "Toggle_PauseVideo\n" + done +
            "click Canvas/ToolbarTags/Button_Cibles\nwait 1\n" + string.Format(edit, 2) + "type " + label + " Short\ntype " + end + " 00:01.00\n" + done +
            string.Format(edit, 1) + "dump Canvas/DialogBox\n" + done + "key LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        // The DialogBox dump is taken right after tag 1 is reopened and before its Done, so having
        // no DialogBox_ child means that reopening it raised no dialog.
        Assert.DoesNotContain("DialogBox_", Dumps(output)[0]);
        // The regex needs the pause, auto-launch and loop values together on the Loop tag's
        // element, so editing the short tag in between left them unchanged.
        Assert.Matches("Label=\"Loop\"[^>]* PauseVideo=\"False\" AutoLaunchContent=\"True\"[^>]* VideoLoopDuringTagLifetime=\"True\"", SavedSequence(data));
    }

    [Fact]
    public void AJumpGetsItsDestinationMarkerAndAStandAlonePauseHidesClicToPlay()
    {
        string data = NewData();
        // Dropdown entry 1 of line_marqueur is the marker just added, and it saves as
        // mMarqueurDest 1. The panel is dumped before the save.
        string output = Run(data, NewProject + NewSequence + "click Canvas/ToolbarTop/Button_Marqueur\nwait 1\nclick Canvas/ToolbarTop/Button_Saut\nwait 1\n" +
            "select " + Panel + "Line_Saut(Clone)/line_marqueur/Dropdown 1\nwait 1\nclick Canvas/ToolbarTop/Button_Pause\nwait 1\ndump " + Panel + "\nkey LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        Assert.Contains("Line_Pause(Clone)", Dumps(output)[0]);
        // No Toggle anywhere in the panel means the stand-alone Pause row shows no clic-to-play
        // toggle.
        Assert.DoesNotContain("Toggle", Dumps(output)[0]);
        string seq = SavedSequence(data);
        Assert.Matches("<CLIP itemType=\"PonctualSaut\"[^>]* mMarqueurDest=\"1\"", seq);
        Assert.Matches("<CLIP itemType=\"PonctualPause\"[^>]* mClicToPlay=\"False\"", seq);
    }

    [Fact]
    public void TargetsGetTheirQuestionAZoneAndANamedTargetLinkedByColourShownInThePreview()
    {
        // screen is the preview inside the targets row, holding RootZones, RootTitres and
        // RootQuestions.
        string data = NewData(), c = Panel + "Line_Cibles(Clone)", screen = c + "/LineC/Right/Cadre/Image/BackgroundVideo/BackgroundGoodSize/";
        // The pointer rests on the zone, and the target's flying copy is dropped there (the placeholders lay nothing out, so the drop point is the zone's).
        string output = Run(data, NewProject + NewSequence + "click Canvas/ToolbarTop/Button_Cibles\nwait 2\ntype " + c + "/LineA/line_question/TextField/InputField Sort them\n" +
            "click " + c + "/LineC/Left/LineA/Button_AddZone\nwait 1\nclick " + c + "/LineC/Left/LineB/Button_AddCible\nwait 1\n" +
            "type " + c + "/LineC/Left/Scroll View/Viewport/Content/#1/inputField Cat\ntype " + screen + "RootTitres/TitreEditable(Clone)/InputField Animals\nhover " + screen + "RootZones/Zone\ndrag " + c + "/LineC/Left/Scroll View/Viewport/Content/#1 690 410\n" +
            "wait 1\ndump " + screen + "RootQuestions\nkey LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        // The RootQuestions dump must show both the typed question and the target label Cat.
        string preview = Dumps(output)[0];
        Assert.Contains("text [Text \"Sort them\"]", preview);
        Assert.Contains("text [Text \"Cat\"]", preview);
        string seq = SavedSequence(data);
        Assert.Matches("<CLIP itemType=\"PonctualCible\"[^>]* mQuestion=\"Sort them\"[^>]* CountZones=\"1\" CountCibles=\"1\"", seq);
        // The backreference \1 requires the target's zoneAssociees to equal the id of the zone
        // saved just before it, so the drop linked Cat to that zone.
        Assert.Matches("<ZONE id=\"([-0-9a-f]+)\"[^>]*/>\\s*<CIBLE id=\"[-0-9a-f]+\" label=\"Cat\" mInstanceCount=\"1\" zoneAssociees=\"\\1\"", seq);
        Assert.Matches("<TITRE id=\"[-0-9a-f]+\" Text=\"Animals\"", seq);
    }

    [Fact]
    public void ATargetEditedAfterAnUndoLeavesTheRecordedStepAsItWas()
    {
        // label is a partial command: the name is appended after it, and the text always goes into
        // target #1.
        string data = NewData(), c = Panel + "Line_Cibles(Clone)", label = "type " + c + "/LineC/Left/Scroll View/Viewport/Content/#1/inputField ";
        // Trace: a zone and target Cat, then a second target, which is undone; Dog is then typed
        // into #1, followed by Ctrl+Y and Ctrl+Z before the save.
        string output = Run(data, NewProject + NewSequence + "click Canvas/ToolbarTop/Button_Cibles\nwait 2\nclick " + c + "/LineC/Left/LineA/Button_AddZone\nwait 1\n" +
            "click " + c + "/LineC/Left/LineB/Button_AddCible\nwait 1\n" + label + "Cat\nclick " + c + "/LineC/Left/LineB/Button_AddCible\nwait 1\nkey LeftControl+Z\nwait 1\n" +
            label + "Dog\nkey LeftControl+Y\nwait 1\nkey LeftControl+Z\nwait 1\nkey LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        // The undo brings back the one target named when the second was added.
        Assert.Matches("CountCibles=\"1\"[^>]*>\\s*<ZONE[^>]*/>\\s*<CIBLE id=\"[-0-9a-f]+\" label=\"Cat\"", SavedSequence(data));
    }

    [Fact]
    public void CategoriesAreAddedRenamedAndDeletedTheirBadNamesRefusedAndUndone()
    {
        string data = NewData(), list = Categories;
        // Name clicks a row button, types into the dialog field and presses OK. Add picks the nth
        // add row, and Edit always the first category row.
        string Name(string button, string name) => "click " + list + button + "\nwait 1\ntype " + DialogField + " " + name + "\nclick " + Dialog + "/Down/Button_OK\nwait 1\n";
        string Add(int n, string name) => Name("/CategorieItem_Add(Clone)#" + n + "/Button_Add", name);
        string Edit(string name) => Name("/CategorieItem(Clone)#1/Button_Edit", name);
        // Dump order: dumps[0] follows Fire, dumps[1] is the dialog after a second Fire, dumps[2]
        // the dialog after renaming to Fire/x, and dumps[3] the list after row 2 is deleted, the
        // work saved and then undone. Each refusal leaves a dialog that the extra OK closes.
        string output = Run(data, NewProject + NewSequence + "click Canvas/ToolbarTop/Button_Categorie\nwait 1\n" + Add(1, "Fire") + "dump " + list + "\n" +
            Add(2, "Fire") + "dump Canvas/DialogBox\nclick " + Dialog + "/Down/Button_OK\nwait 1\n" + Add(1, "Smoke") +
            Edit("Fire/x") + "dump Canvas/DialogBox\nclick " + Dialog + "/Down/Button_OK\nwait 1\n" + Edit("Flood") +
            "click " + list + "/CategorieItem(Clone)#2/Button_Supp\nwait 1\nkey LeftControl+S\nwait 1\nkey LeftControl+Z\nwait 1\ndump " + list + "\nquit\n");
        NoException(output);
        var dumps = Dumps(output);
        Assert.Contains("[Text \"Fire\"]", dumps[0]);
        Assert.Contains("[Text \"Une categorie de ce nom existe deja.\"]", dumps[1]);
        Assert.Contains("[Text \"Ce nom de categorie n'est pas valide.\"]", dumps[2]);
        // The child is back on undo.
        Assert.Contains("[Text \"Flood\"]", dumps[3]);
        Assert.Contains("[Text \"Smoke\"]", dumps[3]);
        // The save comes before the undo, so the file has only Flood with Count 1, while the list
        // dump after the undo shows Smoke again.
        Assert.Matches("<CATEGORIES Count=\"1\">\\s*<CATEGORIE mLabel=\"Flood\" mID=\"[-0-9a-f]+\" Count=\"0\" />", SavedSequence(data));
    }
}
