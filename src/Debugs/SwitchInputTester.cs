/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;
using Rewired;

namespace Debugs
{
    public class SwitchInputTester : MonoBehaviour
    {
    }
}
