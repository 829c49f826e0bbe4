namespace Scripts.Common.Data
{
	public enum PlayerResources
	{
		Gold,
		Money
	}
}
