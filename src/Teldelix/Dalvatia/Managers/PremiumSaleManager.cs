/*
 * Reports whether the local clock lies inside one fixed sale window, and whether that window has
 * not ended yet.
 */
using UnityEngine;
using System;

namespace Teldelix.Dalvatia.Managers
{
    public static class PremiumSaleManager
    {
        public static readonly DateTime presidentsDayStart = new DateTime(2016, 2, 10);
        public static readonly DateTime presidentsDayEnd = new DateTime(2016, 2, 17);


        public static SaleType GetSaleType()
        {
            if (FallsBetweenDates(DateTime.Now, presidentsDayStart, presidentsDayEnd))
            {
                return SaleType.PRESIDENTS_DAY;
            }
            else
            {
                return SaleType.NONE;
            }
        }

        /// <summary>
        /// Both bounds are exclusive, so a time exactly at the start or end tick counts as outside.
        /// </summary>
        private static bool FallsBetweenDates(DateTime myDate, DateTime date1, DateTime date2)
        {
            if (myDate.Ticks > date1.Ticks && myDate.Ticks < date2.Ticks)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Also returns true for times before the window opens, since only the end is compared.
        /// </summary>
        public static bool AnyFutureSales()
        {
            if (DateTime.Now.Ticks > presidentsDayEnd.Ticks)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

    }

}
