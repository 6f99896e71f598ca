/*
 * Records, for one mark id, which strip positions on which reels it takes over, together with the
 * marks originally in those positions. MakeReplace writes either set back into the reels' strips.
 * The original marks are captured in the constructor, so the object must be built before any
 * replacement is applied.
 */
using System.Collections.Generic;
using OnePF;
using UnityEngine;

public class ReplaceInfo
{
    public int mark_id;
    public Dictionary<byte, BarabanReplaceInfo> replaces = new Dictionary<byte, BarabanReplaceInfo>();
    public EExtraMarkType markType;

    public class BarabanReplaceInfo
    {
        /// <summary>
        /// Both maps are keyed by strip position. original holds the mark found there, and
        /// replacement holds the replacing mark id.
        /// </summary>
        public Dictionary<int, int> original = new Dictionary<int, int>();
        public Dictionary<int, int> replacement = new Dictionary<int, int>();
    }

    public ReplaceInfo(JSON json, Dictionary<int, BarabanInfo> barabans, Dictionary<int, MarkInfo> marks_info)
    {
        mark_id = json.ToInt("id");
        markType = marks_info[mark_id].markType;
        JSON[] objects = json.ToArray<JSON>("barabans");
        for (int i = 0; i < objects.Length; i++)
        {
            byte id = (byte)objects[i].ToInt("baraban_id");
            int[] marksIds = objects[i].ToArray<int>("marks");
            BarabanReplaceInfo info = new BarabanReplaceInfo();
            for (int j = 0; j < marksIds.Length; j++)
            {
                // A position listed twice for one reel, or a reel listed twice, makes Add throw.
                info.original.Add(marksIds[j], barabans[id].marks[marksIds[j]]);
                info.replacement.Add(marksIds[j], mark_id);
            }
            replaces.Add(id, info);
        }
    }
    
    public void MakeReplace(Dictionary<byte, BarabanInfo> barabans, int count)
    {
        foreach (var replaceInfo in replaces)
        {
            // A positive count writes the replacements; zero or less restores the originals.
            if (count > 0)
            {
                foreach (var replace in replaceInfo.Value.replacement)
                {
                    barabans[replaceInfo.Key].marks[replace.Key] = (byte)replace.Value;
                }
            }
            else
            {
                foreach (var replace in replaceInfo.Value.original)
                {
                    barabans[replaceInfo.Key].marks[replace.Key] = (byte)replace.Value;
                }
            }
        }
    }
}
