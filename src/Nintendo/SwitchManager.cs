/*
 * Empty MonoBehaviour, with no fields or methods of its own.
 */
using UnityEngine;

namespace Nintendo
{
    public class SwitchManager : MonoBehaviour {}
}
