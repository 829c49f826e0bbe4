/*
 * Carries one actor's state from a tick: its position, owner, life, optional grid cell and type
 * ids, process entries as loose dictionaries, and facing. ToString flattens all of it for logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Utils;
using UnityEngine;

namespace Core.Game.Network.Arena
{
    public class ActorDto
    {
        public String type;
        public double x;
        public double y;
        public int id;
        public long ownerId;
        public List<Dictionary<string, object>> processes;
        public int? i;
        public int? j;
        public int life;
        public long? typeId;
        public long? producedFromId;
        public Vector2Dto lookAt;

        /// <summary>
        /// Column j becomes x and row i becomes y, and a missing value counts as 0, so i = 3, j = 5
        /// gives (5, 3).
        /// </summary>
        public Vector2Int CellPos => new Vector2Int(j ?? 0, i ?? 0);
        
        public override String ToString()
        {
            return string.Format("Type: {0}, X: {1}, Y: {2}, lookAt: {8}, producedFromId: {9}, Life: {6}, UniqId: {3}, OwnerId: {4}, typeId: {7}, Processes: {5}", type, x, y, id, ownerId, string.Join(" ", processes.Select(DictionaryEntensions.Printify).ToArray()),  life, typeId, lookAt, producedFromId);
        }
    }
}
