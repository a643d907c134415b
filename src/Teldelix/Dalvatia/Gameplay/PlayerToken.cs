/*
 * Moves a board token through step-by-step moves, teleports and flights, handles its turn
 * highlighting, and raises Arrived, PassGo and FreeParking for listeners. Move stores a path of
 * spaces, starts a camera segment and chains LeanTween moves through MoveTokenForward until the
 * last step calls TokenArrived. For a move, Arrived fires two seconds after the camera segment
 * completes, not when the token lands. Teleport replaces the path with one space and either
 * shrinks the token (flight) or plays a jail clip; both routes pass through TeleportInAnimation
 * and TeleportComplete before WaitAndNotify raises Arrived. _boardSpaces and _boardSpaceIndex are
 * shared by all these paths, while _highlighted links Glow, StopGlow and the per-frame outline
 * fade in Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Behaviours;

namespace Teldelix.Dalvatia.Gameplay
{

	public class PlayerToken : MonoBehaviour
	{
        #region Constants
        private const float EXCLAMATION_TIMER = 7.5f;
		#endregion Constants

		#region Serialized Locals
		[SerializeField]
		private ParticleSystem _activeParticleSystem;
		[SerializeField]
		private ParticleSystem _explodingParticleSystem;
		[SerializeField]
		private GameObject _trail;
		[SerializeField]
		private Animation _tokenAnimation;
		[SerializeField]
		private Animator _exlamAnimation;
		[SerializeField]
		private Renderer _renderer;

		/// <summary>
		/// Variables for the LookAtObject class, which causes the exclamation point to face the camera
		/// </summary>
		[SerializeField]
		private LookAtObject _exclamationLookAt;
		#endregion Serialized Locals

		#region Events
		public event Action Arrived;
		public event Action PassGo;
		public event Action FreeParking;
		#endregion Events

		#region Properties
		/// <summary>
		/// Indexes the stored path, so it throws until InitializeStartingSpace, Move or Teleport
		/// has created the list.
		/// </summary>
		public SpaceBehaviour CurrentSpace { get { return _boardSpaces[_boardSpaceIndex]; } }

		/// <summary>
		/// Link to camera
		/// </summary>		
		public GameObject LookAtObject
		{
			set
			{
				_exclamationLookAt.LookAtMe = value;
			}
		}

		public bool IsGlowing
		{
			get { return _highlighted; }
		}

		public bool ExclamationActive
		{
			get{ return _exclamationActive; }
			// The trigger is set only when the value changes, so setting the same value again does
			// not replay the in or out animation.
			set
			{
				if (_exclamationActive != value) {
					_exclamationActive = value;
					if(_exclamationActive)
					{
						_exlamAnimation.SetTrigger(_exclamationAnimateIn);
					}
					else
					{
						_exlamAnimation.SetTrigger(_exclamationAnimateOut);
					}
				}
			}
		}
		#endregion Properties

		#region Private Members
		/// <summary>
		/// Camera values
		/// </summary>
		private Transform _camera;

		/// <summary>
		/// Path for the current move: index 0 is the space the token starts on and the last entry
		/// is its destination. Move keeps the caller's list itself rather than a copy.
		/// </summary>
		private List<SpaceBehaviour> _boardSpaces;
		private int _boardSpaceIndex;

		/// <summary>
		/// Seconds per tween: the linear time is used for each intermediate step and the eased time
		/// for the final step onto the destination.
		/// </summary>
		private float _tokenLinearMove = 0.2f;
		private float _tokenEaseMove = 0.3f;

		private Vector3 _holdRotation;
        /// <summary>
        /// if the token is glowing ( can be clicked );
        /// </summary>
        private bool _highlighted;
		/// <summary>
		/// Set in Teleport and read later in the tween and coroutine callbacks to choose between
		/// the flight and jail branches.
		/// </summary>
		private bool _isFlight;

		/// <summary>
		/// Exclamation animation state ids
		/// </summary>
		private int _exclamationAnimateIn;
		private int _exclamationAnimateOut;
		#endregion Private Variables

		#region PublicMemebers
		public Color glowColor;
		public float glowWidth = 0.5f;
        #endregion PublicMembers

        #region Privates
        private float _currentGlowWidth;
		/// <summary>
		/// Applied once per frame, not scaled by frame time: with glowWidth 0.5 the outline takes
		/// about ten frames to fade fully in or out.
		/// </summary>
		private float _fadeSpeed = 0.05f;
		private bool _exclamationActive;
		#endregion Privates

		#region Sounds
		private AudioSource _tokenMoveSound;
		#endregion Sounds

		#region MonoBehaviour
		// Use this for initialization
		void Awake()
		{
			// The token starts with both particle systems silent and an outline width of 0 on
			// every material, so nothing glows until Glow is called.
			_activeParticleSystem.enableEmission = false;
            _activeParticleSystem.gameObject.SetActive(false);
            _explodingParticleSystem.enableEmission = false;
			_currentGlowWidth = 0.0f;
			_highlighted = false;
			foreach(Material m in _renderer.materials)
			{
				m.SetFloat("_Outline", _currentGlowWidth);
			}
			// Hashes are computed once here so the ExclamationActive setter can pass ints to
			// SetTrigger.
			_exclamationAnimateIn = Animator.StringToHash("AnimateIn");
			_exclamationAnimateOut = Animator.StringToHash("AnimateOut");
		}

		/// <summary>
		/// Starts a one-entry path on the given space; _boardSpaceIndex is not reset here.
		/// </summary>
		public void InitializeStartingSpace(SpaceBehaviour space)
		{
			_boardSpaces = new List<SpaceBehaviour>();
			_boardSpaces.Add(space);
		}

		/// <summary>
		/// Updated for the glow animation
		/// </summary>
		void Update () {
			// While highlighted the outline grows by _fadeSpeed each frame until it reaches
			// glowWidth; otherwise it shrinks until it is no longer above 0.
			if (_highlighted)
			{
				if (_currentGlowWidth < glowWidth)
				{
					_currentGlowWidth += _fadeSpeed;
					foreach(Material m in _renderer.materials)
					{
						m.SetFloat("_Outline", _currentGlowWidth);
					}
				}
			}
			else if (_currentGlowWidth > 0)
			{
				_currentGlowWidth -= _fadeSpeed;
				foreach(Material m in _renderer.materials)
				{
					m.SetFloat("_Outline", _currentGlowWidth);
				}
			}
		}

        #endregion MonoBehaviour

        #region Teleport (Jump to Jail) Handler

        /// <summary>
        /// Ends the current space's animation (first playing its effect when a flight leaves an
        /// airport), then resets the path to the single target space at index 0. A flight shrinks
        /// the token to zero scale over 0.5 seconds and passes a TeleportInfo to
        /// TeleportInAnimation; otherwise the jail clip plays and WaitAndCueParticles takes over.
        /// </summary>
        public void Teleport(SpaceBehaviour boardSpace, eBoardSpaceLaneAnchor laneAnchor, float endIdleTime, bool isFlight, int dollyTargetIndex)
		{
			ExclamationActive = false;
			_isFlight = isFlight;
			_holdRotation = transform.localEulerAngles;

			// With no path yet there is no previous space to stop, so the list is only created
			// here; it is cleared and refilled just below either way.
			if(_boardSpaces == null)
			{
				_boardSpaces = new List<SpaceBehaviour>();
				_boardSpaces.Add(boardSpace);
			}
			else 
			{
				if(_isFlight && _boardSpaces[_boardSpaceIndex] is AirportSpaceBehaviour)
				{
					_boardSpaces[_boardSpaceIndex].PerformEffectAnimation(true);
				}
			
				_boardSpaces[_boardSpaceIndex].StopAnimation();
			}
			_boardSpaces.Clear();
			_boardSpaces.Add(boardSpace);
			_boardSpaceIndex = 0;

			Vector3 adjustedStart = boardSpace.GetSpotPosition(TokenSpot.VISIT);

			if(_isFlight)
			{			
				GameController.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.Token_Teleport
					, GameDefines.Audio.Channels.GameplaySfxChannel, false, 1.0f);

				_activeParticleSystem.gameObject.SetActive(false);
				_explodingParticleSystem.gameObject.SetActive(false);
				_trail.SetActive(false);
				LeanTween.scale(gameObject, Vector3.zero, 0.5f)
					.setOnComplete(TeleportInAnimation)
					.setOnCompleteParam(new TeleportInfo()
					{
						position = adjustedStart,
						anchor = laneAnchor,
						endIdleTime = endIdleTime,
						dollyTargetIndex = dollyTargetIndex
					})
					.setEase(LeanTweenType.easeInOutBounce);
			}
			else
			{
				_tokenAnimation.Play("anim_tokenGoToJail02");
				_activeParticleSystem.gameObject.SetActive(false);
				_trail.SetActive(false);
				// Particles are cued three quarters of the way through the clip: a 2-second clip
				// cues them after 1.5 seconds.
				StartCoroutine(WaitAndCueParticles(_tokenAnimation.GetClip("anim_tokenGoToJail02").length * .75f, adjustedStart, laneAnchor, endIdleTime));
			}
		}

		/// <summary>
		/// Takes object because LeanTween's completion parameter is passed that way. It places the
		/// token at the target and sets the camera dolly lane. A flight bursts particles, then
		/// scales back up after a 1-second delay into TeleportComplete, while a separate 1-second
		/// value tween plays the teleport sound through OnTeleportStart. The jail route plays the
		/// arrival clip and calls TeleportComplete once the clip's length has passed.
		/// </summary>
		private void TeleportInAnimation(object info)
		{
			TeleportInfo teleportInfo = info as TeleportInfo;
			if(teleportInfo != null)
			{
				gameObject.transform.position = teleportInfo.position;
				GameController.Instance.CameraAnimator.SetDollyLane((int)teleportInfo.anchor, true);

				if(_isFlight)
				{
					_explodingParticleSystem.gameObject.SetActive(true);
					_explodingParticleSystem.enableEmission = true;
					_explodingParticleSystem.Play();
					LeanTween.scale(gameObject, Vector3.one, 0.5f).setDelay(1.0f)
						.setOnComplete(TeleportComplete)
						.setOnCompleteParam(teleportInfo)
						.setEase(LeanTweenType.easeInOutBounce);

					LeanTween.value(gameObject, 0.0f, 1.0f, 1.0f).setOnComplete(OnTeleportStart);
				}
				else
				{
					// Keeps the saved x and z tilt but sets the yaw to 0.
					transform.localEulerAngles = new Vector3(_holdRotation.x, 0.0f, _holdRotation.z);

					_explodingParticleSystem.gameObject.SetActive(true);
					_explodingParticleSystem.enableEmission = true;
					_explodingParticleSystem.Play();
					_tokenAnimation.Play("anim_tokenGoToJailArrival");
					StartCoroutine(WaitForAnimateIn(_tokenAnimation.GetClip("anim_tokenGoToJailArrival").length, teleportInfo));

					GameController.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.Token_Teleport
						, GameDefines.Audio.Channels.GameplaySfxChannel, false, 1.0f);
				}
			}
			else
			{
				//We don't want to try and wait for the teleport to be complete because there was an issue
				//setting it up so we want to at least continue on the gameplay so they don't get into a 
				//state where the game needs to be restarted
				StartCoroutine(WaitAndNotify(0.0f));
			}
		}

		private void OnTeleportStart()
		{
			GameController.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.Token_Teleport
				, GameDefines.Audio.Channels.GameplaySfxChannel, false, 1.0f);
		}

		/// <summary>
		/// Restores the active particles and trail. A flight also moves the camera to
		/// dollyTargetIndex and runs TokenArrived, while the jail route plays the target space's
		/// effect. Either way Arrived is raised after endIdleTime.
		/// </summary>
		private void TeleportComplete (System.Object teleportInfo)
		{
			TeleportInfo info = teleportInfo as TeleportInfo;
			if(_isFlight)
			{
				GameController.Instance.CameraAnimator.TriggerAnimationSegment(info.dollyTargetIndex, 0.0f, null);
			}

			_explodingParticleSystem.enableEmission = false;
			_activeParticleSystem.gameObject.SetActive(true);
			_trail.SetActive(true);

			if(_isFlight)
			{
				TokenArrived();
			}
			else
			{
				_boardSpaces[_boardSpaceIndex].PerformEffectAnimation(true);
			}
			StartCoroutine(WaitAndNotify(info.endIdleTime));
		}

		private IEnumerator WaitAndCueParticles(float delay, Vector3 position, eBoardSpaceLaneAnchor laneAnchor, float endIdleTime)
		{
			yield return new WaitForSeconds(delay);
			_explodingParticleSystem.gameObject.SetActive(true);
			_explodingParticleSystem.enableEmission = true;
			_explodingParticleSystem.Play ();
			// Waits half the particle system's duration: a 2-second system hands off after 1
			// second.
			StartCoroutine(WaitForParticlesToComplete(_explodingParticleSystem.duration * .5f, position, laneAnchor, endIdleTime));
		}

		private IEnumerator WaitForParticlesToComplete(float delay, Vector3 position, eBoardSpaceLaneAnchor laneAnchor, float endIdleTime)
		{
			yield return new WaitForSeconds(delay);
			_explodingParticleSystem.enableEmission = false;
			_explodingParticleSystem.gameObject.SetActive(false);
			// The jail route builds its TeleportInfo without dollyTargetIndex, which only the
			// flight branch reads.
			TeleportInAnimation( new TeleportInfo() { position = position, anchor = laneAnchor, endIdleTime = endIdleTime });
		}

		private IEnumerator WaitForAnimateIn(float animationLength, TeleportInfo teleportInfo)
		{
			yield return new WaitForSeconds(animationLength);
			TeleportComplete(teleportInfo);
		}

		#endregion

		#region Move Handler
		/// <summary>
		/// Needs at least two entries, since index 1 is read and MoveTokenForward steps to it
		/// first. The camera segment index is the start id mod 10 plus the number of steps minus
		/// one, and stays -1 when the first two ids are both 10. For example, a start id of 23 with
		/// 5 entries gives 3 + 3 = 6.
		/// </summary>
		public void Move(List<SpaceBehaviour> boardSpaces)
		{
			ExclamationActive = false;
			_holdRotation = transform.localEulerAngles;
			_boardSpaces = boardSpaces;
			_boardSpaceIndex = 0;

			int linearTo = -1;
			if(_boardSpaces[0].id != 10 || _boardSpaces[1].id != 10)
			{
				linearTo =_boardSpaces[0].id % 10;
				linearTo += _boardSpaces.Count - 2;
			}

			float positionAdjust = 0.5f;
			float adjustedValue = 0.0f;
			// The camera offset adds 0.2 for each space before the first corner. Four such steps
			// give 0.8 minus 0.5, so 0.3; two steps give 0.4, which is below 0.5, so 0.
			if(_boardSpaces.Count > 1)
			{
				for(int i=1; i < _boardSpaces.Count; i++)
				{
					if(_boardSpaces[i].isCornerSpace)
						break;

					adjustedValue += _tokenLinearMove;
				}
			}
			if(adjustedValue > positionAdjust)
			{
				adjustedValue -= positionAdjust;
			}
			else if (adjustedValue < positionAdjust)
			{
				adjustedValue = 0.0f;
			}

			_camera = GameController.Instance.CameraAnimator.cameraDolly.transform;
			GameController.Instance.CameraAnimator.TriggerAnimationSegment(linearTo, adjustedValue,
				CameraAnimationCompleted);

			//if we by some chance issued a move while we already had a list of board space don't crash

			if(_boardSpaces != null)
				_boardSpaces[_boardSpaceIndex].StopAnimation();
			
			// The looping move sound is kept so TokenArrived can stop it.
			_tokenMoveSound = GameController.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.PLAYER_LOOP_MOVE
				, GameDefines.Audio.Channels.SfxChannel, true, 1.0f);

			MoveTokenForward();
		}
			
		/// <summary>
		/// Moves one spot
		/// </summary>
		void MoveTokenForward()
		{
			// Increments first, so each call targets the next space. Intermediate spaces turn the
			// token toward the space, play its pass-through animation, raise PassGo for a Go space
			// and tween linearly back into this method. The last space raises FreeParking for a
			// parking space and eases into TokenArrived.
			_boardSpaceIndex++;
			Vector3 position = _boardSpaces[_boardSpaceIndex].GetSpotPosition(TokenSpot.VISIT);

			if(_boardSpaceIndex < _boardSpaces.Count-1)
			{
				transform.LookAt(position);
				_boardSpaces[_boardSpaceIndex].PerformPassThroughAnimation();
				if(_boardSpaces[_boardSpaceIndex] is GoSpaceBehaviour && PassGo != null)
				{
					PassGo();
				}
				LeanTween.move(gameObject,position,_tokenLinearMove).setOnComplete(MoveTokenForward).setEase(LeanTweenType.linear);
			}
			else if(_boardSpaceIndex < _boardSpaces.Count-0)
            {
				if(_boardSpaces[_boardSpaceIndex] is ParkingSpaceBehaviour && FreeParking != null)
				{
					FreeParking();
				}
				LeanTween.move(gameObject,position,_tokenEaseMove).setOnComplete(TokenArrived).setEase(LeanTweenType.easeOutQuad);
			}
		}

		#endregion Move Handler

		#region Start Turn/Park Token

		public void StartTurn(Vector3 startingPos)
		{
			gameObject.transform.localPosition = startingPos;
		}

		/// <summary>
		/// Clears the glow and exclamation, moves the token to the local parking position and stops
		/// the current space's animation.
		/// </summary>
		public void ParkToken(Vector3 parkingPos)
		{
			StopGlow ();
			ExclamationActive = false;
			gameObject.transform.localPosition = parkingPos;
			if(_boardSpaces != null)
				_boardSpaces[_boardSpaceIndex].StopAnimation ();
		}

		#endregion Start Turn / Park Token

		#region Token Arrived Event

		/// <summary>
		/// Plays the landing animation, raises PassGo again when the token lands on Go, and turns
		/// the token to the space's yaw while keeping the saved tilt. It then swaps the loop sound
		/// for the end sound and plays the arrival clip. It does not raise Arrived.
		/// </summary>
		void TokenArrived()
		{
			float y = 0;

			if(_boardSpaces != null)
			{ 
				_boardSpaces[_boardSpaceIndex].StartLandOnAnimation();
				if(_boardSpaces[_boardSpaceIndex] is GoSpaceBehaviour && PassGo != null)
				{
					PassGo();
				}
				y = _boardSpaces[_boardSpaceIndex].gameObject.transform.localEulerAngles.y;
			}
			transform.localEulerAngles = new Vector3(_holdRotation.x, y, _holdRotation.z);

			if(_tokenMoveSound != null)
			{
				_tokenMoveSound.Stop();
				_tokenMoveSound = null;
			}
			GameController.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.PLAYER_END_MOVE
				, GameDefines.Audio.Channels.GameplaySfxChannel, false, 1.0f);
			_tokenAnimation.Play("anim_tokenArrival");
		}

		/// <summary>
		/// For a move, Arrived is timed from the camera, two seconds after its segment ends,
		/// regardless of when the token's tweens finish.
		/// </summary>
		private void CameraAnimationCompleted()
		{
			StartCoroutine(WaitAndNotify(2.0f));
		}

		/// <summary>
		/// The null check skips raising Arrived when nothing is subscribed.
		/// </summary>
		private IEnumerator WaitAndNotify(float delay)
		{
			yield return new WaitForSeconds(delay);
			AiClient.Print("3D Token Arrived: " + gameObject.name);
			if (Arrived != null)
			{
				Arrived();
			}
		}

		#endregion ToekArrived Event

		#region Turn Glow

		/// <summary>
		/// Resets the outline width to 0 and sets the glow color on every material, so Update then
		/// fades the outline in from zero. It also shows the exclamation, active particles,
		/// start-turn clip and trail.
		/// </summary>
		public void Glow()
		{
			ExclamationActive = true;
			foreach(Material m in _renderer.materials)
			{
				_currentGlowWidth = 0.0f;
				m.SetColor("_GlowColor", glowColor);
				m.SetFloat("_Outline", _currentGlowWidth);
			}
			_highlighted = true;

			_activeParticleSystem.gameObject.SetActive(true);
			_activeParticleSystem.enableEmission = true;
			_tokenAnimation.Play("anim_tokenStartTurn");
			_trail.SetActive(true);
		}

		/// <summary>
		/// Reverses Glow except for the exclamation; Update then fades the outline down to zero.
		/// </summary>
		private void StopGlow()
		{
			_highlighted = false;

			_activeParticleSystem.enableEmission = false;
			_activeParticleSystem.gameObject.SetActive(false);
			_tokenAnimation.Play("anim_tokenEndTurn");
			_trail.SetActive(false);
		}
		#endregion Turn Glow

		#region Exclamation Animation
		private int CurrentExclamationState()
		{
			
			AnimatorStateInfo animState = _exlamAnimation.GetCurrentAnimatorStateInfo (0);
			return animState.GetHashCode ();
		}
		#endregion Exclamation Animation
	}
}
