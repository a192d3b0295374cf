using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Solvira.Tools
{
	/// <summary>
	/// Menu-scene variant. With "--gpv3" alone it shows a black screen and clicks the start button
	/// once `delay` seconds have passed and the button is active.
	/// </summary>
	public class AutoStartMenu : AutoStart
	{
		[Header("Set by the prefab")]
		public GameObject GameObject_blackScreen;

		[Header("To edit")]
		public Button Button_startExerciceScene;
		public Button[] Buttons_additionnalCalls;
		bool _started = false;
		bool _externallyStarted = false;

		// Wait X seconds before clicking ! 
		// To ensure layout is rebuilt, latest data is loaded, all delegates from scene listening to ExerciseLoadEvents.Event_ExerciseLoaded have triggered, etc.
		public float delay = 0.1f;

		System.Diagnostics.Stopwatch _stopwatch = new System.Diagnostics.Stopwatch();

		void Start()
		{
			// Check for the start flag
			if(arg_gpv3) {
				// Start timer
				_stopwatch.Start();

				// Set black screen.
				if(GameObject_blackScreen) {
					GameObject_blackScreen.SetActive(true);
				}

				// Cancel (tableau)
				if(Button_startExerciceScene) {
					// After a manual click, the automatic click is skipped.
					Button_startExerciceScene.onClick.AddListener(delegate { _externallyStarted = true; });
				}
			}
			// Close black screen
			else if(GameObject_blackScreen) {
				GameObject_blackScreen.SetActive(false);
			}
		}

		void Update()
		{
			// Check for the start flag
			if(!_started) {
				// Is active
				if(arg_gpv3) {
					// The stopwatch stops on the first frame past the delay whatever the outcome.
					// Elapsed stays at or above the delay, so later frames keep checking for the
					// button until it is active.
					if(_stopwatch.Elapsed.TotalSeconds >= delay) {
						// has user manually pressed start ?
						if(_externallyStarted) {
							// Debug 
							Debug.Log("[AutoStart/Menu] Autostart already triggered by user -> Skip");
						}
						// Check for the start button
						else if(Button_startExerciceScene) {
							// Check for active button
							if(Button_startExerciceScene.gameObject.activeInHierarchy) {
								// Log
								Debug.Log("[AutoStart/Menu] Autostart triggered after " + delay + "s");

								// Flag that auto start was successful
								_started = true;

								// Click start buttons
								Button_startExerciceScene.onClick.Invoke();
								foreach(Button b in Buttons_additionnalCalls) {
									if(b && b.gameObject.activeInHierarchy) {
										b.onClick.Invoke();
									}
								}
							}
							// Retry once in the next frame if it is not active yet
							else {
								// Debug 
								Debug.Log("[AutoStart/Menu] Waiting for the button's activation.");
							}
						}
						else {
							// Logged on every frame while the button is unset, because _started
							// never becomes true.
							Debug.LogError("[AutoStart/Menu] Invalid start button!");
						}

						// Stop timer in any case
						_stopwatch.Stop();
					}
				}
			}
		}
	}
}
