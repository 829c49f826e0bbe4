/*
 * Comparison operator codes: equal, less than, and less than or equal, numbered 0 to 2.
 */
namespace UniLua
{
	public enum LuaEq {
		LUA_OPEQ = 0,
		LUA_OPLT = 1,
		LUA_OPLE = 2,
	}
}
