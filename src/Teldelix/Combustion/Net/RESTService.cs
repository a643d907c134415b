/*
 * Runs REST calls against one base Uri, wrapping each request and its callbacks in a dispatcher
 * kept in a list until it completes. A service that is not queued sends each dispatcher as soon as
 * it is added. A queued service sends only the head of the list and moves on to the next when the
 * head completes. On completion the per-call callback runs before the CallCompleted event, and
 * Dispose disposes every pending dispatcher.
 */
using System;
using System.Collections.Generic;
using Teldelix.Combustion.Net.Internal;

namespace Teldelix.Combustion.Net
{
	public sealed class RESTService : IDisposable
	{
		private readonly List<IRESTDispatcher>	_dispatchers = new List<IRESTDispatcher>();

		private readonly Uri					_baseUri;

		private readonly bool					_isQueued;

		private bool							_disposed;
		
		public event Action<RESTResponse>		CallCompleted;
		
		public delegate void					ServiceCallDelegate(RESTResponse response);
		
		public delegate void					ServiceCallProgressDelegate(RESTRequest request, float progress);

		
		public Uri Domain
		{
			get { return _baseUri; }
		}
		
		public bool IsQueued
		{
			get { return _isQueued; }
		}
		
		
		public RESTService(Uri baseUri)
		{
			_baseUri		= baseUri;
			_isQueued		= false;
		}
		
		public RESTService(Uri baseUri, bool isQueued)
		{
			_baseUri		= baseUri;
			_isQueued		= isQueued;
		}

		public void Dispose()
		{
			if(_disposed)
			{
				return;
			}

			for(int i = 0; i < _dispatchers.Count; i++)
			{
				_dispatchers[i].Dispose();
			}

			_dispatchers.Clear();
			
			_disposed = true;
		}

		public void Call( RESTRequest request,
						  ServiceCallDelegate completeCallback,
						  ServiceCallProgressDelegate progressCallback = null )
		{
			AddDispatcher
			(
				new RESTDispatcher()
				{
					Callback			= completeCallback,
					ProgressCallback	= progressCallback,
					Request				= request
				}
			);
		}

		public void Call<TDispatcher>( RESTRequest request,
									   ServiceCallDelegate callback,
									   ServiceCallProgressDelegate progressCallback = null )
									where TDispatcher : IRESTDispatcher, new()
		{
			var dispatcher		= new TDispatcher();
			dispatcher.Request	= request;
			dispatcher.Callback = callback;
			dispatcher.ProgressCallback = progressCallback;
			
			AddDispatcher(dispatcher);
		}
		


		private void AddDispatcher(IRESTDispatcher dispatcher)
		{
			// Subscribing before the send means completion is handled even when it happens while
			// SendRequest is still running.
			dispatcher.Completed				+= HandleCompleted;
			
			_dispatchers.Add(dispatcher);

			if(_isQueued)
			{
				// A count of 1 means nothing was in flight, so this dispatcher is sent now;
				// otherwise it waits its turn behind the head.
				if(_dispatchers.Count == 1)
				{
					ProcessNextInQueue();
				}
			}
			else
			{
				dispatcher.SendRequest(_baseUri);
			}
		}
		
		private void HandleCompleted(IRESTDispatcher dispatcher)
		{
			if(dispatcher.Callback != null)
			{
				dispatcher.Callback(dispatcher.Response);
			}

			if(CallCompleted != null)
			{
				CallCompleted(dispatcher.Response);
			}

			// When the service has already been disposed, the callbacks still run, but the list is
			// left as it is and no further request is sent.
			if(_disposed)
			{
				return;
			}

			dispatcher.Dispose();

			if(_isQueued)
			{
				// In queued mode only the head has been sent, so the head is the dispatcher that
				// just completed.
				_dispatchers.RemoveAt(0);
				ProcessNextInQueue();
			}
			else
			{
				_dispatchers.Remove(dispatcher);
			}
		}
		
		private void ProcessNextInQueue()
		{
			if(_dispatchers.Count == 0)
			{
				return;
			}

			IRESTDispatcher dispatcher	= _dispatchers[0];
			
			// A null entry is dropped and the next one tried, so the queue keeps moving.
			if(dispatcher == null)
			{
				_dispatchers.RemoveAt(0);
				ProcessNextInQueue();
			}
			else
			{
				dispatcher.SendRequest(_baseUri);
			}
		}
	}
}
