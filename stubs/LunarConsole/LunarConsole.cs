// Stand-in for Lunar Console (LunarConsolePlugin.CVar, LunarConsolePluginInternal.CRegistry and CAction):
// the types the plugin's kept delegate and interface files name; the game uses none of them.
namespace LunarConsolePlugin
{
    public class CVar { }
}

namespace LunarConsolePluginInternal
{
    public class CRegistry { }

    public class CAction { }
}
