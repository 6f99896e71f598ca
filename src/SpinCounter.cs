/*
 * Counts spins and shows a static ad every spinAmount spins, unless "disable ads" is set.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class SpinCounter
{
	/// <summary>
	/// Read once, when the class is first used; defaults to 20.
	/// </summary>
	private static readonly int spinAmount = PlayerPrefs.GetInt(Player.AD_EVERY_SPIN, 20); 
	private static int spinNumber = 0;

	public static bool saveAutoMode;

	public SpinCounter()
	{
	}

	public static void AddSpin()
	{
		if (++spinNumber < spinAmount)
		{
			return;
		}
		spinNumber = 0;
		if (!World.GetBool("disable ads"))
		{
			AdsManager.ShowStatic();
		}
	}

	public static bool CheckPromo()
	{
		return Directory.GetFiles(PromoController.FullPath).Where(x => x.EndsWith(PromoController.Extension)).ToArray().Length>0;
	}
}
