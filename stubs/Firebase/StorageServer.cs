// Stands in for the Firebase Storage server: an in-process WWW server for its host, serving the files of
// <AppContext.BaseDirectory>/storage. ".../o/<name>" answers the metadata {"name","size","downloadTokens"}
// computed from the file; ".../o/<name>?alt=media..." answers the file's bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

public static class StorageServer
{
    public const string Host = "firebasestorage.googleapis.com";

    public static void Register()
    {
        WWW.RegisterServer(Host, Answer);
    }

    private static byte[] Answer(string url)
    {
        Uri uri = new Uri(url);
        int at = uri.AbsolutePath.IndexOf("/o/", StringComparison.Ordinal);
        if (at < 0)
            return null;
        string name = Uri.UnescapeDataString(uri.AbsolutePath.Substring(at + 3));
        string file = Path.Combine(AppContext.BaseDirectory, "storage", name);
        if (!File.Exists(file))
            return null;
        byte[] bytes = File.ReadAllBytes(file);
        if (uri.Query.Contains("alt=media"))
            return bytes;
        var meta = new Dictionary<string, string>
        {
            { "name", name },
            { "size", bytes.Length.ToString() },
            { "downloadTokens", new Guid(MD5.HashData(bytes)).ToString() }
        };
        return Encoding.UTF8.GetBytes(JsonSerializer.Serialize(meta));
    }
}
