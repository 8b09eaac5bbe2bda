/*
 * Builds a tabbed job board, with one tab per building type in _buildings and a button for each
 * job sorted by salary. It then keeps each button's state and a detail panel in step with the
 * player. Start clones the page and button templates and fills _buttons (job id to button) and
 * _itemPos (job id to tab index), which every later lookup relies on, so it must finish before
 * OnEnter or a click uses them. Selecting a job fills the detail panel through OnJobSelected.
 * Clicking applies through EventManager, and both local clicks and online results end in
 * JobAction, which plays the success stamp or a refusal message.
 */
using System.Collections.Generic;
using Buildings.BuildingButton;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Events;
using Experiences;
using I2.Loc;
using Inputs;
using Jobs;
using Level;
using Network;
using Sirenix.OdinInspector;
using TMPro;
using Tutorial;
using Types;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Buildings
{
    public class GovernmentBuilding : WorkBuildingTabs
    {
        [TitleAttribute("Government Building ")]
        [SerializeField] private GameObject _contentDummy;
        /// <summary>
        /// Start clones _contentDummy and this button as templates and then destroys both, so
        /// neither can be used afterwards.
        /// </summary>
        [SerializeField] private JobApplicationButton _jobButtonDummy;
        [SerializeField] private GameObject _jobInfoContent;
        [SerializeField] private Localize _buildingNameLabel;
        [SerializeField] private Localize _jobNameLabel;
        [SerializeField] private Image _educationMarker;
        [SerializeField] private Image _educationImage;
        [SerializeField] private Image _workXpMarker;
        [SerializeField] private RectTransform _workXpBar;
        [SerializeField] private TextMeshProUGUI _workXpLabel;
        [SerializeField] private Sprite _noMarker;
        [SerializeField] private Sprite _yesMarker;
        [SerializeField] private Image _availableMarker;
        [SerializeField] private Image _stampImage;
        [SerializeField] private GameObject _requiresLabel;
        [SerializeField] private Localize _requiredClothesLabel;
        [SerializeField] private Sprite[] _educationSprites;
        /// <summary>
        /// Tab index i lists the jobs whose building is _buildings[i], in list order; this list
        /// also fixes how many tabs exist.
        /// </summary>
        [SerializeField] private List<BuildingType> _buildings;

        private JobManager _jobManager;
        /// <summary>
        /// Keyed by job id and filled only in Start, so it is null until Start has run.
        /// </summary>
        private Dictionary<int, JobApplicationButton> _buttons;

        private void Start()
        {
            // The level manager is found through the object tagged "Level"; a scene without one
            // fails here before anything is built.
            _jobManager = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelManager>().JobManager;

            var content = _contentDummy.transform.parent;
            // The button template is detached first, so that if it sits under the page template,
            // the page clones made below do not carry a copy of it.
            _jobButtonDummy.transform.SetParent(null, false);

            // Both maps are sized to the total job count, since every job gets one entry in each.
            int n = _jobManager.GetJobs().Count;
            _itemPos = new Dictionary<int, int>(n);
            _buttons = new Dictionary<int, JobApplicationButton>(n);

            for (int j = 0; j < _buildings.Count; j++)
            {
                var go = Instantiate(_contentDummy, content);
                _contents.Add(go);
                // Each page clone records its own tab index, and only the first page starts
                // active.
                go.GetComponent<Menus.TabContent>().Index = j;
                if (j == 0)
                {
                    go.SetActive(true);
                }

                List<Job> jobs = _jobManager.GetJobs(_buildings[j]);
                // Sorting is ascending by salary; for example, salaries 40, 10 and 25 become 10,
                // 25 and 40, so the lowest-paid job becomes button 0 of its tab.
                jobs.Sort((a, b) => a.Salary.CompareTo(b.Salary));
                for (int i = 0; i < jobs.Count; i++)
                {
                    Job job = jobs[i];
                    // Add throws on a repeated key, so a job id listed under two buildings stops
                    // Start; each job must belong to exactly one tab.
                    _itemPos.Add(job.Id, j);

                    JobApplicationButton jobButton = Instantiate(_jobButtonDummy, go.transform);
                    jobButton.SetJob(job, _jobManager.GetSpriteForJob(job), i == 0 ? 1 : 0);
                    // jobButton and job are declared inside the loop, so each listener captures
                    // its own pair rather than the last one.
                    jobButton.Button.onClick.AddListener(()=> ClickJobButton(jobButton.transform, job));
                    _buttons.Add(job.Id, jobButton);

                    // The first button of each tab becomes that tab's focus target, and the first
                    // button of tab 0 is focused when the screen opens.
                    if (i == 0)
                    {
                        _firstButtons.Add(jobButton.gameObject);
                        if (j == 0)
                        {
                            _firstSelectedObject = jobButton.gameObject;
                        }
                    }
                }
            }

            // The templates are destroyed only after every clone has been made from them.
            Destroy(_contentDummy.gameObject);
            Destroy(_jobButtonDummy.gameObject);

            // Runs last, once _contents, _firstButtons and _firstSelectedObject are filled.
            base.Start();
        }

        protected override void OnEnter()
        {
            _stampImage.gameObject.SetActive(false);
            foreach (GameObject content in _contents)
            {
                content.SetActive(true);
            }
            base.OnEnter();

            // Opens the tab for the building of the player's current job; if no tab matches, the
            // tab left from before stays open.
            for (var i = 0; i < _buildings.Count; i++)
            {
                if (_player.CurrentJob.Location != _buildings[i]) continue;
                OnTabClicked(i);
                break;
            }

            UpdateJobsState();

            // During the tutorial the first job's details are shown by calling OnSelect directly.
            if (TutorialManager.IsShowingTutorial)
            {
                _firstSelectedObject.GetComponent<JobApplicationButton>().OnSelect(null);
            }
        }

        /// <summary>
        /// Only the current tab's jobs are refreshed. The current job is checked first; any other
        /// job is Available only when all three rules hold, so finished education and enough
        /// experience still give Locked if the id is in UnavailableJobIds.
        /// </summary>
        private void UpdateJobsState()
        {
            foreach (Job job in _jobManager.GetJobs(_buildings[_currentTab]))
            {
                if (_player.CurrentJob.Id == job.Id)
                {
                    _buttons[job.Id].SetJob(job, JobApplicationButton.JobState.Current);
                }
                else
                {
                    var hasExperience = _player.JobExperience.HasExperience(job.JobRequirementField.Level);
                    var state = _player.Educations.HasFinished(job.RequiredEducation) && hasExperience && !_player.UnavailableJobIds.Contains(job.Id)
                        ? JobApplicationButton.JobState.Available
                        : JobApplicationButton.JobState.Locked;
                    _buttons[job.Id].SetJob(job, state);
                }
            }
        }

        public override void OnTabClicked(int index)
        {
            base.OnTabClicked(index);
            // The detail panel stays hidden until a job is picked in the new tab.
            _jobInfoContent.SetActive(false);
            _buildingNameLabel.Term = BuildingManager.GetBuilding(_buildings[_currentTab]).NameKey;
            UpdateJobsState();
            _stampImage.gameObject.SetActive(false);
            // Without a mouse, the details of the job on the button held in _firstSelectedObject
            // are shown at once, which also shows the panel again.
            if (!InputOverlord.MouseEnabled)
            {
                var jobButton = _firstSelectedObject.GetComponent<JobApplicationButton>();
                OnJobSelected(jobButton.Job);
            }
        }

        public void OnJobSelected(Job job)
        {
            // Only the local player's selection is reported through the action receiver.
            if (_player.IsMe)
            {
                EventManager.Instance.ActionReceiver.PlayerSelectingJob(job.Id);
            }

            if (!_jobInfoContent.activeInHierarchy)
            {
                _jobInfoContent.SetActive(true);
            }

            // The stamp is shown only when the selected job is the one the player already holds.
            _stampImage.gameObject.SetActive(_player.CurrentJob.Id == job.Id);

            _buildingNameLabel.Term = BuildingManager.GetBuilding(job.Location).NameKey;
            _jobNameLabel.Term = job.Name;

            _educationMarker.gameObject.SetActive(true);
            _educationMarker.sprite = _player.Educations.HasFinished(job.RequiredEducation) ? _yesMarker : _noMarker;
            _availableMarker.sprite = _player.UnavailableJobIds.Contains(job.Id) ? _noMarker : _yesMarker;
            // A job needing no education has no badge, so the whole education row is hidden. For other
            // types, the sprite index is the enum value minus one; for example, a value of 2 uses
            // _educationSprites[1].
            if (job.RequiredEducation == EducationType.None)
            {
                _educationImage.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                _educationImage.sprite = _educationSprites[(int) job.RequiredEducation - 1];
                _educationImage.SetNativeSize();
                _educationImage.transform.parent.gameObject.SetActive(true);
            }

            // Progress is xp over the XP for the required level, capped at 1. For example, xp 150
            // against 200 needed scales the bar to 0.75, and xp 300 fills it.
            bool hasExperience = _player.JobExperience.HasExperience(job.JobRequirementField.Level);
            int xp = _player.JobExperience.Xp;
            int xpNeeded = 0;

            // A job with no requirement type shows a full bar and leaves xpNeeded at 0, so the
            // label reads "xp / 0".
            if (job.JobRequirementField.Type == JobType.None)
            {
                _workXpBar.localScale = Vector2.one;
            }
            else
            {
                xpNeeded = JobExperience.XpForLevel(job.JobRequirementField.Level);
                float progress = Mathf.Min(xp / (float) xpNeeded, 1f);
                _workXpBar.localScale = new Vector2(progress, 1);
            }

            _workXpLabel.text = xp + " / " + xpNeeded;
            _workXpMarker.sprite = hasExperience ? _yesMarker : _noMarker;

            // A job needing no clothing hides both labels. Any tier outside Tier1 to Tier4
            // hides them too, through the default case.
            if (job.RequiredClothes == ClothesType.None)
            {
                _requiresLabel.SetActive(false);
                _requiredClothesLabel.gameObject.SetActive(false);
            }
            else
            {
                _requiresLabel.SetActive(true);
                _requiredClothesLabel.gameObject.SetActive(true);
                switch (job.RequiredClothes)
                {
                    case ClothesType.Tier1:
                        _requiredClothesLabel.Term = "k_item_clothes_basic";
                        break;
                    case ClothesType.Tier2:
                        _requiredClothesLabel.Term = "k_item_clothes_casual";
                        break;
                    case ClothesType.Tier3:
                        _requiredClothesLabel.Term = "k_item_clothes_fancy";
                        break;
                    case ClothesType.Tier4:
                        _requiredClothesLabel.Term = "k_item_clothes_business";
                        break;
                    default:
                        _requiresLabel.SetActive(false);
                        _requiredClothesLabel.gameObject.SetActive(false);
                        break;
                }
            }
        }

        private void ClickJobButton(Transform button, Job job)
        {
            // Taken before the application call, so it compares against the job held beforehand
            // rather than any job the call assigns.
            bool newJob = job.Location != _player.CurrentJob.Location;
            var gameEvent = EventManager.Instance.PlayerApplyingForJob(job);
            JobAction(gameEvent.Type, gameEvent.Successful, job, button);
            if (gameEvent.Successful)
            {
                if (newJob)
                {
                    // The skipped-work count is reset only when a successful application moves the
                    // player to a different building.
                    _player.SkippedWorkCount = 0;
                }
            }
        }

        private void JobAction(GameEventType type, bool successful, Job job, Transform button)
        {
            if (successful)
            {
                // Thirty confetti particles burst at the clicked button.
                ParticleManager.Instance.EmitParticles(ParticleType.Confetti, 30, button.position);
                TriggerActionAnimation();
                // Any sound still playing under this name is stopped first, so the success sound
                // restarts instead of stacking.
                MasterAudio.StopAllOfSound("job-success");
                MasterAudio.PlaySound("job-success");
                _stampImage.gameObject.SetActive(true);
                // The stamp starts transparent dark red at 1.5x size and turned a random -90 to 90
                // degrees, then tweens in 0.1 seconds to opaque, normal size and upright.
                _stampImage.color = new Color(0.7f, 0, 0, 0);
                _stampImage.DOColor(new Color(0.7f, 0, 0, 1), 0.1f);
                _stampImage.rectTransform.localScale = new Vector2(1.5f, 1.5f);
                _stampImage.rectTransform.DOScale(new Vector2(1, 1), 0.1f);
                _stampImage.rectTransform.rotation = Quaternion.Euler(0, 0, Random.Range(-90f, 90f));
                _stampImage.rectTransform.DORotate(new Vector3(0,0,0), 0.1f);
                // The new job's button is marked Current, then the tab is refreshed so the
                // previous job's button in it leaves the Current state.
                _buttons[job.Id].SetJob(job, JobApplicationButton.JobState.Current);
                UpdateJobsState();
                ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "get_job"));
            }
            else
            {
                TriggerTalkAnimation();
                // Education and already-employed refusals use building-specific lines; any other
                // type except None uses the generic message for that type, and None shows no
                // bubble.
                if (type == GameEventType.RequirementEducationNotMet)
                {
                    ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "edu_req_not_met"));
                }
                else if (type == GameEventType.AlreadyHaveJob)
                {
                    ShowTalkBubble(MessageManager.Instance.GetRandomMessageForBuilding(Type, "have_job"));
                }
                else if (type != GameEventType.None)
                {
                    ShowTalkBubble(MessageManager.Instance.GetMessage(type));
                }
            }
        }

        /// <summary>
        /// Replays a result decided elsewhere: only a success applies the application with the
        /// given time cost, and FinishedAction is sent in both cases.
        /// </summary>
        public void AppliedForJobOnline(Job job, int timeCost, bool successful, GameEventType type)
        {
            if (successful)
            {
                EventManager.Instance.PlayerApplyingForJob(job, timeCost);
            }
            JobAction(type, successful, job, _buttons[job.Id].transform);
            NetworkManager.Instance.FinishedAction();
        }

        public JobApplicationButton GetJobButtonById(int id)
        {
            // Returns null before Start has run and for any id without a button.
            if (_buttons == null || !_buttons.ContainsKey(id))
            {
                return null;
            }

            return _buttons[id];
        }

        public void AiApplyForJob(int id)
        {
            // Invokes the button's click listener, so the AI goes through the same ClickJobButton
            // path as a player; unknown ids are ignored.
            if (_buttons.ContainsKey(id))
            {
                _buttons[id].Button.onClick.Invoke();
            }
        }
    }
}
