/*
 * Base for board spaces. It tracks which tokens occupy the space, places tokens through the player
 * manager, and plays shared pass-through and jail-light animations. Subclasses override its
 * virtual hooks for their own landing effects. _tokenSpots holds an active slot at index 0 and
 * parking slots at 1 to 3, and its indices double as TokenSpot values in the casts below.
 * AnimationComplete tells listeners when an animation has reached its completion point.
 */
using System;
using System.Collections;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Managers;

namespace Teldelix.Dalvatia.Behaviours
{
	public class SpaceBehaviour : UnityEngine.MonoBehaviour 
	{
        #region Variables
        public int id = -1;
        /// <summary>
        /// JailSpaceBehaviour reads this after its bars animation to choose between lowering the
        /// cell back or removing the bars.
        /// </summary>
        public int peopleInJail;
        /// <summary>
        /// An empty Guid marks a free slot, and every search below relies on that.
        /// </summary>
        public System.Guid[] _tokenSpots = new System.Guid[4]; //Starting spot + 3 parking spots
        public bool isCornerSpace;
        public eBoardSpaceLaneAnchor laneAnchor;

        [UnityEngine.SerializeField] private UnityEngine.GameObject _jailLights;
        [UnityEngine.SerializeField] private UnityEngine.AnimationClip _jailLightAnimation;
        [UnityEngine.SerializeField] private UnityEngine.Animation _passThroughAnimation;
        #endregion

        #region Events
        public event Action AnimationComplete;
		#endregion

		#region Public methods
		public virtual UnityEngine.Vector3 GetSpotPosition(TokenSpot type)
		{
			switch (type)
			{
			case TokenSpot.VISIT:
				return transform.TransformPoint(new UnityEngine.Vector3(1.368000f, 0.000000f, 1.135000f));
			case TokenSpot.SPOT_1:
				return transform.TransformPoint(new UnityEngine.Vector3(1.608000f, 0.000000f, -0.969000f));
			case TokenSpot.SPOT_2:
				return transform.TransformPoint(new UnityEngine.Vector3(0.000000f, 0.000000f, -0.969000f));
			case TokenSpot.SPOT_3:
				return transform.TransformPoint(new UnityEngine.Vector3(-1.608000f, 0.000000f, -0.969000f));
			default:
				return transform.TransformPoint(UnityEngine.Vector3.zero);
			}
		}

        /// <summary>
        /// Used when passing through or landing on a space - starts the player's "home" spot at this space.
        /// </summary>
        public virtual void PlacePlayer(System.Guid player)
		{
			// Holds the player's index among parking slots 1 to 3, or -1. If a Guid appears twice,
			// the last match wins.
			int playerIndex = -1;
			for (int i = 1; i < _tokenSpots.Length; ++i) {
				if (_tokenSpots[i] == player) {
					playerIndex = i;
				}
			}

			// When the active slot is free, the player takes it. A parked player also leaves
			// parking and starts its turn at VISIT, while an unparked player is only recorded.
			if (_tokenSpots[0] == System.Guid.Empty) {
				_tokenSpots[0] = player;

                if (playerIndex > 0)
                {
                    _tokenSpots[playerIndex] = System.Guid.Empty;
                    Managers.Game.inst.playerManager[player].token.StartTurn(GetSpotPosition(TokenSpot.VISIT));
                }
			}
			else if (playerIndex > 0) {
                // The parking slot is freed first so ParkPlacedPlayer can move the current
                // occupant into it. Example: with [A, B, -, -], B arriving parks A in slot 1 and
                // gives [B, A, -, -]. An unparked player finding slot 0 taken changes nothing.
                _tokenSpots[playerIndex] = System.Guid.Empty;
                ParkPlacedPlayer();
				
				_tokenSpots[0] = player;
                Managers.Game.inst.playerManager[player].token.StartTurn(GetSpotPosition(TokenSpot.VISIT));
			}
		}

        /// <summary>
        /// Used when starting the game to place player tokens into specific parking spots.
        /// </summary>
        public virtual void PlacePlayer(System.Guid player, TokenSpot spot)
		{
			// If the slot is already occupied, the call does nothing.
			if (_tokenSpots[(int)spot] == System.Guid.Empty) {
                _tokenSpots[(int)spot] = player;

                Managers.Game.inst.playerManager[_tokenSpots[(int)spot]].token.ParkToken(GetSpotPosition(spot));
			}
		}

		public virtual void RemovePlayer(System.Guid player)
		{
			if (_tokenSpots[0] == player) {
				_tokenSpots[0] = System.Guid.Empty;
			}
		}

        public virtual void ParkPlacedPlayer()
		{
			// Find a free spot to park.
			if (_tokenSpots[0] == System.Guid.Empty)
			{
				return;
			}

			// Returns -1 when slots 1 to 3 are all taken; the check below then returns early and
			// leaves the token in slot 0.
			int freeSpot = GetFreeParkingSpot();

			// This shouldn't really ever happen. Ever.
			if (freeSpot <= 0)
			{
				return;
			}

			_tokenSpots[freeSpot] = _tokenSpots[0];
			_tokenSpots[0] = System.Guid.Empty;

			if (freeSpot < _tokenSpots.Length)
			{
				System.Guid token = _tokenSpots[freeSpot];

                Player parkingPlayer = Managers.Game.inst.playerManager[token];
                // The slot move has already happened, so a missing player or token only skips the
                // visual parking.
                if (parkingPlayer != null && parkingPlayer.token != null)
				{
					UnityEngine.Vector3 position = GetSpotPosition((TokenSpot)freeSpot);
					
					parkingPlayer.token.ParkToken(position);
				}
			}
		}

        /// <summary>
        /// Finds the index of the first free parking spot in this space.
        /// </summary>
        public int GetFreeParkingSpot()
		{
			for (int i = 1; i < _tokenSpots.Length; ++i) {
				if (_tokenSpots[i] == System.Guid.Empty) {
					return i;
				}
			}
			return -1;
		}

		public void GoToJailAnimation()
		{
			//Turn on jail lights
			if (_jailLights != null)
			{
				_jailLights.transform.SetParent(transform);
				_jailLights.transform.localPosition = UnityEngine.Vector3.zero;
				_jailLights.transform.localEulerAngles = UnityEngine.Vector3.zero;
				_jailLights.SetActive(true);

				SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Jail_Part1, GameDefines.Audio.Channels.GameplaySfxChannel,
					false, 1.00f);

				// Example: with a 2 s light clip, completion is reported at 1.2 s and the lights
				// are hidden at 2 s, through the two passes of WaitToCueTeleport.
				StartCoroutine(WaitToCueTeleport(_jailLightAnimation.length * .6f, false));
			}
		}
		
		public virtual void PerformEffectAnimation(bool toggle)
		{}

		public virtual void PerformPassThroughAnimation()
		{
			if (_passThroughAnimation != null)
			{
				_passThroughAnimation.gameObject.SetActive(true);
				_passThroughAnimation.Play("anim_boardHighlight");
				StartCoroutine(WaitForAnimation(_passThroughAnimation.GetClip("anim_boardHighlight").length));
			}

			// This sound plays even when no pass-through animation is assigned.
			SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.PLAYER_MOVE_PASSBY, GameDefines.Audio.Channels.GameplaySfxChannel, false, 1.00f);
		}
		
		public virtual void StartLandOnAnimation()
		{}
		
		public virtual void StopAnimation()
		{}
		#endregion
		
		#region Private methods
		private IEnumerator WaitForAnimation(float animationLength)
		{
			yield return new UnityEngine.WaitForSeconds(animationLength);
			_passThroughAnimation.gameObject.SetActive(false);
		}
		
		private IEnumerator WaitToCueTeleport(float delay, bool teleport)
		{
			yield return new UnityEngine.WaitForSeconds(delay);
			
			if (!teleport)
			{
				// The first pass schedules the rest of the clip as a second pass and reports
				// completion while the lights still show. The second pass only hides the lights.
				StartCoroutine(WaitToCueTeleport(_jailLightAnimation.length - delay, true));
				ReportAnimationCompleted();
			}
			else
			{
				_jailLights.SetActive(false);
			}
		}

		/// <summary>
		/// Signals that any animation associated with this space has completed.
		/// </summary>
		public void ReportAnimationCompleted()
		{
			if ( AnimationComplete != null)
			{
				AnimationComplete();
			}
		}
		#endregion
	}
}
