namespace Scripts.Common.Data
{
	/// <summary>
	/// Kinds of arena actors, named as the server sends them in ActorDto.type.
	/// </summary>
	public enum ActorType
	{
		UNKNOWN,
		UNIT,
		BUILDING
	}
}
