/*
 * Declares an empty class with no members.
 */
using Network;
using Photon.Pun;
using UnityEngine;

namespace Events
{
    public class EventManagerOnline
    {
    }
}
