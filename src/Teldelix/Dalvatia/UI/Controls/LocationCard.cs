/*
 * Fills a board-space card for one location: Initialize turns on the layout for the space's type
 * and, for cities, fills the name, picture, number, price and fee tags, plus either the owner's
 * token or an available stamp. Awake must run first, because ChangePurchasePrice looks up price
 * sprites in a dictionary that Awake builds from two serialized lists. A stamp shown on the card
 * is exposed through Stamp.
 */
using System.Collections.Generic;
using Teldelix.Combustion.Localization;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Combustion.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Controls
{
    public sealed class LocationCard : MonoBehaviour
    {
#region private fields
        private BoardSpace _location;

        /// <summary>
        /// Set only for city cards with a matching stamp and for first-class cards; otherwise it
        /// keeps whatever it held before.
        /// </summary>
        private StampBehaviour _stamp;

        [SerializeField] private GameObject _property;
        [SerializeField] private GameObject _firstClass;
        [SerializeField] private GameObject _airport;
        [SerializeField] private GameObject _chance;
        [SerializeField] private GameObject _dalvatia;
        [SerializeField] private GameObject _freeParking;
        [SerializeField] private GameObject _go;
        [SerializeField] private GameObject _goToJail;
        [SerializeField] private GameObject _jail;
        [SerializeField] private Text _cityNumberText;
        [SerializeField] private Text _cityNameLabel;
        [SerializeField] private Image _priceTag;
        [SerializeField] private PriceTag _visitorFeeTag;
        [SerializeField] private PriceTag _OwnervisitorFeeTag;
        [SerializeField] private List<StampBehaviour> _stamps = new List<StampBehaviour>();
        [SerializeField] private Image _colorBanner;
        [SerializeField] private Image _locationImage;
        /// <summary>
        /// Matched to a city by a sprite name equal to its locale key.
        /// </summary>
        [SerializeField] private Sprite[] _locationSprites = new Sprite[0];
        [SerializeField] private GameObject _stampContainer;
        [SerializeField] private StampBehaviour _firstClassStamp;
        /// <summary>
        /// Parallel to _priceTagSpriteValues: the key at index i is a purchase price and the value
        /// at i is its sprite, e.g. keys [100, 200] with values [a, b] map 200 to b.
        /// </summary>
        [SerializeField] private List<int> _priceTagSpriteKeys = new List<int>();
        [SerializeField] private List<Sprite> _priceTagSpriteValues = new List<Sprite>();
        [SerializeField] private Text _airportName;

        private Dictionary<int, Sprite> _priceTagSprites = new Dictionary<int, Sprite>();

#endregion

#region properties
        public StampBehaviour Stamp { get { return _stamp; } }
#endregion


#region teldelix engine builtin

        private void Awake()
        {
            // one time initialization of price tag sprites
            for (int i = 0; i < _priceTagSpriteKeys.Count; i++)
            {
                // The values list needs at least as many entries as the keys, and each key must be
                // unique because Dictionary.Add throws on a repeated key.
                _priceTagSprites.Add(_priceTagSpriteKeys[i], _priceTagSpriteValues[i]);
            }
        }
#endregion

#region public methods

        /// <summary>
        /// Each case only turns its own layout object on and none are turned off here, so the card
        /// must start with them inactive.
        /// </summary>
        public void Initialize( GameClient gameClient, BoardSpace location, bool overrideRent = false, int newRentValue = 0, bool showRentTag = true ,bool buyingLocation = false )
        {
            _location = location;

            switch (_location.Type)
            {
                case SpaceType.CITY:
                    _property.SetActive(true);

                    var setInfo = gameClient.boardManager.GetPropertySetInfo(_location.Group);

                    _colorBanner.color = setInfo.Color;

                    _locationImage.sprite = GetPropertySprite(_location.LocaleKey, _locationSprites);
                    _cityNameLabel.text = LocalizationService.GetText(_location.LocaleKey);
                    // pipId is also the number the card shows and the id that picks the stamp.
                    var pipId = gameClient.boardManager.GetPassportIdByPropertyIndex(_location.Id);
                    
                    var owner = Game.inst.playerManager.GetOwnerIdForPassport(pipId);

                    // overrideRent picks the caller's value, e.g. true with 50 gives 50; false
                    // uses the location's base rent and ignores newRentValue.
                    int rentValue = overrideRent ? newRentValue : location.BaseRentValue;

                    _cityNumberText.text = pipId.ToString();
                    if (owner != System.Guid.Empty) // it is owned by someone
                    {
                        _priceTag.gameObject.SetActive(false);
                        _visitorFeeTag.gameObject.SetActive( false );
                        if (showRentTag)
                        {
                            _OwnervisitorFeeTag.gameObject.SetActive(true);
                        }
                        else
                        {
                            _OwnervisitorFeeTag.gameObject.SetActive(false);
                        }
                        // The owner's token is cloned from the game controller's prefab so its
                        // animator can be handed to the owner fee tag.
                        var tokenIndex = Game.inst.playerManager[owner].tokenIndex;
                        var control = Instantiate(SingletonMonoBehaviour<GameController>.Instance.GetPlayerToken(tokenIndex));
                        _OwnervisitorFeeTag.Initialize( rentValue, control.TokenAnimator);
                    }
                    else
                    {
                        if (showRentTag)
                        {
                            _priceTag.gameObject.SetActive(true);
                            _visitorFeeTag.gameObject.SetActive( true );
                        }
                        else
                        {
                            _priceTag.gameObject.SetActive(false);
                            _visitorFeeTag.gameObject.SetActive( false );
                        }
                        _OwnervisitorFeeTag.gameObject.SetActive( false );
                        
                        // the property is not owned, initialize for reg. visitor fee.
                        _visitorFeeTag.Initialize( rentValue );

                        if (showRentTag)
                        {
                            // A stamp is only added when the rent tag is shown; the prefab whose
                            // id equals pipId is cloned, parented under the container, doubled in
                            // size and centred.
                            var stamp = GetStamp(pipId);
                            if (stamp != null)
                            {
                                var obj = Instantiate(stamp);
                                obj.transform.SetParent(_stampContainer.transform);
                                (obj.transform as RectTransform).anchoredPosition = new Vector2(0.5f, 0.5f);
                                obj.transform.localScale = new Vector3(2f, 2f, 1f);
                                obj.transform.localPosition = new Vector3(0f, 0f, 0f);
                                _stamp = obj;
                            }
                        }
                        // Runs after the tags are switched on, so an unsupported price still ends
                        // with the price tag hidden.
                        ChangePurchasePrice(_location.PurchasePrice);
                    }

                    

                    break;

                case SpaceType.FIRST_CLASS:
                    _firstClass.SetActive(true);
                    _firstClassStamp.gameObject.SetActive(true);
                    // First class uses the scene's own stamp rather than a clone.
                    _stamp = _firstClassStamp;
                    break;

                case SpaceType.AIRPORT:
                    _airport.SetActive(true);
                    _airportName.text = LocalizationService.GetText( _location.LocaleKey );
                    break;

                case SpaceType.CHANCE:
                    _chance.SetActive(true);
                    break;

                case SpaceType.DALVATIA:
                    _dalvatia.SetActive(true);
                    break;

                case SpaceType.FREE_PARKING:
                    _freeParking.SetActive(true);
                    break;

                case SpaceType.GO:
                    _go.SetActive(true);
                    break;

                case SpaceType.GOTO_JAIL:
                    _goToJail.SetActive(true);
                    break;

                case SpaceType.JAIL:
                case SpaceType.JUST_VISITING:
                    _jail.SetActive(true);
                    break;
            }
        }

        public void ChangePurchasePrice(int price)
        {
            // Only prices present in the Awake lookup have a sprite; e.g. with keys 100 and 200,
            // price 150 logs an error, clears the sprite and hides the tag.
            if (_priceTagSprites.ContainsKey(price))
            {
                _priceTag.sprite = _priceTagSprites[price];
            }
            else
            {
                Debug.LogError("The list of price tags does not support $" + price);
                _priceTag.sprite = null;
                _priceTag.gameObject.SetActive(false);
            }

        }
#endregion

#region private methods

        /// <summary>
        /// Linear scan comparing each sprite name by case-sensitive ordinal equality; returns the
        /// first match, or null, which leaves the image without a sprite.
        /// </summary>
        private Sprite GetPropertySprite(string locationName, Sprite[] sourceSprites)
        {
            foreach (Sprite sprite in sourceSprites)
            {
                if (sprite.name.Equals(locationName))
                    return sprite;
            }

            return null;
        }

        /// <summary>
        /// Returns the first stamp whose id matches, or null when none does, in which case no stamp
        /// is added.
        /// </summary>
        private StampBehaviour GetStamp(int id)
        {
            foreach (StampBehaviour stamp in _stamps)
            {
                if (stamp.id == id) return stamp;
            }
            return null;
        }
#endregion
    }
}
