/*
 * Landing reparents the dalvatia effect onto this space at zero local offset and activates it. It
 * also restarts each particle system and fades the square to full alpha over one second. The
 * highlight first fades to 0.66 over one second, then bounces between 0.2 and 0.66. Stopping
 * leaves running particles to die out instead of clearing them.
 */
using UnityEngine;

namespace Teldelix.Dalvatia.Behaviours
{
	/// <summary>
	/// Dalvatia space: landing shows its effect, particles, a square and a pulsing highlight until
	/// StopAnimation.
	/// </summary>
	public class DalvatiaSpaceBehaviour : SpaceBehaviour
	{
		private const float FADE_SPEED = 1.0f;
		private const float PULSE_SPEED = 0.6f;
		
		[SerializeField] private GameObject _dalvatiaFX;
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
			// Each object used here is checked for null, so a missing one only skips its own step.
			if (_dalvatiaFX != null)
			{
                _dalvatiaFX.transform.SetParent(transform);
                _dalvatiaFX.transform.localPosition = Vector3.zero;
                _dalvatiaFX.transform.localEulerAngles = Vector3.zero;
                _dalvatiaFX.SetActive(true);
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
			// The pulse loop reads this flag on its next step, then fades out and hides the
			// dalvatia effect.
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
			_dalvatiaFX.SetActive(false);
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
		
		/// <summary>
		/// Timing example: if StopAnimation runs just after a fade towards 0.2 begins, that 0.6 s
		/// tween finishes first. A further 0.6 s fade to zero then runs before RemoveFX, about 1.2
		/// s in all.
		/// </summary>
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
		#endregion
	}
}
