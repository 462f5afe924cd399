/*
 * Wraps the Facebook SDK for login, score posting, the friends leaderboard, feed sharing and app
 * invites. Login goes through DoFacebookAction, which runs the action at once if the static init
 * flag is set, and otherwise runs it from the FB.Init callback. A fresh login pushes the locally
 * stored high score. Sharing, inviting and the leaderboard first make sure a login exists, then
 * run their own work once login succeeds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;

public class FacebookManager : MonoBehaviour {
	/// <summary>
	/// Static, so it is shared by all instances and survives scene reloads. Only OnInitComplete
	/// sets it.
	/// </summary>
	static bool _initialized;

	static FacebookManager _instance;
	public static FacebookManager Instance {
		get {
			if(_instance == null) {
				// Looked up once and cached. An object tagged FacebookManager carrying this
				// component must exist in the scene.
				_instance = GameObject.FindGameObjectWithTag("FacebookManager").GetComponent<FacebookManager>();
			}

			return _instance;
		}
	}


	public void Start() {
		
	}

	/// <summary>
	/// The action runs synchronously when the SDK is already initialized. Otherwise it is deferred
	/// until FB.Init completes, and OnInitComplete sets the flag first so later calls skip Init.
	/// </summary>
	void DoFacebookAction(Action fbAction) {
		if(FacebookManager._initialized) {
			fbAction();
		} else {
			FB.Init(delegate() {
				this.OnInitComplete(fbAction);
			},
			new HideUnityDelegate(OnHideUnity));
		}
	}

	
	/****************/
	/** Facebook login **/
	/****************/
	public void Login() {
		DoFacebookAction(() => {
			CallFBLogin();
		});
	}


	public void Login(Action successCallback) {
		DoFacebookAction(() => {
			CallFBLogin(successCallback);
		});
	}

	void OnInitComplete(Action fbAction) {
        FacebookManager._initialized = true;
        fbAction();
	}

	void OnHideUnity(bool isGameShown)
	{
		Debug.Log("Is game showing? " + isGameShown);
	}
	
	void CallFBLogin(Action successCallback = null)
	{
		var perms = "public_profile,email,user_friends,publish_actions";

		Debug.Log ("FB login...");

		// An existing session runs the callback at once and skips the high-score push, which only
		// LoginCallback performs.
		if(FB.IsLoggedIn) {
			if(successCallback != null) 
				successCallback();
			return;
		}

		FB.Login(perms, (res) => {
			this.LoginCallback(res, successCallback);
		});
	}
	
	/// <summary>
	/// On an SDK error or a cancelled login it returns before the callback, so any deferred
	/// follow-up action is dropped.
	/// </summary>
	void LoginCallback(FBResult result, Action successCallback = null) {
		if (result.Error != null) {
			Debug.Log("Error Response:\n" + result.Error);
			return;
		}

		if (!FB.IsLoggedIn) {
			Debug.Log("Login cancelled by Player");
			return;
		}

		Debug.Log("Login was successful!");
        // Runs after every successful interactive login, so the stored local best reaches the
        // server.
        UpdateHighScore();
		
		if(successCallback != null) {
			successCallback();
		}
	}





	public void Logout() {
        FB.Logout();
	}



    /**********************/
    /** High scores **/
    /**********************/

    public void UpdateHighScore() {
        if (FB.IsLoggedIn) {
            DoFacebookAction(delegate () {
                // The local best is read when the action runs, not when the request completes.
                int score = PlayerPrefsManager.GetHighScore();

                FB.API("/me/scores?fields=score", HttpMethod.GET, delegate (FBResult getResult) {
                    Debug.Log("GET /me/scores?fields=score : " + getResult.Text);

                    var dict = Json.Deserialize(getResult.Text) as Dictionary<string, object>;
                    if (dict != null && dict.ContainsKey("data")) {
                        int existingScore = 0;
                        try {
                            var arr = dict["data"] as List<object>;
                            var score1 = arr[0] as Dictionary<string, object>;
                            // Any failure to read the first entry counts as 0: no array, an empty
                            // array, a missing key or a bad number. An "L" suffix is stripped
                            // before parsing, so "1200L" gives 1200.
                            existingScore = int.Parse(score1["score"].ToString().Replace("L", string.Empty));
                        } catch (Exception ex) {
                            existingScore = 0;
                        }

                        // The score is posted only when it is strictly higher. Local 50 against
                        // remote 40 posts "50"; 40 against 50 posts nothing.
                        if (score > existingScore) {
                            var scoreData = new Dictionary<string, string>();
                            scoreData.Add("score", score.ToString());
                            FB.API("/me/scores", HttpMethod.POST, delegate (FBResult postResult) {
                                Debug.Log("POST /me/scores : " + postResult.Text);
                            }, scoreData);
                        }
                    }
                });
            });
        }
    }



    /// <summary>
    /// Each entry in "data" becomes one LeaderBoardItem, in the order the API returns them. Every
    /// entry must carry "score" and "user.name".
    /// </summary>
    public void GetFriendsHighScores(Action<List<LeaderBoardItem>> callback) {
        Action fbAction = () => {
            FB.API("/app/scores?fields=score", HttpMethod.GET, getResult => {
                Debug.Log("GET /app/scores?fields=score : " + getResult.Text);

                var dict = Json.Deserialize(getResult.Text) as Dictionary<string, object>;
                if (dict != null && dict.ContainsKey("data")) {
                    List<LeaderBoardItem> players = new List<LeaderBoardItem>();
                    var arr = dict["data"] as List<object>;
                    foreach (var p in arr) {
                        players.Add(new LeaderBoardItem() {
                            Score = int.Parse((p as Dictionary<string, object>)["score"].ToString().Replace("L", string.Empty)),
                            Name = ((p as Dictionary<string, object>)["user"] as Dictionary<string, object>)["name"].ToString()
                        });
                    }

                    // The callback fires only when the response parses and holds a "data" key.
                    if (callback != null)
                        callback(players);
                }
            });
        };

        if (FB.IsLoggedIn) {
            fbAction();
        } else {
            // Login runs fbAction only after a successful login. A failed or cancelled login
            // leaves the caller without any callback.
            Login(fbAction);
        }
    }

	public void ShareHighScoreOnTimeline() {
		if(!FB.IsLoggedIn) {
			// Re-enters this method after a successful login, when FB.IsLoggedIn is true, so the
			// feed dialog still opens.
			Login(ShareHighScoreOnTimeline);
			return;
		}
		
		// Fixed link text and picture. The dialog result is ignored.
		FB.Feed(toId: null,
		        link: "http://games.example/jumpydeer",
		        linkName: "Jumpy Deer, free on Android, iOS, WinPhone",
		        linkCaption: "Play Jumpy Deer now on Android, iOS, WinPhone",
		        linkDescription: "Come and try to beat my high score! \r\nRun for your life, and avoid dangerous animals and bad hunters as long as possible. They outnumber you but you are smarter and faster!",
		        picture: "http://games.example/jumpydeer/img/wide.png",
		        mediaSource: string.Empty,
		        actionName:string.Empty,
		        actionLink:string.Empty,
		        reference:string.Empty,
		        properties:null,
		        callback: (FBResult result) => { });
	}

	public void InviteFriendsToPlay() {
		if(!FB.IsLoggedIn) {
			Login(InviteFriendsToPlay);
			return;
		}
		
		// Opens the request dialog with no preset recipients. The result is only logged.
		FB.AppRequest(
			message: "Play Jumpy Deer and try to beat my high score!",
			actionType: null,
			objectId: null,
            to: null,
			data: null,
			title: "Invite friends to play",
			callback: result => {
                Debug.Log("Called friend selector: " + result.Text);
			}
		);
	}
}

/// <summary>
/// One leaderboard row, as parsed from the app scores response.
/// </summary>
public class LeaderBoardItem {
    public string Name { get; set; }
    public int Score { get; set; }
}
