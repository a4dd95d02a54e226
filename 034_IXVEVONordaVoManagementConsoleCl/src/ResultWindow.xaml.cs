/*
 * Shows a borderless window listing the results of a command, read from an XML result file whose
 * path is passed to the constructor. ReadResultXml takes the file name without its "_Result.xml"
 * ending as the name of a machine-wide mutex and holds that mutex while loading the XML. It then
 * reads the CommandName of the first Results element and binds the Result items to lvUsers. Items
 * are grouped by GroupName, or for DEVICECONNECT by URLName and then GroupName. The header lets
 * the user drag the window, and the close image fades on hover and closes on click.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;



namespace IXVEVO.NordaVo.ManagementConsole.ClientSystemTray
{
    /// <summary>
    /// Interaction logic for ResultWindow.xaml
    /// </summary>
    public partial class ResultWindow : Window
    {
        string filePath = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Static, so it is shared by every ResultWindow, and each call to ReadResultXml replaces
        /// it with the mutex for that window's file.
        /// </summary>
        static System.Threading.Mutex mutex;

        public ResultWindow(string path)
        {
            InitializeComponent();
            // An implicit style keyed by typeof(Window) does not reach derived window classes on
            // its own, so it is looked up and set here.
            Style = (Style)FindResource(typeof(Window));
            // Runs after InitializeComponent because it binds to lvUsers, which must already
            // exist.
            ReadResultXml(path);

        }
        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by pressing and dragging the header.
            DragMove();
        }

        /// <summary> Image MouseEnter event Handler to change focus</summary>
        private void ImgClose_MouseEnter(object sender, MouseEventArgs e)
        {
            imgClose.Opacity = 1;

        }
        /// <summary> Image Mouse Leave event Handler to change focus</summary>
        private void ImgClose_MouseLeave(object sender, MouseEventArgs e)
        {
            imgClose.Opacity = 0.5;
        }
        /// <summary> Image button MouseDown event Handler to close result window </summary>
        private void ImgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void ReadResultXml(string filePath)
        {
            try
            {
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    XDocument xResult = null;
                    // Takes the text after the last backslash, e.g. "C:\R\PC01_Result.xml" gives
                    // "PC01_Result.xml" and then "PC01"; with no backslash, -1 + 1 gives index 0
                    // and the whole string is kept.
                    string fileName = filePath.Substring(filePath.LastIndexOf("\\") + 1);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        fileName = fileName.Replace("_Result.xml", string.Empty);
                        bool createdNew;
                        System.Security.AccessControl.MutexSecurity mutexSecurity = new System.Security.AccessControl.MutexSecurity();
                        // Grants the Everyone (World) SID modify and synchronize rights, so
                        // processes under other accounts can open and wait on the same named
                        // mutex.
                        mutexSecurity.AddAccessRule(new System.Security.AccessControl.MutexAccessRule(new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null), System.Security.AccessControl.MutexRights.Modify | System.Security.AccessControl.MutexRights.Synchronize, System.Security.AccessControl.AccessControlType.Allow));
                        // The "Global\" prefix makes the name visible across all sessions on the
                        // machine.
                        mutex = new System.Threading.Mutex(false, "Global\\" + fileName, out createdNew, mutexSecurity);
                        try
                        {
                            // Blocks with no timeout until no other holder of the same named mutex
                            // has it, so the file is only loaded while this window holds it.
                            mutex.WaitOne();
                            xResult = XDocument.Load(filePath);
                        }
                        catch
                        {
                            // On failure xResult stays null and nothing is bound.
                            MessageBox.Show("Unable to get the result, please try again later");
                        }
                        finally
                        {
                            mutex.ReleaseMutex();
                        }

                        if (xResult != null)
                        {
                            // First() throws if there is no Results element, and a missing
                            // attribute throws on Value; both end in the outer catch.
                            var commandName = xResult.Descendants("Results").First().Attribute("CommandName").Value;
                            dynamic results = DynamicXml.Parse(xResult.ToString());
                            if (commandName != "DEVICECONNECT")
                            {
                                if (results.Results != null)
                                {
                                    if (results.Results != null && results.Results.GetType() == typeof(DynamicXml))
                                    {
                                        lvUsers.ItemsSource = results.Results.Result;
                                        // Grouping is set on the default view of the items, which
                                        // is the view lvUsers shows.
                                        var view = (CollectionView)CollectionViewSource.GetDefaultView(lvUsers.ItemsSource);
                                        var groupDescription = new PropertyGroupDescription("GroupName");
                                        view.GroupDescriptions.Add(groupDescription);
                                    }
                                    else
                                    {
                                        MessageBox.Show("Result is not available, please try again later");
                                    }
                                }
                            }

                            else if (commandName == "DEVICECONNECT")
                            {
                                // Two levels of grouping: items are grouped by URLName, and each
                                // URLName group is split again by GroupName.
                                lvUsers.ItemsSource = results.Results.Result;
                                var view = (CollectionView)CollectionViewSource.GetDefaultView(lvUsers.ItemsSource);
                                var groupDescription = new PropertyGroupDescription("URLName");
                                view.GroupDescriptions.Add(groupDescription);
                                var groupDescription2 = new PropertyGroupDescription("GroupName");
                                view.GroupDescriptions.Add(groupDescription2);
                            }
                            else
                            {
                                MessageBox.Show("Result is not available, please try again later");
                            }


                        }
                    }
                }
            }
            catch
            {
                // Any exception from parsing the path, creating the mutex, reading the XML or
                // binding ends here with one message.
                MessageBox.Show("Unable to get the result, please try again later");
            }
        }

    }
}
