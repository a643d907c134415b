/*
 * Plays a money-transfer animation on the cast screen by delegating to a MoneyHelper on the same
 * object. Initialize maps players to screen positions and stores the transfer data. OnViewStart
 * passes these to the helper and starts the transition from the center transform, and OnMoneyDone
 * is raised once the helper reports it is done.
 */
using System;
using System.Collections.Generic;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.UI.Views;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Views
{
    public class MoneyCastView : AnimatedView
    {
        public List<RectTransform> rectPositions;

        [SerializeField]
        private RectTransform _centerTransform;

        private MoneyHelper _moneyHelper;

        private readonly Dictionary<Guid, RectTransform> _locations = new Dictionary<Guid, RectTransform>(new GenericEqualityComparer<Guid>());

        private ETransferData _data;
        private Guid _yourID;

        public Action OnMoneyDone;

        protected override void OnEnableInput(bool enable)
        {

        }

        /// <summary>
        /// Must run before OnViewStart. Players map to rectPositions in list order, so the second
        /// player gets rectPositions[1]. More players than positions makes the index throw, and a
        /// repeated Guid makes Dictionary.Add throw.
        /// </summary>
        public void Initialize(List<Guid> players, ETransferData data, Guid yourID)
        {
            int index = 0;
            foreach (Guid player in players)
            {
                _locations.Add(player, rectPositions[index]);
                index++;
            }
            _data = data;
            _yourID = yourID;

            InputEnabled = false;
        }

        protected override void OnViewAwake()
        {
            base.OnViewAwake();

            _moneyHelper = transform.gameObject.GetComponent<MoneyHelper>();
        }

        protected override void OnViewStart()
        {
            transform.gameObject.transform.localScale = new Vector3(.35f, .35f, .35f);
            base.OnViewStart();
            _moneyHelper.Initialize(_locations, _data, _yourID);
            _moneyHelper.OnMoneyDone += OnTransitionComplete;
            _moneyHelper.MoneyTransition(_centerTransform, true);
        }

        private void OnTransitionComplete()
        {
            // Unsubscribing before raising OnMoneyDone stops a later transition on the helper from
            // calling this handler again.
            _moneyHelper.OnMoneyDone -= OnTransitionComplete;
            if (OnMoneyDone != null)
            {
                OnMoneyDone();
            }
        }


        protected override void OnViewDestroy()
        {
            base.OnViewDestroy();
            _locations.Clear();
            _data = null;
        }
    }
}
