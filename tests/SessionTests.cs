/*
 * Xunit tests drive a squat-exercise scene through the SceneTest base. Tests call Start or build
 * an Example.Host, then send scripted commands through Run (clicks, head poses, waits, keys,
 * settings) or step single frames with EngineLoop.Frame. They then check App counters,
 * Star.AllStars, objects found by name, UI text and the captured Out log.
 */
using System.Collections.Generic;
using System.Linq;
using solvira.squatvr;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SessionTests : SceneTest
	{
		/// <summary>
		/// Reads the star's current material colour. Near compares only RGB, within 0.05 per
		/// channel, so alpha is ignored.
		/// </summary>
		static Color StarColor(Star star) => star.GetComponent<Renderer>().material.color;
		static bool Near(Color a, Color b) => Mathf.Abs(a.r - b.r) < 0.05f && Mathf.Abs(a.g - b.g) < 0.05f && Mathf.Abs(a.b - b.b) < 0.05f;

		[Fact]
		public void SquatSessionSpawnsScoresAndCountsSquats()
		{
			Start();
			Run("click Start", "head 0 1.7 0");
			// Where(seen.Add) passes a star only the first time it appears, so spawns keeps each
			// star's first-frame position in spawn order.
			var seen = new HashSet<Star>();
			var spawns = new List<Vector3>();
			// Each flag is ORed across frames, so a colour seen in any one frame counts even if it
			// changes later.
			bool starWon = false, starFailed = false, targetWon = false, targetFailed = false;
			var targetMaterial = Find("Target").GetComponent<Renderer>().material;
			// The test steps frame by frame so that it can watch the short-lived colour changes.
			for (int i = 0; i < 1500; i++)
			{
				EngineLoop.Frame();
				foreach (var star in Star.AllStars.Where(seen.Add))
					spawns.Add(star.transform.position);
				starWon |= Star.AllStars.Any(s => Near(StarColor(s), new Color(0, 1, 0)));
				starFailed |= Star.AllStars.Any(s => Near(StarColor(s), new Color(1, 0, 0)));
				targetWon |= Near(targetMaterial.color, new Color(0, 0.7f, 0));
				targetFailed |= Near(targetMaterial.color, new Color(0.7f, 0, 0));
			}

			// Five top stars at 1.7, then five bottom ones at 1.7 - 0.25, at the spawn distance.
			Assert.All(spawns.Take(5), p => Assert.Equal(1.7f, p.y, 3));
			Assert.All(spawns.Skip(5).Take(5), p => Assert.Equal(1.45f, p.y, 3));
			// 150 * (12/11 * 0.1 / 20) + 6 evaluates to about 6.818, compared within 0.01.
			Assert.All(spawns, p => Assert.Equal(150 * (12.0 / 11 * 0.1 / 20) + 6, p.z, 0.01));
			Assert.Equal(3.5f, Find("Target").transform.position.z);
			Assert.Equal(1.7f, Find("Target").transform.position.y, 3);

			Assert.True(App.Score > 0 && App.Failed > 0);
			Assert.True(starWon && starFailed && targetWon && targetFailed);
			// Each scored star must write exactly one soundWin line to the output.
			Assert.Equal(App.Score, Count(Out.ToString(), "[sound] soundWin volume"));
			// The head stays at 1.7 throughout, and the asserts require exactly one squat, counted
			// but not successful.
			Assert.Equal(1, App.TotalSquats);
			Assert.Equal(0, App.SuccessfulSquats);
		}

		[Fact]
		public void StarsComeWhenTheTargetHasNoRenderer()
		{
			Host = new Example.Host(new string[0]);
			// The Target loses its Renderer before the session starts, and stars must still spawn.
			Object.DestroyImmediate(Find("Target").GetComponent<Renderer>());
			Run("click StartExercise", "wait 0.1", "click Start", "wait 1");
			Assert.NotEmpty(Star.AllStars);
		}

		[Fact]
		public void SquatsAreNumberedAndSucceedOnlyWhenEveryStarIsMet()
		{
			Start();
			Run("set uiAdvanced true", "wait 0.04", "set uiTimeHoldUp 0.5", "set uiTimeHoldDown 0.5", "set uiTimeTransition 0.5",
				"set uiAmplitude 0.04", "head 0 1.72 0", "click Start");
			var seen = new HashSet<Star>();
			var stars = new List<Star>();
			for (int i = 0; i < 1000; i++)
			{
				EngineLoop.Frame();
				stars.AddRange(Star.AllStars.Where(seen.Add));
			}

			// A positive amplitude: a squat is two bottom stars, then two top ones, the last of them last.
			for (int i = 0; i < 12; i++)
			{
				Assert.Equal(i / 4 + 1, stars[i].SquatNumber);
				Assert.Equal(i % 4 >= 2, stars[i].IsTopStar);
				Assert.Equal(i % 4 == 3, stars[i].IsLastStarOfSquat);
			}
			int succeeded = App.SuccessfulSquats;
			Assert.True(succeeded > 2);
			Assert.Equal(App.TotalSquats, succeeded);
			Assert.Equal(succeeded, Count(Out.ToString(), "[sound] soundWinSquat"));

			// With the head at 0, squats keep being counted but none may succeed.
			Run("head 0 0 0", "wait 10");
			Assert.Equal(succeeded, App.SuccessfulSquats);
			Assert.True(App.TotalSquats > succeeded + 2);
		}

		[Fact]
		public void SpaceAndTheButtonsPauseAndResume()
		{
			Start();
			Run("click Start", "wait 8", "key Space");
			Assert.True(App.IsPaused);
			Assert.False(Find("Stop").activeSelf);
			var positions = Star.AllStars.Select(s => s.transform.position).ToList();
			float duration = App.Duration;
			// While paused, holding an arrow must not move stars, advance Duration or shift the
			// head.
			Run("hold RightArrow 1");
			Assert.Equal(positions, Star.AllStars.Select(s => s.transform.position));
			Assert.Equal(duration, App.Duration);
			Assert.Equal(0, Find("Head").transform.position.x);

			Run("key Space", "wait 1");
			Assert.False(App.IsPaused);
			Assert.True(Find("Stop").activeSelf);
			// Only the first positions.Count stars are compared, because more may spawn after
			// resuming.
			Assert.NotEqual(positions, Star.AllStars.Select(s => s.transform.position).Take(positions.Count));
			Run("click Stop");
			Assert.True(App.IsPaused);
			Run("click Start");
			Assert.False(App.IsPaused);
		}

		[Fact]
		public void SessionEndsAtItsDuration()
		{
			Start();
			Run("set uiSessionDuration 10", "wait 0.04");
			Assert.True(Find("CountdownBlock").activeSelf);
			Assert.False(Find("DurationBlock").activeSelf);
			Assert.Equal("10", Text("uiCountdown"));
			// Waiting 9.9 s and then 0.2 s puts the check on both sides of the 10-second limit.
			Run("click Start", "wait 9.9");
			Assert.False(App.IsPaused);
			Assert.DoesNotContain("SESSION OVER", Out.ToString());
			Run("wait 0.2");
			Assert.True(App.IsPaused);
			Assert.Contains("SESSION OVER", Out.ToString());
		}

		[Fact]
		public void PlatformSessionQuitsAfterItsDelay()
		{
			string output = RunHost("--gpv3", "wait 0.3", "set uiSessionDuration 1", "click Start", "wait 2.5", "show uiDuration", "wait 1");
			Assert.Contains("SESSION OVER", output);
			// QUIT must be missing from all output before the show command, about 1.5 s after the
			// session ends, and must be the last thing printed after the final wait.
			Assert.DoesNotContain("QUIT", output.Substring(0, output.IndexOf("uiDuration")));
			Assert.EndsWith("QUIT", output.Trim());
		}

		[Fact]
		public void ResultsPanelShowsTheSession()
		{
			Start();
			Run("click Start", "wait 30");
			int score = App.Score, total = App.Score + App.Failed;
			// Three-digit padding, for example 7 won of 12 gives "007 / 012".
			Assert.Equal($"{score:000} / {total:000}", Text("uiScore"));
			Assert.Equal(score.ToString(), Text("uiScoreWin"));
			Assert.Equal(App.Failed.ToString(), Text("uiScoreFail"));
			Assert.Equal($"{score:000}", Text("uiWinStarsWorld"));
			Assert.Equal($"{total:000}", Text("uiTotalStarsWorld"));
			Assert.Equal("1", Text("uiSquatsTotal"));
			Assert.Equal("0", Text("uiSquatsSuccessful"));
			// The percentage is taken over stars, not squats: 7 of 12 gives "58".
			Assert.Equal((100f * score / total).ToString("0"), Text("uiSquatsPercent"));
			Assert.Equal("30", Text("uiDuration"));
			// The results block must sit 2 above the 1.7 head height.
			Assert.Equal(1.7f + 2, Find("uiBlockStarsWorld").transform.position.y, 3);
		}

		[Fact]
		public void ResetViewPutsTheHeadOverTheOrigin()
		{
			Host = new Example.Host(new string[0]);
			Run("head 0.5 1.7 0", "click StartExercise", "wait 0.1");
			// The rig moves -0.5 so that a head at x 0.5 ends up over the origin.
			Assert.Equal(-0.5f, Find("CameraRig").transform.position.x, 3);
			Assert.Equal(0, Find("Head").transform.position.x, 3);

			// At x 1 every star is missed, and after ResetSpace some must be won.
			Run("head 1 1.7 0", "click Start", "wait 14");
			Assert.Equal(0, App.Score);
			Assert.True(App.Failed > 0);
			Run("click ResetSpace", "wait 14");
			Assert.Equal(0, Find("Head").transform.position.x, 3);
			Assert.True(App.Score > 0);
		}

		[Fact]
		public void ArrowKeysMoveTheHeadWhileRunning()
		{
			Start();
			// UpArrow before Start leaves the head at 1.7, and after Start one second of
			// RightArrow must reach x 1.5.
			Run("hold UpArrow 1");
			Assert.Equal(1.7f, Find("Head").transform.position.y, 3);
			Run("click Start", "hold RightArrow 1");
			Assert.Equal(1.5f, Find("Head").transform.position.x, 3);
		}
	}
}
