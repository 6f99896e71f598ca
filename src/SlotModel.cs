/*
 * Holds a slot machine's marks, reels, lines and spin state, filled through SlotConfig by either
 * constructor. Spin creates a SpinResult, fills each reel with 32 random marks, places some extra
 * marks among the visible ones and starts the reels in a stagger. GenerateSpriteList turns a
 * reel's random mark ids into MarkInfo objects. Stop halts the reels in a similar stagger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SlotModel
{
	public Dictionary<int, MarkInfo> marks_info = new Dictionary<int, MarkInfo>();
	public Dictionary<int, MarkInfo> ex_marks_info = new Dictionary<int, MarkInfo>();
	public Dictionary<byte, BarabanInfo> barabans_info = new Dictionary<byte, BarabanInfo>();
	public Dictionary<int, LineInfo> lines_info = new Dictionary<int, LineInfo>();

	public Dictionary<EExtraMarkType, ReplaceInfo> replace_info = new Dictionary<EExtraMarkType, ReplaceInfo>();

	private Action onInitedAction;
	
	private Dictionary<string, UIAtlas> atlases = new Dictionary<string, UIAtlas>();

	private SpinResult spinResult;

	public int[] anybar;
	public int[] anyseven;

	public int feedback = 5;
	public int bigwin = 17;
	public int megawin = 50;

	public SlotModel(string configName)
	{
		SlotConfig config = new SlotConfig(this);
		config.ReadConfig(configName);
	}

	public SlotModel()
	{
		SlotConfig config = new SlotConfig(this);
		config.ReadConfig("vk1");
	}

	~SlotModel()
	{
	}
	
	public void checkExtra(EExtraMarkType markType, int count)
	{
        if (replace_info.ContainsKey(markType))
        {
		    replace_info[markType].MakeReplace(barabans_info, count);
        }
	}

	public void GenerateBarabans(UISlotController controller)
	{
		// The array is sized by count but indexed by key, so reel ids must run from 0 to Count-1.
		controller.barabans = new UIBaraban[barabans_info.Count];
		foreach (var pair in barabans_info)
		{
			// Builds one more mark than the reel shows on screen.
			controller.barabans[pair.Key] = UIBarabanTools.GenerateBaraban(pair.Value, controller, GenerateSpriteList(pair.Value.id, pair.Value.marks_on_screen + 1));
		}
	}

	public SpinResult spin(float bet, int lines_count)
	{
		SpinResult spResult = new SpinResult(this, bet, lines_count);
		
		foreach (var pair in barabans_info)
		{
			spResult.AddToResult(pair.Key, GenerateSpriteList(pair.Key, pair.Value.marks_on_screen));
		}

		return spResult;
	}

	public void Spin (float bet, int lines_count, UIBaraban[] ui_barabans, float time_rotation) 
	{
		spinResult = new SpinResult(this, bet, lines_count);

		GenerateBarabans(ui_barabans);

		for (int i = 0; i < ui_barabans.Length; i++) 
		{
			// Each reel spins 0.2 s longer than the one before; reel 2 gets time_rotation + 0.4.
			ui_barabans[i].Spin(time_rotation + i * 0.2f, 0.0f);
		}
	}

	private void GenerateBarabans(UIBaraban[] ui_barabans) 
	{
		int max_length_baraban = 32;
		var exMarks = GetExMarks();

		for (int i = 0; i < ui_barabans.Length; i++) 
		{
			var spriteList = GenerateSpriteList(i, max_length_baraban);

			foreach (var pair in exMarks)
			{
				if (pair.Value == i)
				{
					// The index falls in [0, marks_on_screen) and is counted from the end. With 32
					// marks, index 0 replaces entry 31.
					int index = UnityEngine.Random.Range(0, barabans_info[(byte)i].marks_on_screen);
					spriteList[spriteList.Count-index-1] = ex_marks_info[pair.Key];
				}
			}

			if (spinResult != null)
			{
				spinResult.AddToResult((byte)i, spriteList);
			}

			ui_barabans[i].InitMarkList(spriteList);
		}
	}

	public void Stop (UIBaraban[] ui_barabans) 
	{
		for (int i = 0; i < ui_barabans.Length; i++) 
		{
			ui_barabans[i].Stop(0.15f * i);
		}
	}

	private Dictionary<int, int> GetExMarks()
	{
		Dictionary<int, int> inserted = new Dictionary<int, int>();

		foreach (var pair in ex_marks_info)
		{
			if (pair.Value.CanInsert())
            {
                // Every insertable extra mark picks a random reel. Several may land on the same
                // reel and overwrite the same slot.
                int baraban = UnityEngine.Random.Range(0, barabans_info.Count);
				inserted.Add(pair.Key, baraban);
            }
		}

		return inserted;
	}

	public List<MarkInfo> GenerateSpriteList(int baraban_id, int count) 
	{
		int[] ids = barabans_info[(byte)baraban_id].GetRandomRange(count);
		List<MarkInfo> sprite_list = new List<MarkInfo>();
		for (int i = 0; i < ids.Length; i++) 
		{
			// Each id from the reel must be a key in marks_info, or a KeyNotFoundException is
			// thrown.
			sprite_list.Add(marks_info[ids[i]]);
		}
		return sprite_list;
	}

	public SpinResult GetSpinResult ()
	{
		return spinResult;
	}

	public void InitAtlases(Action onInitedAction)
	{
		counter = 0;
		this.onInitedAction = onInitedAction;
		LoadAtlases();
	}

	int counter = 0;
	void LoadAtlases()
	{
		counter = marks_info.Count + ex_marks_info.Count;
		
		foreach (var pair in marks_info)
		{
			pair.Value.SetAtlas();
		}
		
		foreach (var pair in ex_marks_info)
		{
			pair.Value.SetAtlas();
		}
		// Invoked synchronously once SetAtlas has run on every mark.
		onInitedAction.Invoke();
	}
}
