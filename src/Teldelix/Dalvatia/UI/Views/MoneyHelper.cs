/*
 * Animates money transfers as bills that fly from a payer to a midpoint and on to a payee, built
 * from ETransferData entries and a map of player ids to on-screen positions. Initialize must run
 * before MoneyTransition, which picks each entry's path and calls BillsTransition; GetBills turns
 * each amount into bill objects, LeanTween drives the first leg and OnFirstMove schedules the
 * second from values stored on each bill's Money component. Sounds play only for transfers
 * involving the local player, and OnMoneyDone is raised once the last scheduled bill should have
 * finished.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Teldelix.Dalvatia.Managers;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;

namespace Teldelix.Dalvatia.UI.Views
{
	public class MoneyHelper : MonoBehaviour
	{
		[SerializeField]
		private GameObject _bill20Prefab;
		[SerializeField]
		private GameObject _bill100Prefab;
		[SerializeField]
		private GameObject _bill500Prefab;

		/// <summary>
		/// Animation timings in seconds; with the defaults each move takes 0.3 s and bills start
		/// 0.1 s apart.
		/// </summary>
		private float _transitionInTime = 0.3f;
		private float _billDelayTime = 0.1f;
		private float _stalledTime = 1f;
		private float _transitionOutTime = 0.5f;
		private float _squishScale = 0.2f;
		private float _offsetPercent = 0.15f;

		public Action OnMoneyDone;

		[NonSerialized]
		public Dictionary<Guid, RectTransform> _locations;
		[NonSerialized]
		public ETransferData _data;
		[NonSerialized]
		public Guid _yourID;

		private float _startTime;
		private float _delayUntilIn;
		private float _delayForSquish;
		private float _delayUntilOut;
		private float _totalTime;
		/// <summary>
		/// Count of bills scheduled so far; it is not reset, so bills from every entry and call
		/// keep staggering one after another.
		/// </summary>
		private int _cnt;
		private bool _playSounds;
		private bool _spendingMoney;

		public void Initialize(Dictionary<Guid, RectTransform> locations, ETransferData data, Guid yourID)
		{
			_locations = locations;
			_data = data;
			_yourID = yourID;
		}

		/// <summary>
		/// When casting, every money entry is animated: sender to center to receiver, sender to
		/// center (paid in), or center to receiver (paid out). Otherwise only entries where the
		/// local player is the sender or receiver are drawn, and those turn sounds on. Entries of
		/// other transfer types draw nothing.
		/// </summary>
		public void MoneyTransition(RectTransform center, bool casting)
		{
			ETransferData.Entry entry;
			RectTransform rect1;
			RectTransform rect2;
			bool finalFlag = false;
			for (int i = 0; i < _data.Count; i++)
			{
				entry = _data[i];
				if (i == _data.Count - 1) { finalFlag = true; }
				if (entry.transferType == ETransferData.TransferType.MONEY)
				{
					if (casting && entry.sender != System.Guid.Empty && entry.receiver != System.Guid.Empty)
					{
						_locations.TryGetValue(entry.receiver, out rect1);
						_locations.TryGetValue(entry.sender, out rect2);
						BillsTransition(rect2, center, rect1, entry.value, finalFlag);
					}
					else if (casting && entry.sender != System.Guid.Empty && entry.receiver == System.Guid.Empty)
					{
						_locations.TryGetValue(entry.sender, out rect2);
						BillsTransition(rect2, center, center, entry.value, finalFlag);
					}
					else if (casting && entry.sender == System.Guid.Empty && entry.receiver != System.Guid.Empty)
					{
						_locations.TryGetValue(entry.receiver, out rect1);
						BillsTransition(center, center, rect1, entry.value, finalFlag);
					}
					else if (!casting && _yourID == entry.sender)
					{
						_playSounds = true;
						_locations.TryGetValue(_yourID, out rect2);
						BillsTransition(rect2, center, center, entry.value, finalFlag);
					}
					else if (!casting && _yourID == entry.receiver)
					{
						_playSounds = true;
						_locations.TryGetValue(_yourID, out rect1);
						BillsTransition(center, center, rect1, entry.value, finalFlag);
					}
				}
			}

			// _totalTime is the end of the last bill scheduled, plus a 0.1 s margin; on a first
			// call that yields no bills it is still 0 and OnMoneyDone fires after 0.1 s.
			Invoke("OnTransitionComplete",_totalTime + 0.1f);
		}

		/// <summary>
		/// Each bill fades in while growing to a thin squished shape and moving from rect1 to
		/// rect2, fanned out sideways; it regains full size, waits, moves on to rect3, and shrinks
		/// and fades out on the way. With the defaults and 3 bills on a first call, bills enter at
		/// 0, 0.1 and 0.2 s, arrive 0.3 s later, and leave at 1.6, 1.7 and 1.8 s, so _totalTime
		/// ends at 2.1 s.
		/// </summary>
		public void BillsTransition(RectTransform rect1, RectTransform rect2, RectTransform rect3, int value, bool finalFlag)
		{
			List<GameObject> bills = GetBills(value);

			Vector2 initialScale = new Vector2(0.01f,0.01f);
			Vector2 squishScale = new Vector2(_squishScale, 1f);
			Vector2 finalVector = new Vector2();
			// The bill stops at its midpoint when rect2 and rect3 are the same transform, which
			// marks money being paid in rather than received; this picks the order of appear and
			// disappear sounds.
			_spendingMoney = rect2 == rect3;
			float finalSoundDelay = 0f;

			for (int i = 0; i < bills.Count; i++)
			{
				_delayUntilIn = _cnt * _billDelayTime;
				_delayForSquish = _delayUntilIn + _transitionInTime;
				_delayUntilOut = _billDelayTime * bills.Count + _delayUntilIn + _transitionInTime + _stalledTime;
				GameObject bill = bills[i];
				bill.gameObject.transform.SetParent(gameObject.transform,false);
				bill.transform.localScale = initialScale;
				(bill.transform as RectTransform).anchoredPosition = rect1.anchoredPosition;
				(bill.transform as RectTransform).SetAsLastSibling();
				finalVector = rect2.anchoredPosition;
				RectTransform rect = bill.GetComponent<RectTransform>();
				float width = rect.sizeDelta.x;
				float offset = _offsetPercent * width;
				// Fans the bills out along x by 15% of a bill's width per bill scheduled so far,
				// e.g. 15 units per bill for bills 100 wide.
				finalVector.x += offset * _cnt;
				Color tmpColor = ((GameObject)rect.gameObject).GetComponent<UnityEngine.UI.Image>().color;
				tmpColor.a = 0f;
				((GameObject)rect.gameObject).GetComponent<UnityEngine.UI.Image>().color = tmpColor;

				LeanTween.alpha(rect, 1f, _transitionInTime).setDelay(_delayUntilIn)
					.setEase(LeanTweenType.easeInOutQuad);

				// Squishing
				LeanTween.scale(bill, squishScale, _transitionInTime).setDelay(_delayUntilIn)
					.setEase(LeanTweenType.easeInOutQuad);

				// Moving
				LeanTween.value(bill, (bill.transform as RectTransform).GetComponent<Money>().UpdatePosition, (bill.transform as RectTransform).anchoredPosition, finalVector, _transitionInTime).setDelay(_delayUntilIn)
					.setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnFirstMove, bill);

				LeanTween.scale(bill, Vector2.one, _transitionInTime).setDelay(_delayForSquish)
					.setEase(LeanTweenType.easeInOutQuad);

				// OnFirstMove receives only the bill, so the second leg's target, duration and
				// wait are stored on its Money component. The wait runs from arrival to departure:
				// for the first bill above, 1.6 − 0.3 − 0 = 1.3 s, so it leaves at 1.6 s together
				// with its shrink and fade.
				bill.GetComponent<Money>().finalVector = rect3.anchoredPosition;
				bill.GetComponent<Money>().transitionTime = _transitionInTime;
				bill.GetComponent<Money>().delayTime = (_delayUntilOut - _transitionInTime - _delayUntilIn);

				if (i == 0)
				{
					// Equals the first bill's _delayUntilOut, the moment the bills start leaving.
					finalSoundDelay = _delayUntilIn + _transitionInTime + (_delayUntilOut - _transitionInTime - _delayUntilIn);
				}

				LeanTween.scale(bill,initialScale, _transitionInTime).setDelay(_delayUntilOut)
					.setEase(LeanTweenType.easeInOutQuad);

				LeanTween.alpha(rect, 0f, _transitionInTime).setDelay(_delayUntilOut)
					.setEase(LeanTweenType.easeInOutQuad);

				_totalTime = _delayUntilOut + _transitionInTime;
				_cnt++;
			}

			// A tween with no visible target, used only as a timer for the closing sound.
			LeanTween.value(gameObject, 0, 1, finalSoundDelay).setOnComplete(PlayFinalSound);

			if (_playSounds)
			{
				if (_spendingMoney)
				{
					GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Money_Appear_2, GameDefines.Audio.Channels.SfxChannel);
				}
				else
				{
					GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Money_Disappear_2, GameDefines.Audio.Channels.SfxChannel);
				}
			}
		}

		/// <summary>
		/// Runs when a bill reaches its midpoint: plays a per-bill sound, then starts the second
		/// leg after the stored wait.
		/// </summary>
		private void OnFirstMove(object p)
		{
			if (_playSounds)
			{
				if (_spendingMoney)
				{
					GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Money_Appear_1,GameDefines.Audio.Channels.SfxChannel);
				}
				else
				{
					GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Money_Disappear_1, GameDefines.Audio.Channels.SfxChannel);
				}
			}

			GameObject bill = p as GameObject;
			Vector2 finalVector = bill.GetComponent<Money>().finalVector;
			float transitionTime = bill.GetComponent<Money>().transitionTime;
			float delayTime = bill.GetComponent<Money>().delayTime;

			LeanTween.value(bill, (bill.transform as RectTransform).GetComponent<Money>().UpdatePosition, (bill.transform as RectTransform).anchoredPosition, finalVector, transitionTime)
					.setDelay(delayTime).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnBillAnimationComplete);
		}

		/// <summary>
		/// The per-bill sound is the reverse of the midpoint one: paying in ends with a disappear
		/// sound, receiving with an appear sound.
		/// </summary>
		protected void OnBillAnimationComplete()
		{
			if (_playSounds)
			{
				if (_spendingMoney)
				{
					GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Money_Disappear_1, GameDefines.Audio.Channels.SfxChannel);
				}
				else
				{
					GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Money_Appear_1, GameDefines.Audio.Channels.SfxChannel);
				}
			}
		}

		protected void PlayFinalSound()
		{
			if (_playSounds)
			{
				if (_spendingMoney)
				{
					GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Money_Disappear_2, GameDefines.Audio.Channels.SfxChannel);
				}
				else
				{
					GameController.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Money_Appear_2, GameDefines.Audio.Channels.SfxChannel);
				}
			}
		}

		protected void OnTransitionComplete()
		{
			if (OnMoneyDone != null)
			{
				OnMoneyDone();
			}
		}

		/// <summary>
		/// Breaks the amount into as many 500s, then 100s, then 20s as fit; 760 gives one 500, two
		/// 100s and three 20s. Any part below 20 gets no bill, so 50 yields two 20s and 0 an empty
		/// list. Bills are created unparented and BillsTransition parents them.
		/// </summary>
		private List<GameObject> GetBills(int value)
		{
			List<GameObject> billList = new List<GameObject>();
			int quot500 = (int)Mathf.Floor(value / 500f);
			int rem500 = value % (500);
			int quot100 = (int)Mathf.Floor(rem500 / 100f);
			rem500 = value - (quot500*500) - (quot100*100);
			int quot20 = rem500/ (20);

			for (int i = 0; i < quot500; i++ )
			{
				GameObject b = Instantiate(_bill500Prefab) as GameObject;
				billList.Add(b);
			}
			for (int i = 0; i < quot100; i++)
			{
				GameObject b = Instantiate(_bill100Prefab) as GameObject;
				billList.Add(b);
			}
			for (int i = 0; i < quot20; i++)
			{
				GameObject b = Instantiate(_bill20Prefab) as GameObject;
				billList.Add(b);
			}
			return billList;
		}

		/// <summary>
		/// Drops the references set by Initialize.
		/// </summary>
		public void OnDestroy()
		{
			_locations = null;
			_data = null;
		}
	}
}
