// Stand-in for UniLua's ThreadStatus: the result of L_DoString, numbered as Lua's status codes.
namespace UniLua
{
    public enum ThreadStatus
    {
        LUA_OK = 0,
        LUA_ERRRUN = 2,
        LUA_ERRSYNTAX = 3,
    }
}
