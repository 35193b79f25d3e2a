// Part of the phone stand-in: the phone's one main thread. Every async continuation of the app is
// posted here and run in order; a step has settled when nothing is queued, no HTTP request is under
// way and the queue has stayed empty for a moment.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Lordalor.Device
{
	public class MainThread : SynchronizationContext, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
	{
		static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(100);
		static readonly TimeSpan Longest = TimeSpan.FromSeconds(30);
		static readonly TimeSpan AfterAnswer = TimeSpan.FromMilliseconds(500);
		readonly Stopwatch _sinceAnswer = Stopwatch.StartNew();
		readonly BlockingCollection<(SendOrPostCallback callback, object state)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
		readonly IDisposable _subscription;
		int _requestsUnderWay;

		public MainThread()
		{
			ThreadId = Environment.CurrentManagedThreadId;
			_subscription = DiagnosticListener.AllListeners.Subscribe(this);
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
				else if (waitingForUser() || (Volatile.Read(ref _requestsUnderWay) == 0 && _sinceAnswer.Elapsed > AfterAnswer))
					return;
			}
		}

		public void Stop() => _subscription.Dispose();

		void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
		{
			if (listener.Name == "HttpHandlerDiagnosticListener")
				listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
		}

		void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> value)
		{
			if (value.Key == "System.Net.Http.HttpRequestOut.Start")
				Interlocked.Increment(ref _requestsUnderWay);
			else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
			{
				_sinceAnswer.Restart();
				Interlocked.Decrement(ref _requestsUnderWay);
			}
		}

		void IObserver<DiagnosticListener>.OnCompleted()
		{
		}

		void IObserver<DiagnosticListener>.OnError(Exception error)
		{
		}

		void IObserver<KeyValuePair<string, object>>.OnCompleted()
		{
		}

		void IObserver<KeyValuePair<string, object>>.OnError(Exception error)
		{
		}
	}
}
