// The host's part for the tests: a fresh world per test.
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Base of every test: a fresh engine world, the [GameData] prefab every scene loads, no shared data.</summary>
public abstract class GameTest
{
	/// <summary>
	/// xUnit makes a new instance per test, so this reset runs before every test; the shared engine
	/// state is why tests run one at a time.
	/// </summary>
	protected GameTest()
	{
		Host.Reset();
		GalneTor.GameData.SharedData.Clear();
		// what a new process would hold before the launch scene sets the store ids
		UnlockManager.full_version = "full_version";
		UnlockManager.all_content = "all_content";
		UnlockManager.all_level = "all_level";
		UnlockManager.no_ads = "no_ads";
		UnlockManager.currentLv = 1;
		Make.Prefab<GalneTor.GameData>("[GameData]");
	}

	/// <summary>Steps the loop until the condition holds, failing after the given seconds.</summary>
	protected static void StepUntil(Func<bool> done, float seconds = 30f)
	{
		// A condition already true steps no frame, and time is counted in Host.FrameTime steps,
		// not wall clock.
		for (float t = 0; !done(); t += Host.FrameTime) {
			Assert.True(t < seconds, "timed out");
			Host.Frame();
		}
	}
}
