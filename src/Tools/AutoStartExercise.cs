using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Solvira.Tools
{
	/// <summary>
	/// Countdown before the exercise starts. It runs only with both "--gpv3" and a positive
	/// "--autostart" value, then clicks the start buttons once when time runs out.
	/// </summary>
	public class AutoStartExercise : AutoStart
	{
		[Header("Set by the prefab")]
		public GameObject GameObject_waitScreen;
		public Image Image_waitScreenTimerClock;
		public Text Text_waitScreenTimerText;

		[Header("To edit")]
		public Button Button_startExerciceScene;
		public Button[] Buttons_additionnalCalls;
		bool _started = false;
		bool _externallyStarted = false;

		System.Diagnostics.Stopwatch _stopwatch = new System.Diagnostics.Stopwatch();

		void Start()
		{
			// Check for the start flag
			if(arg_gpv3 && arg_autoStart) {
				_stopwatch.Start();

				// Wait screen
				if(GameObject_waitScreen) {
					GameObject_waitScreen.SetActive(true);
				}

				// Cancel (tableau)
				if(Button_startExerciceScene) {
					// A manual click sets _externallyStarted, which ends the countdown in Update
					// and hides the wait screen.
					Button_startExerciceScene.onClick.AddListener(delegate { _externallyStarted = true; });
				}
			}
			// Close wait screen
			else if(GameObject_waitScreen) {
				GameObject_waitScreen.SetActive(false);
			}
		}

		void Update()
		{
			// Check for the start flag and whether it is active
			if(!_started && !_externallyStarted && arg_gpv3 && arg_autoStart) {
				// Set time if there is an argument. Otherwise leave it as is
				// Default to 10seconds in case the timer is null or -1
				float timer = (arg_autoStartTimer >= 0) ? arg_autoStartTimer : 10f;

				// Update timer
				float timePassed = (float)_stopwatch.Elapsed.TotalSeconds;

				// Close wait screen
				if(GameObject_waitScreen) {
					GameObject_waitScreen.SetActive(timePassed < timer);
				}

				// Update wait screen text and clock fill
				float leftoverTimer = timer - timePassed;
				// With 3.47 s left this shows "3,4". Clamping to 0 keeps the frame past the
				// timeout from showing negative digits.
				int leftoverSeconds = Mathf.Max(Mathf.FloorToInt(leftoverTimer), 0);
				int leftoverDeciseconds = Mathf.Max(Mathf.FloorToInt((leftoverTimer - leftoverSeconds) * 10), 0);

				if(Text_waitScreenTimerText) {
					Text_waitScreenTimerText.text = $"<size=200>{leftoverSeconds}</size><size=50>,{leftoverDeciseconds}</size>";
				}

				if(Image_waitScreenTimerClock) {
					Image_waitScreenTimerClock.fillClockwise = true;
					// The clock fills from 0 to 1 as time passes. A zero timer shows a full clock
					// rather than dividing by zero.
					Image_waitScreenTimerClock.fillAmount = (timer > 0) ? timePassed / timer : 1;
				}

				// Check for timeout
				if(timePassed >= timer) {
					// Log
					Debug.Log("[AutoStart/Menu] Autostart triggered after " + timer + "s");

					// Flag that auto start was successful
					_started = true;

					// Click start buttons
					if(Button_startExerciceScene) {
						Button_startExerciceScene.onClick.Invoke();
					}
					// Do not know when these buttons become enabled, but most of the time not initially.
					foreach(Button b in Buttons_additionnalCalls) {
						// Additional buttons that are inactive at the timeout are skipped for
						// good, because _started blocks every later frame.
						if(b && b.gameObject.activeInHierarchy) {
							b.onClick.Invoke();
						}
					}

					return;
				}
			}
			// Close
			else if(GameObject_waitScreen) {
				GameObject_waitScreen.SetActive(false);
			}
		}
	}
}
