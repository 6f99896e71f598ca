/*
 * Offers a double-or-nothing game after a win on a manual spin: the panel slides up, its collider
 * is enabled and its label flashes between win and lose colors. A click stops the flashing and
 * draws a 50% result, then either doubles the sum and credits the gain or takes the whole sum
 * back, tweening the shown amount. After a win the game reopens while clk is at most 3; a loss, a
 * fourth click, a new spin or a positive boost counter resets it.
 */
using UnityEngine;

public class WinDoubleManager : MonoBehaviour
{
  public delegate void Event();
  public static event Event OnDoubleLoseEvent;

  UnityEngine.BoxCollider _collider;
  UILabel label;
  public UILabel[] labels_win_coins;
  TweenValue tween_value;
  TweenColor tween_color;

  ParticleSystem ps;

  //color init
  Color default_color = Color.white;
  Color win_color = Color.white;
  Color loose_color = Color.black;

  float blink_time = 0.1f;


    int clk = 0;

  bool game = false;
  bool game_over = false;

  float time;
  float win_sum = 0;
  /// <summary>
  /// Amount already credited, so each result changes coins by win_sum minus prev_sum. Example: a 50
  /// win that doubles credits +50 (sum 100); a loss next credits -100, taking back the original 50
  /// too.
  /// </summary>
  float prev_sum = 0;

  bool win = false;
  bool blink_value = true;

  void Awake ()
  {
    Player.onBoostChanged += OnBoostCounterChange;
    UISlotController.OnSpinEvent += OnSpinEvent;
    UISlotController.OnWinEvent += OnWinEvent;

    _collider = GetComponentInChildren<BoxCollider>();
    label = GetComponentInChildren<UILabel>();
    ps = this.transform.GetChild(1).GetComponent<ParticleSystem>();
  }

  void OnSpinEvent()
  {
    reset();
  }

  void OnWinEvent(UISlotController.WinInfo winInfo)
  {
    if(labels_win_coins != null )
    {
      foreach( UILabel lbl in labels_win_coins )
      lbl.text = string.Format("{0:0.##}", winInfo.coins);
    }

    if(winInfo.coins > 0 && !winInfo.auto_spin_mode)
    {
      // Auto-mode wins only update the labels, with no game offered.
      play(winInfo.coins);
    }
  }

  void OnBoostCounterChange()
  {
    if(World.player.get_boost_counter() > 0)
    {
      reset();
    }
  }

  void Start ()
  {
    if (!Application.isPlaying)
      return;
    _collider.enabled = false;
  }

  public void play(float _win_sum)
  {
    game_over = false;
    prev_sum = win_sum = _win_sum;

    clk = 0;
    

    // Removes the color tween started by reset so it cannot overwrite the blinking colors.
    if (tween_color != null) Destroy(tween_color);

    _collider.enabled = true;

    start_blink_color();

    game = true;

    var tp = TweenPosition.Begin(this.gameObject, 0.2f, new Vector3(0f, 86f));
        tp.eventReceiver = this.gameObject;
        tp.callWhenFinished = "showParcticles";
    }

  void showParcticles()
  {
    ps.startColor = Color.white;
  }

  void start_blink_color()
  {
    // Random starting phase for the flashing.
    blink_value = Random.Range(0, 2) == 1;
    set_double_color();
  }

  void Update()
  {
    if (!Application.isPlaying)
      return;
    if (game)
    {
      time += Time.deltaTime;
      // Flips the label color every blink_time, 0.1 s.
      if(time >= blink_time)
      {
        time = 0;
        blink_value = !blink_value;
        set_double_color();
      }
    }
  }
  public void OnClick()
  {
        clk++;
        stop();
        // The int Random.Range gives 0 to 99, so below 50 is an even chance.
        win = Random.Range( 0,100 ) < 50;
        blink_value = win;
        set_double_color();
        calc_result();
  }

  void calc_result()
  {
    // The result is read back from the label color, so it relies on win_color and loose_color
    // being different.
    if(label.color == this.win_color)
    {
      sart_won();
    }
    else
    {
      sart_loose();
    }
  }

  void set_double_color()
  {
    label.color = blink_value ? this.win_color : this.loose_color;
  }
  void sart_won()
  {
    win_sum *= 2;
    World.player.update_monets(win_sum - prev_sum);
    animate_sum();
    prev_sum = win_sum;

        SoundManager.PlayFX("Win_Double",false);
  }
  void sart_loose()
  {
    game_over = true;
    win_sum = 0;
    World.player.update_monets(win_sum - prev_sum);
    animate_sum();
    prev_sum = win_sum;

        SoundManager.PlayFX("Lose_Double",false);

        if(OnDoubleLoseEvent != null)
        {
            OnDoubleLoseEvent();
        }
    }

  void animate_sum()
  {
    tween_value = TweenValue.Begin(gameObject, 0.5f, win_sum);
    tween_value.from = prev_sum;
    tween_value.target = transform;
    tween_value.eventReceiver = gameObject;
    tween_value.customFunction = "set_win_text";
    tween_value.callWhenFinished = "on_end_set_win_text";
  }

  void set_win_text(float value)
  {
        if (labels_win_coins != null)
        {
            foreach (UILabel lbl in labels_win_coins)
                lbl.text = string.Format("{0:0.##}", value);
        }
  }

  /// <summary>
  /// Clicks 1 to 3 can reopen the game after a win, but the fourth click's result always resets it,
  /// so a win can double at most four times (50 becomes 800).
  /// </summary>
  void on_end_set_win_text()
  {
    if(this.blink_value && clk <= 3)
    {
      //win
      if (!game_over)
      {
        _collider.enabled = true;
        game = true;
      }
            
    }
    else
    {
      //loose
      reset();
    }
  }

  void stop()
  {
    game = false;
    _collider.enabled = false;
  }

  /// <summary>
  /// Restores the label color and hides particles at once, while reset tweens the color back over
  /// 0.5 s.
  /// </summary>
  public void forse_reset()
  {
    game_over = true;
    
        
    TweenPosition.Begin(this.gameObject, 0.2f, Vector3.zero);
    ps.startColor = Color.clear;

    stop();

    label.color = this.default_color;

    clk = 0;
  }

  public void reset()
  {
    game_over = true;
    
        TweenPosition.Begin(this.gameObject, 0.2f, Vector3.zero);
        stop();

    tween_color = TweenColor.Begin(gameObject, 0.5f, default_color, false, UIButtonColor.GradientColorMode.None);

    clk = 0;
  }

  void OnDestroy()
  {
    Player.onBoostChanged -= OnBoostCounterChange;
    UISlotController.OnSpinEvent -= OnSpinEvent;
    UISlotController.OnWinEvent -= OnWinEvent;
  }
}
