/*
 * Asks for a birth date through three scrolling pickers, reports the age in whole years through
 * AgeGateValue, then closes. The month and year lists are filled at start and the day list at the
 * end of that frame. Every list has one padding slot at each end, so its first real entry sits at
 * index 1. On Enter the chosen day is clamped to the month's length before the age is computed.
 */
using System;
using Teldelix.Combustion.Localization;
using UnityEngine;
using Teldelix.Dalvatia;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Modals
{
	public class AgeGateModal : BlurredAnimatedView
	{

		[SerializeField] private NumericUpDownController _monthSlidePanel;
		[SerializeField] private NumericUpDownController _daySlidePanel;
		[SerializeField] private NumericUpDownController _yearSlidePanel;
		[SerializeField] private Button _enterButton;

		public event Action<int> AgeGateValue;

		protected override void OnViewAwake()
		{
			base.OnViewAwake();
			_enterButton.onClick.AddListener(OnEnterClick);
		}

		void SetAvailableDates()
		{ 
			// The padding puts JAN at index 1, so ValueIndex is the month number. The default
			// index 6 selects JUN.
			_monthSlidePanel.SetPossibleValues(new[]{ string.Empty, "JAN", "FEB", "MAR", "APR", "MAY", "JUN", "JUL", "AUG", "SEP", "OCT", "NOV", "DEC", string.Empty }, 6);

			string[] yearsCollection = GetYears();

			int defaultYear = Array.IndexOf(yearsCollection, "2010");

			// If the year is not in the list, index 1 (the earliest year) is used instead.
			defaultYear = defaultYear == -1 ? 1 : defaultYear;

			_yearSlidePanel.SetPossibleValues(yearsCollection, defaultYear);
		}

		protected override void OnViewStart()
		{
			SetAvailableDates();
			StartCoroutine(WaitForDays());
		}

		System.Collections.IEnumerator WaitForDays()
		{
			yield return new WaitForEndOfFrame();
			SetDays();
		}

		void SetDays() {
			_daySlidePanel.SetPossibleValues(GetDaysForMonthYear(), 1);
		}

		string[] GetYears() {

			int startYear = 1901;
			string[] yearsArray = new string[DateTime.Today.Year - startYear + 1];
			// The two extra slots are the null padding at each end. For example, 124 years give
			// 126 entries.
			string[] years = new string[yearsArray.Length + 2];

			for (int i = 1; i < years.Length - 1; i++) {
				years[i] = startYear.ToString();
				startYear++;
			}

			return years;

		}

		string[] GetDaysForMonthYear() {
			string[] days = new string[33];

			// Days 1 to 31 fill indexes 1 to 31 whatever the month, so ValueIndex is the day
			// number. Days the month lacks are handled on Enter.
			for (int i = 1; i <= 31; i++) {
				days[i] = i.ToString();
			}

			return days;
		}

		void OnEnterClick() {
			int currYear = int.Parse(_yearSlidePanel.Value);
			int currMonth = _monthSlidePanel.ValueIndex;
			int currDay = _daySlidePanel.ValueIndex;


			int daysInMonthCount = DateTime.DaysInMonth(currYear, currMonth);
			// For example, day 31 with month 2 in a non-leap year is clamped to 28.
			if (currDay > daysInMonthCount) currDay = daysInMonthCount;

			DateTime birthday = new DateTime(currYear, currMonth, currDay);

			if (AgeGateValue != null) AgeGateValue(Years(birthday, DateTime.Now));

			Close();
		}

		/// <summary>
		/// Counts only completed years. Someone born on day 15 of month 6 and checked 24 calendar
		/// years later gets 23 on day 14 of month 6 and 24 on day 15.
		/// </summary>
		int Years(DateTime start, DateTime end) {
			return (end.Year - start.Year - 1) +
				(((end.Month > start.Month) ||
				  ((end.Month == start.Month) && (end.Day >= start.Day))) ? 1 : 0);
		}
			

		#region Scroll Handlers
		public void OnMonthScroll(Vector2 scrollPos)
		{
			_monthSlidePanel.OnScroll(scrollPos);
		}

		public void OnDayScroll(Vector2 scrollPos)
		{
			_daySlidePanel.OnScroll(scrollPos);
		}

		public void OnYearScroll(Vector2 scrollPos)
		{
			_yearSlidePanel.OnScroll(scrollPos);
		}
		#endregion
	}
}
