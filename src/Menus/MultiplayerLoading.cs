/*
 * An empty component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Menus
{
  public class MultiplayerLoading : MonoBehaviour
  {
  }
}
