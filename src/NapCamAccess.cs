/*
 * Asks the Android package manager through the Java bridge whether this app holds the CAMERA
 * permission. It returns true when checkPermission gives any result other than -1, which is
 * Android's denied value. It returns false on a denial, when there is no package manager, or when
 * any step throws; a thrown exception is also logged.
 */
using UnityEngine;

public static class NapCamAccess
{
    public static bool HasCameraAccess(bool askPermission = false)
    {
        bool succeeded = false;

        try
        {
            // The Build.VERSION class is used here only to log the SDK level.
            using (var version = new AndroidJavaClass("android.os.Build$VERSION")) {
                 AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

                AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                string checkPermission = string.Empty;
                object[] parametts = new object[2];
                D.CoreLog("version:"+version.GetStatic<int>("SDK_INT"), null);

                var appContext = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
                var pm = appContext.Call<AndroidJavaObject>("getPackageManager");
                checkPermission = "checkPermission";
                parametts[0] = "android.permission.CAMERA";
                // The argument order is the permission name first, then this app's package name,
                // as PackageManager.checkPermission expects.
                parametts[1] = appContext.Call<string>("getPackageName");

                if (pm != null)
                {
                    var stat = pm.Call<int>(checkPermission, parametts);
                    D.CoreLog("Permission state: " + stat, null);

                    // Android returns 0 when the permission is granted and -1 when it is denied;
                    // any value other than -1 counts as access here.
                    if (stat != -1)
                    {
                        D.CoreLog("Camera Access: true", null);
                        succeeded = true;
                    }
                    else
                    {
                        D.CoreLog("Camera Access: false", null);
                        succeeded = false;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            // Any failure in the Java calls ends here, and succeeded keeps its initial false.
            D.CoreError("Failed to check for android build access permision for cam: "+e, null);
        }

        return succeeded;
    }
}
