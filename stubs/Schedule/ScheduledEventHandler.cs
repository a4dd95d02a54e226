// Stand-in for Schedule.ScheduledEventHandler (scheduled timer library).
namespace Schedule
{
    public delegate void ScheduledEventHandler(object sender, ScheduledEventArgs e);
}
