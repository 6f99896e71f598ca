/*
 * Runs the spin button as a two-state control. A press starts a spin through
 * UISlotController.instance, and once OnCanStopEvent arrives the next press stops the reels
 * instead. The button stays locked from the start of a spin until it may be stopped. Its label
 * switches between "STOP" and the hold-for-auto hint to follow the static AutoMode flag.
 */
using UnityEngine;

public class UISpinButton : MonoBehaviour
{
  public static UISpinButton instance = null;

  public UIButton button;
  public TMPro.TextMeshPro labelSpin;
  public TweenPosition tp;
  public TweenScale ts;

  public static bool m_autoMode;
  /// <summary>
  /// True once a press or OnCanStopEvent has armed the stop action; cancel and stop events clear
  /// it.
  /// </summary>
  bool isStopButton = false;

  UIWidget[] widgets = new UIWidget[0];

  public delegate void EventBool( bool _auto );
  public static event EventBool OnAutoSpinModeEvent  = null;

  /// <summary>
  /// The setter relabels the live button and raises OnAutoSpinModeEvent on every assignment, even
  /// when the value is unchanged.
  /// </summary>
  public static bool AutoMode
  {
    get
    {
      return m_autoMode;
    }

    set
    {
      m_autoMode = value;
      if (instance != null)
        instance.SetAutoSpinMode ();
      if (OnAutoSpinModeEvent != null)
        OnAutoSpinModeEvent (value);
    }
  }

  void SetAutoSpinMode()
  {
    if (m_autoMode)
    {      
      labelSpin.text = "STOP";
    }
    else
    {
      labelSpin.text = "SPIN\n<size=200>Hold For Auto SPIN</size>";
    }
  }

  /// <summary>
  /// Turns auto mode on before requesting a spin; the controller refuses the spin if one is already
  /// running.
  /// </summary>
  public void AutoSpinMode()
  {
    AutoMode = true;
      UISlotController.instance.Spin ();
  }

  void Awake()
  {
    instance = this;
    widgets = gameObject.GetComponentsInChildren<UIWidget> ();

    UISlotController.OnSpinCancelEvent += OnSpinCancelEvent;
    UISlotController.OnSpinEvent += OnSpinEvent;
    UISlotController.OnStopEvent += OnStopEvent;
    UISlotController.OnCanStopEvent += OnCanStopEvent;
  }

  void OnSpinEvent()
  {
    tp.ResetToBeginning ();
    ts.ResetToBeginning ();

    // The first child is hidden during the spin and shown again on cancel or on a stop outside
    // auto mode.
    transform.GetChild(0).gameObject.SetActive(false);

    if (AutoMode)
      LockWidgets (true);
  }
  void OnSpinCancelEvent()
  {
        transform.GetChild(0).gameObject.SetActive(true);
        isStopButton = false;
    LockWidgets (false);
  }

  void OnStopEvent()
  {
    // In auto mode the button stays locked between spins; otherwise it unlocks.
    LockWidgets(AutoMode);
        if (!AutoMode)
        {
            transform.GetChild(0).gameObject.SetActive(true);
            labelSpin.text = "SPIN\n<size=200>Hold For Auto SPIN</size>";
        }
        isStopButton = false;
    }

    void OnCanStopEvent()
    {
        if (!m_autoMode)
        {
            labelSpin.text = "STOP";
        }

        LockWidgets(false);

        isStopButton = true;
    }


  public void Spin()
  {
    // Stopping also leaves auto mode, so settlement will not schedule another spin.
    if (isStopButton)
    {
      if (AutoMode)
      {
        AutoMode = false;
      }

      UISlotController.instance.Stop ();
      LockWidgets (true);
    } 
    else
    {
      // Armed before the controller is called; if the spin is refused, OnSpinCancelEvent disarms
      // and unlocks it.
      isStopButton = true;
      LockWidgets (true);
      UISlotController.instance.Spin ();
    }
  }

  /// <summary>
  /// Locking disables the button and turns off vertex gradients on its TextMeshPro children;
  /// unlocking reverses both.
  /// </summary>
  void LockWidgets( bool _lock )
  {
    if( _lock )
    {
      button.isEnabled = false;
      foreach( Transform t in button.transform )
      {
                TMPro.TextMeshPro label;
                if (label = t.GetComponent<TMPro.TextMeshPro>())
                    label.enableVertexGradient = false;
      }

    } else {
            button.isEnabled = true;
            foreach (Transform t in button.transform)
            {
                TMPro.TextMeshPro label;
                if (label = t.GetComponent<TMPro.TextMeshPro>())
                    label.enableVertexGradient = true;
            }
        }
  }

  void OnDestroy()
  {
    UISlotController.OnSpinCancelEvent -= OnSpinCancelEvent;
    UISlotController.OnSpinEvent -= OnSpinEvent;
    UISlotController.OnStopEvent -= OnStopEvent;
    UISlotController.OnCanStopEvent -= OnCanStopEvent;
    }
}
