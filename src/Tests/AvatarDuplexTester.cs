/*
 * On one button press, dresses controller B and then controller A with their own avatar types and
 * clothes.
 */
using Sirenix.OdinInspector;
using Spines;
using Types;
using UnityEngine;

namespace Tests
{
    public class AvatarDuplexTester : MonoBehaviour
    {

        public AvatarSkinController ControllerA;
        public AvatarSkinController ControllerB;
        public ClothesType TestClothesTypeA;
        public ClothesType TestClothesTypeB;
        public AvatarType TestAvatarTypeA;
        public AvatarType TestAvatarTypeB;

        [Button(ButtonSizes.Large)]
        public void Engage()
        {
            // B goes first. If both use the same avatar type, A then removes the outfit keys that
            // B just recorded in the shared overlord.
            ControllerB.UpdateAvatar(TestAvatarTypeB, TestClothesTypeB);
            ControllerA.UpdateAvatar(TestAvatarTypeA, TestClothesTypeA);
        }

    }
}
