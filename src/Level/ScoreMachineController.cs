using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using TMPro;
using Types;
using UnityEngine;
using UnityEngine.UI;

namespace Level
{
	/// <summary>
	/// The score machine prop of the end screen: score and avatar doors that slide up to open and
	/// down to close, a conveyor of mission items, the avatar being scored and the score counter.
	/// </summary>
	public class ScoreMachineController : MonoBehaviour
	{
		private const float DoorOpenPosition = 240f;
		private const float DoorClosedPosition = 0f;
		private const float DoorTime = 0.5f;

		[SerializeField] private RectTransform _scoreDoors;
		[SerializeField] private RectTransform _avatarDoors;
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

		public void OpenScoreDoors() => MoveDoors(_scoreDoors, DoorOpenPosition);

		public void CloseScoreDoors() => MoveDoors(_scoreDoors, DoorClosedPosition);

		public void OpenAvatarDoors() => MoveDoors(_avatarDoors, DoorOpenPosition);

		public void CloseAvatarDoors() => MoveDoors(_avatarDoors, DoorClosedPosition);

		private static void MoveDoors(RectTransform doors, float position)
		{
			doors.DOAnchorPosY(position, DoorTime).SetEase(Ease.InOutSine);
		}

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
