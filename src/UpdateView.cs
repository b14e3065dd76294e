/*
 * Drives a loading-screen prefab that reports the update check and download progress. openView
 * clones the prefab, caches its labels and slider by child path, hides everything but the status
 * label and moves the Bottom subtree onto the TopUI layer; the other methods only write into those
 * cached widgets. Progress comes in three ways: WWW requests through SetDownLoading and
 * UpdateDownLoadSize, a ThreadDownloadPoint through UpdatethreadDownload, or a one-off
 * SetInitDownLoad. openView must run before any setter, and closeView destroys the clone and drops
 * the shared instance.
 */
using System;
using UnityEngine;
using Assets.Plugins;
using com.game.manager;

public class UpdateView
{
    public UpdateView()
    {
    }

    /// <summary>
    /// Created lazily by Instance and cleared by closeView, so the next access builds a fresh view
    /// whose byte counters start at zero.
    /// </summary>
    private static UpdateView instance;
    public GameObject obj;
    public GameObject button { get; private set; }
    public UILabel labelLoading;
	public UILabel sizeLabel;
	private UILabel percentLabel;
	private UILabel assetSizeLabel;
    /// <summary>
    /// Divisor for UpdateDownLoadSize; it is set only by setSize, so setSize has to run before WWW
    /// progress is reported.
    /// </summary>
    private float totalSize;
    /// <summary>
    /// Bytes of requests already finished, grown by SetDownLoading.
    /// </summary>
    private int downloadSize = 0;
    UISlider slider;
    UILabel _versionInfo = null;
    public string VersionStr { get; set; }
    public string url
    {
        get
        {
            return "UI/Update/UpdateView.assetbundle";
        }
    }
	

    public static UpdateView Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UpdateView();
            }
            return instance;
        }
    }

    private GameObject _bottomGameObject;

    /// <summary>
    /// Each child path below must exist in the prefab: Find returns null for a missing path, and
    /// the following .gameObject call then throws.
    /// </summary>
    public void openView(GameObject view)
    {
        obj = UnityEngine.Object.Instantiate(view) as GameObject;
        // Kept inactive while the widgets are configured and shown at the end.
        obj.SetActive(false);

        slider = obj.transform.Find("center/offset/Bottom/loading/slider").gameObject.GetComponent<UISlider>();
        slider.value = 0;
        slider.gameObject.SetActive(false);

        obj.transform.Find("center/offset/Bottom/LoadingInfo/loadInfo").gameObject.SetActive(false);
        labelLoading = obj.transform.Find("center/offset/Bottom/LoadingInfo/loadinglabel").gameObject.GetComponent<UILabel>();
        labelLoading.gameObject.SetActive(true);
        labelLoading.text = LanguageManager.GetWord("UpdateView.CheckUpdateInfo");
       
        percentLabel = obj.transform.Find("center/offset/Bottom/LoadingInfo/percent").gameObject.GetComponent<UILabel>();
        percentLabel.gameObject.SetActive(false);

        sizeLabel = obj.transform.Find("center/offset/Bottom/LoadingInfo/size").gameObject.GetComponent<UILabel>();
        sizeLabel.gameObject.SetActive(false);

		_versionInfo = obj.transform.Find("center/offset/Bottom/LoadingInfo/VersionInfo").gameObject.GetComponent<UILabel>();
		_versionInfo.gameObject.SetActive(false);


        assetSizeLabel = obj.transform.Find("center/offset/Bottom/LoadingInfo/asset_size").gameObject.GetComponent<UILabel>();
        assetSizeLabel.gameObject.SetActive(false);

        _bottomGameObject = obj.transform.Find("center/offset/Bottom").gameObject;
        SetLayer(_bottomGameObject, LayerMask.NameToLayer("TopUI"));

        button = obj.transform.FindChild("center/offset/Bottom/button").gameObject;
        button.transform.FindChild("label").GetComponent<UILabel>().text = LanguageManager.GetWord("UpdateView.Download");
        button.SetActive(false);
        obj.SetActive(true);

    }

    public void SetInfo(string info)
    {
        labelLoading.text = info;
    }

   

    /// <summary>
    /// Does nothing if no view is open.
    /// </summary>
    public void closeView()
    {
        if (obj != null)
        {
            obj.SetActive(false);
            GameObject.Destroy(obj);
            obj = null;
            labelLoading = null;
            slider = null;
            assetSizeLabel = null;
			_versionInfo = null;
            instance = null;
        }
    }

    public void setCurrentVersion(string version)
    {
        VersionStr = LanguageManager.GetWord("UpdateView.Version") + version;
	   _versionInfo.text = VersionStr;
    }

    public void SetLasetVersion(string version,bool active)
    {
        VersionStr = LanguageManager.GetWord("UpdateView.Version") + version;
        _versionInfo.text = VersionStr;
		_versionInfo.gameObject.SetActive(active);
    }

    /// <summary>
    /// Resets the bar and shows the total, with downloadSize as the part already fetched.
    /// </summary>
    public void setSize(int bytes)
    {
        assetSizeLabel.text = LanguageManager.GetWord("UpdateView.DataSize") + getBytesDes(bytes);
        NGUITools.SetActive(assetSizeLabel, true);
        slider.value = 0;
        slider.gameObject.SetActive(true);
        totalSize = bytes;
        labelLoading.gameObject.SetActive(true);
        labelLoading.text = string.Format("{0}{1}/{2}", LanguageManager.GetWord("UpdateView.DownloadSize"), getBytesDes(downloadSize), getBytesDes(bytes));
        sizeLabel.gameObject.SetActive(false);
        sizeLabel.text = LanguageManager.GetWord("UpdateView.DownloadSize") + getBytesDes(downloadSize);
        percentLabel.gameObject.SetActive(true);
        percentLabel.text = "0.00%";
    }

    int curBytes;
    WWW curWWW = null;

    /// <summary>
    /// Silently skipped until openView and SetDownLoading have both run.
    /// </summary>
    public void UpdateDownLoadSize()
    {
        if (obj != null && curWWW != null)
        {
            int size = downloadSize;
            // Adds the live request's fraction to the finished bytes. For example, 2048 done,
            // curBytes 1000 at progress 0.5 gives 2548; with totalSize 5000 the next lines give
            // 0.5096, then 50.96, slider 0.5096 and label "50.96%".
            size += (int)(curWWW.progress * curBytes);
            float percent = size / totalSize;
            // Cuts to two decimals rather than rounding.
            percent = ((int)(percent * 10000)) / 100f;
            slider.value = percent / 100;
            sizeLabel.text = LanguageManager.GetWord("UpdateView.DownloadSize") + getBytesDes(size);
            labelLoading.text = string.Format("{0}{1}/{2}", LanguageManager.GetWord("UpdateView.DownloadSize"), getBytesDes(size), getBytesDes((int)totalSize));
            percentLabel.text = percent + "%";
        }
    }


    /// <summary>
    /// Rounds to a whole percent: 1 of 3 gives 33.33, shown as "33%" with slider 0.33.
    /// </summary>
    public void SetInitDownLoad(int downloadedSize, int totalDownloadSize)
    {
        float percent = Mathf.Round(((float)downloadedSize / totalDownloadSize) * 100);
        percentLabel.text = percent + "%";
        slider.value = percent / 100;

        sizeLabel.text = LanguageManager.GetWord("UpdateView.DownloadSize") + getBytesDes(downloadedSize);
        labelLoading.text = string.Format("{0}{1}/{2}", LanguageManager.GetWord("UpdateView.DownloadSize"), getBytesDes(downloadedSize), getBytesDes(totalDownloadSize));
    }
    public void UpdatethreadDownload(ThreadDownloadPoint threadDownload)
    {
        // Skips the size display until the total is known, which also avoids dividing by zero.
        if (threadDownload.totalSize > 0)
        {
            float percent = Mathf.Round(((float)threadDownload.downloadSize / threadDownload.totalSize) * 100);
            percentLabel.text = percent + "%";
            slider.value = percent / 100;

            sizeLabel.text = LanguageManager.GetWord("UpdateView.DownloadSize") + getBytesDes((int)threadDownload.downloadSize);
            labelLoading.text = string.Format("{0}{1}/{2}", LanguageManager.GetWord("UpdateView.DownloadSize"), getBytesDes((int)threadDownload.downloadSize), getBytesDes((int)threadDownload.totalSize));

        }
        // Overrides the size text set just above.
        if (threadDownload.UpdateInfo != null)
        {
            labelLoading.text = threadDownload.UpdateInfo;
        }
        // Escape is polled on each call, so on Android it stops the download and quits.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            ClientUpdate.StopDownload();
            Application.Quit();
        }
    }
    public void SetNewApkVersion()
    {
        labelLoading.text = LanguageManager.GetWord("UpdateView.NewApkVersion");
    }


    /// <summary>
    /// Counts the previous request's full curBytes as done before switching to the new one; on the
    /// first call curBytes is still 0, so nothing is added.
    /// </summary>
    public void SetDownLoading(WWW www, int bytes)
    {
        downloadSize += curBytes;
        curWWW = www;
        curBytes = bytes;
        UpdateDownLoadSize();
    }
    /// <summary>
    /// Bytes under 1024, whole KB below 1024 KB, then MB cut to two decimals: 1000 gives "1000B",
    /// 1536 gives "1KB", 1572864 gives "1.5MB".
    /// </summary>
    private string getBytesDes(int bytes)
    {
        if (bytes < 1024)
        {
            return bytes + "B";
        }
        else if (bytes / 1024 < 1024)
        {
            return bytes / 1024 + "KB";
        }
        else
        {
            float megabytes = bytes / 1024f / 1024f;
            return (int)(megabytes * 100) / 100f + "MB";
        }

    }


    /// <summary>
    /// Recurses depth-first so every descendant, not just direct children, gets the layer.
    /// </summary>
    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            SetLayer(child.gameObject, layer);
        }
    }
}
