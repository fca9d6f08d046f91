public static class LevelManager {
	/// <summary>
	/// A level was unlocked since the level select last showed it.
	/// </summary>
	public static bool justUnlocked;
}
