/// <summary>
/// The graphics quality the player chose in the settings.
/// </summary>
public static class QualityManager {

    public enum Level { Fast, High }

    public static Level currentLevel {
        get { return UserStats.settings_qualityHigh == 1 ? Level.High : Level.Fast; }
    }
}
