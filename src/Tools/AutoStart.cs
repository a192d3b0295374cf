/*
 * Reads the process command line on every access. arg_gpv3 and arg_autoStart report flags,
 * arg_autoStartTimer turns the value after --autostart from milliseconds into seconds, and Awake
 * logs the raw arguments and all three results.
 */
using System.Linq;
using UnityEngine;

namespace Solvira.Tools
{
	public class AutoStart : MonoBehaviour
	{
		public static bool arg_gpv3 {
			get {
				return System.Environment.GetCommandLineArgs().ToList().Contains("--gpv3");
			}
		}

		public static bool arg_autoStart {
			get {
				return 
					System.Environment.GetCommandLineArgs().ToList().Contains("--autostart") &&
					arg_autoStartTimer > 0;
			}
		}

		/// <summary>
		/// For example, --autostart 2500 gives 2.5. No flag, a missing value or a non-integer value
		/// gives -1, and so does a value of 0 or below, so arg_autoStart is false in each of those
		/// cases.
		/// </summary>
		public static float arg_autoStartTimer {
			get {
				if(System.Environment.GetCommandLineArgs().ToList().Contains("--autostart")) {
					int index = System.Environment.GetCommandLineArgs().ToList().IndexOf("--autostart");
					if(index >= 0 && index + 1 < System.Environment.GetCommandLineArgs().Length) {
						if(int.TryParse(System.Environment.GetCommandLineArgs()[index + 1], out int timer)) {
							return timer / 1000.0f;
						}
					}
				}
				return -1;
			}
		}

		void Awake()
		{
			Debug.Log("[AutoStart] args : " + string.Join(", ", System.Environment.GetCommandLineArgs()));

			Debug.Log("[AutoStart] GPV3 : " + arg_gpv3);
			Debug.Log("[AutoStart] autoStartExercice : " + arg_autoStart);
			Debug.Log("[AutoStart] autoStartTimer : " + arg_autoStartTimer);
		}
	}
}
