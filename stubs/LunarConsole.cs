// Stand-in for the Lunar console plug-in: the types its delegates name, empty; no job uses the console.
namespace LunarConsolePlugin {
  public class CVar { }
}

namespace LunarConsolePluginInternal {
  public class CRegistry { }
  public class CAction { }
}
