/*
 * Builds an endless side-scrolling level from tile-map chunks read from XML, and runs the level's
 * restart, finish, exit and shop changes. Start fills a pool of avatar objects and hides the chunk
 * templates. It then builds the first chunk from a text resource, clones 80 chunks picked at
 * random from difficulty bands that rise with the index, and lays them end to end so each chunk's
 * entrance meets the previous exit. Each frame, UpdateLevelChunks keeps only the chunks near the
 * player active, places pooled birds the first time a chunk is reached, and appends a chunk when
 * the player nears the end of the list. Restart, Finish, Exit and GoToShop start a fade and set a
 * flag, which Update acts on once the transition reports None.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Collections.Generic;

public class LevelController : MonoBehaviour {
    public CameraController camera;
    public PlayerController player;
    public TransitionController transition;

    /// <summary>
    /// Tile names read from the XML must equal a prefab's name exactly, because getTilePrefab
    /// matches on prefab.name.
    /// </summary>
    public GameObject[] tilePrefabs;
    /// <summary>
    /// Chunk templates that are only ever cloned. Each template's TileMap difficulty decides which
    /// index bands in GetChunkForIndex may pick it.
    /// </summary>
    public GameObject[] chunksDef;
    public DovesCounterController dovesCounter;

    public GameObject movingTileShadow;
    
    public GameObject birdPrefab;
    
    public GameObject owlPrefab;
    public GameObject helicopterPrefab;
    public GameObject beePrefab;
    public GameObject batPrefab;
    public GameObject horsePrefab;
    public GameObject chickenPrefab;
    public GameObject pterodactylPrefab;
    public GameObject pelicanPrefab;
    public GameObject parrotPrefab;
    public GameObject pigeonPrefab;
    public GameObject reindeerPrefab;
    public GameObject penguinPrefab;

    public EndingController endingController;

    /// <summary>
    /// Only LoadLevel(string) assigns these, so getActiveMap returns null until that method has
    /// run.
    /// </summary>
    protected TileMap map;
    protected TileMap bg;
    protected TileMap fg;
    protected TileMap bg2;

    /// <summary>
    /// Chunks are kept in placement order from left to right. UpdateLevelChunks rebuilds each
    /// chunk's left edge by summing the widths of the chunks before it, so entries must only ever
    /// be appended.
    /// </summary>
    protected List<GameObject> chunks = new List<GameObject>();
    protected GameObject firstChunk;
    /// <summary>
    /// The pool holds a fixed 15 objects. When all of them are active, GetAvailableBird returns
    /// null and further bird positions are skipped.
    /// </summary>
    protected List<GameObject> birdPool = new List<GameObject>();
    /// <summary>
    /// Highest chunk index whose birds have been placed; -1 means none yet. It stops birds from
    /// being placed again when the player walks back into a chunk that was switched off.
    /// </summary>
    protected int maxChunkListIndex = -1;

    public string currentChunkName = string.Empty;
    
    /// <summary>
    /// Assigned near the end of Start. The static getters below dereference it, so they fail if
    /// they are called before then.
    /// </summary>
    private static LevelController instance;

    /// <summary>
    /// These flags are set by the public transition methods and read in Update, which only acts on
    /// them after the fade finishes.
    /// </summary>
    private bool restarting = false;
    private bool exiting = false;
    private bool finishing = false;
    private bool goingToShop = false;

    public int dovesCountInARow = 0;

    public GameObject loadingIndicator;

    protected AudioSource audio;

    /// <summary>
    /// chunkPosition is the world x where the next chunk begins, and chunkPreviousExit is the world
    /// y of the last placed exit. Start and AddChunk both extend these running totals.
    /// </summary>
    private double chunkPosition;
    private double chunkPreviousExit;
    private double chunkPreviousEntrance;
    /// <summary>
    /// Count of chunks requested so far. It is passed as the index to GetChunkForIndex, so appended
    /// chunks keep getting harder.
    /// </summary>
    private int chunkToLoad = 0;
    
    /// <summary>
    /// Once this is set, Update returns at its first line, which freezes chunk streaming and flag
    /// handling while the scene loads.
    /// </summary>
    protected AsyncOperation asyncOp;

    // Use this for initialization
    void Start() {
        // The pool is filled before any chunk exists so that birds can be placed as soon as
        // UpdateLevelChunks first runs.
        InitBirdsPool();

        // The templates are hidden so they take no part in rendering or physics. Their clones
        // start inactive too, and UpdateLevelChunks activates them later.
        foreach (GameObject chunkDef in chunksDef) {
            chunkDef.SetActive(false);
        }
        InitFirstChunk();
        
        // The first chunk always sits at index 0 and position x 0, and no difficulty band applies
        // to it.
        chunks.Add(Instantiate(firstChunk) as GameObject);

        // The loop passes indices 0 to 79, so chunkToLoad is 80 afterwards and AddChunk continues
        // from index 80.
        for (int i=0; i<80; i++) {
            GameObject nextChunk = GetChunkForIndex(i);
            GameObject chunkGO = Instantiate(nextChunk) as GameObject;
            TileMap chunk = chunkGO.GetComponent<TileMap>();
            chunk.birds = nextChunk.GetComponent<TileMap>().birds;
            chunks.Add(chunkGO);
            chunkToLoad++;
        }

        foreach(GameObject chunkGO in chunks) {
            TileMap chunk = chunkGO.GetComponent<TileMap>();
            // The chunk's y offset is the previous exit height minus this chunk's entrance y,
            // which puts its entrance at that height. Example: chunkPreviousExit 1.2 and entrance
            // y 0.4 give a position of y 0.8. With exit y 0.9, the running exit becomes 1.2 + 0.9
            // - 0.4 = 1.7.
            chunkGO.transform.position = new Vector3((float)chunkPosition, (float)(chunkPreviousExit-chunk.entrancePosition.y), 0);
            chunkGO.SetActive(false);

            chunkPreviousEntrance = chunk.entrancePosition.y;
            chunkPreviousExit = chunkPreviousExit + chunk.exitPosition.y - chunk.entrancePosition.y;
            // Each chunk advances x by its entrance-to-exit span plus 0.16. For example, entrance
            // x 0 and exit x 3.2 advance 3.36. UpdateLevelChunks uses the same 0.16, and the two
            // must match or activation drifts away from the real positions.
            chunkPosition = chunkPosition + (chunk.exitPosition.x - chunk.entrancePosition.x + 0.16f);
        }
        
        instance = this;

        // Turns off collisions between the player's layer and the layer two above it. Reset
        // applies the same setting again.
        Physics2D.IgnoreLayerCollision(player.gameObject.layer, player.gameObject.layer+2, true);

        // The clip loaded here is played by Finish when sound effects are enabled.
        audio = gameObject.AddComponent<AudioSource>();
        audio.clip = Resources.Load("sfx/end") as AudioClip;
        
        GameController.instance.totalDoveInLevel = 0;
        GameController.instance.doveCollectedInLevel = 0;
        
        // Records this level as the last one played in the pack. Update sets the value back to -1
        // when the end screen is shown.
        GameController.instance.SetLastLevelPlayedInPack(GameController.instance.GetCurrentPack(), GameController.instance.getCurrentLevel());
        GameController.instance.SaveDoveCurrentlyCollectedInPack(GameController.instance.GetCurrentPack(), GameController.instance.totalDoveCollected);
        GameController.instance.UnlockLevel(GameController.instance.getCurrentLevel(), GameController.instance.GetCurrentPack());
        
        camera.SetBackground(1);
        
        // An ad is requested only when ads have not been removed and ShouldLoadAd agrees. Platform
        // strings other than "android" and "ios" load nothing.
        if (!AdsManager.instance.AreAdsRemoved() && AdsManager.instance.ShouldLoadAd()) {
            if (GameController.instance.getPlatform() == "android") {
                Utils.LoadAd("ca-app-pub-XXXXXXXXXXXXXXXX/ANDROID_AD_UNIT_ID");
            } else if (GameController.instance.getPlatform() == "ios") {
                Utils.LoadAd("ca-app-pub-XXXXXXXXXXXXXXXX/IOS_AD_UNIT_ID");
            }
        }

        Utils.AnalyticsScreenView("Level Started");

        // FadeOut reveals the scene. Update waits on this same controller's state returning to
        // None.
        transition.Fade(TransitionController.State.FadeOut);
    }

    /// <summary>
    /// Only the first &lt;level&gt; element of the resource is used. The resulting object is hidden
    /// because it serves only as the template for chunk 0.
    /// </summary>
    private void InitFirstChunk() {
        TextAsset txt = (TextAsset)Resources.Load("levels/chunks/first", typeof(TextAsset));
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(txt.text);

        XmlNodeList levelsList = doc.GetElementsByTagName("level");

        firstChunk = CreateChunk(levelsList[0]);
        firstChunk.SetActive(false);
    }

    /// <summary>
    /// The bands are applied as overrides in order: indices 0 to 5 give difficulty 0 to 3, 6 to 9
    /// give 3 to 6, 10 to 12 give 4 to 7, and 13 or more give 5 to 10, all inclusive. For index 11,
    /// the &gt;5 and &gt;9 tests pass but &gt;12 does not, so the band is 4 to 7. At least one
    /// template must fall in each band, otherwise the list is empty and the index below is out of
    /// range.
    /// </summary>
    private GameObject GetChunkForIndex(int index)
    {
        int minDifficulty = 0;
        int maxDifficulty = 3;
        if (index > 5) {
            minDifficulty = 3;
            maxDifficulty = 6;
        }
        if (index > 9) {
            minDifficulty = 4;
            maxDifficulty = 7;
        }
        if (index > 12) {
            minDifficulty = 5;
            maxDifficulty = 10;
        }
        List<GameObject> possibleChunks = new List<GameObject>();
        foreach(GameObject chunk in chunksDef) {
            TileMap chunkTileMap = chunk.GetComponent<TileMap>();
            if (chunkTileMap.difficulty >= minDifficulty && chunkTileMap.difficulty <= maxDifficulty) {
                possibleChunks.Add(chunk);
            }
        }
        return possibleChunks[UnityEngine.Random.Range(0, possibleChunks.Count)];
    }

    private void LoadChunksOnline() {
        System.DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
        var timestamp = (int) (System.DateTime.UtcNow - epochStart).TotalSeconds;
        WWW www = new WWW("http://203.0.113.10/chunks/items.php?t="+timestamp);
        while (!www.isDone) {
        }
        string[] names = www.text.Split(new char[]{' '});
        foreach (string name in names)
        {
            if (name.Length > 0) {
                Debug.Log("Downloading "+name);
                WWW wwwChunk = new WWW("http://203.0.113.10/chunks/levels/"+name+".xml?param="+timestamp);
                while (!wwwChunk.isDone) {
                }
                if (wwwChunk.text != null) {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(wwwChunk.text);

                    XmlNodeList levelsList = doc.GetElementsByTagName("level");

                    foreach (XmlNode levelNode in levelsList)
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each of the 15 slots clones the prefab that matches GameController's selected bird name, and
    /// any unmatched name falls back to birdPrefab. The clones start inactive and are placed later
    /// by UpdateLevelChunks.
    /// </summary>
    void InitBirdsPool() {
        for(int i=0; i<15; i++) {
            GameObject bird;
            if (GameController.instance.GetSelectedBird() == "owl") {
                bird = Instantiate(owlPrefab) as GameObject;
            } else if (GameController.instance.GetSelectedBird() == "helicopter") {
                bird = Instantiate(helicopterPrefab) as GameObject;
            } else if (GameController.instance.GetSelectedBird() == "bee") {
                bird = Instantiate(beePrefab) as GameObject;
            } else if (GameController.instance.GetSelectedBird() == "bat") {
                bird = Instantiate(batPrefab) as GameObject;
            } else if (GameController.instance.GetSelectedBird() == "horse") {
                bird = Instantiate(horsePrefab) as GameObject;
            } else if (GameController.instance.GetSelectedBird() == "chicken") {
                bird = Instantiate(chickenPrefab) as GameObject;
            } else if (GameController.instance.GetSelectedBird() == "pterodactyl") {
                bird = Instantiate(pterodactylPrefab) as GameObject;
            } else if (GameController.instance.GetSelectedBird() == "pelican") {
                bird = Instantiate(pelicanPrefab) as GameObject;
            } else if (GameController.instance.GetSelectedBird() == "parrot") {
                bird = Instantiate(parrotPrefab) as GameObject;
            } else if (GameController.instance.GetSelectedBird() == "pigeon") {
                bird = Instantiate(pigeonPrefab) as GameObject;
            } else if (GameController.instance.GetSelectedBird() == "reindeer") {
                bird = Instantiate(reindeerPrefab) as GameObject;
            } else if (GameController.instance.GetSelectedBird() == "penguin") {
                bird = Instantiate(penguinPrefab) as GameObject;
            } else {
                bird = Instantiate(birdPrefab) as GameObject;
            }
            bird.SetActive(false);
            birdPool.Add(bird);
        }
    }

    /// <summary>
    /// A pooled object counts as free while it is inactive. The first free one is returned, or null
    /// when all are in use.
    /// </summary>
    GameObject GetAvailableBird() {
        foreach(GameObject bird in birdPool) {
            if (!bird.activeSelf) {
                return bird;
            }
        }
        return null;
    }

    void Update() {
        if (asyncOp != null) {
            return;
        }
        // While the player is in the Awaking state, chunk activation and bird placement do not
        // run.
        if (player.getState() != PlayerController.PlayerState.Awaking) {
            UpdateLevelChunks();
        }

        if ((restarting || finishing) && transition.getState() == TransitionController.State.None) {
            // When the end screen is due, the level marker is cleared and the scene changes. Pack
            // 2 goes to the game ending, and every other pack goes to EndScreen.
            if (GameController.instance.shouldStartEndScreen) {
                GameController.instance.SetLastLevelPlayedInPack(GameController.instance.GetCurrentPack(), -1);
                if (GameController.instance.GetCurrentPack() == 2) {
                    Application.LoadLevel("GameEnding");
                } else {
                    Application.LoadLevel("EndScreen");
                }
            } else {
            
                // restarting resets this scene in place, while finishing loads the "Level" scene
                // again. Both count as a new attempt.
                if (restarting) {
                    GameController.instance.levelAttempts ++;
                    Reset();
                    return;
                } else if (finishing) {
                    GameController.instance.levelAttempts ++;
                    loadingIndicator.SetActive(true);
                    // StartCoroutine runs the coroutine up to its first yield straight away, so
                    // asyncOp is already set when this frame ends and the early return above stops
                    // this branch from running a second time.
                    StartCoroutine("LoadLevel");
                }
            }
        } 
        // These checks do not depend on the restart and finish branch, and each one fires once its
        // flag is set and the fade is done.
        if (exiting && transition.getState() == TransitionController.State.None) {
            Application.LoadLevel("TitleScreen");
        }

        if (goingToShop && transition.getState() == TransitionController.State.None) {
            Application.LoadLevel("BirdStore");
        }
    }

    /// <summary>
    /// The yield hands control back until the asynchronous scene load completes.
    /// </summary>
    IEnumerator LoadLevel() {
        asyncOp = Application.LoadLevelAsync("Level");
        yield return asyncOp;
    }

    /// <summary>
    /// Vertical lift applied to placed birds for each avatar name. "pigeon" and any unlisted name
    /// get no offset.
    /// </summary>
    Vector2 GetBirdOffset() {
        Vector2 offset = Vector2.zero;
        if (GameController.instance.GetSelectedBird() == "owl") {
            offset = new Vector2(0, 0.04f);
        } else if (GameController.instance.GetSelectedBird() == "helicopter") {
            offset = new Vector2(0, 0.02f);
        } else if (GameController.instance.GetSelectedBird() == "bee") {
            offset = new Vector2(0, 0.03f);
        } else if (GameController.instance.GetSelectedBird() == "bat") {
            offset = new Vector2(0, 0.03f);
        } else if (GameController.instance.GetSelectedBird() == "chicken") {
            offset = new Vector2(0, 0.03f);
        } else if (GameController.instance.GetSelectedBird() == "pterodactyl") {
            offset = new Vector2(0, 0.03f);
        } else if (GameController.instance.GetSelectedBird() == "horse") {
            offset = new Vector2(0, 0.03f);
        } else if (GameController.instance.GetSelectedBird() == "reindeer") {
            offset = new Vector2(0, 0.03f);
        } else if (GameController.instance.GetSelectedBird() == "parrot") {
            offset = new Vector2(0, 0.03f);
        } else if (GameController.instance.GetSelectedBird() == "pelican") {
            offset = new Vector2(0, 0.1f);
        } else if (GameController.instance.GetSelectedBird() == "penguin") {
            offset = new Vector2(0, 0.05f);
        }
        return offset;
    }

    /// <summary>
    /// maxPosition accumulates each chunk's left edge, starting from x 0 and using the same widths
    /// as the layout in Start. A chunk stays active while the player is within 3 units of its span.
    /// Example: for a chunk at 0 with width 3.36 and the player at x 5, the window is -3 to 6.36,
    /// so the chunk is active. Every chunk outside its window is deactivated each frame.
    /// </summary>
    void UpdateLevelChunks() { 
        float maxPosition = 0;
        for (int i=0; i<chunks.Count; i++) {
            GameObject chunk = chunks[i];
            TileMap tileMap = chunk.GetComponent<TileMap>();
            float tilePosition = tileMap.exitPosition.x - tileMap.entrancePosition.x + 0.16f;
            if (player.transform.position.x >= (maxPosition)) {
                if (player.transform.position.x <= (maxPosition + tilePosition)) {
                    // When the player stands exactly on the boundary between two chunks, the later
                    // chunk wins because it is checked afterwards and overwrites the name.
                    currentChunkName = chunk.name;
                }
            }
            if (player.transform.position.x >= maxPosition - 3f) {
                if (player.transform.position.x <= (maxPosition + tilePosition + 3)) {
                    // Birds are placed only the first time a chunk is reached. The window is
                    // contiguous and the loop runs in index order, so maxChunkListIndex only
                    // increases.
                    if (!chunk.activeSelf && i > maxChunkListIndex) {
                        // create birds
                        foreach(Vector3 birdPosition in tileMap.birdsPosition) {
                            GameObject bird = GetAvailableBird();
                            if (bird) {
                                Vector2 birdOffset = GetBirdOffset();
                                BirdController birdController = bird.GetComponent<BirdController>();
                                birdController.Reset();
                                bird.rigidbody2D.velocity = Vector2.zero;
                                // Each bird is placed at the chunk's world position plus its
                                // stored local position and the avatar offset, lowered by 0.03, at
                                // z 2.
                                bird.transform.position = new Vector3(birdPosition.x + chunk.transform.position.x + birdOffset.x, birdPosition.y + chunk.transform.position.y - 0.03f + birdOffset.y, 2);
                                // The rigidbody is moved together with the transform and its
                                // velocity cleared, so a reused bird keeps neither its old
                                // position nor its old motion in physics.
                                bird.rigidbody2D.position = bird.transform.position;
                                bird.SetActive(true); 
                            }
                        }
                        maxChunkListIndex = i;
                    }
                    chunk.SetActive(true);
                    maxPosition += tilePosition;
                    continue;
                }
            }
            chunk.SetActive(false);
            maxPosition += tilePosition;
        }
        // Adding a chunk raises Count by one, which makes the test false again. As a result, one
        // chunk is appended each time the player reaches a new chunk within the last five.
        // Example: with 81 chunks, reaching index 76 adds chunk 81.
        if (maxChunkListIndex >= chunks.Count - 5) {
            AddChunk();
        }
    }

    /// <summary>
    /// Uses the same selection and placement as the loops in Start and extends the same running
    /// totals. Calls must stay in order because each chunk's position depends on the one before it.
    /// </summary>
    public void AddChunk()
    {
        GameObject chunkToCreate = GetChunkForIndex(chunkToLoad);
        GameObject chunkGO = Instantiate(chunkToCreate) as GameObject;
        TileMap chunk = chunkGO.GetComponent<TileMap>();
        chunk.birds = chunkToCreate.GetComponent<TileMap>().birds;
        chunks.Add(chunkGO);
        chunkToLoad++;
            
        chunkGO.transform.position = new Vector3((float)chunkPosition, (float)(chunkPreviousExit-chunk.entrancePosition.y), 0);
        chunkGO.SetActive(false);

        chunkPreviousEntrance = chunk.entrancePosition.y;
        chunkPreviousExit = chunkPreviousExit + chunk.exitPosition.y - chunk.entrancePosition.y;
        chunkPosition = chunkPosition + (chunk.exitPosition.x - chunk.entrancePosition.x + 0.16f);
    }

    public void StartAwakingSequence() {
        camera.Shake();
    }

    /// <summary>
    /// Builds a single-level map on this controller's own GameObject rather than a chunk. Only the
    /// "active" layer is parsed, and only map and bg2 are sized.
    /// </summary>
    public void LoadLevel(string levelName) {
        bg = gameObject.AddComponent<TileMap>();
        map = gameObject.AddComponent<TileMap>();
        fg = gameObject.AddComponent<TileMap>();
        bg2 = gameObject.AddComponent<TileMap>();

        TextAsset txt;
        XmlDocument doc = new XmlDocument();
        // With no resolver, the parser does not fetch external DTDs or entities named in the level
        // text.
        doc.XmlResolver = null;
        // The external level path is used only in the Windows player. Every other case reads the
        // named text resource.
        if (GameController.instance.externalLevel != null && Application.platform == RuntimePlatform.WindowsPlayer) {
            txt = new TextAsset();
            WWW www = new WWW(GameController.instance.externalLevel);
            while (!www.isDone) {}
            doc.LoadXml(www.text);
        } else {
            txt = (TextAsset)Resources.Load(levelName, typeof(TextAsset));
            doc.LoadXml(txt.text);
        }
        
        XmlNodeList levelsList = doc.GetElementsByTagName("level");
        XmlNode levelNode = null;
        
        if (levelsList.Count > 0) {
            levelNode = levelsList.Item(0);
        }

        if (levelNode != null) {
            int width = XmlConvert.ToInt32(levelNode.Attributes.GetNamedItem("w").Value);
            int height = XmlConvert.ToInt32(levelNode.Attributes.GetNamedItem("h").Value);

            map.setSize(width, height);
            bg2.setSize(width, height);
            
            foreach (XmlNode info in levelNode.ChildNodes) {
                if (info.Name == "active" && info.FirstChild.NodeType == XmlNodeType.Text) {
                    processLayer(map, info.InnerText);
                }
            }
            map.simplify();
        }

        bg2.setPositionZ(10);
        map.gameObject.SetActive(false);
    }


    /// <summary>
    /// Each chunk gets its own GameObject with four TileMap layers, and difficulty is stored on the
    /// map layer. Each layer element must have text content, otherwise FirstChild is null and
    /// reading NodeType throws. The name attribute is optional here.
    /// </summary>
    public GameObject CreateChunk(XmlNode levelNode) {
        GameObject gameObject = new GameObject();
        TileMap map = gameObject.AddComponent<TileMap>();
        TileMap bg = gameObject.AddComponent<TileMap>();
        TileMap bg2 = gameObject.AddComponent<TileMap>();
        TileMap fg = gameObject.AddComponent<TileMap>();
        
        if (levelNode != null) {
            int width = XmlConvert.ToInt32(levelNode.Attributes.GetNamedItem("w").Value);
            int height = XmlConvert.ToInt32(levelNode.Attributes.GetNamedItem("h").Value);
            if (levelNode.Attributes.GetNamedItem("name") != null) {
                gameObject.name = levelNode.Attributes.GetNamedItem("name").Value;
            }

            map.setSize(width, height);
            bg.setSize(width, height);
            bg2.setSize(width, height);
            fg.setSize(width, height);

            bg2.zOffset = 0.5f;

            // These are separate if statements, not an else chain. The child names differ, so at
            // most one of them matches a given child.
            foreach (XmlNode info in levelNode.ChildNodes) {
                if (info.Name == "active" && info.FirstChild.NodeType == XmlNodeType.Text) {
                    processLayer(map, info.InnerText);
                } if (info.Name == "bg" && info.FirstChild.NodeType == XmlNodeType.Text) {
                    processLayer(bg, info.InnerText);
                } if (info.Name == "bg2" && info.FirstChild.NodeType == XmlNodeType.Text) {
                    processLayer(bg2, info.InnerText);
                } if (info.Name == "fg" && info.FirstChild.NodeType == XmlNodeType.Text) {
                    processLayer(fg, info.InnerText);
                } if (info.Name == "difficulty" && info.FirstChild.NodeType == XmlNodeType.Text) {
                    map.difficulty = int.Parse(info.InnerText);
                }
            }
            // Only the active layer is simplified, and this happens after every child has been
            // processed.
            map.simplify();
        }

        return gameObject;
    }

    /// <summary>
    /// Builds the same structure from a ParserNode tree instead of the XML DOM. Unlike the XmlNode
    /// version, it does not check for text nodes, reads the name attribute without a null check,
    /// and leaves bg2.zOffset unchanged.
    /// </summary>
    public GameObject CreateChunk(ParserNode<string> levelNode) {
        GameObject gameObject = new GameObject();
        TileMap map = gameObject.AddComponent<TileMap>();
        TileMap bg = gameObject.AddComponent<TileMap>();
        TileMap bg2 = gameObject.AddComponent<TileMap>();
        TileMap fg = gameObject.AddComponent<TileMap>();
        
        if (levelNode != null) {
            int width = int.Parse(levelNode.attributes["w"]);
            int height = int.Parse(levelNode.attributes["h"]);
            gameObject.name = levelNode.attributes["name"];

            map.setSize(width, height);
            bg.setSize(width, height);
            bg2.setSize(width, height);
            fg.setSize(width, height);

            foreach (ParserNode<string> info in levelNode.children) {
                if (info.data == "active") {
                    processLayer(map, info.innerData);
                } if (info.data == "bg") {
                    processLayer(bg, info.innerData);
                } if (info.data == "bg2") {
                    processLayer(bg2, info.innerData);
                } if (info.data == "fg") {
                    processLayer(fg, info.innerData);
                } if (info.data == "difficulty") {
                    map.difficulty = int.Parse(info.innerData);
                }
            }
            map.simplify();
        }

        return gameObject;
    }

    /// <summary>
    /// Loads the named text resource and fills a single TileMap from its first level's "active"
    /// layer.
    /// </summary>
    protected GameObject CreateChunk(string chunkName) {
        GameObject gameObject = new GameObject();
        TileMap map = gameObject.AddComponent<TileMap>();

        TextAsset txt;

        txt = (TextAsset)Resources.Load(chunkName, typeof(TextAsset));

        XmlDocument doc = new XmlDocument();
        doc.LoadXml(txt.text);
        
        XmlNodeList levelsList = doc.GetElementsByTagName("level");
        XmlNode levelNode = null;
        
        if (levelsList.Count > 0) {
            levelNode = levelsList.Item(0);
        }

        if (levelNode != null) {
            int width = XmlConvert.ToInt32(levelNode.Attributes.GetNamedItem("w").Value);
            int height = XmlConvert.ToInt32(levelNode.Attributes.GetNamedItem("h").Value);

            map.setSize(width, height);
            
            foreach (XmlNode info in levelNode.ChildNodes) {
                if (info.Name == "active" && info.FirstChild.NodeType == XmlNodeType.Text) {
                    processLayer(map, info.InnerText);
                }
            }
            map.simplify();
        }

        return gameObject;
    }

    /// <summary>
    /// The layer text is a comma-separated list of entries, each either "name" or "name:count".
    /// Example: "a:3,b,-:2" appends a three times, b once and two empty cells. The outer loop's i++
    /// skips each comma. An empty entry appends one tile named "", and "a:" with no count makes
    /// XmlConvert.ToInt32 throw.
    /// </summary>
    private void processLayer(TileMap layer, string value) {
        
        for (int i=0; i<value.Length; i++) {
            string tileName = string.Empty;
            string tileCount = string.Empty;

            while (i < value.Length && (value[i] != ':' && value[i] != ',')) {
                tileName += value[i];
                i++;
            }

            if (i >= value.Length || value[i] == ',') {
                appendTiles(layer, tileName, 1);
            } else {
                i++;
                while (i < value.Length && value[i] != ',') {
                    tileCount += value[i];
                    i++;
                }
                appendTiles(layer, tileName, XmlConvert.ToInt32(tileCount));
            }
        }
    }

    /// <summary>
    /// Marker names record positions from getCurrentTilePosition before the tiles are appended.
    /// They then still go through getTilePrefab like any other name.
    /// </summary>
    private void appendTiles(TileMap layer, string tileName, int count) {
        if (tileName == "start") {
            // The two offsets add up to (-0.02, 0.04) from the tile's position. The camera is
            // moved to the same start point.
            Vector2 position = layer.getCurrentTilePosition() + new Vector2(0.2f, 0.08f) + new Vector2(-0.22f, -0.04f);
            player.setStartPosition(position);
            camera.transform.position = new Vector3(position.x, position.y, camera.transform.position.z);
        }
        if (tileName == "start_right") {
            Vector2 position = layer.getCurrentTilePosition() + new Vector2(-0.08f, 0.08f);
            player.setStartPosition(position);
            player.SetStartAngle(90);
            camera.transform.position = new Vector3(position.x, position.y, camera.transform.position.z) + new Vector3(0, 0, 0);
        }
        if (tileName == "start_left") {
            Vector2 position = layer.getCurrentTilePosition() + new Vector2(0.08f, 0.08f);
            player.setStartPosition(position);
            player.SetStartAngle(-90);
            // For a left-facing start, the camera is also raised 0.34 above the start position.
            camera.transform.position = new Vector3(position.x, position.y, camera.transform.position.z) + new Vector3(0, 0.34f, 0);
        }
        if (tileName == "entrance") {
            layer.entrancePosition = layer.getCurrentTilePosition();
        }
        if (tileName == "exit") {
            layer.exitPosition = layer.getCurrentTilePosition();
        }
        
        // A name such as "ramp@90" carries a rotation in degrees, which is converted as (360 - 90)
        // % 360 = 270. Both "@0" and "@360" give 0. A part after the @ that is not numeric makes
        // int.Parse throw.
        string[] tileAngle = tileName.Split(new char[] {'@'});
        if (tileAngle.Length > 1) {
            int angle = (360 - int.Parse(tileAngle[1])) % 360;
            layer.appendTiles(getTilePrefab(tileAngle[0]), count, angle);
        } else {
            layer.appendTiles(getTilePrefab(tileName), count);
        }
    }
    
    /// <summary>
    /// "-" marks an empty cell and returns null without logging. Any other unknown name logs and
    /// also returns null. When two prefabs share a name, the first one in the array is used.
    /// </summary>
    private GameObject getTilePrefab(string name) {
        if (name == "-") {
            return null;
        }

        foreach (GameObject prefab in tilePrefabs) {
            if (prefab.name == name) {
                return prefab;
            }
        }

        Debug.Log("Cannot find: "+name);
        return null;
    }

    /// <summary>
    /// In the Windows player the whole scene is reloaded instead. Elsewhere the flags are cleared
    /// and tagged objects are reset in place. FindGameObjectsWithTag returns only active objects,
    /// so objects in inactive chunks and unused pooled birds are skipped. Objects tagged Bird must
    /// carry a BirdController, because that lookup is not null-checked.
    /// </summary>
    public void Reset() {
        if (Application.platform == RuntimePlatform.WindowsPlayer) {
            Application.LoadLevel("Level");
            return;
        }
    
        restarting = false;
        exiting = false;
        finishing = false;

        GameObject[] birdList = GameObject.FindGameObjectsWithTag("Bird");
        foreach (GameObject birdGO in birdList) {
            BirdController bird = birdGO.GetComponent<BirdController>();
            bird.Reset();
        }

        GameObject[] startList = GameObject.FindGameObjectsWithTag("Start");
        foreach (GameObject startTileGO in startList) {
            StartController startTileController = startTileGO.GetComponent<StartController>();
            if (startTileController != null) {
                startTileController.Reset();
            }
        }

        GameObject[] switchList = GameObject.FindGameObjectsWithTag("Switch");
        foreach (GameObject switchTileGO in switchList) {
            SwitchController switchTileController = switchTileGO.GetComponent<SwitchController>();
            if (switchTileController != null) {
                switchTileController.Reset();
            }
        }

        GameObject[] filledList = GameObject.FindGameObjectsWithTag("FilledTile");
        foreach (GameObject filledTileGO in filledList) {
            SwitchController filledTileController = filledTileGO.GetComponent<SwitchController>();
            if (filledTileController != null) {
                filledTileController.Reset();
            }
        }

        GameObject[] squashBlockList = GameObject.FindGameObjectsWithTag("SquashBlock");
        foreach (GameObject squashBlockGO in squashBlockList) {
            SquashBlockController squashBlockController = squashBlockGO.GetComponent<SquashBlockController>();
            if (squashBlockController != null) {
                squashBlockController.Reset();
            }
        }

        GameObject[] keyList = GameObject.FindGameObjectsWithTag("Key");
        foreach (GameObject keyGO in keyList) {
            KeyController keyController = keyGO.GetComponent<KeyController>();
            if (keyController != null) {
                keyController.Reset();
            }
        }
        
        player.Reset();

        GameController.instance.totalDoveInLevel = 0;
        GameController.instance.doveCollectedInLevel = 0;

        // The layer-collision setting from Start is applied again alongside the player and camera
        // resets.
        Physics2D.IgnoreLayerCollision(player.gameObject.layer, player.gameObject.layer+2, true);

        camera.Reset();

        transition.Fade(TransitionController.State.FadeOut);
    }

    public void GoToShop() {
        transition.Fade(TransitionController.State.FadeIn);
        goingToShop = true;
    }

    /// <summary>
    /// Sets finishing rather than restarting, so once the fade ends Update reloads the scene
    /// instead of calling Reset. Unlike Finish, it does not advance the level.
    /// </summary>
    public void Restart() {
        transition.Fade(TransitionController.State.FadeIn);
        finishing = true;
    }
    
    public void ShowEnding() {
        endingController.ShowEnding();
    }

    /// <summary>
    /// The Immediate variants change scene at once with no fade. ImmediateExit goes to
    /// PackSelection, whereas Exit goes to TitleScreen.
    /// </summary>
    public void ImmediateRestart() {
        Application.LoadLevel("Level");
    }

    public void Exit() {
        transition.Fade(TransitionController.State.FadeIn);
        exiting = true;
    }

    public void ImmediateExit() {
        Application.LoadLevel("PackSelection");
    }

    /// <summary>
    /// The finishing guard makes repeated calls do nothing. NextLevel runs at once, before the fade
    /// completes and the scene reloads.
    /// </summary>
    public void Finish() {
        if (!finishing) {
            transition.Fade(TransitionController.State.FadeIn);
            finishing = true;

            GameController.instance.NextLevel();
            
            if (GameController.instance.IsSfxEnabled()) {
                audio.Play();
            }
        }
    }

    public static PlayerController getPlayer() {
        return instance.player;
    }

    /// <summary>
    /// Returns the map built by LoadLevel(string), which stays null until that method has run.
    /// </summary>
    public static TileMap getActiveMap() {
        return instance.map;
    }

    public static CameraController getCamera() {
        return instance.camera;
    }

    /// <summary>
    /// Updates both the per-level count kept in GameController and the on-screen counter.
    /// </summary>
    public static void DoveCollected() {
        GameController.instance.doveCollectedInLevel++;
        instance.dovesCounter.DoveCollected();
    }
}
