namespace Scripts.Common.PHPServer
{
    /// <summary>
    /// A response of the PHP web API.
    /// </summary>
    public interface IPHPResponse
    {
    }
}
