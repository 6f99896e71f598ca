/*
 * Offers test buttons that trigger win windows, bonus games, level-ups, boosters and screens
 * directly. feedback runs a three-stage label animation that is chained through a tween-finished
 * callback. handleFeedbackCount records the stage, and only the alpha tween on the label carries
 * the callback, so there is one call per stage.
 */
using UnityEngine;
using System.Collections.Generic;

public class QAPanel : MonoBehaviour {

	private int feedbackNum = 0;
	private int handleFeedbackCount = 0;

	public void big_win()
	{
		WindowManager.show_window(EGameWindow.wnd_big_win,UISlotController.instance.winSprite);
	}

	public void mega_win()
	{
		WindowManager.show_window(EGameWindow.wnd_mega_win,UISlotController.instance.winSprite);
	}

	public void feedback()
	{
		// Clip names are taken in turn and wrap around. With three names the indices go 0, 1, 2,
		// 0.
		string clip = UISlotController.feedbackClipNames[feedbackNum];
		feedbackNum++;
		if(feedbackNum == UISlotController.feedbackClipNames.Length)
		{
			feedbackNum = 0;
		}
		SoundManager.PlayFX(clip);
		// The displayed text is the clip name with underscores turned into spaces, in upper case.
		clip = clip.Replace('_',' ').ToUpper();
		UISlotController.instance.feedbackLabel.text = clip;
		UISlotController.instance.feedbackUILabel.text = clip;
		// The label starts almost invisible in size, then over 0.5 s it fades in, rises 90 units
		// and grows to 0.76 scale.
		UISlotController.instance.feedbackLabel.transform.localScale = new Vector3(0.01f,0.01f,1);
		UISlotController.instance.feedbackLabel.gameObject.SetActive(true);
		TweenAlpha ta = TweenAlpha.Begin(UISlotController.instance.feedbackLabel.gameObject,0.5f,1);
		TweenAlpha.Begin(UISlotController.instance.feedbackLabel.transform.GetChild(0).gameObject,0.5f,1);
		TweenPosition.Begin(UISlotController.instance.feedbackLabel.gameObject,0.5f,UISlotController.instance.feedbackLabel.transform.localPosition + (new Vector3(0,90)));
		TweenScale.Begin(UISlotController.instance.feedbackLabel.gameObject,0.5f,new Vector3(0.76f,0.76f,1f));
		ta.eventReceiver = this.gameObject;
		ta.callWhenFinished = "handleFeedback";
	}


	/// <summary>
	/// Called by name from the tween's finish hook; each call advances one stage.
	/// </summary>
	public void handleFeedback(UITweener sender)
	{
		handleFeedbackCount ++;
		switch(handleFeedbackCount)
		{
		case 1:
			// Tweening alpha from 1 to 1 over one second changes nothing visible and serves as a
			// hold before the fade-out.
			TweenAlpha ta = TweenAlpha.Begin(UISlotController.instance.feedbackLabel.gameObject,1,1);
			TweenAlpha.Begin(UISlotController.instance.feedbackLabel.transform.GetChild(0).gameObject,1,1);
			ta.eventReceiver = this.gameObject;
			ta.callWhenFinished = "handleFeedback";
			break;
		case 2:
			 ta = TweenAlpha.Begin(UISlotController.instance.feedbackLabel.gameObject,0.5f,0);
			TweenAlpha.Begin(UISlotController.instance.feedbackLabel.transform.GetChild(0).gameObject,0.5f,0);
			// The second rise of 90 means the label ends 180 units above where it started.
			TweenPosition.Begin(UISlotController.instance.feedbackLabel.gameObject,0.5f,UISlotController.instance.feedbackLabel.transform.localPosition + (new Vector3(0,90)));
			TweenScale.Begin(UISlotController.instance.feedbackLabel.gameObject,0.5f,Vector3.one);
			ta.eventReceiver = this.gameObject;
			ta.callWhenFinished = "handleFeedback";
			break;
		case 3:
			UISlotController.instance.feedbackLabel.gameObject.SetActive(false);
			// Moving back down by 180 undoes both rises, so the next feedback starts from the
			// original position.
			UISlotController.instance.feedbackLabel.transform.localPosition = UISlotController.instance.feedbackLabel.transform.localPosition - (new Vector3(0,180));
			handleFeedbackCount = 0;
			break;
		}
	}
	

	public void bonus_game()
	{
		// A random bonus game window is opened with three default-constructed UIBarabanSprite
		// entries as its argument.
		EGameWindow window = World.GetRandomGame();
		List<UIBarabanSprite> list = new List<UIBarabanSprite>();
		list.Add(new UIBarabanSprite());
		list.Add(new UIBarabanSprite());
		list.Add(new UIBarabanSprite());
		WindowManager.show_window(window, list);
	}

	public void level_up()
	{
		// Grants exactly the experience needed to level up from the current level.
		World.player.update_experience(GameData.experience_for_levelup(World.player.get_level()));
	}

	public void rate_us()
	{
		WindowManager.show_window(EGameWindow.wnd_rate_us);
	}

	public void wheel()
	{
		ScreenManager.load_screen(EScreen.lobby);
		WindowManager.show_window(EGameWindow.wnd_wheel_fortune);
	}

	public void special_bonus()
	{
		// The flag is set before the lobby loads so the lobby's timer-bonus button can read it.
		BonusByTimerButton.qa = true;
		ScreenManager.load_screen(EScreen.lobby);
	}

	public void all_boosters()
	{
		World.player.reset_triple_level_bonus_time(false);
		World.player.reset_double_earnings_time(false);
		World.player.reset_double_bonuses_time(false);
	}
}
