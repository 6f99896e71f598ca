/*
 * Animates one spinning reel and, through static members, coordinates all reels and the network
 * checks made during a spin. InitMarkList splits incoming marks into the visible result and a
 * filler strip. Spin starts a long TweenValue whose values RotationEvent turns into sprite
 * movement, wrapping sprites that pass the finish edge and giving each the next mark. When
 * Update's countdown ends, InitStopRotation queues the final strip; GetNextSprite then starts an
 * overshoot tween, OnTweenFinish backs up, and OnEndTweenBackRotation raises OnBarababanStop.
 * Static countTime, openWindow and isAddDistance are shared by every reel.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Threading;
using UnityEngine.Events;
using UnityEngine.UI;


public class UIBaraban : MonoBehaviour
{
    /// <summary>
    /// Shared by all reels. While true, Update counts time_rotation down; while false, the time
    /// grows instead and the stop is held off. OnSeccsses and OnCancel set it back to true.
    /// </summary>
    public static bool countTime = true;

    public int id = 0;
    public Vector2 visible_size = Vector2.one;
    public ERotateDirection rotateDirection;
    /// <summary>
    /// Number of visible cells, which is also how many marks InitMarkList keeps as the result.
    /// </summary>
    public int sprite_count = 3;

    /// <summary>
    /// Filler strip: cycled by currentMarkInList while spinning, then consumed from the front once
    /// stopping.
    /// </summary>
    private List<MarkInfo> marksList = new List<MarkInfo>();
    private List<MarkInfo> marksResult = new List<MarkInfo>();

    /// <summary>
    /// Sprites in layout order. Index 0 is the lead that RotationEvent moves, the others are spaced
    /// below it, and a wrapped sprite moves to index 0.
    /// </summary>
    private List<UIBarabanSprite> spriteList = new List<UIBarabanSprite>();

    internal Rect visible_rect = new Rect();

    internal Vector3 start_position = Vector3.zero;
    internal Vector3 finish_position = Vector3.zero;
    internal Vector3 last_delta_position = Vector3.zero;


    internal enum ERotationMode
    {
        start_rotation,
        rotation,
        stop_rotation,
    }

    internal ERotationMode rotationMode = ERotationMode.rotation;

    /// <summary>
    /// Overshoot distance: the stop tween runs this far past the final position, and OnTweenFinish
    /// brings the reel back by the same amount.
    /// </summary>
    float backRotationDelta = 30;

    int currentMarkInList = 0;

    /// <summary>
    /// Static, so the speed and spin-up time set by SetSpeed or Awake apply to every reel.
    /// </summary>
    static float speed_rotation;

    static float time_change;

    bool canStop = true;
    /// <summary>
    /// While this is true and countTime is false, Update pushes the tween's end further out so the
    /// reel keeps spinning; distanceAdded totals that extension for the timeout check.
    /// </summary>
    public static bool isAddDistance = false;

    float distanceAdded;
     
    /// <summary>
    /// Shared guard that lets only one error or connection window open per spin.
    /// </summary>
    static bool openWindow = false;

    /// <summary>
    /// Stop sound pool: OnTweenFinish draws from it without repeats until all five are used.
    /// </summary>
    List<char> barbansSoundsNumbers = new List<char>
    {
        '1',
        '2',
        '3',
        '4',
        '5'
    };
     

    // эта функция вытаскивает ту часть списка, которую должен был получить реально пользователь.
    internal List<MarkInfo> GetMarksResult()
    {
        return this.marksResult;
    }
    internal List<UIBarabanSprite> GetSpritesResult()
    {
        // Returns a copy of the first sprite_count sprites, so callers can change the list without
        // touching spriteList.
        return new List<UIBarabanSprite>(this.spriteList.GetRange(0, this.sprite_count));
    }


    public void Generate(List<MarkInfo> initSprites)
    {
        if (this.rotateDirection == ERotateDirection.None)
        {
            throw new System.Exception("Incorrect Rotate Direction");
        }

        // CalcProperties must come first, because GenerateSprite places sprites from
        // finish_position and the cell size. Inserting at 0 reverses the order, so the last
        // initial mark ends up at index 0.
        UIBarabanTools.CalcProperties(this);

        for (int i = 0; i < initSprites.Count; ++i)
        {
            this.spriteList.Insert(0, UIBarabanTools.GenerateSprite(this, initSprites[i], i));
        }
    }


    public static void SetSpeed(float value)
    {
        // Example: a value of 1 gives 2500 units per second and a spin-up change of -1 s; a value
        // of 0 gives 1500 and +1 s. The value is stored so that Awake can restore it, with 1 as
        // the default.
        speed_rotation = 1500f + value * 1000f;
        time_change = 1f - value * 2f;

        PlayerPrefs.SetFloat("SPEED", value);
    }

    void Awake()
    {
        float curValue = PlayerPrefs.GetFloat("SPEED", 1);

        speed_rotation = 1500f + curValue * 1000f;
        time_change = 1f - curValue * 2f;
    }


    // получить и повесить новую метку
    bool GetNextSprite(UIBarabanSprite sprite)
    {
        // An empty strip returns false, so RotationEvent leaves the sprite where it is in
        // spriteList. When sprite_count + 1 marks remain, the stop strip is nearly used up, and
        // the long spin tween gives way to one that carries the reel to its final place plus the
        // overshoot.
        if (this.marksList.Count > 0)
        {
            //если метки закончились
            if (this.marksList.Count == this.sprite_count + 1)
            {
                //расчет дельты, за которую вычисляется, как далеко крутить
                float deltaBack = this.start_position.y - this.finish_position.y - (this.start_position.y - sprite.transform.localPosition.y) + this.backRotationDelta;

                //время обратного полета с настоящим моментом
                TweenValue tween = TweenValue.Begin(this.gameObject, deltaBack / speed_rotation, deltaBack);
                // The distance deltaBack reduces to sprite.y - finish.y + backRotationDelta.
                // Example: with finish at -340 and a sprite just wrapped to 330, it is 330 + 340 +
                // 30 = 700 units, run in 700 / speed_rotation seconds.
                tween.method = UITweener.Method.Linear;
                //что вызывать, если закончил
                tween.callWhenFinished = "OnTweenFinish";
                // The new tween counts up from 0, so last_pos is reset as well; RotationEvent's
                // next delta then stays a small step instead of a jump.
                tween.from = 0;
                // позиция назад
                this.last_pos = 0;
            }

            // Once stopping, marks are removed from the front, which shrinks the strip toward the
            // sprite_count + 1 trigger; before that they are cycled by index.
            MarkInfo markInfo = null;

            //просто берем следующую картинку
            if (this.rotationMode == ERotationMode.stop_rotation)
            {
                markInfo = this.marksList[0];
                this.marksList.RemoveAt(0);
            }
            else
            {
                markInfo = this.marksList[this.currentMarkInList];
                this.currentMarkInList++;
                //если метки закончились, то возвращать их в начало
                if (this.currentMarkInList >= this.marksList.Count)
                {
                    this.currentMarkInList = 0;
                }
            }


            // Setting markInfo also resets the cell's animation and its event subscriptions.
            sprite.markInfo = markInfo;
            sprite.atlas = markInfo.spriteAtlas;
            sprite.spriteName = markInfo.spriteName;
            sprite.MakePixelPerfect();
            return true;
        }

        return false;
    }



    // добавление меток на барабаны
    public void InitMarkList(List<MarkInfo> spriteList)
    {
        // Takes the last sprite_count entries off the caller's list in their original order and
        // keeps the rest, the same list object, as the strip. The list must hold at least
        // sprite_count entries. Example: ten marks a to j with 3 cells give a result of h, i, j
        // and a strip of a to g.
        this.marksResult.Clear();
        //скопировать по размеру барабана
        for (int i = 0; i < this.sprite_count; ++i)
        {
            this.marksResult.Insert(0, spriteList[spriteList.Count - 1]);
            spriteList.RemoveAt(spriteList.Count - 1);
        }
        //скопировать и остаток
        this.marksList = spriteList;
    }

    //запуск процесса
    public void Spin(float time_rotation, float delay)
    {
        // Resets the per-spin state that Update reads. openWindow and isAddDistance are static, so
        // any reel's Spin resets them for all reels.
        isAddDistance = false;
        distanceAdded = 0;

        openWindow = false;
        this.canStop = true;
        // Example at speed 1: a request of 2 s plus -1 gives 1 s before the stop begins.
        this.time_rotation = time_rotation + time_change; //добавка времении на раскручку
        this.rotationMode = ERotationMode.start_rotation; 
        this.currentMarkInList = 0; 
        this.last_pos = 0;

        // The 20 s tween to 20 * speed_rotation is an upper bound; Update treats reaching 19.9 *
        // speed_rotation as a timeout. The delay staggers the reels' starts.
        TweenValue tween = TweenValue.Begin(this.gameObject, 20, 20 * speed_rotation);
        tween.from = 0;
        tween.delay = delay;
        tween.ActionValue = RotationEvent;
    }

    //переход в другие окна и выход в бекграунд
    void OnApplicationPause(bool pauseStatus)
    {
        // Freezes the tween while the app is in the background. countTime false keeps the stop
        // from starting on return. The resume gives back what the pause found: countTime is
        // shared, so each reel keeps the value it found and the countdown runs again only if it ran
        // before; reels frozen by a connection window stay frozen.
        isPaused = pauseStatus;

        if (gameObject.GetComponent<TweenValue>())
        {
            if (isPaused)
            {
                countTimeOnPause = countTime;
                tweenOnPause = gameObject.GetComponent<TweenValue>().enabled;
            }
            countTime = !isPaused && (countTime || countTimeOnPause);

            gameObject.GetComponent<TweenValue>().enabled = !isPaused && tweenOnPause;
        }
    }


    //каждый кадр рассчитывает положение следующей метки.
    void RotationEvent(object pos)
    {
        // pos grows, so delta is negative and the sprites move down along y by the distance
        // covered since the last call.
        Vector3 delta = new Vector3(0, last_pos - (float)pos, 0);
        last_pos = (float)pos;
        Vector3 new_pos = Vector3.zero;

        for (int i = 0; i < spriteList.Count; ++i)
        {
            UIBarabanSprite sprite = spriteList[i];
            // Only the lead sprite moves by delta; each other sprite is placed i cells
            // (visible_size.y / sprite_count each) below the lead, so the spacing stays fixed.
            if (i == 0)
            {
                sprite.transform.localPosition += delta;
                new_pos = sprite.transform.localPosition;
            }
            else
            {
                sprite.transform.localPosition =
                        new_pos + new Vector3(0, -(visible_size.y / sprite_count) * i, 0);
            }


            // A sprite past the finish edge is wrapped to the start and, if a mark was available,
            // moved to the front of spriteList to become the lead.
            if (UIBarabanTools.CheckSpritePosition(sprite, this))
            {
                i++;
                if (GetNextSprite(sprite))
                {
                    spriteList.Remove(sprite);
                    spriteList.Insert(0, sprite);
                }
            }
        }
    }
     
    //ожидание
    internal bool PrologRotation(float time)
    {
        // Blocks Stop and adds the given time to the countdown.
        this.canStop = false;
        this.time_rotation += time; //задержка меток

        return true;
    }

    public void Stop(float time_delay)
    {
        // Ignored once stopping, or after PrologRotation or InitStopRotation has cleared canStop.
        // Otherwise the remaining time is replaced, so the stop starts time_delay seconds after
        // this call.
        if (rotationMode == ERotationMode.stop_rotation || !canStop)
            return;

        time_rotation = time_delay;    //расчет времени начала остановки при запросе, а не по получении данных
    }

    //самый последний этап
    void InitStopRotation(float stop_time)
    {
        // Builds the final strip: the next five marks from the cycling position, followed by
        // marksResult. GetNextSprite consumes it from the front, so the result marks arrive last
        // and stay on screen. marksList must not be empty here.
        canStop = false;
        rotationMode = ERotationMode.stop_rotation;
        List<MarkInfo> newList = new List<MarkInfo>();
        //нужные метки в список
        for (int i = 0; i < 5; ++i)
        {
            newList.Add(this.marksList[currentMarkInList]);
            currentMarkInList++;

            if (currentMarkInList >= this.marksList.Count)
            {
                currentMarkInList = 0;
            }
        }

        marksResult.ForEach(mark => newList.Add(mark));
        marksList = newList;
    }
     

    public delegate void EventBaraban(UIBaraban baraban);
    /// <summary>
    /// Static event raised by each reel when its back rotation ends.
    /// </summary>
    public static event EventBaraban OnBarababanStop;


    float time_rotation = 0;
    float last_pos = 0;
    

    bool isPaused = false;
    bool countTimeOnPause = false;
    bool tweenOnPause = false;



    static int taskCount = 0;


    /*
     * Это каждый кадр приложения. 
     * проверяет результат задач заадач. является ли задача пустой
     * 
     * показывает оповещения
     */
    private void Update()
    {
        // Everything below runs only while the reel is still in its spinning phase.
        if (this.rotationMode == ERotationMode.start_rotation)
        {
            // A frame longer than 0.2 s counts as zero, so a stall or a return from the background
            // does not eat the spin time.
            if (countTime)
                time_rotation -= Time.deltaTime > 0.2f ? 0f : Time.deltaTime;
            else
            {
                // With countTime false the countdown runs backwards, which keeps the reel spinning
                // until OnSeccsses or OnCancel releases it.
                time_rotation += Time.deltaTime;
                if(isAddDistance)
                {
                    //вращение и расширение
                    distanceAdded += Time.deltaTime * speed_rotation;
                    GetComponent<TweenValue>().to += Time.deltaTime * speed_rotation;
                } 
            }

            //если барабан доигрался, до конца и еще есть бесепсойные задачи, то начать тотальную остановку барабанов/
            if (GetComponent<TweenValue>() && GetComponent<TweenValue>().enabled
              && GetComponent<TweenValue>().Value >= 19.9f * speed_rotation + distanceAdded)
            {

                // Timeout: the tween value has come within 0.1 s worth of spin distance of its
                // end, plus any added distance. All reels freeze, the config and player requests
                // are cancelled, and an error window opens whose action is OnCancel.
                StopBarbans();

                if (UISlotController.instance.configTokenSource != null)
                {
                    if (!UISlotController.instance.configTokenSource.Token.IsCancellationRequested)
                    {
                        UISlotController.instance.configTokenSource.Cancel();
                    }
                }

                foreach (CancellationTokenSource source in World.player.currentTokenSources)
                {
                    if (source != null)
                    {
                        if (!source.Token.IsCancellationRequested)
                        {
                            source.Cancel();
                        }


                    }
                }

                WindowManager.show_window(EGameWindow.wnd_error, new UnityAction(() => OnCancel()), null);
            }
            //если закончилось время вращения - ставим метку так-то и херачим время на остановку
            if (this.time_rotation <= 0)
            {
                // The countdown is over, so the reel switches to stopping and queues the final
                // strip.
                this.rotationMode = ERotationMode.stop_rotation;
                this.InitStopRotation(0.5f);
            }

            // Checks the player's tasks. The first faulted one logs its exception, cancels the
            // requests, freezes the reels and opens the error window; completed tasks are skipped;
            // a pending task with no network opens the connection-lost window. openWindow keeps
            // this to one window across all reels.
            if (World.player.currentTasks != null)
            {
                //для каждого таска провеять 
                for (int task = 0; task < World.player.currentTasks.Length; task++)
                {
                    //если выполнен то игнор

                    //если выдал ошибку то показать ошибку
                    if (World.player.currentTasks != null && World.player.currentTasks[task] != null)
                    {
                        if (!openWindow && World.player.currentTasks[task].IsFaulted)
                        {
                            Debug.LogError(World.player.currentTasks[task].Exception);
                            openWindow = true;

                            foreach (CancellationTokenSource source in World.player.currentTokenSources)
                            {
                                if (source != null)
                                {
                                    if (!source.Token.IsCancellationRequested)
                                    {
                                        source.Cancel();
                                    }
                                }
                            }

                            StopBarbans();


                            WindowManager.show_window(EGameWindow.wnd_error, new UnityAction(() => OnCancel()), null);

                            // Returns so that no further task is checked this frame.
                            return;
                        }
                        else if (World.player.currentTasks[task].IsCompleted)
                        {
                            continue;
                        }
                        else
                        {
                            //если не выполнен, то проверить инет. если инета нет, то дейстивть. возобновлять просто не заного     
                            if (!openWindow && Application.internetReachability == NetworkReachability.NotReachable)
                            {
                                openWindow = true;

                                List<CancellationTokenSource> tokenSources = new List <CancellationTokenSource>();

                                // Indexes currentTokenSources by the task index, so both arrays
                                // must have the same length.
                                for (int j = 0; j < World.player.currentTasks.Length; j++)
                                { 
                                    if (World.player.currentTokenSources[j] != null )
                                    {
                                        tokenSources.Add(World.player.currentTokenSources[j]);
                                    }
                                }



                                StopBarbans();

                                // The window receives the live token sources and then, in order,
                                // cancel, close, retry and freeze actions; the close action
                                // reopens the guard and stops distance extension.
                                WindowManager.show_window(EGameWindow.wnd_connection_lost, new object[] { tokenSources, 
                                                          new UnityAction(() => OnCancel()), 
                                                          new UnityAction(() => {openWindow = false; isAddDistance = false;}),
                                                          new UnityAction(() => OnRetry()),
                                                          new UnityAction(() => StopBarbans()) }, null);

                            }
                        }  
                    }
                }
            }
        }
    }


    public static void OnRetry()
    {
        // Restarts every reel's tween and, through isAddDistance, lets Update push the tween's end
        // further out while countTime is false.
        isAddDistance = true;
        foreach (UIBaraban b in UISlotController.instance.barabans)
        {
            if (b.GetComponent<TweenValue>())
            {
                b.GetComponent<TweenValue>().enabled = true;
            }
        }


    }
    public static void StopBarbans()
    {
        // Freezes every reel by disabling its tween, and stops distance extension.
        isAddDistance = false;

        foreach (UIBaraban b in UISlotController.instance.barabans)
        {
            if (b.GetComponent<TweenValue>())
            {
                b.GetComponent<TweenValue>().enabled = false;
            }
        }
    }

    public static void OnCancel()
    {
        // Releases countTime, cancels the config and player requests, turns off auto mode and
        // returns to the login screen.
        countTime = true;

        if (UISlotController.instance.configTokenSource != null)
        {
            if (!UISlotController.instance.configTokenSource.Token.IsCancellationRequested)
            {
                UISlotController.instance.configTokenSource.Cancel();
            }
        }

        foreach (CancellationTokenSource source in World.player.currentTokenSources)
        {
            if (source != null)
            {
                if (!source.Token.IsCancellationRequested)
                {
                    source.Cancel();
                }
            }
        }

        UISpinButton.AutoMode = false;
        ScreenManager.load_screen(EScreen.login);

    }


    public static void OnSeccsses()
    {
        // Counts finished requests. The third, or the second when the player has free spins,
        // resets the count, releases countTime and marks the upload as succeeded. Example with no
        // free spins: calls one and two do nothing, and call three releases.
        taskCount++;

        if (taskCount == 3 || (taskCount == 2 && World.player.get_free_spins_count() > 0))
        {
            taskCount = 0;
            countTime = true;
            UISlotController.instance.isUploadSucceed = true;
        }
    }


    /*
     * По окончанию вращения, барабан останавливается и включает звук.
     */

    // это событие барабана, он начал останавливаться, крутится обратно.
    void OnTweenFinish(UITweener sender)
    {
        // Picks a random remaining stop sound and removes it from the pool; after five stops the
        // pool refills, so no sound repeats within a set of five.
        char selectedSoundNumber = barbansSoundsNumbers[UnityEngine.Random.Range(0, barbansSoundsNumbers.Count)];

        SoundManager.PlayFX("Reels Stop " + selectedSoundNumber, true);
        barbansSoundsNumbers.Remove(selectedSoundNumber);

        if (barbansSoundsNumbers.Count == 0)
        {
            barbansSoundsNumbers = new List<char> {'1', '2', '3', '4', '5'};
        }

        // Back rotation: a 0.2 s tween from 0 to -30 gives positive deltas in RotationEvent, which
        // moves the sprites up 30 units to undo the overshoot.
        TweenValue tween = TweenValue.Begin(this.gameObject, 0.2f, -backRotationDelta);
        last_pos = 0;
        tween.from = 0;
        tween.callWhenFinished = "OnEndTweenBackRotation";
        tween.ActionValue = RotationEvent;
    }

    //заключительный
    void OnEndTweenBackRotation(UITweener sender)
    {
        
        // Removes the tween component from the reel before notifying subscribers.
        Destroy(sender);

        if (OnBarababanStop != null)
            OnBarababanStop(this);
    }


    //анимация меток что совпали
    internal void AnimateSprite(int id)
    {
        // Out-of-range ids are ignored here, and GetSpriteById returns null for them.
        if (this.spriteList.Count > id)
        {
            this.spriteList[id].Animate();
        }
    }

    internal UIBarabanSprite GetSpriteById(int id)
    {
        if (this.spriteList.Count > id)
        {
            return this.spriteList[id]; 
        }
        else
        {
            return null;
        }
    }

    internal Vector3 GetSpritePosition(int id)
    {
        // Only the Down direction is handled; every other direction gives zero. Cell id 0 is one
        // cell below start_position: with start at 340 and a cell of 170, ids 0, 1 and 2 sit at
        // 170, 0 and -170.
        switch (rotateDirection)
        {
            case ERotateDirection.Down:
                return this.transform.TransformPoint(this.start_position - new Vector3(0, (visible_size.y/this.sprite_count) * (id+ 1), 0));
            default:    return Vector3.zero;
        }
    }

    internal Vector3 GetSpriteLocalPosition(int id)
    {
        switch (rotateDirection)
        {
            case ERotateDirection.Down:
                return this.start_position - new Vector3(0, (visible_size.y / this.sprite_count) * (id + 1), 0);
            default: return Vector3.zero;
        }
    }

    private void OnDrawGizmos()
    {
        // Draws the visible area in the editor, in the reel's local space.
        Gizmos.matrix = this.transform.localToWorldMatrix;
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(Vector3.zero, visible_size);
    }
}
