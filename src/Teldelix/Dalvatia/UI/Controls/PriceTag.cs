using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Controls
{
	/// <summary>
	/// A visitor fee tag; an owned location's tag also carries the owner's token.
	/// </summary>
	public class PriceTag : MonoBehaviour
	{
		[SerializeField] private Text _rentText;
		[SerializeField] private Transform _tokenContainer;

		private GameObject _token;

		public void Initialize(int rent)
		{
			_rentText.text = "¢" + rent;
		}

		/// <summary>
		/// The token is the animator's object (a TokenControl instance); the tag keeps it until the next one.
		/// </summary>
		public void Initialize(int rent, Animator tokenAnimator)
		{
			Initialize(rent);
			if (_token != null)
			{
				Destroy(_token);
			}
			_token = tokenAnimator.gameObject;
			_token.transform.SetParent(_tokenContainer, false);
		}
	}
}
