/*
 * Fixed limits for the embedded Lua interpreter: the largest size value, the number of upvalues
 * per closure, the nesting depth of C# and metamethod calls, and the stack size.
 */
namespace UniLua
{
	/// <summary>
	/// MAX_INT works out to 2147483647 - 2 = 2147483645. Every member is const, so its value is
	/// compiled into each place that uses it, and a changed value takes effect only after those
	/// callers are rebuilt.
	/// </summary>
	public static class LuaLimits {
	
		/*
		** maximum value for size_t
		*/
		public const int MAX_INT = int.MaxValue - 2;//INT_MAX-2


		/*
		** maximum number of upvalues in a closure (both C and Lua). (Value
		** must fit in an unsigned char.)
		*/
		public const int MAXUPVAL = 0xff;//UCHAR_MAX



		/*
		** maximum number of nested C calls and metamethod calls
		** CHANGES: LUAI_MAXCCALLS = 200
		*/
		public const int LUAI_MAXCCALLS = 200;  // in C# we should have no limits.  This is a guess at the size of a max stack buildup
		
		
		/*
		** maximum size of the Lua stack
		** CHANGES: LUAI_MAXSTACK = 15000
		** CHANGES: LUAI_EXTRASTACK = (LUA_MINSTACK * 2)
		** CHANGES: LUA_MINSTACK = 20
		** CHANGES: EXTRA_STACK = 5
		** CHANGES: It's impossible to have more CallInfo items than slots available on the stack.
		**          For this reason, MaxCalls = MAXSTACK
		*/
		public const int MAXSTACK = 250;//LUAI_MAXSTACK  15000  // *ORIGINAL MAXSTACK WAS 250
	}
}
