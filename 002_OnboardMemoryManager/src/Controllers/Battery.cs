namespace OnboardMemoryManager.Controllers.Battery
{
    /// <summary>
    /// The battery level a device shows. INVALID draws nothing; a critical battery shows as
    /// EMPTY, the level the battery icon warns for.
    /// </summary>
    public enum BATTERY_LEVEL
    {
        INVALID = 0,
        EMPTY,
        LOW,
        GOOD,
        FULL
    }

    public enum CHARGE_STATE
    {
        DISCHARGING = 0,
        CHARGING,
        CHARGE_COMPLETE,
        CHARGE_ERROR
    }
}
