/*
 * Debug mover. Held arrow keys set a -1, 0 or 1 direction per axis in Update, read only while
 * AppManager.Instance is not paused. FixedUpdate moves the object 0.03 units per physics step
 * along x and y.
 */
using UnityEngine;

namespace solvira.squatvr
{
	public class CameraControllerTest : MonoBehaviour
	{
		private const float speedTarget = 0.03f;

		private int dirX;
		private int dirY;

		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{
			if(AppManager.Instance.IsPaused)
				return;

			if(Input.GetKey(KeyCode.RightArrow))
			{
				dirX = 1;
			}
			else if(Input.GetKey(KeyCode.LeftArrow))
			{
				dirX = -1;
			}
			else
			{
				dirX = 0;
			}

			if(Input.GetKey(KeyCode.UpArrow))
			{
				dirY = 1;
			}
			else if(Input.GetKey(KeyCode.DownArrow))
			{
				dirY = -1;
			}
			else
			{
				dirY = 0;
			}
		}

		private void FixedUpdate()
		{
			transform.position += new Vector3(speedTarget * dirX, speedTarget * dirY, 0);
		}
	}
}
