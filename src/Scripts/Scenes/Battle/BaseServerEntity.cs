/*
 * Immutable IServerEntity: the constructor stores type, owner id, id and position, and the
 * read-only properties hand them back unchanged.
 */
using Scripts.Common.Data;
using Scripts.Common;
using System;
using Core.Game.Network.Arena;
using UnityEngine;

namespace Scripts.Scenes.Battle
{
    public class BaseServerEntity : IServerEntity
    {
        private string _type;
        private string owner_id;
        private string id;
        private Vector2 pos;

        /// <summary>
        /// Arguments are stored as given with no checks, so null ids pass through to whoever reads
        /// them.
        /// </summary>
        public BaseServerEntity(string type, string _owner_id, string _id, Vector2 _pos)
        {
            this._type = type;
            this.owner_id = _owner_id;
            this.id = _id;
            this.pos = _pos;
        }


        public string Type
        {
            get
            {
                return this._type;
            }
        }
        public string OwnerID
        {
            get
            {
                return this.owner_id;
            }
        }
        public string ID
        {
            get
            {
                return this.id;
            }
        }
        /// <summary>
        /// Pos is a Vector2 struct, so callers get a copy and cannot move the entity through it.
        /// </summary>
        public Vector2 Pos
        {
            get
            {
                return this.pos;
            }
        }
    }
}
