/*
 * Drives every screen and the moves between them: menu, credits, intro, tutorial, HUD, game over,
 * pause and the Facebook panels. Each restart reloads scene 0. The static _isRetry flag survives
 * the reload, so Awake skips the splash and calls GoToGame. The paused state is the camera's
 * MoveUpwards being disabled. Game over records a death with AdManager and picks either the plain
 * retry button or the ad retry button. The intro and tutorial save their completion through
 * PlayerPrefsManager and then reload.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityStandardAssets.ImageEffects;
using System.Collections.Generic;
using Facebook;

[RequireComponent(typeof(AudioSource))]
public class UIManager : MonoBehaviour {

    public int Score {
        get {
            return _score;
        }
        set {
            _score = value;

            ScoreText.text = "Score "+_score;

			// The high label shows only while the run is below the best. With a best of 20, a
			// score of 19 shows it and a score of 20 hides it.
			HighScoreText.enabled = _score < _highScore;
		}
    }

    /// <summary>
    /// Updates only the field and the label. Persisting the value is left to PlayerPrefsManager.
    /// </summary>
    public int CurrentHighScore {
        get
        {
            return _highScore;
        }
        set {
            _highScore = value;
            HighScoreText.text = "High "+_highScore;
        }
    }

    public bool AlwaysShowIntroAndTuto;

    
    public GameObject BlackOverlay;

    public GameObject MainMenu;
    public GameObject Credits;
    public GameObject Intro;
    public GameObject GameOver;
    public GameObject InGame;
    
	[Header("Main menu")]
	public GameObject MainTitle;

	[Header("Intro images")]
	public GameObject IntroImg1;
	public GameObject IntroImg2;
	public GameObject IntroImg3;
	
	[Header("GameOver screen")]
	public RectTransform GameOverImg;
	public RectTransform GameOverTitle;
	public RectTransform GameOverSubtitle;
	public RectTransform RetryButton;
	public RectTransform RetryWithAdButton;
    public RectTransform GameOverFBShareButton;
    public RectTransform GameOverFBLeaderboardButton;

	[Header("Tutorial")]
	public GameObject TargetPrefab;
	public GameObject LeftInstructions;
	public GameObject RightInstructions;
	public GameObject SwipeLeftInstructions;
	public GameObject SwipeLeftHand;
	public GameObject SwipeRightInstructions;
	public GameObject SwipeRightHand;
	public GameObject TutoEndInstructions;

	[Header("InGame")]
	public Text ScoreText;
	public Text HighScoreText;
    public Text GameOverScore;
    public Text GameOverHighScore;

    [Header("Pause/Settings")]
	public GameObject PausePanel;
	public Image PauseButtonImg;
	public Sprite PauseImg;
	public Sprite PlayImg;

	public Image VolumeButtonImg;
	public Sprite[] VolumeImages;

	public GameObject QuitButton;
	
    [Header("Facebook")]
	public GameObject FBInviteButton;
    public GameObject FBLeaderboardsButton;
    public RectTransform FBLeaderboardsPanel;
    public Text LeaderboardsNames;
    public Text LeaderboardsScores;

    [Header("Quit game")]
	public GameObject QuitGameWarningPanel;

    [Header("Error")]
    public GameObject ErrorMsgPanel;


    /// <summary>
    /// Only RestartGame sets this, to true. After the first restart, every scene load goes straight
    /// to GoToGame.
    /// </summary>
    static bool _isRetry = false;
	
	AudioSource _audioSource;
	private AdManager _adManager;
	MovePlayer _player;

	int _score;
	int _highScore;
	

	/// <summary>
	/// CurrentHighScore is set before Score because the Score setter compares against _highScore
	/// when it toggles the high label.
	/// </summary>
	void Awake() {
		_audioSource = GetComponent<AudioSource>();
		_adManager = GameObject.FindGameObjectWithTag("AdManager").GetComponent<AdManager>();
		CurrentHighScore = PlayerPrefsManager.GetHighScore();
		Score = 0;
		_player = GameObject.FindGameObjectWithTag("Player").GetComponent<MovePlayer>();
		ApplySoundVolume();
        if (!_isRetry) {
            StartCoroutine(ShowSplashScreenAndGame());
        } else {
            GoToGame();
        }
    }

	/// <summary>
	/// The pause state is read from MoveUpwards being disabled. The setter turns blur on when
	/// pausing, but does not touch Time.timeScale; TogglePauseGame handles that.
	/// </summary>
	public bool Paused {
		get {
			return !Camera.main.GetComponent<MoveUpwards>().enabled;
		}
        set {
            Camera.main.GetComponent<BlurOptimized>().enabled = value;
            Camera.main.GetComponent<MoveUpwards>().enabled = !value;
        }
    }


	public void GoToMainMenu() {
		Controls.ListenToControls = false;
		SetCurrentScreen(GameScreen.MainMenu);
        Paused = true;
    }
	
	public void GoToCredits() {
		Controls.ListenToControls = false;
        SetCurrentScreen(GameScreen.Credits);
        Paused = true;
    }

	public void GoToTutorial() {
		// Cleared so GoToGame, after the reload, takes the tutorial branch.
		PlayerPrefsManager.HasSeenTuto = false;
		LevelGenerator.IsTutorialScene = true;
		// Also offered while paused: the reload must not keep the pause's frozen time.
		Time.timeScale = 1;
		RestartGame();
	}

	public void GoToGame() {
		if(!PlayerPrefsManager.HasSeenTuto) {
			Controls.ListenToControls = true;
			LevelGenerator.IsTutorialScene = true;
            Paused = false;
            // The camera stays still during the tutorial, but Paused = false has already turned
            // blur off. Paused now reads true.
            Camera.main.GetComponent<MoveUpwards>().enabled = false;
			// Tutorial has no case in SetCurrentScreen, so every panel stays hidden.
			SetCurrentScreen(GameScreen.Tutorial);
			StartCoroutine(PlayTutorial());
		} else {
			Controls.ListenToControls = true;
			SetCurrentScreen(GameScreen.Game);
            Paused = false;
		}
	}

	public void GoToGameOver() {
		Controls.ListenToControls = false;
        SetCurrentScreen(GameScreen.GameOver);
        Paused = true;
        GameOverScore.text = "You reached " + _score;
        // _highScore is the best from before this run, so only a higher score is a new one.
        if (_score > _highScore) {
            GameOverHighScore.text = "New high score!";
        } else {
		    GameOverHighScore.text = "High score is "+_highScore;
        }
		// The death is counted before the check so that it counts. With 3 minimum deaths, the
		// third death after the interval shows the ad retry.
		_adManager.IncrementDeathCount();

		if(_adManager.ShouldShowAd()) {
			RetryButton.gameObject.SetActive(false);
			RetryWithAdButton.gameObject.SetActive(true);
		} else {
			RetryButton.gameObject.SetActive(true);
			RetryWithAdButton.gameObject.SetActive(false);
		}

		StartCoroutine(AnimateGameOverEntry());
	}

	/// <summary>
	/// Every element jumps 500 units left, then slides back in turn, 0.15 s apart. Centred items go
	/// back to x = 0; the two Facebook buttons go back to their own x by adding 500 again.
	/// </summary>
	IEnumerator AnimateGameOverEntry() {
		GameOverImg.anchoredPosition += new Vector2(-500f, 0f);
		GameOverTitle.anchoredPosition += new Vector2(-500f, 0f);
		GameOverSubtitle.anchoredPosition += new Vector2(-500f, 0f);
		RetryButton.anchoredPosition += new Vector2(-500f, 0f);
		RetryWithAdButton.anchoredPosition += new Vector2(-500f, 0f);
        GameOverFBShareButton.anchoredPosition += new Vector2(-500f, 0f);
        GameOverFBLeaderboardButton.anchoredPosition += new Vector2(-500f, 0f);

        float speed = 0.35f;
		float wait = 0.15f;

		yield return new WaitForSeconds(wait);
		LeanTween.move(GameOverImg, new Vector2(0f, GameOverImg.anchoredPosition.y), speed).setEase(LeanTweenType.easeOutExpo);

		yield return new WaitForSeconds(wait);
		LeanTween.move(GameOverTitle, new Vector2(0f, GameOverTitle.anchoredPosition.y), speed).setEase(LeanTweenType.easeOutExpo);

		yield return new WaitForSeconds(wait);
		LeanTween.move(GameOverSubtitle, new Vector2(0f, GameOverSubtitle.anchoredPosition.y), speed).setEase(LeanTweenType.easeOutExpo);

		yield return new WaitForSeconds(wait);
        LeanTween.move(GameOverFBLeaderboardButton, new Vector2(GameOverFBLeaderboardButton.anchoredPosition.x + 500f, GameOverFBLeaderboardButton.anchoredPosition.y), speed).setEase(LeanTweenType.easeOutExpo);

        // About 0.107 s, so the share button follows the leaderboard button more closely.
        yield return new WaitForSeconds(wait/1.4f);
        LeanTween.move(GameOverFBShareButton, new Vector2(GameOverFBShareButton.anchoredPosition.x + 500f, GameOverFBShareButton.anchoredPosition.y), speed).setEase(LeanTweenType.easeOutExpo);

        yield return new WaitForSeconds(wait);
		LeanTween.move(RetryButton, new Vector2(0f, RetryButton.anchoredPosition.y), speed).setEase(LeanTweenType.easeOutExpo);
		LeanTween.move(RetryWithAdButton, new Vector2(0f, RetryWithAdButton.anchoredPosition.y), speed).setEase(LeanTweenType.easeOutExpo);
	}
    
	/// <summary>
	/// Slides the elements out 500 units right, in reverse order. The waits total 0.15 + 0.075 + 3
	/// × 0.15 + 0.5 = 1.175 s before the restart.
	/// </summary>
	IEnumerator AnimateGameOverExit(bool showAdFirst) {
		float speed = 0.35f;
		float wait = 0.15f;

		LeanTween.move(RetryButton, (RetryButton.anchoredPosition + new Vector2(500f, 0f)), speed).setEase(LeanTweenType.easeInExpo);
		LeanTween.move(RetryWithAdButton, (RetryWithAdButton.anchoredPosition + new Vector2(500f, 0f)), speed).setEase(LeanTweenType.easeInExpo);

        yield return new WaitForSeconds(wait);
        LeanTween.move(GameOverFBLeaderboardButton, (GameOverFBLeaderboardButton.anchoredPosition + new Vector2(500f, 0f)), speed).setEase(LeanTweenType.easeInExpo);

        yield return new WaitForSeconds(wait/2f);
        LeanTween.move(GameOverFBShareButton, (GameOverFBShareButton.anchoredPosition + new Vector2(500f, 0f)), speed).setEase(LeanTweenType.easeInExpo);

        yield return new WaitForSeconds(wait);
		LeanTween.move(GameOverSubtitle, (GameOverSubtitle.anchoredPosition + new Vector2(500f, 0f)), speed).setEase(LeanTweenType.easeInExpo);

		yield return new WaitForSeconds(wait);
		LeanTween.move(GameOverTitle, (GameOverTitle.anchoredPosition + new Vector2(500f, 0f)), speed).setEase(LeanTweenType.easeInExpo);

		yield return new WaitForSeconds(wait);
		LeanTween.move(GameOverImg, (GameOverImg.anchoredPosition + new Vector2(500f, 0f)), speed).setEase(LeanTweenType.easeInExpo);

		yield return new WaitForSeconds(0.5f);

		if(showAdFirst) {
			// If an ad starts, the restart waits for its result callback, whatever the result. If
			// no ad is ready, ShowFullScreenAd returns false and the game restarts at once.
			if(!_adManager.ShowFullScreenAd((ShowResult r) => {
				RestartGame();
				})) {
				RestartGame();
			}
		} else {
			RestartGame();
		}
	}

	public void Retry(bool showAdFirst) {
		StartCoroutine(AnimateGameOverExit(showAdFirst));
	}

	/// <summary>
	/// Reloading scene 0 rebuilds the scene objects. Static state carries over: _isRetry,
	/// AdManager's counters, LevelGenerator.IsTutorialScene and Controls.ListenToControls.
	/// </summary>
	void RestartGame() {
		_isRetry = true;
		Application.LoadLevel(0);
	}
	
	#region visibility control
	/// <summary>
	/// Hides the five main panels, then shows the one for the requested screen. Tutorial falls to
	/// default and shows none. The intro panel is not managed here.
	/// </summary>
	void SetCurrentScreen(GameScreen screen) {
		MainMenu.SetActive(false);
        Credits.SetActive(false);
        BlackOverlay.SetActive(false);
        GameOver.SetActive(false);
        InGame.SetActive(false);

		switch(screen) {
			case GameScreen.MainMenu:
				MainMenu.SetActive(true);
				break;
			case GameScreen.Credits:
                Credits.SetActive(true);
				break;
			case GameScreen.GameOver:
				GameOver.SetActive(true);
				break;
			case GameScreen.Game:
				InGame.SetActive(true);
				break;
			default:
				break;
		}
	}

	#endregion

	IEnumerator ShowSplashScreenAndGame() {
		GoToMainMenu();
        // GoToMainMenu has just hidden the overlay, so it is reactivated and then faded to alpha 0
        // over 0.7 s.
        BlackOverlay.SetActive(true);
        
        float overlayOpacity = 0f;
		LeanTween.alpha(BlackOverlay.GetComponent<RectTransform>(), overlayOpacity, 0.7f);

		yield return new WaitForSeconds(1f);
		// The title drops in to y = 150 at 1 s, leaves to y = 600 at 2.5 s, and at 3.5 s the intro
		// or the game follows.
		LeanTween.move(MainTitle.GetComponent<RectTransform>(), new Vector2(0f, 150f), 0.6f).setEase(LeanTweenType.easeOutBack);

		yield return new WaitForSeconds(1.5f);
		LeanTween.move(MainTitle.GetComponent<RectTransform>(), new Vector2(0f, 600f), 0.6f).setEase(LeanTweenType.easeInBack);
		
		yield return new WaitForSeconds(1f);
		if (!PlayerPrefsManager.HasSeenIntro) {
			Intro.SetActive(true);
			StartCoroutine(AnimateIntro());
		} else {
			GoToGame();
		}
	}


    /// <summary>
    /// Shows the three images at 1.5 s, 4 s and 6.5 s. At 9 s it marks the intro as seen and
    /// reloads. Because _isRetry is then true, the reload goes to GoToGame, which starts the
    /// tutorial if it has not been seen.
    /// </summary>
    IEnumerator AnimateIntro() {

		IntroImg1.SetActive(false);
		IntroImg2.SetActive(false);
		IntroImg3.SetActive(false);

		yield return new WaitForSeconds(1.5f);
		IntroImg1.SetActive(true);

		yield return new WaitForSeconds(2.5f);
		IntroImg2.SetActive(true);

		yield return new WaitForSeconds(2.5f);
		IntroImg3.SetActive(true);

		yield return new WaitForSeconds(2.5f);
		PlayerPrefsManager.HasSeenIntro = true;

		LevelGenerator.IsTutorialScene = false;
		RestartGame();
	}

	IEnumerator PlayTutorial() {
		// Started from Awake on a reload, so the generator builds the tutorial in its Start first.
		yield return null;
		LevelGenerator levelGen = GameObject.FindGameObjectWithTag("Generator").GetComponent<LevelGenerator>();

		// The target marks the block to reach and sits 0.25 units above it. It moves through rows
		// 2, 5, 2 and 0, and each step waits until the player's current block is on that row.
		GameObject target = Instantiate(TargetPrefab, levelGen.GetPathBlockAtRow(2).transform.position + Vector3.up*0.25f, Quaternion.identity);

		LeftInstructions.SetActive(true);
		// The null check comes first, so RowIndex is never read while no block is current.
		while(_player.CurrentBlock == null || _player.CurrentBlock.RowIndex != 2) {
			yield return new WaitForSeconds(0.02f);
		}

		LeftInstructions.SetActive(false);
		RightInstructions.SetActive(true);

		target.transform.position = levelGen.GetPathBlockAtRow(5).transform.position + Vector3.up*0.25f;

		while(_player.CurrentBlock == null || _player.CurrentBlock.RowIndex != 5) {
			yield return 0;
		}

		RightInstructions.SetActive(false);
		SwipeLeftInstructions.SetActive(true);
		
		// This loop and the right-hand loop never end by themselves. They stop only when the
		// reload destroys this object.
		StartCoroutine(MoveLeftHand());

		target.transform.position = levelGen.GetPathBlockAtRow(2).transform.position + Vector3.up*0.25f;

		while(_player.CurrentBlock == null || _player.CurrentBlock.RowIndex != 2) {
			yield return 0;
		}
		
		SwipeLeftInstructions.SetActive(false);
		SwipeRightInstructions.SetActive(true);
		
		StartCoroutine(MoveRightHand());

		target.transform.position = levelGen.GetPathBlockAtRow(0).transform.position + Vector3.up*0.25f;

		while(_player.CurrentBlock == null || _player.CurrentBlock.RowIndex != 0) {
			yield return 0;
		}

		SwipeRightInstructions.SetActive(false);
		TutoEndInstructions.SetActive(true);
		
		Destroy(target);
		// Input stays off during the 2.5 s closing message, then comes back on before the reload
		// so the game that follows is controllable.
		Controls.ListenToControls = false;

		yield return new WaitForSeconds(2.5f);

		TutoEndInstructions.SetActive(false);

		Controls.ListenToControls = true;
		PlayerPrefsManager.HasSeenTuto = true;
		LevelGenerator.IsTutorialScene = false;
		RestartGame();
	}

	/// <summary>
	/// Each 1.5 s cycle tweens the hand to x = -300 over 1 s, then snaps it back to where it
	/// started.
	/// </summary>
	IEnumerator MoveLeftHand() {
		var initialPos = SwipeLeftHand.GetComponent<RectTransform>().anchoredPosition;

		while(true) {
			LeanTween.move(SwipeLeftHand.GetComponent<RectTransform>(), new Vector2(-300f, initialPos.y), 1f).setEase(LeanTweenType.easeOutQuint);
			yield return new WaitForSeconds(1.5f);

			SwipeLeftHand.GetComponent<RectTransform>().anchoredPosition = initialPos;
		}
	}

	/// <summary>
	/// The same loop as the left hand, mirrored to x = 300, with a cubic ease.
	/// </summary>
	IEnumerator MoveRightHand() {
		var initialPos = SwipeRightHand.GetComponent<RectTransform>().anchoredPosition;

		while(true) {
			LeanTween.move(SwipeRightHand.GetComponent<RectTransform>(), new Vector2(300f, initialPos.y), 1f).setEase(LeanTweenType.easeOutCubic);
			yield return new WaitForSeconds(1.5f);

			SwipeRightHand.GetComponent<RectTransform>().anchoredPosition = initialPos;
		}
	}


	public void TogglePauseGame() {
		// Paused is read again after this flip, so the lines below all follow the new state.
		Paused = !Paused;

		PausePanel.SetActive(Paused);
		PauseButtonImg.sprite = Paused ? PlayImg : PauseImg;
        
        Camera.main.GetComponent<MoveUpwards>().enabled = !Paused;

		// A time scale of 0 also freezes WaitForSeconds, which uses scaled time. Coroutines
		// waiting on it stall until the game resumes.
		Time.timeScale = Paused ? 0 : 1;
		Controls.ListenToControls = !Paused;
	}

    public void SeeFacebookLeaderBoards() {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            ShowErrorNoConnection(true);
            return;
        } else {
            // No reachability means an error panel and no request. The panel opens only when the
            // friends' scores arrive.
            FacebookManager.Instance.GetFriendsHighScores((players) => {
                LeaderboardsNames.text = string.Empty;
                LeaderboardsScores.text = string.Empty;
                int i = 1;
                foreach (var player in players) {
                    // At most 10 rows, numbered from 1 in the returned order. Names and scores
                    // fill two parallel text columns, so their lines stay aligned.
                    if (i > 10)
                        break;
                    LeaderboardsNames.text += i + ". " + player.Name + "\n";
                    LeaderboardsScores.text += player.Score.ToString() + "\n";
                    i++;
                }
                FBLeaderboardsPanel.gameObject.SetActive(true);
            });
        }
    }

    public void ShareFacebook() {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            ShowErrorNoConnection(true);
            return;
        } else {
            FacebookManager.Instance.ShareHighScoreOnTimeline();
        }
    }

    public void InviteFacebookFriends() {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            ShowErrorNoConnection(true);
            return;
        } else {
            FacebookManager.Instance.InviteFriendsToPlay();
        }
    }

    public void ShowErrorNoConnection(bool visible) {
        ErrorMsgPanel.SetActive(visible);
    }

    public void ChangeSoundLevel() {
		PlayerPrefsManager.ToggleSoundVolume();
		ApplySoundVolume();
	}

	void ApplySoundVolume() {
		// The stored level picks both the volume and the icon. Level 2 gives 0.5 and level 4 gives
		// 1.0. VolumeImages needs an entry at every stored level.
		int volumeLevel = PlayerPrefsManager.GetSoundVolume();		
		AudioListener.volume = volumeLevel / 4f;
		VolumeButtonImg.sprite = VolumeImages[volumeLevel];
    }


	public void QuitGame() {
		QuitGameWarningPanel.SetActive(true);
	}

	public void QuitGameYes() {
		Application.Quit();
	}

	public void QuitGameNo() {
		QuitGameWarningPanel.SetActive(false);
	}

    public void LeaveLeaderboards() {
        FBLeaderboardsPanel.gameObject.SetActive(false);
    }


    public void Update() {
		// The back key closes the top overlay first: quit warning, then leaderboard, then error.
		// If nothing is open, it pauses a running game; otherwise (paused, the menus and game over
		// all set Paused) it asks to quit.
		if(Controls.BackKey()) {
			if(QuitGameWarningPanel.activeSelf) {
				QuitGameNo();
			} else if (FBLeaderboardsPanel.gameObject.activeSelf) {
                LeaveLeaderboards();
            } else if (ErrorMsgPanel.activeSelf) {
                ShowErrorNoConnection(false);
            } else if(!Paused) {
				TogglePauseGame();
			} else if(Paused || GameOver.activeSelf) {
				QuitGame();
			}
		}
	}
}

/// <summary>
/// Tutorial and Game are set only through GoToGame.
/// </summary>
public enum GameScreen {
	MainMenu,
    Credits,
    Tutorial,
	Game,
	GameOver
}
