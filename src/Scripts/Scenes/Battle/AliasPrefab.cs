/*
 * Serializable pair of a string alias and a prefab, editable in inspector lists.
 */
using System;
using UnityEngine;

namespace Scripts.Scenes.Battle
{
  [Serializable]
  public class AliasPrefab
  {
    public string Alias;
    public GameObject PrefabLink;
  }
}
