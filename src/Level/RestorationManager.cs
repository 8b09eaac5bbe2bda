/*
 * Declares an empty MonoBehaviour component in the Level namespace, with no members.
 */
using UnityEngine;

namespace Level
{
    public class RestorationManager : MonoBehaviour
    {
    }
}
