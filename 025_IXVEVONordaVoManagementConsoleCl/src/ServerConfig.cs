/*
 * Holds a settings snapshot for the agent daemon as a tree of mutable objects. ServerConfig owns
 * one TaskScheduler, one VersionChecker and five bool flags, and TaskScheduler in turn owns a
 * heartbeat setting, a list of per-day schedules, and start and end date parts. Every member is a
 * plain get/set pair with no validation or side effects, so a later reader sees exactly what a
 * caller wrote. The constructors build the child objects up front, so a new ServerConfig can be
 * navigated down to Scheduler.SchedulerHeartbeat without null checks until someone assigns null
 * through a setter. The classes take no locks.
 */
using System.Collections.Generic;
 
namespace IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager
{   
 public sealed class ServerConfig
    {
        /// <summary>
        /// Created in the constructor and replaced only through the Scheduler setter, which stores
        /// any reference, including null.
        /// </summary>
        private TaskScheduler taskScheduler;
        private VersionChecker fileVersionChecker;
        /// <summary>
        /// The five flags start false, as C# defaults bool fields, until a caller sets them.
        /// </summary>
        private bool isAutoUpdateRequired;
        private bool isChangewindowOn;
        private bool isUnRegistered;
        private bool isInternalDuplexEnabled;
        private bool isExternalDuplexEnabled;

        /// <summary>
        /// Creating both children here means Scheduler and FileVersionChecker are non-null on a new
        /// instance. Callers that swap in their own objects through the setters take over that
        /// guarantee.
        /// </summary>
        public ServerConfig()
        {
            taskScheduler = new TaskScheduler();
            fileVersionChecker = new VersionChecker();
        }
        #region AgentDaemon
        /// <summary>
        /// Returns the stored instance itself, so edits made through it, such as adding to
        /// DaySchedules, change this config directly.
        /// </summary>
        public TaskScheduler Scheduler
        {
            get { return taskScheduler; }
            set { taskScheduler = value; }
        }

        public VersionChecker FileVersionChecker
        {
            get { return fileVersionChecker; }
            set { fileVersionChecker = value; }
        }
        /// <summary>
        /// Flag to identify the auto update required or not.
        /// </summary>
        public bool IsAutoUpdateRequired 
        { 
            get { return isAutoUpdateRequired; } 
            set { isAutoUpdateRequired = value; } 
        }
        
        /// <summary>
        /// A plain flag with no link to the scheduling data, and nothing in this class reads it.
        /// </summary>
        public bool IsChangewindowOn
        {
            get { return isChangewindowOn; }
            set { isChangewindowOn = value; }
        }
        /// <summary>
        /// Flag to check whether the tenant is Unregistered or not.
        /// </summary>
        public bool IsUnRegistered
        {
            get { return isUnRegistered; }
            set { isUnRegistered = value; }
        }
        /// <summary>
        /// Flag to check whether the Internal Duplex is Enabled or not.
        /// </summary>
        
        public bool IsInternalDuplexEnabled
        {
            get { return isInternalDuplexEnabled; }
            set{ isInternalDuplexEnabled = value ;}
        }
        /// <summary>
        /// Stored independently of IsInternalDuplexEnabled, and the class enforces no relation
        /// between the two.
        /// </summary>
        public bool IsExternalDuplexEnabled
        {
            get { return isExternalDuplexEnabled; }
            set { isExternalDuplexEnabled = value; }
        }
        #endregion
        /// <summary>
        /// Groups the timing settings. The constructor fills every reference, so a new scheduler
        /// has an empty day list, a heartbeat of 0, and start and end parts set to 0 with null time
        /// strings.
        /// </summary>
        public sealed class TaskScheduler
        {
            private List<DaySchedule> daySchedules;
            private StartSchedule startSchedule;
            private EndSchedule endSchedule;
            private Heartbeat schedulerheartbeat;
            public TaskScheduler()
            {
                daySchedules = new List<DaySchedule>();
                schedulerheartbeat =new Heartbeat();
                startSchedule=new StartSchedule();
                endSchedule=new EndSchedule();
            }
            ///<summary>
            ///Property to identify the heart beat schedule.
            ///</summary>
            public Heartbeat SchedulerHeartbeat 
            { 
                get { return schedulerheartbeat; }
                set { schedulerheartbeat = value; } 
            }

            /// <summary>
            /// The setter swaps the whole list reference, while the getter hands out the live list,
            /// so Add or Clear on it alters this scheduler. Entries with duplicate DayId values are
            /// accepted because nothing checks them.
            /// </summary>
            public List<DaySchedule> DaySchedules
            {
                get { return daySchedules; }
                set { daySchedules = value; }
            }
            public StartSchedule StartScheduleDateTime
            {
                get { return startSchedule; }
                set { startSchedule = value; }
            }
            public EndSchedule EndScheduleDateTime
            {
                get { return endSchedule; }
                set { endSchedule = value; }
            }
            public sealed class Heartbeat
            {
                /// <summary>
                /// Defaults to 0 until set. No range is enforced, so negative values are stored as
                /// given.
                /// </summary>
                private int heartbeatSchedule;
                /// <summary>
                /// Property to identify the heartbeat schedule.
                /// </summary>
                public int HeartbeatSchedule
                {
                    get { return heartbeatSchedule; }
                    set { heartbeatSchedule = value; }
                }
            }
            public sealed class DaySchedule
            {
                private int dayId;
                private string dayName;
                private string time;

                /// <summary>
                /// DayId and DayName go through their property setters while time is written to the
                /// field directly. Because the setters only assign, all three end up set the same
                /// way, and null strings are accepted. For example, new DaySchedule(1, "A", "B")
                /// yields DayId 1, DayName "A" and Time "B".
                /// </summary>
                public DaySchedule(int dayId, string dayName, string time)
                {
                    DayId = dayId;
                    DayName = dayName;
                    this.time = time;
                }

                public int DayId
                {
                    get { return dayId; }
                    set { dayId = value; }
                }

                public string DayName
                {
                    get { return dayName; }
                    set { dayName = value; }
                }

                public string Time
                {
                    get { return time; }
                    set { time = value; }
                }
            }
            /// <summary>
            /// Date, month and year are separate ints and the time is a string, so nothing checks
            /// that they form a real date. A month of 2 with a date of 31 is stored unchanged.
            /// </summary>
            public sealed class StartSchedule
            {
                private int startScheduleDate;
                private int startScheduleMonth;
                private int startScheduleyear;
                private string startScheduletime;

                public int StartScheduleDate
                {
                    get { return startScheduleDate; }
                    set { startScheduleDate = value; }
                }
                public int StartScheduleMonth
                {
                    get { return startScheduleMonth; }
                    set { startScheduleMonth = value; }
                }
                public int StartScheduleYear
                {
                    get { return startScheduleyear; }
                    set { startScheduleyear = value; }
                }
                public string StartScheduleTime
                {
                    get { return startScheduletime; }
                    set { startScheduletime = value; }
                }
            }
            /// <summary>
            /// Mirrors StartSchedule field for field. No code here compares the two, so an end set
            /// before the start is not rejected.
            /// </summary>
            public sealed class EndSchedule
            {
                private int endScheduleDate;
                private int endScheduleMonth;
                private int endScheduleyear;
                private string endScheduletime;

                public int EndScheduleDate
                {
                    get { return endScheduleDate; }
                    set { endScheduleDate = value; }
                }
                public int EndScheduleMonth
                {
                    get { return endScheduleMonth; }
                    set { endScheduleMonth = value; }
                }
                public int EndScheduleYear
                {
                    get { return endScheduleyear; }
                    set { endScheduleyear = value; }
                }
                public string EndScheduleTime
                {
                    get { return endScheduletime; }
                    set { endScheduletime = value; }
                }
            }

        }

        /// <summary>
        /// Class denoting the File version change checking.
        /// </summary>
        public sealed class VersionChecker
        {
            /// <summary>
            /// Maximum downloading of paths.
            /// </summary>
            private int maximumDownloadCount;

            /// <summary>
            /// Accessor for maximum downloading of paths.
            /// </summary>
            public int MaximumDownloadCount
            {
                // Defaults to 0 and stores any int, including zero or negatives, without checks.
                get { return maximumDownloadCount; }
                set { maximumDownloadCount = value; }
            }
        }

    }
}
