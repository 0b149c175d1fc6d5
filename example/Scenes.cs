/*
 * Builds a scene's objects entirely in code. Build looks the scene name up in builders. An unknown
 * name is reported through Host.Output and nothing is created. Otherwise Common makes the
 * singletons and the camera, and then the scene's builder makes its root controller and wires each
 * public field through the small helpers at the end of the class. mainCamera is shared state:
 * Common sets it, and Transition, PackSelection and Level read it, so Common has to run first.
 * Builders call Fill on a component after setting its fields, so only the Sprite fields still null
 * get generated sprites, and IntroAnimation ends the intro scene on a timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using UnityEngine;

// Unity's part: the objects each scene file would hold, built in code. The art is missing, so every
// object is a blank placeholder: a sprite named after its field (and index, e.g. playFrames[1]) and,
// for what can be clicked, a 0.32 x 0.32 box collider. Scripts that place objects in Start win.
public static class Scenes
{
	/// <summary>
	/// Keys are matched exactly and case-sensitively by the default string comparer. A new scene
	/// needs both an entry here and its builder method.
	/// </summary>
	static Dictionary<string, Action> builders = new Dictionary<string, Action>() {
		{ "Intro", Intro }, { "Splash", Splash }, { "TitleScreen", TitleScreen }, { "Credits", Credits },
		{ "BirdStore", BirdStore }, { "PackSelection", PackSelection }, { "Level", Level },
		{ "EndScreen", EndScreen }, { "GameEnding", GameEnding }
	};

	/// <summary>
	/// One shared 16 x 16 texture backs every sprite made by Sprite. At 100 pixels per unit, each
	/// sprite is 0.16 x 0.16 world units.
	/// </summary>
	static Texture2D texture = new Texture2D(16, 16);
	/// <summary>
	/// Reset by Common on every Build, so it always refers to the camera of the latest build.
	/// </summary>
	static GameObject mainCamera;

	public static void Build(string name)
	{
		Action builder;
		// An unknown name returns before Common, so not even the camera or the singletons are
		// made.
		if (!builders.TryGetValue(name, out builder)) {
			Host.Output("no scene " + name);
			return;
		}
		// Common must come first: Transition, PackSelection and Level read mainCamera, which
		// Common sets.
		Common();
		builder();
	}

	// What every scene holds: the persistent singletons (their Awake destroys the duplicates) and the
	// main camera.
	static void Common()
	{
		// Each build makes a new set of these objects. AdsManager and CrossPromotion keep the
		// first instance in their static field and destroy the later ones in Awake.
		new GameObject("GameController").AddComponent<GameController>();
		new GameObject("AdsManager").AddComponent<AdsManager>();
		new GameObject("CrossPromotion").AddComponent<CrossPromotion>();

		// The tag MainCamera is what Camera.main looks for, and PopupController converts mouse
		// positions through Camera.main.
		mainCamera = Blank("Main Camera", 0, 0);
		mainCamera.tag = "MainCamera";
		// At z = -10, looking along +z, the camera sees the objects placed at z = 0 by Blank.
		mainCamera.transform.position = new Vector3(0, 0, -10);
		Camera camera = mainCamera.AddComponent<Camera>();
		camera.orthographic = true;
		// A half-height of 1.6 gives a view 3.2 units tall, which is 20 sprites of 0.16.
		camera.orthographicSize = 1.6f;
	}

	// The transition tiles cover the camera where it is at their Start: in the level, after the level
	// has moved it to the bird.
	static TransitionController Transition()
	{
		TransitionController transition = Blank("transition", 0, 0).AddComponent<TransitionController>();
		transition.camera = mainCamera;
		// The tile is built with a sprite in the scene and then handed to Host.MakePrefab through
		// Prefab, like every other prefab here.
		transition.transitionTilePrefab = Prefab(Show("transitionTile", 0, 0));
		transition.inSprites = Sprites("inSprites", 4);
		transition.outSprites = Sprites("outSprites", 4);
		// Ten prefabs, indexed 0 to 9, named levelTextSprites[0] to levelTextSprites[9].
		transition.levelTextSprites = new GameObject[10];
		for (int i = 0; i < 10; i++) {
			transition.levelTextSprites[i] = Prefab(Show("levelTextSprites[" + i + "]", 0, 0));
		}
		return transition;
	}

	static void Intro()
	{
		IntroController intro = Blank("intro", 0, 0).AddComponent<IntroController>();
		intro.transition = Transition();
		// IntroAnimation needs the controller so that it can call IntroFinished once its length
		// has passed.
		Show("introAnimation", 0, 0).AddComponent<IntroAnimation>().intro = intro;
	}

	static void Splash()
	{
		SplashController splash = Blank("splash", 0, 0).AddComponent<SplashController>();
		splash.transition = Transition();
		splash.copyright = Button("copyright", 0, -1.5f);
		splash.ralnozo = Animated(Button("ralnozo", 0, 0.3f));
		splash.dustPuff = Animated(Button("dustPuff", 0, -0.2f));
		// Both doves get an Animator through Animated; their shadows are plain buttons at the same
		// x, 0.5 lower.
		splash.doves = new GameObject[] { Animated(Button("doves[0]", -0.5f, 0)), Animated(Button("doves[1]", 0.5f, 0)) };
		splash.shadows = new GameObject[] { Button("shadows[0]", -0.5f, -0.5f), Button("shadows[1]", 0.5f, -0.5f) };
	}

	static void TitleScreen()
	{
		TitleScreenController title = Blank("titleScreen", 0, 0).AddComponent<TitleScreenController>();
		title.transition = Transition();
		title.ads = Blank("ads", 0, 0).AddComponent<Ads>();
		title.popup = Button("popup", 0, 0.6f).AddComponent<PopupController>();
		title.cog = Button("cog", 2.2f, 1.4f);
		title.dropdown = Button("dropdown", -2.2f, 1.4f);
		// The dropdown items are children of the dropdown. Their y values of -0.32, -0.64, -0.96
		// and -1.28 stack them one 0.32 button height apart below it.
		Transform list = title.dropdown.transform;
		title.moreRalnozo = Button("moreRalnozo", 0, -0.32f, list);
		title.gamecenter = Button("gamecenter", 0, -0.64f, list);
		title.achievements = Button("achievements", 0, -0.96f, list);
		title.signIn = Button("signIn", 0, -1.28f, list);
		title.leaderboardButton = Button("leaderboardButton", -0.8f, -0.5f);
		title.playButton = Button("playButton", 0, -0.5f);
		title.gameboyButton = Button("gameboyButton", 0.8f, -0.5f);
		title.loadingIndicator = Button("loadingIndicator", 0, -1.2f);
		// Starts inactive, so it is not seen until something turns it on.
		title.loadingIndicator.SetActive(false);
		title.notificationBubble = Button("notificationBubble", -0.5f, -0.2f);
		// Fill comes last, so the fields set above keep their values and only the remaining sprite
		// fields get two-sprite arrays.
		Fill(title, 2);
	}

	static void Credits()
	{
		CreditsController credits = Blank("credits", 0, 0).AddComponent<CreditsController>();
		credits.transition = Transition();
		string[] names = { "exit", "exitOver", "musicOn", "musicOff", "musicOver", "sfxOn", "sfxOff", "sfxOver", "ralnozoOn", "ralnozoOver", "restore", "restoreOver" };
		foreach (string name in names) {
			// Each name must be a public field of CreditsController. Otherwise GetField returns
			// null and SetValue throws. The name is also used as the sprite name. All twelve
			// buttons sit at the origin.
			typeof(CreditsController).GetField(name).SetValue(credits, Button(name, 0, 0));
		}
	}

	static void BirdStore()
	{
		BirdStore store = Blank("birdStore", 0, 0).AddComponent<BirdStore>();
		store.transition = Transition();
		store.ads = Blank("ads", 0, 0).AddComponent<Ads>();
		store.select = Button("select", 0, -0.9f);
		// select and padlock share the position (0, -0.9).
		store.padlock = Button("padlock", 0, -0.9f);
		store.back = Button("back", 2.2f, 1.4f);
		store.left = Button("left", -1.2f, 0.1f);
		store.right = Button("right", 1.2f, 0.1f);
		store.exit = Button("exit", 2.2f, -1.4f);
		store.adsButton = Button("adsButton", -2.2f, -1.4f);
		store.ralnozoButton = Button("ralnozoButton", -1.8f, -1.4f);
		store.illustration = Button("illustration", 0, 0.2f);
		store.birdLabel = Button("birdLabel", 0, 0.8f);
		store.tick = Button("tick", 0.5f, 0.8f);
		store.total = Number("total", -1.8f, 1.4f);
		store.doveCountForUnlocking = Number("doveCountForUnlocking", 0, -0.2f);
		// Thirteen sprites per array, the same count as the birds list in Level.
		store.birdIllustrations = Sprites("birdIllustrations", 13);
		store.birdsLabel = Sprites("birdsLabel", 13);
		store.birdsSilouhette = Sprites("birdsSilouhette", 13);
		Fill(store, 2);
	}

	// The controller scrolls: the title, the three packs and the ads box are its children, one
	// screen apart, each pack with its lid, its dove count and its card menu.
	static void PackSelection()
	{
		// The pages are 3.2 units apart along x.
		const float step = 3.2f;
		PackSelectionController packs = Blank("packSelection", 0, 0).AddComponent<PackSelectionController>();
		Transform row = packs.transform;
		packs.transition = Transition();
		packs.camera = mainCamera;
		packs.popup = Button("popup", 0, 0.8f).AddComponent<PopupController>();
		packs.pack = new GameObject[5];
		packs.packFront = new GameObject[3];
		packs.packBack = new GameObject[3];
		packs.cardMenu = new CardMenuController[3];
		packs.doveCount = new TextMesh[3];
		for (int i = 0; i < 5; i++) {
			// pack[0] to pack[4] sit at x = 0, 3.2, 6.4, 9.6 and 12.8 under row, so they move with
			// the controller's transform.
			packs.pack[i] = Button("pack[" + i + "]", i * step, 0, row);
		}
		for (int i = 0; i < 3; i++) {
			// (i + 1) * step puts packBack[i], packFront[i], doveCount[i] and cardMenu[i] on the
			// page of pack[i + 1]. For example, i = 0 gives x = 3.2.
			float x = (i + 1) * step;
			packs.packBack[i] = Button("packBack[" + i + "]", x, 0, row);
			packs.packFront[i] = Button("packFront[" + i + "]", x, 0, row);
			packs.doveCount[i] = Text("doveCount[" + i + "]", x, -0.6f, row);
			packs.cardMenu[i] = CardMenu(i, x, row);
		}
		packs.start = Button("start", 0, -1.0f, row);
		// The ads box components go on pack[4], the last page, which already has a collider from
		// Button.
		packs.ads = packs.pack[4].AddComponent<AdsBoxController>();
		packs.ads.ads = packs.pack[4].AddComponent<Ads>();
		// At 4 * step = 12.8 it sits on the ads box page, 0.9 below it.
		packs.moreRalnozoButton = Button("moreRalnozoButton", 4 * step, -0.9f, row);
		packs.cartSprite = Sprites("cartSprite", 3);
		Fill(packs, 2);

		// ui has no parent, so it does not move when the packSelection transform scrolls.
		PackSelectionUIController ui = Blank("ui", 0, 0).AddComponent<PackSelectionUIController>();
		ui.parent = packs;
		ui.cog = Button("cog", 2.2f, 1.4f, ui.transform);
		ui.dropdown = Button("dropdown", -2.2f, 1.4f, ui.transform);
		string[] items = { "gameCenter", "facebook", "twitter", "share", "achievements" };
		for (int i = 0; i < items.Length; i++) {
			GameObject item = Button(items[i], 0, -0.32f * (i + 1), ui.dropdown.transform);
			// Only the renderer is disabled: the 0.32 collider that Button added stays enabled.
			item.renderer.enabled = false;
			// As in Credits, each item name must match a public field of
			// PackSelectionUIController, or SetValue throws.
			typeof(PackSelectionUIController).GetField(items[i]).SetValue(ui, item);
		}
		// Fill returns the same component, so it can be stored in packs.ui directly.
		packs.ui = Fill(ui, 2);
	}

	static CardMenuController CardMenu(int id, float x, Transform parent)
	{
		// The card menu is a child of row at its pack's x. Its own parts are placed relative to
		// it.
		CardMenuController card = Blank("cardMenu[" + id + "]", x, 0, parent).AddComponent<CardMenuController>();
		Transform t = card.transform;
		card.packId = id;
		card.play = Button("play", 0, -0.9f, t);
		card.back = Button("back", 0.9f, 0.9f, t);
		card.left = Button("left", -0.7f, -0.4f, t);
		card.right = Button("right", 0.7f, -0.4f, t);
		// levelInfo has no sprite. It is the parent for the pack number, the level digits and the
		// dove count, so their positions are relative to it.
		card.levelInfo = Blank("levelInfo", 0, 0, t);
		Transform info = card.levelInfo.transform;
		card.packNumber = Button("packNumber", -0.4f, 0.5f, info);
		// Two digit objects 0.2 apart. digitSprites holds ten sprites, indexed 0 to 9.
		card.levelNumber = new GameObject[] { Button("levelNumber[0]", 0, 0.5f, info), Button("levelNumber[1]", 0.2f, 0.5f, info) };
		card.doveCountLabel = Text("doveCountLabel", 0.3f, 0.25f, info).gameObject;
		card.doveIcon = Button("doveIcon", -0.1f, 0.25f, info);
		card.digitSprites = Sprites("digitSprites", 10);
		return Fill(card, 2);
	}

	// The endless level. Only walls, doves and the player collide here: other placeholders have no
	// collider, except the buttons of the ending panel.
	static void Level()
	{
		LevelController level = Blank("level", 0, 0).AddComponent<LevelController>();
		level.transition = Transition();
		// The camera component goes on the camera Common made, so level.camera and mainCamera are
		// the same object.
		CameraController camera = mainCamera.AddComponent<CameraController>();
		level.camera = camera;

		GameObject body = Show("player", 0, 0);
		// Layers used here: 8 for the player, 9 for walls and 10 for birds.
		body.layer = 8;
		body.tag = "Player";
		Box(body, 0.1f);
		// A gravity scale of 0 keeps the heading velocity set in PlayerController.Fly from being
		// pulled down.
		body.AddComponent<Rigidbody2D>().gravityScale = 0;
		// Fill runs before PlayerController.Start, so each animation array already holds four
		// sprites when Start builds the animations. At animationSpeed 12, a one-shot animation
		// then lasts 4 / 12 ≈ 0.33 s.
		PlayerController player = Fill(body.AddComponent<PlayerController>(), 4);
		player.level = level;
		player.smack = Fill(Show("smack", 0, 0).AddComponent<SmackController>(), 4);
		level.player = player;
		camera.player = player;

		ShadowController shadow = Fill(Show("shadow", 0, 0).AddComponent<ShadowController>(), 4);
		shadow.player = player;

		DovesCounterController counter = Blank("dovesCounter", 0, 0).AddComponent<DovesCounterController>();
		counter.camera = camera;
		counter.numbers = Sprites("numbers", 10);
		counter.numbersLight = Sprites("numbersLight", 10);
		counter.figurePrefab = Prefab(Show("dovesCounter.figure", 0, 0));
		counter.best = Show("best", 0, 0.7f);
		// The "best" sprite exists but is not drawn until its renderer is enabled.
		counter.best.renderer.enabled = false;
		level.dovesCounter = counter;

		TouchTutorialController tutorial = Blank("touchTutorial", 0, 0).AddComponent<TouchTutorialController>();
		tutorial.player = player;
		tutorial.left = Show("left", -1.9f, -0.3f, tutorial.transform);
		tutorial.right = Show("right", 1.9f, -0.3f, tutorial.transform);
		Fill(tutorial, 4);

		level.loadingIndicator = Show("loadingIndicator", 0, -1.2f);
		level.loadingIndicator.SetActive(false);
		level.movingTileShadow = Prefab(Show("movingTileShadow", 0, 0));
		// The ending panel gets the level so it can refer back to it.
		level.endingController = Ending(level);

		string[] birds = { "bird", "owl", "helicopter", "bee", "bat", "horse", "chicken", "pterodactyl", "pelican", "parrot", "pigeon", "reindeer", "penguin" };
		foreach (string bird in birds) {
			// This needs a public LevelController field named <bird>Prefab for each of the 13
			// names, such as owlPrefab. Otherwise SetValue throws.
			typeof(LevelController).GetField(bird + "Prefab").SetValue(level, BirdPrefab(bird + "Prefab"));
		}

		GameObject wall = Show("wall", 0, 0);
		wall.layer = 9;
		// A box of 0.16 matches one sprite, which is 16 pixels at 100 per unit.
		Box(wall, 0.16f);
		// The dove tile is a bare object with only the tag Bird: no sprite and no collider.
		GameObject dove = new GameObject("bird");
		dove.tag = "Bird";
		// Array positions: 0 wall, 1 dove, 2 start, 3 entrance, 4 exit.
		level.tilePrefabs = new GameObject[] { Prefab(wall), Prefab(dove), StartTile(), Prefab(new GameObject("entrance")), Prefab(new GameObject("exit")) };

		// The chunks the level picks from by difficulty: every chunk file but the first, which the
		// level loads itself.
		List<GameObject> chunks = new List<GameObject>();
		// Files are listed from disk under Host.ResourcesPath, but each one is read through
		// Resources.Load by name. A file must therefore also exist as the TextAsset
		// levels/chunks/<name>, or the .text access throws.
		string[] files = Directory.GetFiles(System.IO.Path.Combine(Host.ResourcesPath, "levels", "chunks"), "*.xml");
		// An ordinal sort makes chunksDef's order independent of the order in which the file
		// system lists files.
		Array.Sort(files, StringComparer.Ordinal);
		foreach (string file in files) {
			string name = System.IO.Path.GetFileNameWithoutExtension(file);
			if (name == "first") {
				continue;
			}
			XmlDocument doc = new XmlDocument();
			// Resources paths leave out the .xml extension, so only the file name is appended.
			doc.LoadXml(((TextAsset)Resources.Load("levels/chunks/" + name, typeof(TextAsset))).text);
			// Only the first <level> element of each file is turned into a chunk.
			chunks.Add(Prefab(level.CreateChunk(doc.GetElementsByTagName("level")[0])));
		}
		level.chunksDef = chunks.ToArray();
	}

	static GameObject BirdPrefab(string name)
	{
		GameObject go = Show(name, 0, 0);
		// Same layer, tag, box and zero gravity pattern for every bird prefab; only the sprite
		// names differ.
		go.layer = 10;
		go.tag = "Bird";
		Box(go, 0.16f);
		go.AddComponent<Rigidbody2D>().gravityScale = 0;
		BirdController bird = Fill(go.AddComponent<BirdController>(), 4);
		// The shadow sprite is named after the prefab, for example owlPrefab.shadow.
		bird.shadowPrefab = Prefab(Show(name + ".shadow", 0, 0));
		return Prefab(go);
	}

	// The bed the bird sleeps in, facing right, with its cloud; the sheet flies off at take-off.
	static GameObject StartTile()
	{
		GameObject go = Show("start_right", 0, 0);
		go.tag = "Start";
		// Fill runs before cloud and the prefabs are set, which is harmless: those are GameObject
		// fields, and Fill only touches Sprite fields.
		StartController start = Fill(go.AddComponent<StartController>(), 4);
		start.cloud = Show("cloud", 0, 0, go.transform);
		GameObject sheet = Show("sheet", 0, 0);
		// The sheet keeps the default gravity scale, unlike the player and the birds, which set it
		// to 0.
		sheet.AddComponent<Rigidbody2D>();
		start.sheetPrefab = Prefab(sheet);
		start.sheetShadowPrefab = Prefab(Show("sheetShadow", 0, 0));
		start.leftKeyPrefab = Prefab(Show("leftKey", 0, 0));
		start.rightKeyPrefab = Prefab(Show("rightKey", 0, 0));
		return Prefab(go);
	}

	// The panel shown after a crash, inactive until then; it follows the camera, so its children sit
	// where they show on screen. The high-score table (web) is inside it, inactive too.
	static EndingController Ending(LevelController level)
	{
		GameObject go = Blank("ending", 0, 0);
		// Deactivated before any component is added, so Unity does not run EndingController's
		// Awake until the panel is activated.
		go.SetActive(false);
		EndingController ending = go.AddComponent<EndingController>();
		Transform t = go.transform;
		ending.level = level;
		ending.ads = Blank("ads", 0, 0, t).AddComponent<Ads>();
		ending.overlay = Show("overlay", 0, 0, t);
		ending.score = Number("score", 0, 0.48f, t);
		ending.bestScore = Number("bestScore", 1.92f, 0.23f, t);
		ending.totalDoveCount = Number("totalDoveCount", 0.31f, 0.43f, t);
		ending.bestNewScore = Show("bestNewScore", 0.3f, 0.9f, t);
		ending.bestNewScore.SetActive(false);
		ending.bestLabel = Show("bestLabel", 0.97f, 0.35f, t);
		ending.leaderboardButton = Button("leaderboardButton", -1.2f, 0.1f, t);
		ending.shopButton = Button("shopButton", -0.75f, 0.1f, t);
		// A child of the shop button, so it moves and hides with it.
		ending.notificationBubble = Show("notificationBubble", 0, 0, ending.shopButton.transform);
		ending.largePlayButton = Button("largePlayButton", 0, -0.45f, t);
		ending.largePlayButton.SetActive(false);
		ending.playButton = Button("playButton", 0.45f, -0.45f, t);
		ending.adsButton = Button("adsButton", 1.5f, -0.45f, t);
		ending.ralnozoButton = Button("ralnozoButton", 1.9f, -0.45f, t);
		ending.shareButton = Button("shareButton", -1.6f, -0.9f, t);
		ending.shareButton.SetActive(false);
		ending.twitterButton = Button("twitterButton", -1.2f, -0.9f, t);
		ending.facebookButton = Button("facebookButton", -0.8f, -0.9f, t);
		ending.mobileBar = Show("mobileBar", -1.8f, -1.3f, t);
		ending.webBarButton = Button("webBarButton", 0, -1.3f, t);
		ending.webBarButton.SetActive(false);
		ending.playStoreButton = Button("playStoreButton", 0.6f, -1.3f, t);
		ending.itunesButton = Button("itunesButton", 1.0f, -1.3f, t);
		ending.gameCenterObject = Show("gameCenterObject", -1.8f, 0.9f, t);
		Transform friends = ending.gameCenterObject.transform;
		ending.leaderboardPlayersLabel = new TextMesh[5];
		ending.leaderboardRankLabel = new TextMesh[5];
		for (int i = 0; i < 5; i++) {
			// Five rows 0.16 apart at y = 0.3, 0.14, -0.02, -0.18 and -0.34. The rank is at x =
			// -0.3 and the name at x = 0.
			ending.leaderboardRankLabel[i] = Text("leaderboardRankLabel[" + i + "]", -0.3f, 0.3f - 0.16f * i, friends);
			ending.leaderboardPlayersLabel[i] = Text("leaderboardPlayersLabel[" + i + "]", 0, 0.3f - 0.16f * i, friends);
		}
		ending.labelBackground = Show("labelBackground", 0, 0.3f, friends);
		ending.labelBackground.SetActive(false);
		ending.highScore = HighScores(ending, t);
		return Fill(ending, 2);
	}

	static HighScoreTable HighScores(EndingController ending, Transform parent)
	{
		GameObject go = Blank("highScore", 0, 0, parent);
		// Deactivated before the table component is added, for the same reason as the ending
		// panel.
		go.SetActive(false);
		HighScoreTable table = go.AddComponent<HighScoreTable>();
		Transform t = go.transform;
		table.ending = ending;
		table.scoreTitle = Show("scoreTitle", 0, 0.8f, parent);
		table.players = new TextMesh[10];
		table.scores = new TextMesh[10];
		for (int i = 0; i < 10; i++) {
			// Ten rows 0.2 apart, from y = 1.3 down to 1.3 - 0.2 * 9 = -0.5. The name column is at
			// x = -2.0 and the score column at x = -0.9.
			table.players[i] = Text("players[" + i + "]", -2.0f, 1.3f - 0.2f * i, t);
			table.scores[i] = Text("scores[" + i + "]", -0.9f, 1.3f - 0.2f * i, t);
		}
		table.bestScore = Number("bestScore", 0.9f, 1.3f, t);
		table.bestLabel = Show("bestLabel", 1.5f, 1.3f, t);
		table.inputFrame = Show("inputFrame", 0.9f, 0.7f, t);
		table.namePrompt = Text("namePrompt", 0.9f, 0.7f, t).gameObject;
		// The prompt is text, not a button, so it gets its own 0.32 box to be clickable.
		Box(table.namePrompt, 0.32f);
		table.submitButton = Button("submitButton", 1.6f, 0.7f, t);
		table.previousButton = Button("previousButton", 0.7f, 0.2f, t);
		table.nextButton = Button("nextButton", 1.1f, 0.2f, t);
		table.goBackButton = Button("goBackButton", 2.1f, 1.3f, t);
		return Fill(table, 2);
	}

	static void EndScreen()
	{
		EndScreenController end = Blank("endScreen", 0, 0).AddComponent<EndScreenController>();
		end.transition = Transition();
		// Text has no default parent, so null is passed to put the text at the scene root.
		end.text = Text("text", 0, 0.3f, null);
		end.achievements = Button("achievements", -0.68f, -0.55f);
		end.gameCenter = Button("gameCenter", -0.34f, -0.55f);
		end.facebook = Button("facebook", 0, -0.55f);
		end.twitter = Button("twitter", 0.34f, -0.55f);
		end.share = Button("share", 0.68f, -0.55f);
		end.play = Button("play", 0, -0.92f);
		Fill(end, 2);
	}

	static void GameEnding()
	{
		GameEndingController ending = Blank("gameEnding", 0, 0).AddComponent<GameEndingController>();
		ending.transition = Transition();
		ending.colourLayer = Button("colourLayer", 0, 0);
		ending.vr = Button("vr", 0.09f, 0.26f);
		ending.head = Button("head", 0.09f, 0.16f);
		ending.eyes = Animated(Button("eyes", 0.09f, 0.2f));
		ending.bird1 = Button("bird1", -0.49f, 0);
		ending.bird2 = Button("bird2", 0.67f, 0);
		ending.gameCenter = Button("gameCenter", -2.16f, -0.8f);
		ending.facebook = Button("facebook", -1.84f, -0.8f);
		ending.twitter = Button("twitter", -1.52f, -0.8f);
		ending.share = Button("share", -1.2f, -0.8f);
		ending.achievements = Button("achievements", -0.88f, -0.8f);
		ending.play = Button("play", 1.8f, -0.8f);
		Fill(ending, 2);
	}

	static GameObject Blank(string name, float x, float y, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		// The parent is set before the local position, so x and y are relative to the parent. With
		// a null parent they are world coordinates.
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	// Something seen: a sprite named after it.
	static GameObject Show(string name, float x, float y, Transform parent = null)
	{
		GameObject go = Blank(name, x, y, parent);
		// Each call creates a new sprite named after the object.
		go.AddComponent<SpriteRenderer>().sprite = Sprite(name);
		return go;
	}

	// Something seen that can be clicked.
	static GameObject Button(string name, float x, float y, Transform parent = null)
	{
		GameObject go = Show(name, x, y, parent);
		// The 0.32 square is twice a 0.16 sprite, and it is the only collider a button gets.
		Box(go, 0.32f);
		return go;
	}

	static void Box(GameObject go, float size)
	{
		go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
	}

	static TextMesh Text(string name, float x, float y, Transform parent)
	{
		GameObject go = Blank(name, x, y, parent);
		// The MeshRenderer is added before the TextMesh, which draws through it.
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<TextMesh>();
	}

	static GameObject Animated(GameObject go)
	{
		go.AddComponent<Animator>();
		return go;
	}

	static NumberLabelComponent Number(string name, float x, float y, Transform parent = null)
	{
		NumberLabelComponent label = Blank(name, x, y, parent).AddComponent<NumberLabelComponent>();
		// Each label gets its own ten sprites, numbers[0] to numbers[9], which SetNumber indexes
		// by digit value.
		label.numbers = Sprites("numbers", 10);
		// The figure prefab is named after the label, for example score.figure.
		label.figurePrefab = Prefab(Show(name + ".figure", 0, 0));
		return label;
	}

	static GameObject Prefab(GameObject go)
	{
		Host.MakePrefab(go);
		// Returns the same object, so the call can be nested in assignments.
		return go;
	}

	static Sprite Sprite(string name)
	{
		// The rectangle covers the whole texture, with the pivot at its centre.
		Sprite sprite = UnityEngine.Sprite.Create(texture, new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f), 100);
		sprite.name = name;
		return sprite;
	}

	static Sprite[] Sprites(string name, int count)
	{
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++) {
			// Sprite names run from name[0] to name[count - 1].
			sprites[i] = Sprite(name + "[" + i + "]");
		}
		return sprites;
	}

	// Gives the Sprite and Sprite[] fields still empty their placeholders: arrays of `frames` sprites.
	static T Fill<T>(T component, int frames) where T : Component
	{
		// GetFields with Public and Instance includes public fields inherited from base classes.
		foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			// Fields already set by the builder or by a field initialiser are skipped.
			if (field.GetValue(component) != null) {
				continue;
			}
			if (field.FieldType == typeof(Sprite[])) {
				// For example, Fill(player, 4) sets sleepingAnimSprites to sleepingAnimSprites[0]
				// to sleepingAnimSprites[3].
				field.SetValue(component, Sprites(field.Name, frames));
			} else if (field.FieldType == typeof(Sprite)) {
				field.SetValue(component, Sprite(field.Name));
			}
		}
		return component;
	}
}

// The intro animation is missing: it ends after about 2 s, when Unity's animation event would call
// IntroFinished.
public class IntroAnimation : MonoBehaviour
{
	public IntroController intro;
	/// <summary>
	/// Seconds of scene time, measured by Time.timeSinceLevelLoad, which restarts at each scene
	/// load.
	/// </summary>
	public float length = 2f;

	/// <summary>
	/// Guards IntroFinished so it is called only once, even though Update keeps running.
	/// </summary>
	private bool finished;

	void Update()
	{
		if (!finished && Time.timeSinceLevelLoad >= length) {
			finished = true;
			intro.IntroFinished();
		}
	}
}
