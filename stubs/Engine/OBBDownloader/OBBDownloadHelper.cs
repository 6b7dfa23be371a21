// Stand-in for the Google Play OBB downloader plugin's OBBDownloadHelper: no expansion file on this platform, so no path.
public static class OBBDownloadHelper
{
	public static string GetMainOBBPath(int version) { return null; }
}
