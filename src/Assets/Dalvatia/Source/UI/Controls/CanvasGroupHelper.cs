using UnityEngine;

namespace Assets.Dalvatia.Source.UI.Controls
{
	/// <summary>
	/// A panel faded as a whole through its CanvasGroup (added if the object has none).
	/// </summary>
	public class CanvasGroupHelper : MonoBehaviour
	{
		private CanvasGroup _canvasGroup;

		public CanvasGroup canvasGroup
		{
			get
			{
				if (_canvasGroup == null)
				{
					_canvasGroup = GetComponent<CanvasGroup>();
				}
				if (_canvasGroup == null)
				{
					_canvasGroup = gameObject.AddComponent<CanvasGroup>();
				}
				return _canvasGroup;
			}
		}
	}
}
