using UnityEngine;
using UnityEngine.UI;

namespace solvira.squatvr
{
	/// <summary>
	/// Lets the panel turn the control on this object on and off.
	/// </summary>
	public class UIEnabler : MonoBehaviour
	{
		public bool Interactable
		{
			set { GetComponent<Selectable>().interactable = value; }
		}
	}
}
