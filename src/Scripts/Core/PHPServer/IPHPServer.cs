/*
 * Sends one request to the game server and delivers its response to a callback.
 */
using Scripts.Common.PHPServer;
using System;


namespace Scripts.Core.PHPServer {
    public interface IPHPServer {
        void SendRequest(IPHPRequest req, Action<IPHPResponse> OnResponse);
    }
}
