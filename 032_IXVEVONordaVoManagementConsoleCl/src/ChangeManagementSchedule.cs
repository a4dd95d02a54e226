using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager;
using System;
using System.Threading;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Scheduler
{
    /// <summary>
    /// Opens the change window when TaskChecker fires: publishes NotifyToStartChangewindowtimer
    /// and, when the server config has a change window with an end in the future, publishes
    /// NotifyToStopChangewindowtimer at that end (EndSchedule date and "hours:minutes" time).
    /// </summary>
    class ChangeManagementSchedule : IDisposable
    {
        private Timer changeWindowEndTimer;

        public void InitializeChangeManagementTimer(object state)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::ChangeManagementSchedule:InitializeChangeManagementTimer(object state)");
                changeWindowEndTimer?.Dispose();
                changeWindowEndTimer = null;
                Publish(StringValuePayloadEnum.NotifyToStartChangewindowtimer);

                ServerConfig serverConfig = ConfigurationManager.ConfigurationManagerInstance.ServerConfig;
                if (serverConfig.IsChangewindowOn)
                {
                    ServerConfig.TaskScheduler.EndSchedule end = serverConfig.Scheduler.EndScheduleDateTime;
                    string[] time = end.EndScheduleTime.Split(':');
                    DateTime endTime = new DateTime(end.EndScheduleYear, end.EndScheduleMonth, end.EndScheduleDate, Convert.ToInt16(time[0]), Convert.ToInt16(time[1]), 0);
                    TimeSpan wait = endTime - DateTime.Now;
                    if (wait > TimeSpan.Zero)
                    {
                        changeWindowEndTimer = new Timer(_ => Publish(StringValuePayloadEnum.NotifyToStopChangewindowtimer), null, (long)Math.Min(wait.TotalMilliseconds, int.MaxValue - 1), Timeout.Infinite);
                    }
                    else
                    {
                        Publish(StringValuePayloadEnum.NotifyToStopChangewindowtimer);
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::ChangeManagementSchedule:InitializeChangeManagementTimer(object state)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ChangeManagementSchedule:InitializeChangeManagementTimer(object state):" + ex.Message);
                throw;
            }
        }

        public void Dispose()
        {
            changeWindowEndTimer?.Dispose();
        }

        private static void Publish(StringValuePayloadEnum payloadEnum)
        {
            NotificationManager.NotificationManager.NotificationManagerInstance.Publish(new StringValuePayload
            {
                StringPayloadEnum = payloadEnum,
                StringValue = string.Empty
            });
        }
    }
}
