/*
 * Builds the makeUnit request. Each GetPayload call copies the receipt id and the building id set
 * on the request into a new payload.
 */
using Core.Game.Network.Common;

namespace Core.Game.Network.Arena.Requests
{
    public class MakeUnitRequest : NetworkRequest<MakeUnitRequestPayload>
    {
        public MakeUnitRequest() : base("makeUnit")
        {
        }
        
        public long ReceiptId { get; set; }
        public int BuildingId { get; set; }

        public override MakeUnitRequestPayload GetPayload()
        {
            return new MakeUnitRequestPayload {receiptId = ReceiptId, buildingId = BuildingId};
        }
    }

    public class MakeUnitRequestPayload : INetworkPayload
    {
        public long receiptId;
        public int buildingId;
    }
}
