/*
 * Checks how the exercise starts. In-process, it sets the working directory to hold the platform's
 * gp.lock and gp_input.json, or not, and asserts the mapped legacy parameters and the panel's
 * waiting. Through the built host run as a separate process, it asserts the parsing and logging of
 * --gpv3 and --autostart and the timing of the menu's autostart and countdown.
 */
using System.IO;
using solvira.squatvr;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class LaunchTests : SceneTest
	{
		/// <summary>Loads the exercise in the directory and runs frames until the old parameters are mapped.</summary>
		void LoadIn(string directory)
		{
			// The directory is changed before the host is built, so the lock and input files
			// written there are the ones the scene finds.
			Directory.SetCurrentDirectory(directory);
			Host = new Example.Host(new string[0]);
			Run("click StartExercise");
			// At most five frames: a run that never converts falls through, and the test's own
			// assertions fail.
			for (int i = 0; i < 5 && !LegacyManager.Converted; i++)
				EngineLoop.Frame();
		}

		static string Platform()
		{
			var directory = new DirectoryInfo(System.AppContext.BaseDirectory);
			// Walks up from the test binary's folder; with no stubs/gp above it, Parent becomes
			// null at the root and the next check throws.
			while (!Directory.Exists(Path.Combine(directory.FullName, "stubs", "gp")))
				directory = directory.Parent;
			return Path.Combine(directory.FullName, "stubs", "gp");
		}

		static string PlatformWith(string input)
		{
			string directory = Directory.CreateTempSubdirectory().FullName;
			File.WriteAllText(Path.Combine(directory, "gp.lock"), "");
			// A null input writes the lock alone, the case where the panel waits for input that
			// never comes.
			if (input != null)
				File.WriteAllText(Path.Combine(directory, "gp_input.json"), input);
			return directory;
		}

		[Fact]
		public void PlatformParametersAreMappedOnce()
		{
			LoadIn(Platform());
			Assert.True(LegacyManager.Converted);
			// The amplitude is expected as 1.3 minus 1.7, that is -0.4; the comparison rounds both
			// values to four decimals.
			Assert.Equal(1.3f - 1.7f, V.SquatAmplitude, 4);
			Assert.Equal((4, 2), (V.NbrStarsTop, V.NbrStarsBottom));
			Assert.Equal(3.5f * 1.15f / 4.5f, V.SquatSpeed, 4);
			Assert.Equal(1.2f, V.TargetSize, 4);
			Assert.True(V.AdvancedParameters);
			Assert.Equal(Variables.DifficultySquat.Hard, V.Difficulty);
			// Exactly one speed line shows the mapping ran once; a second later the import line
			// still counts once, so later frames do not import again.
			Assert.Equal(1, Count(Out.ToString(), "SPEED AT START : 1.0"));
			Run("wait 1");
			Assert.Equal(1, Count(Out.ToString(), "* IMPORTING LEGACY Hauteur en squat"));
		}

		[Fact]
		public void StandingSequencesGoToTheBottomWhenTheSquatIsAbove()
		{
			// The squat height comes as a string with a decimal comma; the sequence counts come as
			// plain numbers.
			LoadIn(PlatformWith(@"{ ""1"": { ""Name"": { ""French"": ""Hauteur en squat"" }, ""Content"": ""2,00"" },
				""2"": { ""Name"": { ""French"": ""Séquences debout"" }, ""Content"": 4 },
				""3"": { ""Name"": { ""French"": ""Séquences en squat"" }, ""Content"": 2 } }"));
			// A squat height of 2.00 minus the default 1.70 gives +0.3, so the counts swap: 4
			// standing and 2 squat sequences become 2 top and 4 bottom stars.
			Assert.Equal(0.3f, V.SquatAmplitude, 4);
			Assert.Equal((2, 4), (V.NbrStarsTop, V.NbrStarsBottom));
		}

		[Fact]
		public void SightSizeNeedsTheSquatHeightBeforeIt()
		{
			LoadIn(PlatformWith(@"{ ""1"": { ""Name"": { ""French"": ""Taille du viseur"" }, ""Content"": { ""DefaultValue"": 0.15 } } }"));
			Assert.True(LegacyManager.Converted);
			// With no squat height read before it, the sight size is not applied and the target
			// keeps its size of 1, though conversion still counts as done.
			Assert.Equal(1f, V.TargetSize);
		}

		[Fact]
		public void PanelWaitsWhenTheLockHasNoInput()
		{
			LoadIn(PlatformWith(null));
			Run("wait 1");
			Assert.Contains("NO INPUT BESIDE", Out.ToString());
			Assert.False(CommunicationManagerHandler.InputLoaded);
			// A lock with no input leaves the panel unfilled, so even the height label stays
			// empty.
			Assert.Equal("", Text("uiHeightVal"));
		}

		[Fact]
		public void PanelStartsAtOnceWithoutTheLock()
		{
			LoadIn(Directory.CreateTempSubdirectory().FullName);
			Assert.Contains("NO GP IN", Out.ToString());
			// Without a lock the panel fills at once with the default height.
			Assert.Equal("1.70 m", Text("uiHeightVal"));
		}

		[Fact]
		public void CommandLineIsParsedAndLogged()
		{
			string output = RunHost("--gpv3 --autostart 1500", "wait 0.02");
			Assert.Contains("[AutoStart] GPV3 : True", output);
			Assert.Contains("[AutoStart] autoStartExercice : True", output);
			// The 1500 ms given are logged as a 1.5 s timer.
			Assert.Contains("[AutoStart] autoStartTimer : 1.5", output);
		}

		[Theory]
		[InlineData("--autostart 0", "0")]
		[InlineData("--autostart", "-1")]
		[InlineData("--autostart soon", "-1")]
		public void AutostartIsOffWithoutAPositiveNumber(string args, string timer)
		{
			string output = RunHost("--gpv3 " + args, "wait 0.02");
			Assert.Contains("[AutoStart] autoStartExercice : False", output);
			// Zero turns autostart off but keeps 0 as the timer; a missing or non-numeric value
			// gives -1.
			Assert.Contains("[AutoStart] autoStartTimer : " + timer, output);
		}

		[Fact]
		public void MenuStartsItselfForThePlatform()
		{
			string output = RunHost("--gpv3", "wait 0.04", "show BlackScreen", "wait 0.3", "show Exercise");
			Assert.Contains("BlackScreen active=True", output);
			Assert.Contains("[AutoStart/Menu] Autostart triggered after 0.1s", output);
			Assert.Contains("Exercise active=True", output);

			output = RunHost("--gpv3", "wait 0.04", "click StartExercise", "wait 0.3");
			// Clicking StartExercise within the first 0.1 s keeps the menu's autostart from
			// firing.
			Assert.DoesNotContain("Autostart triggered", output);
		}

		[Fact]
		public void BlackScreenAndWaitScreenHideWithoutTheFlags()
		{
			Host = new Example.Host(new string[0]);
			Run("wait 0.02");
			Assert.False(Find("BlackScreen").activeSelf);
			Run("click StartExercise", "wait 0.02");
			Assert.False(Find("WaitScreen").activeSelf);
			// Without --gpv3 neither screen stays up, and the exercise loads paused.
			Assert.True(App.IsPaused);
		}

		[Fact]
		public void ExerciseCountsDownThenStarts()
		{
			string output = RunHost("--gpv3 --autostart 1000", "wait 0.6", "show WaitScreen", "wait 2", "show WaitScreen", "show uiDuration");
			// About 0.6 s into a 1000 ms countdown, the wait screen's Clock is partly filled and
			// its Timer shows 0, a comma and one digit. The pattern needs both children on
			// consecutive indented lines.
			Assert.Matches(@"WaitScreen active=True[^\n]*\n  Clock [^\n]*fill=0\.[2-8]\d[^\n]*\n  Timer [^\n]*value=""<size=200>0</size><size=50>,\d</size>""", output);
			Assert.Contains("[AutoStart/Menu] Autostart triggered after 1s", output);
			Assert.Contains("WaitScreen active=False", output);
			// This fails only if uiDuration prints exactly this line: active, at the origin, at
			// unit scale, with value 0.
			Assert.DoesNotContain("uiDuration active=True pos=(0.00, 0.00, 0.00) scale=(1.00, 1.00, 1.00) value=\"0\"", output);

			// Clicking Start at 0.4 s ends the countdown early, so no autostart is logged and the
			// wait screen is already gone.
			output = RunHost("--gpv3 --autostart 1000", "wait 0.4", "click Start", "wait 1.2", "show WaitScreen");
			Assert.DoesNotContain("after 1s", output);
			Assert.Contains("WaitScreen active=False", output);
		}
	}
}
