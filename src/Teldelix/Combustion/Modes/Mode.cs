/*
 * Abstract base for a game mode that loads its assets and reports through events. A subclass
 * implements LoadAssets, calls ReportProgress, and then calls MarkAsReady or MarkAsFailed. Pause
 * and Resume set the paused flag before invoking the subclass hooks.
 */
using System;

using UnityEngine;

namespace Teldelix.Combustion.Modes
{
	public abstract class Mode : IDisposable
		{
		public delegate void EventDelegate(Mode mode);
		public delegate void LoadProgressDelegate(Mode mode, float progress);

		public event EventDelegate Ready;
		public event EventDelegate LoadFailed;
		public event LoadProgressDelegate LoadProgress;
		
			//internal
		internal Managers.ModeManager __Manager { set { _modeManager = value; } }			
		
		
		
		
		public bool IsPaused { get { return _isPaused; } }


		private bool _disposed;

		
		private bool _isPaused;
		
		protected Managers.ModeManager _modeManager;
		
		
		public Mode() { }
		
		public void Dispose()
			{
			// OnDispose runs only once, and the events are cleared after it, so OnDispose can
			// still raise them.
			if(_disposed) return;
			_disposed = true;
			OnDispose();
			
			Ready			= null;
			LoadFailed		= null;
			LoadProgress	= null;
			}
		protected abstract void OnDispose();
		
		public abstract void LoadAssets(params object[] args);

		public void Pause()
			{
			_isPaused = true;
			OnPaused();
			}
		
		public void Resume()
			{
			_isPaused = false;
			OnResumed();
			}

		public virtual void Update(ref float deltaTime)
			{

			}
		protected virtual void OnPaused()
			{

			}
		protected virtual void OnResumed()
			{
			}
		
		protected void ReportProgress(float progress)
			{
			if(LoadProgress != null)
				{
				// Progress is clamped to 0..1, so 1.4 is reported as 1.
				LoadProgress(this, Mathf.Clamp01(progress));
				}
			}
		
		protected void MarkAsReady()
			{
			if(Ready != null)
				{
				Ready(this);
				}
			}
		
		
		protected void MarkAsFailed()
			{
			if(LoadFailed != null)
				{
				LoadFailed(this);
				}
			}
		}
}
