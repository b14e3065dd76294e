/*
 * Checks the update screen's layout, text and size formatting through UpdateView.Instance, and
 * runs ClientUpdate's worker against local files by calling Start and Update by hand. Tests run
 * one at a time because the view instance, Application.platform, Application.quitting and
 * Input.keyDown are process-wide.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class UpdateViewTests
{
    private const string Bottom = "center/offset/Bottom";
    /// <summary>
    /// The labels that Text reads sit under this path.
    /// </summary>
    private const string Info = Bottom + "/LoadingInfo/";

    /// <summary>
    /// Closes whatever view a previous test left open, so each test starts from the view that the
    /// bundle at view.url builds.
    /// </summary>
    private static UpdateView Open()
    {
        UpdateView.Instance.closeView();
        UpdateView view = UpdateView.Instance;
        view.openView(AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, view.url)).mainAsset as GameObject);
        return view;
    }

    private static GameObject Node(GameObject view, string path)
    {
        return view.transform.Find(path).gameObject;
    }

    private static string Text(GameObject view, string path)
    {
        return Node(view, Info + path).GetComponent<UILabel>().text;
    }

    [Fact]
    public void OpenViewShowsOnlyTheCheckMessageOnTopUI()
    {
        GameObject view = Open().obj;
        Assert.True(view.activeSelf);
        Assert.Equal(0, Node(view, Bottom + "/loading/slider").GetComponent<UISlider>().value);
        foreach (string path in new[] { "loading/slider", "LoadingInfo/loadInfo", "LoadingInfo/percent", "LoadingInfo/size", "LoadingInfo/VersionInfo", "LoadingInfo/asset_size", "button" })
        {
            Assert.False(Node(view, Bottom + "/" + path).activeSelf, path);
        }
        Assert.Equal("Checking for updates...", Text(view, "loadinglabel"));
        Assert.Equal("Download", Node(view, Bottom + "/button/label").GetComponent<UILabel>().text);
        // Only the Bottom branch is moved to layer 8; the center node above it stays on 0.
        Assert.Equal(8, Node(view, Bottom).layer);
        Assert.Equal(0, Node(view, "center").layer);
    }

    [Fact]
    public void MessagesAndVersionsShow()
    {
        UpdateView view = Open();
        view.SetInfo("hello");
        Assert.Equal("hello", view.labelLoading.text);
        view.SetNewApkVersion();
        Assert.Equal("A new version is out, please install it.", view.labelLoading.text);
        view.setCurrentVersion("1.0");
        Assert.Equal("Version 1.0", Text(view.obj, "VersionInfo"));
        Assert.False(Node(view.obj, Info + "VersionInfo").activeSelf);
        view.SetLasetVersion("2.0", true);
        Assert.True(Node(view.obj, Info + "VersionInfo").activeSelf);
    }

    [Fact]
    public void SetSizeShowsBytesKilobytesAndCutMegabytes()
    {
        UpdateView view = Open();
        view.setSize(1600000);
        // 1600000 / 1048576 is 1.5258..., shown as 1.52, so megabytes are cut to two places, not
        // rounded.
        Assert.Equal("Update size: 1.52MB", Text(view.obj, "asset_size"));
        Assert.Equal("Downloaded: 0B/1.52MB", view.labelLoading.text);
        Assert.Equal("0.00%", Text(view.obj, "percent"));
        view.setSize(1023);
        Assert.Equal("Update size: 1023B", Text(view.obj, "asset_size"));
        // 1023 bytes stays in bytes; 1048575 is 1023.999 KB and is cut to 1023KB rather than
        // rounded up to 1MB.
        view.setSize(1048575);
        Assert.Equal("Update size: 1023KB", Text(view.obj, "asset_size"));
    }

    [Fact]
    public void DownloadProgressShows()
    {
        UpdateView view = Open();
        view.setSize(800);
        WWW second = new WWW();
        view.SetDownLoading(new WWW { progress = 1 }, 300);
        view.SetDownLoading(second, 500);
        // Progress is changed after the second download is registered, so UpdateDownLoadSize must
        // read it live: 300*1 + 500*0.5 = 550 of 800 bytes, which is 68.75%.
        second.progress = 0.5f;
        view.UpdateDownLoadSize();
        Assert.Equal("Downloaded: 550B/800B", view.labelLoading.text);
        Assert.Equal("68.75%", Text(view.obj, "percent"));
        // 2048 of 4096 bytes shows whole kilobytes and a percent without decimals.
        view.SetInitDownLoad(2048, 4096);
        Assert.Equal("Downloaded: 2KB/4KB", view.labelLoading.text);
        Assert.Equal("50%", Text(view.obj, "percent"));
    }

    private static ClientUpdate Start(string url, string savePath)
    {
        ClientUpdate client = new GameObject("client").AddComponent<ClientUpdate>();
        client.url = url;
        client.savePath = savePath;
        client.Start();
        return client;
    }

    private static void Run(ClientUpdate client)
    {
        // At most 50 frames of 50 ms each, about 2.5 s; the loop stops early once Update disables
        // the component.
        for (int frame = 0; client.enabled && frame < 50; frame++)
        {
            client.Update();
            Thread.Sleep(50);
        }
    }

    [Fact]
    public void ThreadedDownloadCopiesTheFileOrShowsItsError()
    {
        string source = Path.Combine(Application.streamingAssetsPath, "Language.txt");
        string target = Path.GetTempFileName();
        byte[] data = File.ReadAllBytes(source);
        ClientUpdate client = Start(new Uri(source).AbsoluteUri, target);
        // Taken before Run, since a successful download closes the view and Instance.obj becomes
        // null.
        GameObject view = UpdateView.Instance.obj;
        Run(client);
        Assert.Equal(data, File.ReadAllBytes(target));
        Assert.Equal("100%", Text(view, "percent"));
        Assert.Equal("Downloaded: " + data.Length + "B/" + data.Length + "B", Text(view, "loadinglabel"));
        Assert.Null(UpdateView.Instance.obj);
        // A missing file makes the worker record the exception message, which the view shows and
        // keeps open.
        client = Start("file:///no/such/file", target);
        Run(client);
        Assert.Contains("/no/such/file", UpdateView.Instance.labelLoading.text);
        File.Delete(target);
    }

    [Fact]
    public void DownloadWithoutTotalKeepsTheLabelsAndAndroidBackKeyQuits()
    {
        string target = Path.GetTempFileName();
        bool quit = false;
        Action onQuit = delegate { quit = true; };
        Application.quitting += onQuit;
        Input.keyDown = KeyCode.Escape;
        // /dev/zero never ends, so the worker keeps running until it is stopped.
        ClientUpdate client = Start("file:///dev/zero", target);
        // Escape on a non-Android platform must not quit, and the labels stay at the check message
        // with no percent.
        client.Update();
        Assert.False(quit);
        Assert.Equal("Checking for updates...", UpdateView.Instance.labelLoading.text);
        Assert.Null(Text(UpdateView.Instance.obj, "percent"));
        Application.platform = RuntimePlatform.Android;
        client.Update();
        Application.platform = RuntimePlatform.LinuxPlayer;
        Input.keyDown = KeyCode.None;
        Application.quitting -= onQuit;
        // Sampled after the quit; the unchanged length 100 ms later shows the worker stopped
        // writing.
        long length = new FileInfo(target).Length;
        Thread.Sleep(100);
        Assert.True(quit);
        Assert.Equal(length, new FileInfo(target).Length);
        File.Delete(target);
    }

    [Fact]
    public void CloseViewMakesANewInstanceOnlyWhenOpen()
    {
        UpdateView view = Open();
        view.closeView();
        UpdateView next = UpdateView.Instance;
        Assert.NotSame(view, next);
        next.closeView();
        // Closing when nothing is open leaves the instance as it is.
        Assert.Same(next, UpdateView.Instance);
    }

    [Fact]
    public void SetLayerReachesEveryNode()
    {
        GameObject view = Open().obj;
        // Layer 3 must reach the root, a direct child and a node several levels down.
        UpdateView.SetLayer(view, 3);
        Assert.Equal(3, view.layer);
        Assert.Equal(3, Node(view, "center").layer);
        Assert.Equal(3, Node(view, Bottom + "/button/label").layer);
    }
}
