/*
 * Keep-alive request named "ping" with an empty payload; MetaServer's ping coroutine sends it.
 */
using Core.Game.Network.Common;

namespace Core.Game.Network.Meta.Requests
{
	public class PingRequest : NetworkRequest<EmptyPayload>
	{
		public PingRequest() : base("ping")
		{}

		public override EmptyPayload GetPayload()
		{
			return new EmptyPayload();
		}
	}
}
