/*
 * Copies the world position of from onto this object every frame, leaving rotation and scale
 * unchanged.
 */
using UnityEngine;

namespace Scripts.Core
{
  public class PositionTranslator : MonoBehaviour
  {
    [SerializeField]
    private Transform from;
    void Update()
    {
      transform.position = from.position;
    }
  }
}
