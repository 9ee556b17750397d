/*
 * Exercises ThreadedExecuter<int> through its Process, WhenFinished, Finally and Run chain. Each
 * test starts the work, leaves the using block right away, then blocks on an AutoResetEvent for up
 * to two seconds before asserting on values the callbacks set. The tests cover a returned result,
 * a throwing work item, the order of view calls, and running without a view.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Library;

using NUnit.Framework;

using Rhino.Mocks;

namespace Elsavex.Test.Test
{
	[TestFixture]
	public class TestThreadedExecuter
	{
		[Test]
		public void TestThreadedExecuterNormalBehavior()
		{
			var view = MockRepository.GenerateStub<IThreadedExecuterView>();
			int result = 0;
			bool didComplete = false;
			// The callbacks run after Run returns, so the test thread waits on this event before
			// it reads the shared locals.
			var waiter = new AutoResetEvent(false);

			// The executer is disposed right after Run, yet the later asserts expect the callbacks
			// to still arrive.
			using (ThreadedExecuter<int> executer = new ThreadedExecuter<int>(view))
			{
				executer.Process(
					() =>
					{
						// One second of work stays inside the two-second wait budget, so the
						// result comes in after the using block ends.
						Thread.Sleep(1000);
						return 42;
					})
					.WhenFinished(
						(workerResult) =>
						{
							result = workerResult;
							didComplete = true;
							waiter.Set();
						})
					.Run();
			}

			// Wait for the background worker to respond to post task.
			waiter.WaitOne(2000);

			Assert.AreEqual(42, result);
			Assert.IsTrue(didComplete);
		}

		[Test]
		public void TestThreadedExecuterDoesPostTaskOnException()
		{
			var view = MockRepository.GenerateStub<IThreadedExecuterView>();
			bool didComplete = false;
			var waiter = new AutoResetEvent(false);

			using (ThreadedExecuter<int> executer = new ThreadedExecuter<int>(view))
			{
				// The test passes only if Finally still runs when the work throws.
				executer.Process(() => { throw new Exception("Unexpected drama"); })
					.WhenFinished((workerResult) => { })
					.Finally(() =>
					{
						didComplete = true;
						waiter.Set();
					})
					.Run();
			}

			// Wait for the background worker to respond to post task.
			waiter.WaitOne(2000);

			Assert.IsTrue(didComplete);
		}

		[Test]
		public void TestThreadedExecuterTellsViewWaitReleaseAndErrors()
		{
			var view = new RecordingView();

			using (ThreadedExecuter<int> executer = new ThreadedExecuter<int>(view))
			{
				executer.Process(() => { throw new Exception("Work failed"); })
					.WhenFinished((workerResult) => { throw new Exception("Finished failed"); })
					.Finally(() => { throw new Exception("Finally failed"); })
					.Run();
			}

			// The view signals once it has been told all five things.
			view.Waiter.WaitOne(2000);

			// Wait is turned off first, then errors from the work and WhenFinished are reported,
			// then wait is turned back on, then Finally's error; so WhenFinished runs even though
			// the work threw.
			CollectionAssert.AreEqual(
				new[] { "SetWait(False)", "HandleException(Work failed)", "HandleException(Finished failed)", "SetWait(True)", "HandleException(Finally failed)" },
				view.Calls);
		}

		[Test]
		public void TestThreadedExecuterRunsWithoutView()
		{
			int result = 0;
			var waiter = new AutoResetEvent(false);

			using (ThreadedExecuter<int> executer = new ThreadedExecuter<int>())
			{
				executer.Process(() => 42)
					.WhenFinished(
						(workerResult) =>
						{
							result = workerResult;
							waiter.Set();
						})
					.Run();
			}

			// Wait for the background worker to respond to post task.
			waiter.WaitOne(2000);

			Assert.AreEqual(42, result);
		}

		private class RecordingView : IThreadedExecuterView
		{
			public readonly List<string> Calls = new List<string>();
			public readonly AutoResetEvent Waiter = new AutoResetEvent(false);

			public void SetWait(bool isEnabled)
			{
				Record("SetWait(" + isEnabled + ")");
			}

			public void HandleException(Exception ex)
			{
				Record("HandleException(" + ex.Message + ")");
			}

			private void Record(string call)
			{
				Calls.Add(call);
				// Five matches the five expected entries; later calls add to the list without
				// setting the event again.
				if (Calls.Count == 5)
					Waiter.Set();
			}
		}
	}
}
