using System;
using System.IO;
using MimeVex;
using Xunit;

/// <summary>The login password's encryption, the login request against the server stand-in, and the player's login screen.</summary>
public class WebServiceTests
{
    [Fact]
    public void APasswordRoundTripsAndAWrongKeyDoesNotGiveItBack()
    {
        string crypted = UserDesc.CryptPassword("s3cret pass");
        Assert.Equal("s3cret pass", UserDesc.UnCryptPassword(crypted));
        Assert.NotEqual(UserDesc.CryptPassword("s3cret pass"), crypted);

        string[] parts = crypted.Split('|');
        string other;
        try { other = DataEncryptor.DecryptRJ256(Convert.FromBase64String(parts[0]), "another key", parts[1]); }
        catch (Exception) { other = null; }
        Assert.NotEqual("s3cret pass", other);
    }

    [Fact]
    public void TheLoginRequestGetsTheSeededUserOrTheServersError()
    {
        var server = TestEnv.StartServer(data =>
        {
            Directory.CreateDirectory(Path.Combine(data, "html", "api"));
            File.WriteAllText(Path.Combine(data, "html", "api", "login"), "<html><body>Service unavailable</body></html>");
        });
        try
        {
            Settings.HostServer = server.host;
            bool? ok = null;
            string[] res = null;
            Webservice.Login("learner", "learner-pass", (b, r, users) => { ok = b; res = r; });
            TestEnv.FramesUntil(() => { RequestManager.Process(); return ok != null; });
            Assert.True(ok);
            Assert.Equal("Lea;Martin", res[0]);
            Assert.Equal("ROLE_APPRENANT", res[3]);

            ok = null;
            Webservice.Login("nobody", "x", (b, r, users) => { ok = b; res = r; });
            TestEnv.FramesUntil(() => { RequestManager.Process(); return ok != null; });
            Assert.False(ok);
            Assert.Contains("Bad login or password", res[0]);

            // A page that is not JSON, such as a proxy's error page, is an error too.
            ok = null;
            Settings.HostServer = server.host + "/html";
            Webservice.Login("learner", "learner-pass", (b, r, users) => { ok = b; res = r; });
            TestEnv.FramesUntil(() => { RequestManager.Process(); return ok != null; });
            Assert.False(ok);
        }
        finally { server.app.StopAsync().Wait(); }
    }

    [Fact]
    public void ALearnerLogsInToThePlayersMainMenuAfterAWrongPasswordSentToTheAnalytics()
    {
        var server = TestEnv.StartServer();
        try
        {
            string login = "type Canvas/WindowLogin/Root/Image/InputFieldUsername learner\ntype Canvas/WindowLogin/Root/Image/InputFieldPassword {0}\nclick Canvas/WindowLogin/Root/Image/ButtonEnter\nwait 2\n";
            string output = TestEnv.RunHost("player", server.host, "wait 4\n" + string.Format(login, "wrong") + "click Canvas/DialogBox/DialogBox_GenericOk(Clone)/Win/Down/Button_OK\nwait 1\n" +
                string.Format(login, "learner-pass") + "dump Canvas/WindowBarre\nquit\n");
            string bar = output.Substring(output.LastIndexOf("WindowBarre"));
            Assert.Contains("Button_Logout", bar);
            Assert.DoesNotContain("Button_Settings", bar);
            // The error logged is sent as an event, and the dialog shown as a screen.
            string collect = File.ReadAllText(Path.Combine(server.data, "collect.log"));
            Assert.Contains("t=event&ec=Error&ea=IsStatusOk%20error%3A%20Bad%20login%20or%20password", collect);
            Assert.Contains("t=appview&dh=DialogBox_Message", collect);
        }
        finally { server.app.StopAsync().Wait(); }
    }
}

public class PlayerTests
{
    [Fact]
    public void ALearnerDownloadsAndWatchesAContentAndTheServerGetsTheAnswers()
    {
        var server = TestEnv.StartServer(data =>
        {
            File.WriteAllText(Path.Combine(data, "contents.json"),
                "[{\"id\":1,\"code\":\"contenu_1\",\"titre\":\"Demo\",\"token\":\"t1\",\"date_maj\":\"2026-12-01 10:00:00\",\"localisations\":{\"French\":{\"texte\":\"Demo\"}}}]");
            string dir = Path.Combine(data, "mimevexdata", "contenu_1", "French");
            Directory.CreateDirectory(dir);
            File.Copy(LecteurVideoTests.MakeVideo(), Path.Combine(dir, "video.mp4"));
        });
        try
        {
            string item = "Canvas/WindowsMenuPrincipal/Root/Scroll View/Viewport/Content/ContentLayout/ItemMenu_contenu_1";
            string output = TestEnv.RunHost("player", server.host,
                "wait 4\n" +
                "type Canvas/WindowLogin/Root/Image/InputFieldUsername learner\n" +
                "type Canvas/WindowLogin/Root/Image/InputFieldPassword learner-pass\n" +
                "click Canvas/WindowLogin/Root/Image/ButtonEnter\n" +
                "wait 4\nclick " + item + "/HorizontalLayout/Left_Media/HorizontalLayout/Left_Image/ImageVideo/Image\n" +
                "wait 5\nclick " + item + "/HorizontalLayout/Left_Media/HorizontalLayout/Left_Image/ImageVideo/Image\n" +
                "wait 4\ndump " + item + "\nquit\n");
            Assert.Contains("[Text \"100%\"]", output.Substring(output.LastIndexOf("ItemMenu_contenu_1")));
            string answers = File.ReadAllText(Path.Combine(server.data, "reponses", "learner.json"));
            Assert.Contains("\"code\":\"contenu_1\"", answers);
            Assert.Contains("\"nombreTermine\":1", answers);
        }
        finally { server.app.StopAsync().Wait(); }
    }
}
