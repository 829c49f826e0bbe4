/*
 * Closure kinds, Lua or C#, and the result that a LuaWriter reports for each dump write.
 */
namespace UniLua {
	public enum ClosureType {
		LUA, CSHARP
	}

	public enum DumpStatus {
		OK,
		ERROR
	}
}
