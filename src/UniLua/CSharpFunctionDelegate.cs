/*
 * Signature for C# functions callable from Lua, which by Lua convention return how many results
 * they push.
 */
namespace UniLua
{
	public delegate int CSharpFunctionDelegate( ILuaState state );
}
