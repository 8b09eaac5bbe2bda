using UnityEngine;

namespace Tools.Runtime.DataStructures
{
    /// <summary>
    /// Holds the analytics service the game reports to; made with the Game object, which is kept
    /// across scene loads.
    /// </summary>
    public class AnalysisManager : MonoBehaviour
    {
        public static AnalysisManager Instance;

        public readonly AnalyticsService AnalyticsService = new AnalyticsService();

        private void Awake()
        {
            Instance = this;
        }
    }
}
