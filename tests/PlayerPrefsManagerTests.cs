using NUnit.Framework;
using UnityEngine;

public class PlayerPrefsManagerTests
{
	[Test]
	public void OnlyAHigherHighScoreIsKept()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefsManager.SaveHighScore(5);
		PlayerPrefsManager.SaveHighScore(3);
		Assert.That(PlayerPrefsManager.GetHighScore(), Is.EqualTo(5));
	}
}
