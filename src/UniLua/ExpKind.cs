/*
 * A byte reader with one-byte lookahead for loading chunks, plus the expression kinds the Lua
 * compiler tracks.
 */
namespace UniLua {
	public interface ILoadInfo {
		int ReadByte();
		int PeekByte();
	}

	public enum ExpKind {
		VVOID,
		VNIL,
		VTRUE,
		VFALSE,
		VK,
		VKNUM,
		VNONRELOC,
		VLOCAL,
		VUPVAL,
		VINDEXED,
		VJMP,
		VRELOCABLE,
		VCALL,
		VVARARG
	}
}
