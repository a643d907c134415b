using System.Collections;
using System.Collections.Generic;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Models;
using UnityEngine;

namespace Teldelix.Dalvatia
{
	/// <summary>
	/// Holds information about a particular camera animation including: 
	/// <para>...how long to wait to play the animation</para>
	/// <para>...what animation clip to use</para>
	/// <para>...where the camera should focus</para>
	/// <para>...how long each segment of the animation should take</para>
	/// <para>...which ease curve should be used for the camera movement</para>
	/// </summary>
	[System.Serializable]
	public class CameraAnimationSegment
	{
		
		/// <summary>
		/// How long to wait before playing the animation.
		/// </summary>
		public float startDelay;
		
		/// <summary>
		/// The animation clip.
		///	</summary>
		public AnimationClip animationClip;
		
		/// <summary>
		/// The target the camera should face when it is finished moving.
		/// </summary>
		public Transform target;
		
		/// <summary>
		/// If animationClip is null, source and end positions for spline creation are created using stopHeight and stopDistance.
		/// <para>How much above the camera pivot and target should the end position be. Set to 0 for no height.</para>
		/// </summary>
		public float stopHeight = 10;
		
		/// <summary>
		/// If animationClip is null, source and end positions for spline creation are created using stopHeight and stopDistance.
		/// <para>How far back from the target should the end position be. Set to 0 for no distance.</para>
		/// </summary>
		public float stopDistance = 5;
		
		/// <summary>
		/// The time of the animation.
		/// </summary>
		public float time = 1;
		
		/// <summary>
		/// The camera move ease curve.
		/// </summary>
		public AnimationCurve easeCurve;
		
		/// <summary>
		/// The additional spline positions.
		/// </summary>
		public Transform[] additionalSplinePositions;
		
		/// <summary>
		/// The orient target array.
		/// </summary>
		public OrientTarget[] orientTargets;
	}
	
	/// <summary>
	/// This class handles camera animation.
	/// </summary>
	public class CameraAnimatorController : MonoBehaviour
	{
		
		/// <summary>
		/// Called when an intro animation has completed.
		/// </summary>
		public event System.Action<GameData> IntroAnimationComplete;
		
		/// <summary>
		/// rootPivot carries the intro clip and lane placement. cameraDolly follows it and carries
		/// segment clips and spline moves.
		/// </summary>
		public Transform rootPivot;
		public Transform[] pivotLanes;
		public Transform[] pivotLanes4x3;
		public Transform cameraDolly;
		
		public List<CameraAnimationSegment> animationSegments;
		
		//when animating to a lane, this is the current lane.
		private int _currentPivotLaneIndex = 0;
		/// <summary>
		/// This field is declared but is never filled or read in this class.
		/// </summary>
		private Dictionary<string,CameraAnimationSegment> _segments;
		
		//this will be used to set up some properties for 3:4
		private eAspectRatio _aspectRatio = eAspectRatio.SIXTEEN_NINE;
		private enum eAspectRatio
		{
			SIXTEEN_NINE,
			SIXTEEN_TEN,
			THREE_TWO,
			FOUR_THREE
		}

        public float sourceCameraAngle = 46;
        public AnimationClip introCameraAnimationClip;
		
		/// <summary>
	    /// Objects initialization.
	    /// </summary>
		protected void Start()
		{
			GameObject gameplayCamGO = GameObject.FindGameObjectWithTag("GameplayCamera");
			if (gameplayCamGO != null)
			{
				Camera gameplayCam = gameplayCamGO.GetComponent<Camera>();
				if (gameplayCam != null)
				{
					// The thresholds read the gameplay camera once at start: 16:9 gives 1.78 and
					// maps to SIXTEEN_NINE, 3:2 gives 1.5, and 4:3 gives 1.33 and falls to
					// FOUR_THREE. SIXTEEN_TEN is never chosen.
					if (gameplayCam.aspect >= 1.7f)
					{
						_aspectRatio = eAspectRatio.SIXTEEN_NINE;
					}
					else if (gameplayCam.aspect >= 1.5f)
					{
						_aspectRatio = eAspectRatio.THREE_TWO;
					}
					else
					{
						_aspectRatio = eAspectRatio.FOUR_THREE;
					}
				}
			}
		}
		
		/// <summary>
		/// Plays the intro animation which was assigned to introCameraAnimationClip.
		/// <para>If no intro camera animation clip has been assigned, nothing is played.</para>
		/// </summary>
		/// <param name="completeCallback">Complete callback.</param>
		/// <param name="gameData">Game data.</param>
		public void PlayCameraIntro(System.Action<GameData> completeCallback, GameData gameData)
		{
			if (introCameraAnimationClip != null)
			{
				// Both transforms are zeroed so the intro clip starts from a fixed pose.
				rootPivot.localPosition = Vector3.zero;
				rootPivot.localEulerAngles = Vector3.zero;
				cameraDolly.localPosition = Vector3.zero;
				cameraDolly.localEulerAngles = Vector3.zero;
				
				if (_aspectRatio == eAspectRatio.FOUR_THREE)
				{
					// On 4:3 screens the pivot is offset so the board stays framed.
					rootPivot.localPosition += new Vector3(.43f,4.5f,0);
				}

                //PLAY ANIMATION CLIP
                Animation anim = rootPivot.GetComponent<Animation>();
                anim.AddClip(introCameraAnimationClip, introCameraAnimationClip.name);
                anim.clip = introCameraAnimationClip;
                anim.Play();

                //ANIMATION COMPLETE CALLBACK
                if (completeCallback != null)
                {
                    // Completion is timed by clip length, not by a check on the animation. With no
                    // callback, neither cleanup nor IntroAnimationComplete runs.
                    StartCoroutine(WaitForAnimationComplete(anim.clip.length, completeCallback, gameData));
                }
			}
		}
		
		private IEnumerator WaitForAnimationComplete(float delay, System.Action<GameData> completeCallback, GameData gameData)
		{
			yield return new WaitForSeconds(delay);
			
			Animation anim = rootPivot.GetComponent<Animation>();
			anim.clip = null;
			// The clip is detached so it does not replay or linger on the pivot's Animation.
			anim.RemoveClip(introCameraAnimationClip);
			
			if (completeCallback !=  null)
			{
				completeCallback(gameData);
			}
			if (this.IntroAnimationComplete != null)
			{
				this.IntroAnimationComplete(gameData);
			}
		}
		
		/// <summary>
		/// Sets the lane of the dolly.
		/// </summary>
		/// <param name="laneIndex">Lane index.</param>
		/// <param name="animate">Should the camera animate back to its default post-intro orientation, or should it appear there instantly?</param>
		public void SetDollyLane(int laneIndex, bool animate = false)
		{
			// Out-of-range lanes are ignored, and only pivotLanes is checked.
			if (laneIndex >= 0 && laneIndex < pivotLanes.Length)
			{
				_currentPivotLaneIndex = laneIndex;
				
				if (animate)
				{
					LeanTween.move(rootPivot.gameObject, pivotLanes[_currentPivotLaneIndex].position, 1)
						.setEase(LeanTweenType.easeOutQuad);
					LeanTween.rotate(rootPivot.gameObject, pivotLanes[_currentPivotLaneIndex].localEulerAngles, 1)
						.setEase(LeanTweenType.easeOutQuad);
                    LeanTween.move(cameraDolly.gameObject, pivotLanes[_currentPivotLaneIndex].position, 1)
						.setEase(LeanTweenType.easeOutQuad);
                    // The dolly keeps the lane's yaw and roll but takes sourceCameraAngle as its
                    // pitch.
                    LeanTween.rotate(cameraDolly.gameObject, new Vector3(sourceCameraAngle, pivotLanes[_currentPivotLaneIndex].localEulerAngles.y, pivotLanes[_currentPivotLaneIndex].localEulerAngles.z), 1)
						.setEase(LeanTweenType.easeOutQuad);
                    GameController.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.ZoomCamera, GameDefines.Audio.Channels.GameplaySfxChannel, false, 1);
                }
				else
				{
					rootPivot.position = pivotLanes[_currentPivotLaneIndex].position;
					rootPivot.rotation = pivotLanes[_currentPivotLaneIndex].rotation;
					cameraDolly.position = rootPivot.position;
                    cameraDolly.eulerAngles = new Vector3(sourceCameraAngle, rootPivot.eulerAngles.y, rootPivot.eulerAngles.z);
                 }
			}
		}
		
		/// <summary>
		/// Sets the dolly world position.
		/// </summary>
		/// <param name="position">Position.</param>
		/// <param name="rotation">Rotation.</param>
		public void SetDollyWorldPosition(Vector3 position, Vector3 rotation)
		{
			rootPivot.position = position;
			rootPivot.eulerAngles = rotation;
			cameraDolly.position = rootPivot.position;
			cameraDolly.eulerAngles = rotation;
		}
		
		/// <summary>
		/// Triggers the animation.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="startDelay">Start delay.</param>
		/// <param name="animationCompleteCallback">Animation complete callback.</param>
		public void TriggerAnimationSegment(int index, float startDelay, System.Action animationCompleteCallback)
		{
			// An index of -1 selects the last segment.
			if (index == -1)
			{
				index = this.animationSegments.Count - 1;
			}
			
			if (index >= 0 && index < this.animationSegments.Count)
			{
				StartCoroutine(WaitStartTime(this.animationSegments[index], startDelay, animationCompleteCallback));
			}
		}
		
        private IEnumerator WaitStartTime(CameraAnimationSegment segment, float delay, System.Action animationCompleteCallback)
		{
			if (segment != null)
			{		
				// The caller's delay runs first, then the segment's own startDelay, so the two add
				// up.
				if (delay > 0)
				{
					yield return new WaitForSeconds(delay);
				}
				
				if (segment.startDelay > 0)
				{
					yield return new WaitForSeconds(segment.startDelay);
				}
				
				AnimateSegment(segment, animationCompleteCallback);
			}
		}
		
		private void AnimateSegment(CameraAnimationSegment segment, System.Action animationCompleteCallback)
		{
			if (segment.animationClip != null)
			{
                //From now on, if an animationClip is defined with a Camera Animation Segment, this should be destined for the cameraDolly.

                //PLAY ANIMATION CLIP
                Animation anim = cameraDolly.GetComponent<Animation>();
                anim.AddClip(segment.animationClip, segment.animationClip.name);
                anim.clip = segment.animationClip;
                anim.Play();

                if (animationCompleteCallback != null)
                {
                    LeanTween.delayedCall(segment.animationClip.length, animationCompleteCallback);
                }
            }
			else
			{
				// The duplicated first and last points act as spline control points. The start is
				// always local zero, so the move runs from the parent's origin, not from where the
				// dolly currently is.
				List<Vector3> points = new List<Vector3>(){Vector3.zero,Vector3.zero};
				
				//LOCAL POSITIONS OF ANY ADDITIONAL SPLINE POSITIONS
				if (segment.additionalSplinePositions != null)
				{
					foreach (Transform t in segment.additionalSplinePositions)
					{
						points.Add(t.localPosition);
					}
				}
				
				//STOP DISTANCE VECTOR
				Vector3 stopDistanceVector = rootPivot.localRotation * (segment.target.forward * segment.stopDistance);
				// Each component is made positive, and the z component is negated when the
				// distance is zero or negative. So the end point always sits behind the target on
				// x and y whatever the target's facing. For example, a forward of (0,0,1) and a
				// distance of 5 end at target + (0, stopHeight, -5).
				if (segment.stopDistance > 0)
				{
					stopDistanceVector = new Vector3(Mathf.Abs(stopDistanceVector.x),
						Mathf.Abs(stopDistanceVector.y),
						Mathf.Abs(stopDistanceVector.z));	
				}
				else
				{
					stopDistanceVector = new Vector3(Mathf.Abs(stopDistanceVector.x),
						Mathf.Abs(stopDistanceVector.y),
						Mathf.Abs(stopDistanceVector.z)*-1);	
				}
				
				Vector3 secondLastPoint = segment.target.localPosition + new Vector3(0,segment.stopHeight,0) - 
					stopDistanceVector;
				points.AddRange(new Vector3[]{secondLastPoint,secondLastPoint});
				
				if (animationCompleteCallback != null)
				{	
					// The ease curve is assigned onto the tween after it is created.
					LeanTween.moveSplineLocal(cameraDolly.gameObject, points.ToArray(), segment.time)
						.setOnComplete(animationCompleteCallback)
						.animationCurve = segment.easeCurve;
				}
				else
				{
					LeanTween.moveSplineLocal(cameraDolly.gameObject, points.ToArray(), segment.time)
						.animationCurve = segment.easeCurve;
				}
				
				//ORIENTATION
				if (segment.orientTargets != null && segment.orientTargets.Length > 0)
				{
					// Each orient target runs as its own coroutine, so overlapping turns compete
					// for the dolly's yaw.
					foreach (OrientTarget targ in segment.orientTargets)
					{
						StartCoroutine(OrientToPivot(targ));
					}
				}
			}
		}
		
		private IEnumerator OrientToPivot(OrientTarget orientTarget)
		{
			if (orientTarget.turnDelay > 0)
			{
				yield return new WaitForSeconds(orientTarget.turnDelay);
			}
			
            // The start angle is read after turnDelay, not when the segment starts.
            float startingRotation = cameraDolly.localEulerAngles.y;

			float endRotation = 0;
			
			if (orientTarget.target == null)
			{
				switch (orientTarget.orientTowards)
				{
				case OrientTarget.eOrientTowards.UP:
					endRotation = 0;
					break;
				case OrientTarget.eOrientTowards.DOWN:
					endRotation = 180;
					break;
				case OrientTarget.eOrientTowards.LEFT:
					endRotation = 270;
					break;
				case OrientTarget.eOrientTowards.RIGHT:
					endRotation = 90;
					break;
				}
			}
			else
			{
				endRotation = orientTarget.target.localEulerAngles.y;
			}
			
			float timeElapsed = 0;
			while (timeElapsed < orientTarget.turnTime)
			{
				// LerpAngle takes the shortest way round, so turning from 350 to 0 goes 10
				// degrees. The final angle is set once the loop ends.
				float rotation = Mathf.LerpAngle(startingRotation,endRotation,orientTarget.easeCurve.Evaluate(timeElapsed/orientTarget.turnTime));
				
				timeElapsed += Time.deltaTime;
                cameraDolly.localRotation = Quaternion.Euler(
                    cameraDolly.localEulerAngles.x,
                    rotation,
                    cameraDolly.localEulerAngles.z);
				
				yield return null;
			}

            cameraDolly.localRotation = Quaternion.Euler(
                cameraDolly.localEulerAngles.x,
                Mathf.LerpAngle(startingRotation, endRotation, orientTarget.easeCurve.Evaluate(1f)),
                cameraDolly.localEulerAngles.z);
		}
		
	}
}
