/*
 * Describes one reel: its mark strip, how many marks are on screen, its spin direction and its
 * position, all parsed from JSON. It can also pick a random run of consecutive marks from the
 * strip.
 */
using OnePF;
using UnityEngine;

public class BarabanInfo
{
    public byte id;
    public byte[] marks = new byte[0];
    public int marks_on_screen;
    public ERotateDirection rotate_direction;
    public Vector2 pos = Vector2.zero;

    public BarabanInfo() { }

    public void Parse(JSON json)
    {
        id = (byte)json.ToInt("id");
        marks_on_screen = json.ToInt("marks_on_screen");
        // The direction text is matched ignoring case.
        rotate_direction = (ERotateDirection)System.Enum.Parse(typeof(ERotateDirection), json.ToString("rotation_direction"), true);
        int[] marksArray = json.ToArray<int>("marks");
        marks = new byte[marksArray.Length];
        for (int i = 0; i < marksArray.Length; i++)
            marks[i] = (byte)marksArray[i];
        // x is scaled by the panel width divided by 1024, so a view 2048 wide doubles it; y is not
        // scaled.
        float scale = UISlotController.instance.GetComponent<UIPanel>().GetViewSize().x/1024f;
        pos.x = json.ToFloat("x") * scale;
        pos.y = json.ToFloat("y");
    }

    public int[] GetRandomRange(int count)
    {
        // Starts at a random strip index and wraps back to 0. For example, a run of 3 from index 4
        // on a strip of 5 gives the marks at 4, 0 and 1.
        int iter = Random.Range(0, marks.Length);
        int[] marksToReturn = new int[count];
        for (int i = 0; i < count; i++)
        {
            marksToReturn[i] = marks[iter++];
            if (iter >= marks.Length)
                iter = 0;
        }

        return marksToReturn;
    }
}
