/*
 * Holds a payout ratio table from JSON, indexed by match depth.
 */
using OnePF;
using UnityEngine;

public class RationInfo
{
    public int id;
    public int[] ration = new int[0];

    public RationInfo(JSON json)
    {
        id = json.ToInt("id");
        ration = json.ToArray<int>("ration");
    }

    public float GetRation(int deep)
    {
        float val = 0;
        // A depth past the end of the table gives 0, for example depth 5 with four entries.
        if (deep < ration.Length)
            val = ration[deep];
        return val;
    }
}
