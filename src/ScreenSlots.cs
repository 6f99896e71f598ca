/*
 * Builds a slot game screen from files on disk. Init takes a game number, uses it as the slot
 * controller's config and scans "game<num>" under AndroidConfig's canonical path. Known webp
 * images become textures for atlases, panels, poles and the win sprite. Known mp3 files load
 * through loadSound into ResourcesManager.sounds, and GameMusic also starts the background music.
 * Back first turns off auto-spin, and goes to the lobby only when no spin is playing.
 */
using System;
using System.IO;
using UnityEngine;

public class ScreenSlots : ScreenBase
{
	/// <summary>
	/// All of these take the single texture from "game_panel.webp".
	/// </summary>
	public UITexture[] game_panels;
	public UITexture[] game_poles;
	public UITexture game_panel_1;
	public UITexture game_panel_2;
	public UITexture[] game_poles_fg;

	private int num = 0;

	public override string GetBackGroungClipName()
	{
		return "GameMusic";
	}

	public override float GetBackGroungPitch()
	{
		// Background music plays 15% faster while free spins remain.
		return World.player.get_free_spins_count() == 0 ? 1f : 1.15f;
	}

	public override EScreen GetScreenType()
	{
		return EScreen.slots;
	}

	public override void Init(object init_params)
	{
		SoundManager.StopBgMusic();

		// init_params must be a boxed int; any other type throws InvalidCastException.
		num = (int)init_params;

		UISlotController.instance.config = num.ToString();
		
		string path = AndroidConfig.GetCanonicalPath();

		string game_path = path + Path.DirectorySeparatorChar + "game" + num + Path.DirectorySeparatorChar;
		
		// Lists only files directly inside the folder, not subfolders.
		string[] files = Directory.GetFiles(game_path);

		foreach (var el in files)
		{
			// A 1×1 placeholder that LoadImage replaces with the file's data. A texture is made
			// for every file, so the cases that don't use it destroy it.
			Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);

			byte[] fileData = null;
			if (Path.GetFileName(el).EndsWith(".webp"))
			{
            	fileData = File.ReadAllBytes(el);
            	texture.LoadImage(fileData);
			}

            switch (Path.GetFileName(el))
            {
				case "AnimBonusAtlas.webp":
					UISlotController.instance.bonusAtlas.spriteMaterial.mainTexture = texture;
					break;
				case "AnimScatterAtlas.webp":
					UISlotController.instance.scatAtlas.spriteMaterial.mainTexture = texture;
					break;
				case "AnimWildAtlas.webp":
					UISlotController.instance.wildAtlas.spriteMaterial.mainTexture = texture;
					break;
				case "game_panel.webp":
					foreach (var gp in this.game_panels)
					{
						gp.mainTexture = texture;
					}
					break;
				case "game_panel_1.webp":
					this.game_panel_1.mainTexture = texture;
					break;
				case "game_panel_2.webp":
					this.game_panel_2.mainTexture = texture;
					break;
				case "game_pole.webp":
					foreach (var gp in game_poles)
					{
						// Centres each pole on its anchor; a 200 px texture gives anchors at -100
						// and 100.
						gp.leftAnchor.absolute = -texture.width/2;
						gp.rightAnchor.absolute = texture.width/2;
						gp.mainTexture = texture;
					}
					break;
				case "game_pole_FG.webp":
					foreach (var gp in game_poles_fg)
					{
						// The right pole keeps its left edge and extends right by the texture
						// width; every other pole keeps its right edge and extends left.
						if (gp.name == "pole_right")
						{
							gp.rightAnchor.absolute = gp.leftAnchor.absolute + texture.width;
						}
						else
						{
							gp.leftAnchor.absolute = gp.rightAnchor.absolute - texture.width;
						}
						gp.mainTexture = texture;
					}
					break;
				case "MarksAtlas.webp":
					UISlotController.instance.marksAtlas.spriteMaterial.mainTexture = texture;
					break;
				case "WinAnim_UPZOOM_Image.webp":
					// Takes a fixed 1000×1000 rectangle from the bottom-left corner with a centred
					// pivot, which requires an image at least that large.
					Sprite sprite = Sprite.Create(texture, new Rect(0, 0, 1000f, 1000f), new Vector2(0.5f, 0.5f));
					sprite.name = "WinAnim_UPZOOM_Image";
					UISlotController.instance.winSprite = sprite;
					break;
				case "GameMusic.mp3":
					Destroy(texture);
					StartCoroutine(loadSound(el, true));
					break;
				case "Big_Win.mp3":
				case "Lose_Double.mp3":
				case "Mega_Win.mp3":
				case "Win_Double.mp3":
				case "Win.mp3":
					Destroy(texture);
					StartCoroutine(loadSound(el));
					break;
				default:
					// No use for the texture made for this file.
					Destroy(texture);
					break;
            }

		}
	}

	/// <summary>
	/// Loads an mp3 as a streamed clip and waits until it is loaded or has failed. A loaded one
	/// replaces the clip of the same name in ResourcesManager.sounds and is named the file name up
	/// to the first dot ("Big_Win.mp3" becomes "Big_Win").
	/// </summary>
	private System.Collections.IEnumerator loadSound(string el, bool background = false)
	{
		WWW fileReq = new WWW("file:///" + el);
		
		string fileName = Path.GetFileName(el);
		string soundName = fileName.Remove(fileName.IndexOf('.'));
		yield return fileReq;
		AudioClip myAudioClip = fileReq.GetAudioClip(false, true);
		yield return new WaitUntil(() =>
		{
			return myAudioClip.loadState == AudioDataLoadState.Loaded || myAudioClip.loadState == AudioDataLoadState.Failed;
		});
		// A file that cannot be decoded leaves the clip of that name as it was.
		if (myAudioClip.loadState == AudioDataLoadState.Failed)
		{
			if (background)
			{
				// A failed background track still plays whatever clip is already registered under
				// that name.
				SoundManager.PlayBgMusic(soundName, 1f);
			}
			yield break;
		}

		// Removes only the first clip with that name. The break is required, because changing the
		// list during foreach would throw on the next step.
		foreach (var soundClip in ResourcesManager.instance.sounds)
		{
			if (soundClip == null)
			{
				continue;
			}
			if (soundClip.name == soundName)
			{
				ResourcesManager.instance.sounds.Remove(soundClip);
				break;
			}
		}
		myAudioClip.name = soundName;
		ResourcesManager.instance.sounds.Add(myAudioClip);
		if (background)
		{
			SoundManager.PlayBgMusic(soundName, 1f);
		}
	}

	public override void Start()
	{
		ScreenManager.ScreenIsLoaded(GetScreenType());
		World.player.update_play_times();
	}

	void ShowFirstPayButton ()
	{
		GameObject fpb_pref = Resources.Load ("prefabs/first_pay_button") as GameObject;
		GameObject fpb = (GameObject)Instantiate (fpb_pref);

		fpb.transform.parent = transform;
		fpb.transform.localPosition = new Vector3 (-574, 254, -2);
		// Setting parent keeps the world scale, so the local scale is reset to one.
		fpb.transform.localScale = Vector3.one;
	}

	public void on_button_lobby()
	{
		ScreenManager.load_screen(EScreen.lobby, null, true);
	}

	public override void OnBack()
	{
		// During auto-spin, Back only turns auto-spin off.
		if (UISpinButton.AutoMode)
		{
			UISlotController.instance.SetAutoSpinMode(false);
		} else
		if (!UISlotController.isPlaying)
		{
			on_button_lobby();
		}
	}
}
