// Stands in for the Android bridge AndroidConfig: the app's storage folder is Application.persistentDataPath;
// the device facts come from the engine stand-in (a phone on this machine's network).
using System;
using System.Security.Cryptography;
using System.Text;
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

    /// <summary>Android's name of the active network type.</summary>
    public string getNetworkTypeName()
    {
        return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ? "MOBILE" : "WIFI";
    }

    /// <summary>The device id keyed with the given secret (hex HMAC-SHA256), so the server sees no raw id.</summary>
    public string getEncryptedUserId(string key)
    {
        byte[] hash = HMACSHA256.HashData(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));
        return Convert.ToHexString(hash).ToLowerInvariant();
    }
}
