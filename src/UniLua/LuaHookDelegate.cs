/*
 * Debug hook that is called with the Lua state and a LuaDebug record describing the event.
 */
namespace UniLua
{
	public delegate void LuaHookDelegate ( ILuaState lua, LuaDebug ar );
}
