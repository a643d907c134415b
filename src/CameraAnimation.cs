/*
 * Moves a camera rig along a token's path across the board using LeanTween. FollowToken works out
 * tween durations from the number of path points and the per-step timings. It reads the final
 * point's board edge to set the pivot's target yaw and the zoomed-in x, then starts position,
 * rotation and pivot tweens together. A path that turns a corner and continues past it goes
 * through a midpoint pose, which StepForward completes. Once the pivot tween ends and one more
 * second passes, Complete is raised.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraAnimation : MonoBehaviour {

	public event Action Complete;

	/// <summary>
	/// Edge thresholds: TOP and BOTTOM are compared with z, RIGHT and LEFT with x, and a position
	/// beyond one lies on that edge's row.
	/// </summary>
	private static float BOARD_TOP = -22f;
	private static float BOARD_BOTTOM = 22f;
	private static float BOARD_RIGHT = -22f;
	private static float BOARD_LEFT = 22f;

	private static Vector3 BOARD_TOP_ROTATION = new Vector3(0f, 180f, 0f);
	private static Vector3 BOARD_BOTTOM_ROTATION = new Vector3(0f, 360f, 0f);
	private static Vector3 BOARD_RIGHT_ROTATION = new Vector3(0f, 270f, 0f);
	private static Vector3 BOARD_LEFT_ROTATION = new Vector3(0f, 90.001f, 0f);

	[SerializeField]
	private Vector3 _zoomedInPosition = new Vector3(0f, 9.93f, 30.84f);

	[SerializeField]
	private Vector3 _zoomedInRotation = new Vector3(41.39981f, 180f, 0f);

	[SerializeField]
	private LeanTweenType _easingType = LeanTweenType.easeInCubic;

	[SerializeField]
	private GameObject _cameraPivot;

	[SerializeField]
	private Vector3 _zoomOutRotation = new Vector3(54.19836f, 180f, 0f);

	[SerializeField]
	private Vector3 _zoomOutPosition = new Vector3(0f, 38.55f, 35.34f);

	/// <summary>
	/// Fraction of the computed animation length to wait before tweens start; FollowToken clamps it
	/// into 0..1.
	/// </summary>
	[SerializeField]
	private float _animationDelay;

	/// <summary>
	/// Multiplier on every tween duration; FollowToken replaces zero or negative values with 1.
	/// </summary>
	[SerializeField]
	private float _animationRelativeLength;

	private Camera _camera;
	private List<Vector3> _movePoints;
	private Vector3 _beginRotation;
	private Vector3 _endRotation;
	private int _moveLength;
	private int _moveProgress;
	private float[] _moveTime;
	private float _animationLength;

	//managing point collecting
	private int[] _midpoints;
	/// <summary>
	/// Intermediate pose target for the two-stage move, before StepForward continues to
	/// _zoomedInPosition.
	/// </summary>
	private Vector3 _zoomMidpoint = new Vector3(0f, 23.57f, 41.63f);

	void Awake() {
		_camera = GetComponent<Camera>();
	}

	public void FollowToken(List<Vector3> points, float[] moveTime) {
		_midpoints = new int[2];

		// define points class is using.
		List<Vector3> corners = GetCorners(points);

		// define the time settings
		_moveTime = moveTime;

		// begin
		_beginRotation = _cameraPivot.transform.localEulerAngles;
		_moveProgress = 0;
		_movePoints = points;
		_moveLength = points.Count;

		// Example: moveTime {0.5, 0.3, 0.4}, four points and a relative length of 1 give 0.5 + 0.3
		// * 2 + 0.4 = 1.5 seconds; moveTime needs at least three entries.
		_animationLength = (moveTime[0] + moveTime[1] * Math.Abs(_moveLength - 2) + moveTime[2]) * _animationRelativeLength;

		// establish some details
		RotationBasedOnPosition(_movePoints[_moveLength - 1]);

		if (_animationDelay < 0f) {
			_animationDelay = 0f;
		}

		if (_animationDelay > 1f) {
			_animationDelay = 1f;
		}

		if (_animationRelativeLength <= 0f) {
			_animationRelativeLength = 1f;
		}

		// Two-stage move when a corner has points after it: with _midpoints {2, 2} and the timings
		// above, the midpoint leg lasts 0.5 + 1 * 0.3 = 0.8 seconds while the total shrinks to 1.5
		// * 0.65 = 0.975.
		if (corners.Count > 0 && _midpoints[1] > 0) {
			float time = (moveTime[0] + (_midpoints[0] - 1) * moveTime[1]) * _animationRelativeLength;
			_animationLength *= 0.65f;
			LeanTween.moveLocal(gameObject, _zoomMidpoint, time).setDelay(_animationLength * _animationDelay).setOnComplete(StepForward);
			LeanTween.rotateLocal(gameObject, _zoomedInRotation, _animationLength).setDelay(_animationLength * _animationDelay);
		}
		else {
			LeanTween.moveLocal(gameObject, _zoomedInPosition, _animationLength).setDelay(_animationLength * _animationDelay).setEase(_easingType);
			LeanTween.rotateLocal(gameObject, _zoomedInRotation, _animationLength).setDelay(_animationLength * _animationDelay).setEase(_easingType);
		}

		LeanTween.rotateLocal(_cameraPivot, _endRotation, _animationLength).setDelay(_animationLength * _animationDelay).setOnComplete(CameraAnimationComplete);
	}

	private void StepForward() {
		_moveProgress++;
		// With four points and _midpoints[0] of 2 this is (4 - 2 - 1) * 0.5 = 0.5 seconds.
		float time = (_moveLength - _midpoints[0] - 1) * _moveTime[0] * _animationRelativeLength;
		LeanTween.moveLocal(gameObject, _zoomedInPosition, time);
	}

	private void CameraAnimationComplete() {
		// Tweening the pivot to its own position changes nothing visible and only delays
		// SendEndAction by one second.
		LeanTween.moveLocal(_cameraPivot, _cameraPivot.transform.localPosition, 1f).setOnComplete(SendEndAction);
	}

	private void SendEndAction() {
		if (Complete != null) {
			Complete();
		}
	}

	public void ResetCamera(Vector3 tokenPosition) {
		gameObject.transform.localEulerAngles = _zoomOutRotation;
		gameObject.transform.localPosition = _zoomOutPosition;
		RotationBasedOnPosition(tokenPosition);
		_cameraPivot.transform.localEulerAngles = _endRotation;
	}

	private void RotationBasedOnPosition(Vector3 position) {
		// Edges are tested in this order, so a point past two thresholds takes the first match; if
		// none matches, _endRotation and _zoomedInPosition.x keep their previous values.
		if (position.z > BOARD_BOTTOM) {
			// Setting to 0 makes rotation animation long way around.
			if (_cameraPivot.transform.localEulerAngles.y == 0f) {
				_endRotation = new Vector3(0f, 0.001f, 0f);
			}
			else {
				_endRotation = BOARD_BOTTOM_ROTATION;
			}

			// The zoomed-in x tracks the token's coordinate along this edge, negated on edges
			// where the pivot's yaw reverses that axis.
			_zoomedInPosition.x = position.x;
		}
		else if (position.x > BOARD_LEFT) {
			_endRotation = BOARD_LEFT_ROTATION;
			_zoomedInPosition.x = position.z * -1;
		}
		else if (position.z < BOARD_TOP) {
			_endRotation = BOARD_TOP_ROTATION;
			_zoomedInPosition.x = position.x * -1;
		}
		else if (position.x < BOARD_RIGHT) {
			_endRotation = BOARD_RIGHT_ROTATION;
			_zoomedInPosition.x = position.z;
		}

		// Setting to 0 makes rotation animation long way around.
		if (_cameraPivot.transform.localEulerAngles.y == 0f) {
			_cameraPivot.transform.localEulerAngles = new Vector3(0f, 0.001f, 0f);
		}
	}

	/// <summary>
	/// Fills the _midpoints that FollowToken zeroes: each point adds to index 0 until a corner is
	/// recorded, then to index 1, so index 0 includes the first corner. A corner lies beyond 20 on
	/// both x and z.
	/// </summary>
	private List<Vector3> GetCorners(List<Vector3> positions) {
		List<Vector3> hitCorners = new List<Vector3>();

		for (int i = 0; i < positions.Count; i++) {
			if (hitCorners.Count > 0) {
				_midpoints[1]++;
			}
			else {
				_midpoints[0]++;
			}

			if (Math.Abs(positions[i].x) > 20) {
				if (Math.Abs(positions[i].z) > 20) {
					hitCorners.Add(positions[i]);
				}
			}
		}

		return hitCorners;
	}
}
