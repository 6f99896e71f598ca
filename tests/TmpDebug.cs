using System;
using System.IO;
using System.Reflection;
using Xunit;
public class TmpDebug
{
    static void R(params string[] l) { foreach (var x in l) Commands.Run(x); }
    [Fact]
    public void Dbg()
    {
        var t = new JobsTests();
        var log = (StringWriter)typeof(JobsTests).GetField("log", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(t);
        foreach (var x in File.ReadAllLines("/tmp/scenario.txt")) { if (x == "BREAKDB") { var db = Path.Combine(UnityEngine.Application.persistentDataPath, "database.json"); File.Delete(db); Directory.CreateDirectory(db); } else if (x == "RESTORE") { var db = Path.Combine(UnityEngine.Application.persistentDataPath, "database.json"); Directory.Delete(db); File.WriteAllText(db, "{}"); } else if (x == "RIG") typeof(JobsTests).GetMethod("Rig", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[]{ new[]{"scatter"} }); else Commands.Run(x); }
        File.WriteAllText("/tmp/dbg.out", log.ToString());
    }
}
