/*
 * At start, logs how many Steam friends the user has of all kinds, but only if SteamManager has
 * initialized Steam.
 */
using Steamworks;
using UnityEngine;

namespace Steamworks.NET
{
    public class SteamTester : MonoBehaviour
    {
        private void Start() {
            if (!SteamManager.Initialized) {
                return;
            }

            Debug.Log($"{SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagAll)}");
        }
    }
}
