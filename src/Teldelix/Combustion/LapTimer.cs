/*
 * Counts elapsed time upward from the deltas passed to Update while running and not paused,
 * raising Interval each time a second has accumulated. NewLap stores the current time as a
 * finished lap and starts counting from zero again, and LapTimes exposes the stored laps. Reset
 * clears the laps and all counters, while Stop only halts counting. After Dispose the public
 * methods throw, except Update, which returns quietly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Teldelix.Combustion
{
	public sealed class LapTimer : ITimer , IDisposable
								 , IEquatable<LapTimer>
	{
		public const float INTERVAL = 1f;
		
		
		
		/// <summary>
		/// Holds finished lap durations in the order NewLap recorded them.
		/// </summary>
		private readonly List<float> _lapTimes = new List<float>();

		private int			_id;
		
		private float 		_currentTime;

		private float		_accumulatedTime;
		
		private bool 		_isRunning;
		
		private bool 		_isPaused;
		
		private bool		_disposed;
		

		public event Action<ITimer> Disposing;

		public event Action<ITimer> Interval;
		


		public ReadOnlyCollection<float> LapTimes
		{
			// AsReadOnly wraps the live list rather than copying it, so a held view shows later
			// laps and clears.
			get { return _lapTimes.AsReadOnly(); }
		}
		
		public int ID
		{
			get { return _id; }
		}
		
		public float CurrentTime
		{
			get { return _currentTime; }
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




		internal LapTimer(int id)
		{
			_id = id;
		}
		
		public void Dispose()
		{	
			if(_disposed) return;
			
			_isRunning			= false;
			_isPaused			= false;
			_currentTime		= 0f;

			_lapTimes.Clear();

			if(Disposing != null)
			{
				Disposing(this);
			}

			// Handlers run before _disposed is set, so they still see IsDisposed as false;
			// clearing Disposing afterwards drops every subscriber.
			Disposing			= null;
			_disposed			= true;
			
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
		
		public bool Equals(LapTimer other)
		{
			if((object)other == null) return false;
			return object.ReferenceEquals(this, other);
		}



		/// <summary>
		/// Laps are appended to the ones already stored, not swapped in, and the interval
		/// accumulator is left as it was.
		/// </summary>
		public void Restore(float time, IEnumerable<float> lapTimes = null)
		{
			if(_disposed)
			{
				throw new InvalidOperationException("Cannot restore a timer that has been disposed of.");
			}

			_currentTime	= Mathf.Max(0f, time);

			if(lapTimes != null)
			{
				_lapTimes.AddRange(lapTimes);
			}
		}

		public void NewLap()
		{
			if(_disposed)
			{
				throw new InvalidOperationException("Cannot start new lap for a timer that has been disposed of.");
			}
			
			// Works whether or not the timer is running; two calls in a row store the current time
			// and then a 0.
			_lapTimes.Add(_currentTime);
			_currentTime 		= 0f;
			_accumulatedTime	= 0f;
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
		
		public void Stop()
		{
			if(_disposed)
			{
				throw new InvalidOperationException("Cannot stop a timer that has been disposed of.");
			}

			_isPaused 				= false;
			_isRunning 				= false;
		}
		
		public void Reset()
		{
			if(_disposed)
			{
				throw new InvalidOperationException("Cannot reset a timer that has been disposed of.");
			}

			_isRunning				= false;
			_isPaused				= false;
			_lapTimes.Clear();
			_currentTime			= 0f;
			_accumulatedTime		= 0f;
		}
		
		public void Pause()
		{
			if(_disposed)
			{
				throw new InvalidOperationException("Cannot pause a timer that has been disposed of.");
			}

			if(!_isPaused && _isRunning)
			{
				_isPaused			= true;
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
				_isPaused			= false;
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
			
			_currentTime += deltaTime;
			_accumulatedTime += deltaTime;

			// Only one Interval is raised per Update and the extra time carries over: deltas of
			// 0.6 and 0.6 give 1.2, one event and 0.2 kept, while a single delta of 2.5 gives one
			// event now and 1.5 kept for the next Update.
			if(_accumulatedTime >= INTERVAL)
			{
				_accumulatedTime -= INTERVAL;

				if(Interval != null)
				{
					Interval(this);
				}
			}
		}

		public static bool operator ==(LapTimer l, LapTimer r)
		{
			// Timers are equal only when they are the same one; two nulls are equal.
			return object.ReferenceEquals(l, r);
		}
		
		public static bool operator !=(LapTimer l, LapTimer r)
		{
			return !object.ReferenceEquals(l, r);
		}
	}
}
