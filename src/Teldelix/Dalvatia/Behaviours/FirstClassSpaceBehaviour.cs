/*
 * Runs the first-class space's landing visuals and a landing sound. The effect is moved onto this
 * space and shown, particle systems start emitting, a square fades in and a highlight starts
 * pulsing. StopAnimation reverses the particles and square and clears _pulsing. The highlight
 * callbacks chain into each other through LeanTween completions until they see _pulsing false, and
 * only then hide the effect.
 */
using Teldelix.Combustion.Utilities;
using UnityEngine;

namespace Teldelix.Dalvatia.Behaviours
{
	public class FirstClassSpaceBehaviour : SpaceBehaviour
	{
		private const float FADE_SPEED = 1.0f;
		private const float PULSE_SPEED = 0.6f;

		[SerializeField] private GameObject _firstClassFX;
		[SerializeField] private ParticleSystem[] _particleSystems;
		[SerializeField] private GameObject _square;
		[SerializeField] private GameObject _highlight;
		
		private bool _pulsing;

		/*
		 * PUBLIC METHODS
		*/
		#region public methods
		public override void StartLandOnAnimation()
		{
			if (_firstClassFX != null)
			{
                _firstClassFX.transform.SetParent(transform);
                _firstClassFX.transform.localPosition = Vector3.zero;
                _firstClassFX.transform.localEulerAngles = Vector3.zero;
                _firstClassFX.SetActive(true);
			}
			if (_particleSystems != null)
			{
				for (int i = 0; i < _particleSystems.Length; ++i)
				{
					_particleSystems[i].enableEmission = true;
					_particleSystems[i].Play();
				}
			}
			if (_square != null)
			{
				LeanTween.alpha(_square, 1.0f, 1.0f);
			}
			if (_highlight != null)
			{
				_pulsing = true;
				LeanTween.alpha(_highlight, 0.66f, 1.0f).setOnComplete(FadeOutHighlight);
			}
            // The glitter landing sound plays on every call, even when none of the visual objects
            // are assigned.
            SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.PanelGlitterLanding, GameDefines.Audio.Channels.GameplaySfxChannel, false, 1.00f);
		}
		
		public override void StopAnimation()
		{
			if (_particleSystems != null)
			{
				for (int i = 0; i < _particleSystems.Length; ++i)
				{
					_particleSystems[i].enableEmission = false;
				}
			}
			// Clearing the flag does not cancel the running highlight tween; the loop ends at its
			// next completion callback.
			_pulsing = false;
			if (_square != null)
			{
				LeanTween.alpha(_square, 0.0f, 1.0f);
			}
		}
		#endregion

		/*
		 * PRIVATE METHODS
		*/
		#region private methods
		private void RemoveFX()
		{
			// The effect is hidden only from here, which ties it to the highlight fading fully
			// out.
			_firstClassFX.SetActive(false);
		}
		
		private void FadeInHighlight()
		{
			if (_pulsing == true)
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
			if (_pulsing == true)
			{
				LeanTween.alpha(_highlight, 0.200f, PULSE_SPEED).setOnComplete(FadeInHighlight);
			}
			else
			{
				LeanTween.alpha(_highlight, 0.00f, PULSE_SPEED).setOnComplete(RemoveFX);
			}
		}
		#endregion
	}
}
