using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace solvira.squatvr
{
	/// <summary>
	/// Loads the parameters that the launching platform leaves beside the data folder
	/// (gp_input.json). With gp.lock there but no input, the panel keeps waiting.
	/// </summary>
	public class CommunicationManagerHandler : MonoBehaviour
	{
		public static bool InputLoaded = false;
		public static CommunicationManager CommunicationManagerInstance = new CommunicationManager();

		void Start()
		{
			string folder = Application.dataPath + "/../";
			string input = folder + "gp_input.json";
			if (File.Exists(input))
			{
				CommunicationManagerInstance.InputSettings.Settings.SessionParametersManager.ParameterManager.Parameters =
					JsonConvert.DeserializeObject<Dictionary<string, Parameter>>(File.ReadAllText(input));
				Debug.Log("INPUT LOADED FROM " + input);
				InputLoaded = true;
			}
			else if (File.Exists(folder + "gp.lock"))
			{
				Debug.LogError("NO INPUT BESIDE " + folder + "gp.lock");
			}
		}
	}
}
