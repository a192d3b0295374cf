/*
 * Drives the settings panel through host commands and checks the Variables values and labels that
 * result. It covers height in metres or feet and inches, amplitude, times, difficulty presets,
 * advanced mode, target size, speed, star blocks and session duration. Refused checks that a
 * command logs one error, which is how locked controls are tested.
 */
using System;
using solvira.squatvr;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class PanelTests : SceneTest
	{
		[Fact]
		public void HeightIsTypedClampedRevertedAndCalibrated()
		{
			Start();
			Run("set uiHeight 1.80", "wait 0.04");
			Assert.Equal(1.8f, V.UserHeight);
			Assert.Equal("1.80 m", Text("uiHeightVal"));
			Run("set uiHeight 3.0", "wait 0.04");
			// 3.0 is above the 2.5 m cap, so the field is rewritten to the clamped value;
			// unreadable text such as abc leaves both field and value as they were.
			Assert.Equal(2.5f, V.UserHeight);
			Assert.Equal("2.50", Field("uiHeight"));
			Run("set uiHeight abc");
			Assert.Equal("2.50", Field("uiHeight"));
			Assert.Equal(2.5f, V.UserHeight);
			// A decimal comma is read as a point.
			Run("set uiHeight 1,75", "wait 0.04");
			Assert.Equal(1.75f, V.UserHeight);
			// Calibrate takes the head's height, here 1.62, as the user's height.
			Run("head 0 1.62 0", "click Calibrate");
			Assert.Equal(1.62f, V.UserHeight, 3);
		}

		[Fact]
		public void ImperialHeightGoesThroughFeetAndInches()
		{
			Start("--units", "Imperial");
			Assert.False(Find("uiHeightBlock").activeSelf);
			Assert.True(Find("uiHeightBlockImperial").activeSelf);
			// The default 1.70 m is 66.93 inches, shown as 5 feet and 6.9 inches.
			Assert.Equal("5", Field("uiHeightValFeet"));
			Assert.Equal("6.9", Field("uiHeightValInches"));
			Run("set uiHeightValFeet 6", "set uiHeightValInches 0", "wait 0.04");
			// 6 ft 0 in is 72 in × 0.0254 = 1.8288 m, labelled as 1.83 m.
			Assert.Equal(1.8288f, V.UserHeight, 3);
			Assert.Equal("1.83 m", Text("uiHeightVal"));
			Assert.Equal("-0.82'", Text("uiAmplitudeVal"));
			Assert.EndsWith(" ft/s", Text("uiSpeedVal"));
			// The metric Calibrate button is refused in imperial mode.
			Refused("click Calibrate");
			Run("head 0 1.62 0", "click CalibrateImperial", "wait 0.04");
			Assert.Equal("5", Field("uiHeightValFeet"));
			// 1.62 m is 63.78 in, so 5 ft 3.8 in.
			Assert.Equal("3.8", Field("uiHeightValInches"));
			Assert.Equal(1.62f, V.UserHeight, 2);
		}

		/// <summary>
		/// 9 ft is capped to 8 ft 2.4 in, that is 98.4 in or 2.4994 m, just under 2.5 m; 8 ft 3 in
		/// is capped the same way. Negative feet or inches become 0, so -2 ft 7 in is 0.1778 m. The
		/// typed 8,5 stays in the field as typed and reads as 8.5 in.
		/// </summary>
		[Theory]
		[InlineData("9", "0", "8", "2.4", 2.4994)]
		[InlineData("8", "3", "8", "2.4", 2.4994)]
		[InlineData("-2", "7", "0", "7", 0.1778)]
		[InlineData("5", "-1", "5", "0.0", 1.524)]
		[InlineData("5", "8,5", "5", "8,5", 1.7399)]
		public void ImperialHeightIsCappedAndNegativesGoToZero(string feet, string inches, string shownFeet, string shownInches, double metres)
		{
			Start("--units", "Imperial");
			Run($"set uiHeightValFeet {feet}", $"set uiHeightValInches {inches}", "wait 0.04");
			Assert.Equal(shownFeet, Field("uiHeightValFeet"));
			Assert.Equal(shownInches, Field("uiHeightValInches"));
			Assert.Equal(metres, V.UserHeight, 3);
		}

		[Fact]
		public void AmplitudeIsSetCalibratedSteppedAndCrossesZero()
		{
			Start();
			Run("set uiAdvanced true", "wait 0.04", "set uiAmplitude -0.3", "wait 0.04");
			Assert.Equal("-0.30 m", Text("uiAmplitudeVal"));
			// Calibrating the amplitude with the head at 1.3 gives 1.3 minus the default height of
			// 1.7, that is -0.4.
			Run("head 0 1.3 0", "click CalibrateAmplitude");
			Assert.Equal(-0.4f, V.SquatAmplitude, 3);
			// Each arrow step moves the amplitude by 0.04: up to -0.36, then two steps down to
			// -0.44.
			Run("key UpArrow");
			Assert.Equal(-0.36f, V.SquatAmplitude, 3);
			Run("key DownArrow", "key DownArrow");
			Assert.Equal(-0.44f, V.SquatAmplitude, 3);

			Run("set uiTimeHoldUp 2", "wait 0.04");
			// A 2 s top hold gives 3 top and 5 bottom stars. Moving the amplitude above zero swaps
			// them to 5 and 3 and restarts the series from the bottom step.
			Assert.Equal((3, 5), (V.NbrStarsTop, V.NbrStarsBottom));
			Run("set uiAmplitude 0.1");
			Assert.Equal((5, 3), (V.NbrStarsTop, V.NbrStarsBottom));
			Assert.Equal(AppManager.SquatStep.StepBottom, App.Step);
			Assert.Contains("RESTART SERIE", Out.ToString());
		}

		[Fact]
		public void TimesFollowFieldsSlidersAndArrows()
		{
			Start();
			// Times are locked until advanced mode is on, and the left arrow then leaves them at
			// 4, 4 and 3.
			Refused("set uiTimeHoldUp 45");
			Run("key LeftArrow");
			Assert.Equal((4f, 4f, 3f), (V.TimeHoldUp, V.TimeHoldDown, V.TimeTransition));
			// 45 is capped at 30 and 0.01 is raised to 0.1; the slider follows the capped value.
			Run("set uiAdvanced true", "wait 1.5", "set uiTimeHoldUp 45");
			Assert.Equal(30, V.TimeHoldUp);
			Assert.Equal(30, Get<Slider>("uiTimeHoldUpSlider").value);
			Run("set uiTimeHoldDown 0.01");
			Assert.Equal(0.1f, V.TimeHoldDown);
			Run("set uiTimeTransition 1,5");
			Assert.Equal(1.5f, V.TimeTransition);
			// A slider is not echoed into its field within 0.1 s of an edit.
			Run("set uiTimeHoldUpSlider 3");
			Assert.Equal("45", Field("uiTimeHoldUp"));
			// After the 0.2 s pauses, each slider is written back to its field with two decimals.
			Run("wait 0.2", "set uiTimeHoldUpSlider 3", "wait 0.2", "set uiTimeHoldDownSlider 2", "wait 0.2", "set uiTimeTransitionSlider 5");
			Assert.Equal(("3.00", "2.00", "5.00"), (Field("uiTimeHoldUp"), Field("uiTimeHoldDown"), Field("uiTimeTransition")));
			Assert.Equal((3f, 2f, 5f), (V.TimeHoldUp, V.TimeHoldDown, V.TimeTransition));
			Run("key LeftArrow");
			// LeftArrow raises the holds by 0.25 and the transition by 0.5; the later RightArrow
			// takes them back.
			Assert.Equal((3.25f, 2.25f, 5.5f), (V.TimeHoldUp, V.TimeHoldDown, V.TimeTransition));
			Run("wait 0.02");
			Assert.Equal((4, 3), (V.NbrStarsTop, V.NbrStarsBottom));
			Assert.Equal(12f / 11 * 0.1f, V.SquatSpeed, 4);
			// The interval is the top hold spread over the gaps between the 4 top stars: 3.25 / 3.
			Assert.Equal(3.25f / 3, App.TimeBetweenStars, 4);
			Run("key RightArrow");
			Assert.Equal((3f, 2f, 5f), (V.TimeHoldUp, V.TimeHoldDown, V.TimeTransition));
		}

		/// <summary>
		/// Times of 0.5, 2.5 and 1 give 2 top and 3 bottom stars, speed 0.3 and interval 0.5, one
		/// gap between two stars. All times at 0.1 give one star each and an interval equal to the
		/// 0.1 hold.
		/// </summary>
		[Theory]
		[InlineData(0.5f, 2.5f, 1f, 2, 3, 0.3f, 0.5f)]
		[InlineData(0.1f, 0.1f, 0.1f, 1, 1, 1.2f, 0.1f)]
		public void StarCountsSpeedAndIntervalDeriveFromTheTimes(float up, float down, float transition, int top, int bottom, float speed, float interval)
		{
			Start();
			(V.TimeHoldUp, V.TimeHoldDown, V.TimeTransition) = (up, down, transition);
			// One frame lets the counts, speed and interval be derived again from the times set
			// directly.
			EngineLoop.Frame();
			Assert.Equal((top, bottom), (V.NbrStarsTop, V.NbrStarsBottom));
			Assert.Equal(speed, V.SquatSpeed, 4);
			Assert.Equal(interval, App.TimeBetweenStars, 4);
		}

		[Fact]
		public void DifficultyAppliesItsPresetAndAdvancedModeUnlocksControls()
		{
			Start();
			Run("wait 1", "set uiDifficulty 4");
			// These are difficulty 4's preset values; the size slider shows the 0.8 target as 80.
			Assert.Equal((-0.4f, 0.8f, 1f, 2f, 1f), (V.SquatAmplitude, V.TargetSize, V.TimeHoldUp, V.TimeHoldDown, V.TimeTransition));
			Assert.Equal(80, Get<Slider>("uiSizeTarget").value, 3);

			Refused("set uiAmplitude 0.1");
			Assert.Equal(-0.4f, V.SquatAmplitude);
			Run("set uiAdvanced true", "wait 0.04", "set uiAmplitude -0.1", "set uiTimeHoldUp 6");
			Assert.Equal((-0.1f, 6f), (V.SquatAmplitude, V.TimeHoldUp));
			// Leaving advanced mode puts the preset values back over the custom ones and locks the
			// controls again.
			Run("set uiAdvanced false", "wait 0.04");
			Assert.Equal((-0.4f, 1f), (V.SquatAmplitude, V.TimeHoldUp));
			Assert.False(Get<Slider>("uiAmplitude").interactable);
			Assert.False(Get<InputField>("uiTimeHoldUp").interactable);
		}

		[Fact]
		public void EveryDifficultyHasItsPreset()
		{
			foreach (Variables.DifficultySquat difficulty in Enum.GetValues(typeof(Variables.DifficultySquat)))
			{
				var variables = new Variables { Difficulty = difficulty };
				variables.ApplyAdvancedParameters();
				// The preset table needs an entry for every enum value, or this lookup throws.
				var preset = Variables.DifficultyPresets[difficulty];
				Assert.Equal((preset.SquatAmplitude, preset.TargetSize, preset.TimeHoldUp, preset.TimeHoldDown, preset.TimeTransition),
					(variables.SquatAmplitude, variables.TargetSize, variables.TimeHoldUp, variables.TimeHoldDown, variables.TimeTransition));
			}
			var clamped = new Variables { UserHeight = -1 };
			// A negative height is clamped to 0 when assigned.
			Assert.Equal(0, clamped.UserHeight);
		}

		[Fact]
		public void TargetSizeSpeedAndStarBlocks()
		{
			Start();
			Run("set uiAdvanced true", "wait 0.04", "set uiSizeTarget 150", "wait 0.04");
			Assert.Equal(1.5f, V.TargetSize);
			Assert.Equal("150%", Text("uiSizeTargetVal"));
			// The target's scale is the size times 0.35.
			Assert.Equal(1.5f * 0.35f, Find("Target").transform.localScale.x, 4);
			Assert.Equal("0.5 m/s", Text("uiSpeedVal"));
			// The speed field is in hundredths: 60 gives 0.6.
			Run("set uiSpeed 60");
			Assert.Equal(0.6f, V.SquatSpeed, 4);

			Run("set uiNbrStarsTopBlock 3");
			Assert.Equal(3, V.NbrStarsTop);
			Assert.Equal("3", Text("uiNbrStarsTopBlockLabel"));
			// Stars up to the chosen count are yellow and the rest white. Hovering star 2 leaves
			// star 2 yellow, turns star 3 of the chosen 3 green and keeps star 4 white.
			Assert.Equal(Color.yellow, Get<Image>("uiNbrStarsTopBlockStar3").color);
			Assert.Equal(Color.white, Get<Image>("uiNbrStarsTopBlockStar4").color);
			Run("hover uiNbrStarsTopBlock 2");
			Assert.Equal(Color.yellow, Get<Image>("uiNbrStarsTopBlockStar2").color);
			Assert.Equal(Color.green, Get<Image>("uiNbrStarsTopBlockStar3").color);
			Assert.Equal(Color.white, Get<Image>("uiNbrStarsTopBlockStar4").color);

			Run("set uiNbrStarsBottomBlockLabel 7");
			// A count typed into the label takes effect on the next frame.
			EngineLoop.Frame();
			Assert.Equal(7, V.NbrStarsBottom);
			// The next fixed step puts back the count derived from the times.
			EngineLoop.Frame();
			Run("set uiNbrStarsBottomBlockLabel -1");
			EngineLoop.Frame();
			// -1 is raised to 0, and the label is rewritten to match.
			Assert.Equal((0, "0"), (V.NbrStarsBottom, Text("uiNbrStarsBottomBlockLabel")));
		}

		[Fact]
		public void SessionDurationFieldRejectsBadInput()
		{
			Start();
			Run("set uiSessionDuration 30", "wait 0.04");
			Assert.Equal(30, V.SessionDuration);
			Assert.Equal("30 s", Text("uiSessionDurationVal"));
			Run("set uiSessionDuration abc");
			Assert.Equal("30", Field("uiSessionDuration"));
			Assert.Equal(30, V.SessionDuration);
			Run("set uiSessionDuration -5", "wait 0.04");
			Assert.Equal("0", Field("uiSessionDuration"));
			// 0 means no time limit and is labelled Infinity; an empty entry also resets the field
			// and value to 0, with no wait needed.
			Assert.Equal("Infinity", Text("uiSessionDurationVal"));
			Run("set uiSessionDuration 30", "set uiSessionDuration");
			Assert.Equal("0", Field("uiSessionDuration"));
			Assert.Equal(0, V.SessionDuration);
		}
	}
}
