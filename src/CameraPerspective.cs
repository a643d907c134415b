/*
 * Shifts the camera's view sideways each frame, in the editor as well as in play, by replacing its
 * projection with an off-center perspective matrix. LateUpdate resets the projection to its
 * default. SetVanishingPoint then reads the near-plane size from that default matrix and passes a
 * shifted frustum to PerspectiveOffCenter, which builds the matrix.
 */
using UnityEngine;

[ExecuteInEditMode()]
[RequireComponent (typeof (Camera))]
public class CameraPerspective : MonoBehaviour
{
	[SerializeField]
	private float _offset;
	
	private Camera _camera;
	
	void Awake()
	{
		_camera = GetComponent<Camera>();
	}
	
	void LateUpdate()
	{
		if(_camera == null)
		{
			_camera = GetComponent<Camera>();
		}
		
		// Once projectionMatrix has been set, the camera no longer rebuilds it from field of view
		// and aspect, so resetting first keeps the sizes below current.
		_camera.ResetProjectionMatrix();
		
		SetVanishingPoint (_camera, new Vector2 (_offset, 0f));
	}

	void SetVanishingPoint (Camera cam, Vector2 perspectiveOffset)
	{
		Matrix4x4 e = cam.projectionMatrix;
		// m00 equals 2*near divided by the near-plane width, so ls recovers that width; ts
		// recovers the height from m11 in the same way.
		float ls = 2f * cam.nearClipPlane / e.m00;
		float ts = 2f * cam.nearClipPlane / e.m11;
 
		// The frustum keeps its size but slides by the offset, e.g. width 2 and offset 0.5 give
		// left -1.5 and right 0.5.
		float left = -ls / 2 - perspectiveOffset.x;
		float right = left + ls;
		float bottom = -ts / 2 - perspectiveOffset.y;
		float top = bottom + ts;
 		cam.projectionMatrix = PerspectiveOffCenter(left, right, bottom, top, cam.nearClipPlane, cam.farClipPlane);
	}

	static Matrix4x4 PerspectiveOffCenter (float left, float right, float bottom, float top, float near, float far)
	{
		float x = 2.0f * near / (right - left);
		float y = 2.0f * near / (top - bottom);
 
		float a = (right + left) / (right - left);
		float b = (top + bottom) / (top - bottom);
		float c = -(far + near) / (far - near);
		float d = -(2.0f * far * near) / (far - near);
		float e = -1.0f;  
 
		Matrix4x4 m = new Matrix4x4();
		m[0,0] = x;  m[0,1] = 0;  m[0,2] = a;  m[0,3] = 0;
		m[1,0] = 0;  m[1,1] = y;  m[1,2] = b;  m[1,3] = 0;
		m[2,0] = 0;  m[2,1] = 0;  m[2,2] = c;  m[2,3] = d;
		m[3,0] = 0;  m[3,1] = 0;  m[3,2] = e;  m[3,3] = 0;
        return m;
	}
}
