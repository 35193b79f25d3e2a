// Part of the phone stand-in: the phone's one main thread. Every async continuation of the app is
// posted here and run in order; a step has settled when nothing is queued and no HTTP request of
// the app is under way (counted from HttpClient's own events, which it writes as a request starts
// and once its answer has been read).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Threading;

namespace Lordalor.Device
{
	public class MainThread : SynchronizationContext
	{
		static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(100);
		static readonly TimeSpan Longest = TimeSpan.FromSeconds(30);
		readonly BlockingCollection<(SendOrPostCallback callback, object state)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
		readonly HttpRequests _requests = new HttpRequests();

		public MainThread()
		{
			ThreadId = Environment.CurrentManagedThreadId;
		}

		public int ThreadId { get; }

		/// <summary>What the app threw and did not catch; a phone would show its crash dialog.</summary>
		public event Action<Exception> Failed;

		public override void Post(SendOrPostCallback callback, object state) => _queue.Add((callback, state));

		public override void Send(SendOrPostCallback callback, object state)
		{
			if (Environment.CurrentManagedThreadId == ThreadId)
				callback(state);
			else
			{
				using var done = new ManualResetEventSlim();
				Post(s => { callback(s); done.Set(); }, state);
				done.Wait();
			}
		}

		/// <summary>Runs queued work until the app waits on nothing but the user.</summary>
		public void Settle(Func<bool> waitingForUser)
		{
			var watch = Stopwatch.StartNew();
			while (watch.Elapsed < Longest)
			{
				if (_queue.TryTake(out var work, Quiet))
				{
					try
					{
						work.callback(work.state);
					}
					catch (Exception e)
					{
						Failed?.Invoke(e);
					}
				}
				else if (waitingForUser() || _requests.UnderWay == 0)
					return;
			}
		}

		public void Stop() => _requests.Dispose();

		class HttpRequests : EventListener
		{
			int _underWay;

			public int UnderWay => Volatile.Read(ref _underWay);

			protected override void OnEventSourceCreated(EventSource source)
			{
				if (source.Name == "System.Net.Http")
					EnableEvents(source, EventLevel.Informational);
			}

			protected override void OnEventWritten(EventWrittenEventArgs e)
			{
				if (e.EventName == "RequestStart")
					Interlocked.Increment(ref _underWay);
				else if (e.EventName == "RequestStop")
					Interlocked.Decrement(ref _underWay);
			}
		}
	}
}
