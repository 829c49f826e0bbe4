/*
 * Metadata for Lua virtual machine instructions: each opcode's format and how its A, B and C
 * fields are used, for debug functions.
 */
namespace UniLua {
	/// <summary>
	/// basic instruction format
	/// </summary>
	enum OpMode
	{
		/// <summary>
		/// A, B and C are separate fields.
		/// </summary>
		iABC,
		iABx,
		/// <summary>
		/// A plus a signed sBx field, which carries jump offsets.
		/// </summary>
		iAsBx,
		iAx
	};


	/// <summary>
	/// struct to record the properties of a instruction/OpCode.  it is used in the debug functions
	/// in the instruction implementation, the switch command essentially decodes the operator and acts on it right away
	/// it does not save the properties.
	/// </summary>
	struct OpCodeMode
	{
		/// <summary>
		/// True when the opcode is a test, so that the next instruction is a jump.
		/// </summary>
		public bool TMode;				
		/// <summary>
		/// True when the opcode sets register A.
		/// </summary>
		public bool AMode;				
		public OpArgMask BMode;
		public OpArgMask CMode;
		public OpMode OpMode;
	};


	/// <summary>
	///  access to properties of an instruction
	/// </summary>
	enum OpArgMask
	{
		OpArgN,  /* argument is not used */
		OpArgU,  /* argument is used */
		OpArgR,  /* argument is a register or a jump offset */
		OpArgK   /* argument is a constant or register/constant */
	}
}
