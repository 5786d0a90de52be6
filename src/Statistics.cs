/// <summary>
/// Events counted per session by StatisticsCollector.
/// </summary>
public enum Statistics { DeathByTrap, FoodPickup }
