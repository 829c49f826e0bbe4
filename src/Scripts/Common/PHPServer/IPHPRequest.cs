namespace Scripts.Common.PHPServer
{
    /// <summary>
    /// A request to the PHP web API.
    /// </summary>
    public interface IPHPRequest
    {
    }
}
