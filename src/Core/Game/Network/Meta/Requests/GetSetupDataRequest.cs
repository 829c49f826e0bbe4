/*
 * Request named "getSetupData" that carries no data, returning a new EmptyRequestPayload.
 */
using Core.Game.Network.Common;

namespace Core.Game.Network.Meta.Requests
{
	public class GetSetupDataRequest : NetworkRequest<EmptyRequestPayload>
	{
		public GetSetupDataRequest() : base("getSetupData")
		{ }

		public override EmptyRequestPayload GetPayload()
		{
			return new EmptyRequestPayload();
		}
	}
}
