namespace Scripts.Common.Helpers
{
	/// <summary>
	/// Makes a new unique device/user id.
	/// </summary>
	public interface IUdidCreator
	{
		string CreateUdid();
	}
}
