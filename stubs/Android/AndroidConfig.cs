// Stands in for the Android bridge AndroidConfig: the app's storage folder is Application.persistentDataPath.
// The device facts only have to exist (PromoCacher asks for them on Android alone, which this never is): plain answers.
using UnityEngine;

public class AndroidConfig
{
    public static string GetCanonicalPath()
    {
        return Application.persistentDataPath;
    }

    public bool isTablet()
    {
        return false;
    }

    public bool isConnected()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public string getNetworkTypeName()
    {
        return "WIFI";
    }

    public string getEncryptedUserId(string key)
    {
        return SystemInfo.deviceUniqueIdentifier;
    }
}
