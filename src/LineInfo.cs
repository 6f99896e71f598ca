/*
 * Describes one payline by its pivots, the mark row on each reel, and checks, draws and labels it.
 * CheckWonDeep checks the line against a table of visible marks per reel. ShowLine builds the line
 * object on first use through GenerateLine, then fades it for a win or shows or hides it by the
 * active line count. For a win, ShowLine also animates the matching marks and pops up a score
 * label from GenerateLabelWonScore. Both drawing methods add the same optional per-reel vertical
 * offsets from dy.
 */
using System.Collections.Generic;
using OnePF;
using UnityEngine;

public class LineInfo
{
    public int id;
    public int[] pivots = new int[0];
    public GameObject line_go;
    public Color lineColor = Color.white;
    /// <summary>
    /// Optional per-reel vertical offsets; reels past its length get no offset.
    /// </summary>
    private int[] dy = new int[0];

    public LineInfo(JSON json)
    {
        id = json.ToInt("id");
        pivots = json.ToArray<int>("pivots");
        int[] colors = json.ToArray<int>("color");
        if (json.fields.ContainsKey("dy"))
        {
            dy = json.ToArray<int>("dy");
        }
        // The color needs at least three entries, read as RGB bytes; otherwise it stays white.
        if (colors.Length > 2)
            lineColor = new Color32((byte)colors[0], (byte)colors[1], (byte)colors[2], 255);
    }

    /// <summary>
    /// Returns the index of the last reel matching from the left, where 0 means only the first
    /// reel. The first reel's symbol sets the match, and a leading wild takes the first non-wild
    /// symbol after it. Wilds match anything, bars any bar and sevens any seven. For example, A, wild, A, B
    /// gives 2.
    /// </summary>
    public int CheckWonDeep(Dictionary<int, MarkInfo[]> table, ref MarkInfo mark, ref int wildMultiple, ref bool anyBar, ref bool anySeven)
    {
        // Starts below zero so that the first reel, which always matches itself, brings it to 0.
        int wonDeep = -1;
        
        mark = table[0][pivots[0]];
        for (int i = 0; i < pivots.Length; i++)
        {
            if (!table.ContainsKey(i) || table[i].Length < pivots[i])
                return -1; // атомарный флаг, что линия не выграла вообще

            MarkInfo m = table[i][pivots[i]];
            if (m.markType == EExtraMarkType.wild)
            {
                // wildMultiple ends as the multiplier of the last wild in the matching run; with
                // no wild it keeps the caller's value.
                wildMultiple = m.multiple;
            }

            // While the current mark is a wild, the first different mark takes its place as the
            // mark to match, so wild, A, A gives mark A and 2. The caller gets this mark back
            // through the ref mark.
            if (mark.markType == EExtraMarkType.wild && mark != m)
            {
                mark = m;
                wonDeep++;
            }
            else if (mark == m || m.markType == EExtraMarkType.wild)
                wonDeep++;
            else if (mark.markType == EExtraMarkType.bar && m.markType == EExtraMarkType.bar)
            {
                anyBar = true;
                wonDeep++;
            }
            else if (mark.markType == EExtraMarkType.seven && m.markType == EExtraMarkType.seven)
            {
                anySeven = true;
                wonDeep++;
            }
            else
                break;
        }

        return wonDeep;
    }

    public void ShowLine(UISlotController slotController, SpinResult.WonLineInfo wonInfo = null, GameObject OnEndShowLineReceiver = null, int linesNum = 30)
    {
        if (line_go == null)
        {
            // A line whose id is above linesNum is not built if it has no object yet.
            if (this.id <= linesNum)
            {
                GenerateLine(slotController);
            }
        }

        if (line_go != null)
        {
            // A winning line fades from full to zero over 1.5 seconds, then calls
            // OnEndLineAnimation on the receiver.
            if (wonInfo != null)
            {
                var tween = TweenAlpha.Begin(line_go, 1.5f, 0);
                tween.from = 1f;
                tween.method = UITweener.Method.EaseIn;
                tween.eventReceiver = OnEndShowLineReceiver;
                tween.callWhenFinished = "OnEndLineAnimation";
            }
            else if (this.id > linesNum)
            {
                line_go.GetComponent<UIWidget>().alpha = 0;
            } else
            {
                line_go.GetComponent<UIWidget>().alpha = 1;
            }
        }

        if (wonInfo != null)
        {
            // Animates the mark at the pivot on reels 0 through line_deep inclusive, so line_deep
            // 2 animates three reels.
            for (int i = 0; i <= wonInfo.line_deep; i++)
            {
                slotController.barabans[i].AnimateSprite(pivots[i]);
            }
            GenerateLabelWonScore(slotController, wonInfo.score);
        }
    }

    public void HideLine()
    {
        if (line_go != null)
        {
            line_go.GetComponent<UIWidget>().alpha = 0;
        }
    }

    public void GenerateLine(UISlotController slotController)
    {
        // The object name pads the id to two digits, for example Line_07.
        line_go = new GameObject("Line_" + this.id.ToString().PadLeft(2, '0'));
        line_go.transform.parent = slotController.transform;
        line_go.transform.localScale = Vector3.one;
        line_go.transform.localPosition = new Vector3(0, 0, -1);
        var line = line_go.AddComponent<UILineRenderer>();
        line.mainTexture = slotController.m_lines_manager.winLines;
        line.lineWidth = 10;
        line.applyGradient = true;
        line.gradientTop = Color.clear;
        line.gradientBottom = Color.clear;
        
        List<Vector3> points = new List<Vector3>();

        for (int i = 0; i < slotController.barabans.Length; i++)
        {
            Vector3 worldPos = slotController.barabans[i].GetSpritePosition(pivots[i]);
            Vector3 pos = line_go.transform.InverseTransformPoint(worldPos);
            Vector2 viewSize = slotController.GetComponent<UIPanel>().GetViewSize();
            if (i < dy.Length)
            {
                // The offset grows with the view height above 510, in the offset's own sign. With
                // a view height of 570, dy 20 gives 20 + 10 = 30 and dy -20 gives -30. A dy of 0
                // counts as positive and still moves up by 10.
                pos.y += dy[i] + (viewSize.y - 510) / 6f * (Mathf.Abs(dy[i]) == dy[i] ? 1 : -1);
            }

            points.Add(pos);
        }

        // The line starts 200 left of the first reel's point...
        Vector3 v = points[0];
        v.x -= 200;
        points.Insert(0, v);

        // ...and ends 200 right of the last one.
        Vector3 vLast = points[points.Count - 1];
        vLast.x += 200;
        points.Add(vLast);
        line.points = points.ToArray();
        
        line.color = lineColor;
        // Each line gets its own depth, 10 plus its id, so lines with higher ids draw over lower
        // ones.
        line.depth = 10 + id;

        line.MarkAsChanged();
    }

    public void GenerateLabelWonScore(UISlotController slotController, float score)
    {
        // The label sits on the reel three quarters of the way along the line: 5 pivots give
        // ceil(3.75) - 1 = 3, which is the fourth reel.
        int visiblePart = Mathf.CeilToInt(pivots.Length * 0.75f) - 1;

        Vector3 worldPos = slotController.barabans[visiblePart].GetSpritePosition(pivots[visiblePart]);
        // Reads line_go's transform, so GenerateLine must have run first.
        Vector3 pos = line_go.transform.InverseTransformPoint(worldPos);
        Vector2 viewSize = slotController.GetComponent<UIPanel>().GetViewSize();
        if (visiblePart < dy.Length)
        {
            pos.y += dy[visiblePart] + (viewSize.y - 510) / 6f * (Mathf.Abs(dy[visiblePart]) == dy[visiblePart] ? 1 : -1);
        }
        // z of -20 and depth 40 plus the reel index put the label in front of the lines.
        pos.z = -20;

        GameObject labelObj = new GameObject("WON_LABEL");
        labelObj.transform.parent = slotController.transform;
        labelObj.transform.localPosition = pos;

        var label = labelObj.AddComponent<UILabel>();
        label.depth = 40 + visiblePart;
        label.color = lineColor;
        label.trueTypeFont = World.GameFont;
        label.fontSize = 68;
        label.effectStyle = UILabel.Effect.Outline;
        label.effectColor = Color.black;
        // The score shows at most two decimals, so 12.5 stays "12.5" and 3.456 becomes "3.46".
        label.text = string.Format("{0:0.##}", score);
        // The label grows from 1% to full size over one second and is destroyed shortly after the
        // tween ends.
        labelObj.transform.localScale = new Vector3(0.01f, 0.01f);
        var tween = TweenScale.Begin(labelObj, 1f, Vector3.one);
        tween.method = UITweener.Method.EaseOut;

        GameObject.Destroy(labelObj, 1.05f);
    }
}
