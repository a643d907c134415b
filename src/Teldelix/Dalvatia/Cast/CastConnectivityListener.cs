/*
 * Switches rendering between the gameplay camera and the remote display camera as casting starts
 * and stops. It subscribes to CastManager events in Start and unsubscribes in OnDestroy, and a
 * cast timeout is handled the same way as a cast ending.
 */
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Managers;
using UnityEngine;

namespace Teldelix.Dalvatia.Cast
{
	public sealed class CastConnectivityListener : MonoBehaviour
    {
		public Camera gameplayCamera;
		
		public Camera remoteDisplayCamera;

	    private CastManager _castManager;
	   
		private void Start()
		{
			_castManager = GameController.Instance.CastManager;
			
			_castManager.CastingStarted += OnCastingStarted;
			_castManager.CastingEnded += OnCastingEnded;
			_castManager.CastingTimedOut += OnCastingEnded;
		}
	    
		private void OnCastingEnded()
		{
		    // When casting ends, the gameplay camera comes back only while a game is in progress,
		    // and the remote camera is always turned off.
		    if (Game.inst.StateData.InGame)
		    {
		        gameplayCamera.enabled = true;
		    }
		    
            remoteDisplayCamera.enabled = false;
		}
	    
		private void OnCastingStarted()
		{
            gameplayCamera.enabled = false;

            remoteDisplayCamera.enabled = true;
		}
	    
	    private void OnDestroy()
	    {
	        // This relies on Start having set _castManager.
	        _castManager.CastingStarted -= OnCastingStarted;
	        _castManager.CastingEnded -= OnCastingEnded;
	        _castManager.CastingTimedOut -= OnCastingEnded;
	        _castManager = null;
	    }
	}
}
