/*
 * Collects the marks left on screen after a spin and prices them. AddToResult stores each reel's
 * visible marks under its reel id. CheckExtraMark, GetMarksByType and CalculateWonResult read that
 * table: the first counts marks per type, the second maps matching cells to the controller's
 * sprites, and the third walks the paylines of the shared SlotModel with the bet given at
 * construction. Winning lines are kept in won_lines for GetWonLines.
 */
using System;
using System.Collections.Generic;

public class SpinResult
{
    private float bet = 0;
    private int lines_count = 0;
    private SlotModel slotModel = null;
    /// <summary>
    /// Maps a reel id to that reel's visible marks, in the reversed order AddToResult stores them;
    /// it is filled per reel before any of the queries below run.
    /// </summary>
    private Dictionary<int, MarkInfo[]> result_table = new Dictionary<int, MarkInfo[]>();
    /// <summary>
    /// Filled only by CalculateWonResult, and each call appends, so calling it twice lists every
    /// paying line twice.
    /// </summary>
    private List <WonLineInfo> won_lines = new List<WonLineInfo>();

    // конструктор который принимает данные бета и линии.
    public SpinResult(SlotModel slotModel, float bet, int lines_count)
    {
        this.slotModel = slotModel;
        this.bet = bet;
        this.lines_count = lines_count;
        this.result_table = new Dictionary<int, MarkInfo[]>();

    }

    public List<WonLineInfo> GetWonLines()
    {
        return won_lines;
    }


    /*
     * функция, в которую приходит массив из меток, который является результатом
     * пары последний раба и ее структура. эта информация заносится в result_table.
     */
    // добавление результата в таблицу, запись списка final_list_of_selected_marks.
    public void AddToResult(byte baraban_id, List<MarkInfo> marksList)
    {
        // The visible marks are the last marks_on_screen entries of the reel's strip. With 3 on
        // screen and 12 marks, entries 9, 10 and 11 are taken and reversed, so index 0 holds entry
        // 11.
        int marks_on_screen = slotModel.barabans_info[baraban_id].marks_on_screen;
        List<MarkInfo> values = marksList.GetRange(marksList.Count - marks_on_screen, marks_on_screen);
        values.Reverse();
        
        // A second call for the same reel replaces its earlier marks rather than failing on a
        // duplicate key.
        if (result_table.ContainsKey(baraban_id))
        {
            result_table[baraban_id] = values.ToArray();
        }
        else
        {
            result_table.Add(baraban_id, values.ToArray());
        }
    }

    public List<UIBarabanSprite> GetMarksByType(EExtraMarkType markType, UISlotController controller)
    {
        List<UIBarabanSprite> list = new List<UIBarabanSprite>();
 

        // Keys are looked up as 0 to Count-1, so reel ids must run from 0 without gaps; cell j of
        // reel i maps to sprite j of controller.barabans[i].
        for (int i = 0; i < result_table.Count; i++)
        {
            MarkInfo[] values = result_table[i];
            for (int j = 0; j < values.Length; j++)
            {
                EExtraMarkType type = values[j].markType;
                if (type == markType)
                {
                    list.Add(controller.barabans[i].GetSpriteById(j));
                }
            }
        }
        return list;
    }


    public Dictionary<EExtraMarkType, int> CheckExtraMark()
    {
        // Counts every visible cell by its type; a type not on screen gets no key, so callers must
        // check ContainsKey.
        Dictionary<EExtraMarkType, int> result_list = new Dictionary<EExtraMarkType, int>();

        for (int i = 0; i < result_table.Count; i++)
        {
            MarkInfo[] values = result_table[i];
            for (int j = 0; j < values.Length; j++)
            {
                EExtraMarkType type = values[j].markType;
                if (result_list.ContainsKey(type))
                {
                    result_list[type]++;
                }
                else
                {
                    result_list.Add(type, 1);
                }
            }
        }

        return result_list;
    }


    // подсчет бабла
    public float CalculateWonResult()
    {
        float won_summary = 0;

        // Line ids start at 1 and only the first lines_count lines are scored; ids missing from
        // lines_info are skipped.
        for (int lid = 1; lid <= lines_count; ++lid)
        {
            MarkInfo markInfo = null;
            if (slotModel.lines_info.ContainsKey(lid))
            {
                int lineLen = 1;
                bool anyBar = false;
                bool anySeven = false;
                // markInfo, lineLen, anyBar and anySeven come back through ref; a markInfo left
                // null means the line did not win.
                int wonDeep = slotModel.lines_info[lid].CheckWonDeep(this.result_table, ref markInfo, ref lineLen, ref anyBar, ref anySeven);

                if (markInfo != null)
                {
                    float score = 0;
                    
                    // The any-bar ratio takes priority over any-seven, and either one replaces the
                    // mark's own ratio. Example: lineLen 1, bet 2 and ratio 5 give a score of 10.
                    if (anyBar)
                    {
                         
                        score = lineLen * this.bet * UISlotController.instance.GetAnyBarRation(wonDeep);
                    }
                    else if (anySeven)
                    {
                        score = lineLen * this.bet * UISlotController.instance.GetAnySevenRation(wonDeep);
                    }
                    else
                    {
                        score = lineLen * this.bet * markInfo.rationInfo.GetRation(wonDeep);
                    }

                    // A zero ratio leaves the line out of both won_lines and the total.
                    if (score > 0)
                    {
                        won_lines.Add(new WonLineInfo(lid, score, wonDeep));
                        won_summary +=  score; 
                    }
                }
            }
        }

        return won_summary;
    }

    /// <summary>
    /// One paying line: its id, its score and the depth that was passed to the ratio lookup.
    /// </summary>
    public class WonLineInfo
    {
        public int line_id;
        public float score;
        public int line_deep;
        public WonLineInfo(int id, float score, int deep)
        {
            line_id = id;
            this.score = score;
            this.line_deep = deep;

        }

    }

}
