/*
 * IsConnected returns false when Poll reports readable with zero bytes available, which is how a
 * peer close shows, or when a SocketException is thrown.
 */
using System.Net.Sockets;

namespace Game.Utils
{
	public static class SocketExtensions
	{
		public static bool IsConnected(this Socket socket)
		{
			try {
				return socket.Connected && !(socket.Available == 0 && socket.Poll(1, SelectMode.SelectRead));
			}
			catch (SocketException) { return false; }
		}
	}
}
