/*
 * Plays the pack selection, the pack's end screen and the game ending through typed commands,
 * checking sprites, labels, sounds, scenes and saved preferences. Level and pack numbers are read
 * from sprite names, and what the player would see outside the game is read from printed lines
 * such as url or quit.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Pack selection, the end of a pack and the final ending.
public class PackTests : GameTest
{
	// Drags the packs one screen to the left: the next pack comes in.
	void DragToNext()
	{
		// The press moves from three quarters of the screen width to one quarter while held, which
		// drags the packs to the left.
		Run("press right", "frames 1", "press left", "frames 1", "release", "seconds 1");
	}

	[Fact]
	public void OpenPackPicksAnUnlockedLevelAndPlaysIt()
	{
		// Levels 0 to 2 of pack 0 are unlocked, level 2 was played last and level 1 holds 6 doves.
		Saved("levelUnlocked_0_0", 1, "levelUnlocked_0_1", 1, "levelUnlocked_0_2", 1, "lastLevelPlayedInPack0", 2, "doveCollectedInLevel_0_1", 6);
		Start("PackSelection");
		Run("frames 10", "click pack[0]", "seconds 1", "click pack[1]", "seconds 1");
		Assert.True(Said("sound sfx/select"));
		Assert.True(Find("packFront[0]").transform.position.y > 2);
		// Numbers are shown one above the saved index: level 2 as digit 3, pack 0 as digit 1.
		Assert.Equal("digitSprites[3]", SpriteOf("levelNumber[0]"));
		Assert.Equal("digitSprites[1]", SpriteOf("packNumber"));

		// right stops at the last unlocked level
		Run("click right");
		Assert.True(Said("sound sfx/locked"));
		Assert.Equal("digitSprites[3]", SpriteOf("levelNumber[0]"));

		Run("click left");
		Assert.Equal("digitSprites[2]", SpriteOf("levelNumber[0]"));
		// Level 1's 6 saved doves, over its total.
		Assert.Equal("6/8", Text("doveCountLabel"));

		// back shuts the lid; opening the pack again keeps the level picked
		Run("click back", "seconds 1");
		// The lid closes on the cart, and the pack's front is hidden.
		Assert.Equal("cartSprite[0]", SpriteOf("pack[1]"));
		Assert.False(Find("packFront[0]").renderer.enabled);
		Run("click pack[1]", "seconds 1");
		Assert.Equal("digitSprites[2]", SpriteOf("levelNumber[0]"));

		Run("click play", "seconds 1");
		Assert.Equal("Level", Scene);
		Assert.Equal(0, GameController.instance.GetCurrentPack());
		Assert.Equal(1, GameController.instance.getCurrentLevel());
		// Playing saves the level picked, index 1, as the pack's last one.
		Assert.Equal("1", Pref("lastLevelPlayedInPack0"));
	}

	[Fact]
	public void LockedPackPlaysTheLockedSoundAndDoesNotStart()
	{
		Start("PackSelection");
		Run("frames 10");
		Assert.Equal("lockedCartSprite", SpriteOf("pack[2]"));
		// With no saved preferences, the pack's count shows dashes.
		Assert.Equal("-/-", Text("doveCount[1]"));

		DragToNext();
		DragToNext();
		// Two drags bring pack[2] to the middle of the screen, within 0.1 of x = 0.
		Assert.InRange(Find("pack[2]").transform.position.x, -0.1f, 0.1f);
		Run("click pack[2]", "seconds 1");
		Assert.True(Said("sound sfx/locked"));
		Assert.Equal("PackSelection", Scene);
	}

	[Fact]
	public void DoveCountsPerPackAndCartsFollowTheFinishedPacks()
	{
		// pack 1 sums its levels; pack 2 keeps the older, larger pack total; pack 3 is not open
		Saved("levelUnlocked_0_0", 1, "doveCollectedInLevel_0_0", 5, "doveCollectedInLevel_0_3", 2, "packFinished0", "true",
			"lastLevelPlayedInPack1", 2, "doveCollectedInLevel_1_0", 3, "doveCollectedInPack1", 20);
		Start("PackSelection");
		Run("frames 10");
		// 5 + 2 = 7 doves from the two saved levels of pack 0.
		Assert.Equal("7/88", Text("doveCount[0]"));
		// The saved pack total, 20, is kept over the 3 from its levels.
		Assert.Equal("20/69", Text("doveCount[1]"));
		Assert.Equal("-/-", Text("doveCount[2]"));
		Assert.Equal("pack[2]", SpriteOf("pack[2]"));
		Assert.Equal("lockedCartSprite", SpriteOf("pack[3]"));
	}

	[Fact]
	public void CogGoesToCreditsAndEscapeQuits()
	{
		Start("PackSelection");
		Run("frames 10", "key Escape");
		// Quitting only prints quit, so the scene goes on and can still be clicked.
		Assert.True(Said("quit"));
		// the cog comes down once the packs are in view
		Run("click pack[0]", "seconds 1", "click cog", "seconds 1");
		Assert.True(Said("sound sfx/select2"));
		Assert.Equal("Credits", Scene);
	}

	[Fact]
	public void AdsBoxShowsTheCrossPromotionHandedIn()
	{
		Start("PackSelection");
		// The ad is handed in after the start but before the first frame.
		CrossPromotion.instance.popupAd = new AdUnit() { image = new Texture2D(64, 32), url = "http://ads.example/game" };
		Run("frames 10");
		for (int i = 0; i < 4; i++) {
			DragToNext();
		}
		// Four drags bring pack[4], the ads box, into view with the ad's sprite.
		Assert.Equal("sprite", SpriteOf("pack[4]"));
		Run("click pack[4]");
		Assert.True(Said("url http://ads.example/game"));
		Run("click moreRalnozoButton");
		Assert.True(Said("url http://www.studio.example"));
	}

	[Fact]
	public void EndScreenShowsThePackDovesAndUnlocksTheNextPack()
	{
		Saved("doveCollectedInLevel_0_0", 8, "doveCollectedInLevel_0_9", 10);
		Start("EndScreen");
		// The pack is set before the first frame, so the screen counts pack 0.
		GameController.instance.SetCurrentPack(0);
		Run("frames 20");
		// 8 + 10 = 18 doves from the two saved levels.
		Assert.Equal("18/88", Text("text"));

		Run("click play", "frames 15");
		Assert.Equal("PackSelection", Scene);
		Assert.Equal("true", Pref("packFinished0"));
		// the newly unlocked pack comes into view locked, flashes, then shows its cart
		Assert.Equal("lockedCartSprite", SpriteOf("pack[2]"));
		Run("seconds 1.2");
		// After 1.2 seconds the next pack, 1, waits to be unlocked.
		Assert.Equal(1, GameController.instance.GetPackToUnlock());
		Run("seconds 0.5");
		Assert.Equal("cartSprite[1]", SpriteOf("pack[2]"));
		// Half a second later its cart is shown and the pending unlock is reset to -1.
		Assert.Equal(-1, GameController.instance.GetPackToUnlock());
		Assert.InRange(Find("pack[2]").transform.position.x, -0.1f, 0.1f);
	}

	[Fact]
	public void GameEndingAnimatesThenGoesBackToThePacks()
	{
		Start("GameEnding");
		GameController.instance.SetCurrentPack(2);
		Run("seconds 5");
		string[] heard = { "sound sfx/bird", "sound sfx/vr", "animation eyes_anim", "sound sfx/color" };
		// Filtering the output and keeping the first of each line checks that these four lines
		// were first heard in this order.
		Assert.Equal(heard, output.Where(l => heard.Contains(l)).Distinct());
		Assert.Equal(2, output.Count(l => l == "sound sfx/bird"));
		Assert.Equal(new Vector3(-0.49f, 1.285f, -0.5f), Find("bird1").transform.position);
		Assert.Equal(1f, ((SpriteRenderer)Find("colourLayer").renderer).color.a, 2);
		// a last state with a duration is held through it
		Tween tween = new Tween();
		tween.states.Add(new Tween.TweenState() { duration = 1, def = new Tween.ObjectDef() { position = Vector3.zero } });
		tween.states.Add(new Tween.TweenState() { duration = 1, def = new Tween.ObjectDef() { position = new Vector3(2, 0, 0) } });
		// Two states of one second each, from x = 0 to x = 2: at 0.5 seconds the position is
		// halfway, 1.
		Assert.Equal(1f, tween.GetState(0.5f).position.x, 3);
		// At 1.5 seconds the time lies within the last state's duration, which holds x at 2.
		Assert.Equal(2f, tween.GetState(1.5f).position.x, 3);

		Run("click play", "seconds 1");
		Assert.Equal("PackSelection", Scene);
		// Finishing the third pack saves it as finished and leaves no pack to unlock.
		Assert.Equal("true", Pref("packFinished2"));
		Assert.Equal(-1, GameController.instance.GetPackToUnlock());
	}
}
