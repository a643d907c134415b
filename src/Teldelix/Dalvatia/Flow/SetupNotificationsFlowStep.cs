using System;
using Teldelix.Combustion.Flow;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Managers;

namespace Teldelix.Dalvatia.Flow
{
    /// <summary>
    /// Schedules one sale reminder per day of the sale window, only for non-premium players and
    /// only once per install.
    /// </summary>
    public class SetupNotificationsFlowStep : FlowStep
    {
        #region Lifecycle

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public SetupNotificationsFlowStep()
        {
        }

        #endregion Lifecycle

        #region Overridden Methods

        /// <summary>
        /// Called when the flow step has started.
        /// </summary>
        /// <param name='data'>
        /// An array of data that has been packaged in the order the data was added to the flow step.
        /// </param>
        public override void Execute(params object[] data)
        {
            IsRunning = true;

            // setup local notifications
            LocalNotificationManager.Initialize();

            // premium
            bool isPremium;
            SingletonMonoBehaviour<GameController>.Instance.PrefsManager.GetBool(GameDefines.UserData.PREMIUM, out isPremium);

            // did we already schedule notifications for pres day?
            bool hasScheduledPD;
            // The flag is saved even when every day has already passed, so later launches never
            // schedule these reminders again.
            SingletonMonoBehaviour<GameController>.Instance.PrefsManager.GetBool(GameDefines.UserData.PD_NOTIFICATION_SCHEDULED, out hasScheduledPD);

            // are there any future sales times?
            bool anyFutureSales = PremiumSaleManager.AnyFutureSales();

            // only schedule notifications if none are already saved in prefs 
            // and the player is not premium and there are future sale times
            if (!hasScheduledPD && !isPremium && anyFutureSales)
            {
                // schedule local notifications for each day of pres day event
                int numDays = (int)(PremiumSaleManager.presidentsDayEnd - PremiumSaleManager.presidentsDayStart).TotalDays;
                // numDays is the whole number of days between start and end, rounded down. For
                // example, an end three days and six hours after the start gives 3 reminders, and
                // the end day itself gets none.
                DateTime currDate = PremiumSaleManager.presidentsDayStart;
                for (int i = 0; i < numDays; ++i)
                {
                    // Only the date is passed on, so the time of day in the start value is
                    // dropped.
                    ScheduleNotificationForDate(currDate.Year, currDate.Month, currDate.Day);
                    currDate = currDate.AddDays(1);
                }

                // save to prefs that we scheduled these notifications
                SingletonMonoBehaviour<GameController>.Instance.PrefsManager.SetBool(GameDefines.UserData.PD_NOTIFICATION_SCHEDULED, true);
            }

            MarkAsCompleted();
        }

        private void ScheduleNotificationForDate(int year, int month, int day)
        {
            // schedule the local notification at 1pm on the given day
            DateTime dt = new DateTime(year, month, day, 13, 0, 0);

            // only schedule notification in future
            DateTime nowDt = DateTime.Now;
            // Days whose 1 pm local time is already past are skipped.
            if (dt.Ticks > nowDt.Ticks)
            {
                int notificationId = LocalNotificationManager.ScheduleLocalNotification("Happy Birthday Mr. President!", "DALVATIA HERE & NOW on sale through 2/16.", string.Empty, dt);
            }
        }

        #endregion Overridden Methods
    }

} // namespace Teldelix.Dalvatia.Flow
