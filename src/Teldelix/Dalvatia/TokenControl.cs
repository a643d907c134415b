using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia
{
	/// <summary>
	/// A player's token as shown in the UI: its image, its animator (on the same object) and an AI badge.
	/// </summary>
	public class TokenControl : MonoBehaviour
	{
		[SerializeField] private Image _tokenImage;
		[SerializeField] private GameObject _aiBadge;

		public Image TokenImage
		{
			get { return _tokenImage; }
		}

		public Animator TokenAnimator
		{
			get { return GetComponent<Animator>(); }
		}

		public void EnableAIBadge(bool enable)
		{
			_aiBadge.SetActive(enable);
		}
	}
}
