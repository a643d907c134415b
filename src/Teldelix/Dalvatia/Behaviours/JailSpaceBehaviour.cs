using System.Collections;
using System.Collections.Generic;
using Assets.Dalvatia.Source.Events;
using Teldelix.Dalvatia.Managers;
using Teldelix.Combustion.Utilities;
using UnityEngine;
using System;

namespace Teldelix.Dalvatia.Behaviours
{
	/// <summary>
	/// Jail space: shows bars, cell and particles when a player arrives, and raises the cell while
	/// a jailed player leaves.
	/// </summary>
	public class JailSpaceBehaviour : SpaceBehaviour
	{
		private const float BAR_SPEED = 1.0f;
		
		[SerializeField] private GameObject _bars;
		[SerializeField] private GameObject _cellModel;
		[SerializeField] private Animation _cellAnimation;
		[SerializeField] private List<ParticleSystem> _jailParticles;
		
		/// <summary>
		/// Snapshot of the current player's playable cards, restored when the turn after jail
		/// starts.
		/// </summary>
		private List<int> _playableCards;

        #region Properties
        public GameObject Bars
		{
			get {return _bars;}
		}
		#endregion
		
		#region Unity event functions
		private void Awake()
		{
		}
		#endregion
		
		/*
		 * PUBLIC METHODS
		*/
		#region public methods

		public override Vector3 GetSpotPosition(TokenSpot type)
		{
			switch (type)
			{
			case TokenSpot.VISIT:
				return transform.TransformPoint(new Vector3(1.010420f, 0.000000f, 0.780000f));
			case TokenSpot.SPOT_1:
				return transform.TransformPoint(new Vector3(0.2083397f, 0.000000f, -1.177082f));
			case TokenSpot.SPOT_2:
				return transform.TransformPoint(new Vector3(-1.422915f, 0.000000f, -1.177082f));
			case TokenSpot.SPOT_3:
				return transform.TransformPoint(new Vector3(1.457293f, 0.000000f, -1.177082f));
			default:
				return transform.TransformPoint(Vector3.zero);
			}
		}
		
		/// <summary>
		/// arrivingJail true plays the arrival sequence; false plays the stay/leave sequence that
		/// ends in CompleteBarAnimation.
		/// </summary>
		public override void PerformEffectAnimation(bool arrivingJail)
		{		
			// Falling into jail animation from Go to Jail space.
			if (arrivingJail)
			{
				// Include bars in jail space.
				if (!_bars.activeSelf)
				{
					_bars.SetActive(true);
				}

				for (int i = 0; i < _jailParticles.Count; ++i)
				{
					// Play jail space particles.
					_jailParticles[i].gameObject.SetActive(true);
				}

				// Play jail cell animation.
				_cellAnimation.Play("Take 001");

				// Start routine to cancel animation.
				StartCoroutine(WaitForParticles(_jailParticles[0].duration + 1.0f, false));

				SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Jail_Part3, GameDefines.Audio.Channels.GameplaySfxChannel,
					false, 1.00f);
			}
			// Animate player walking to jail space (if staying).
			else
			{
				// Remove all current playable cards.
				_playableCards = new List<int>(Managers.Game.inst.player.playableCards);
				Managers.Game.inst.playerManager.ClearAllPlayableCards();

				// Pretty satisfying travel, yo.
				LeanTween.moveY(_cellModel, -5.0f, BAR_SPEED);

				for (int i = 0; i < _jailParticles.Count; ++i)
				{
					// Play jail space particles.
					_jailParticles[i].gameObject.SetActive(true);
				}

				// Subscribed once, so the cards are restored on only the next StartTurnAfterJail
				// event.
				SingletonMonoBehaviour<GameController>.Instance.EventObserver.SubscribeOnce(AppEvent.StartTurnAfterJail, OnStartTurnAfterJail);

				// Fixed 5 s wait, then CompleteBarAnimation reports completion and resets the
				// cell.
				StartCoroutine(WaitForParticles(5.0f, true));
			}
		}
		#endregion
		
		/*
		 * PRIVATE METHODS
		*/
		#region private methods
		// Callback after jail bar animation completes.
		private void CompleteBarAnimation()
		{
			ReportAnimationCompleted();

			// There are still prisoners in jail.
			if (peopleInJail > 0)
			{
				// Reset cell back on the ground.
				LeanTween.moveY(_cellModel, 0.0f, BAR_SPEED);
			}
			// The jail is empty now.
			else
			{
				// Set the cell at exactly 0.0f so players can park here.
				_cellModel.transform.position = new Vector3(_cellModel.transform.position.x, 0.0f, _cellModel.transform.position.z);

				// Remove bars from space.
				_bars.SetActive(false);
			}
		}
		
		private void OnStartTurnAfterJail(object sender, EventArgs args)
		{
			Managers.Game.inst.player.SetPlayableCards = _playableCards;
		}

		private IEnumerator WaitForParticles(float duration, bool removePrefab)
		{
			yield return new WaitForSeconds(duration);

			for (int i = 0; i < _jailParticles.Count; ++i)
			{
				// Stop jail space particles.
				_jailParticles[i].gameObject.SetActive(false);
			}

			// Going from go to jail done.
			if (removePrefab)
			{
				CompleteBarAnimation();
			}
		}
		#endregion
	}
}
