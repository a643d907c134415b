using System;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Views
{
	/// <summary>
	/// The roll button: a tap shrinks it away, and the roll happens when that animation ends.
	/// </summary>
	public class RollDiceButton : MonoBehaviour
	{
		[SerializeField] private Button _button;
		[SerializeField] private float _animateOutTime = 0.3f;

		public event Action AnimateOutComplete;

		private void Awake()
		{
			_button.onClick.AddListener(OnClicked);
		}

		private void OnDestroy()
		{
			_button.onClick.RemoveListener(OnClicked);
		}

		private void OnClicked()
		{
			_button.interactable = false;
			LeanTween.scale(gameObject, Vector3.zero, _animateOutTime).setEase(LeanTweenType.easeInBack).setOnComplete(OnAnimatedOut);
		}

		private void OnAnimatedOut()
		{
			if (AnimateOutComplete != null)
			{
				AnimateOutComplete();
			}
		}
	}
}
