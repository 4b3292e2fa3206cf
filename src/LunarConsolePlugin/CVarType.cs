/*
 * Callback for a changed console variable, plus the four value types a variable may hold.
 */
namespace LunarConsolePlugin
{
    public delegate void CVarChangedDelegate (CVar cvar);

    public enum CVarType
    {
        Boolean,
        Integer,
        Float,
        String
    }
}
