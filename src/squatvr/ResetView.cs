using System.Collections;
using UnityEngine;

namespace solvira.squatvr
{
	/// <summary>
	/// Moves the camera rig so that the head stands over the origin on x and z; the height stays.
	/// </summary>
	public class ResetView : MonoBehaviour
	{
		[SerializeField]
		private Transform rig;
		[SerializeField]
		private Transform head;

		public IEnumerator CallRecenter()
		{
			// Waits one frame, so the headset's pose is current.
			yield return null;
			rig.position -= new Vector3(head.position.x, 0, head.position.z);
		}
	}
}
