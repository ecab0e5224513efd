/*
 * One test queues three goals on the shared GoalManager and records what each task coroutine does
 * in a log. It then pumps frames until OnFinished reports.
 */
using System.Collections;
using System.Collections.Generic;
using TalreRia;
using UnityEngine;
using Xunit;

/// <summary>The goal runner that sign-in stands on: goals in order, a goal's tasks side by side, a failed goal stops the rest.</summary>
public class GoalManagerTests
{
	[Fact]
	public void SignInGoals_RunInOrder_TasksSideBySide_AndAFailedGoalStopsTheRest()
	{
		GoalManager manager = GoalManager.instance;
		// The manager is a shared instance, so goals left by earlier runs are cleared first.
		manager.Clear();
		List<string> log = new List<string>();
		IEnumerator Slow(Task task) { log.Add("slow start"); yield return null; yield return null; log.Add("slow end"); task.Success(); }
		IEnumerator Quick(Task task) { log.Add("quick start"); yield return null; log.Add("quick end"); task.Success(); }
		IEnumerator Fails(Task task) { log.Add("fails"); yield return null; task.Failed(); }
		IEnumerator Later(Task task) { log.Add("later"); task.Success(); yield break; }
		manager.AddGoalWithTasks(Slow, Quick);
		manager.AddGoalWithTasks(Fails);
		manager.AddGoalWithTasks(Later);
		bool? finished = null;
		manager.OnFinished += ok => finished = ok;

		Assert.True(manager.Run());
		Assert.True(FramePump.RunUntil(() => finished.HasValue, 10f));

		Assert.False(finished.Value);
		// Slow starts before Quick, yet Quick yields once and ends before Slow, which yields
		// twice, so both tasks ran through the same frames.
		Assert.Equal(new[] { "slow start", "quick start", "quick end", "slow end", "fails" }, log);
		// Pumping on after the failure gives the third goal time to run, were it ever to start.
		FramePump.RunFor(0.1f);
		Assert.DoesNotContain("later", log);
	}
}
