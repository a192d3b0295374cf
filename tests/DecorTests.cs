/*
 * Runs the decor scene for 3000 frames and checks three things: the PauseAI and TurtleAI animators
 * each show both values of their flag, the bird reaches Point1, Point2 and Point3 in that cyclic
 * order, and it never shows IsPaused while moving between points. It then sets the bird's private
 * planeRandomly field by reflection and waits up to 1000 frames for a frame where the bird moves
 * while paused.
 */
using System.Collections.Generic;
using System.Linq;
using solvira.squatvr;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class DecorTests : SceneTest
	{
		[Fact]
		public void AnimalsSwitchOnTheirTimersAndTheBirdFliesItsPoints()
		{
			Start();
			var bird = Find("FlyingAI");
			var points = new[] { "Point1", "Point2", "Point3" }.Select(p => Find(p).transform.position).ToArray();
			var states = new HashSet<string>();
			var visits = new List<int>();
			Vector3 last = bird.transform.position;
			for (int i = 0; i < 3000; i++)
			{
				EngineLoop.Frame();
				states.Add("pause " + Get<Animator>("PauseAI").GetBool("IsPaused"));
				states.Add("turtle " + Get<Animator>("TurtleAI").GetBool("IsSleeping"));
				// A bird within 1e-4 of none of the points gives -1, which counts as being in
				// flight.
				int at = System.Array.FindIndex(points, p => Vector3.Distance(p, bird.transform.position) < 1e-4f);
				if (at >= 0 && (visits.Count == 0 || visits[^1] != at))
					visits.Add(at);
				// Flying between points, the bird is not paused unless it glides.
				if (at < 0 && Vector3.Distance(last, bird.transform.position) > 1e-6f)
					Assert.False(bird.GetComponent<Animator>().GetBool("IsPaused"));
				last = bird.transform.position;
			}
			Assert.Equal(4, states.Count);
			Assert.True(visits.Count >= 4);
			// Entry i must equal i mod 3, so visits 0, 1, 2, 0 pass, while starting at Point2 or
			// skipping a point fails.
			Assert.All(visits.Select((p, i) => (p, i)), v => Assert.Equal(v.i % 3, v.p));

			typeof(FlyingAI).GetField("planeRandomly", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(bird.GetComponent<FlyingAI>(), true);
			bool glided = false;
			for (int i = 0; i < 1000 && !glided; i++)
			{
				EngineLoop.Frame();
				glided = Vector3.Distance(last, bird.transform.position) > 1e-6f && bird.GetComponent<Animator>().GetBool("IsPaused");
				last = bird.transform.position;
			}
			Assert.True(glided);
		}
	}
}
