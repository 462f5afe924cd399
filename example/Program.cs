// The host's part: sets the screen and prefs, loads scene 0 and runs its frames at 60 a second, the terminal's keys as input.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

// The prefs file defaults to .slope-game-prefs in the user's home folder, and a later --prefs
// argument replaces it.
var prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".slope-game-prefs");
for (int i = 0; i < args.Length; i++)
{
	// The i + 1 check ignores a trailing --prefs that has no path, and ++i consumes the path so it
	// is not read again as an option.
	if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
	else if (args[i] == "--offline") Host.SetReachability(NetworkReachability.NotReachable);
}
Host.SetScreen(720, 1280, 0);
// Loaded before LoadScene, so scripts that read PlayerPrefs while scene 0 is built and awoken see
// the stored values.
Host.PrefsFile(prefs);
Console.WriteLine("Keys: Left/Right arrows jump, Shift+arrow jumps back, Esc is the back key.");
Console.WriteLine("Buttons: p pause, v volume, q quit, y yes, n no, c credits, m menu, g game, t tutorial, r retry, a retry with ad,");
Console.WriteLine("         l leaderboard, x leave leaderboard, s share, i invite, e close error, o Facebook login, u logout.");
Host.LoadScene(Scene0.Build);

var clock = Stopwatch.StartNew();
// Frames count from 1, and the loop ends once Application.Quit sets QuitCalled; a quit called
// during a frame ends the loop after that frame.
for (long frame = 1; !Host.QuitCalled; frame++)
{
	// Console.KeyAvailable throws when input is redirected, so piped input reads no keys. Every
	// waiting key is handled before the frame, so presses queued between frames all land in the
	// same frame's input.
	while (!Console.IsInputRedirected && Console.KeyAvailable)
		Press(Console.ReadKey(true));
	Host.Frame();
	// Frame n is due n * 1000 / 60 ms after the start: frame 60 is due at 1000 ms, so with 950 ms
	// elapsed it sleeps 50. When behind, ahead is zero or less, and frames run back to back until
	// they catch up.
	var ahead = frame * 1000 / 60 - clock.ElapsedMilliseconds;
	if (ahead > 0) Thread.Sleep((int)ahead);
}

static void Press(ConsoleKeyInfo key)
{
	var shift = (key.Modifiers & ConsoleModifiers.Shift) != 0;
	// Looked up on every key press because a level load can rebuild the scene with a new
	// GameController, so a kept reference could point at a destroyed UIManager.
	var ui = GameObject.FindGameObjectWithTag("GameController").GetComponent<UIManager>();
	switch (key.Key)
	{
		// The arrows and Escape go through Host.Press and reach scripts as Input on the next
		// frame; the letters below call UIManager's handlers at once, between frames.
		case ConsoleKey.LeftArrow: Host.Press(KeyCode.LeftArrow, shift); break;
		case ConsoleKey.RightArrow: Host.Press(KeyCode.RightArrow, shift); break;
		case ConsoleKey.Escape: Host.Press(KeyCode.Escape); break;
		case ConsoleKey.P: ui.TogglePauseGame(); break;
		case ConsoleKey.V: ui.ChangeSoundLevel(); break;
		case ConsoleKey.Q: ui.QuitGame(); break;
		case ConsoleKey.Y: ui.QuitGameYes(); break;
		case ConsoleKey.N: ui.QuitGameNo(); break;
		case ConsoleKey.C: ui.GoToCredits(); break;
		case ConsoleKey.M: ui.GoToMainMenu(); break;
		case ConsoleKey.G: ui.GoToGame(); break;
		case ConsoleKey.T: ui.GoToTutorial(); break;
		case ConsoleKey.R: ui.Retry(false); break;
		case ConsoleKey.A: ui.Retry(true); break;
		case ConsoleKey.L: ui.SeeFacebookLeaderBoards(); break;
		case ConsoleKey.X: ui.LeaveLeaderboards(); break;
		case ConsoleKey.S: ui.ShareFacebook(); break;
		case ConsoleKey.I: ui.InviteFacebookFriends(); break;
		case ConsoleKey.E: ui.ShowErrorNoConnection(false); break;
		case ConsoleKey.O: FacebookManager.Instance.Login(); break;
		case ConsoleKey.U: FacebookManager.Instance.Logout(); break;
	}
}
