/*
 * Stores one name and value, optionally with a type id, read from a parsed dictionary; the caller
 * picks the setup method that matches the entry's shape.
 */
using UnityEngine;
using GameDevWare.Serialization;

namespace Scripts.Common.Data
{
    public class VAR : MonoBehaviour
    {
        public string Name;
        public string TypeId;
        public string Value;

        public void SetupNameValue(IndexedDictionary<string, object> dict)
        {
            Name = dict["name"].ToString();
            Value = dict["value"].ToString();
        }

        public void SetupIdTypeIdValue(IndexedDictionary<string, object> dict)
        {
            // A null id is stored as the text "null", so Name is never null here. typeId and value
            // must be non-null, or ToString throws.
            if (dict["id"] == null)
            {
                Name = "null";
            }
            else
            {
                Name = dict["id"].ToString();
            }
            TypeId = dict["typeId"].ToString();
            Value = dict["value"].ToString();
        }
    }
}
