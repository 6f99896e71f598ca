using System;
using System.Threading;
using System.Threading.Tasks;
using Firebase.Database;

/// <summary>
/// The player's state. The login loads it through the set_ methods; the game changes it through
/// the update_ methods, which write each change to users/&lt;id&gt; under the keys the login reads
/// (money, experience, level, bet, next_bonus_time, bonus_counter).
/// </summary>
public class Player
{
    /// <summary>
    /// PlayerPrefs key: the spins between two interstitials.
    /// </summary>
    public const string AD_EVERY_SPIN = "AD_EVERY_SPIN";

    public static event Action<int, bool> onFreeSpinCountChanged;
    public static event Action<int> onLevelUpdated;
    public static event Action<int> onLinesCountUpdated;
    public static event Action<float, float> onPlayerBetChanged;
    public static event Action<EExtraMarkType, int> onExtraMarksCountChanged;
    public static event Action onBoostChanged;

    static readonly DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// The uploads of the last spin and their token sources, paired by index; an entry is null
    /// for an upload the spin did not make.
    /// </summary>
    public Task[] currentTasks;
    public CancellationTokenSource[] currentTokenSources = new CancellationTokenSource[0];

    float monets = GameData.start_coins;
    float experience = 0;
    int level = 1;
    float last_bet = GameData.min_bet(1);
    int last_bet_lines = 1;
    float total_bets = 0;
    float total_wins = 0;
    int play_times = 0;
    int free_spins_count = 0;
    int extra_bonus_count = 0;
    int extra_wild_count = 0;
    int extra_scatter_count = 0;
    int boost_counter = 0;
    DateTime next_bonus_time = epochStart;
    int bonus_counter = 0;
    DateTime triple_level_bonus_time = epochStart;
    DateTime double_earnings_time = epochStart;
    DateTime double_bonuses_time = epochStart;

    Task monets_task;
    Task experience_task;

    /// <summary>
    /// Guests are kept under AnonymousRealUserId, signed-in accounts under their UserId.
    /// </summary>
    Task save(string key, object value)
    {
        string id = World.user == null || World.user.IsAnonymous ? World.AnonymousRealUserId : World.user.UserId;
        return FirebaseDatabase.DefaultInstance.RootReference.Child("users").Child(id).Child(key).SetValueAsync(value);
    }

    static int epoch_seconds(DateTime time)
    {
        return (int)(time - epochStart).TotalSeconds;
    }

    public float get_monets()
    {
        return monets;
    }

    public void set_monets(float value)
    {
        monets = value;
    }

    public void update_monets(float delta)
    {
        monets += delta;
        monets_task = save("money", monets);
    }

    /// <summary>
    /// Rounds the balance up to whole coins.
    /// </summary>
    public void ceil_monets()
    {
        monets = (float)Math.Ceiling(monets);
        monets_task = save("money", monets);
    }

    public float get_last_bet()
    {
        return last_bet;
    }

    public void set_last_bet(float bet)
    {
        float old_bet = last_bet;
        last_bet = bet;
        if (onPlayerBetChanged != null)
        {
            onPlayerBetChanged(old_bet, bet);
        }
    }

    public int get_last_bet_lines()
    {
        return last_bet_lines;
    }

    public void set_last_bet_lines(int lines)
    {
        last_bet_lines = lines;
        if (onLinesCountUpdated != null)
        {
            onLinesCountUpdated(lines);
        }
    }

    /// <summary>
    /// The spin's uploads, made just after its charge and experience: the charge (none in a free
    /// spin), the experience and the bet. The reels keep turning until UIBaraban.OnSeccsses has
    /// counted each success; a cancelled token drops its count.
    /// </summary>
    public void upload_last_bet()
    {
        currentTasks = new Task[3];
        currentTokenSources = new CancellationTokenSource[3];
        UIBaraban.countTime = false;

        if (free_spins_count == 0)
        {
            watch_upload(0, monets_task);
        }
        watch_upload(1, experience_task);
        watch_upload(2, save("bet", last_bet));
    }

    void watch_upload(int index, Task task)
    {
        CancellationTokenSource source = new CancellationTokenSource();
        currentTasks[index] = task;
        currentTokenSources[index] = source;
        // No scheduler given: the continuation runs on the frame loop's thread, as the UI needs.
        task.ContinueWith(t =>
        {
            if (t.Status == TaskStatus.RanToCompletion)
            {
                UIBaraban.OnSeccsses();
            }
        }, source.Token);
    }

    public int get_level()
    {
        return level;
    }

    public void set_level(int value)
    {
        level = value;
    }

    /// <summary>
    /// One level up: pays the level's coins (three times while the triple level bonus runs) and
    /// returns the new level.
    /// </summary>
    public int update_level()
    {
        level++;
        save("level", level);
        update_monets(GameData.levelup_coins(level) * (is_running(triple_level_bonus_time) ? 3 : 1));
        if (onLevelUpdated != null)
        {
            onLevelUpdated(level);
        }
        return level;
    }

    /// <summary>
    /// Experience within the current level.
    /// </summary>
    public float get_experience()
    {
        return experience;
    }

    public void set_experience(float value)
    {
        experience = value;
    }

    public void update_experience(float delta)
    {
        experience += delta;
        experience_task = save("experience", experience);
    }

    /// <summary>
    /// The value kept under "experience": experience restarts at each level, so it is the
    /// experience of the current level.
    /// </summary>
    public float get_total_expirience()
    {
        return experience;
    }

    public void update_total_bets(float bet)
    {
        total_bets += bet;
    }

    public void update_total_wins(float win)
    {
        total_wins += win;
    }

    public void update_play_times()
    {
        play_times++;
    }

    public int get_free_spins_count()
    {
        return free_spins_count;
    }

    /// <summary>
    /// Raises onFreeSpinCountChanged even when the count is unchanged, so the panels refresh.
    /// </summary>
    public void set_free_spins_count(int count, bool start)
    {
        free_spins_count = count;
        if (onFreeSpinCountChanged != null)
        {
            onFreeSpinCountChanged(count, start);
        }
    }

    public int get_extra_bonus_count()
    {
        return extra_bonus_count;
    }

    public int get_extra_wild_count()
    {
        return extra_wild_count;
    }

    public int get_extra_scatter_count()
    {
        return extra_scatter_count;
    }

    public void update_extra_bonus_count(int delta)
    {
        extra_bonus_count += delta;
        extra_marks_changed(EExtraMarkType.bonus, extra_bonus_count);
    }

    public void update_extra_wild_count(int delta)
    {
        extra_wild_count += delta;
        extra_marks_changed(EExtraMarkType.wild, extra_wild_count);
    }

    public void update_extra_scatter_count(int delta)
    {
        extra_scatter_count += delta;
        extra_marks_changed(EExtraMarkType.scatter, extra_scatter_count);
    }

    void extra_marks_changed(EExtraMarkType type, int count)
    {
        if (onExtraMarksCountChanged != null)
        {
            onExtraMarksCountChanged(type, count);
        }
    }

    /// <summary>
    /// The multiplier of the next win: the one-time counter, at least 2 while double earnings
    /// runs.
    /// </summary>
    public int get_boost_counter()
    {
        return is_running(double_earnings_time) ? Math.Max(boost_counter, 2) : boost_counter;
    }

    public void set_boost_counter(int value)
    {
        boost_counter = value;
        boost_changed();
    }

    void boost_changed()
    {
        if (onBoostChanged != null)
        {
            onBoostChanged();
        }
    }

    /// <summary>
    /// A booster runs until its end time.
    /// </summary>
    static bool is_running(DateTime end_time)
    {
        return end_time > TimerManager.timeNow;
    }

    DateTime start_booster(string key, bool save_time)
    {
        DateTime end_time = TimerManager.timeNow.AddHours(GameData.booster_hours);
        if (save_time)
        {
            save(key, epoch_seconds(end_time));
        }
        return end_time;
    }

    /// <summary>
    /// The reset_*_time methods start a booster now; the bool also writes its end time.
    /// </summary>
    public void reset_triple_level_bonus_time(bool save_time)
    {
        triple_level_bonus_time = start_booster("triple_level_bonus_time", save_time);
    }

    public void reset_double_earnings_time(bool save_time)
    {
        double_earnings_time = start_booster("double_earnings_time", save_time);
        boost_changed();
    }

    public void reset_double_bonuses_time(bool save_time)
    {
        double_bonuses_time = start_booster("double_bonuses_time", save_time);
    }

    /// <summary>
    /// The time (UTC) the next timed bonus is ready.
    /// </summary>
    public DateTime get_next_bonus_time()
    {
        return next_bonus_time;
    }

    public void set_bonus_time(int seconds)
    {
        next_bonus_time = epochStart.AddSeconds(seconds);
    }

    /// <summary>
    /// The next bonus is three hours on; save_time also writes it (a new record carries it
    /// instead).
    /// </summary>
    public void reset_next_bonus_time(bool save_time)
    {
        next_bonus_time = TimerManager.timeNow.AddHours(GameData.bonus_hours);
        if (save_time)
        {
            save("next_bonus_time", epoch_seconds(next_bonus_time));
        }
    }

    public int get_bonus_counter()
    {
        return bonus_counter;
    }

    public void set_bonus_counter(int value)
    {
        bonus_counter = value;
    }

    /// <summary>
    /// One more bonus taken: 0 to 3, then back to 0 after the wheel.
    /// </summary>
    public void update_bonus_counter(bool save_counter)
    {
        bonus_counter = (bonus_counter + 1) % 4;
        if (save_counter)
        {
            save("bonus_counter", bonus_counter);
        }
    }

    /// <summary>
    /// The timed bonus, doubled while double bonuses runs.
    /// </summary>
    public float get_bonus_coins()
    {
        return GameData.bonus_coins * (is_running(double_bonuses_time) ? 2 : 1);
    }
}
