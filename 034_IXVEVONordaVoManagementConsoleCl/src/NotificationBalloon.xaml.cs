using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Threading;

namespace IXVEVO.NordaVo.ManagementConsole.ClientSystemTray
{
    /// <summary>
    /// Interaction logic for NotificationBalloon.xaml
    /// </summary>
    public partial class NotificationBalloon : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        private string notificationVal = string.Empty;
        PopupUtil parent;
        MainWindow newmainwindow;
        string commandGuid = string.Empty;
        /// <summary>
        /// parameterized constructor to assign the parent and notification type
        /// </summary>
        /// <param name="parentObj"></param>
        public NotificationBalloon(PopupUtil parentObj)
        {
            try
            {
                InitializeComponent();
                // Requires the application's main window to be a MainWindow. If it is not, the
                // cast throws, the exception is logged below, and newmainwindow stays null.
                newmainwindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                // Bindings resolve against this control, which raises PropertyChanged for
                // NotificationTypeVal.
                DataContext = this;
                this.parent = parentObj;
                //Set default notification type
                this.NotificationTypeVal = NotificationType.Information.ToString();
            }
            catch (Exception ex)
            {
                // Constructor failures are logged, not rethrown, so the control can exist only
                // partly initialised.
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Default);
            }
        }
        /// <summary>
        /// Implementing an event for property change notification
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns only the information panel's text, not the text of the permission or OK/Cancel
        /// prompts.
        /// </summary>
        public string GetMessage
        {
            get { return txtMessage.Text; }
        }

        public string NotificationTypeVal
        {
            get { return notificationVal; }
            set
            {
                notificationVal = value;
                this.NotifyPropretyChanged("NotificationTypeVal");
            }
        }
        /// <summary>
        /// To set the message and notification type
        /// </summary>
        /// <param name="message"></param>
        /// <param name="notificationType"></param>
        public void SetMessage(string message, NotificationType notificationType)
        {
            try
            {
                // Unlike the methods below, this does not go through the Dispatcher and does not
                // change which panel is visible.
                txtMessage.Text = message;
                NotificationTypeVal = notificationType.ToString();
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Default);
            }
        }
        /// <summary>
        /// this method will set the visibilityof main panel
        /// </summary>
        /// <param name="message"></param>
        /// <param name="notificationType"></param>
        /// <param name="setmainpanelvisible"></param>
        public void SetMainPanelVisibleTrueFalse(string message, NotificationType notificationType, bool setmainpanelvisible,bool rebootrequired, bool hideCloseButton)
        {
            try
            {
                // This is set on the caller's thread before dispatching, and it is set in both
                // modes, not only when the permission panel is shown.
                newmainwindow.IsRebootRequired = rebootrequired;
                // Dispatcher.Invoke runs the update on the UI thread and waits for it, so callers
                // on other threads return only after the panels have changed. The cast to
                // MethodInvoker gives the anonymous method a concrete delegate type, which Invoke
                // needs.
                this.Dispatcher.Invoke(DispatcherPriority.Render, (MethodInvoker)delegate
                {
                    if (setmainpanelvisible)
                    {
                        txtMessage.Text = message;
                        NotificationTypeVal = notificationType.ToString();
                        pnlaskforPermission.Visibility = Visibility.Hidden;
                        pnlNotification.Visibility = Visibility.Visible;
                        pnlaskforOkCancel.Visibility = Visibility.Hidden;
                        // The close image is shown in both branches. The flag only decides whether
                        // circularBar is shown next to it.
                        if (hideCloseButton == false)
                        {
                            imgClose.Visibility = Visibility.Visible;
                            circularBar.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            imgClose.Visibility = Visibility.Visible;
                            circularBar.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        pnlaskforPermission.Visibility = Visibility.Visible;
                        pnlNotification.Visibility = Visibility.Hidden;
                        pnlaskforOkCancel.Visibility = Visibility.Hidden;
                        // Hiding the close image leaves Yes and Later as the only ways to answer
                        // the permission question.
                        imgClose.Visibility = Visibility.Hidden;
                        circularBar.Visibility = Visibility.Hidden;
                        // Only the prompt text depends on rebootrequired. The Yes button sends the
                        // same NotifyproceedInstallation(true) either way.
                        if (rebootrequired)
                        {
                            txtPermissionMessage.Text = "System reboot required. Do you want to reboot Now ?";
                        }
                        else
                        {
                            txtPermissionMessage.Text = "Download completed. Do you want to Install updates Now ?";
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Default);
            }
        }
        /// <summary>
        /// To show Ok Cancel button on balloon
        /// </summary>
        /// <param name="message"></param>
        /// <param name="notificationType"></param>
        /// <param name="commandguid"></param>
        /// <param name="hideCloseButton"></param>
        public void ShowOkCancelNotification(string message, NotificationType notificationType,string commandguid, bool hideCloseButton)
        {
            try
            {
                this.Dispatcher.Invoke(DispatcherPriority.Render, (MethodInvoker)delegate
                {
                    // The close image is hidden in both branches. The flag only decides whether
                    // circularBar is shown.
                    if (hideCloseButton == false)
                    {
                        imgClose.Visibility = Visibility.Hidden;
                        circularBar.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        imgClose.Visibility = Visibility.Hidden;
                        circularBar.Visibility = Visibility.Visible;
                    }
                    txtOkCancelPermissionMessage.Text = message;
                    NotificationTypeVal = notificationType.ToString();
                    // Kept so the OK/Cancel answer is sent with the command it belongs to. It
                    // stays until the next call overwrites it or CleanAllPanels clears it.
                    commandGuid = commandguid;
                    pnlaskforPermission.Visibility = Visibility.Hidden;
                    pnlNotification.Visibility = Visibility.Hidden;
                    pnlaskforOkCancel.Visibility = Visibility.Visible;
                    ImgIconOkCancelPanel.Visibility = Visibility.Visible;
                });
            }
            catch(Exception ex)
            {
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Default);
            }
        }
        /// <summary>
        /// Hides all the panels showing in the balloon
        /// </summary>
        public void CleanAllPanels()
        {
            // This method does not go through the Dispatcher, so it must be called on the UI
            // thread; WPF elements throw when touched from another thread.
            commandGuid = string.Empty;
            pnlaskforPermission.Visibility = Visibility.Hidden;
            pnlNotification.Visibility = Visibility.Hidden;
            pnlaskforOkCancel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// implementing property change notification
        /// </summary>
        /// <param name="property"></param>
        private void NotifyPropretyChanged(string property)
        {
            // The event is null when nothing has subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// on Click event of close button
        /// close the balloon form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                parent.CloseNotification();
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Default);
            }
        }

        /// <summary>
        /// on Mouse leave event of close button
        /// maks the button color transparent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgClose_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                imgClose.Opacity = 0.5;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Default);
            }
        }

        /// <summary>
        /// on mouse enter event of close button
        /// restore the button opacity full
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgClose_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                imgClose.Opacity = 1;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Default);
            }
        }

        /// <summary>
        /// Install button click event
        /// close the notification and call notify proceed installation event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InstallButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The balloon is closed before the service is told, so it is already gone if the
                // notification throws.
                this.parent.CloseNotification();
                CommunicationManager.CommunicationManagerInstance.NotifyproceedInstallation(true);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// postpone the button click event
        /// close the notification
        /// calls the method to notify the wait updation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Postpone_Click(object sender, RoutedEventArgs e)
        {
            try
            {      
                this.parent.CloseNotification();
                // Because SelectedValuePath is Tag, SelectedValue is the item's Tag string. For
                // example, "30" becomes 30.0 minutes. SelectedIndex starts at 0, so a value is
                // present unless the selection is cleared.
                CommunicationManager.CommunicationManagerInstance.NotifywaitingTimeofInstallation(Convert.ToDouble(cmbreminder.SelectedValue.ToString()));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Method to handle click event for Ok button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The response is sent before closing, so if it throws the balloon stays open.
                CommunicationManager.CommunicationManagerInstance.OkayCancelBalloonNotificationResponse(true,commandGuid);
                this.parent.CloseNotification();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Method to handle click event for Cancel button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CommunicationManager.CommunicationManagerInstance.OkayCancelBalloonNotificationResponse(false, commandGuid);
                this.parent.CloseNotification();
            }
            catch(Exception)
            {
                throw;
            }
        }
    }
}
