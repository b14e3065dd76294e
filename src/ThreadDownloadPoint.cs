namespace Assets.Plugins;

// The progress of a download on a worker thread; UpdateInfo is a message for the screen, or null.
public class ThreadDownloadPoint
{
    public long downloadSize;
    public long totalSize;
    public string UpdateInfo;
}
