// Stand-in for UniLua's LuaDebug: the debug record that src/UniLua's LuaHookDelegate names; nothing reads it.
namespace UniLua
{
    public class LuaDebug
    {
    }
}
