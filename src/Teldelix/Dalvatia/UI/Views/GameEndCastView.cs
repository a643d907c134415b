/*
 * Builds the end-of-game screen from player ids given in finishing order. SetUpWinScreen parses
 * each id string as a Guid, looks up the player and keeps the list in that order. Based on the
 * player count it shows a podium and token for each place, hides unused podiums and ribbons, and
 * for two or three players shifts both rows sideways. It then pops in the win banner. Podium ids
 * are 1-based and are shifted to list indices inside ActivatePodium and DisablePodium.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;   

using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;


namespace Teldelix.Dalvatia.UI.Views
{
    public class GameEndCastView : AnimatedView
    {
        public event Action ShowSettings;

        // Main Win Objects
        [SerializeField] private GameObject _winBanner = null;
        /// <summary>
        /// Podiums, token containers and ribbons share indices, so index i in each list belongs to
        /// the same place.
        /// </summary>
        [SerializeField] private List<GameObject> _podiums = null;
        [SerializeField] private List<GameObject> _tokenContainers = null;
        [SerializeField] private List<GameObject> _ribons = null;

        [SerializeField] private RectTransform _podiumRect = null;
        [SerializeField] private RectTransform _ribonsRect = null;

        // Win/Lose Logic
        private List<Player> _sortedPlayers;
        public string PlayerName { set { _playerName = value; } }
        private string _playerName;

        protected override void OnViewAwake()
        {
            base.OnViewAwake();
        }

        public void SetUpWinScreen(string[] playerOrder)
        {
            _sortedPlayers = new List<Player>();

            for (int i = 0; i < playerOrder.Length; i++)
            {
                // new Guid throws a FormatException if a string is not a valid Guid.
                _sortedPlayers.Add(Game.inst.playerManager[new Guid(playerOrder[i])]);
            }
            
            switch (_sortedPlayers.Count)
            {
                case 2:
                    {
                        DisablePodium(3);
                        DisablePodium(4);

                        ActivatePodium(1);
                        ActivatePodium(2);

                        // The rows are moved right by 184 for two podiums and by 102 for three;
                        // with four they keep their current position.
                        MoveCenter(184);
                    }
                    break;
                case 3:
                    {
                        ActivatePodium(1);
                        ActivatePodium(2);
                        ActivatePodium(3);

                        DisablePodium(4);

                        MoveCenter(102);
                    }
                    break;
                case 4:
                    {
                        ActivatePodium(1);
                        ActivatePodium(2);
                        ActivatePodium(3);
                        ActivatePodium(4);
                    }
                    break;
                // Any other count, such as a single remaining player, shows only the first podium.
                default: // If win by concession have one podium
                    {
                        ActivatePodium(1);
                        DisablePodium(2);
                        DisablePodium(3);
                        DisablePodium(4);
                    }
                    break;
            }

            // Animate in banner
            _winBanner.transform.localScale = Vector3.zero;
            LeanTween.scale(_winBanner, new Vector3(1, 1, 1), .85f)
               .setEase(LeanTweenType.easeInOutExpo);
        }

        private void DisablePodium(int id)
        {
            id -= 1;
            // Ids beyond the podium list are ignored; with three podiums, id 4 does nothing.
            if (id < _podiums.Count)
            {
                _podiums[id].SetActive(false);
                _ribons[id].SetActive(false);
            }
        }

        private void ActivatePodium(int id)
        {
            id -= 1; // Shift for 0 based arrays
            if (id < _podiums.Count)
            {
                // The player in place id gets the token prefab for their tokenIndex on that
                // podium.
                TokenControl newToken = GameObject.Instantiate(Teldelix.Combustion.Utilities.SingletonMonoBehaviour<GameController>.Instance.GetPlayerToken(_sortedPlayers[id].tokenIndex));

                // AI Badge
                if (_sortedPlayers[id].isAI)
                {
                    newToken.EnableAIBadge(true);
                }

                // Passing false keeps the token's prefab layout relative to the podium's
                // container.
                newToken.transform.SetParent(_tokenContainers[id].transform, false);
            }
        }

        private void MoveCenter(float shift)
        {
            // Sets an absolute position rather than adding to the current one, and resets y to 0.
            _podiumRect.anchoredPosition = new Vector2(shift, 0);
            _ribonsRect.anchoredPosition = new Vector2(shift, 0);
        }
    }
}
