/*
 * Shows one job in a government building's list: its localized name, a salary with a dollar
 * prefix, an optional icon and a color state. Selecting the button reports its job to the
 * GovernmentBuilding. The int and enum SetJob overloads both feed ButtonStateColorEffects, whose
 * States list must cover the index passed in.
 */
using I2.Loc;
using Jobs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Buildings.BuildingButton
{
    public class JobApplicationButton : MonoBehaviour, ISelectHandler
    {
        /// <summary>Index into the colour effect's States; Locked (0) uses the off colour.</summary>
        public enum JobState { Locked, Available, Current }

        [SerializeField] private GovernmentBuilding _governmentBuilding;
        [SerializeField] private Localize _jobLabel;
        [SerializeField] private Image _icon;
        [SerializeField] private Button _button;
        [SerializeField] private LocalizationParamsManager _salaryLabel;
        [SerializeField] private ButtonStateColorEffects _colorEffects;

        private Job _job;

        public Button Button
        {
			get { return _button; }
		}

        public Job Job
        {
            get { return _job; }
        }

        public void SetJob(Job job, Sprite sprite, int applicationState)
        {
            // Sets the job, labels and color state before the icon; the sprite overload adds only
            // the icon.
            SetJob(job, applicationState);

            _icon.sprite = sprite;
            _icon.SetNativeSize();
        }

        public void SetJob(Job job, JobState state) => SetJob(job, (int)state);

        public void SetJob(Job job, int applicationState)
        {
            _job = job;
            // The job's Name is used as the localization term key.
            _jobLabel.SetTerm(job.Name);
            // For example, a Salary of 1200 fills the SALARY parameter with "$1200".
            _salaryLabel.SetParameterValue("SALARY", "$" + job.Salary, true);
            _colorEffects.SetColorState(applicationState);
        }

        public void OnSelect(BaseEventData eventData)
        {
            _governmentBuilding.OnJobSelected(_job);
        }
    }
}
