/*
 * Stores a BuildingType set in the inspector; it has no behavior.
 */
using I2.Loc;
using Menus;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Types;

namespace Buildings.BuildingButton
{
    public class JobBuildingButton : MonoBehaviour
    {
        [SerializeField] private BuildingType BuildingType;
    }
}
