/*
 * Sentinel reference values; both are negative, so neither matches any positive reference.
 */
namespace UniLua
{
	public static class LuaConstants {
		public const int LUA_NOREF = -2;
	    public const int LUA_REFNIL = -1;
	}
}
