/*
 * Shows a full set of locations as cards with one shared rent value, pops in a banner, and after a
 * timed pause plays its out animation and shows a first-class stamp message. Initialize picks the
 * layout from the number of locations, fills the rent label and builds one card per location. It
 * then uses a 3 s scale tween on _timerObject as a timer that calls CueAnimation. NewPrice doubles
 * the rent shown in the label.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Teldelix.Combustion.Localization;
using Teldelix.Localization.Generated;

using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.UI.Controls;


namespace Teldelix.Dalvatia.UI.Views
{
    public class FullSetCastView : AnimatedView
    {
        public event Action Complete;

        [SerializeField] private List<Transform> _locationCardContainers = null;
        [SerializeField] private LocationCard _locationCardPrefab = null;

        [SerializeField] private List<Text> _rentText = null;

        [SerializeField] private GameObject _banner = null;

        [SerializeField] private GameObject _firstClassStamp = null;
        [SerializeField] private Text _goldBarText = null;
        [SerializeField] private GameObject _timerObject; 

        private List<LocationCard> _locationCards;
        private GameObject _messageTray;

        private int _rent;

        /// <summary>
        /// 0 for sets of three or more locations, 1 for smaller sets, as chosen in Initialize.
        /// </summary>
        private int rentArrayIndex = 0; //what rent bar index are we looking at

        /// <summary>
        /// Offset added to each card's index to pick its container: 0 for large sets, 3 for sets of
        /// fewer than three.
        /// </summary>
        private int containerArrayIndex = 0; // what index does the first card start at

        protected override void OnViewAwake()
        {
            base.OnViewAwake();

            _locationCards = new List<LocationCard>();
            _messageTray = _goldBarText.transform.parent.gameObject;
        }

        public void Initialize(GameClient gameClient, BoardSpace[] locations)
        {

            _banner.transform.localScale = Vector3.zero;
            
            LeanTween.scale(_banner, new Vector3(1,1,1), .85f)
               .setEase(LeanTweenType.easeInOutExpo);

            // The shared rent is taken from the first location only.
            _rent = locations[0].BaseRentValue;
            // Two locations use rent label 1 and containers 3 and 4; three use label 0 and
            // containers 0 to 2.
            if (locations.Length < 3)
            {
                rentArrayIndex = 1;
                containerArrayIndex = 3;
            }

            _rentText[rentArrayIndex].transform.parent.gameObject.SetActive(true);
            _rentText[rentArrayIndex].text = _rent.ToString();

            for (int i = 0; i < locations.Length; ++i)
            {
                _locationCardContainers[containerArrayIndex + i].gameObject.SetActive(true);
                LocationCard card = GameObject.Instantiate<LocationCard>(_locationCardPrefab);
                card.transform.SetParent(_locationCardContainers[containerArrayIndex + i]);
                card.transform.localScale = Vector3.one;
                card.transform.localPosition = Vector3.zero;
                card.transform.localRotation = Quaternion.identity;
                // Each card gets the rent value as it is at this point.
                card.Initialize(gameClient, locations[i], true, _rent, false, false);
                _locationCards.Add(card);

            }
            // Shrinking _timerObject over 3 s serves only as a delay before CueAnimation runs.
            LeanTween.scale(_timerObject, Vector3.zero, 3).setOnComplete(CueAnimation);
        }

        public void NewPrice()
        {
            // Doubles the label value on each call: 50 becomes 100, then 200; the cards keep the
            // rent they were given in Initialize.
            _rent = _rent * 2;
            _rentText[rentArrayIndex].text = _rent.ToString();
        }

        public void InformCompletion()
        {
        }

        protected override void OnEnableInput(bool enable)
        {
        }

        private void CueAnimation()
        {
            //play my animation
            _animator.Play("AnimateOut");
            _firstClassStamp.SetActive(true);
            
            
            //scale the banner down
            LeanTween.scale(_banner, Vector3.zero, .2f).setEase(LeanTweenType.easeInOutExpo);
            //set the text
            _goldBarText.text = "BONUS FIRST CLASS STAMP";

        }

        private enum AnimationState
        {
            ShowFirstClassStamp,
            RemoveFirstClassStamp
        }

    }
}
