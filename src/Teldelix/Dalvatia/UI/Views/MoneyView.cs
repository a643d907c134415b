/*
 * Drives a money-transfer animation between players by handing the same transfer data to a cast
 * view and a helper. Initialize stores the players, the transfer data and the local player id, and
 * maps every player to the one passport transform. OnViewStart relies on those stored values: it
 * initializes both collaborators and starts the transition from the center transform. When the
 * cast view reports completion, the view raises OnMoneyDone at once and OnCanRemoveMoneyView half
 * a second later. OnViewDestroy releases everything the view holds.
 */
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using System;
using System.Collections.Generic;
using UnityEngine;
using Teldelix.Combustion.Utilities;
using Teldelix.Localization.Generated;
using Teldelix.Combustion.Localization;

namespace Teldelix.Dalvatia.UI.Views
{
    public class MoneyView : CastableView
    {
        [SerializeField]
        private RectTransform _passportTransform;

        [SerializeField]
        private RectTransform _centerTransform;

        private MoneyHelper _moneyHelper;

        private List<Guid> _players =null;
        private ETransferData _data;
        private Guid _yourID;

        public Action OnMoneyDone;

        public Action OnCanRemoveMoneyView;

        private readonly Dictionary<Guid, RectTransform> _locations = new Dictionary<Guid, RectTransform>(new GenericEqualityComparer<Guid>());

        protected override void OnViewAwake()
        {
            base.OnViewAwake();
            _moneyHelper = gameObject.GetComponent<MoneyHelper>();
        }

        protected override void OnViewStart()
        {
            base.OnViewStart();
            (CastView as MoneyCastView).Initialize(_players, _data, _yourID);
            _moneyHelper.Initialize(_locations, _data, _yourID);
            (CastView as MoneyCastView).OnMoneyDone += OnTransitionComplete;
            _moneyHelper.MoneyTransition(_centerTransform, false);
        }

        public void Initialize(List<Guid> players, ETransferData data, Guid yourID)
        {
            int i = 0;
            foreach(Guid p in players)
            {
                _locations.Add(p, _passportTransform);
                i++;
            }
            _players = players;
            _data = data;
            _yourID = yourID;
            InputEnabled = false;
        }

        protected void OnTransitionComplete()
        {
            (CastView as MoneyCastView).OnMoneyDone -= OnTransitionComplete;
            if (OnMoneyDone != null)
            {
                OnMoneyDone();
            }

            // Invoke calls the method by its name after 0.5 seconds, so renaming WaitForCleanup
            // requires changing this string too.
            Invoke("WaitForCleanup", 0.5f);
        }

        private void WaitForCleanup()
        {
            if (OnCanRemoveMoneyView != null)
            {
                OnCanRemoveMoneyView();
            }
        }

        protected override void OnViewDestroy()
        {
            base.OnViewDestroy();
            if(_moneyHelper.OnMoneyDone != null)
            {
                _moneyHelper.OnMoneyDone -= OnTransitionComplete; 
            }
            _moneyHelper.OnDestroy();
            _moneyHelper = null;

            _locations.Clear();
            _data = null;
            _players = null;

            // Clearing the public callbacks drops any subscribers still held by the destroyed
            // view.
            OnMoneyDone = null;
            OnCanRemoveMoneyView = null;
        }
    }
}
