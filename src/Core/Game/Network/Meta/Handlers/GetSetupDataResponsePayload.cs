/*
 * Carries the list of item definitions, each with its type and loose type payload, printed through
 * Printify.
 */
using System.Collections.Generic;
using Core.Game.Network.Common;
using Game.Utils;
using Scripts.Core.Game.Network.Dto;

namespace Core.Game.Network.Meta.Handlers
{
    public class GetSetupDataResponsePayload : INetworkPayload
    {
        public List<ItemDto> items;
        
        public override string ToString()
        {
            return string.Format("Items: {0}", items.Printify());
        }
    }
}
