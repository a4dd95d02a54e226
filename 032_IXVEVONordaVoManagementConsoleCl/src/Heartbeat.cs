/*
 * Runs a repeating System.Timers.Timer whose interval comes from the server configuration, and on
 * each tick publishes the notifications that drive the other schedulers. Construction builds and
 * starts the timer through StartHeartbeat, then subscribes HeartbeatTimer so that a StartHeartbeat
 * notification restarts it with a freshly read interval. On each tick TimerCallback compares the
 * two-digit month with currentMonth and publishes StartMonthlyScheduler when they differ. On a
 * registered install the tick also publishes CommandUpdater, ProvisioningUpdater and
 * StartScheduler. The tick and the restart path share the timer and currentMonth.
 */
using System;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using System.Timers;
using Microsoft.Practices.Prism.Events;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller;
using IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Scheduler
{
    internal class Heartbeat : IDisposable
    {
        #region Variables
        /// <summary>
        /// Created once in InitializeHeartbeat and reused by every restart. StartHeartbeat only
        /// changes its interval and handler, so the timer must exist before StartHeartbeat runs.
        /// </summary>
        System.Timers.Timer heartbeatTimer;
        /// <summary>
        /// Two-digit month ("01" to "12") of the last start or tick, compared as text with the
        /// current month to detect a month change.
        /// </summary>
        string currentMonth;
        #endregion

        #region Constructor
        public Heartbeat()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"Begin::Heartbeat:Heartbeat()");
                // The timer is created and started before the subscription below, because
                // HeartbeatTimer calls StartHeartbeat, which dereferences heartbeatTimer.
                InitializeHeartbeat();

                // Any earlier registration of this handler is removed first, so subscribing again
                // does not add it twice. The predicate admits only StartHeartbeat payloads.
                NotificationManager.NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(HeartbeatTimer);
                NotificationManager.NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(HeartbeatTimer, ThreadOption.BackgroundThread, false, i => i.StringPayloadEnum == StringValuePayloadEnum.StartHeartbeat);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"End::Heartbeat:Heartbeat()");
            }
            catch (Exception ex)
            {
                // Failures from initialisation or subscribing end here and go to the shared
                // handler under the LogAndComponentRethrow policy.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Error::Heartbeat:Heartbeat Constructor" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogAndComponentRethrow);
            }
        }
        #endregion

        #region Protected Methods
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the timer is released, and only on the disposing path; the false path has nothing
        /// to free.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                heartbeatTimer.Dispose();
            }
        }
        #endregion

        #region Private Methods
        private void InitializeHeartbeat()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"Begin::Heartbeat:InitializeHeartbeat()");
                heartbeatTimer = new System.Timers.Timer();
                StartHeartbeat();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"End::Heartbeat:InitializeHeartbeat()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Error::Heartbeat:InitializeHeartbeat()" + ex.Message);
                throw;
            }
        }

        private void TimerCallback(object sender, ElapsedEventArgs e)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"Begin::Heartbeat:TimerCallback(object sender, ElapsedEventArgs e):Starting TimerCallback");
                // Example: a start on 31 January sets currentMonth to "01". The first tick on 1
                // February reads "02", so StartMonthlyScheduler is published and currentMonth
                // becomes "02", and later February ticks take the else branch. December to January
                // also differs ("12" against "01").
                var SystemCurrentMonth = DateTime.Now.ToString("MM");
                if (SystemCurrentMonth != currentMonth)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"Begin::Heartbeat:TimerCallbackMonth is not same, current month " + currentMonth);
                    StringValuePayload stringValuePayload = new StringValuePayload();
                    stringValuePayload.StringPayloadEnum = StringValuePayloadEnum.StartMonthlyScheduler;
                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish(stringValuePayload);
                    currentMonth = SystemCurrentMonth;
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"Begin::Heartbeat:TimerCallbackMonth is not same, current month " + currentMonth);
                }
                else
                {
                    currentMonth = SystemCurrentMonth;
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"Begin::Heartbeat:TimerCallbackMonth is same, current month " + currentMonth);
                }

                // After trimming, the comparison is exact, so only an upper-case "Y" counts as
                // registered. Otherwise the tick does nothing beyond the month check.
                if (RegistryClass.RegClassInstance.GetRegistryFieldValue("Registered").Trim() == "Y")
                {
                    Controller.Controller controller = Controller.Controller.ControllerInstance;
                    // Publishes CommandUpdater and then ProvisioningUpdater, each with an empty
                    // StringValue, before the StartScheduler request below.
                    StringValuePayload stringValuePayload = new StringValuePayload();
                    stringValuePayload.StringPayloadEnum = StringValuePayloadEnum.CommandUpdater;
                    stringValuePayload.StringValue = string.Empty;
                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish(stringValuePayload);
                    stringValuePayload.StringPayloadEnum = StringValuePayloadEnum.ProvisioningUpdater;
                    stringValuePayload.StringValue = string.Empty;
                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish(stringValuePayload);
                    StringValuePayload SchedularTriggerPayload = new StringValuePayload();
                    SchedularTriggerPayload.StringPayloadEnum = StringValuePayloadEnum.StartScheduler;
                    // The StartScheduler request carries "HeartbeatTimer" as its StringValue.
                    SchedularTriggerPayload.StringValue = "HeartbeatTimer";
                    NotificationManager.NotificationManager.NotificationManagerInstance.Publish(SchedularTriggerPayload);
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Confidential, $"Heartbeat:TimerCallback()::Check duplex connection now.");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"End::Heartbeat:TimerCallback(object sender, ElapsedEventArgs e):Starting TimerCallback");
            }
            catch (Exception ex)
            {
                // An exception in one tick is logged and passed to the shared handler. AutoReset
                // is left at its default, so the timer keeps ticking.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Error::Heartbeat:TimerCallback(object sender, ElapsedEventArgs e):Starting TimerCallback:" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogAndComponentRethrow);
            }
        }

        /// <summary>
        /// Handles StartHeartbeat notifications and ignores the payload content. It only restarts
        /// the timer, so a changed HeartbeatSchedule takes effect.
        /// </summary>
        private void HeartbeatTimer(StringValuePayload stringValuePayload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"Begin::Heartbeat:HeartbeatTimer(StringValuePayload stringValuePayload)");
                StartHeartbeat();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"End::Heartbeat:HeartbeatTimer(StringValuePayload stringValuePayload)");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Error::Heartbeat:HeartbeatTimer(StringValuePayload stringValuePayload):" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogAndComponentRethrow);
            }
        }

        private void StartHeartbeat()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"Begin::Heartbeat:StartHeartbeat()");
                // When the timer is already running, its handler is detached first. Otherwise the
                // re-attach below would register TimerCallback twice and fire it twice per tick.
                if (heartbeatTimer.Enabled)
                {
                    heartbeatTimer.Elapsed -= TimerCallback;
                    heartbeatTimer.Stop();
                    heartbeatTimer.Enabled = false;
                }
                // Interval is in milliseconds, so a HeartbeatSchedule of "60000" gives one tick
                // per minute. A zero, negative or non-numeric value makes the conversion or the
                // Interval setter throw, which is logged and rethrown.
                heartbeatTimer.Interval = Convert.ToDouble(ConfigurationManager.ConfigurationManagerInstance.ServerConfig.Scheduler.SchedulerHeartbeat.HeartbeatSchedule);
                heartbeatTimer.Elapsed += TimerCallback;
                heartbeatTimer.Enabled = true;
                heartbeatTimer.Start();
                // Resetting the month here means that the first tick after a start or restart
                // within the same month publishes no StartMonthlyScheduler.
                currentMonth = DateTime.Now.ToString("MM");
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, $"End::Heartbeat:StartHeartbeat()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, $"Error::Heartbeat:StartHeartbeat():" + ex.Message);
                throw;
            }
        }
        #endregion
    }
}
