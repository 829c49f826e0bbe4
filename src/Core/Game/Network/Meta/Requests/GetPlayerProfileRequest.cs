/*
 * Request named "getPlayerProfile" whose payload is always a new EmptyRequestPayload.
 */
using Core.Game.Network.Common;

namespace Core.Game.Network.Meta.Requests
{
	public class GetPlayerProfileRequest : NetworkRequest<EmptyRequestPayload>
	{
		public GetPlayerProfileRequest() : base("getPlayerProfile")
		{ }

		public override EmptyRequestPayload GetPayload()
		{
			return new EmptyRequestPayload();
		}
	}
}
