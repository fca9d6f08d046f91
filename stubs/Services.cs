// Stand-ins for the outside analytics and achievement services: they keep what they were told,
// so that it can be read, and send nothing anywhere.
using System.Collections.Generic;

public class AnalyticsService {
	public static AnalyticsService instance = new AnalyticsService();
	public int levelsCompleted;
	public void TrackLevelCompleted() { levelsCompleted++; }
}

public class AchievementService {
	public static AchievementService instance = new AchievementService();
	public List<GameAchievement> earned = new List<GameAchievement>();
	public void EarnAchievement(GameAchievement achievement, bool show) { earned.Add(achievement); }
}
