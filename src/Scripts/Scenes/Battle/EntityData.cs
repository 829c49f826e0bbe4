/*
 * An inspector-edited record that ties an entity TypeId to its prefab and icons; BattleViewFactory
 * looks it up by TypeId.
 */
using UnityEngine;
using System;

namespace Scripts.Scenes.Battle
{
    [Serializable]
    public class EntityData
    {
        
       public string alias;

        public int TypeId;

        public Texture2D colorIcon;

        public Texture2D bwIcon;

        public GameObject prefab;
    }

}
