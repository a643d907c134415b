/*
 * Offers the rolling player a choice between moving the rolled number of spaces and using a sneaky
 * swapper, next to a card for the space they would land on. Initialize fills the texts, builds the
 * card with full-set rent or none, scales the card container by space type, and leaves input off.
 * The swapper button is interactable only when both the EnableSneakySwapper flag and the view's
 * input state allow it. Each button press raises its event when anyone listens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Teldelix.Dalvatia.UI.Modals;
using Teldelix.Dalvatia.UI.Controls;
using Teldelix.Localization.Generated;
using Teldelix.Combustion.Localization;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Combustion.Utilities;

namespace Teldelix.Dalvatia.UI.Views
{
    public class RollChoiceView : BlurredAnimatedView
    {
        /// <summary>
        /// Triggered when move button is pressed
        /// </summary>
        public event Action Move;

        /// <summary>
        /// Triggered when use sneaky swapper button is pressed
        /// </summary>
        public event Action UseSneakySwapper;

        /// <summary>
        /// Write-only: it stores the flag and applies it at once, and OnEnableInput later combines
        /// it with the input state.
        /// </summary>
        public bool EnableSneakySwapper
        {
            set
            {
                _isSneakySwapperButtonInteractable = value;
                _sneakySwapperButton.interactable = _isSneakySwapperButtonInteractable;
            }
        }

        [SerializeField]
        private Button _moveButton;
        [SerializeField]
        private Text _moveText;
        [SerializeField]
        private Text _spacesText;

        [SerializeField]
        private Text _orText;

        [SerializeField]
        private Button _sneakySwapperButton;
        [SerializeField]
        private Text _sneakySwapText;

        [SerializeField]
        private Transform _locationCardContainer;
        [SerializeField]
        private LocationCard _locationCardPrefab = null;

        private bool _isSneakySwapperButtonInteractable;

        protected override void OnViewAwake()
        {
            _moveButton.onClick.AddListener(OnMoveButtonPressed);
            _sneakySwapperButton.onClick.AddListener(OnSneakySwapperButtonPressed);
            base.OnViewAwake();
            LocalyticsManager.TagScreen("Sneaky Swap?");
        }

        protected override void OnViewDestroy()
        {
            _moveButton.onClick.RemoveListener(OnMoveButtonPressed);
            _sneakySwapperButton.onClick.RemoveListener(OnSneakySwapperButtonPressed);
            base.OnViewDestroy();
        }

        protected override void OnEnableInput(bool enable)
        {
            _moveButton.interactable = enable;
            // With the flag true, input on makes the button interactable and input off turns it
            // off. With the flag false the button stays off whatever the input state, so enabling
            // input never unlocks a disallowed swapper.
            if (enable && _isSneakySwapperButtonInteractable)
            {
                _sneakySwapperButton.interactable = true;
            }
            else
            {
                _sneakySwapperButton.interactable = false;
            }
        }

        public void Initialize(int numberOfSpaces, GameClient gameClient, BoardSpace location)
        {
            //load text
            _moveText.text = LocalizationService.GetText(LocaleStringNames.MISC_MOVE);


            // Exactly 1 uses the singular key; any other count, including 0, uses the plural. The
            // count fills the "number" token, so 3 yields the plural text with 3 in it.
            string spacesKey = numberOfSpaces == 1 ? LocaleStringNames.MISC_SPACE : LocaleStringNames.MISC_SPACES;

            _spacesText.text = LocalizationService.GetText(spacesKey, new Token("number", numberOfSpaces.ToString()));
            _orText.text = LocalizationService.GetText(LocaleStringNames.MISC_OR);
            _sneakySwapText.text = LocalizationService.GetText(LocaleStringNames.MISC_SNEAKYSWAPPER);

            LocationCard newLocationCard = Instantiate<LocationCard>(_locationCardPrefab);
            newLocationCard.transform.SetParent(_locationCardContainer);
            newLocationCard.transform.localScale = Vector3.one;
            newLocationCard.transform.localPosition = Vector3.zero;

            // The space id is mapped to its passport group, then to that passport's owner id and
            // player. The owner id may be empty and the player may not be found, and the check
            // below handles both.
            int groupId = gameClient.boardManager.GetPassportIdByPropertyIndex(location.Id);
            Guid ownerId = Game.inst.playerManager.GetOwnerIdForPassport(groupId);

            Player owner = Game.inst.playerManager[ownerId];

            PropertySetInfo t_psi;
            // The card shows full-set rent only for a city whose passport has an owner who also owns
            // the whole property group; otherwise it shows no rent.
            if (location.Type == SpaceType.CITY && !((Guid.Empty).Equals(ownerId)) && (owner != null) && (gameClient.boardManager.DoesPlayerOwnPropertyGroup(location.Group, owner)))
            {
                t_psi = gameClient.boardManager.GetPropertySetInfo(location.Group);
                newLocationCard.Initialize(gameClient, location, true, t_psi.FullOwnedRent, true, false);

            }
            else
            {
                newLocationCard.Initialize(gameClient, location, false, 0, true, false);
            }

            // Corner spaces scale up to 1.07. First class uses 0.8 by 0.76; chance, dalvatia and
            // airport use 0.8 by 0.82; every other type uses 0.85 on both axes. The scale sits on
            // the container, so it also applies to the card added above.
            switch (location.Type)
            {
                case SpaceType.GO:
                case SpaceType.JAIL:
                case SpaceType.FREE_PARKING:
                case SpaceType.GOTO_JAIL:
                case SpaceType.JUST_VISITING:

                    _locationCardContainer.localScale = new Vector3(1.07f, 1.07f, 1f);
                    break;
                case SpaceType.FIRST_CLASS:
                    _locationCardContainer.localScale = new Vector3(0.8f, 0.76f, 1f);
                    break;
                case SpaceType.CHANCE:
                case SpaceType.DALVATIA:
                case SpaceType.AIRPORT:
                    _locationCardContainer.localScale = new Vector3(0.8f, 0.82f, 1f);
                    break;
                default:
                    _locationCardContainer.localScale = new Vector3(0.85f, 0.85f, 1f);
                    break;
            }



            InputEnabled = false;

        }

        private void OnMoveButtonPressed()
        {
            if (Move != null)
            {
                Move();
            }
        }

        private void OnSneakySwapperButtonPressed()
        {
            if (UseSneakySwapper != null)
            {
                UseSneakySwapper();
            }
        }
    }
}
