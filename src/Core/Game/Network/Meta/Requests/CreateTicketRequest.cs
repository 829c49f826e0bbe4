/*
 * Ticket request whose constructor picks the name "createTicketWithBot" or "createTicket" from
 * withBot, while GetPayload copies the Fraction property into a new payload each time it is
 * called.
 */
using Core.Game.Network.Common;

namespace Core.Game.Network.Meta.Requests
{
    public class CreateTicketRequest : NetworkRequest<CreateTicketRequestPayload>
    {
        public string Fraction { get; set; }
        public CreateTicketRequest(bool withBot, string fraction_alias) : base(withBot ? "createTicketWithBot" : "createTicket")
        {
            Fraction = fraction_alias;
        }

        

        public override CreateTicketRequestPayload GetPayload()
        {
            return new CreateTicketRequestPayload
            {
                fraction = Fraction
            };
        }
    }

    public class CreateTicketRequestPayload: INetworkPayload
    {
        public string fraction;
    }
}
