/*
 * Runs the FTP manager's queued requests against a real FTP server started on loopback ports, and
 * parses single LIST lines into directory items. The first test builds a fresh root holding a
 * ten-byte file and a folder, writes a server config for anonymous access, starts the server
 * process, queues a listing, a size query and an existence check, then pumps the manager frame by
 * frame until all three callbacks have fired. The server is killed in finally even if an assertion
 * fails. The second test needs no server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FTPManager;
using Xunit;

/// <summary>The FTP requests through the manager's queue, against Debian's vsftpd on a loopback port.</summary>
public class FTPTests
{
    [Fact]
    public void ListingSizeAndAMissingFileReachTheirCallbacks()
    {
        string dir = Path.Combine(TestEnv.Home, "ftp-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "root", "videos"));
        File.WriteAllText(Path.Combine(dir, "root", "desc.fvo"), "0123456789");
        // Control and passive data get separate free ports; giving pasv_min_port and pasv_max_port
        // the same value pins the single data port, so only two ports are used.
        int port = TestEnv.FreePort(), pasv = TestEnv.FreePort();
        // The secure_chroot_dir named in the config must exist before the server starts, so it is
        // created at that fixed system path.
        Directory.CreateDirectory("/var/run/vsftpd/empty");
        File.WriteAllText(Path.Combine(dir, "vsftpd.conf"), string.Join("\n",
            "listen=YES", "listen_address=127.0.0.1", "listen_port=" + port, "anonymous_enable=YES", "local_enable=NO",
            "anon_root=" + Path.Combine(dir, "root"), "no_anon_password=YES", "pasv_enable=YES", "pasv_address=127.0.0.1",
            "pasv_min_port=" + pasv, "pasv_max_port=" + pasv, "secure_chroot_dir=/var/run/vsftpd/empty", "seccomp_sandbox=NO", "background=NO") + "\n");
        using var ftpd = Process.Start(new ProcessStartInfo("/usr/sbin/vsftpd", Path.Combine(dir, "vsftpd.conf")) { UseShellExecute = false });
        try
        {
            // Gives the server time to bind its port before the first request connects.
            System.Threading.Thread.Sleep(500);
            string root = "ftp://127.0.0.1:" + port + "/";
            // Each flag starts null and its callback sets it to true or false, so null means that
            // request has not answered yet.
            bool? listed = null, sized = null, found = null;
            var list = new FTPRequest_ListDirectory(root, "anonymous", "x", (ok, r) => listed = ok, true, true);
            var size = new FTPRequest_GetFileSize(root + "desc.fvo", "anonymous", "x", (ok, r) => sized = ok);
            var missing = new FTPRequest_FileExistAndGetFileSize(root + "nope.mp4", "anonymous", "x", (ok, r) => found = ok);
            // With the limit at one, no two of the three requests run at once.
            FTPManager.FTPManager.SetMaxRequestsSimulteneously(1);
            FTPManager.FTPManager.AddRequest(list);
            FTPManager.FTPManager.AddRequest(size);
            FTPManager.FTPManager.AddRequest(missing);
            // Process is called inside the predicate, so every frame advances the queue until all
            // three flags are set.
            TestEnv.FramesUntil(() => { FTPManager.FTPManager.Process(); return listed != null && sized != null && found != null; }, 20);

            Assert.True(listed);
            Assert.Equal(new[] { "desc.fvo", "videos" }, list.directories.Keys.OrderBy(k => k));
            Assert.True(list.directories["videos"].isDir);
            Assert.True(sized);
            Assert.Equal(10, size.fileSize);
            // The missing file still reaches its callback; its absence shows only in fileExist
            // being false.
            Assert.False(missing.fileExist);
        }
        finally { ftpd.Kill(); }
    }

    [Fact]
    public void ListLinesGiveFilesAndFolders()
    {
        // The expected name keeps its inner space, so the name must be the whole rest of the line
        // after the time column.
        var file = new DirectoryItem("-rw-r--r--    1 1000     1000      1048576 Dec 14 09:30 my video.mp4");
        Assert.True(file.isFile);
        Assert.False(file.isDir);
        Assert.Equal("my video.mp4", file.name);
        Assert.Equal(1048576L, file.size);

        // A year in place of the time of day must not shift the name column.
        var folder = new DirectoryItem("drwxr-xr-x    2 0        0            4096 Jan  3  2025 French");
        Assert.True(folder.isDir);
        Assert.False(folder.isFile);
        Assert.Equal("French", folder.name);
    }
}
