using System;
using System.IO;
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// The URL of the asset bundle holding a resource: a file under the app's data folder.
    /// </summary>
    public static string GetPath(string resName)
    {
        return new Uri(Path.Combine(Application.persistentDataPath, "bundles", resName)).AbsoluteUri;
    }
}
