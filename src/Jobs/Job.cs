/*
 * An asset describing a job: its identity, salary, building location and type, the chance that it
 * has no openings, and an icon key. It also holds requirements on education, a prior job,
 * experience and clothing. The nested JobRequirement and ExperienceRequirement default to None at
 * level 1, and the inspector limits their levels to 1 through 5.
 */
using Activities.Types;
using Sirenix.OdinInspector;
using Types;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Jobs {
	[CreateAssetMenu(menuName = "Indiana/Job")]
	public class Job : SerializedScriptableObject {
		
		public int Id;

		[SerializeField]
		private int _salary;

		public string Name;

		public BuildingType Location;

		public JobType Type;

		/// <summary>
		/// JobManager compares this against Random.Range(0f, 1f) using &lt;=. A value of 0.25
		/// therefore hides the job about a quarter of the time, and even 0 can hide it when the
		/// roll lands exactly on 0.
		/// </summary>
		public float NoOpeningsChance;
		
		/// <summary>
		/// A key into JobManager's sprite table. It must be one of that table's twelve keys, or
		/// GetSpriteForJob throws.
		/// </summary>
		[HideInInspector]
		public string IconType;
		
		[BoxGroup("Education Requirement", true, false, 0)]
		[HideLabel]
		[SerializeField]
		public EducationType RequiredEducation;

		[SerializeField]
		public bool RequiresBothTypes;

		[BoxGroup("Job Requirement", true, false, 0)]
		[HideLabel]
		[SerializeField]
		public JobRequirement JobRequirementField;

		[BoxGroup("Experience Requirement", true, false, 0)]
		[HideLabel]
		[SerializeField]
		public ExperienceRequirement ExperienceRequirementField;

		public int Salary {
			get => _salary;
			set => _salary = value;
		}

		public ClothesType RequiredClothes = ClothesType.Tier1;

		#region Nested type: JobRequirement

		[System.Serializable]
		public class JobRequirement {

			[HorizontalGroup("Group 1", 0, 0, 0, 0, Width = 175), LabelWidth(55)]
			public JobType Type = JobType.None;

			[HorizontalGroup("Group 1", 0, 0, 0, 0, Width = 175), LabelWidth(55)]
			[Range(1, 5)]
			public int Level = 1;
		}

		#endregion

		#region Nested type: ExperienceRequirement

		[System.Serializable]
		public class ExperienceRequirement {

			[HorizontalGroup("Group 1", 0, 0, 0, 0, Width = 175), LabelWidth(55)]
			public BuildingType Type = BuildingType.None;

			[HorizontalGroup("Group 1", 0, 0, 0, 0, Width = 175), LabelWidth(55)]
			[Range(1, 5)]
			public int Level = 1;
		}

		#endregion
	}
}
