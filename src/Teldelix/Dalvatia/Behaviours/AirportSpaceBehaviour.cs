/*
 * Drives the airport space's visuals. Landing moves the airport effect onto this space and shows
 * it, fades clouds and a space plane in, and starts a highlight pulse. Stopping fades the clouds
 * and plane out and ends the pulse, and the effect animation flies the plane once with a sound.
 * _pulsing is the only shared state: landing sets it, stopping clears it, and the highlight tween
 * callbacks read it to choose between looping and ending.
 */
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Managers;
using System.Collections;
using UnityEngine;

namespace Teldelix.Dalvatia.Behaviours
{
	public class AirportSpaceBehaviour : SpaceBehaviour
	{
		private const float FADE_SPEED = 1.0f;
		private const float PULSE_SPEED = 0.6f;
		
		[SerializeField] private GameObject _plane;
		[SerializeField] private AnimationClip _planeAnimation;
		[SerializeField] private GameObject _airportSpaceFX;
		[SerializeField] private GameObject _clouds;
		[SerializeField] private GameObject _spacePlane;
		[SerializeField] private GameObject _highlight;
		
		/// <summary>
		/// Each highlight tween callback reads this flag. Once it is false, the next callback fades
		/// the highlight to zero and ends the loop instead of scheduling another pulse.
		/// </summary>
		private bool _pulsing;
		
		/*
		 * PUBLIC METHODS
		*/
		#region public methods
		public GameObject Plane
		{
			get {return _plane;}
		}

		/// <summary>
		/// TransformPoint turns these local offsets into world positions, so the spots follow the
		/// space's position, rotation and scale. SPOT_1 and SPOT_3 mirror each other at x ±1.608,
		/// with SPOT_2 centred between them.
		/// </summary>
		public override Vector3 GetSpotPosition(TokenSpot type)
		{
			switch (type)
			{
			case TokenSpot.VISIT:
				return transform.TransformPoint(new Vector3(1.368000f, 0.000000f, 1.135000f));
			case TokenSpot.SPOT_1:
				return transform.TransformPoint(new Vector3(1.608000f, 0.000000f, -1.604000f));
			case TokenSpot.SPOT_2:
				return transform.TransformPoint(new Vector3(0.000000f, 0.000000f, -1.604000f));
			case TokenSpot.SPOT_3:
				return transform.TransformPoint(new Vector3(-1.608000f, 0.000000f, -1.604000f));
			default:
				return transform.TransformPoint(Vector3.zero);
			}
		}
		
		public override void StartLandOnAnimation()
		{
			if (_airportSpaceFX != null)
			{
                _airportSpaceFX.transform.SetParent(transform);
                _airportSpaceFX.transform.localPosition = Vector3.zero;
                _airportSpaceFX.transform.localEulerAngles = Vector3.zero;
                _airportSpaceFX.SetActive(true);
			}
			if (_clouds != null)
			{
				LeanTween.alpha(_clouds, 1.0f, 1.0f);
			}
			if (_spacePlane != null)
			{
				LeanTween.alpha(_spacePlane, 1.0f, 1.0f);
			}
			if (_highlight != null)
			{
				_pulsing = true;
				LeanTween.alpha(_highlight, 0.66f, 1.0f).setOnComplete(FadeOutHighlight);
			}
		}
		
		public override void StopAnimation()
		{
			_pulsing = false;
			if (_clouds != null)
			{
				// The effect is hidden once the clouds have faded out. With a highlight assigned,
				// the highlight loop also ends in RemoveFX.
				LeanTween.alpha(_clouds, 0.0f, 1.0f).setOnComplete(RemoveFX);
			}
			if (_spacePlane != null)
			{
				LeanTween.alpha(_spacePlane, 0.0f, 1.0f);
			}
		}
		
		public override void PerformEffectAnimation(bool toggle)
		{
			if (_plane != null)
			{
				_plane.SetActive(true);
			}
			
			// The plane is hidden again after one length of the assigned clip. The toggle argument
			// is not read.
			StartCoroutine(WaitForAnimationComplete(_planeAnimation.length));

			SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.Plane_Flyby, GameDefines.Audio.Channels.GameplaySfxChannel, false, 1.00f);
		}
		#endregion

		/*
		 * PRIVATE METHODS
		*/
		#region private methods
		private void RemoveFX()
		{
			_airportSpaceFX.SetActive(false);
		}
		
		private void FadeInHighlight()
		{
			if (_pulsing)
			{
				LeanTween.alpha(_highlight, 0.66f, PULSE_SPEED).setOnComplete(FadeOutHighlight);
			}
			else
			{
				LeanTween.alpha(_highlight, 0.00f, PULSE_SPEED).setOnComplete(RemoveFX);
			}
		}
		
		private void FadeOutHighlight()
		{
			if (_pulsing)
			{
				LeanTween.alpha(_highlight, 0.200f, PULSE_SPEED).setOnComplete(FadeInHighlight);
			}
			else
			{
				LeanTween.alpha(_highlight, 0.00f, PULSE_SPEED).setOnComplete(RemoveFX);
			}
		}
		
		private IEnumerator WaitForAnimationComplete(float animationLength)
		{
			yield return new WaitForSeconds(animationLength);
			
			if (_plane != null)
			{
				_plane.SetActive(false);
			}
		}
		#endregion 
	}
}
