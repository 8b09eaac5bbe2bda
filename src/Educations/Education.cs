/*
 * Defines an education as a designer-made asset, created from the Indiana/Education asset menu,
 * holding its name, type, cost, two prerequisite types and maximum level. The serialized fields
 * are private and exposed only through read-only properties, so code can read them but not change
 * them.
 */
using Types;
using UnityEngine;
using static Types.EducationType;

namespace Educations
{
    [CreateAssetMenu(menuName = "Indiana/Education")]
    public class Education : ScriptableObject
    {
        [SerializeField]
        private string _name;
        [SerializeField]
        private EducationType _type;
        [SerializeField]
        private int _cost;
        [SerializeField]
        private EducationType _prerequisit;
        [SerializeField]
        private EducationType _altPrerequisit;
        [SerializeField]
        private int _maxLevel = 10;

        public string Name => _name;
        public EducationType Type => _type;
        public int Cost => _cost;
        public EducationType Prerequisit => _prerequisit;
        public EducationType AltPrerequisit => _altPrerequisit;
        public int MaxLevel => _maxLevel;

        public override string ToString()
        {
            return $"Education: {_name}";
        }
    }
}
