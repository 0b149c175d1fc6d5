/*
 * Drives the endless level as a player would, through typed commands and saved preferences, and
 * checks flight, steering, the doves, the level chunks, the weather and the ending panel. Each
 * fact reads the state back through the scene's objects, the sounds printed through Host.Output
 * and the preferences file.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The endless level and the ending panel.
public class LevelTests : GameTest
{
	PlayerController Player { get { return Find<PlayerController>(); } }

	[Fact]
	public void TheBirdTakesOffCollectsDovesCrashesAndTheEndingShowsTheScore()
	{
		// Saved doves from earlier games, so the ending's total can be checked as this game's
		// doves plus 18.
		Saved("totalDovesCollected", 18);
		Start("Level");
		Run("frames 10");
		Assert.Equal(PlayerController.PlayerState.WaitingForStart, Player.getState());
		Assert.True(Find("left").renderer.enabled);
		Vector3 start = Player.transform.position;

		FlyIntoTheFloor();

		int doves = GameController.instance.doveCollectedInLevel;
		Assert.InRange(doves, 2, 10);
		// Each collected dove prints one sfx/bird sound, so the sound count must match the
		// counter.
		Assert.Equal(doves, output.Count(line => line == "sound sfx/bird"));
		Assert.True(Player.transform.position.x > start.x + 1);
		Assert.Equal(PlayerController.PlayerState.Awaking, Player.getState());
		Assert.True(Said("sound sfx/crash"));
		Assert.True(Find<EndingController>().gameObject.activeSelf);
		Assert.Equal(doves.ToString(), Number("score"));
		Assert.Equal(doves.ToString(), Number("bestScore"));
		Assert.Equal((doves + 18).ToString(), Number("totalDoveCount"));
		// Pref reads the file itself, so these values show what the game saved, not what it holds
		// in memory.
		Assert.Equal(doves.ToString(), Pref("bestScore"));
		Assert.Equal((doves + 18).ToString(), Pref("totalDovesCollected"));
		Assert.Equal("1", Pref("crashCount"));
		Assert.True(Find("bestNewScore").activeSelf);
		Assert.True(Find("notificationBubble").activeSelf);
		Assert.False(Find("left").renderer.enabled);
	}

	[Fact]
	public void HoldingTheLeftHalfTurnsCounterClockwiseAndTheRightHalfClockwise()
	{
		Start("Level");
		Run("frames 10", "click player", "frames 10");
		float heading = Player.rigidbody2D.rotation;
		Run("press left", "frames 10");
		// Ten frames holding the left half turn the bird by 30 degrees, so 3 degrees a frame; ten
		// frames on the right then bring it back to the first heading.
		Assert.Equal(heading + 30, Player.rigidbody2D.rotation, 2);
		Assert.Equal(PlayerController.PlayerAnimation.TwistingLeft, Player.getCurrentAnimation());
		Run("press right", "frames 10");
		Assert.Equal(heading, Player.rigidbody2D.rotation, 2);
		Assert.Equal(PlayerController.PlayerAnimation.Twisting, Player.getCurrentAnimation());
		Run("release", "frames 1");
		Assert.Equal(heading, Player.rigidbody2D.rotation, 2);
		Vector2 velocity = Player.rigidbody2D.velocity;
		// After release the heading stays, and the bird still moves at its full speed in that
		// direction.
		Assert.Equal(Player.speed, velocity.magnitude, 3);
	}

	[Fact]
	public void DovesFollowTheBirdAndTheBestScoreFlashesWhenPassed()
	{
		// A best of 1 is passed by the second dove, and the saved bird type picks the owl prefab
		// and its sound.
		Saved("bestScore", 1, "birdType", "owl");
		Start("Level");
		Run("frames 10", "click player");
		bool flashed = false;
		// The flash is sampled on each of 120 frames (two seconds), because it may be off again by
		// the end.
		for (int i = 0; i < 120; i++) {
			Run("frames 1");
			flashed |= Find("best").renderer.enabled;
		}

		List<GameObject> owls = Host.Objects.Where(go => go.name == "owlPrefab(Clone)").ToList();
		Assert.Equal(15, owls.Count);
		Assert.True(Said("sound sfx/birds/owl"));
		Assert.True(Said("sound sfx/endlevel"));
		Assert.True(flashed);
		Vector3 bird = Player.transform.position;
		// At least one owl is active, moving and within 0.6 units of the bird.
		Assert.Contains(owls, owl => owl.activeSelf && owl.rigidbody2D.velocity.magnitude > 0 && Vector2.Distance(owl.transform.position, bird) < 0.6f);
	}

	[Fact]
	public void TheBestScoreFlashesOnceThoughTheCountStaysPastIt()
	{
		Saved("bestScore", 2);
		Start("Level");
		FlyIntoTheFloor();
		Run("seconds 3");
		// With a best of 2, the third dove passes it; the count stays past the best from then on,
		// yet the counter flashes once.
		Assert.Equal(3, GameController.instance.doveCollectedInLevel);
		// the counter's flash, then the ending's new best
		Assert.Equal(2, output.Count(line => line == "sound sfx/endlevel"));
	}

	[Fact]
	public void ASwitchTileCrossedIsFilledOnceTheBirdLeavesIt()
	{
		// on the wall at the top left of a level loaded from its file, the bird waiting on it
		Start("Level");
		Run("frames 20");
		// Loads a level from its file once the scene has run 20 frames, then takes the wall tile
		// at that place.
		Find<LevelController>().LoadLevel("levels/chunks/first");
		Tile tile = LevelController.getActiveMap().getTile(new Vector2(0.08f, 1.68f));
		// The tile is made a trigger so the bird can be placed inside it; a bare switch needs its
		// frames set by hand.
		tile.tileObject.collider2D.isTrigger = true;
		SwitchController fill = new GameObject("switch").AddComponent<SwitchController>();
		fill.transform.position = tile.tileObject.transform.position;
		fill.blankFrames = new Sprite[] { new Sprite() };
		fill.growingFrames = new Sprite[] { new Sprite(), new Sprite() };
		Player.setStartPosition(tile.tileObject.transform.position);
		Run("seconds 1");
		Assert.True(Said("sound sfx/fill"));
		// The fill sound is heard while the bird sits on the tile, but the tag changes only after
		// it leaves.
		Assert.NotEqual("FilledTile", tile.tileObject.tag);

		// One unit to the right takes the bird off the tile; one frame is enough for the tag.
		Player.setStartPosition(tile.tileObject.transform.position + new Vector3(1, 0, 0));
		Run("frames 1");
		Assert.Equal("FilledTile", tile.tileObject.tag);
	}

	[Fact]
	public void ChunksAheadOfTheBirdAreActivatedAndThoseBehindPutAway()
	{
		Start("Level");
		// A single frame of turning right, then eight seconds (480 frames) of flight, with the
		// bird still flying.
		Run("frames 10", "click player", "frames 1", "press right", "frames 1", "release", "seconds 8");
		Assert.Equal(PlayerController.PlayerState.Flying, Player.getState());

		float x = Player.transform.position.x;
		List<TileMap> chunks = Host.Objects.Where(go => go.name.EndsWith("(Clone)") && go.GetComponent<TileMap>() != null).Select(go => go.GetComponent<TileMap>()).ToList();
		Assert.True(chunks.Count >= 81);
		Assert.Contains(chunks, c => c.gameObject.activeSelf && c.transform.position.x > x);
		// No chunk stays active once its exit lies more than 4 units behind the bird.
		Assert.DoesNotContain(chunks, c => c.gameObject.activeSelf && c.transform.position.x + c.exitPosition.x < x - 4);
		Assert.NotEqual("first(Clone)", Find<LevelController>().currentChunkName);
	}

	[Fact]
	public void LightningFlashesOnTheThirdPack()
	{
		Start("Level");
		// Pack 2 counts from zero, so this is the third pack; 600 frames are ten seconds.
		GameController.instance.SetCurrentPack(2);
		HashSet<float> backgrounds = new HashSet<float>();
		for (int i = 0; i < 600; i++) {
			Run("frames 1");
			backgrounds.Add(Camera.main.backgroundColor.r);
		}
		// At least three different red values of the background mean it changed more than once.
		Assert.True(backgrounds.Count >= 3);
	}

	[Fact]
	public void EndingPanelRestartsOnSpaceAndOpensTheShop()
	{
		Start("Level");
		FlyIntoTheFloor();
		Run("key Space", "frames 20");
		// One scene Level line for the start, one for the restart by Space.
		Assert.Equal(2, output.Count(line => line == "scene Level"));
		Assert.Equal(PlayerController.PlayerState.WaitingForStart, Player.getState());

		FlyIntoTheFloor();
		Run("click shopButton", "frames 20");
		Assert.Equal("BirdStore", Scene);
	}

	[Fact]
	public void EndingPanelLinksAndTheUnpaidRemoveAds()
	{
		Start("Level");
		FlyIntoTheFloor();
		// The clicks run in the same frames, then largePlayButton restarts the level.
		Run("click webBarButton", "click ralnozoButton", "click adsButton", "click largePlayButton", "frames 20");

		Assert.True(Said("call openExternalURL http://www.game-site.example/get/"));
		Assert.True(Said("url http://www.studio.example"));
		// Nothing sets the adsRemoved preference to true, so the ads stay.
		Assert.False(AdsManager.instance.AreAdsRemoved());
		Assert.Equal(2, output.Count(line => line == "scene Level"));
	}

	[Fact]
	public void FriendsRetrievedFillsTheLabelsBestFirstAndHighlightsTheLocalPlayer()
	{
		Start("Level");
		FlyIntoTheFloor();
		EndingController ending = Find<EndingController>();
		// The scores come in as JSON, the local player first and with the lower score.
		ending.FriendsRetrieved("{\"players\":[{\"alias\":\"me\",\"score\":3,\"isLocalPlayer\":true},{\"alias\":\"averyveryverylongname\",\"score\":12,\"isLocalPlayer\":false}]}");

		// Best first puts 12 above 3, and the long name is cut to its first 10 letters.
		Assert.Equal("averyveryv", ending.leaderboardPlayersLabel[0].text);
		Assert.Equal("me", ending.leaderboardPlayersLabel[1].text);
		Assert.True(ending.labelBackground.activeSelf);
		// The background sits 0.08 below the local player's label.
		Assert.Equal(ending.leaderboardPlayersLabel[1].transform.position.y - 0.08f, ending.labelBackground.transform.position.y, 3);
	}
}
