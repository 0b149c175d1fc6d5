/*
 * Central game state kept in one object that outlives scene loads. It tracks the current pack and
 * level, per-level and running dove counts, and music and sound settings, and it reads and writes
 * all saved progress through PlayerPrefs. Packs are addressed by index 0 to 2, and each index maps
 * to a ten-entry array of level resource paths and a matching array of dove counts. NextLevel
 * folds the finished level into the running totals and raises shouldStartEndScreen after the last
 * level; the end screen then calls Reset and UnlockNextPack. Level XML can also be parsed to count
 * doves from its tile layers.
 */
using UnityEngine;
using System.Xml;

public class GameController : MonoBehaviour 
{
	public enum BackgroundMusic
	{
		None,
		TitleScreen,
		BackgroundMusic1,
		BackgroundMusic2,
		BackgroundMusic3
	};
	
	/// <summary>
	/// Set by the first Awake; any later GameController destroys its own GameObject, so only this
	/// one keeps state across scenes.
	/// </summary>
	public static GameController instance = null;
	
	private string platform;
	
	private int currentLevel = 0;
	/// <summary>
	/// Pack index from 0 to 2; GetLevelNames, GetDoveCountInLevel and GetTotalDoveCountInPack
	/// handle only these values.
	/// </summary>
	private int currentPack = 1;
	/// <summary>
	/// -1 means no pack is waiting to be unlocked; UnlockNextPack sets it.
	/// </summary>
	private int packToUnlock = -1;
	
	// Music
	private AudioSource music = null;
	
	// Counters
	public int totalDoveCollected = 0;
	/// <summary>
	/// Counters for the level in progress; NextLevel adds them into totalDoveCollected and
	/// totalDoveInGame and then zeroes them.
	/// </summary>
	public int doveCollectedInLevel = 0;
	public int totalDoveInGame = 0;
	public int totalDoveInLevel = 0;
	
	public int levelAttempts = 0;
	/// <summary>
	/// Raised by NextLevel after the last level of a pack; the end screen's Start clears it.
	/// </summary>
	public bool shouldStartEndScreen = false;
	
	private string[] levelNamesPack1 = new string[]{
		"levels/pack1/level_1_1",
		"levels/pack1/level_1_2",
		"levels/pack1/level_1_3",
		"levels/pack1/level_1_4",
		"levels/pack1/level_1_5",
		"levels/pack1/level_1_6",
		"levels/pack1/level_1_7",
		"levels/pack1/level_1_8",
		"levels/pack1/level_1_9",
		"levels/pack1/level_1_10"
	};
	
	private string[] levelNamesPack2 = new string[]{
		"levels/pack2/level_2_1",
		"levels/pack2/level_2_2",
		"levels/pack2/level_2_3",
		"levels/pack2/level_2_4",
		"levels/pack2/level_2_5",
		"levels/pack2/level_2_6",
		"levels/pack2/level_2_7",
		"levels/pack2/level_2_8",
		"levels/pack2/level_2_9",
		"levels/pack2/level_2_10"
	};
	
	private string[] levelNamesPack3 = new string[]{
		"levels/pack3/level_3_1",
		"levels/pack3/level_3_2",
		"levels/pack3/level_3_3",
		"levels/pack3/level_3_4",
		"levels/pack3/level_3_5",
		"levels/pack3/level_3_6",
		"levels/pack3/level_3_7",
		"levels/pack3/level_3_8",
		"levels/pack3/level_3_9",
		"levels/pack3/level_3_10"
	};
	
	
	/// <summary>
	/// Totals per pack, indexed 0 to 2; each equals the sum of that pack's per-level array below,
	/// e.g. pack 0: 8+8+4+11+5+8+9+7+10+18 = 88.
	/// </summary>
	private int[] doveCountInPack = {
		88,
		69,
		85
	};
	
	/// <summary>
	/// Dove counts per level, in the same order as levelNamesPack1; GetDoveCountInLevel reads them
	/// by level index.
	/// </summary>
	private int[] doveCountInLevelPack1 = {
		8,
		8,
		4,
		11,
		5,
		8,
		9,
		7,
		10,
		18
	};
	
	private int[] doveCountInLevelPack2 = {
		8,
		1,
		6,
		1,
		10,
		7,
		8,
		13,
		8,
		7
	};
	
	private int[] doveCountInLevelPack3 = {
		15,
		14,
		6,
		9,
		10,
		9,
		2,
		7,
		6,
		7
	};
	
	public bool debugScreenshots = false;

	public string externalLevel = null;
	
	// birds
	public string[] birdNames = {
		"doves",
		"chicken", 
		"pigeon",
		"reindeer",
		"bee",
		"penguin",
		"parrot",
		"owl",
		"bat",
		"pelican",
		"pterodactyl",
		"helicopter",
		"horse"
	};
	
	/// <summary>
	/// Matches birdNames by index, with 13 entries each, rising from 0.
	/// </summary>
	public int[] birdThresholds = {
		   0,
		  20,
		  50,
		 100,
		 200,
		 300,
		 400,
		1000,
		2000,
		5000,
		10000,
		20000,
		100000
	};
	
	// music and sfx enabled
	private bool musicEnabled = true;
	private bool sfxEnabled = true;
	
	/// <summary>
	/// Init runs before instance is assigned and only for the first controller, so preferences, the
	/// music source and the platform services are set up once.
	/// </summary>
	private void Awake()
	{
		if (!instance)
		{
			Init ();
			
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	private void Init()
	{
		LoadPreferences();
		
		// The music source lives on this persistent object, so it keeps playing across scene
		// loads.
		music = gameObject.AddComponent("AudioSource") as AudioSource;
		music.clip = Resources.Load("music/background") as AudioClip;
		music.loop = true;
		music.volume = 0.25f;
	    Application.targetFrameRate = 60;
	    
	    // getPlatform returns this string; the end screen chooses its buttons and achievement
	    // calls from it.
	    platform = "web";

		Utils.StartAnalytics();

		Utils.GooglePlayServicesSignIn();
		Utils.FetchInAppProducts();
		
		if(GameCenterSingleton.Instance != null)
			GameCenterSingleton.Instance.Initialize();
	}
	
	private void LoadPreferences()
	{
		// Only the exact strings "true" and "false", as written by EnableMusic and EnableSfx,
		// change a setting; a missing key or any other value keeps the default of true.
		if (PlayerPrefs.GetString("musicEnabled") == "true")
		{
			musicEnabled = true;
		}
		else if (PlayerPrefs.GetString("musicEnabled") == "false")
		{
			musicEnabled = false;
		}
		
		if (PlayerPrefs.GetString("sfxEnabled") == "true")
		{
			sfxEnabled = true;
		}
		else if (PlayerPrefs.GetString("sfxEnabled") == "false")
		{
			sfxEnabled = false;
		}
	}
	
	public void PlayBackgroundMusic(BackgroundMusic track)
	{
		// None stops playback and returns before the clip or the enabled flag is looked at.
		if (track == BackgroundMusic.None)
		{
			music.Stop();
			return;
		}
		
		// Only BackgroundMusic1 swaps the clip; other tracks, such as TitleScreen, restart
		// whatever clip is loaded, which Init sets to the same background clip.
		switch (track)
		{
		case BackgroundMusic.BackgroundMusic1:
			music.volume = 0.25f;
			music.clip = Resources.Load("music/background") as AudioClip;
			break;
		}
		
		// With music disabled the clip is still assigned, so a later EnableMusic(true) plays it.
		if (musicEnabled)
			music.Play();
	}
	
	public void Restart()
	{
	}
	
	public void NextLevel()
	{
		// currentPack must be 0 to 2, or GetLevelNames returns null and the Length check below
		// throws.
		string[] levelNames = GetLevelNames(currentPack);
		
		// Saves the level's dove count as its best; SetDoveCollectedInLevel writes only when the
		// new count is higher.
		SetDoveCollectedInLevel(getCurrentLevel(), GetCurrentPack(), doveCollectedInLevel);
		
		levelAttempts = 0;
		
		// The next level is within the pack
		if (currentLevel < levelNames.Length - 1)
		{
			// With ten levels, indices 0 to 8 advance here; finishing index 9 takes the else
			// branch and leaves currentLevel at 9.
			currentLevel++;
			totalDoveCollected += doveCollectedInLevel;
			totalDoveInGame += totalDoveInLevel;
			
			doveCollectedInLevel = 0;
			totalDoveInLevel = 0;
		}
		// We finished the pack
		else
		{
			// currentLevel stays on the last index; the counters are folded in the same way as in
			// the branch above.
			shouldStartEndScreen = true;
			totalDoveCollected += doveCollectedInLevel;
			totalDoveInGame += totalDoveInLevel;
			
			doveCollectedInLevel = 0;
			totalDoveInLevel = 0;
		}
	}
	
	public void SetCurrentLevel(int n)
	{
		currentLevel = n;
	}
	
	private string[] GetLevelNames(int pack)
	{
		switch (pack)
		{
		case 0:
			return levelNamesPack1;
			
		case 1:
			return levelNamesPack2;
			
		case 2:
			return levelNamesPack3;
		}
		
		return null;
	}
	
	public string getCurrentLevelName()
	{
		int pack = GetCurrentPack();
		string[] levelNames = GetLevelNames(pack);
		
		// SetCurrentLevel does no range check, so currentLevel must already be a valid index for
		// the pack or this throws.
		return levelNames[currentLevel];
	}
	 
	public int getCurrentLevel()
	{
		return currentLevel;
	}
	
	/// <summary>
	/// Leaves currentPack, packToUnlock and levelAttempts unchanged, which lets UnlockNextPack
	/// still see the finished pack when the end screen calls it right after.
	/// </summary>
	public void Reset()
	{
		currentLevel = 0;
		totalDoveCollected = 0;
		doveCollectedInLevel = 0;
		totalDoveInGame = 0;
		totalDoveInLevel = 0;
	}
	
	public bool IsMusicEnabled()
	{
		return musicEnabled;
	}
	
	public void EnableMusic(bool musicEnabled)
	{
		this.musicEnabled = musicEnabled;
	
		if (!musicEnabled)
		{
			music.Stop();
		}
		else
		{
			music.Play();
		}
		// Stored as "true" or "false" strings so that LoadPreferences can tell a saved choice from
		// an absent key.
		PlayerPrefs.SetString("musicEnabled", (musicEnabled ? "true" : "false"));
		PlayerPrefs.Save();
	}
	
	public bool IsSfxEnabled()
	{
		return sfxEnabled;
	}
	
	/// <summary>
	/// Only records the flag; sound sources check IsSfxEnabled before each Play, as the end screen
	/// does.
	/// </summary>
	public void EnableSfx(bool sfxEnabled)
	{
		this.sfxEnabled = sfxEnabled;
		
		PlayerPrefs.SetString("sfxEnabled", (sfxEnabled ? "true" : "false"));
		PlayerPrefs.Save();
	}
	
	public string getPlatform()
	{
		return platform;
	}
	
	public void SetCurrentPack(int n)
	{
		currentPack = n;
	}
	
	public int GetCurrentPack()
	{
		return currentPack;
	}
	
	public void SetPackToUnlock(int pack)
	{
		packToUnlock = pack;
	}
	
	public int GetPackToUnlock()
	{
		return packToUnlock;
	}
	
	// This is called when we finish a pack and we see the unlocking new pack screen
	public void UnlockNextPack()
	{
		// An already-finished pack returns here and leaves packToUnlock as it was, so replaying a
		// finished pack unlocks nothing new.
		if (IsPackFinished(currentPack))
			return;
			
		PlayerPrefs.SetString("packFinished" + currentPack, "true");
		PlayerPrefs.Save();
		
		// Example: finishing pack 1 sets 2; finishing pack 2 gives 3, which is past the last index
		// and becomes -1.
		packToUnlock = currentPack + 1;
		
		// The last pack is finished
		if (packToUnlock > 2)
			packToUnlock = -1;
	}
	
	public bool IsPackFinished(int pack)
	{
		return (PlayerPrefs.GetString("packFinished" + pack) == "true");
	}
	
	public int GetBestScore()
	{
		return PlayerPrefs.GetInt("bestScore");
	}
	
	/// <summary>
	/// Overwrites without comparing to the stored value, so the caller decides whether the score is
	/// a new best.
	/// </summary>
	public void SetBestScore(int score)
	{
		PlayerPrefs.SetInt("bestScore", score);
		PlayerPrefs.Save();
	}
	
	public void AddDovesCollected(int number)
	{
		// Read-modify-write of the saved total; a missing key reads as 0.
		PlayerPrefs.SetInt ("totalDovesCollected", GetTotalDovesCollected() + number);
		PlayerPrefs.Save();
	}
	
	public void RemoveDovesCollected(int number)
	{
		PlayerPrefs.SetInt ("totalDovesCollected", GetTotalDovesCollected() - number);
		PlayerPrefs.Save();
	}
	
	public int GetTotalDovesCollected()
	{
		return PlayerPrefs.GetInt ("totalDovesCollected");
	}
	
	public bool IsBirdUnlocked(string name)
	{
		return (PlayerPrefs.GetInt("birdUnlocked" + name) == 1);
	}
	
	public void UnlockBird(string name)
	{
		PlayerPrefs.SetInt("birdUnlocked" + name, 1);
		PlayerPrefs.Save();
	}
	
	public void SelectBird(string type)
	{
		PlayerPrefs.SetString ("birdType", type);
		PlayerPrefs.Save();
	}
	
	public string GetSelectedBird()
	{
		// Falls back to "doves", the first entry of birdNames, when no bird has been chosen.
		return PlayerPrefs.GetString("birdType", "doves");
	}
	
	public void SetDoveCollectedInPack(int pack, int doves)
	{
		// Compared with GetDoveCollectedInPack, which is already the larger of the per-level sum
		// and this stored value, so only a strictly higher count is written.
		if (GetDoveCollectedInPack(pack) < doves)
		{
			PlayerPrefs.SetInt("doveCollectedInPack" + pack, doves);
			PlayerPrefs.Save();
		}
	}
	
	public bool IsLevelUnlocked(int level, int pack)
	{
		string[] levelNames = GetLevelNames(pack);
		// Checked first, so an index past the pack never counts as unlocked, even when the pack is
		// finished.
		if (level >= levelNames.Length)
			return false;
		
		if (PlayerPrefs.GetInt ("levelUnlocked_" + pack + "_" + level) == 1)
			return true;
		
		if (IsPackFinished(pack))
			return true;
		
		// lastLevelPlayedInPack defaults to -1, so with no saved data this rule unlocks nothing;
		// if it holds 3, levels 0 to 2 pass.
		if (level < GetLastLevelPlayedInPack(pack))
			return true;
		
		return false;
	}
	
	public void UnlockLevel(int level, int pack)
	{
		PlayerPrefs.SetInt("levelUnlocked_" + pack + "_" + level, 1);
		PlayerPrefs.Save();
	}
	
	public void SetDoveCollectedInLevel(int level, int pack, int doves)
	{
		if (GetDoveCollectedInLevel(level, pack) < doves)
		{
			PlayerPrefs.SetInt("doveCollectedInLevel_" + pack + "_" + level, doves);
			PlayerPrefs.Save();
		}
	}
	
	public int GetDoveCollectedInLevel(int level, int pack)
	{
		return PlayerPrefs.GetInt("doveCollectedInLevel_" + pack + "_" + level);
	}
	
	public bool IsDoveCountSavedInLevel(int level, int pack)
	{
		// The -1 default tells an absent key apart from a saved count of 0, which
		// GetDoveCollectedInLevel cannot do.
		return (PlayerPrefs.GetInt("doveCollectedInLevel_" + pack + "_" + level, -1) >= 0);
	}
	
	public int GetDoveCollectedInPack(int pack)
	{
		int countInPack = 0;
		
		// We count the number of doves for each level
		string[] levelNames = GetLevelNames(pack);
		for (int i = 0; i < levelNames.Length; i++)
			countInPack += GetDoveCollectedInLevel(i, pack);
		
		// We compare with what was recorded for the pack
		// just in case (it should be the same 99% of the time)
		int legacyCountInPack = GetDoveCollectedInPackLegacy(pack);
		// Returns the larger of the per-level sum and the older pack-wide key, e.g. levels summing
		// to 40 with a stored 45 give 45.
		if (countInPack < legacyCountInPack)
			return legacyCountInPack;
		
		return countInPack;
	}
	
	// For backwards compatibility
	public int GetDoveCollectedInPackLegacy(int pack)
	{
		return PlayerPrefs.GetInt("doveCollectedInPack" + pack);
	}
	
	public int GetTotalDoveCountInPack(int pack)
	{
		// Indexes the array directly, so pack must be 0 to 2.
		return doveCountInPack[pack];
	}
	
	public int GetLastLevelPlayedInPack(int pack)
	{
		return PlayerPrefs.GetInt("lastLevelPlayedInPack" + pack, -1);
	}
	
	public void SetLastLevelPlayedInPack(int pack, int level)
	{
		PlayerPrefs.SetInt("lastLevelPlayedInPack" + pack, level);
		PlayerPrefs.Save();
	}
	
	public int GetSavedDoveCollectedInPack(int pack)
	{
		return PlayerPrefs.GetInt("savedDoveCollectedInPack" + pack);
	}
	
	public void SaveDoveCurrentlyCollectedInPack(int pack, int doves)
	{
		PlayerPrefs.SetInt("savedDoveCollectedInPack" + pack, doves);
		PlayerPrefs.Save();
	}
	
	public int GetDoveCountInLevel(int level, int pack)
	{
		switch(pack)
		{
			case 0:
				return doveCountInLevelPack1[level];
				
			case 1:
				return doveCountInLevelPack2[level];
				
			case 2:
				return doveCountInLevelPack3[level];
		}
		
		// Unknown packs give 0; a level index past 9 throws for packs 0 to 2.
		return 0;
	}
	
	public Color GetShadowColor()
	{
		if (currentPack == 0)
		{
			return new Color(139f/255f, 149f/255f, 109f/255f);
		}
		else if (currentPack == 1)
		{
			return new Color(77f/255f, 83f/255f, 59f/255f);
		}
		
		// Any pack other than 0 or 1 gets this colour.
		return new Color(31f/255f, 31f/255f, 31f/255f);
	}
	
	public void LevelScreenshots()
	{
		Application.CaptureScreenshot("/Users/devuser/Desktop/Levels/" + getCurrentLevelName() +".png");
	}
	
	public void DovesCountDebug()
	{
		int totalDovesCountDebug = 0;
		foreach (string level in levelNamesPack1)
		{
			int dovesCount = GetDovesCountForLevel(level);
			totalDovesCountDebug += dovesCount;
		}
	}
	
	private int GetDovesCountForLevel (string levelName)
	{
		TextAsset mapData;
		
		int dovesCount = 0;
		// Get xml data for the level with corresponding number
		XmlDocument data = new XmlDocument();
		// With no resolver, the parser does not fetch external entities or DTDs that the XML
		// refers to.
		data.XmlResolver = null;
		// If no text asset exists at this path, the cast yields null and reading mapData.text
		// throws.
		mapData = (TextAsset) Resources.Load(levelName, typeof(TextAsset));
		
		data.LoadXml(mapData.text);
		
		// Read the tiles from the level
		XmlNodeList levels = data.GetElementsByTagName("level");
		
		// Go through all level nodes (should only be one)
		XmlNode level = null;
		// Only the first level element is read.
		if (levels.Count > 0)
			level = levels.Item(0);
		
		if (level != null)
		{
			// Both attributes must exist and hold integers, or these lines throw.
			int width = System.Xml.XmlConvert.ToInt32(level.Attributes.GetNamedItem("w").Value);
			int height = System.Xml.XmlConvert.ToInt32(level.Attributes.GetNamedItem("h").Value);
			
			// Once inside the level node, go through all tile nodes
			foreach(XmlNode n in level.ChildNodes)
			{
				// Read the level contents
				if (n.Name == "active" && n.FirstChild.NodeType == XmlNodeType.Text)
				{
					// Only active children whose first child is text are counted; each one is a
					// single comma-separated layer string.
					dovesCount += DoveCountForLayer(n.InnerText);
				}
			}
		}
		return dovesCount;
	}
	
	/// <summary>
	/// Parses a layer of comma-separated entries, each either prefab or prefab:asset. An entry
	/// whose prefab contains "bird" adds 1 when it has no asset, or its asset parsed as an integer
	/// when it has one. Example: "bird:3,wall,bird" gives 3 + 0 + 1 = 4.
	/// </summary>
	private int DoveCountForLayer(string value)
	{
		int dovesCount = 0;
		
		// n also advances inside the body; the loop's own n++ then steps over the comma that ends
		// each entry.
		for (int n = 0; n < value.Length; n++)
		{
			// Read the prefab and asset
			string prefabOutput = string.Empty;
			while (n < value.Length && value[n] != ':' && value[n] != ',')
			{
				prefabOutput += value[n];
				n++;
			}
			
			string assetOutput = string.Empty;
			
			if (n >= value.Length || value[n] == ',')
			{
				// We have reached the end of the entry
				
				// Count the doves
				if (prefabOutput.Contains("bird"))
				{
					dovesCount++;
				}
			}
			else
			{
				// Skip the separating ':'
				n++;
				
				// Read the asset
				while (n < value.Length && value[n] != ',')	
				{
					assetOutput += value[n];
					n++;
				}
				
				// Count the doves
				if (prefabOutput.Contains("bird"))
				{
					// A non-numeric asset on a bird entry makes ToInt32 throw.
					dovesCount += System.Xml.XmlConvert.ToInt32(assetOutput);
				}
			}
		}
		
		return dovesCount;
	}
}
