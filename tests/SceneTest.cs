/*
 * Base for the in-process scene tests. The constructor resets the scene's listed statics and sends
 * the console to Out, and Dispose restores the console and working directory. Helpers send host
 * commands and read objects, labels and fields by name. Parallel tests are turned off for the
 * assembly because these statics, the console and the working directory are shared by the whole
 * process.
 */
using System;
using System.Diagnostics;
using System.IO;
using Example;
using I2.Loc;
using solvira.squatvr;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Runs the example host's scene in-process, frames unpaced, with the statics reset and the
	/// console captured.
	/// </summary>
	public abstract class SceneTest : IDisposable
	{
		protected readonly StringWriter Out = new StringWriter();
		/// <summary>
		/// These are saved at construction so Dispose can restore them after the redirect and any
		/// directory change.
		/// </summary>
		readonly TextWriter stdout = Console.Out, stderr = Console.Error;
		readonly string directory = Directory.GetCurrentDirectory();
		protected Host Host;

		protected SceneTest()
		{
			EngineLoop.Reset();
			EngineLoop.Paced = false;
			Variables.Instance = null;
			UIManager.ValueGPLoaded = false;
			LegacyManager.Converted = false;
			CommunicationManagerHandler.InputLoaded = false;
			// A new CommunicationManager ensures no input state carries over from an earlier test.
			CommunicationManagerHandler.CommunicationManagerInstance = new CommunicationManager();
			Star.AllStars.Clear();
			AppManager.Instance = null;
			QuitManager.Instance = null;
			LocalizationManager.CurrentUnits = "Metric";
			Console.SetOut(Out);
			Console.SetError(Out);
		}

		public void Dispose()
		{
			Console.SetOut(stdout);
			Console.SetError(stderr);
			Directory.SetCurrentDirectory(directory);
		}

		/// <summary>Builds the scene and loads the exercise.</summary>
		protected void Start(params string[] args)
		{
			Host = new Host(args);
			Run("click StartExercise", "wait 0.1");
		}

		protected void Run(params string[] commands)
		{
			foreach (var command in commands)
				Host.Execute(command);
		}

		protected void Refused(string command)
		{
			// This passes only if the command logs exactly one more occurrence of "error: " than
			// before.
			int errors = Count(Out.ToString(), "error: ");
			Host.Execute(command);
			Assert.Equal(errors + 1, Count(Out.ToString(), "error: "));
		}

		protected static GameObject Find(string name) => Host.Find(name);
		protected static T Get<T>(string name) => Host.Find(name).GetComponent<T>();
		protected static string Text(string name) => Get<Text>(name).text;
		protected static string Field(string name) => Get<InputField>(name).text;
		protected static Variables V => Variables.Instance;
		protected static AppManager App => AppManager.Instance;

		/// <summary>
		/// Split leaves one more piece than there are matches: "x error: y error: " splits into
		/// three pieces, counting 2.
		/// </summary>
		protected static int Count(string text, string part) => text.Split(part).Length - 1;

		/// <summary>Runs the built host as a user would, in an empty directory.</summary>
		protected static string RunHost(string args, params string[] commands)
		{
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll") + " " + args)
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = Directory.CreateTempSubdirectory().FullName,
			};
			using var process = Process.Start(start);
			// Both streams are read asynchronously before any input is written, so a full output
			// pipe cannot stall the child while commands are still being sent.
			var output = process.StandardOutput.ReadToEndAsync();
			var errors = process.StandardError.ReadToEndAsync();
			foreach (var command in commands)
				process.StandardInput.WriteLine(command);
			// Closing input marks the end of the commands.
			process.StandardInput.Close();
			Assert.True(process.WaitForExit(60000));
			// Standard output comes first and standard error after it, not interleaved.
			return output.Result + errors.Result;
		}
	}
}
