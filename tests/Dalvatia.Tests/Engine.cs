using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Dalvatia.Tests
{
	/// <summary>The engine stand-in is one process-wide player: tests run one at a time, each from a fresh scene.</summary>
	public static class Engine
	{
		[ModuleInitializer]
		internal static void Init()
		{
			string data = Path.Combine(Path.GetTempPath(), "dalvatia-tests-" + Environment.ProcessId);
			Environment.SetEnvironmentVariable("DALVATIA_DATA_PATH", data);
		}

		/// <summary>Drops every object, timer and pending load of the previous test.</summary>
		public static void Fresh() => EngineLoop.Reset();

		public static void Frames(int count = 1)
		{
			for (int i = 0; i < count; i++)
				EngineLoop.Frame();
		}

		public static void Until(Func<bool> done, float seconds = 30f) => Xunit.Assert.True(EngineLoop.RunUntil(done, seconds), "timed out");

		/// <summary>Runs frames until done() holds, bounded in wall time: answers come from other threads and processes
		/// (HTTP, the relay), so a little wall-clock time passes between frames; each runs once a frame.</summary>
		public static void Wait(Func<bool> done, float seconds = 10f, Action each = null)
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			while (!done())
			{
				Xunit.Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
				EngineLoop.Frame();
				each?.Invoke();
				System.Threading.Thread.Sleep(2);
			}
		}
	}
}
