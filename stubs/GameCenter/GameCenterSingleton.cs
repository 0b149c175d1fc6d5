// Stand-in for the Game Center plugin's GameCenterSingleton (Apple's Game Center sign-in).
// Game Center is not rebuilt: Initialize asks for no sign-in, so the player stays signed out.
public class GameCenterSingleton
{
	static GameCenterSingleton instance;

	public static GameCenterSingleton Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameCenterSingleton();
			}
			return instance;
		}
	}

	public void Initialize()
	{
	}
}
