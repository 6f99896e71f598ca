/*
 * Runs the login screen, from a Facebook or anonymous Firebase sign-in through the user's saved
 * record to the lobby. Each async step stores its continuation in currentTask, with a new
 * CancellationTokenSource, and most run on the captured synchronization context so they can touch
 * the UI. Update watches currentTask for lost connectivity or a faulted continuation and offers
 * CancelLoading, which signs out and restores the buttons. The loading slider only moves forward,
 * through 0.1, 0.33, 0.66, 0.77, 0.88 and 1, while replaceSentences rotates tips in the status
 * label.
 */
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using Firebase.Auth;
using Firebase.Database;
using Firebase.RemoteConfig;
using UnityEngine;
using System.Threading.Tasks;
using Facebook.Unity;

public class ScreenLogin : ScreenBase
{
	/// <summary>
	/// Static, so once Start has run it stays false for every later instance of this screen.
	/// </summary>
	private static bool firstTime = true;
	/// <summary>
	/// Shown in order from a random start; after the last entry the rotation wraps to the first.
	/// </summary>
	private static readonly string[] sentences =
	{
		"Awesome MEGA wins!",
		"30 Reel Slots and YOUR choice of line count!",
		" FREE Bonus Coin & Lucky Prize Wheel EVERY 3 hours",
		"Amazing HD graphics",
		"Level Up: Free coins, MORE lines, BIGGER bet max!",
		"Bonus game - choose a chest",
		"Double Down on your slot machine wins!",
		"Jackpot, auto-spins and free spins!",
		"Vegas and Wildcards",
		"Auto spins and Fast stop!",
		"Premium sound effects",
		"Mini games galore!!!"
	};

	/// <summary>
	/// Taken from World.instance.auth in Start and signed out by CancelLoading.
	/// </summary>
	private Firebase.Auth.FirebaseAuth auth;

	public GameObject loadingBar;
	private UISlider loadSlider;

	/// <summary>
	/// Replaced by each async stage, watched by Update, and set to null by CancelLoading so Update
	/// stops checking it.
	/// </summary>
	private Task currentTask = null;
	private CancellationTokenSource currentTokenSource = null;
	/// <summary>
	/// Keeps Update from opening a new window on every frame while one is showing; the
	/// notification's close action or CancelLoading clears it.
	/// </summary>
	public bool openWindow = false;

	/// <summary>
	/// Set only when a sign-in completes on this screen; ReloadUser then skips reloading the user.
	/// If Start found a session already in World.user, it stays false and the user is reloaded.
	/// </summary>
	private bool login = false;

	public UILabel statusLabel;

	public UIButton laterButton;
	public GameObject facebookButton;

	/// <summary>
	/// Stops a second rotation coroutine from being started, and ends the running loop once it is
	/// cleared.
	/// </summary>
	private bool isReplaceSentences = false;

	public override EScreen GetScreenType()
	{
		return EScreen.login;
	}

	/// <summary>
	/// Resumes loading at once when World.user already holds a session, with no button press.
	/// </summary>
	public override void Start()
	{
		SoundManager.StopBgMusic();

		firstTime = false;
		Dictionary<string,object> defaults = new Dictionary<string,object>();
		// A default of 1000, so SetNewUserComplete has a bonus value even if no remote value has
		// been fetched.
		defaults.Add("facebook_login_bonus", 1000.0);
		FirebaseRemoteConfig.SetDefaults(defaults);

		loadSlider = loadingBar.GetComponent<UISlider>();	
		auth = World.instance.auth;
		if (World.user != null)
		{
			loadTimer();
		}
	}

	/// <summary>
	/// Each cycle fades the label out over 0.25 s, sets the text, fades it back in over 0.25 s and
	/// then waits 5 s, so a sentence changes about every 5.5 s.
	/// </summary>
	private IEnumerator replaceSentences()
	{
		isReplaceSentences = true;
		int i = Random.Range(0, sentences.Length);
		do
		{
			TweenAlpha ta = TweenAlpha.Begin(statusLabel.gameObject, 0.25f, 0f);
			yield return new WaitForSeconds(0.25f);
			// CancelLoading may clear the flag during the fade; skipping the write leaves its
			// "LATER" text in place.
			if (isReplaceSentences)
			{
				statusLabel.text = sentences[i];
			}
			ta.PlayReverse();
			yield return new WaitForSeconds(0.25f);
			Destroy(ta);
			yield return new WaitForSeconds(5f);
			// With 12 sentences, an index of 11 goes to 12, equals the length and resets to 0.
			if (++i == sentences.Length)
			{
				i = 0;
			}
		} while (isReplaceSentences);
	}

	private void Update()
	{
		if (currentTask != null && !openWindow)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				openWindow = true;
				// The first action cancels the whole load. The second only clears openWindow, so
				// the check runs again on the next frame.
				WindowManager.show_window(EGameWindow.wnd_notification, new object[]
				{
					new List<CancellationTokenSource> { currentTokenSource },
					(UnityEngine.Events.UnityAction) (() =>
					{
						CancelLoading();
					}),
					(UnityEngine.Events.UnityAction) (() =>
					{
						openWindow = false;
					}),
					null,
					null,
				}, null);
			}
			// currentTask is the ContinueWith continuation, so it faults when a handler throws. A
			// failed sign-in, reload, read or record write is met inside the handlers instead.
			if (currentTask.IsFaulted)
			{
				openWindow = true;
				WindowManager.show_window(EGameWindow.wnd_error, (UnityEngine.Events.UnityAction) (() =>
				{
					CancelLoading();
				}), null);
			}
		}
	}

	/// <summary>
	/// Logs out of any current Facebook session before asking again for the three read permissions;
	/// the result goes to AuthCallback.
	/// </summary>
	public void OnFacebookLogin()
	{
		if (FB.IsLoggedIn)
		{
			FB.LogOut();
		}
		loadSlider.value = 0.0f;
		FB.LogInWithReadPermissions(
			new List<string>() { "public_profile", "email", "user_friends" },
			AuthCallback
		);
	}

	void AuthCallback(ILoginResult result)
	{
		// Success is judged by FB.IsLoggedIn, not by the result object. Cancellation or failure
		// resets the screen through CancelLoading.
		if (FB.IsLoggedIn)
		{
			// AccessToken class will have session details
			AccessToken aToken = AccessToken.CurrentAccessToken;
			// Print current access token's User ID
			Debug.Log(aToken.UserId);
			// Print current access token's granted permissions
			foreach (string perm in aToken.Permissions)
			{
				Debug.Log(perm);
			}
			// Stores the Facebook user id under "FacebookTokenId" before Firebase sign-in begins.
			PlayerPrefs.SetString("FacebookTokenId", aToken.UserId);
			handleFacebookAccessToken(aToken.TokenString);
		}
		else
		{
			Debug.Log("User cancelled login");
			CancelLoading();
		}
	}

	private void handleFacebookAccessToken(string aToken)
	{
		laterButton.isEnabled = false;
		loadingBar.SetActive(true);
		facebookButton.SetActive(false);
		if (!isReplaceSentences)
		{
			StartCoroutine(replaceSentences());
		}

		try
		{
			// Turns the Facebook token string into a Firebase credential. The catch below handles
			// only exceptions thrown while the call is being set up; a failed sign-in reaches
			// OnLoginComplete as a faulted task.
			Credential credential = FacebookAuthProvider.GetCredential(aToken);

			currentTokenSource = new CancellationTokenSource();
			currentTask = auth.SignInWithCredentialAsync(credential).ContinueWith(task =>
				{
					OnLoginComplete(task as Task<FirebaseUser>);
				}, currentTokenSource.Token, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
		}
		catch (System.Exception e)
		{
			Debug.LogError(e.Message);
			CancelLoading();
		}
	}

	/// <summary>
	/// Runs the same UI setup and continuation as the Facebook path, but signs in anonymously.
	/// </summary>
	public void OnGuestLogin()
	{
		if (!isReplaceSentences)
		{
			StartCoroutine(replaceSentences());
		}
		laterButton.isEnabled = false;
		loadingBar.SetActive(true);
		facebookButton.SetActive(false);
		loadSlider.value = 0.0f;
		try
		{
			currentTokenSource = new CancellationTokenSource();
			currentTask = auth.SignInAnonymouslyAsync().ContinueWith(task =>
			{
				OnLoginComplete(task as Task<FirebaseUser>);
			}, currentTokenSource.Token, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
		}
		catch (System.Exception e)
		{
			Debug.LogError(e.Message);
			CancelLoading();
		}
	}

	private void OnLoginComplete(Task<FirebaseUser> authTask)
	{
		// A faulted or cancelled sign-in resets the screen first and then shows the error window.
		if (authTask.IsFaulted || authTask.IsCanceled)
		{
			CancelLoading();
			WindowManager.show_window(EGameWindow.wnd_error, null, null);
			return;
		}

		loadSlider.value = 0.1f;

		login = true;
		loadTimer();
	}

	public void CancelLoading()
	{
		// Detaches TimerManager.instance.GetInternetTime from "time/dateNow", so a later attempt
		// does not leave a second handler attached.
		FirebaseDatabase.DefaultInstance.GetReference("time").Child("dateNow").ValueChanged -= TimerManager.instance.GetInternetTime;
		openWindow = false;
		auth.SignOut();
		isReplaceSentences = false;
		statusLabel.text = "[u]LATER[/u]";
		laterButton.isEnabled = true;
		loadingBar.SetActive(false);
		facebookButton.SetActive(true);
		currentTask = null;
		currentTokenSource = null;
	}

	/// <summary>
	/// Raises the slider to at least 0.33, so 0.1 after sign-in becomes 0.33, and then calls
	/// TimerManager.StartTime.
	/// </summary>
	private void loadTimer()
	{
		if (!isReplaceSentences)
		{
			StartCoroutine(replaceSentences());
		}
		laterButton.isEnabled = false;
		loadingBar.SetActive(true);
		facebookButton.SetActive(false);
		if (loadSlider.value < 0.33f)
		{
			loadSlider.value = 0.33f;
		}
		TimerManager.StartTime ();
	}

	/// <summary>
	/// When login is false, the session came from Start and is reloaded first; LoadingUsers then
	/// receives the reload task and checks it. After a fresh sign-in, LoadingUsers starts with no
	/// task.
	/// </summary>
	public void ReloadUser()
	{
		if (loadSlider.value < 0.66f)
		{
			loadSlider.value = 0.66f;
		}
		if (!login)
		{
			currentTokenSource = new CancellationTokenSource();
			currentTask = World.user.ReloadAsync().ContinueWith<Coroutine>((task =>
			{
				return StartCoroutine(LoadingUsers(task));
			}), currentTokenSource.Token, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
		}
		else
		{
			StartCoroutine(LoadingUsers());
		}
	}

	/// <summary>
	/// Stops on a failed reload. It downloads assets only while "finish_download_1" is unset, waits
	/// for AssetsDownloader.DownloadTasks to empty, and then checks the flag again.
	/// </summary>
	public IEnumerator LoadingUsers(Task reloadTask = null)
	{
		if ( reloadTask != null )
		{
			if (reloadTask.IsFaulted || reloadTask.IsCanceled)
			{
				CancelLoading();
				WindowManager.show_window(EGameWindow.wnd_error, null, null);
				yield break;
			}
		}

		if (!World.GetBool("finish_download_1"))
		{
			AssetsDownloader.Download(null, null, 1);
			if (loadSlider.value < 0.77f)
			{
				loadSlider.value = 0.77f;
			}
			
			yield return new WaitUntil(() =>
			{
				return AssetsDownloader.DownloadTasks.Count == 0;
			});

			// The flag is still unset after the queue emptied, so loading is cancelled without an
			// error window.
			if (!World.GetBool("finish_download_1"))
			{
				CancelLoading();
				yield break;
			}
		}

		yield return new WaitForSeconds(1f);
		if (loadSlider.value < 0.88f)
		{
			loadSlider.value = 0.88f;
		}

		try
		{
			currentTokenSource = new CancellationTokenSource();
			// Reads the whole "users" node; LoadingUsersComplete looks up the record it needs by
			// key.
			currentTask = FirebaseDatabase.DefaultInstance.GetReference("users").GetValueAsync().ContinueWith<Coroutine>((task) =>
			{
				return StartCoroutine(LoadingUsersComplete(task as Task<DataSnapshot>));
			}, currentTokenSource.Token, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
		}
		catch (System.Exception e)
		{
			Debug.LogError(e);
			CancelLoading();
		}
	}

	public IEnumerator LoadingUsersComplete(Task<DataSnapshot> getTask)
	{
		if (getTask.IsFaulted || getTask.IsCanceled)
		{
			CancelLoading();
			WindowManager.show_window(EGameWindow.wnd_error, null, null);
			yield break;
		}
		DataSnapshot snapshot = getTask.Result;
		// "facebook_user" under the device id links this device to a Facebook uid written by an
		// earlier Facebook login.
		DataSnapshot facebookUser = snapshot.Child(SystemInfo.deviceUniqueIdentifier).Child("facebook_user");
		
		// An anonymous session on a linked device loads the Facebook account's record. Without a
		// link, it uses the device id as its key.
		if (World.user.IsAnonymous)
		{
			World.AnonymousRealUserId = SystemInfo.deviceUniqueIdentifier;
			if (facebookUser.Exists)
			{
				World.AnonymousRealUserId = facebookUser.Value.ToString();
			}
		}
		else
		{
			// A Facebook login on an unlinked device copies the device record's stats into the
			// player, then links the device to this uid.
			if (!facebookUser.Exists)
			{
				DataSnapshot user = snapshot.Child(SystemInfo.deviceUniqueIdentifier);
				if (user.Exists)
				{
					World.player.set_experience(float.Parse(user.Child("experience").Value.ToString()));
					World.player.set_level(int.Parse(user.Child("level").Value.ToString()));
					World.player.set_monets(float.Parse(user.Child("money").Value.ToString()));
					World.player.set_last_bet(float.Parse(user.Child("bet").Value.ToString()));
					World.player.set_bonus_time(int.Parse(user.Child("next_bonus_time").Value.ToString()));
					World.player.set_bonus_counter(int.Parse(user.Child("bonus_counter").Value.ToString()));
				}

				currentTokenSource = new CancellationTokenSource();
				currentTask = FirebaseDatabase.DefaultInstance
								.RootReference
								.Child("users")
								.Child(SystemInfo.deviceUniqueIdentifier)
								.Child("facebook_user")
								.SetValueAsync(World.user.UserId).ContinueWith(task => task.Wait(),
									currentTokenSource.Token
								);

				yield return new WaitUntil(() =>
				{
					return currentTask.IsCompleted;
				});

				if (currentTask.IsFaulted || currentTask.IsCanceled)
				{
					yield break;
				}
			}
		}
		// The existence check uses the device id for anonymous users, but the record read below
		// uses AnonymousRealUserId.
		if (snapshot.Child(World.user.UserId).Exists || (World.user.IsAnonymous && snapshot.Child(SystemInfo.deviceUniqueIdentifier).Exists))
		{
			if (loadSlider.value < 1f)
			{
				loadSlider.value = 1f;
			}
			yield return new WaitForSeconds(1f);

			DataSnapshot user = World.user.IsAnonymous ? snapshot.Child(World.AnonymousRealUserId) : snapshot.Child(World.user.UserId);
			// Each field is read as text and parsed into the player's type.
			World.player.set_experience(float.Parse(user.Child("experience").Value.ToString()));
			World.player.set_level(int.Parse(user.Child("level").Value.ToString()));
			World.player.set_monets(float.Parse(user.Child("money").Value.ToString()));
			World.player.set_last_bet(float.Parse(user.Child("bet").Value.ToString()));
			World.player.set_bonus_time(int.Parse(user.Child("next_bonus_time").Value.ToString()));
			World.player.set_bonus_counter(int.Parse(user.Child("bonus_counter").Value.ToString()));
			ScreenManager.load_screen(EScreen.lobby, false, false);
			yield break;
		}
		else
		{
			// With no record under the uid, SetNewUser writes the player's current stats,
			// including any just copied from the device record.
			SetNewUser();
		}
	}

	public void SetNewUser()
	{
		if (loadSlider.value < 1f)
		{
			loadSlider.value = 1f;
		}
		World.player.reset_next_bonus_time(false);

		System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		// The next bonus time becomes Unix seconds; 1970-01-01 00:01:40 UTC gives 100.
		User newUser = new User(World.player.get_monets(), World.player.get_total_expirience(), World.player.get_level(), (int)(World.player.get_next_bonus_time() - epochStart).TotalSeconds, World.player.get_bonus_counter(), World.player.get_last_bet());
		string jsonString = JsonUtility.ToJson(newUser);
		
		currentTokenSource = new CancellationTokenSource();
		currentTask = FirebaseDatabase.DefaultInstance
						.RootReference
						.Child("users")
						.Child(World.user.IsAnonymous?World.AnonymousRealUserId:World.user.UserId)
						.SetRawJsonValueAsync(jsonString).ContinueWith((task) =>
						{
							SetNewUserComplete(task);
						}, currentTokenSource.Token, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
	}

	public void SetNewUserComplete(Task setTask)
	{
		if (setTask.IsFaulted || setTask.IsCanceled)
		{
			CancelLoading();
			WindowManager.show_window(EGameWindow.wnd_error, null, null);
			return;
		}
		// Only a new Facebook record earns the bonus. "{0:0.##}" prints up to two decimals, so
		// 1000.0 shows as "1000".
		if (!World.user.IsAnonymous)
		{
			ConfigValue bonusValue = FirebaseRemoteConfig.GetValue("facebook_login_bonus");
			World.player.update_monets((float)bonusValue.DoubleValue);
        	WindowManager.show_window(EGameWindow.wnd_bonus, "CONGRATULATIONS!\nYOU WON [00afc6][b]" + string.Format("{0:0.##}", bonusValue.DoubleValue) + "[/b][-] COINS\nFOR LOG-IN WITH FACEBOOK!", null);
		}
		ScreenManager.load_screen(EScreen.lobby);
	}

	public override string GetBackGroungClipName()
	{
		return string.Empty;
	}

	public override void OnBack()
	{
		World.androidDialog.showDialog ();
	}
}
