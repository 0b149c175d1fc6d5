/*
 * Drives the Level, PackSelection and TitleScreen scenes through the GameTest helpers and checks
 * what finishing a level saves, which levels count as unlocked, which scene each LevelController
 * call loads, how chunks are built from XML or parser nodes, and how the transition tiles fade and
 * move. Most tests begin with StartLevel, act on the LevelController it finds, then advance frames
 * or seconds with Run before asserting on scene names, saved prefs or the recorded output lines.
 * Path is checked on its own, with no scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

// Progress, the level's calls, chunks and tile map, and transitions.
public class ProgressTests : GameTest
{
	/// <summary>
	/// Compares only x and y, each rounded to three decimal places, so 0.32004 matches 0.32 while z
	/// is ignored.
	/// </summary>
	static void Near(float x, float y, Vector3 v)
	{
		Assert.Equal(x, v.x, 3);
		Assert.Equal(y, v.y, 3);
	}

	IEnumerable<GameObject> Tiles()
	{
		// Selects by the clone's name, so it returns every transition tile that exists at that
		// moment, in Host.Objects order.
		return Host.Objects.Where(go => go.name == "transitionTile(Clone)");
	}

	LevelController StartLevel()
	{
		// Each test that needs a level starts here, so it begins 20 frames into a fresh Level
		// scene with its LevelController ready.
		Start("Level");
		Run("frames 20");
		return Find<LevelController>();
	}

	[Fact]
	public void FinishGoesToTheNextLevelAndSavesItsDoves()
	{
		// A stored best of 50 for level 1 of pack 0 is used at the end to show that a replay
		// collecting fewer doves keeps the best.
		Saved("doveCollectedInLevel_0_1", 50);
		Start("PackSelection");
		Run("frames 10", "click pack[0]", "seconds 1", "click pack[1]", "seconds 1");
		Assert.Equal("Level", Scene);
		Run("frames 10", "click player", "seconds 2");
		int doves = GameController.instance.doveCollectedInLevel;
		Assert.True(doves > 0);

		Find<LevelController>().Finish();
		Run("seconds 1");
		Assert.True(Said("sound sfx/end"));
		// The first "scene Level" comes from entering the level through pack selection and the
		// second from Finish loading the next level.
		Assert.Equal(2, output.Count(l => l == "scene Level"));
		Assert.Equal(1, GameController.instance.getCurrentLevel());
		Assert.Equal(doves, GameController.instance.totalDoveCollected);
		Assert.Equal(doves.ToString(), Pref("doveCollectedInLevel_0_0"));
		Assert.Equal("1", Pref("lastLevelPlayedInPack0"));
		Assert.Equal("1", Pref("levelUnlocked_0_1"));

		// fewer doves than the level's best keep the best
		Run("frames 20");
		Find<LevelController>().Finish();
		Run("seconds 1");
		Assert.Equal("50", Pref("doveCollectedInLevel_0_1"));
		Assert.Equal("2", Pref("lastLevelPlayedInPack0"));
	}

	[Fact]
	public void TenthLevelEndsThePackWithEndScreenOrGameEnding()
	{
		// SetCurrentLevel(9) is the tenth level with zero-based numbering; pack 0 ends on
		// EndScreen and pack 2 on GameEnding, and both reset the pack's last-played pref to -1.
		foreach (var (pack, scene) in new[] { (0, "EndScreen"), (2, "GameEnding") }) {
			LevelController level = StartLevel();
			GameController.instance.SetCurrentPack(pack);
			GameController.instance.SetCurrentLevel(9);
			level.Finish();
			Run("seconds 1");
			Assert.Equal(scene, Scene);
			Assert.Equal("-1", Pref("lastLevelPlayedInPack" + pack));
			Assert.False(GameController.instance.shouldStartEndScreen);
		}
	}

	[Fact]
	public void LevelIsUnlockedByPlayingFinishingThePackOrALaterLevel()
	{
		// The three packs unlock three ways: pack 0 by its own unlock pref for level 4, pack 1 by
		// its finished flag (levels up to 9), pack 2 by a last-played value of 3, which unlocks
		// levels 0 to 2 but not 3.
		Saved("levelUnlocked_0_4", 1, "packFinished1", "true", "lastLevelPlayedInPack2", 3);
		Start("TitleScreen");
		GameController game = GameController.instance;
		Assert.True(game.IsLevelUnlocked(4, 0));
		Assert.False(game.IsLevelUnlocked(5, 0));
		Assert.True(game.IsLevelUnlocked(9, 1));
		Assert.False(game.IsLevelUnlocked(10, 1));
		Assert.True(game.IsLevelUnlocked(2, 2));
		Assert.False(game.IsLevelUnlocked(3, 2));
	}

	[Fact]
	public void LevelCallsLoadTheirScenes()
	{
		// The flag says whether the scene line must already be in the output one frame after the
		// call; the others only have to appear within a second.
		var calls = new (Action<LevelController> call, string scene, bool immediate)[] {
			(l => l.Exit(), "TitleScreen", false),
			(l => l.ImmediateExit(), "PackSelection", true),
			(l => l.ImmediateRestart(), "Level", true),
			(l => l.GoToShop(), "BirdStore", false),
			(l => l.Restart(), "Level", false)
		};
		foreach (var c in calls) {
			LevelController level = StartLevel();
			// Clearing here keeps the scene line that StartLevel produced from satisfying the
			// checks below.
			output.Clear();
			c.call(level);
			Run("frames 1");
			Assert.Equal(c.immediate, Said("scene " + c.scene));
			Run("seconds 1");
			Assert.True(Said("scene " + c.scene));
		}
		// Restart counts an attempt
		Assert.Equal(1, GameController.instance.levelAttempts);
	}

	/// <summary>
	/// Builds a one-level copy of the element: attributes become a dictionary and each child keeps
	/// only its name and inner text, with no attributes or grandchildren, which is all the level
	/// format uses.
	/// </summary>
	static ParserNode<string> Parse(XmlNode xml)
	{
		ParserNode<string> node = new ParserNode<string>() { data = xml.Name };
		foreach (XmlAttribute a in xml.Attributes) {
			node.attributes[a.Name] = a.Value;
		}
		// The test XML has no whitespace between elements, so every child here is an element and
		// no "#text" node is added.
		foreach (XmlNode child in xml.ChildNodes) {
			node.children.Add(new ParserNode<string>() { data = child.Name, innerData = child.InnerText });
		}
		return node;
	}

	static string Layout(GameObject chunk)
	{
		// Joins each direct child's name and position, so two chunks give the same string only if
		// they hold the same tiles at the same places in the same order.
		return string.Join(" ", Host.Objects.Where(go => go.transform.parent == chunk.transform).Select(go => go.name + go.transform.position));
	}

	[Fact]
	public void ChunkFromParserNodesIsTheChunkFromXml()
	{
		XmlDocument doc = new XmlDocument();
		// With w=4 the twelve slots wrap every four: the first wall:4 is the top row, then bird,
		// entrance, -, exit form the middle row, and the last wall:4 the bottom row; the expected
		// positions below step 0.16 per column.
		doc.LoadXml("<level w=\"4\" h=\"3\" name=\"ledge\"><active>wall:4,bird,entrance,-,exit,wall:4</active>"
			+ "<difficulty>5</difficulty></level>");
		LevelController level = StartLevel();
		GameObject fromXml = level.CreateChunk(doc.DocumentElement);
		GameObject chunk = level.CreateChunk(Parse(doc.DocumentElement));
		TileMap map = chunk.GetComponent<TileMap>();

		Assert.Equal("ledge", chunk.name);
		Assert.Equal(5, map.difficulty);
		Assert.Single(map.birdsPosition);
		Near(0, 0.32f, map.birdsPosition[0]);
		Near(0.16f, 0.32f, map.entrancePosition);
		Near(0.48f, 0.32f, map.exitPosition);
		// a wall, and no tile where the bird or nothing is
		Assert.Equal("wall(Clone)", map.getTile(new Vector2(0.08f, 0.56f)).tileObject.name);
		Assert.Null(map.getTile(new Vector2(0.08f, 0.40f)));
		Assert.Null(map.getTile(new Vector2(0.40f, 0.40f)));

		Assert.Equal(fromXml.GetComponent<TileMap>().birdsPosition, map.birdsPosition);
		Assert.Equal(Layout(fromXml), Layout(chunk));
	}

	[Fact]
	public void LoadLevelFillsTheMapThatGetTileReads()
	{
		LevelController level = StartLevel();
		level.LoadLevel("levels/chunks/first");
		TileMap map = LevelController.getActiveMap();
		Assert.Equal("wall(Clone)", map.getTile(new Vector2(0.08f, 1.68f)).tileObject.name);
		Assert.Equal("start_right(Clone)", map.getTile(new Vector2(0.56f, 0.88f)).tileObject.name);
		Assert.Null(map.getTile(new Vector2(0.88f, 0.88f)));
		// Column 23 spans 3.68 to 3.84 at 0.16 per tile, so x=3.76 is its centre and both lookups
		// must return the same tile object.
		Assert.Same(map.getTile(23, 9), map.getTile(new Vector2(3.76f, 0.24f)));
		// no tile above, left or right of the map
		Assert.Null(map.getTile(new Vector2(0.08f, map.height * 0.16f + 0.24f)));
		Assert.Null(map.getTile(new Vector2(-0.24f, 1.52f)));
		Assert.Null(map.getTile(new Vector2(map.width * 0.16f + 0.08f, 1.68f)));
	}

	[Fact]
	public void StartTilesPlaceTheBirdAndCameraInTheChunkBeingBuilt()
	{
		LevelController level = StartLevel();
		PlayerController player = Find<PlayerController>();
		XmlDocument doc = new XmlDocument();
		// "-:5" fills slots 0 to 4, so start is slot 5, the second column of the second row; in
		// the next chunk start_left is slot 7, the last column of that row.
		doc.LoadXml("<level w=\"4\" h=\"2\"><active>-:5,start</active></level>");
		level.CreateChunk(doc.DocumentElement);
		Near(0.14f, 0.20f, player.transform.position);
		Near(0.14f, 0.20f, Camera.main.transform.position);

		doc.LoadXml("<level w=\"4\" h=\"2\"><active>-:7,start_left</active></level>");
		level.CreateChunk(doc.DocumentElement);
		Near(0.56f, 0.24f, player.transform.position);
		Near(0.56f, 0.58f, Camera.main.transform.position);
		Assert.Equal(180, player.rigidbody2D.rotation, 2);
	}

	[Fact]
	public void LevelTextShowsTheCurrentLevelThenTheTilesFadeOut()
	{
		LevelController level = StartLevel();
		GameController.instance.SetCurrentLevel(3);
		level.transition.displayLevelText();
		Run("frames 1");
		GameObject text = Find("levelTextSprites[3](Clone)");
		Vector3 camera = Camera.main.transform.position;
		Near(camera.x, camera.y, text.transform.position);
		Assert.True(text.renderer.enabled);
		Assert.All(Tiles(), t => Assert.True(t.renderer.enabled));

		Run("frames 30");
		Assert.False(text.renderer.enabled);
		// After 30 frames the level text is hidden and the fade-out is still running; it ends
		// within the next 10 frames and leaves every tile hidden.
		Assert.Equal(TransitionController.State.FadeOut, level.transition.getState());
		Run("frames 10");
		Assert.Equal(TransitionController.State.None, level.transition.getState());
		Assert.All(Tiles(), t => Assert.False(t.renderer.enabled));

		// addOffset moves every tile
		List<Vector3> before = Tiles().Select(t => t.transform.position).ToList();
		level.transition.addOffset(new Vector3(0.5f, -0.25f, 0));
		List<Vector3> after = Tiles().Select(t => t.transform.position).ToList();
		Assert.NotEmpty(before);
		// Zip pairs tiles by their index, so this relies on Tiles() yielding the same tiles in the
		// same order before and after the offset.
		Assert.All(before.Zip(after), p => Near(p.First.x + 0.5f, p.First.y - 0.25f, p.Second));
	}

	[Fact]
	public void FadeInRunsOnRealTimeAndHoldsItsLastFrame()
	{
		LevelController level = StartLevel();
		// With the time scale at zero, game time stands still, so any sprite change during the
		// frames below must come from real time.
		Time.timeScale = 0;
		level.transition.Fade(TransitionController.State.FadeIn);
		Run("frames 4");
		Assert.All(Tiles(), t => Assert.Equal("inSprites[2]", ((SpriteRenderer)t.renderer).sprite.name));
		// no other fade starts while one runs
		level.transition.Fade(TransitionController.State.FadeOut);
		Run("frames 3");
		// Still FadeIn three frames after the FadeOut request shows that the request was dropped
		// rather than queued.
		Assert.Equal(TransitionController.State.FadeIn, level.transition.getState());
		Run("frames 1");
		Assert.Equal(TransitionController.State.None, level.transition.getState());
		Run("frames 5");
		Assert.All(Tiles(), t => Assert.True(t.renderer.enabled));
		Assert.All(Tiles(), t => Assert.Equal("inSprites[3]", ((SpriteRenderer)t.renderer).sprite.name));
	}

	[Fact]
	public void PathPositionRunsAlongItsSegmentsAndStopsAtTheEnds()
	{
		Path path = new Path();
		// The segments are 3 and 4 long, 7 in all: 1.5 is halfway along the first, 5 is 2 into the
		// second, giving (3, 2), and -1 and 9 fall outside 0 to 7 and stop at the first and last
		// points.
		path.points.AddRange(new[] { new Vector2(0, 0), new Vector2(3, 0), new Vector2(3, 4) });
		Near(0, 0, path.getPosition(-1));
		Near(1.5f, 0, path.getPosition(1.5f));
		Near(3, 2, path.getPosition(5));
		Near(3, 4, path.getPosition(9));
	}
}
