/*
 * Request named "removeTicket" that sends an empty payload; RemoveTicketRequestPayload only
 * declares a status string field.
 */
using Core.Game.Network.Common;

namespace Core.Game.Network.Meta.Requests
{
  public class RemoveTicketRequest : NetworkRequest<EmptyRequestPayload>
  {
    public RemoveTicketRequest() : base("removeTicket")
    {}

    public override EmptyRequestPayload GetPayload()
    {
      return new EmptyRequestPayload();
    }
  }

  public class RemoveTicketRequestPayload: INetworkPayload
  {
    public string status;
  }
}
