/*
 * Receives the slice of dumped bytes from start for length bytes, and returns OK or ERROR.
 */
namespace UniLua
{
	public delegate DumpStatus LuaWriter ( byte[] bytes, int start, int length );
}
