/*
 * Static wrappers over Unity PlayerPrefs for the high score, the intro and tutorial flags, and a
 * five-step sound volume. Missing keys read as defaults: score 0, flags false, volume 4.
 */
using UnityEngine;

public class PlayerPrefsManager  {
    private static string _highScoreKey = "current-high-score";
    private static string _hasSeenIntroKey = "has-seen-intro";
    private static string _hasSeenTutoKey = "has-seen-tuto";
    private static string _soundVolumeKey = "sound-volume";

    public static int GetHighScore()
    {
        if (PlayerPrefs.HasKey(_highScoreKey))
        {
            return PlayerPrefs.GetInt(_highScoreKey);
        }
        return 0;
    }


    /// <summary>
    /// Only a higher score is written, and it is then flushed with Save.
    /// </summary>
    public static void SaveHighScore(int highScore)
    {
        if (highScore > GetHighScore())
        {
            Debug.Log("Save high score : " + highScore);
            PlayerPrefs.SetInt(_highScoreKey, highScore);
            PlayerPrefs.Save();
        }
    }


    /// <summary>
    /// Unlike the other setters, this does not call Save, so the reset is written to disk only when
    /// PlayerPrefs is saved later.
    /// </summary>
    public static void ClearHighScore()
    {
        PlayerPrefs.SetInt(_highScoreKey, 0);
    }


    /// <summary>
    /// Stored as 1 or 0; any other stored int reads as false.
    /// </summary>
    public static bool HasSeenIntro
    {
        get
        {
            if (PlayerPrefs.HasKey(_hasSeenIntroKey))
            {
                return PlayerPrefs.GetInt(_hasSeenIntroKey) == 1;
            }
            else
            {
                return false;
            }
        }
        set
        {
            PlayerPrefs.SetInt(_hasSeenIntroKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }


    public static bool HasSeenTuto
    {
        get
        {
            if (PlayerPrefs.HasKey(_hasSeenTutoKey))
            {
                return PlayerPrefs.GetInt(_hasSeenTutoKey) == 1;
            }
            else
            {
                return false;
            }
        }
        set
        {
            PlayerPrefs.SetInt(_hasSeenTutoKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }


    /// <summary>
    /// Cycles through 0 to 4 and wraps, so from the default of 4 the next value is 0; this setter
    /// does not call Save.
    /// </summary>
    public static void ToggleSoundVolume()
    {
        PlayerPrefs.SetInt(_soundVolumeKey, (PlayerPrefsManager.GetSoundVolume() + 1) % 5);
    }


    public static int GetSoundVolume()
    {
        if (PlayerPrefs.HasKey(_soundVolumeKey))
        {
            return PlayerPrefs.GetInt(_soundVolumeKey);
        }
        return 4;
    }
}
