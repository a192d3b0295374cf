using System.Collections.Generic;

namespace solvira.squatvr
{
	/// <summary>
	/// The session input handed over by the launching platform, down to its parameters.
	/// </summary>
	public class CommunicationManager
	{
		public InputSettings InputSettings = new InputSettings();
	}

	public class InputSettings
	{
		public Settings Settings = new Settings();
	}

	public class Settings
	{
		public SessionParametersManager SessionParametersManager = new SessionParametersManager();
	}

	public class SessionParametersManager
	{
		public ParameterManager ParameterManager = new ParameterManager();
	}

	public class ParameterManager
	{
		public Dictionary<string, Parameter> Parameters = new Dictionary<string, Parameter>();
	}

	/// <summary>
	/// Name maps a language to the parameter's name in it. Content is text, a number, a boolean
	/// or an object (a JObject) such as a SliderInfo or a DropdownInfo.
	/// </summary>
	public class Parameter
	{
		public Dictionary<string, string> Name = new Dictionary<string, string>();
		public object Content;
	}
}
