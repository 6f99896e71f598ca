// Stands in for the promo (other apps) ad server: an in-process WWW server for the host of PromoController's URL,
// serving the files of <AppContext.BaseDirectory>/promo by name (ads2.json and the images it names).
using System;
using System.IO;
using UnityEngine;

public static class PromoServer
{
    public const string Host = "otherapps.example";

    public static void Register()
    {
        WWW.RegisterServer(Host, url =>
        {
            Uri uri = new Uri(url);
            string file = Path.Combine(AppContext.BaseDirectory, "promo", Path.GetFileName(uri.AbsolutePath));
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        });
    }
}
