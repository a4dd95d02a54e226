/*
 * Supplies the current local date, with the time set to midnight, behind IDateTimeProvider.
 */
namespace IXVEVO.Ralvidor.Connector.Base
{
    using IXVEVO.Ralvidor.Common.Utility;
    using System;

    public class DateTimeProvider : IDateTimeProvider
    {
        public DateTime Today
        {
            get
            {
                return DateTime.Today;
            }
        }
    }
}
