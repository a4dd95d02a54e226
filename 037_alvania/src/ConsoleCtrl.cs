using System;

namespace alvania {
/// <summary>
/// Hands the console's break keys (Ctrl-C, Ctrl-Break) to the subscribers of <see cref="ControlEvent"/>.
/// A handler that returns true has dealt with the event and the process goes on; false lets it end.
/// </summary>
public class ConsoleCtrl
{
    public enum ConsoleEvent
    {
        CTRL_C = 0,
        CTRL_BREAK = 1,
        CTRL_CLOSE = 2,
        CTRL_LOGOFF = 5,
        CTRL_SHUTDOWN = 6
    }

    public delegate bool ControlEventHandler(ConsoleEvent consoleEvent);

    private ControlEventHandler handlers;

    public event ControlEventHandler ControlEvent
    {
        add
        {
            if (handlers == null) Console.CancelKeyPress += OnCancelKeyPress;
            handlers += value;
        }
        remove
        {
            handlers -= value;
            if (handlers == null) Console.CancelKeyPress -= OnCancelKeyPress;
        }
    }

    private void OnCancelKeyPress(object sender, ConsoleCancelEventArgs e)
    {
        ControlEventHandler current = handlers;
        if (current == null) return;
        ConsoleEvent consoleEvent = e.SpecialKey == ConsoleSpecialKey.ControlBreak ? ConsoleEvent.CTRL_BREAK : ConsoleEvent.CTRL_C;
        bool handled = false;
        foreach (ControlEventHandler handler in current.GetInvocationList())
        {
            handled |= handler(consoleEvent);
        }
        e.Cancel = handled;
    }
}
}
