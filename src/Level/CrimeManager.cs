/*
 * Runs crime waves on a weekly tick and answers random per-player checks for mugging and burglary
 * while a wave is active. Each OnWeekStarted call advances the state. A wave is always announced
 * one week ahead through _startsNextWeek and becomes active on the following call. In AI games the
 * AiDirector decides when a wave starts and ends. Otherwise a local draw against a growing
 * accumulated chance decides, and in online games only the host draws. Other clients get their
 * waves through SetCrimeOnline.
 */
using Players;
using Types;
using UnityEngine;
using AI;

namespace Level
{
    public class CrimeManager
    {
        private bool _ongoingCrimeWave;
        private int _crimeWaveCounter;
        private int _crimeWaveDuration;
        private bool _startsNextWeek;
            
        /// <summary>
        /// This is added to _accCrimeChance each week while no wave runs, so the n-th such week
        /// draws against 0.03 × (n − 1).
        /// </summary>
        private const float CrimeWaveChance = 0.03f;
        /// <summary>
        /// Each extra week of a wave's length raises the stop threshold by this much, so long waves
        /// are progressively less likely.
        /// </summary>
        private const float StopChance = 0.1f;
        private const float MuggedChance = 0.2f;
        private const float BurglaryChance = 0.1f;
        
        /// <summary>
        /// This is reset to 0 only when a wave ends in the non-AI path.
        /// </summary>
        private float _accCrimeChance;
        
        private readonly LevelManager _levelManager;

        public int Duration => _crimeWaveDuration;
        public bool StartsNextWeek => _startsNextWeek;

        public bool HasCrimeWave => _ongoingCrimeWave;
        
        public CrimeManager(LevelManager levelManager)
        {
            _levelManager = levelManager;
        }

        public void OnWeekStarted()
        {
            if (_levelManager.Game.IsAiGame)
            {
                if (_startsNextWeek)
                {
                    _ongoingCrimeWave = true;
                    _startsNextWeek = false;
                    // In AI games the counter is only a flag: 1 while the wave runs and 0 once the
                    // director reports its end. It is never decremented.
                    _crimeWaveCounter = 1;
                }
                else if (_ongoingCrimeWave && _crimeWaveCounter == 0)
                {
                    // The wave is switched off one week after the director reported its end.
                    _ongoingCrimeWave = false;
                }
                else if (AiDirector.Instance.CurrentRoundHasCrimeWaveStarted())
                {
                    _startsNextWeek = true;
                }
                else if (AiDirector.Instance.CurrentRoundHasCrimeWaveEnded())
                {
                    _crimeWaveCounter = 0;
                }
            }
            else
            {
                // Activation and the first countdown step happen in the same call, so a wave of
                // duration d stays active for d week starts. For d = 2, the counter goes 2→1 on
                // activation and 1→0 the next week, and the third call turns the wave off and
                // resets the accumulated chance.
                if (_startsNextWeek)
                {
                    _ongoingCrimeWave = true;
                    _startsNextWeek = false;
                }

                if (_ongoingCrimeWave)
                {
                    if (_crimeWaveCounter == 0)
                    {
                        _ongoingCrimeWave = false;
                        _accCrimeChance = 0;
                    }
                    else
                    {
                        _crimeWaveCounter--;
                    }
                    
                }
                else
                {
                    // Online clients that are not the host never draw. Returning here also skips
                    // the chance increment below.
                    if (Game.GameManager.IsOnline && !Network.NetworkManager.IsHost)
                        return;
                    
                    if (_accCrimeChance > Random.Range(0f, 1f))
                    {
                        _crimeWaveDuration = 0;
                        var currentStop = 0f;
                        // The duration is the number of draws that beat a threshold rising by 0.1
                        // per pass. For example, draws of 0.5 then 0.05 meet thresholds 0 then
                        // 0.1, which gives duration 1.
                        while (Random.Range(0f, 1f) > currentStop)
                        {
                            currentStop += StopChance;
                            _crimeWaveDuration++;
                        }

                        _crimeWaveCounter = _crimeWaveDuration;
                        _startsNextWeek = true;
                    }
                    // The chance still grows in the week a wave is scheduled; it only drops back
                    // to 0 when a wave ends.
                    _accCrimeChance += CrimeWaveChance;
                }
            }
        }

        public bool CrimeWaveStartsNextWeek()
        {
            return _startsNextWeek;
        }
        
        public bool CrimeWaveEndedThisWeek()
        {
            // This is true from the call where the countdown reaches zero until the next
            // OnWeekStarted clears the wave.
            return _ongoingCrimeWave && _crimeWaveCounter == 0;
        }

        public bool CheckPlayerForMugging(Player player)
        {
            // A player with less than 1 in funds is never mugged; otherwise the chance is 20% per
            // check.
            if (!_ongoingCrimeWave || player.Wallet.Funds < 1)
                return false;
            
            return Random.Range(0f, 1f) <= MuggedChance;
        }

        public bool CheckPlayerForBurglary(Player player)
        {
            // Residents of FancyHousing are never burgled. The apartment is only read while a wave
            // is active.
            if (!_ongoingCrimeWave || player.CurrentApartment.BuildingType == BuildingType.FancyHousing)
                return false;
            
            return Random.Range(0f, 1f) <= BurglaryChance;
        }
        
        /// <summary>
        /// Schedules a wave with a duration supplied by the caller instead of drawn. The next
        /// non-AI OnWeekStarted then activates it and counts it down.
        /// </summary>
        public void SetCrimeOnline(int duration)
        {
            _startsNextWeek = true;
            _crimeWaveCounter = duration;
            _crimeWaveDuration = duration;
        }
    }
}
