using System.Collections.Generic;
using Spine.Unity;
using TMPro;
using Types;
using UnityEngine;
using UnityEngine.UI;

namespace Level
{
	/// <summary>
	/// The score machine prop of the end screen: score and avatar doors, a conveyor of mission
	/// items, the avatar being scored and the score counter.
	/// </summary>
	public class ScoreMachineController : MonoBehaviour
	{
		[SerializeField] private GameObject _scoreDoors;
		[SerializeField] private GameObject _avatarDoors;
		[SerializeField] private SkeletonGraphic _conveyor;
		[SerializeField] private TextMeshProUGUI _numberLabel;
		[SerializeField] private List<Image> _missionIcons;
		/// <summary>
		/// Indexed by AvatarType.
		/// </summary>
		[SerializeField] private List<GameObject> _avatars;

		public void SetMissionData(List<GameMission> missions)
		{
			for (var i = 0; i < _missionIcons.Count && i < missions.Count; i++)
			{
				_missionIcons[i].sprite = missions[i].Sprite;
			}
		}

		public void OpenScoreDoors() => _scoreDoors.SetActive(false);

		public void CloseScoreDoors() => _scoreDoors.SetActive(true);

		public void OpenAvatarDoors() => _avatarDoors.SetActive(false);

		public void CloseAvatarDoors() => _avatarDoors.SetActive(true);

		public void MoveItems() => _conveyor.AnimationState.SetAnimation(0, "move", false);

		public void StopIdleAnimation() => _conveyor.AnimationState.SetAnimation(0, "still", false);

		/// <summary>
		/// Shows the avatar of the player being scored; AvatarType.None shows none.
		/// </summary>
		public void SetNextPlayer(AvatarType avatarType)
		{
			for (var i = 0; i < _avatars.Count; i++)
			{
				_avatars[i].SetActive(i == (int) avatarType);
			}
		}

		public void UpdateNumber(int number) => _numberLabel.text = number.ToString();
	}
}
