/*
 * Unary operator kinds for the Lua parser, where NOUNOPR means no unary operator.
 */
namespace UniLua
{
	public enum UnOpr {
		MINUS,
		NOT,
		LEN,
		NOUNOPR
	}
}
