/*
 * Drives the editor through text scripts of clicks, drags, key presses, waits and dumps, which are
 * passed to Run with a data folder, then checks the dumped UI text and the sequence files saved
 * under that folder. Scripts are built by concatenating the path constants and helpers here, such
 * as DropVideo, Drop and SaveAs, with those imported from EditorJobTests. Each test calls NewData
 * for its folder, and the assertions read Dumps in script order, so dumps[0] belongs to the first
 * dump command. Clip times follow from the ruler scale in the class summary: a drop at x 650 lands
 * at (650 - 640) × 3000 = 30000 ms.
 */
using System.IO;
using System.Linq;
using Xunit;
using static EditorJobTests;

/// <summary>The editor's timeline from its start: at the default zoom the ruler starts at x 640 and shows 3000 ms a pixel.</summary>
public class TimelineJobTests : System.IDisposable
{
    /// <summary>
    /// Cleanup is handed to Dispose on a new EditorJobTests instance, which xUnit runs after each
    /// test of this class.
    /// </summary>
    public void Dispose() => new EditorJobTests().Dispose();

    const string Lines = "Canvas/Layout1/DownPart/Content_Timeline/Timeline/VerticalLayout/Pistes/Scroll View/Viewport/Content";
    const string Line0 = Lines + "/VideoLine 0";
    /// <summary>
    /// A suffix such as #1 or #2 on this path picks one of several clips, as used once At60 has put
    /// a second clip on the line.
    /// </summary>
    internal const string Clip = Line0 + "/LineElements/Right/TimelineFlyingVideoItem(Clone)";
    /// <summary>
    /// Format string whose {0} is the name typed into the dialog; the first test then reads {0}.seq
    /// from the chutier folder, as with Undone.seq and Redone.seq.
    /// </summary>
    internal const string SaveAs = "click Canvas/ToolbarTimeline_OLD/Button_SaveAs\nwait 1\ntype " + DialogField + " {0}\nclick " + Dialog + "/Down/Button_OK\nwait 1\n";

    /// <summary>Drags the media bin's two rows (the video and the sequence) to x on the first line: they come in no set order, and the sequence's row drops nothing.</summary>
    static string Drop(int x) => "drag " + Files + "/ContentFile(Clone)#1/LineOfFileList " + x + " 360\ndrag " + Files + "/ContentFile(Clone)#2/LineOfFileList " + x + " 360\n";

    /// <summary>Imports the test video and drops it at x on the first line, by default at 30 s.</summary>
    internal static string DropVideo(int x = 650) => "click " + FE + "/HorizontalLayout/Part2/VerticalLayout/Buttons/Button_Importer\nwait 1\n" +
        "type Canvas/FileBrowserManager(Clone)/FileBrowser_Open/InputFieldPath " + PlayerJobTests.MakeVideo(3) + "\nwait 5\n" + Drop(x) + "wait 1\n";

    /// <summary>Drops the video a second time, at 60 s on the first line.</summary>
    static readonly string At60 = Drop(660) + "wait 1\n";

    /// <summary>
    /// Gives each CLIP tag's itemType and startMS as Type@ms, comma-joined in file order, so a
    /// video at 30 s followed by one at 33 s gives Video@30000,Video@33000; itemType must come
    /// before startMS in the tag to match.
    /// </summary>
    static string Clips(string seq) => string.Join(",", System.Text.RegularExpressions.Regex.Matches(seq, "<CLIP itemType=\"(\\w+)\"[^>]* startMS=\"(\\d+)\"")
        .Select(m => m.Groups[1].Value + "@" + m.Groups[2].Value));

    [Fact]
    public void AVideoIsDroppedMovedUndoneRedoneSavedAndReopened()
    {
        string data = NewData();
        // The three dumps before the drop capture the first line, the ruler and the preview. The
        // clip is then dragged to x 680, (680 - 640) × 3000 = 120000 ms, saved with Ctrl+S, undone
        // and saved as Undone, then redone and saved as Redone.
        string output = Run(data, NewProject + NewSequence + "dump " + Line0 + "\ndump Canvas/Layout1/DownPart/Content_Timeline/Timeline/VerticalLayout/TimeLine/LineElements\n" +
            "dump Canvas/Layout1/TopPart/HorizontalLayout/RightPart/Content_Screen/VisuSequence/Root/Image/VideoReader/VideoBackground/VideoBackgroundGoodSize/Video\n" + DropVideo() +
            "drag " + Clip + " 680 360\nwait 1\nkey LeftControl+S\nwait 1\nkey LeftControl+Z\nwait 1\n" + string.Format(SaveAs, "Undone") +
            "key LeftControl+Y\nwait 1\n" + string.Format(SaveAs, "Redone") + "quit\n");
        NoException(output);
        var dumps = Dumps(output);
        Assert.Contains("[Text \"Piste 1\"]", dumps[0]);
        Assert.Contains("[Text \"05:00\"]", dumps[1]);
        Assert.Contains("MediaPlayerForVideo 0", dumps[2]);
        Assert.Contains("Piste_0", dumps[2]);
        string chutier = Chutier(data);
        // Undone.seq keeps the drop position because the move was undone before that save, while
        // the Ctrl+S save must be the only SequenceFile_*.seq, as Single requires.
        Assert.Equal("Video@30000", Clips(File.ReadAllText(chutier + "/Undone.seq")));
        Assert.Equal("Video@120000", Clips(File.ReadAllText(chutier + "/Redone.seq")));
        Assert.Equal("Video@120000", Clips(File.ReadAllText(Directory.GetFiles(chutier, "SequenceFile_*.seq").Single())));

        // Every sequence but Undone.seq is removed, so the second run on the same folder can only
        // reopen the undone one, and its clip must come back onto the first line.
        foreach (var f in Directory.GetFiles(chutier, "*.seq").Where(f => !f.EndsWith("Undone.seq"))) File.Delete(f);
        string open = "click " + Files + "/ContentFile(Clone)#{0}/LineOfFileList\nclick " + Files + "/ContentFile(Clone)#{0}/LineOfFileList\nwait 2\n";
        // The button in Row is clicked, then each media bin row is clicked twice, both rows since
        // their order isn't set.
        output = Run(data, "wait 2\nclick " + Row + "/Button\nwait 4\n" + string.Format(open, 1) + string.Format(open, 2) + "wait 2\ndump " + Line0 + "\nquit\n");
        Assert.Contains("TimelineFlyingVideoItem(Clone)", Dumps(output)[0]);
    }

    [Fact]
    public void TheToolbarAddsEachItemAtThePlayheadOnAFreeLineAndTheLinesAreShownMutedAddedAndDeleted()
    {
        // Nine toolbar buttons: eight make clips whose itemTypes are checked below, and Marqueur
        // makes the single entry counted in MARKERS.
        string data = NewData(), add = string.Concat(new[] { "Text", "Shape", "Button", "Cibles", "Quizz", "Sondage", "Pause", "Saut", "Marqueur" }.Select(b => "click Canvas/ToolbarTop/Button_" + b + "\nwait 1\n"));
        // After the items, a line is added and the first line's visual and sound boxes are clicked
        // before saving; Next and Prev run only after the save, so the file does not reflect them.
        string output = Run(data, NewProject + NewSequence + add + "click Canvas/ToolbarTimeline/Button_AjoutPiste\nwait 1\n" +
            "click " + Line0 + "/LineElements/Left/Content/BoxVisu\nclick " + Line0 + "/LineElements/Left/Content/BoxSound\nwait 1\nkey LeftControl+S\nwait 1\n" +
            "click Canvas/ToolbarTimeline/Button_Next\nclick Canvas/ToolbarTimeline/Button_Prev\nwait 1\nquit\n");
        NoException(output);
        string seq = SavedSequence(data);
        Assert.Contains("videoLinesCount=\"4\"", seq);
        Assert.Contains("<VIDEO_LINE mIsVisualisationActive=\"False\" mIsAudioActive=\"False\"", seq);
        foreach (var type in new[] { "TextZone", "Shape", "Bouton", "PonctualCible", "PonctualQuizz", "PonctualSondage", "PonctualPause", "PonctualSaut" })
            Assert.Contains("<CLIP itemType=\"" + type + "\"", seq);
        Assert.Contains("<MARKERS mNextMarkerValue=\"2\" Count=\"1\"", seq);
    }

    [Fact]
    public void ASelectedClipShowsItsOptionsAndTheDeleteKeyRemovesItThenItIsUndoneRedoneAndUndone()
    {
        string data = NewData(), right = "dump " + Line0 + "/LineElements/Right\n";
        // The Right dump is taken after Delete, after Ctrl+Z and after the Redo button; the
        // Edition menu's item 1 then undoes once more before the save, which is why the saved file
        // still holds the clip.
        string output = Run(data, NewProject + NewSequence + DropVideo() + "click " + Clip + "\nwait 1\ndump Canvas/Layout1/TopPart/HorizontalLayout/LeftPart/Content_Zone/VerticalLayout/ZoneOptions/Window_Options\nkey Delete\nwait 1\n" + right +
            "key LeftControl+Z\nwait 1\n" + right + "click Canvas/ToolbarTop/Button_Redo\nwait 1\n" + right +
            "click Canvas/BareTop/MenuItemList/BarreTop_ItemMenu_Edition\nwait 1\nclick " + Menu + "1\nwait 1\nkey LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        var dumps = Dumps(output);
        // The options window shows a length of 3.00 s, matching the 3 passed to MakeVideo.
        Assert.Contains("[Text \"3.00 Sec\"]", dumps[0]);
        Assert.Contains("line_interaction", dumps[0]);
        Assert.DoesNotContain("TimelineFlyingVideoItem", dumps[1]);
        Assert.Contains("TimelineFlyingVideoItem", dumps[2]);
        Assert.DoesNotContain("TimelineFlyingVideoItem", dumps[3]);
        Assert.Equal("Video@30000", Clips(SavedSequence(data)));
    }

    [Fact]
    public void ZoomTrimCopySeekPlayAndFullScreen()
    {
        // Zoomed in, the ruler shows about 647 ms a pixel: x 641 is 0.6 s.
        string data = NewData(), ruler = "Canvas/Layout1/DownPart/Content_Timeline/Timeline/VerticalLayout/TimeLine";
        // After zooming, dragging HandRight to x 630 pulls the right edge to the left of the
        // clip's start, and the duplicate is moved to x 700, about 60 × 647 ≈ 38800 ms. A ruler
        // click at 641.5 seeks to about 1.5 × 647 ≈ 970 ms, the 00:00.97 in dumps[1]; Space plays
        // for 1.5 s and then stops, so dumps[2] must differ. Shift+Space puts the preview in
        // PlaceForMaximisedSequence, and Escape takes it out.
        string output = Run(data, NewProject + NewSequence + "drag " + ruler + "/zoomLine/LineElements/Right 600 360\nwait 1\ndump " + ruler + "/LineElements/Right\n" +
            DropVideo(641) + "drag " + Clip + "/HandRight 630 360\nwait 1\n" +
            "click Canvas/ToolbarTimeline/Button_Duplicate\ndrag " + Clip + " 700 360\nwait 1\nkey LeftControl+S\nwait 1\n" +
            "click " + ruler + "/LineElements/Right 641.5 360\nwait 1\ndump " + ruler + "/LineElements/Left\nkey Space\nwait 1.5\nkey Space\nwait 1\ndump " + ruler + "/LineElements/Left\n" +
            "key LeftShift+Space\nwait 1\ndump Canvas/PlaceForMaximisedSequence\nkey Escape\nwait 1\ndump Canvas/PlaceForMaximisedSequence\nquit\n");
        NoException(output);
        var dumps = Dumps(output);
        Assert.Contains("[Text \"00:33\"]", dumps[0]);
        // The zoom is persisted: the single file in home/persistent must name
        // ZoomLine_ProgressLen.
        Assert.Contains("ZoomLine_ProgressLen", File.ReadAllText(Directory.GetFiles(Path.Combine(data, "home", "persistent")).Single()));
        Assert.Contains("[Text \"00:00.97\"]", dumps[1]);
        Assert.DoesNotContain("[Text \"00:00.97\"]", dumps[2]);
        Assert.Contains("VideoReader", dumps[3]);
        Assert.DoesNotContain("VideoReader", dumps[4]);
        string seq = SavedSequence(data);
        // Trimmed to the minimum of 1000 ms, and copied with its trim.
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(seq, "<CLIP itemType=\"Video\"[^>]* localStartMS=\"0\" localLenMS=\"1000[.0-9]*\"").Count);
    }

    [Fact]
    public void AMarkerIsAddedAtThePlayheadTheToolbarSeeksToTheNextAndPreviousOneAndItIsMoved()
    {
        string data = NewData();
        string ruler = "click Canvas/Layout1/DownPart/Content_Timeline/Timeline/VerticalLayout/TimeLine/LineElements/Right ";
        string time = "dump Canvas/Layout1/DownPart/Content_Timeline/Timeline/VerticalLayout/TimeLine/LineElements/Left\n";
        // At 3000 ms a pixel, x 646.67 is about 6.67 × 3000 ≈ 20000 ms, where the marker is added.
        // From x 640 (0 s), Next seeks to the marker; x 650.67 is about 32000 ms, and Prev returns
        // to the marker. The marker is then dragged to x 653.33, about 40000 ms.
        string output = Run(data, NewProject + NewSequence + DropVideo() + ruler + "646.67 360\nwait 1\nclick Canvas/ToolbarTop/Button_Marqueur\nwait 1\n" +
            ruler + "640 360\nwait 1\nclick Canvas/ToolbarTimeline/Button_Next\nwait 1\n" + time + ruler + "650.67 360\nwait 1\n" + time +
            "click Canvas/ToolbarTimeline/Button_Prev\nwait 1\n" + time + "dump Canvas/Layout1/DownPart/Content_Timeline/Timeline/VerticalLayout/TimeLine/markerLine\n" +
            "drag Canvas/Layout1/DownPart/Content_Timeline/Timeline/VerticalLayout/TimeLine/markerLine/LineElements/Right/Marker(Clone) 653.33 360\nwait 1\nkey LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        var dumps = Dumps(output);
        Assert.Contains("[Text \"00:20.00\"]", dumps[0]);
        Assert.Contains("[Text \"00:32.", dumps[1]);
        Assert.Contains("[Text \"00:20.00\"]", dumps[2]);
        Assert.Contains("Marker(Clone)", dumps[3]);
        // It snaps onto the end of the clip (30 s to 33 s).
        Assert.Contains("<MARKER mStartMs=\"33000\"", SavedSequence(data));
    }

    [Fact]
    public void AClipsVolumeIsSetAndALineIsDeleted()
    {
        string data = NewData();
        // Adding a line creates VideoLine 1, labelled Piste 2; its delete box removes it again,
        // which leaves one line in the saved file.
        string output = Run(data, NewProject + NewSequence + DropVideo() + "click " + Clip + "/Volume 651 335\nwait 1\n" +
            "drag " + Clip + "/Volume 651 340\nwait 1\nkey LeftControl+Z\nwait 1\nclick Canvas/ToolbarTimeline/Button_AjoutPiste\nwait 1\n" +
            "dump " + Lines + "\nclick " + Lines + "/VideoLine 1/LineElements/Left/Content/BoxDelete\nwait 1\ndump " + Lines + "\nkey LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        var dumps = Dumps(output);
        Assert.Contains("[Text \"Piste 2\"]", dumps[0]);
        Assert.DoesNotContain("VideoLine 1", dumps[1]);
        string seq = SavedSequence(data);
        Assert.Contains("videoLinesCount=\"1\"", seq);
        // The drag is undone back to the volume set before it, not to the one its press set.
        Assert.Contains("volume=\"0.25\"", seq);
    }

    [Fact]
    public void ADropWithShiftSnapsOntoTheEndOfTheClipBefore()
    {
        string data = NewData();
        // Without the snap, the drop at x 652 would land at (652 - 640) × 3000 = 36000 ms; with
        // Shift held it lands at 33000, which is 30000 plus the clip's 3000 ms.
        string output = Run(data, NewProject + NewSequence + DropVideo() + "hold LeftShift\n" + Drop(652) + "release\nwait 1\nkey LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        Assert.Equal("Video@30000,Video@33000", Clips(SavedSequence(data)));
    }

    [Fact]
    public void AClipMovedWithCtrlSnapsOntoAnotherClipNotOntoItself()
    {
        string data = NewData();
        // Clip #2 starts at 60000 ms. Dragged to x 661.5, which is 64500 ms, with Ctrl held, it
        // lands at 33000, where clip #1 ends, and not on a point of its own.
        string output = Run(data, NewProject + NewSequence + DropVideo() + At60 + "hold LeftControl\ndrag " + Clip + "#2 661.5 360\nrelease\nwait 1\nkey LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        Assert.Equal("Video@30000,Video@33000", Clips(SavedSequence(data)));
    }

    [Fact]
    public void ClipsSelectedTogetherWithAltMoveTogetherAndCtrlDClearsTheSelection()
    {
        string data = NewData();
        // Alt+click adds #2 to the selection that already holds #1. Dragging #1 to x 652.5 (37500
        // ms) shifts both clips by 7500 ms, taking #2 from 60000 to 67500. Ctrl+D then clears the
        // selection, so Delete removes neither clip.
        string output = Run(data, NewProject + NewSequence + DropVideo() + At60 + "click " + Clip + "#1\nwait 1\nhold LeftAlt\nclick " + Clip + "#2\nrelease\nwait 1\n" +
            "drag " + Clip + "#1 652.5 360\nwait 1\nkey LeftControl+D\nwait 1\nkey Delete\nwait 1\nkey LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        Assert.Equal("Video@37500,Video@67500", Clips(SavedSequence(data)));
    }

    [Fact]
    public void TheMovePisteToolMovesTheClickedClipWithTheOnesAfterItOnItsLine()
    {
        string data = NewData();
        // With the tool on, moving #1 by the same 7500 ms carries #2, which follows it on the
        // line, from 60000 to 67500 ms.
        string output = Run(data, NewProject + NewSequence + DropVideo() + At60 + "click Canvas/ToolbarTimeline/Button_MovePiste\ndrag " + Clip + "#1 652.5 360\nwait 1\nkey LeftControl+S\nwait 1\nquit\n");
        NoException(output);
        Assert.Equal("Video@37500,Video@67500", Clips(SavedSequence(data)));
    }
}
