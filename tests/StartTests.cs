/*
 * Follows the start-up chain from Intro through Splash to TitleScreen by advancing time and checks
 * the sounds and animations played on the way. It also shows that the GameController made in Intro
 * persists as a single instance, and that saved settings turned off keep the title screen silent.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Start-up, from the intro to the title screen.
public class StartTests : GameTest
{
	[Fact]
	public void IntroLeadsThroughTheSplashToTheTitleScreenWithItsMusic()
	{
		Start("Intro");
		GameController first = GameController.instance;
		Run("seconds 2.5");
		Assert.Equal("Splash", Scene);
		Run("seconds 4");

		Assert.Equal("TitleScreen", Scene);
		string[] splash = { "sound sfx/bird", "sound sfx/ralnozothud1", "sound sfx/ralnozo_sound", "animation ralnozo_anim", "animation dust_anim" };
		Assert.All(splash, line => Assert.Contains(line, output));
		Assert.Equal(2, output.Count(line => line == "sound sfx/bird"));
		Assert.True(Said("sound music/background"));
		// The controller created in Intro is still the instance at the title screen, and no second
		// GameController object exists.
		Assert.Same(first, GameController.instance);
		Assert.Single(Host.Objects, go => go.GetComponent<GameController>() != null);
	}

	[Fact]
	public void AClickSkipsTheSplashAndSavedSettingsKeepTheMusicOff()
	{
		Saved("musicEnabled", "false", "sfxEnabled", "false");
		Start("Splash");
		Run("frames 30", "click copyright", "frames 20");

		Assert.Equal("TitleScreen", Scene);
		Assert.False(GameController.instance.IsMusicEnabled());
		// With both settings saved as off, no sound line of any kind is recorded.
		Assert.DoesNotContain(output, line => line.StartsWith("sound"));
	}
}
