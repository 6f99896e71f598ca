/*
 * Runs one slot machine screen: it builds a SlotModel from config the first time the UI panel
 * reports geometry, charges the bet and starts the reels, and settles the spin when the last reel
 * reports that it has stopped. Settlement pays the win, scaled by any boost, and uses up one free
 * spin and one turn of each timed extra mark. It then queues popup windows for scatters, bonuses,
 * big or mega wins and level-ups, and either shows them or schedules the next automatic spin. The
 * static isPlaying flag makes Spin refuse a new spin until OnAllBarabansStop clears it. Static
 * events let other widgets follow each step of the spin.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

public class UISlotController : MonoBehaviour
{
  /// <summary>
  /// Sound clip names for small-win feedback; CheckBigMegaWin plays a random one and shows it as
  /// the caption, uppercased and with underscores turned into spaces.
  /// </summary>
  public static string[] feedbackClipNames = new string[] {
    "bravo",
    "exceptional",
    "good job",
    "High Five",
    "Look at you",
    "nice going",
    "Nothing can stop you",
    "Number one",
    "phenomenal",
    "Right On",
    "Rockstar",
    "sensational",
    "Spectacular",
    "superstar",
    "that's the way you do it",
    "unstoppable",
    "wonderfull",
    "You make it look easy",
    "you're the best"
  };
  /// <summary>
  /// Passed to the SlotModel constructor in OnStart.
  /// </summary>
  public string config = "1";
  /// <summary>
  /// Set in Awake to the latest controller; UISpinButton reaches the slot through this reference.
  /// </summary>
  public static UISlotController instance;
  public TMPro.TextMeshPro feedbackLabel;
  public UILabel feedbackUILabel;
  public UIBaraban[] barabans;
  public UIAtlas InterfaceAtlas, marksAtlas, bonusAtlas, scatAtlas, wildAtlas;
  public UILinesManager m_lines_manager;
  SlotModel m_slot;
  Player m_player;
  bool auto_spin_mode;
  /// <summary>
  /// Set when the reels stop, before CheckFreeSpins decrements the count, so it tells whether the
  /// spin being settled was a free one.
  /// </summary>
  internal bool last_spin_is_free = false;
  /// <summary>
  /// This class only ever assigns null to it; Update cancels it when configTask faults and hands it
  /// to the no-internet window.
  /// </summary>
  public CancellationTokenSource configTokenSource;
  public Sprite winSprite;
  /// <summary>
  /// While non-null, Update checks this task every frame for a fault, for completion and for lost
  /// connectivity.
  /// </summary>
  public Task configTask;
  /// <summary>
  /// Keeps Update from opening more than one error or no-internet window at a time.
  /// </summary>
  bool openWindow = false;
  /// <summary>
  /// Cleared at the start of each Spin; RunStopEvent waits for it to become true before it lets the
  /// player stop the reels.
  /// </summary>
  public bool isUploadSucceed = false;

  /// <summary>
  /// Static, so it is reset in OnDestroy; otherwise a stale true would block every spin on the next
  /// controller.
  /// </summary>
  public static bool isPlaying = false;

  void Awake()
  {
    instance = this;
    m_player = World.player;
    // Geometry updates can fire many times, so OnStart guards itself against repeat calls.
    GetComponent<UIPanel>().onGeometryUpdated += OnStart;
  }

  void OnStart ()
  {
    // Edit-mode updates and every call after the model exists return here, so the subscriptions
    // below are made only once.
    if (!Application.isPlaying || m_slot != null)
      return;
    m_slot = new SlotModel(config);
    // Reels are generated in OnInitedSlotModel, which runs only after the atlases finish loading.
    m_slot.InitAtlases(OnInitedSlotModel);

    m_lines_manager.Init(m_slot, this);


    m_player.set_free_spins_count(m_player.get_free_spins_count(), true); //update scattres panels
    // Applies any extra marks the player already holds to the new model.
    m_slot.checkExtra(EExtraMarkType.bonus, m_player.get_extra_bonus_count());
    m_slot.checkExtra(EExtraMarkType.wild, m_player.get_extra_wild_count());
    m_slot.checkExtra(EExtraMarkType.scatter, m_player.get_extra_scatter_count());

    // Subscribed only after m_slot exists, because these handlers use the model.
    Player.onFreeSpinCountChanged += OnFreespinsCountChanged;
    Player.onExtraMarksCountChanged += OnExtraMarkCountChanged;
    Player.onLinesCountUpdated += OnLinesCountChanged;

    UIBaraban.OnBarababanStop += OnBarababanStop;
  }

  /// <summary>
  /// Returns the model's anybar entry at index deep, or 0 when the array is missing or deep is past
  /// its end; with a 3-entry array, deep 3 gives 0. GetAnySevenRation does the same with anyseven.
  /// </summary>
  public float GetAnyBarRation(int deep)
  {
    float ration = 0.0f;
    if (m_slot.anybar != null && deep < m_slot.anybar.Length)
      ration = m_slot.anybar[deep];
    return ration;
  }
  public float GetAnySevenRation(int deep)
  {
    float ration = 0.0f;
    if (m_slot.anyseven != null && deep < m_slot.anyseven.Length)
      ration = m_slot.anyseven[deep];
    return ration;
  }

  void Update()
  {
    if (configTask != null)
    {
      // On a fault, cancels the token and opens an error window whose callback returns to the
      // lobby.
      if (!openWindow && configTask.IsFaulted)
      {
        openWindow = true;
        configTokenSource.Cancel();
        WindowManager.show_window(EGameWindow.wnd_error, (UnityAction)(() => { OnCancel(); }));
      }
      // IsCompleted is also true for faulted and canceled tasks, so a faulted task is dropped in
      // the same frame its error window opens, and openWindow stays true.
      if (configTask.IsCompleted)
      {
        configTokenSource = null;
        configTask = null;
        return;
      }

      // Losing the network while the task runs opens a no-internet window with the token source, a
      // callback that returns to the lobby, and a callback that clears openWindow so the check can
      // fire again.
      if (!openWindow && Application.internetReachability == NetworkReachability.NotReachable)
      {
        openWindow = true;
        WindowManager.show_window(EGameWindow.wnd_no_internet, new object[] { new List<CancellationTokenSource> { configTokenSource }, (UnityAction)(() =>
        {
          OnCancel();
        }), (UnityAction)(() =>
        {
          openWindow = false;
        }), null, null });
      }
    }
  }

  /// <summary>
  /// Drops both task references before leaving for the lobby, so Update stops watching.
  /// </summary>
  public void OnCancel()
  {
    configTokenSource = null;
    configTask = null;
    ScreenManager.load_screen(EScreen.lobby, false, true);
  }
    
    /// <summary>
    /// Looks up payout info by the mark's index in the model's marks_info.
    /// </summary>
    public RationInfo GetRationInfo(int markNumber)
    {
        return m_slot.marks_info[markNumber].rationInfo;
    }

    /// <summary>
    /// Any change in the free-spin count restarts the background music.
    /// </summary>
    void OnFreespinsCountChanged(int count, bool start)
    {
        SoundManager.PlayBackgroundMusic();
    }

  void OnLinesCountChanged(int lines_count)
  {
    m_lines_manager.ShowCurrentLines(lines_count);
  }

  void OnExtraMarkCountChanged(EExtraMarkType markType, int count)
  {
    m_slot.checkExtra(markType, count);
  }

  /// <summary>
  /// Callback from InitAtlases.
  /// </summary>
  void OnInitedSlotModel()
  {
    m_slot.GenerateBarabans(this);
  }





  //Spin Events
  public delegate void Event();
  /// <summary>
  /// Order for an accepted spin: OnSpinEvent once the bet is charged and the reels start,
  /// OnCanStopEvent when isUploadSucceed turns true, then OnStopEvent and OnWinEvent after
  /// settlement. OnSpinCancelEvent fires instead when the bet cannot be paid.
  /// </summary>
  public static event Event OnSpinEvent = null;
  public static event Event OnSpinCancelEvent = null;
  public static event Event OnStopEvent = null;
  public static event Event AnimateBonusEvent = null;
  public static event Event AnimateScatterEvent = null;
  public static event Event OnCanStopEvent = null;

  internal void Spin()
  {
    // Cleared even when the isPlaying check below then refuses the call.
    isUploadSucceed = false;

    m_lines_manager.ResetAnimation();
    auto_spin_mode = UISpinButton.AutoMode;

    if (isPlaying)
      return;

    // Free spins are checked before charging, so a player with free spins can spin with any
    // balance.
    bool free_spins = m_player.get_free_spins_count() > 0;

    // Total cost is bet times lines; a bet of 2 on 20 lines costs 40.
    float need_monets = m_player.get_last_bet() * m_player.get_last_bet_lines();

    // Auto mode is switched off so the automatic loop does not keep retrying without coins.
    if (need_monets > m_player.get_monets() && (!free_spins))
    {
      SetAutoSpinMode(false);
      WindowManager.show_window(EGameWindow.wnd_out_of_coins);

      if (OnSpinCancelEvent != null)
      {
        OnSpinCancelEvent();
      }
      
      return;
    }
    else
    {
      SoundManager.PlayFX("Spin Button");
    }

    isPlaying = true;

    // A free spin skips the charge, but experience and total bets still grow by the full cost.
    if(!free_spins)
      m_player.update_monets(-need_monets);

    m_player.update_experience(need_monets);
    m_player.update_total_bets(need_monets);

    World.player.upload_last_bet();

    m_slot.Spin(m_player.get_last_bet(), m_player.get_last_bet_lines(), barabans, 2f);

    if (OnSpinEvent != null) OnSpinEvent();

    StartCoroutine(RunStopEvent());
  }

  IEnumerator RunStopEvent()
  {
    // The wait has no timeout; the coroutine resumes only when isUploadSucceed is set true through
    // the public field.
    yield return new WaitUntil(() => isUploadSucceed);

    if (OnCanStopEvent != null) OnCanStopEvent();
  }

  void OnBarababanStop(UIBaraban baraban)
  {
    // Settlement runs only for the reel whose id is the last index (id 4 with five reels), so it
    // depends on that reel stopping last.
    if (baraban.id == barabans.Length - 1)
    {
      OnAllBarabansStop();
    }
  }
  /// <summary>
  /// Has an effect only during a spin; the model halts the reels, and settlement still follows
  /// through OnBarababanStop.
  /// </summary>
  internal void Stop()
  {
    if (isPlaying)
    {
      m_slot.Stop(barabans);
      SoundManager.PlayFX("stop_button");
    }
  }
  void OnAllBarabansStop()
  {
    // Read before CheckFreeSpins decrements the count.
    last_spin_is_free = m_player.get_free_spins_count() > 0;

    SoundManager.StopLongFX();

    auto_spin_mode = UISpinButton.AutoMode;

    float win_sum = m_slot.GetSpinResult().CalculateWonResult();
    // CheckFreeSpins uses up one free spin and returns the sum unchanged.
    win_sum = CheckFreeSpins (win_sum);
    
    

    // The boost multiplies only wins and is then spent: a counter of 2 turns 150 into 300 and
    // resets to 0.
    if (win_sum > 0)
    {
      //double coins
      win_sum = CheckBoostCounter (win_sum);

      m_player.update_monets (win_sum);
      m_player.update_total_wins (win_sum);
    }
    
    // Extra marks lose one turn on every spin. The big or mega check uses the boosted sum, and the
    // experience check sees the cost added in Spin.
    CheckExtraMarksExpire ();
    CheckExtraMarksFound ();
    CheckBigMegaWin (win_sum);
    CheckExperience ();
    
    // Cleared before the timers and window list below can call Spin again, so those calls are not
    // refused.
    isPlaying = false;

    if (win_sum > 0)
    {
      SoundManager.PlayFX("cash");

      // With a win in auto mode, all lines flash for 0.5 s and the next spin follows after 1 s,
      // but only if no windows are queued; otherwise OnCloseWindowList restarts it.
      if (auto_spin_mode)
      {
        m_lines_manager.ShowAllLines ();
        // Coroutines started by name take one argument, here the delay in seconds.
        StartCoroutine ("wait_and_hide_win_lines", 0.5f);
        if (WindowManager.WindowsCountInList == 0) {
          StartCoroutine ("wait_for_second", 1.0f);
        }
      }
      else 
      {
        m_lines_manager.ShowWonLines ();
      }
    }
    else
    {
      if (auto_spin_mode)
      {
        if(WindowManager.WindowsCountInList == 0)
        {
          StartCoroutine ("wait_for_second", 0.8f);
        }

        SoundManager.PlayFX("cut_4_nojny");
      }
    }

    // Windows queued by the checks above are shown as a list, and closing it may continue auto
    // spin.
    if (WindowManager.WindowsCountInList > 0) {
    	WindowManager.show_windows_list (OnCloseWindowList);
    }

    if (OnStopEvent != null) OnStopEvent();

    // coins carries the boosted win, or 0 on a loss.
    if(OnWinEvent != null)
    {
      WinInfo winInfo = new WinInfo();
      winInfo.auto_spin_mode = auto_spin_mode;
      winInfo.coins = win_sum;
      OnWinEvent(winInfo);
    }

    SoundManager.StopFX("bonus_rotation");
    SpinCounter.AddSpin();
  }

  /// <summary>
  /// Restarts only if auto mode is still on when the last queued window closes.
  /// </summary>
  void OnCloseWindowList()
  {
    if (UISpinButton.AutoMode) {
      Spin();
    }
  }


  /// <summary>
  /// Each active extra mark loses one spin, never going below zero.
  /// </summary>
  private void CheckExtraMarksExpire()
  {
    if(m_player.get_extra_bonus_count() > 0)
      m_player.update_extra_bonus_count(-1);

    if (m_player.get_extra_wild_count() > 0)
      m_player.update_extra_wild_count(-1);

    if (m_player.get_extra_scatter_count() > 0)
      m_player.update_extra_scatter_count(-1);
  }
  public delegate void EventWin( WinInfo winInfo );
  public static event EventWin OnWinEvent = null;

  public class WinInfo
  {
    public float coins;
    public bool auto_spin_mode;
  }

  public delegate void EventGameMark( EExtraMarkType markFound, int count );
  public static event EventGameMark OnGameMarkFound = null;
  /// <summary>
  /// Wild and plain mark results are ignored, scatter and bonus have their own handlers, and any
  /// other type is passed on through OnGameMarkFound.
  /// </summary>
  private void CheckExtraMarksFound()
  {
    Dictionary<EExtraMarkType, int> extra_marks_found = m_slot.GetSpinResult().CheckExtraMark();
    foreach( KeyValuePair<EExtraMarkType, int> mark in extra_marks_found )
    {
      switch (mark.Key)
      {
        case EExtraMarkType.mark:

          break;
        case EExtraMarkType.wild:

          break;
        case EExtraMarkType.scatter:
          CheckScatters(mark.Value);
          break;
        case EExtraMarkType.bonus:
          CheckBonus(mark.Value);
          break;

        default:
          if ( OnGameMarkFound != null ){
            OnGameMarkFound( mark.Key, mark.Value );
          }
          break;
      }

    }
  }
    
    /// <summary>
    /// Passes false so the change counts as a normal decrement rather than a refresh.
    /// </summary>
    private float CheckFreeSpins( float score)
    {
        //FREE SPINS
        if (m_player.get_free_spins_count() > 0)
        { 
            m_player.set_free_spins_count(m_player.get_free_spins_count() - 1, false);
        }

        return score;
    }

  /// <summary>
  /// Multiplies by the counter itself, so a counter of 3 triples the win.
  /// </summary>
  private float CheckBoostCounter( float score)
  {
    //double coins
    if (m_player.get_boost_counter() > 0)
    {
      score *= m_player.get_boost_counter();
      m_player.set_boost_counter(0);
    }

    return score;
  }

  /// <summary>
  /// Three or more scatters queue the free-spin animation window with the scatter marks it should
  /// highlight.
  /// </summary>
  private void CheckScatters(int scatter_count)
  {
    if (scatter_count >= 3)
    {
      WindowManager.add_window_to_show_list(EGameWindow.wnd_free_spin_animation, m_slot.GetSpinResult().GetMarksByType(EExtraMarkType.scatter, this));

      if (AnimateScatterEvent != null) AnimateScatterEvent();
        }
    }

  /// <summary>
  /// Three or more bonus marks queue a randomly chosen game. Picking the regular bonus game turns
  /// auto mode off, so no spin starts while it is open.
  /// </summary>
  void CheckBonus(int bonus_count)
  {
    if (bonus_count >= 3)
    {
      EGameWindow game = World.GetRandomGame();

      if(game == EGameWindow.wnd_bonus_game)
        SetAutoSpinMode(false);

      WindowManager.add_window_to_show_list(game, m_slot.GetSpinResult().GetMarksByType(EExtraMarkType.bonus, this));

      if (AnimateBonusEvent != null) AnimateBonusEvent();
        }
    }

  //Big/Mega Win
  void CheckBigMegaWin(float win_sum)
  {
    // Tiers come from win divided by total bet: a 400 win on a 40 bet gives 10. That ratio is
    // checked against the model's megawin, then bigwin, then feedback thresholds, and only the
    // first one met applies.
    if (win_sum == 0) return;
    float bet = m_player.get_last_bet() * m_player.get_last_bet_lines();

        if (win_sum / bet >= m_slot.megawin) {
            WindowManager.add_window_to_show_list(EGameWindow.wnd_mega_win, (winSprite));
        }
        else if (win_sum / bet >= m_slot.bigwin) {
            WindowManager.add_window_to_show_list(EGameWindow.wnd_big_win, (winSprite));
        } else if (win_sum / bet >= m_slot.feedback) {
            // The int Random.Range excludes its upper bound, so every clip index can be picked.
            string feedbackClipName = feedbackClipNames[UnityEngine.Random.Range(0, feedbackClipNames.Length)];
            SoundManager.PlayFX(feedbackClipName);
            feedbackClipName = feedbackClipName.Replace('_', ' ').ToUpper();
            feedbackLabel.text = feedbackClipName;
            feedbackUILabel.text = feedbackClipName;
            // The caption starts at 1% scale and, over 0.5 s, fades in, rises 90 units and grows
            // to 0.76.
            feedbackLabel.transform.localScale = new UnityEngine.Vector3(0.01f, 0.01f, 1);
            feedbackLabel.gameObject.SetActive(true);
            var tween = TweenAlpha.Begin(feedbackLabel.gameObject, 0.5f, 1f);
            TweenAlpha.Begin(feedbackLabel.transform.GetChild(0).GetChild(0).gameObject, 0.5f, 1f);
            TweenPosition.Begin(feedbackLabel.gameObject, 0.5f, feedbackLabel.transform.localPosition + new UnityEngine.Vector3(0, 90));
            TweenScale.Begin(feedbackLabel.gameObject, 0.5f, new UnityEngine.Vector3(0.76f, 0.76f, 1f));
            // handleFeedback runs when the fade-in ends and goes on to chain the later stages.
            tween.eventReceiver = gameObject;
            tween.callWhenFinished = "handleFeedback";
        }
    }

    /// <summary>
    /// Stage counter for the caption animation; it returns to 0 after the third stage.
    /// </summary>
    int handleFeedbackCount;
    /// <summary>
    /// Stage 1 holds full alpha for 1 s. Stage 2 fades out over 0.5 s while rising another 90 and
    /// scaling to 1. Stage 3 hides the caption and moves it down 180 to undo both rises, so the
    /// next caption starts from the same place.
    /// </summary>
    public void handleFeedback(UITweener sender)
    {
        handleFeedbackCount++;
        switch (handleFeedbackCount)
        {
            case 1:
                var tween = TweenAlpha.Begin(feedbackLabel.gameObject, 1f, 1f);
                TweenAlpha.Begin(feedbackLabel.transform.GetChild(0).gameObject, 1f, 1f);
                tween.eventReceiver = gameObject;
                tween.callWhenFinished = "handleFeedback";
                break;
            case 2:
                tween = TweenAlpha.Begin(feedbackLabel.gameObject, 0.5f, 0f);
                TweenAlpha.Begin(feedbackLabel.transform.GetChild(0).gameObject, 0.5f, 0f);
                TweenPosition.Begin(feedbackLabel.gameObject, 0.5f, feedbackLabel.transform.localPosition + new UnityEngine.Vector3(0, 90));
                TweenScale.Begin(feedbackLabel.gameObject, 0.5f, UnityEngine.Vector3.one);
                tween.eventReceiver = gameObject;
                tween.callWhenFinished = "handleFeedback";
                break;
            case 3:
                feedbackLabel.gameObject.SetActive(false);
                feedbackLabel.transform.localPosition = feedbackLabel.transform.localPosition - new UnityEngine.Vector3(0, 180);
                handleFeedbackCount = 0;
                break;
        }
    }

    //Experience
    public void CheckExperience()
    {
        // On level-up, experience drops to zero rather than carrying the excess: 1200 against a
        // 1000 threshold becomes 0.
        if (m_player.get_experience() >= GameData.experience_for_levelup(m_player.get_level()))
        {
            m_player.update_experience(-m_player.get_experience());
            m_player.ceil_monets();
            int new_level = m_player.update_level();

            //CHECK MIN BET
          float min_bet = GameData.min_bet(new_level);
            // Raises the bet to the new level's minimum; a higher bet stays as it is.
            if (m_player.get_last_bet() < min_bet)
            {
                m_player.set_last_bet(min_bet);
            }            

          WindowManager.add_window_to_show_list(EGameWindow.wnd_level_up);
            if (new_level == 5)
            {
     			    WindowManager.add_window_to_show_list(EGameWindow.wnd_rate_us, null, null);
       		}

            // Among positive levels only 3 and 6 pass, because at 9 the quotient reaches 3.
            if (new_level % 3 == 0 && new_level/3 < 3)
            {
        WindowManager.add_window_to_show_list(EGameWindow.wnd_open_new_game, null, null);
      }
        }
    }

  IEnumerator wait_and_hide_win_lines(float seconds)
  {
    yield return new WaitForSeconds (seconds);
    m_lines_manager.ResetAnimation ();
  }

  /// <summary>
  /// AutoMode is checked again after the delay, so pressing stop during the wait cancels the next
  /// spin.
  /// </summary>
  IEnumerator wait_for_second(float seconds)
  {
    yield return new WaitForSeconds (seconds);

    if (UISpinButton.AutoMode)
      Spin ();

    yield return 0;
  }

	internal void SetAutoSpinMode(bool auto_spin){
		UISpinButton.AutoMode = auto_spin;
	}

	/// <summary>
	/// Collects, in reel order, every sprite in each reel's result whose mark type matches.
	/// </summary>
	internal List<UIBarabanSprite> GetSpritesByType(EExtraMarkType markType)
	{
		List<UIBarabanSprite> sprites = new List<UIBarabanSprite> ();
		for (int i = 0; i < barabans.Length; i++) 
		{
			foreach (UIBarabanSprite sprite in barabans [i].GetSpritesResult()) 
			{
				if (sprite.markInfo.markType == markType) 
				{
					sprites.Add (sprite);
				}
			}
		}

		return sprites;
	}

	/// <summary>
	/// Static events outlive this object, so each handler is removed here.
	/// </summary>
	void OnDestroy()
	{
    isPlaying = false;
		Player.onFreeSpinCountChanged -= OnFreespinsCountChanged;
		Player.onExtraMarksCountChanged -= OnExtraMarkCountChanged;
    Player.onLinesCountUpdated -= OnLinesCountChanged;

		UIBaraban.OnBarababanStop -= OnBarababanStop;

    GetComponent<UIPanel>().onGeometryUpdated -= OnStart;
	}
}
