// Stand-in for UnityEngine.CanvasGroup and UnityEngine.ICanvasRaycastFilter (Unity engine).
namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		[SerializeField] private float _alpha = 1f;

		public float alpha
		{
			get { return _alpha; }
			set { _alpha = Mathf.Clamp01(value); }
		}
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}
}
