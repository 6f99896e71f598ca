using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// Line scoring: vk1 read by SlotConfig into a SlotModel as the slot does, a SpinResult filled
/// with chosen marks on payline 1 (the middle row) and scored by CalculateWonResult.
/// </summary>
public class ScoringTests
{
    [Fact]
    public void Lines_pay_by_the_marks_the_wilds_and_the_any_bar_and_any_seven_tables()
    {
        Fresh.Start("scoring-tests");
        Fresh.Reels();
        SlotModel model = new SlotModel("1");

        // bet 2 on one line: cherry x3 pays 2 x ratio[2] (5).
        Assert.Equal(10f, Score(model, "cherry", "cherry", "cherry", "lemon", "plum"));
        // A wild (multiple 2) stands in for cherry on four reels: 2 x 2 x ratio[3] (10).
        Assert.Equal(40f, Score(model, "cherry", "wild", "cherry", "cherry", "lemon"));
        // Two kinds of bar on three reels pay from anybar[2] (5).
        Assert.Equal(10f, Score(model, "bar_single", "bar_double", "bar_single", "plum", "lemon"));
        // Red, blue, red sevens pay from anyseven[2] (10), not the red seven's own 40 nor any-bar's 5.
        Assert.Equal(20f, Score(model, "seven_red", "seven_blue", "seven_red", "plum", "cherry"));
        Assert.Equal(0f, Score(model, "cherry", "lemon", "cherry", "cherry", "cherry"));
    }

    static float Score(SlotModel model, params string[] middle)
    {
        MarkInfo blank = model.marks_info.Values.First(m => m.spriteName == "orange");
        SpinResult result = new SpinResult(model, 2f, 1);
        for (int i = 0; i < middle.Length; i++)
        {
            MarkInfo mark = model.marks_info.Values.First(m => m.spriteName == middle[i]);
            result.AddToResult((byte)i, new List<MarkInfo> { blank, mark, blank });
        }
        return result.CalculateWonResult();
    }
}
