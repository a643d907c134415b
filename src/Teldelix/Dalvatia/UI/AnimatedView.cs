/*
 * Animates a view through its Animator. Animating in or out sets a trigger and marks the view
 * busy. The animation clips are expected to call OnAnimateInCompleted or OnAnimateOutCompleted
 * when they finish, which clears the busy flag and reports the finished transition to the base
 * View. Subclasses must supply their own input handling.
 */
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia;
using System;
using UnityEngine;

namespace Teldelix.Dalvatia.UI
{
	/// <summary>Describes an animated view.</summary>
	[RequireComponent(typeof(Animator))]
	public class AnimatedView : View
	{
		#region Fields

		/// <summary>
		/// Trigger names hashed once in OnViewAwake, so later SetTrigger calls don't hash strings.
		/// </summary>
		protected int _viewIdleTriggerId;
		protected int _viewAnimateInTriggerId;
		protected int _viewAnimateOutTriggerId;

		protected Animator _animator;
		protected bool _isAnimating = false;
		#endregion

		#region View implementation

		protected override void OnViewAwake()
		{
			_animator = GetComponent<Animator>();

			_viewIdleTriggerId = Animator.StringToHash("Idle");
			_viewAnimateInTriggerId = Animator.StringToHash("AnimateIn");
			_viewAnimateOutTriggerId = Animator.StringToHash("AnimateOut");
		}

		protected override void OnEnableInput(bool enable)
		{
			// Throws for any subclass that doesn't override it, so each animated view must define
			// its input handling.
			throw new NotImplementedException("[AnimatedView] You must override the OnEnableInput to implement your own input support.");
		}

		protected override void OnAnimateIn()
		{
			_isAnimating = true;

			if (_animator != null)
				_animator.SetTrigger(_viewAnimateInTriggerId);
		}

		protected override void OnAnimateOut()
		{
			_isAnimating = true;

			if (_animator != null)
				_animator.SetTrigger(_viewAnimateOutTriggerId);
		}
		#endregion

		#region Public methods

		/// <summary>Invoked when the animate-in animation clip has completed in the view's animator.</summary>
		public virtual void OnAnimateInCompleted()
		{
			_isAnimating = false;

			// Switches the animator to its idle state before telling the base View that the view
			// is in.
			if (_animator != null)
				_animator.SetTrigger(_viewIdleTriggerId);

			TriggerAnimatedIn();
		}

		/// <summary>Invoked when the animate-out animation clip has completed in the view's animator.</summary>
		public virtual void OnAnimateOutCompleted()
		{
			_isAnimating = false;

			TriggerAnimatedOut();
		}
		#endregion
	}
}
