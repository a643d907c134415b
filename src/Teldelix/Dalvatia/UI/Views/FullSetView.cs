/*
 * Celebrates a completed property set. It lays out one card per location with the shared rent,
 * bounces in a banner, and after two timed steps raises Complete and closes. Initialize forwards
 * the same data to the cast-screen view. Timing comes from scaling _timerObject to zero over 3
 * seconds twice: the first tween ends in CueAnimation, the second in InformCompletion.
 */
using System.Collections.Generic;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.UI.Controls;
using UnityEngine.UI;
using UnityEngine;
using System;

namespace Teldelix.Dalvatia.UI.Views
{
    public class FullSetView : CastableView
    {
        [SerializeField]
        private List<Text> _rentText;

        [SerializeField]
        private List<Transform> _locationCardContainers;

        [SerializeField]
        private LocationCard _locationCardPrefab;

        [SerializeField]
        private GameObject _banner;

        [SerializeField]
        private GameObject _firstClassStamp;

        [SerializeField]
        private Text _goldBarText;

        [SerializeField]
        private GameObject _timerObject;

        private List<LocationCard> _locationCards;

        private GameObject _messageTray;

        private int _rent;

        #region Public Events

        public event System.Action Complete;

        #endregion

        private int rentArrayIndex;

        private int containerArrayIndex;

        protected override void OnViewAwake()
        {
            base.OnViewAwake();

            _locationCards = new List<LocationCard>();
            _messageTray = _goldBarText.transform.parent.gameObject;
            LocalyticsManager.TagScreen("Full Set");
        }

        public void Initialize(GameClient gameClient, BoardSpace[] locations)
        {
            (CastView as FullSetCastView).Initialize(gameClient, locations);

            _banner.transform.localScale = Vector3.zero;
            LeanTween.scale(_banner, new Vector3(1, 1, 1), .85f).setEase(LeanTweenType.easeOutBounce);

            // The rent shown comes from the first location only. NewPrice doubles it, so a base of
            // 200 reads 400 after one call.
            _rent = locations[0].BaseRentValue;

            // Sets with fewer than three locations use the second rent label and card slots
            // starting at index 3; otherwise both indexes stay 0. Two locations therefore fill
            // slots 3 and 4, and three fill slots 0 to 2.
            if(locations.Length < 3)
            {
                rentArrayIndex = 1;
                containerArrayIndex = 3;
            }

            _rentText[rentArrayIndex].gameObject.transform.parent.gameObject.SetActive(true);
            _rentText[rentArrayIndex].text = _rent.ToString();

            for (int i = 0; i < locations.Length; i++ )
            {

                _locationCardContainers[containerArrayIndex + i].gameObject.SetActive(true);
                LocationCard lc = Instantiate<LocationCard>(_locationCardPrefab);
                // SetParent keeps the world transform, which is why scale and position are reset
                // to the slot's origin at unit size.
                lc.transform.SetParent(_locationCardContainers[containerArrayIndex + i]);
                lc.transform.localScale = Vector3.one;
                lc.transform.localPosition = Vector3.zero;

                lc.Initialize(gameClient, locations[i], true, _rent, false, false);
                _locationCards.Add(lc);
            }

            LeanTween.scale(_timerObject, Vector3.zero, 3f).setOnComplete(CueAnimation);
        }

        public void NewPrice()
        {
            _rent *= 2;
            _rentText[rentArrayIndex].text = _rent.ToString();
        }

        enum AnimationState
        {
            ShowFirstClassStamp,
            RemoveFirstClassStamp
        }


        public  void InformCompletion()
        {
            if (Complete != null)
            {
                Complete();
            }

            Close();
        }

        private void CueAnimation()
        {
            _animator.Play("AnimateOut");
            _firstClassStamp.SetActive(true);
            LeanTween.scale(_banner, Vector3.zero, .2f).setEase(LeanTweenType.easeOutBounce);
            _goldBarText.text = "BONUS FIRST CLASS STAMP";
            // The timer object is already at zero scale from the first tween. This tween changes
            // nothing visible and serves only as a 3-second delay before InformCompletion.
            LeanTween.scale(_timerObject, Vector3.zero, 3f).setOnComplete(InformCompletion);
        }
    }
}
