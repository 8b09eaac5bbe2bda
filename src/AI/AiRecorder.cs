using UnityEngine;

namespace AI
{
	/// <summary>
	/// Records a human game as an AiGame for the CPU to replay. Nothing records yet: later work.
	/// </summary>
	public class AiRecorder : MonoBehaviour
	{
	}
}
