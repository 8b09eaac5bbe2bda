/*
 * Holds the Inspector-assigned list of Education assets and looks one up by type.
 */
using System.Collections.Generic;
using Types;
using UnityEngine;

namespace Educations
{
    public class EducationManager : MonoBehaviour
    {
        [SerializeField]
        private List<Education> _education;

        public List<Education> Education => _education;

        /// <summary>
        /// Linear scan that returns the first entry of the given type, or null when none matches;
        /// duplicates after the first are never returned.
        /// </summary>
        public Education GetEducationForType(EducationType type)
        {
            foreach (var education in _education)
            {
                if (education.Type == type)
                {
                    return education;
                }
            }

            return null;
        }
    }
}
