/*
 * Animates an image's fill from full to empty over a set duration with LeanTween, raising
 * TimerComplete when the tween finishes.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI
{
	public class TimerView : AnimatedView
	{
		public event Action TimerComplete;
        public event Action SendTestEvent;

        [SerializeField] private Image _filler;

		protected override void OnViewAwake()
		{
			base.OnViewAwake();
		}

		protected override void OnViewDestroy()
		{
			base.OnViewDestroy();

			LeanTween.cancel(_filler.gameObject);
		}

		public void StartTimer(float duration)
		{
			// Cancelling first makes a restart replace any running countdown, so two tweens never
			// write the same fill.
			LeanTween.cancel(_filler.gameObject);
			LeanTween.value(_filler.gameObject, OnTweenUpdate, 1f, 0f, duration).setOnComplete(OnTweenComplete);
		}

		private void OnTweenUpdate(float progress)
		{
			_filler.fillAmount = progress;
		}

		private void OnTweenComplete()
		{
			if (TimerComplete != null)
            {
				TimerComplete();
            }
		}
	}
}
