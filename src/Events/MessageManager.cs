using System.Collections.Generic;
using System.Text;
using Buildings;
using Types;
using UnityEngine;

namespace Events
{
    /// <summary>
    /// Picks the localization term a building or the player says. Terms are named
    /// k_message_&lt;building&gt;_&lt;key&gt;&lt;n&gt;, e.g. k_message_bank_deposit2, n from 1 to the
    /// variant count BuildingTermsDB holds for k_message_bank_deposit.
    /// </summary>
    public class MessageManager : MonoBehaviour
    {
        public static MessageManager Instance { get; private set; }

        /// <summary>
        /// The refusals whose term is named otherwise than the event (the names PlayerManager gives).
        /// </summary>
        private static readonly Dictionary<GameEventType, string> EventTerms = new Dictionary<GameEventType, string>
        {
            [GameEventType.RequirementEducationNotMet] = "k_message_not_enough_education",
            [GameEventType.NotEnoughExperience] = "k_message_not_enough_experience",
            [GameEventType.JobNotAvailable] = "k_message_job_not_available",
            [GameEventType.AlreadyHaveJob] = "k_message_already_have_job"
        };

        /// <summary>
        /// The buildings whose terms are named otherwise than the building type.
        /// </summary>
        private static readonly Dictionary<BuildingType, string> BuildingTerms = new Dictionary<BuildingType, string>
        {
            [BuildingType.Market] = "foodmart"
        };

        [SerializeField]
        private BuildingTermsDB _buildingTerms;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// The term for a refused action, e.g. NotEnoughTime gives k_message_not_enough_time.
        /// </summary>
        public string GetMessage(GameEventType type)
        {
            return EventTerms.TryGetValue(type, out var term) ? term : "k_message_" + ToTermName(type.ToString());
        }

        /// <summary>
        /// A random variant of the building's term for the key; the bare term when it has no
        /// variants.
        /// </summary>
        public string GetRandomMessageForBuilding(BuildingType type, string key)
        {
            var building = BuildingTerms.TryGetValue(type, out var name) ? name : ToTermName(type.ToString());
            var term = "k_message_" + building + "_" + key;

            return _buildingTerms.Terms.TryGetValue(term, out var count) && count > 0 ? term + Random.Range(1, count + 1) : term;
        }

        /// <summary>
        /// NotEnoughTime becomes not_enough_time.
        /// </summary>
        private static string ToTermName(string name)
        {
            var builder = new StringBuilder(name.Length + 8);
            for (var i = 0; i < name.Length; i++)
            {
                if (char.IsUpper(name[i]) && i > 0)
                {
                    builder.Append('_');
                }

                builder.Append(char.ToLowerInvariant(name[i]));
            }

            return builder.ToString();
        }
    }
}
