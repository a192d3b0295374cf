using System.Collections;
using Solvira.Tools;
using UnityEngine;

namespace solvira.squatvr
{
	/// <summary>
	/// Quits the exercise after a delay when the platform started it (--gpv3).
	/// </summary>
	public class QuitManager : MonoBehaviour
	{
		public static QuitManager Instance;

		[SerializeField]
		private float delay = 3;

		void Awake()
		{
			Instance = this;
		}

		public void Quit()
		{
			if (AutoStart.arg_gpv3)
			{
				StartCoroutine(QuitAfterDelay());
			}
		}

		IEnumerator QuitAfterDelay()
		{
			yield return new WaitForSeconds(delay);
			Debug.Log("QUIT");
			Application.Quit();
		}
	}
}
