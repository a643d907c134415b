/*
 * Shows one player's passport: it lays out stamp objects over a left tray and then a right tray,
 * switches jail colours and animator triggers, and raises a win event after a delay. Initialize
 * must run first: it subscribes to the player's PlayerUpdated event, which then drives
 * UpdatePassportTray. Initialize also fills the static id-to-stamp map that the static helpers
 * read. Those helpers repeat the same layout walk as UpdatePassportTray, to measure used height,
 * remaining height and the win condition without creating objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Teldelix.Dalvatia.Defines;

namespace Teldelix.Dalvatia.Managers
{
    public class PassportController : UnityEngine.MonoBehaviour
    {
        #region Member Variables

        [UnityEngine.SerializeField]
        private UnityEngine.Color _defaultTextColor = new Color32 (160, 139, 122, 255);
        [UnityEngine.SerializeField]
        private UnityEngine.Color _defaultShadowColor = new Color32 (253, 244, 241, 255);
        [UnityEngine.SerializeField]
        private UnityEngine.Color _jailTextColor = new Color32 (0, 0, 0, 255);
        [UnityEngine.SerializeField]
        private UnityEngine.Color _jailShadowColor = new Color32 (211, 211, 211, 255);
        [UnityEngine.SerializeField]
        private UnityEngine.Animator _animator;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Shadow _playerNameShadow;
        
        public UnityEngine.GameObject leftTray;
        public UnityEngine.GameObject rightTray;
        public UnityEngine.UI.Text playerName;
        public List<GameObject> stamps = new List<GameObject>();

        // private references
        private Player _player;
        private int _jailInTrigger;
        private int _jailOutTrigger;
        private int _winInTrigger;
        /// <summary>
        /// Seconds that WaitAndNotify waits before raising WinAnimationComplete.
        /// </summary>
        private float WIN_DELAY = 5;
        /// <summary>
        /// Jail state last shown by this passport, so the jail triggers and colours change only on
        /// a transition.
        /// </summary>
        private bool _inJail;

        /// <summary>
        /// Stamps currently instantiated, in the same order as the player's passports;
        /// PassportTrayRequiresUpate compares them index by index.
        /// </summary>
        private List<StampBehaviour> _goStamps = new List<StampBehaviour>();

        /// <summary>
        /// Static, so it is shared by every controller and built only by the first Initialize call;
        /// the static helpers need that call to have happened.
        /// </summary>
        private static Dictionary<int, StampBehaviour> _stamps = null;

#endregion

#region Properties

        public string PlayerName
        {
            get { return playerName.text; }
            set { playerName.text = value; }
        }

#endregion

#region Events

        public event Action WinAnimationComplete;

#endregion

#region Unity Methods

        /// <summary>
        /// Converts the trigger names to hashes once so SetTrigger doesn't hash strings each time,
        /// and starts the name in the non-jail colours.
        /// </summary>
        void Awake ()
        {
            _jailInTrigger = Animator.StringToHash ("JailIn");
            _jailOutTrigger = Animator.StringToHash ("JailOut");
            _winInTrigger = Animator.StringToHash ("WinIn");
            playerName.color = _defaultTextColor;
            _playerNameShadow.effectColor = _defaultShadowColor;
        }

        /// <summary>
        /// Unsubscribing stops the player from invoking the handler on a destroyed controller.
        /// </summary>
        void OnDestroy ()
        {
            if (_player != null) {
                _player.PlayerUpdated -= OnPlayerUpdated;
            }
        }

#endregion

#region Private Methods

        void OnPlayerUpdated (bool animate)
        {
            UpdatePassportTray (animate);
        }

        /// <summary>
        /// With no animator assigned, neither the triggers nor the colours change.
        /// </summary>
        void UpdateJailAnimation ()
        {
            if (_animator != null) {
                if (_player.inJail && !_inJail) {
                    _animator.SetTrigger (_jailInTrigger);
                    _inJail = true;
                    playerName.color = _jailTextColor;
                    _playerNameShadow.effectColor = _jailShadowColor;
                } else if (_player.inJail == false && _inJail == true) {
                    _animator.SetTrigger (_jailOutTrigger);
                    _inJail = false;
                    playerName.color = _defaultTextColor;
                    _playerNameShadow.effectColor = _defaultShadowColor;
                }
            }
        }

        /// <summary>
        /// The coroutine starts even when the trigger is skipped, so the event still fires after
        /// WIN_DELAY. UpdatePassportTray calls this on every update while the player is a winner,
        /// and each call starts another delayed notification.
        /// </summary>
        public void PlayWinAnimation (bool animate)
        {
            if (animate && _animator != null) {
                _animator.SetTrigger (_winInTrigger);
            }

            StartCoroutine (WaitAndNotify (WIN_DELAY));
        }

        IEnumerator WaitAndNotify (float delay)
        {
            yield return new WaitForSeconds (delay);
            if (WinAnimationComplete != null) {
                WinAnimationComplete ();
            }
        }

#endregion

#region Public Methods

        /// <summary>
        /// A null player skips the subscription, but the shared stamp map is still built if it is
        /// missing.
        /// </summary>
        public void Initialize (Player player)
        {
            _player = player;
            if (_player != null) {
                _player.PlayerUpdated += OnPlayerUpdated;
                playerName.text = _player.name;
                UpdateJailAnimation ();
            }

            // Keyed by the stamp's id: on a duplicate id the first entry is kept, and list entries
            // without a StampBehaviour are skipped.
            if (_stamps == null) {
                _stamps = new Dictionary<int, StampBehaviour> ();
                foreach (var gs in stamps) {
                    var stampComponent = gs.GetComponent<StampBehaviour> ();
                    if (stampComponent != null) {
                        if (!_stamps.ContainsKey (stampComponent.id)) {
                            _stamps.Add (stampComponent.id, stampComponent);
                        } else {
                        }
                    } else {
                    }
                }
            }
        }

        /// <summary>
        /// Jail and win handling run on every call, but the stamps are rebuilt only when the
        /// passports differ from what is shown, or when forceAnimateLastStamp is set.
        /// </summary>
        public void UpdatePassportTray (bool animateLastStamp, bool forceAnimateLastStamp = false)
        {
            if (_player == null) {
                return;
            }

            if (_player.isWinner) {
                PlayWinAnimation (true);
            }

            UpdateJailAnimation ();

            if (PassportTrayRequiresUpate () == false && forceAnimateLastStamp == false) {
                return;
            }

            float stampX = 0;
            bool rightTraySelected = false;
            bool gapNeeded = false;
            bool firstStamp = true;

            // True when the player gained a passport since the last build; only the final stamp
            // may then animate.
            bool animateLastStampFinal = _player.passports.Count > _goStamps.Count || forceAnimateLastStamp;

            // Destroy existing stamps
            foreach (var gameStamp in _goStamps) {
                Destroy (gameStamp.gameObject);
            }
            _goStamps.Clear ();

            // stampX holds the far edge of the last stamp placed in the current tray. Each next
            // centre is that edge plus the radius, minus the overlap GetStampOffset gives for the
            // pair, so neighbouring stamps overlap.
            for (int i = 0; i < _player.passports.Count; i++) {
                var radius = PassportDefines.GetStampRadius (_stamps [_player.passports [i]].size);
                var diameter = radius * 2;

                float stampPosX = 0;
                float stampPosY = 0;
                float stampX1 = 0;

                // Overflow is checked only while still in the left tray. Example: radius 10,
                // offset 4, TrayHeightLeft 50 gives centres 10 and 26 (edge 36); the third stamp
                // would reach 52, so it restarts at centre 10 in the right tray.
                if (!gapNeeded && !firstStamp) {
                    stampX1 = stampX + radius - PassportDefines.GetStampOffset (_stamps [_player.passports [i - 1]].size, _stamps [_player.passports [i]].size);
                    if (stampX1 + radius > PassportDefines.TrayHeightLeft) {
                        gapNeeded = true;
                        stampX = 0;
                        rightTraySelected = false;
                        firstStamp = true;
                    }
                }

                // rightTraySelected starts false, so the first stamp in each tray sits against the
                // TrayWidth edge and later ones alternate between the two sides.
                if (rightTraySelected) {
                    stampPosX = radius;
                } else {
                    stampPosX = PassportDefines.TrayWidth - radius;
                }

                rightTraySelected = !rightTraySelected;

                if (firstStamp) {
                    stampPosY = diameter / 2;
                    firstStamp = false;
                } else {
                    stampPosY = stampX + radius - PassportDefines.GetStampOffset (_stamps [_player.passports [i - 1]].size, _stamps [_player.passports [i]].size);
                }

                stampX = stampPosY + radius;

                if (_stamps.ContainsKey (_player.passports [i])) {
                    var goStamp = Instantiate (_stamps [_player.passports [i]]) as StampBehaviour;
                    if (goStamp != null) {
                        if (animateLastStamp) {
                            // gapNeeded stays set once the left tray overflows, so every later
                            // stamp is parented to rightTray.
                            goStamp.PlaceStamp (transform, gapNeeded ? rightTray.transform : leftTray.transform, stampPosX, stampPosY, (animateLastStampFinal && i == _player.passports.Count - 1));
                        } else {
                            goStamp.PlaceStamp (transform, gapNeeded ? rightTray.transform : leftTray.transform, stampPosX, stampPosY, false);
                        }
                        _goStamps.Add (goStamp);
                    } else {
                    }
                }
            }
        }

        /// <summary>
        /// A player wins once a stamp placed in the right tray reaches past TrayHeightRight.
        /// </summary>
        public static bool CheckIfPlayerWon (Player player)
        {
            bool playerWon = false;
            float stampX = 0;
            bool gapNeeded = false;
            bool firstStamp = true;

            for (int i = 0; i < player.passports.Count; i++) {
                var radius = PassportDefines.GetStampRadius (_stamps [player.passports [i]].size);
                var diameter = radius * 2;

                float stampPosY = 0;
                float stampX1 = 0;

                if (!gapNeeded && !firstStamp) {
                    stampX1 = stampX + radius - PassportDefines.GetStampOffset (_stamps [player.passports [i - 1]].size, _stamps [player.passports [i]].size);
                    if (stampX1 + radius > PassportDefines.TrayHeightLeft) {
                        gapNeeded = true;
                        stampX = 0;
                        firstStamp = true;
                    }
                }

                if (firstStamp) {
                    stampPosY = diameter / 2;
                    firstStamp = false;
                } else {
                    stampPosY = stampX + radius - PassportDefines.GetStampOffset (_stamps [player.passports [i - 1]].size, _stamps [player.passports [i]].size);
                }

                stampX = stampPosY + radius;

                if (gapNeeded && stampPosY + radius > PassportDefines.TrayHeightRight) {
                    playerWon = true;
                }
            }
            return playerWon;
        }

        /// <summary>
        /// The result is the far edge of the last stamp, plus TrayHeightLeft if the layout moved to
        /// the right tray. In the example above that is 20 + 50 = 70; with no passports it is 0.
        /// </summary>
        public static float CalculateTotalStampHeight (Player player)
        {
            float stampX = 0;
            bool gapNeeded = false;
            bool firstStamp = true;

            for (int i = 0; i < player.passports.Count; i++) {
                var radius = PassportDefines.GetStampRadius (_stamps [player.passports [i]].size);
                var diameter = radius * 2;

                float stampPosY = 0;
                float stampX1 = 0;

                if (!gapNeeded && !firstStamp) {
                    stampX1 = stampX + radius - PassportDefines.GetStampOffset (_stamps [player.passports [i - 1]].size, _stamps [player.passports [i]].size);
                    if (stampX1 + radius > PassportDefines.TrayHeightLeft) {
                        gapNeeded = true;
                        stampX = 0;
                        firstStamp = true;
                    }
                }

                if (firstStamp) {
                    stampPosY = diameter / 2;
                    firstStamp = false;
                } else {
                    stampPosY = stampX + radius - PassportDefines.GetStampOffset (_stamps [player.passports [i - 1]].size, _stamps [player.passports [i]].size);
                }

                stampX = stampPosY + radius;
            }

            if (gapNeeded) {
                stampX += PassportDefines.TrayHeightLeft;
            }

            return stampX;
        }

        public static float GetRemainingStampHeight (Player player)
        {
            var totalStampHeight = CalculateTotalStampHeight (player);
            // Combined capacity of both trays minus the height used; with both heights at 50 and
            // 70 used, this leaves 30.
            float remainingStampHeight = PassportDefines.TrayHeightLeft + PassportDefines.TrayHeightRight - totalStampHeight;
            return remainingStampHeight;
        }

        /// <summary>
        /// Returns false when the player has no passports, since there is no last stamp to measure
        /// the overlap against.
        /// </summary>
        public static bool WillPlayerWinWithStamp (Player player, PassportDefines.eStampSize stamp, bool fullSet = false)
        {
            if (player.passports.Count == 0) {
                return false;
            }

            var lastStamp = _stamps [player.passports [player.passports.Count - 1]].size;
            var remainingStampHeight = PassportController.GetRemainingStampHeight (player);
            var lastStampOffset = PassportDefines.GetStampOffset (lastStamp, stamp);
            var realStampHeight = PassportDefines.GetStampDiameter (stamp);
            var firstClassStampOffset = PassportDefines.GetStampOffset (stamp, PassportDefines.eStampSize.FIRST_CLASS);
            var firstClassStampHeight = PassportDefines.GetStampDiameter (PassportDefines.eStampSize.FIRST_CLASS);

            // The new stamp adds its diameter less its overlap with the last stamp. With fullSet,
            // a FIRST_CLASS stamp laid after it is added the same way. Example: diameter 20,
            // overlap 4 adds 16, which is under a remaining 30, so the result is false.
            float visibleStampHeight = 0;
            if (fullSet) {
                visibleStampHeight = realStampHeight - lastStampOffset + firstClassStampHeight - firstClassStampOffset;
            } else {
                visibleStampHeight = realStampHeight - lastStampOffset;
            }

            if (visibleStampHeight > remainingStampHeight) {
                return true;
            }
            return false;
        }

#endregion

#region Private Utility Methods

        /// <summary>
        /// The tray needs a rebuild if the counts differ, or if any position holds a different
        /// stamp id.
        /// </summary>
        bool PassportTrayRequiresUpate ()
        {
            bool shouldUpdate = false;

            // Verify there's a GameObject for each Passport in the player's collection
            if (_goStamps.Count != _player.passports.Count) {
                shouldUpdate = true;
            } else {

                // Since they are the same count, make sure they all have the correct stamp
                for (int i = 0; i < _goStamps.Count; i++) {
                    if (_player.passports [i] != _goStamps [i].id) {
                        shouldUpdate = true;
                        break;
                    }
                }
            }

            return shouldUpdate;
        }

#endregion
    }
}
