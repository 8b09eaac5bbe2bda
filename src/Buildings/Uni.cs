/*
 * Drives the university screen: each education skill button either studies a degree the player is
 * enrolled in or, when not enrolled, opens a yes/no enrollment bubble that keeps the chosen skill
 * in _heldSkill until Yes enrolls it or No cancels. Studying and enrolling ask EventManager for an
 * outcome and pass it to Educate or Enroll, which play animations, messages and particles and
 * update the skill's badge, path color and state. Finishing a degree unlocks skills that list it
 * as a prerequisite and moves selection to the first of them. OnEnter rebuilds every skill from
 * the player's educations, and the Online methods replay outcomes given as arguments.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Educations;
using Events;
using Inputs;
using Level;
using Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Buildings
{
    public class Uni : WorkBuilding
    {
        /// <summary>
        /// Path colors mark finished degrees (enabled) versus unfinished or locked ones (disabled).
        /// </summary>
        [SerializeField]
        private Color _pathEnabledColor;
        [SerializeField]
        private Color _pathDisabledColor;
        [SerializeField]
        protected GameObject _enrollBubble;
        [SerializeField]
        protected I2.Loc.Localize _enrollBubbleText;
        [SerializeField]
        private Button _enrollYesButton;
        [SerializeField]
        private Button _enrollNoButton;
        /// <summary>
        /// Badges shown for an enrolled degree with its progress and for a finished one.
        /// </summary>
        [SerializeField]
        private Sprite _enrolledSprite;
        [SerializeField]
        private Sprite _graduatedSprite;
        [SerializeField]
        private List<BuildingButton.EducationSkill> _skills;
        [SerializeField]
        private I2.Loc.LocalizationParamsManager _localizationParams;

        /// <summary>
        /// Found in Awake on the object tagged Level; supplies the Education data, name and cost
        /// for each skill type.
        /// </summary>
        private EducationManager _manager;
        /// <summary>
        /// Skill waiting for the enrollment answer: set by ShowEnrollmentMenu, read by
        /// EnrollClicked, and cleared when the menu is hidden or reset on entry.
        /// </summary>
        private BuildingButton.EducationSkill _heldSkill;
        /// <summary>
        /// Selection restored when the enrollment bubble closes; only a local click on an
        /// unenrolled skill sets it.
        /// </summary>
        private GameObject _lastSelectedButton;

        private void Awake()
        {
            base.Awake();
            // Requires a GameObject tagged Level that carries an EducationManager component.
            _manager = GameObject.FindGameObjectWithTag("Level").GetComponent<EducationManager>();
        }

        private new void Start()
        {
            // Base Start binds the work button and reads the portrait animation durations before
            // the skill buttons are wired.
            base.Start();

            // Subscribe to education events
            for (var j = 0; j < _skills.Count; j++)
            {
                // Copying into a loop-local variable gives each listener its own skill; capturing
                // j would leave every listener reading the final index.
                var skill = _skills[j];
                skill.Button.onClick.AddListener(() => { OnEducationClicked(skill); });
            }

            // Subscribe to enrollment yes/no questions
            _enrollYesButton.onClick.AddListener(EnrollClicked);
            _enrollNoButton.onClick.AddListener(CancelEnrollment);

            _exitButton.onClick.AddListener(Exit);
            // Yes and No stay hidden until an enrollment question is shown.
            _enrollYesButton.gameObject.SetActive(false);
            _enrollNoButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Matches the skill whose EducationType cast to int equals id; returns null when none
        /// matches.
        /// </summary>
        public BuildingButton.EducationSkill GetEducationSkill(int id)
        {
            foreach (var skill in _skills)
            {
                if ((int)skill.Type == id)
                {
                    return skill;
                }
            }
            return null;
        }
        public override void Exit()
        {
            // An open question is cancelled first, which reports the cancellation for the local
            // player before the base exit runs.
            if (_enrollBubble.activeInHierarchy)
            {
                CancelEnrollment();
            }
            base.Exit();
            _talkBubble.SetActive(false);
        }
        
        /// <summary>
        /// Lets the AI press Yes or No on the enrollment question.
        /// </summary>
        public Button AiGetConfirmButton(bool isYes)
        {
            return isYes ? _enrollYesButton : _enrollNoButton;
        }

        #region Uni education clicked
        private void OnEducationClicked(BuildingButton.EducationSkill skill)
        {
            // Hides any earlier message so the new outcome is visible.
            _talkBubble.SetActive(false);

            // If enrolled in this skill and not yet finished, study it
            if (_player.Educations.HasDegree(skill.Type))
            {
                // A finished degree falls through both branches, so clicking it does nothing.
                if (!_player.Educations.HasFinished(skill.Type))
                {
                    // EventManager decides whether studying succeeds; its Successful and Type
                    // drive Educate's feedback.
                    var e = EventManager.Instance.PlayerStudying(_manager.GetEducationForType(skill.Type));
                    Educate(skill, e.Successful, e.Type);
                }
            }
            else
            {
                // The clicked skill is remembered so selection can return to it after the
                // enrollment bubble closes.
                _lastSelectedButton = skill.gameObject;
                var education = _manager.GetEducationForType(skill.Type);
                // The action receiver hears of the opened window with the education's cost before
                // the local menu appears.
                EventManager.Instance.ActionReceiver.PlayerOpenedEnrollmentWindow(education, education.Cost);
                ShowEnrollmentMenu(skill, education, education.Cost);
            }
        }
        #endregion

        #region Educating
        private void Educate(BuildingButton.EducationSkill skill, bool successful, Types.GameEventType eventType)
        {
            if (successful)
            {
                TriggerActionAnimation();

                // Emit education particles from the selected skill
                ParticleManager.Instance.EmitParticles(Types.ParticleType.Education, 5, skill.transform.position);

                //Show phone message
                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "learn"));

                // The check runs after the study event, so it sees the progress that event just
                // added; the study that completes a degree takes this branch.
                if (_player.Educations.HasFinished(skill.Type))
                {
                    skill.ShowBadge(_graduatedSprite);
                    skill.ColorPath(_pathEnabledColor);
                    // SetState(true, false) is the same finished state OnEnter gives graduated
                    // skills.
                    skill.SetState(true, false);

                    // Emit confetti from the graduated skill
                    ParticleManager.Instance.EmitParticles(Types.ParticleType.Confetti, 30, skill.transform.position);

                    // SFX
                    MasterAudio.StopAllOfSound("uni-success");
                    // Stopping first restarts the jingle instead of layering it over a copy still
                    // playing.
                    MasterAudio.PlaySound("uni-success");

                    // Turn on subsequent gameobjects that are linked to what we just completed
                    int count = 0;
                    // Example: finishing X where skill A has Prerequisite X and skill B has
                    // PrerequisiteAlt X, both unfinished: both get SetState(false, true), and
                    // whichever comes first in _skills receives selection and becomes
                    // _firstSelectedObject.
                    foreach (var s in _skills)
                    {
                        // A skill counts as unlocked if either of its prerequisites is the degree
                        // just finished; skills already finished are left alone. As on entering, a
                        // PrerequisiteAlt of 0 counts as having no alternative.
                        if (s.Prerequisite == skill.Type || (s.PrerequisiteAlt == skill.Type && s.PrerequisiteAlt != Types.EducationType.None))
                        {
                            if (!_player.Educations.HasFinished(s.Type))
                            {
                                s.SetState(false, true);
                                if (count == 0)
                                {
                                    InputOverlord.Instance.SetSelectedGameObject(s.gameObject);
                                    _firstSelectedObject = s.gameObject;
                                }
                                count++;
                            }
                            
                        }
                    }
                    
                    // Nothing was unlocked, so selection falls back to the exit button.
                    if (count == 0)
                    {
                        InputOverlord.Instance.SetSelectedGameObject(_exitButton.gameObject);
                        _firstSelectedObject = _exitButton.gameObject;
                    }

                }
                else
                {
                    // The degree has not been finished via these clicks yet, show its progress bar update
                    skill.SetBadgeProgress(_player.Educations.GetProgress(skill.Type));
                }
            }
            // Everything failed and we dont have enough time or money to complete this level
            else
            {
                TriggerTalkAnimation();

                //Show phone dialogue for the fail
                ShowTalkBubble(MessageManager.Instance.GetMessage(eventType));
                // Closes any enrollment bubble left open so only the failure message shows.
                _enrollBubble.SetActive(false);
            }
        }
        
        /// <summary>
        /// Replays a study whose outcome and time cost come from the caller. On success it records
        /// the study through EventManager with that time cost, then runs Educate on the first skill
        /// of that type. FinishedAction is reported even when no skill matches.
        /// </summary>
        public void EducateOnline(Types.EducationType type, int timeCost, bool successful, Types.GameEventType eventType)
        {
            if (successful)
            {
                var education = _manager.GetEducationForType(type);
                EventManager.Instance.PlayerStudying(education, timeCost);
            }

            foreach (var skill in _skills)
            {
                if (skill.Type == type)
                {
                    skill.ButtonEffects.TriggerClickEffect();
                    Educate(skill, successful, eventType);
                    break;
                }
            }
            NetworkManager.Instance.FinishedAction();
        }
        
        #endregion
        
        #region Enrolling

        /// <summary>
        /// Shows the question for one skill and holds it in _heldSkill for EnrollClicked. The
        /// localized message gets CASH and EDUCATION parameters: a cost of 500 becomes "$500", and
        /// the education's name term is translated first. Selection moves to Yes.
        /// </summary>
        private void ShowEnrollmentMenu(BuildingButton.EducationSkill skill, Educations.Education education, int cost)
        {
            _enrollYesButton.gameObject.SetActive(true);
            _enrollNoButton.gameObject.SetActive(true);
            _heldSkill = skill;
            _enrollBubble.SetActive(true);
            _enrollBubbleText.Term = "k_message_do_you_want_to_enroll";
            _localizationParams.SetParameterValue("CASH", "$" + cost);
            var translation = I2.Loc.LocalizationManager.GetTranslation(education.Name);
            _localizationParams.SetParameterValue("EDUCATION", translation);
            InputOverlord.Instance.SetSelectedGameObject(_enrollYesButton.gameObject);
        }

        /// <summary>
        /// Opens the question for an education chosen elsewhere, using the cost passed in rather
        /// than the education's own Cost, and plays the skill's click effect. _lastSelectedButton
        /// is not updated here.
        /// </summary>
        public void ShowEnrollmentMenuOnline(Types.EducationType type, int cost)
        {
            _talkBubble.SetActive(false);
            var education = _manager.GetEducationForType(type);
            foreach (var skill in _skills)
            {
                if (skill.Type == type)
                {
                    skill.ButtonEffects.TriggerClickEffect();
                    ShowEnrollmentMenu(skill, education, cost);
                    break;
                }
            }
            NetworkManager.Instance.FinishedAction();
        }

        private void CancelEnrollment()
        {
            // Only the local player reports the cancellation, with a null education and zero
            // amounts.
            if (_player.IsMe)
            {
                EventManager.Instance.ActionReceiver.PlayerApplyingForEducation(null, 0, 0, true);
            }
            HideEnrollmentMenu();
        }

        /// <summary>
        /// Public so outside code can close the question; selection returns to the last clicked
        /// skill.
        /// </summary>
        public void HideEnrollmentMenu()
        {
            _heldSkill = null;
            _enrollBubble.SetActive(false);
            InputOverlord.Instance.SetSelectedGameObject(_lastSelectedButton);
        }
        
        private void EnrollClicked()
        {
            // _heldSkill must have been set by ShowEnrollmentMenu; its type picks the education to
            // apply for.
            var e = EventManager.Instance.PlayerApplyingForEducation(_manager.GetEducationForType(_heldSkill.Type));
            Enroll(_heldSkill, e.Successful, e.Type);
            // Cleared after Enroll because a failed enrollment does not go through
            // HideEnrollmentMenu.
            _heldSkill = null;
        }

        private void Enroll(BuildingButton.EducationSkill skill, bool successful, Types.GameEventType eventType)
        {
            if (successful)
            {
                TriggerActionAnimation();
                // A new enrollment starts with zero progress on the enrolled badge.
                skill.ShowBadge(_enrolledSprite, 0);
                HideEnrollmentMenu();
            }
            else
            {
                // Failure hides Yes and No and closes the bubble, leaving the message as the only
                // answer, then restores selection to the clicked skill.
                _enrollYesButton.gameObject.SetActive(false);
                _enrollNoButton.gameObject.SetActive(false);
                TriggerTalkAnimation();

                //Show phone dialogue for the fail
                ShowTalkBubble(MessageManager.Instance.GetMessage(eventType));
                _enrollBubble.SetActive(false);
                
                InputOverlord.Instance.SetSelectedGameObject(_lastSelectedButton);
            }
        }
        
        /// <summary>
        /// Replays an enrollment whose cost, time and outcome come from the caller, then runs
        /// Enroll on the first skill matching the education's type. Unlike EducateOnline and
        /// ShowEnrollmentMenuOnline, it does not call FinishedAction.
        /// </summary>
        public void EnrollOnline(Educations.Education education, int cost, int timeCost, bool successful, Types.GameEventType eventType)
        {
            if (successful)
            {
                EventManager.Instance.PlayerApplyingForEducation(education, cost, timeCost);
            }
            foreach (var skill in _skills)
            {
                if (skill.Type == education.Type)
                {
                    Enroll(skill, successful, eventType);
                    break;
                }
            }
        }
        #endregion

        protected override void OnEnter()
        {
            // Base entry runs first (price tags, greeting, work button), then the skills are
            // rebuilt.
            base.OnEnter();

            // A question left open from a previous visit is dropped without reporting a
            // cancellation.
            if (_enrollBubble.activeInHierarchy)
            {
                _enrollBubble.SetActive(false);
                _heldSkill = null;
            }
            // Set the badge icons on all the education skill buttons
            var numNotFinished = 0;
            var firstSelected = _exitButton.gameObject;
            foreach (var skill in _skills)
            {
                // Enrolled
                if (_player.Educations.HasDegree(skill.Type))
                {
                    // enrolled and we have the degree
                    if (_player.Educations.HasFinished(skill.Type))
                    {
                        skill.ShowBadge(_graduatedSprite);
                        skill.ColorPath(_pathEnabledColor);
                        skill.SetState(true, false);
                    }
                    else
                    {
                        // enrolled but we havent obtained it yet
                        skill.ShowBadge(_enrolledSprite, _player.Educations.GetProgress(skill.Type));
                        skill.ColorPath(_pathDisabledColor);
                        skill.SetState(false, true);

                        firstSelected = numNotFinished == 0 ? skill.gameObject : firstSelected;
                        numNotFinished++;
                    }
                }
                // Not yet enrolled
                else
                {
                    // lock future enrollments button until prereq is met
                    skill.HideBadge();
                    skill.ColorPath(_pathDisabledColor);

                    // An alternative of None never unlocks a skill; either finished prerequisite
                    // enables it, so an unfinished Prerequisite with a finished PrerequisiteAlt
                    // still gives SetState(false, true).
                    var prereqAltFinished = _player.Educations.HasFinished(skill.PrerequisiteAlt) && skill.PrerequisiteAlt != Types.EducationType.None;
                    var prereqFinished = _player.Educations.HasFinished(skill.Prerequisite) || prereqAltFinished;
                    skill.SetState(false, prereqFinished);

                    // Locked skills still count here, so the first unenrolled skill can become the
                    // selection even when its prerequisite is unmet.
                    firstSelected = numNotFinished == 0 ? skill.gameObject : firstSelected;
                    numNotFinished++;
                }
            }
            _firstSelectedObject = firstSelected;
            InputOverlord.Instance.SetSelectedGameObject(firstSelected);
        }
    }
}
