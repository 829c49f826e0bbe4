using Core.Game.Network.Handlers;

namespace Core.Game.Network
{
    /// <summary>
    /// Registry of handlers for responses that arrive by name rather than as a reply to a request.
    /// </summary>
    public interface IResponseHandler
    {
        void AddResponseHandler(string id, IHandler handler);
        void RemoveResponseHandler(string id, IHandler handler);
    }
}
