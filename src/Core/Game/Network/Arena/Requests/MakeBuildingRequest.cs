/*
 * Builds the makeBuilding request. Each GetPayload call copies the receipt id and the grid cell i,
 * j set on the request into a new payload.
 */
using Core.Game.Network.Common;

namespace Core.Game.Network.Arena.Requests
{
    public class MakeBuildingRequest : NetworkRequest<MakeBuildingRequestPayload>
    {
        public MakeBuildingRequest() : base("makeBuilding")
        {
        }

        public int I { get; set; }
        public int J { get; set; }
        public long ReceiptId { get; set; }

        public override MakeBuildingRequestPayload GetPayload()
        {
            return new MakeBuildingRequestPayload {receiptId = ReceiptId, i = I, j = J};
        }
    }

    public class MakeBuildingRequestPayload : INetworkPayload
    {
        public long receiptId;
        public int i;
        public int j;
    }
}
