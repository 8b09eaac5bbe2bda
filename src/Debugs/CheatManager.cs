/*
 * Provides debug cheats for a running level. When enabled in the Inspector, typed key sequences
 * grant money, happiness, time, a job, degrees and other shortcuts; keypad plus and minus change
 * the game speed; and F1 raises PlayerIsOutOfTime on the event manager. Each sequence has its own
 * progress counter. Update feeds every key press to CheckCheat for all ten sequences, CheckCheat
 * moves that sequence's counter through ChangeIndex, and a completed sequence runs EngageCheat.
 * The time-travel cheat only arms a flag, and a later digit key picks the week. All effects go
 * through the LevelManager found by tag in Start.
 */
using Activities.Types;
using Educations;
using Events;
using Items;
using Jobs;
using Level;
using Maps;
using Types;
using UnityEngine;
using Utils;

namespace Debugs
{
    public class CheatManager : MonoBehaviour
    {
        /// <summary>
        /// Checked first in Update; when false, no key handling of any kind runs, though Start
        /// still applies _gameSpeed.
        /// </summary>
        [SerializeField]
        private bool _enableCheats;
        [SerializeField]
        private bool _overWriteActivites;
        /// <summary>
        /// Job given to the current player by the Iddqd sequence.
        /// </summary>
        [SerializeField]
        private Job _job;
        /// <summary>
        /// Written to Time.timeScale in Start and kept between 1 and 100 by the keypad keys, in
        /// steps of 5.
        /// </summary>
        [SerializeField, Range(1, 100)]
        private int _gameSpeed = 1;
        [SerializeField]
        private Activity[] _overwriteActivities;

        /// <summary>
        /// Each array is the exact key order for one cheat; typing all of its keys in order, with
        /// no other key in between, triggers it.
        /// </summary>
        private readonly KeyCode[] _moneyCheat = {KeyCode.P, KeyCode.F, KeyCode.C, KeyCode.A, KeyCode.S, KeyCode.H};
        private readonly KeyCode[] _happyCheat = {KeyCode.P, KeyCode.F, KeyCode.H, KeyCode.A, KeyCode.P, KeyCode.P, KeyCode.Y};
        private readonly KeyCode[] _timeCheat = {KeyCode.P, KeyCode.F, KeyCode.T, KeyCode.I, KeyCode.M, KeyCode.E};
        private readonly KeyCode[] _timeTravelCheat = {KeyCode.P, KeyCode.F, KeyCode.W, KeyCode.E, KeyCode.E, KeyCode.K};
        private readonly KeyCode[] _iddqdCheat = {KeyCode.I, KeyCode.D, KeyCode.D, KeyCode.Q, KeyCode.D};
        private readonly KeyCode[] _idkfaCheat = {KeyCode.I, KeyCode.D, KeyCode.K, KeyCode.F, KeyCode.A};
        private readonly KeyCode[] _pfokmCheat = {KeyCode.P, KeyCode.F, KeyCode.O, KeyCode.K, KeyCode.M};
        private readonly KeyCode[] _pfikeaCheat = {KeyCode.P, KeyCode.F, KeyCode.I, KeyCode.K, KeyCode.E, KeyCode.A};
        private readonly KeyCode[] _pfwinCheat = {KeyCode.P, KeyCode.F, KeyCode.W, KeyCode.I, KeyCode.N};
        private readonly KeyCode[] _pfendRoundCheat = {KeyCode.P, KeyCode.F, KeyCode.E, KeyCode.N, KeyCode.D};

        private LevelManager _levelManager;

        /// <summary>
        /// Ids of players who already received the Win cheat, so it applies at most once per
        /// player; only the keys are looked up.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, int> _addedWinners;
        /// <summary>
        /// Number of keys of the matching sequence typed correctly so far; each of these counters
        /// is changed only through ChangeIndex.
        /// </summary>
        private int _moneyIndex;
        private int _happyIndex;
        private int _timeIndex;
        private int _timeTravelIndex;
        private int _iddqdIndex;
        private int _idkfaIndex;
        private int _okmIndex;
        private int _ikeaIndex;
        private int _winIndex;
        private int _endRoundIndex;

        /// <summary>
        /// Set by the TimeTravel cheat; while true, Update waits for a digit key that picks how
        /// many weeks to move.
        /// </summary>
        private bool _waitingForTimeTravelDestination;
        
        private void Start()
        {
            // Requires an object tagged Level that carries a LevelManager in the scene when this
            // runs; without one, GetComponent is called on null and throws.
            _levelManager = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelManager>();
            _addedWinners = new System.Collections.Generic.Dictionary<string, int>(4);
            Time.timeScale = _gameSpeed;
        }

        // Update is called once per frame
        void Update()
        {
            if (!_enableCheats)
            {
                return;
            }
            
            if (Input.GetKeyDown(KeyCode.F1))
            {
                EventManager.Instance.PlayerIsOutOfTime();
            }
            
            if (Input.GetKeyDown(KeyCode.KeypadPlus))
            {
                // Example: speed 1 steps to 6, 11, ... 96, then is capped at 100; minus from 100
                // steps to 95, 90, ... 5, then stops at 1.
                _gameSpeed = Mathf.Min(_gameSpeed + 5, 100);
                Time.timeScale = _gameSpeed;
            }
            else if (Input.GetKeyDown(KeyCode.KeypadMinus))
            {
                _gameSpeed = Mathf.Max(_gameSpeed - 5, 1);
                Time.timeScale = _gameSpeed;
            }
            
            // Input.anyKeyDown also fires for mouse buttons, so a click resets any sequence in
            // progress. Every sequence sees the same press, which advances those expecting that
            // key and resets all the others.
            if (Input.anyKeyDown)
            {
                CheckCheat(_moneyCheat, Types.CheatType.Cash, _moneyIndex);
                CheckCheat(_happyCheat, Types.CheatType.Happiness, _happyIndex);
                CheckCheat(_timeCheat, Types.CheatType.Time, _timeIndex);
                CheckCheat(_timeTravelCheat, Types.CheatType.TimeTravel, _timeTravelIndex);
                CheckCheat(_iddqdCheat, Types.CheatType.Iddqd, _iddqdIndex);
                CheckCheat(_idkfaCheat, Types.CheatType.Idkfa, _idkfaIndex);
                CheckCheat(_pfokmCheat, Types.CheatType.Okm, _okmIndex);
                CheckCheat(_pfikeaCheat, Types.CheatType.Ikea, _ikeaIndex);
                CheckCheat(_pfwinCheat, Types.CheatType.Win, _winIndex);
                CheckCheat(_pfendRoundCheat, Types.CheatType.EndRound, _endRoundIndex);
            }

            // Digit 1 keeps the current week and each higher digit adds one more, with 0 adding
            // nine. Example: in week 4, pressing 3 sets WeekCount to 6 before the jump.
            if (_waitingForTimeTravelDestination)
            {
                var currentWeek = _levelManager.WeekManager.WeekCount;
                if (Input.GetKeyDown(KeyCode.Alpha1))
                {
                    _levelManager.WeekManager.WeekCount = currentWeek;
                }
                else if (Input.GetKeyDown(KeyCode.Alpha2))
                {
                    _levelManager.WeekManager.WeekCount = currentWeek + 1;
                }
                else if (Input.GetKeyDown(KeyCode.Alpha3))
                {
                    _levelManager.WeekManager.WeekCount = currentWeek + 2;
                }
                else if (Input.GetKeyDown(KeyCode.Alpha4))
                {
                    _levelManager.WeekManager.WeekCount = currentWeek + 3;
                }
                else if (Input.GetKeyDown(KeyCode.Alpha5))
                {
                    _levelManager.WeekManager.WeekCount = currentWeek + 4;
                }
                else if (Input.GetKeyDown(KeyCode.Alpha6))
                {
                    _levelManager.WeekManager.WeekCount = currentWeek + 5;
                }
                else if (Input.GetKeyDown(KeyCode.Alpha7))
                {
                    _levelManager.WeekManager.WeekCount = currentWeek + 6;
                }
                else if (Input.GetKeyDown(KeyCode.Alpha8))
                {
                    _levelManager.WeekManager.WeekCount = currentWeek + 7;
                }
                else if (Input.GetKeyDown(KeyCode.Alpha9))
                {
                    _levelManager.WeekManager.WeekCount = currentWeek + 8;
                }
                else if (Input.GetKeyDown(KeyCode.Alpha0))
                {
                    _levelManager.WeekManager.WeekCount = currentWeek + 9;
                }
                else
                {
                    // A frame without a digit key leaves the flag set, so the choice can come many
                    // frames later.
                    return;
                }
                
                // Cleared before the jump so that only one digit press is used per TimeTravel
                // cheat.
                _waitingForTimeTravelDestination = false;
                _levelManager.PlayerManager.JumpToNextWeekForDebugging();
            }
        }

        /// <summary>
        /// Advances one sequence by at most one key per call. The index argument is a copy of that
        /// sequence's field, so the field changes only through ChangeIndex, and the local index is
        /// kept in step with it. Example for _moneyCheat P F C A S H at index 2: pressing C sets
        /// the field to 3, while pressing any other key subtracts 2, back to 0, and that key is not
        /// retried as the sequence's first key.
        /// </summary>
        private void CheckCheat(KeyCode[] code, CheatType type, int index)
        {
            if (index >= code.Length)
            {
                return;
            }

            if (Input.GetKeyDown(code[index]))
            {
                index++;
                ChangeIndex(1, type);

                if (index == code.Length)
                {
                    EngageCheat(type);
                    // Subtracting the full length resets the counter to 0 so that the same
                    // sequence can be typed again.
                    ChangeIndex(-index, type);
                }
            }
            else
            {
                ChangeIndex(-index, type);
            }
        }

        /// <summary>
        /// Applies a signed change to the counter of the given cheat; a CheatType not listed here
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private void ChangeIndex(int change, CheatType type)
        {
            switch (type)
            {
                case CheatType.Cash:
                    _moneyIndex += change;
                    break;
                case CheatType.Happiness:
                    _happyIndex += change;
                    break;
                case CheatType.Time:
                    _timeIndex += change;
                    break;
                case CheatType.Iddqd:
                    _iddqdIndex += change;
                    break;
                case CheatType.Idkfa:
                    _idkfaIndex += change;
                    break;
                case CheatType.Okm:
                    _okmIndex += change;
                    break;
                case CheatType.Ikea:
                    _ikeaIndex += change;
                    break;
                case CheatType.TimeTravel:
                    _timeTravelIndex += change;
                    break;
                case CheatType.Win:
                    _winIndex += change;
                    break;
                case CheatType.EndRound:
                    _endRoundIndex += change;
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        private void EngageCheat(CheatType type)
        {
            switch (type)
            {
                case CheatType.Cash:
                    _levelManager.PlayerManager.AddFunds(10000);
                    break;
                case CheatType.Happiness:
                    _levelManager.PlayerManager.AddToHappiness(50);
                    break;
                case CheatType.Time:
                    // Resets both the map clocks and the current player's time piece.
                    _levelManager.MapManager.ClockManager.ResetClocks();
                    _levelManager.PlayerManager.CurrentPlayer.TimePiece.ResetTime();
                    break;                  
                case CheatType.Iddqd:
                    // Assigns the Inspector's _job directly to the current player; if no job is
                    // set there, null is assigned.
                    _levelManager.PlayerManager.CurrentPlayer.CurrentJob = _job;
                    break;
                case CheatType.Idkfa:
                    // AvatarMapSpeed is static, so the new value is not tied to this component or
                    // to one player.
                    MapManager.AvatarMapSpeed = 0.0001f;
                    break;
                case CheatType.Okm:
                    // Switches the current player to the ClothesType.None item and then pays out
                    // the player's entire current balance.
                    var item = _levelManager.ItemManager.GetClothesItem(Types.ClothesType.None);
                    _levelManager.PlayerManager.SetClothes(item);
                    _levelManager.PlayerManager.PayForItem(_levelManager.PlayerManager.CurrentPlayer.Wallet.Funds, false);
                    break;
                case CheatType.Ikea:
                    // Adds every apartment appliance from the housing menu that the player lacks;
                    // appliances already owned are skipped, so no duplicates are added.
                    foreach (var appliance in _levelManager.BuildingManager.PlayerHousingMenu.ApartmentAppliances)
                    {
                        if (!_levelManager.PlayerManager.CurrentPlayer.Appliances.HasAppliance(appliance.Type))
                        {
                            _levelManager.PlayerManager.CurrentPlayer.Appliances.Add(appliance.Type);
                        }
                    }

                    break;
                case CheatType.TimeTravel:
                    // Only arms the flag; Update applies the chosen week on a later key press.
                    _waitingForTimeTravelDestination = true;
                    break;
                case CheatType.Win:
                    // A second Win for the same player id leaves that player unchanged.
                    if (_addedWinners.ContainsKey(_levelManager.PlayerManager.CurrentPlayer.Id))
                    {
                        return;
                    }

                    _levelManager.PlayerManager.CurrentPlayer.Wallet.AddFunds(8887);
                    _levelManager.PlayerManager.CurrentPlayer.Happiness.AddScore(50000);
                    _levelManager.PlayerManager.CurrentPlayer.Health.AddScore(50000);
                    // Each degree arrives from CreateForWin already finished at Progress 10, and
                    // SetFinished is also called for every one of these types.
                    _levelManager.PlayerManager.CurrentPlayer.Educations.Add(CreateForWin(EducationType.JuniorCollege));
                    _levelManager.PlayerManager.CurrentPlayer.Educations.Add(CreateForWin(EducationType.GradSchool));
                    _levelManager.PlayerManager.CurrentPlayer.Educations.Add(CreateForWin(EducationType.BusinessBachelor));
                    _levelManager.PlayerManager.CurrentPlayer.Educations.Add(CreateForWin(EducationType.BusinessMaster));
                    _levelManager.PlayerManager.CurrentPlayer.Educations.Add(CreateForWin(EducationType.EngineeringBachelor));
                    _levelManager.PlayerManager.CurrentPlayer.Educations.Add(CreateForWin(EducationType.EngineeringMaster));
                    _levelManager.PlayerManager.CurrentPlayer.Educations.Add(CreateForWin(EducationType.Phd));
                    _levelManager.PlayerManager.CurrentPlayer.Educations.Add(CreateForWin(EducationType.PostDoctoral));
                    _levelManager.PlayerManager.CurrentPlayer.Educations.Add(CreateForWin(EducationType.Research));
                    _levelManager.PlayerManager.CurrentPlayer.Educations.Add(CreateForWin(EducationType.Publishing));
                    _levelManager.PlayerManager.CurrentPlayer.Educations.SetFinished(EducationType.JuniorCollege);
                    _levelManager.PlayerManager.CurrentPlayer.Educations.SetFinished(EducationType.GradSchool);
                    _levelManager.PlayerManager.CurrentPlayer.Educations.SetFinished(EducationType.BusinessBachelor);
                    _levelManager.PlayerManager.CurrentPlayer.Educations.SetFinished(EducationType.BusinessMaster);
                    _levelManager.PlayerManager.CurrentPlayer.Educations.SetFinished(EducationType.EngineeringBachelor);
                    _levelManager.PlayerManager.CurrentPlayer.Educations.SetFinished(EducationType.EngineeringMaster);
                    _levelManager.PlayerManager.CurrentPlayer.Educations.SetFinished(EducationType.Phd);
                    _levelManager.PlayerManager.CurrentPlayer.Educations.SetFinished(EducationType.PostDoctoral);
                    _levelManager.PlayerManager.CurrentPlayer.Educations.SetFinished(EducationType.Research);
                    _levelManager.PlayerManager.CurrentPlayer.Educations.SetFinished(EducationType.Publishing);
                    _levelManager.PlayerManager.CurrentPlayer.JobExperience.SetXp(6400);
                    _addedWinners.Add(_levelManager.PlayerManager.CurrentPlayer.Id, 0);
                    break;
                case CheatType.EndRound:
                    // Moves play on through SetNextPlayer with an empty string and both flags
                    // false.
                    _levelManager.PlayerManager.SetNextPlayer("", false, false);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Builds a finished degree at Progress 10 for the given type; if EducationManager has no
        /// Education of that type, the Degree wraps null.
        /// </summary>
        private Degree CreateForWin(EducationType educationType)
        {
            return new Degree(_levelManager.EducationManager.GetEducationForType(educationType)) {Progress = 10, Finished = true};
        }
    }
}
