using System;
using System.Collections.Generic;
using Teldelix.Dalvatia.Behaviours;
using Teldelix.Dalvatia.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Controls
{
	/// <summary>
	/// One space of the 2D board map: the tokens standing on it, its owner's token, a highlight when
	/// it can be picked, and a tap that reports its id.
	/// </summary>
	public class BoardMapSpace : MonoBehaviour
	{
		[SerializeField] private int _id;
		[SerializeField] private MapSpaceType _spaceType;
		[SerializeField] private float _orientation;
		[SerializeField] private Button _button;
		[SerializeField] private GameObject _highlight;
		[SerializeField] private Image _ownerImage;
		[SerializeField] private List<Image> _tokenImages = new List<Image>();

		private bool _pickable = true;

		public event Action<int> SpacePressed;

		public int ID { get { return _id; } }
		public MapSpaceType SpaceType { get { return _spaceType; } }
		/// <summary>Z rotation in degrees of the space's picture.</summary>
		public float Orientation { get { return _orientation; } }
		public SpaceControl SpaceControl { get; set; }

		public bool Pickable
		{
			get { return _pickable; }
			set { _pickable = value; _button.interactable = value; }
		}

		public bool Highlighted
		{
			get { return _highlight.activeSelf; }
			set { _highlight.SetActive(value); }
		}

		private void Awake()
		{
			_button.onClick.AddListener(OnPressed);
		}

		private void OnDestroy()
		{
			_button.onClick.RemoveListener(OnPressed);
		}

		/// <summary>
		/// stamps maps a space id to the player owning its stamp; sprites are indexed by token index.
		/// </summary>
		public void Initialize(SpaceBehaviour space, Dictionary<int, Guid> stamps, List<Sprite> tokens, List<Sprite> ownerTokens)
		{
			for (int i = 0; i < _tokenImages.Count; i++)
			{
				var player = i < space._tokenSpots.Length ? Game.inst.playerManager[space._tokenSpots[i]] : null;
				_tokenImages[i].gameObject.SetActive(player != null);
				if (player != null)
				{
					_tokenImages[i].sprite = tokens[player.tokenIndex];
				}
			}

			Guid ownerId;
			var owner = stamps.TryGetValue(_id, out ownerId) ? Game.inst.playerManager[ownerId] : null;
			_ownerImage.gameObject.SetActive(owner != null);
			if (owner != null)
			{
				_ownerImage.sprite = ownerTokens[owner.tokenIndex];
			}
		}

		private void OnPressed()
		{
			if (_pickable && SpacePressed != null)
			{
				SpacePressed(_id);
			}
		}
	}
}
