using System;
using System.Collections.Generic;
using System.Threading;

namespace EapNetworkLib
{
    /// <summary>
    /// Contains methods common to all network communications
    /// </summary>
    public abstract class Manager
    {
        /// <summary>
        /// Defines a string used to indent log message levels
        /// </summary>
        protected const string Indent1 = "  ";

        /// <summary>
        /// Specifies the number of milliseconds in one second
        /// </summary>
        public const int MillisecondsInSecond = 1000;

        /// <summary>
        /// Shared by every manager; the static helpers below log through it too.
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.EapNetworkLibLog;

        /// <summary>
        /// Sets the delay in seconds needed between device interactions
        /// </summary>
        public const int DefaultDeviceDelay = 2;

        /// <summary>
        /// represents the delay in seconds needed between device interactions
        /// </summary>
        protected int deviceDelay = DefaultDeviceDelay;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected Manager()
        { }

        /// <summary>
        /// Gets the specified setting on the specified device.
        /// </summary>
        /// <param name="device">Device that the setting is on.</param>
        /// <param name="setting">Holds the setting to get from the device.</param>
        /// <returns>The value of the setting in string format.</returns>
        public abstract string GetSettingValue(DeviceAddress device, Setting setting);

        /// <summary>
        /// Sets the specified setting on the specified device.
        /// </summary>
        /// <param name="device">Device that the test setting is on.</param>
        /// <param name="setting">Holds the setting to set on the device.</param>
        public abstract void SetSettingValue(DeviceAddress device, Setting setting);

        /// <summary>
        /// Returns the number of milliseconds for the requested number of seconds.
        /// </summary>
        /// <param name="seconds">The number of seconds</param>
        /// <returns>The number of milliseconds</returns>
        public static int GetMilliseconds(int seconds)
        {
            // No overflow check: seconds above about 2,147,483 wrap the int product.
            return seconds * MillisecondsInSecond;
        }

        /// <summary>
        /// Sleeps the current thread for the requested number of milliseconds divided by two.
        /// </summary>
        /// <param name="seconds">The number of seconds to sleep before the half interval</param>
        public static void SleepHalftime(int seconds)
        {
            // Example: 3 seconds gives 3000 / 2 = 1500 ms; zero or negative seconds skip the sleep
            // entirely.
            int milliseconds = GetMilliseconds(seconds) / 2;
            if (milliseconds > 0)
            {
                Log.DebugFormat("Base.SleepHalfTime: Sleeping {0} milliseconds", milliseconds);
                Thread.Sleep(milliseconds);
            }
        }

        /// <summary>
        /// Logs the specified exception, including the status of each setting of a verify exception, and throws it
        /// </summary>
        /// <param name="exception">exception to be thrown</param>
        public void ThrowExceptionWithLogging(Exception exception)
        {
            // write items to error level for monitoring the process
            Log.Error(exception.Message);

            // Only a verify exception carries a per-setting list to log; other exceptions log just
            // the message.
            var entireVerifyException = exception as EapSettingVerifyException;
            if (entireVerifyException != null)
            {
                foreach (Setting settingFound in entireVerifyException.SettingsErrorList)
                {
                    if (settingFound.Status != null)
                    {
                        Log.Error(settingFound.Status.ToString());
                    }
                    else
                    {
                        // IndexOf reports the first match, so a setting listed twice shows the
                        // index of its first entry.
                        Log.Error(string.Format("Setting {0} of {1} is on the error list without an exception", entireVerifyException.SettingsErrorList.IndexOf(settingFound), entireVerifyException.SettingsErrorList.Count));
                    }
                }
            }

            // Rethrowing with "throw exception" resets the stack trace to this method.
            throw exception;
        }

        /// <summary>
        /// Logs the message (and inner exception message) of the specified exception, including the status of each setting of a verify exception, and throws it
        /// </summary>
        /// <param name="exception">exception to be thrown</param>
        public void ThrowExceptionMessageWithLogging(Exception exception)
        {
            // write items to error level for monitoring the process
            Log.Error("Exception message=" + exception.Message + " " + (exception.InnerException != null ? ", inner exception message=" + exception.InnerException.Message : string.Empty));

            var entireVerifyException = exception as EapSettingVerifyException;
            if (entireVerifyException != null)
            {
                foreach (Setting settingFound in entireVerifyException.SettingsErrorList)
                {
                    if (settingFound.Status != null)
                    {
                        Log.Error(settingFound.Status.ToString());
                    }
                    else
                    {
                        Log.Error(string.Format("Setting {0} of {1} is on the error list without an exception", entireVerifyException.SettingsErrorList.IndexOf(settingFound), entireVerifyException.SettingsErrorList.Count));
                    }
                }
            }

            throw exception;
        }

        /// <summary>
        /// Takes the exception and assigns the exception to all settings that don't already have an exception
        /// </summary>
        /// <param name="settings">A collection of settings to tag as being in exception because another setting was in an exception</param>
        /// <param name="exception">Exception that was raised</param>
        public void SetExceptionInSettings(List<Setting> settings, EapNetworkException exception)
        {
            // A null list is ignored so callers can pass whatever they have without checking it
            // first.
            if (settings == null)
            {
                return;
            }

            // apply this exception to all settings that don't already have one
            foreach (Setting settingFound in settings)
            {
                // An exception already recorded on a setting is kept; only settings without one
                // take the shared exception.
                if (settingFound.Status == null)
                {
                    settingFound.Status = exception;
                }
            }
        }

        /// <summary>
        /// Throws the specified exception (or a generic one if none is given) when the setting is null.
        /// </summary>
        /// <param name="setting">Object to check for null</param>
        /// <param name="exception">Exception to throw when the object is null</param>
        protected void Validate(object setting, EapNetworkException exception)
        {
            if (setting == null)
            {
                // This method never returns when the object is null, because both branches throw.
                if (exception != null)
                    ThrowExceptionMessageWithLogging(exception);
                else
                    ThrowExceptionMessageWithLogging(new EapNetworkException("Exception not specified"));
            }
        }

        /// <summary>
        /// Handle exceptions
        /// </summary>
        /// <param name="settings">The settings to use</param>
        /// <param name="e">The thrown exception</param>
        protected void HandleException(ref List<Setting> settings, Exception e)
        {
            // timeout must stop all processing
            var timeoutException = e as EapNetworkTimeoutException;
            // A timeout marks every setting, puts all of them on its list and is rethrown, ending
            // the whole batch.
            if (timeoutException != null)
            {
                SetExceptionInSettings(settings, timeoutException);
                timeoutException.SettingsErrorList.AddRange(settings);
                // throw timeout as a multi-setting exception to the top of the application flow.
                ThrowExceptionMessageWithLogging(timeoutException);
                // Not reached, because the call above always throws.
                return;
            }

            var exception = e as EapNetworkException;

            if (exception == null)
            {
                // Non-network exceptions are wrapped so every setting's Status is an
                // EapNetworkException.
                exception = new EapNetworkException(e.Message, e);
            }

            var oauthException = e as EapOAuthAccessException;
            if (oauthException != null)
            {
                SetExceptionInSettings(settings, oauthException);

                oauthException.SettingsErrorList.AddRange(settings);

                // An OAuth failure is rethrown after tagging the settings, so a single rejected
                // token stops all further processing.
                throw e;
            }

            SetExceptionInSettings(settings, exception);
        }

        /// <summary>
        /// Verifies ALL settings passed in the settings list.
        /// Specify one or more settings to verify. All the settings must have a name value pair (set in the Value
        /// property).
        /// </summary>
        /// <param name="device">The device whose to verify</param>
        /// <param name="settings">The settings list to verify</param>
        /// <returns>A list of settings that failed verification</returns>
        protected List<Setting> VerifySettings(DeviceAddress device, List<Setting> settings)
        {
            // Both checks throw on null, so the dereferences below are reached only with a device
            // and a list.
            Validate(device, new EapSettingVerifyException("Host was not specified."));
            Validate(settings, new EapSettingVerifyException("Settings list must be specified."));

            Log.DebugFormat("Base.VerifySettings: verify {0} settings on {1}", settings.Count, device.HostAddress);

            var unmatchedSettings = new List<Setting>();

            foreach (var currentSetting in settings)
            {
                Log.Debug(string.Format("Base.VerifySettings password to verify is {0}", currentSetting.Verify));
                if (!currentSetting.Verify)
                {
                    Log.Debug("Skip the settings with verify property set to false");

                    // An unverified setting still counts as unmatched if it already failed while
                    // being set, unless IgnoreSetExceptions is true.
                    if (currentSetting.Status != null && !currentSetting.IgnoreSetExceptions)
                    {
                        unmatchedSettings.Add(currentSetting);
                    }

                    Log.DebugFormat("{0}Base.VerifySettings: skipping verification for setting {1}", Indent1, currentSetting.Cookie?.GetHashCode());
                    continue;
                }

                string currentValue;

                try
                {
                    // Each read is a separate device call; one failing setting is recorded and the
                    // loop moves on to the next.
                    currentValue = GetSettingValue(device, currentSetting);
                }
                // Internal Server Errors get logged as a failed verification instead of being thrown
                catch (EapInternalServerErrorException e)
                {
                    currentSetting.Status = e;
                    unmatchedSettings.Add(currentSetting);

                    continue;
                }
                catch (EapUnauthorizedAccessException e)
                {
                    currentSetting.Status = e;
                    unmatchedSettings.Add(currentSetting);

                    continue;
                }
                catch (EapNetworkTimeoutException e)
                {
                    // A timeout marks every setting and adds all of them, so settings already
                    // added earlier in the loop appear twice in the result.
                    SetExceptionInSettings(settings, e);
                    unmatchedSettings.AddRange(settings);
                    // No further reads are tried after a timeout.
                    break;
                }
                catch (Exception e)
                {
                    var exception = e as EapNetworkException;

                    if (exception == null)
                    {
                        exception = new EapNetworkException(e.Message, e);
                    }

                    currentSetting.Status = exception;
                    unmatchedSettings.Add(currentSetting);
                    continue;
                }

                if (currentValue == null)
                {
                    // A null read compares as empty, so a setting whose Value is "" matches a null
                    // result.
                    currentValue = string.Empty;
                }

                // Ordinal, case-sensitive comparison; a null requested Value never matches.
                if (!currentValue.Equals(currentSetting.Value))
                {
                    var message = $"{Indent1}Base.VerifySettings: Error: requested value ({currentSetting.Value}) does not match current value ({currentValue})";
                    Log.Error(message);
                    // An earlier exception, for example one recorded while setting, is kept in
                    // preference to the mismatch message.
                    if (currentSetting.Status == null)
                    {
                        currentSetting.Status = new EapSettingVerifyException(message);
                    }

                    unmatchedSettings.Add(currentSetting);
                }
            }

            Log.DebugFormat("Base.VerifySettings: verified {0} settings on {1}", settings.Count, device.HostAddress);

            return unmatchedSettings;
        }
    }
}
