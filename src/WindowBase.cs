/*
 * Base behaviour for popup windows. Awake sets the shadow alpha and shrinks the window to 1%
 * scale; show plays an open sound and starts the window_show scale tween, and hide plays a close
 * sound and starts the window_hide tween. When that tween ends, OnEndHide tells WindowManager and
 * the close callback, then destroys the object. Input to CardDeckInterface is off from show until
 * OnWindowClose. Subclasses override the virtual hooks for type, shadow alpha, init and back
 * handling.
 */
using UnityEngine;

public class WindowBase : MonoBehaviour
{
  public string sound_name_open = string.Empty;
  public string sound_name_close = string.Empty;
  public bool custom_sound_open = false;
  public bool custom_sound_close = false;

  public WindowData windowData;

  public Transform window;
  public UISprite backgound_shadow;

  internal System.Action<WindowData> OnWindowCloseAction;

  internal virtual float get_shadow_alfa()
  {
    return 0.66f;
  }

  internal virtual bool CanShowBanner()
  {
    return false;
  }

  public virtual EGameWindow GetWindowType()
  {
    return EGameWindow.wnd_invalid;
  }
  public virtual bool OnlyOneInList(){
    return true;
  }

  public virtual void Init(object init_params)
  {
    
  }

  void Awake()
  {
    if (backgound_shadow != null)
    {
      TweenAlpha.Begin(backgound_shadow.gameObject, 0.0f, get_shadow_alfa());
    }

    if (window != null)
    {
      window.transform.localScale = new Vector3(0.01f, 0.01f, 1);
    }
  }

  public void show()
  {
    CardDeckInterface.isListenInput = false;

    // With the custom flag set, an empty name plays nothing; otherwise the default open sound
    // plays.
    if (custom_sound_open)
    {
      if (sound_name_open != string.Empty)
        SoundManager.PlayFX(sound_name_open, false);
    }
    else
      SoundManager.PlayFX("window-open", false);
    
    if (window != null)
    {
      var tp = SlotTweenScale.Begin(window.gameObject, ETweenType.window_show, Vector3.one);
            tp.eventReciever = this.gameObject;
            tp.functionName = "OnWindowShow";
    }
        else
        {
            
            // Without a window transform there is no tween, so OnWindowShow runs at once.
            OnWindowShow();
    }
  }

  /// <summary>
  /// The settings window shows a banner ad unless "disable ads" is set; OnEndHide hides the banner
  /// under the same condition.
  /// </summary>
  public virtual void OnWindowShow()
  {
    if( GetWindowType ().Equals (EGameWindow.wnd_settings) && !World.GetBool("disable ads"))
      GoogleAdsHandler.ShowBanner();
      }

  public virtual void hide()
  {
        hideS("OnEndHide");
    }

  /// <summary>
  /// functionName is the method the tween calls when it ends, so callers can send the finish to a
  /// step other than OnEndHide. Without a window, OnEndHide runs directly and functionName is not
  /// used.
  /// </summary>
  public virtual void hideS(string functionName)
  {
    if (custom_sound_close)
    {
      if (sound_name_close != string.Empty)
        SoundManager.PlayFX(sound_name_close, false);
    }
    else
      SoundManager.PlayFX("window-close", false);

    if (backgound_shadow != null)
    {
      TweenAlpha.Begin(backgound_shadow.gameObject, 0.0f, get_shadow_alfa());
    }

    if (window != null)
    {
      var tp = SlotTweenScale.Begin(window.gameObject, ETweenType.window_hide, Vector3.one);
      tp.eventReciever = this.gameObject;
      tp.functionName = functionName;
    }
    else
        {
            
            OnEndHide();
        }
    }

  public void OnEndHide()
  {
    // The subclass hook runs first, then WindowManager and the close callback; the object is
    // destroyed only after all of them.
    OnWindowClose();
    WindowManager.OnWindowClose( this );
    if( OnWindowCloseAction != null )
      OnWindowCloseAction(windowData);

    if (GetWindowType().Equals(EGameWindow.wnd_settings) && !World.GetBool("disable ads"))
     GoogleAdsHandler.HideBanner();

    Destroy(gameObject);
  }

  public virtual void OnWindowClose()
  {
    CardDeckInterface.isListenInput = true;
    }

  /// <summary>
  /// The default back action closes the window as hide does.
  /// </summary>
  public virtual void OnBack()
  {
    hide();
  }
}
