/*
 * Counts down from a set duration by the delta passed to each Update while running and not paused,
 * raising per-second listeners and a completion event. Restore sets both the duration and the
 * remaining time, and Reset rewinds the remaining time to that duration. Start, Stop, Pause and
 * Resume only flip the running and paused flags, so Update does all of the time keeping. After
 * Dispose every public method except Update throws InvalidOperationException, while Update returns
 * quietly. Equality is by reference and the hash comes from the id, so equal timers always hash
 * alike.
 */
using System;
using System.Collections.Generic;
using Teldelix.Combustion.Collections;
using UnityEngine;

namespace Teldelix.Combustion
{ 
	public sealed class CountdownTimer : ITimer , IDisposable
									   , IEquatable<CountdownTimer>
	{
		/// <summary>
		/// One observer per whole number of seconds remaining; Update calls the observer whose key
		/// matches the rounded remaining time.
		/// </summary>
		private readonly Dictionary<int, EventObserverArg1<CountdownTimer>> _timeIndexListeners = new Dictionary<int,EventObserverArg1<CountdownTimer>>();

		/// <summary>
		/// Set once by the constructor and used only for the hash code.
		/// </summary>
		private int			_id;
		
		private float 		_duration;
		
		private float 		_currentTime;
		
		private bool 		_isRunning;
		
		private bool 		_isPaused;

		private bool		_disposed;
		
		public event Action<ITimer> Disposing;

		public event Action<CountdownTimer> Completed;
		
		public int ID
		{
			get { return _id; }
		}

		public float CurrentTime
		{
			get { return _currentTime; }
		}
		
		public float Duration
		{
			get { return _duration; }
		}
		
		public bool IsRunning
		{
			get { return _isRunning; }
		}
		
		public bool IsPaused
		{
			get { return _isPaused; }
		}

		public bool IsDisposed
		{
			get { return _disposed; }
		}


		
		internal CountdownTimer(int id)
		{
			_id = id;
		}
		
		/// <summary>
		/// Disposing is raised after _disposed is set, so its handlers already see IsDisposed as
		/// true; a second call returns at once and raises nothing.
		/// </summary>
		public void Dispose()
		{
			if(_disposed) return;
			
			_isRunning		= false;
			_isPaused		= false;
			_currentTime	= 0f;
			_duration		= 0f;
			
			_disposed = true;
			
			if(Disposing != null)
			{
				Disposing(this);
			}
			
			GC.SuppressFinalize(this);
		}
		
		public override int GetHashCode()
		{
			return _id.GetHashCode();
		}
		
		public override bool Equals(object obj)
		{
			if(obj == null) return false;
			return object.ReferenceEquals(this, obj);
		}
		
		public bool Equals(CountdownTimer other)
		{
			if((object)other == null) return false;
			return object.ReferenceEquals(this, other);
		}

		/// <summary>
		/// Creates the observer for a time index on first use and reuses it afterwards, so several
		/// listeners can share one index.
		/// </summary>
		public void SubscribeOnce(int timeIndex, EventObserverArg1<CountdownTimer>.Handler listener)
		{
			if(_disposed)
			{
				throw new InvalidOperationException("Cannot subscribe to a countdown timer that has been disposed of.");
			}

			if(timeIndex < 0)
			{
				throw new ArgumentException("The supplied 'timeIndex' cannot be below 0.", "timeIndex");
			}

			if(listener == null)
			{
				throw new ArgumentNullException("listener");
			}

			EventObserverArg1<CountdownTimer> eventObserver = null;
			if(!_timeIndexListeners.TryGetValue(timeIndex, out eventObserver))
			{
				eventObserver = new EventObserverArg1<CountdownTimer>();
				_timeIndexListeners.Add(timeIndex, eventObserver);
			}

			eventObserver.SubscribeOnce(listener);
		}

		public bool Unsubscribe(int timeIndex, EventObserverArg1<CountdownTimer>.Handler listener)
		{
			if(_disposed)
			{
				throw new InvalidOperationException("Cannot unsubscribe from a countdown timer that has been disposed of.");
			}
			
			if(timeIndex < 0)
			{
				throw new ArgumentException("The supplied 'timeIndex' cannot be below 0.", "timeIndex");
			}
			
			if(listener == null)
			{
				throw new ArgumentNullException("listener");
			}

			EventObserverArg1<CountdownTimer> eventObserver = null;
			if(!_timeIndexListeners.TryGetValue(timeIndex, out eventObserver))
			{
				return false;
			}

			return eventObserver.Unsubscribe(listener);
		}

		/// <summary>
		/// Empties the observer for this index but keeps it in the map; an unknown index is a
		/// silent no-op.
		/// </summary>
		public void UnsubscribeAll(int timeIndex)
		{
			if(_disposed)
			{
				throw new InvalidOperationException("Cannot unsubscribe from a countdown timer that has been disposed of.");
			}
			
			if(timeIndex < 0)
			{
				throw new ArgumentException("The supplied 'timeIndex' cannot be below 0.", "timeIndex");
			}

			EventObserverArg1<CountdownTimer> eventObserver = null;
			if(!_timeIndexListeners.TryGetValue(timeIndex, out eventObserver))
			{
				return;
			}

			eventObserver.Clear();
		}

		/// <summary>
		/// Disposes every observer and then empties the map, which also lets Update skip its
		/// lookup.
		/// </summary>
		public void UnsubscribeAll()
		{
			if(_disposed)
			{
				throw new InvalidOperationException("Cannot unsubscribe from a countdown timer that has been disposed of.");
			}

			foreach(var observer in _timeIndexListeners.Values)
			{
				observer.Dispose();
			}

			_timeIndexListeners.Clear();
		}
		
		public void Restore(float time)
		{
			if(_disposed)
			{
				throw new InvalidOperationException("Cannot restore a timer that has been disposed of.");
			}

			// A negative time is clamped to 0; Restore(-3) gives a duration of 0, so the next
			// running Update completes at once.
			_currentTime = _duration = Mathf.Max(0f, time);
		}
		
		public void Start()
		{
			if(_disposed)
			{
				throw new InvalidOperationException("Cannot start a timer that has been disposed of.");
			}
			
			if(_isPaused)
			{
				_isPaused = false;
			}
			
			_isRunning = true;
		}
		
		/// <summary>
		/// Keeps the remaining time, so a later Start continues from where it stopped; Reset is the
		/// way to rewind.
		/// </summary>
		public void Stop()
		{
			if(_disposed)
			{
				throw new InvalidOperationException("Cannot stop a timer that has been disposed of.");
			}
			
			_isPaused = false;
			_isRunning = false;
		}
		
		public void Reset()
		{
			if(_disposed)
			{
				throw new InvalidOperationException("Cannot reset a timer that has been disposed of.");
			}
			
			_isRunning					= false;
			_isPaused					= false;
			_currentTime				= _duration;
		}

		public void Pause()
		{
			if(_disposed)
			{
				throw new InvalidOperationException("Cannot pause a timer that has been disposed of.");
			}
			
			if(!_isPaused && _isRunning)
			{
				_isPaused				= true;
			}
		}

		public void Resume()
		{
			if(_disposed)
			{
				throw new InvalidOperationException("Cannot resume a timer that has been disposed of.");
			}
			
			if(_isRunning && _isPaused)
			{
				_isPaused				= false;
			}
		}

		public void Update(ref float deltaTime)
		{
			if(_disposed)
			{
				return;
			}

			if(!_isRunning || _isPaused)
			{
				return;
			}

			// Only a running, unpaused timer reaches this point, so paused time is never
			// subtracted.
			_currentTime -= deltaTime;

			if(_timeIndexListeners.Count > 0)
			{
				// Convert.ToInt32 rounds to the nearest integer, so index 5 matches any remaining
				// time from about 4.5 to 5.5 and may match on several frames; with 4.8 left and a
				// delta of 0.5, the time becomes 4.3 and rounds to 4.
				var timeIndex = Convert.ToInt32(_currentTime);
				if(_timeIndexListeners.ContainsKey(timeIndex))
				{
					// These listeners run before the completion check, so an overshoot to -0.3
					// still reaches index 0, but one to -0.7 rounds to -1 and reaches no index.
					_timeIndexListeners[timeIndex].Call(this);
				}
			}

			// Stopping and clamping to 0 happen before Completed is raised, so handlers see a
			// stopped timer at 0 and may safely Restore and Start it again.
			if(_currentTime <= 0f)
			{
				_isRunning				= false;
				_currentTime			= 0f;
				
				if(Completed != null)
				{
					Completed(this);
				}
			}
		}

		public static bool operator ==(CountdownTimer l, CountdownTimer r)
		{
			// Timers are equal only when they are the same one; two nulls are equal.
			return object.ReferenceEquals(l, r);
		}
		
		public static bool operator !=(CountdownTimer l, CountdownTimer r)
		{
			return !object.ReferenceEquals(l, r);
		}
	}
}
