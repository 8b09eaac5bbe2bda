/*
 * Inspector-editable map from string terms to integers; Odin's SerializedMonoBehaviour lets the
 * dictionary be serialized.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Buildings
{
    public class BuildingTermsDB : SerializedMonoBehaviour
    {
        public Dictionary<string, int> Terms = new Dictionary<string, int>();
    }
}
