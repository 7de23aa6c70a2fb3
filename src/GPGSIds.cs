/// <summary>
/// Holds string identifiers for two hint events, earned and spent, and ten achievements, most of
/// them named after rooms such as the kitchen, gym and basement. All are compile-time constants, so
/// code that uses them gets the values at build time. Each name has the prefix event_ or
/// achievement_.
/// </summary>
public static class GPGSIds
{
    public const string event_hints_earned = "YOUR_EVENT_ID_HINTS_EARNED";
    public const string achievement_touch_and_jump = "YOUR_ACHIEVEMENT_ID_TOUCH_AND_JUMP";
    public const string achievement_greenhouse = "YOUR_ACHIEVEMENT_ID_GREENHOUSE";
    public const string achievement_entrance = "YOUR_ACHIEVEMENT_ID_ENTRANCE";
    public const string event_hints_spent = "YOUR_EVENT_ID_HINTS_SPENT";
    public const string achievement_guest_room = "YOUR_ACHIEVEMENT_ID_GUEST_ROOM";
    public const string achievement_gym = "YOUR_ACHIEVEMENT_ID_GYM";
    public const string achievement_bedroom = "YOUR_ACHIEVEMENT_ID_BEDROOM";
    public const string achievement_boiler_room = "YOUR_ACHIEVEMENT_ID_BOILER_ROOM";
    public const string achievement_kitchen = "YOUR_ACHIEVEMENT_ID_KITCHEN";
    public const string achievement_attick = "YOUR_ACHIEVEMENT_ID_ATTICK";
    public const string achievement_basement = "YOUR_ACHIEVEMENT_ID_BASEMENT";
}
