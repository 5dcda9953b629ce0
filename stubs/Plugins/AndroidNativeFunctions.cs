// Stand-in for the Android device plug-in (AndroidNativeFunctions): app info from its own constants.
public static class AndroidNativeFunctions
{
    public const string VersionName = "1.0.0";
    public const int VersionCode = 1;

    public class AppInfo
    {
        public string versionName;
        public int versionCode;
    }

    public static AppInfo GetAppInfo()
    {
        AppInfo info = new AppInfo();
        info.versionName = VersionName;
        info.versionCode = VersionCode;
        return info;
    }
}
