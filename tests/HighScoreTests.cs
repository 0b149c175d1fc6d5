using System.Linq;
using UnityEngine;
using Xunit;

// The web high-score table, opened from the ending panel after a crash.
public class HighScoreTests : GameTest
{
	public HighScoreTests()
	{
		// the stand-in server keeps its scores for the whole run
		HighScore.instance = new HighScore();
	}

	bool Shown(string name)
	{
		return Host.Objects.Any(go => go.name == name && go.activeInHierarchy);
	}

	void CrashAndOpenTable()
	{
		Start("Level");
		FlyIntoTheFloor();
		Run("click leaderboardButton", "frames 2");
	}

	[Fact]
	public void TypedNameIsSubmittedWithTheBestScoreAndSaved()
	{
		Saved("bestScore", 7);
		CrashAndOpenTable();
		Assert.True(Shown("highScore"));
		// The play button stays hidden while the table is open.
		Assert.False(Shown("largePlayButton"));

		// letters only, upper case, 12 at most; Backspace takes the last one off
		Run("click namePrompt", "type dove1bird2flyer34x", "key Backspace", "click submitButton", "frames 2");
		// Only the letters of the typed text are kept: DOVEBIRDFLYERX is 14 letters. The cap cuts
		// it to DOVEBIRDFLYE, and Backspace leaves DOVEBIRDFLY.
		Assert.Equal("1. DOVEBIRDFLY", Text("players[0]"));
		Assert.Equal("7", Text("scores[0]"));
		// Only one score is on the table, so the next row shows a placeholder.
		Assert.Equal("2. ...", Text("players[1]"));
		Assert.Equal("DOVEBIRDFLY", Pref("HighscorePlayerName"));
		Assert.False(Shown("submitButton"));
		Assert.True(Said("sound sfx/select2"));
	}

	[Fact]
	public void PagesTenRanksKeepsTheSavedNameAndGoesBack()
	{
		// P0 to P10 score 20 to 30. P10 is ranked 1, P1 is ranked 10, and P0 with 20 opens page
		// two at rank 11.
		for (int i = 0; i < 11; i++) {
			HighScore.instance.Submit("P" + i, 20 + i, 0);
		}
		Saved("bestScore", 3, "HighscorePlayerName", "ANNA");
		CrashAndOpenTable();
		Assert.StartsWith("ANNA", Text("namePrompt"));
		Assert.Equal("1. P10", Text("players[0]"));
		Assert.Equal("10. P1", Text("players[9]"));

		Run("click nextButton", "frames 2");
		Assert.Equal("11. P0", Text("players[0]"));
		Assert.Equal("20", Text("scores[0]"));
		Assert.Equal("12. ...", Text("players[1]"));

		// previous stops at the first page
		Run("click previousButton", "click previousButton", "frames 2");
		Assert.Equal("1. P10", Text("players[0]"));
		Run("click nextButton", "frames 2");
		Assert.Equal("11. P0", Text("players[0]"));

		// Space does not restart the level while the table is open
		Run("key Space", "frames 30");
		// The only load is the first Start.
		Assert.Equal(1, output.Count(l => l == "scene Level"));

		Run("click goBackButton", "frames 2");
		Assert.False(Shown("highScore"));
		Assert.True(Shown("largePlayButton"));
		Assert.True(Shown("leaderboardButton"));
	}
}
