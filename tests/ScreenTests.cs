/*
 * Checks the title screen's buttons and notices, the settings screen reached through the cog, and
 * the BirdStore aviary, where birds are browsed with left and right and bought with the dove
 * total. Each case starts its scene afresh with Start, optionally after saving prefs with Saved,
 * then clicks by object name through Run and asserts on scene names, prefs, sprite names and the
 * recorded output lines.
 */
using UnityEngine;
using Xunit;

// The title screen, the settings and the aviary.
public class ScreenTests : GameTest
{
	[Fact]
	public void TitleScreenPlayLoadsTheLevelAsynchronously()
	{
		Start("TitleScreen");
		Run("frames 20", "click playButton", "frames 10");

		Assert.True(Said("log Loading complete"));
		Assert.True(Said("sound sfx/select2"));
		Assert.Equal("Level", Scene);
	}

	[Fact]
	public void TitleScreenButtonsLeadToTheAviaryTheLinkAndTheSettings()
	{
		string[][] cases = {
			new string[] { "leaderboardButton", "scene BirdStore" },
			new string[] { "gameboyButton", "eval window.open('http://www.samplegame.example','8bit Doves')" },
			new string[] { "cog", "scene Credits" },
		};
		foreach (string[] c in cases) {
			Start("TitleScreen");
			Run("frames 20", "click " + c[0], "frames 10");
			// Passing the button name as the message shows which case failed.
			Assert.True(Said(c[1]), c[0]);
		}

		Start("TitleScreen");
		// Quit is called directly with no Run, so the "quit" line must be recorded during the call
		// itself.
		Find<TitleScreenController>().Quit();
		Assert.True(Said("quit"));
	}

	[Fact]
	public void TitleScreenAnnouncesABirdToBuyAndHidesTheDropdownOnTheWeb()
	{
		Start("TitleScreen");
		Run("frames 2");
		Assert.False(Find<TitleScreenController>().notificationBubble.activeSelf);
		Assert.False(Find<TitleScreenController>().dropdown.activeSelf);

		// Twenty doves matches the price that the aviary shows for the second bird, and with that
		// many saved the bubble appears.
		Saved("totalDovesCollected", 20);
		Start("TitleScreen");
		Run("frames 2");
		TitleScreenController title = Find<TitleScreenController>();
		Assert.True(title.notificationBubble.activeSelf);

		title.GoogleServicesStateUpdated();
		Assert.True(title.moreRalnozo.renderer.enabled);
		Assert.True(title.signIn.renderer.enabled);
	}

	[Fact]
	public void SettingsSwitchMusicAndSoundsAndSaveThem()
	{
		Start("TitleScreen");
		Run("frames 20", "click cog", "frames 10");
		Run("frames 10", "click musicOn");
		Assert.True(Said("stop music/background"));
		Assert.Equal("false", Pref("musicEnabled"));

		Run("click sfxOn");
		Assert.Equal("false", Pref("sfxEnabled"));
		// Clearing first lets the check below require that switching the music back on records
		// exactly one line, the background music.
		output.Clear();
		Run("click musicOn");
		Assert.Equal("true", Pref("musicEnabled"));
		Assert.Equal(new[] { "sound music/background" }, output);

		Run("click ralnozoOn");
		Assert.True(Said("url http://www.studio.example"));
		// The restore object stays inactive on this settings screen.
		Assert.False(Find<CreditsController>().restore.activeSelf);
		Run("key Escape", "frames 10");
		Assert.Equal("TitleScreen", Scene);
	}

	[Fact]
	public void AviaryBuysASelectedBirdWithTheDovesCollected()
	{
		Saved("totalDovesCollected", 30);
		Start("BirdStore");
		Run("frames 2");
		Assert.Equal("30", Number("total"));
		Assert.Equal("doves", Pref("birdType"));

		// The 30 doves are enough for the second bird, which costs 20, so it shows unlocked as a
		// silhouette with no padlock until it is bought.
		Run("click right");
		Assert.Equal("birdsSilouhette[1]", SpriteOf("illustration"));
		Assert.Equal("unknownLabel", SpriteOf("birdLabel"));
		Assert.Equal("20", Number("doveCountForUnlocking"));
		Assert.False(Find<BirdStore>().padlock.activeSelf);

		output.Clear();
		Run("click select", "frames 1");
		Assert.True(Said("sound sfx/endlevel"));
		// Buying takes the 20-dove price off both the shown total and the saved one, 30 - 20 = 10,
		// and switches the saved bird type.
		Assert.Equal("10", Number("total"));
		Assert.Equal("10", Pref("totalDovesCollected"));
		Assert.Equal("chicken", Pref("birdType"));
		Assert.Equal("birdIllustrations[1]", SpriteOf("illustration"));
		Assert.True(Find<BirdStore>().tick.activeSelf);
	}

	[Fact]
	public void AviaryLocksBirdsOutOfReachAndClampsTheList()
	{
		Start("BirdStore");
		// With no doves saved, the third bird is out of reach, so the padlock shows and the select
		// button is hidden.
		Run("frames 2", "click right", "click right");
		Assert.True(Find<BirdStore>().padlock.activeSelf);
		Assert.False(Find<BirdStore>().select.activeSelf);

		for (int i = 0; i < 12; i++) {
			Run("click right");
		}
		// Twelve more clicks from index 2 would reach 14, yet the illustration shows index 12, so
		// the list stops at its last bird.
		Assert.Equal("birdsSilouhette[12]", SpriteOf("illustration"));
		output.Clear();
		Run("click right");
		// At either end a further click only plays the locked sound and leaves the selection where
		// it is.
		Assert.Equal(new[] { "sound sfx/locked" }, output);

		Start("BirdStore");
		Run("frames 2", "click left");
		Assert.True(Said("sound sfx/locked"));
		Assert.Equal("birdIllustrations[0]", SpriteOf("illustration"));
		Run("click back", "frames 10");
		Assert.Equal("Credits", Scene);
		Start("BirdStore");
		Run("frames 2", "click exit", "frames 10");
		Assert.Equal("TitleScreen", Scene);
	}
}
