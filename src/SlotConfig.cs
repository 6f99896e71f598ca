/*
 * Reads a slot configuration JSON from Resources "slotconfig/vk" plus the given name into the
 * SlotModel it was built with, then raises the static OnSlotConfig event. A missing asset returns
 * without raising the event. Each section is optional. Marks must be read before animations and
 * win ratios, because those attach to existing marks by id.
 */
using System.Collections.Generic;
using OnePF;
using UnityEngine;

public class SlotConfig
{
	public delegate void Event();

	public static event Event OnSlotConfig;

	private SlotModel slotModel;

	public SlotConfig(SlotModel slotModel)
	{
		this.slotModel = slotModel;
	}

	public void ReadConfig(string name)
	{
		TextAsset textAsset = Resources.Load("slotconfig/vk" + name) as TextAsset;
		if (textAsset == null)
		{
			return;
		}

		JSON json = new JSON(textAsset.text);
		configJson(json);
	}

	private void configJson(JSON json)
	{
		if (json.fields.ContainsKey("barabans"))
		{
			JSON[] children = json.ToArray<JSON>("barabans");
			// Replaces any earlier reel set; a reel id that repeats in the file makes Add throw
			// ArgumentException.
			slotModel.barabans_info = new Dictionary<byte, BarabanInfo>();
			for (int n = 0; n < children.Length; n++) 
			{
				BarabanInfo barabanInfo = new BarabanInfo();
				barabanInfo.Parse(children [n]);
				slotModel.barabans_info.Add (barabanInfo.id, barabanInfo);
			}
		}
		if (json.fields.ContainsKey("marks"))
		{
			JSON[] children = json.ToArray<JSON>("marks");
			for ( int n = 0; n < children.Length; n++ )
			{
				MarkInfo markInfo = new MarkInfo(children[n]);
				// When ids repeat, the first mark is kept. Lines below are the opposite, where the
				// last entry with an id wins.
				if (!slotModel.marks_info.ContainsKey (markInfo.id)) 
				{
					slotModel.marks_info.Add (markInfo.id, markInfo);
				}
			}
		}
		if (json.fields.ContainsKey("animations"))
		{
			JSON[] children = json.ToArray<JSON>("animations");
			for ( int n = 0; n < children.Length; n++ )
			{
				AnimationInfo animationInfo = new AnimationInfo(children[n]);
				if (slotModel.marks_info.ContainsKey(animationInfo.id) )
				{
					slotModel.marks_info[animationInfo.id].animationInfo = animationInfo;
				}
			}
		}
		if (json.fields.ContainsKey("win_ration"))
		{
			JSON[] children = json.ToArray<JSON>("win_ration");
			for ( int n = 0; n < children.Length; n++ )
			{
				RationInfo rationInfo = new RationInfo(children[n]);
				if (slotModel.marks_info.ContainsKey(rationInfo.id) )
				{
					slotModel.marks_info[rationInfo.id].rationInfo = rationInfo;
				}
				// A ratio whose id appears in both dictionaries is attached to both.
				if (slotModel.ex_marks_info.ContainsKey(rationInfo.id) )
				{
					slotModel.ex_marks_info[rationInfo.id].rationInfo = rationInfo;
				}
			}
		}
		if (json.fields.ContainsKey("lines"))
		{
			JSON[] children = json.ToArray<JSON>("lines");
			for ( int n = 0; n < children.Length; n++ )
			{
				LineInfo lineInfo = new LineInfo(children[n]);
				if (slotModel.lines_info.ContainsKey(lineInfo.id) == false)
				{
					slotModel.lines_info.Add(lineInfo.id, lineInfo);
				} 
				else
				{
					slotModel.lines_info[lineInfo.id] = lineInfo;
				}
			}
			// Counts the entries in this file, not the size of lines_info after merging.
			GameData.max_lines_value = children.Length;
		}

		if (json.fields.ContainsKey("anybar"))
		{
			slotModel.anybar = json.ToArray<int>("anybar");
		}

		if (json.fields.ContainsKey("anyseven"))
		{
			slotModel.anyseven = json.ToArray<int>("anyseven");
		}

		if ( json.fields.ContainsKey("feedback") )
		{
			slotModel.feedback = json.ToInt("feedback");
		}

		if ( json.fields.ContainsKey("bigwin") )
		{
			slotModel.bigwin = json.ToInt("bigwin");
		}

		if ( json.fields.ContainsKey("megawin") )
		{
			slotModel.megawin = json.ToInt("megawin");
		}

		OnSlotConfig();
	}
}
