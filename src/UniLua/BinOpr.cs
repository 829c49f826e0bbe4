/*
 * Binary operator kinds for the Lua parser, where NOBINOPR means no binary operator.
 */
using IdSize = System.Int32;                 /* for instructions and constants */


// grep "ORDER OPR" if you change these enums

namespace UniLua {
	public enum BinOpr {
		ADD, SUB, MUL, DIV, MOD, POW,
		CONCAT,
		EQ, LT, LE, NE, GT, GE,
		AND, OR,
		NOBINOPR
	}
}
