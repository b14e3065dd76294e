/*
 * Opens the update screen from a bundle in StreamingAssets, then copies url to savePath on a
 * worker thread while Update hands progress to the screen each frame. The two threads share only
 * point and the static stop flag. A frame after the worker ends, the screen closes unless an error
 * was recorded.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using Assets.Plugins;

// Opens the update screen and downloads url into savePath on a worker thread.
public class ClientUpdate : MonoBehaviour
{
    public string url;
    public string savePath;
    private static Thread thread;
    /// <summary>
    /// Static, so StopDownload can end the running worker without an instance; it is checked before
    /// each 8192-byte read.
    /// </summary>
    private static volatile bool stopping;
    private ThreadDownloadPoint point = new ThreadDownloadPoint();
    private bool ended;

    public void Start()
    {
        AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, UpdateView.Instance.url));
        UpdateView.Instance.openView(bundle.mainAsset as GameObject);
        stopping = false;
        thread = new Thread(Download);
        thread.Start();
    }

    private void Download()
    {
        try
        {
            using (WebResponse response = WebRequest.Create(url).GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = File.Create(savePath))
            {
                point.totalSize = response.ContentLength;
                byte[] buffer = new byte[8192];
                int read;
                while (!stopping && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    point.downloadSize += read;
                }
            }
        }
        catch (Exception e)
        {
            // Kept for the screen; a non-null message keeps the view open after the worker ends.
            point.UpdateInfo = e.Message;
        }
    }

    // The frame after the last state is shown, the view closes unless an error is on it.
    public void Update()
    {
        if (ended)
        {
            if (point.UpdateInfo == null)
            {
                UpdateView.Instance.closeView();
            }
            enabled = false;
            return;
        }
        // Checked before the view refresh, so once this is true, point already holds the worker's
        // final values for this last refresh.
        ended = !thread.IsAlive;
        UpdateView.Instance.UpdatethreadDownload(point);
    }

    public static void StopDownload()
    {
        stopping = true;
        thread.Join();
    }
}
