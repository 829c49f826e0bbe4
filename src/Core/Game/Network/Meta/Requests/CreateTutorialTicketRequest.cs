/*
 * Tutorial ticket request sent as "createTicketForTutorial"; GetPayload builds a fresh payload
 * from TutorialPhase when it is called, so changing the property before a send changes what is
 * sent.
 */
using Core.Game.Network.Common;
using Core.Game.Network.Handlers;

namespace Core.Game.Network.Meta.Requests
{
    public class CreateTutorialTicketRequest : NetworkRequest<CreateTutorialTicketRequestPayload>
    {
        public string TutorialPhase { get; set; }
        public CreateTutorialTicketRequest(string tutorialPhase) : base("createTicketForTutorial")
        {
            TutorialPhase = tutorialPhase;
        }

        public override CreateTutorialTicketRequestPayload GetPayload()
        {
            return new CreateTutorialTicketRequestPayload
            {
                tutorialPhase = TutorialPhase
            };
        }
    }

    public class CreateTutorialTicketRequestPayload: INetworkPayload
    {
        public string tutorialPhase;
    }
}
