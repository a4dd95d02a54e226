/*
 * Sends a file's bytes to a TCP host and port and echoes whatever the other end sends back to the
 * console. Main checks the argument count, ParseCommandLine fills the instance fields, and Go
 * connects, starts ReceiveResponseThreadMain on a second thread, streams the file, then
 * half-closes the socket and waits up to WaitMS for the receiver to finish. The two threads
 * coordinate only through shared bool fields: CancelReceive stops both loops, WaitingFor0Read
 * tells the receiver when a zero-byte read means an orderly close, and RecieveEOJ,
 * ShutdownProperly and AbortedConnection report how receiving ended. With -w or
 * -backwardcompatibleheaders, PJL job markers wrap the data and the receiver watches for UEL to
 * detect the end of the job.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.IO;
using System.Globalization;
using System.Diagnostics;

namespace alvania {
class Alvania
{
    public Alvania()
    {
    }

    /// <summary>
    /// Replaced by the token after -p, converted with Convert.ToInt32.
    /// </summary>
    int PortNum = 9100;   // default
    /// <summary>
    /// Set by the receiver thread whenever its read loop ends in an exception; when set, Go skips
    /// its final 50 ms pause.
    /// </summary>
    bool AbortedConnection = false;

    FileInfo mFileInfo;
    /// <summary>
    /// Shared stop flag, set by MyHandler, by the receiver when the peer closes or the job ends,
    /// and by Go once its wait ends; the send loop, the wait loop and the receive loop all test it.
    /// </summary>
    bool CancelReceive = false;
    TcpClient2 oClient;
    NetworkStream oNetStream;
    /// <summary>
    /// Reader used by Go's send loop; Main opens a separate reader only to check that the file can
    /// be opened.
    /// </summary>
    BinaryReader oFileStream;
    Thread receiveThread;

    string ServerAddress = "localhost";
    string UStatusPageOn = "@PJL USTATUS PAGE=ON\r\n";
    /// <summary>
    /// Written alone as job header and footer in the default -w mode and searched for in replies;
    /// -backwardcompatibleheaders replaces it with a single control character, which then ends the
    /// footer and becomes the reply marker.
    /// </summary>
    string UEL = "\x1B%-12345X";
    bool BackwardCompatibleHeaders = false;

    /// <summary>
    /// Go appends the quoted JobName and a CRLF, plus UStatusPageOn for the header; used only with
    /// -backwardcompatibleheaders.
    /// </summary>
    string BeginOfJob = "\x1B%-12345X" + "@PJL USTATUSOFF\r\n" + "@PJL SET JOBID=ON\r\n" + "@PJL USTATUS JOB=ON\r\n" + "@PJL USTATUS DEVICE=ON\r\n" + "@PJL JOB NAME=";
    string EndOfJob = "\x1B%-12345X" + "@PJL USTATUSOFF\r\n" + "@PJL SET JOBID=OFF\r\n" + "@PJL USTATUS JOB=OFF\r\n" + "@PJL USTATUS DEVICE=OFF\r\n" + "@PJL EOJ NAME=";
    string JobName = "cSharp_alvania";

    /// <summary>
    /// Set only when a received chunk contains UEL while TrueEndofJob is on; it ends the receive
    /// loop.
    /// </summary>
    bool RecieveEOJ = false;
    /// <summary>
    /// Set by Go right after the send-side shutdown; before that the receiver treats a zero-byte
    /// read as a pause and retries after 100 ms, afterwards as the peer's orderly close.
    /// </summary>
    bool WaitingFor0Read = false;

    long WaitMS = (long)TimeSpan.FromSeconds(90).TotalMilliseconds;  //waits for response no more than 90 seconds
    bool TrueEndofJob = false;   // sends and receives proper end of job indicators
    /// <summary>
    /// The file is copied in reads of up to 8192 bytes, each written to the socket at once.
    /// </summary>
    byte[] aSendBuff = new byte[8192];
    bool Verbose = false;
    bool DebugFlag = false;
    /// <summary>
    /// True when receiving ended with an orderly zero read, with UEL seen, or with socket error
    /// 10054; combined with a wait above 20 s it lets Go skip its final pause.
    /// </summary>
    bool ShutdownProperly = false;

    /// <summary>
    /// States for ParseCommandLine: what the next token is expected to be.
    /// </summary>
    enum expect { flag , servername, portnum, waitms };

    [STAThread]
    static void Main(String[] args)
    {
            // Fewer than three arguments prints usage; a minimal run such as "file -x host" has
            // exactly three.
            if (args.Length < 3)
            {
			  Console.Error.WriteLine("C# Win32 ALVANIA");
              Console.Error.WriteLine("alvania filename <-x HostName> [-p PortNum (default = 9100)] [-w [WaitMS]] -v");
              Console.Error.WriteLine("");
              Console.Error.WriteLine("-w        : waits for response for 300 secs, 5 minutes");
              Console.Error.WriteLine("-v        : Turns on verbose output");
              Console.Error.WriteLine("-debug        : Turns on debug tracing output");
              Console.Error.WriteLine("-backwardcompatibleheaders");
              Console.Error.WriteLine("-w WaitMS : waits for response for specified # of MS");
              Console.Error.WriteLine("if -w WaitMS and -w are not specified, a wait of 90 seconds is used when closing down the socket");
              Console.Error.WriteLine("Note: using .Net timeouts for send and recieve\n");
              Console.Error.WriteLine("Fabrikam Restricted. Please send feedback to");
              Console.Error.WriteLine(" feedback@printtool.example");
              Console.Error.WriteLine("Copyright (c) 2008 Fabrikam Company, all rights reserved.");
            }
            else
            {
                Alvania x = new Alvania();
                // mFileInfo stays null when every token was an option or option value, e.g. "-x
                // host -v".
                x.ParseCommandLine(args);
                if (x.mFileInfo == null)
                {
		        Console.Error.WriteLine("C# Win32 ALVANIA");
                Console.Error.WriteLine("alvania filename <-x HostName> [-p PortNum (default = 9100)] [-w [WaitMS]] -v");
                Console.Error.WriteLine("Please Specify a filename");
                }
                else
                {
                    BinaryReader oFileStream;
                    try
                    {   
                        // Opened only to report an unreadable file early and stop; Go opens the
                        // file again for sending.
                        oFileStream = new BinaryReader(x.mFileInfo.OpenRead());
                        if (oFileStream == null)
                        {
                            Console.Error.WriteLine("Null/Unable open FileStream.");
                            return;
                        }

                    }
                        
                    catch (Exception e)
                    {
                        Console.WriteLine("Exception caught!!!");
                        Console.WriteLine("Source : " + e.Source);
                        Console.WriteLine("Message : " + e.Message);
                        return;
                    }

                    if (x.TrueEndofJob)
                    {
                        // With end-of-job markers on, the job name in the PJL headers is the file
                        // name without its directory.
                        x.JobName = x.mFileInfo.Name;
                    }
                    // Go returns false when the client is not connected or when an exception
                    // escapes, which it has already printed.
                    if (x.Go() == false)
                    {
                        Console.WriteLine("Early false return from internal functions! ");
                    }
                    if (x.DebugFlag)
                    {
                        if (x.TrueEndofJob)
                        {
                            Console.WriteLine("True EOJ recieved: " + x.RecieveEOJ);
                        }

                    }
                }
              }
    }

    /// <summary>
    /// Walks the tokens once, using nextarg to decide whether the current token is a flag or the
    /// value of the previous flag; flags match case-insensitively.
    /// </summary>
    public void ParseCommandLine(string[] args)
    {
        expect nextarg = expect.flag;
        string file_option_arg = "";
        int argpos = 0;
        foreach (string arg in args)
        {
            if (nextarg == expect.flag)
            {
                if (arg.ToLower().Equals("-x")) nextarg = expect.servername;
                else if (arg.ToLower().Equals("-p")) nextarg = expect.portnum;
                else if (arg.ToLower().Equals("-v")) Verbose = true;
                else if (arg.ToLower().Equals("-debug")) DebugFlag = true;
                else if (arg.ToLower().Equals("-backwardcompatibleheaders"))          //puts MEM header at top of file, end of job header at end
                {
                    UEL = "\x04";
                    BackwardCompatibleHeaders = true;
                    TrueEndofJob = true;     //forces use of proper end of job header
                }
                else if (arg.ToLower().Equals("-w"))
                {
                    // The value after -w is optional: if the next token parses as a long it
                    // becomes WaitMS and is consumed by the waitms state, otherwise WaitMS is five
                    // minutes and the next token is parsed normally; e.g. "-w -v" gives 300000 ms
                    // and still turns on verbose output.
                    nextarg = expect.flag;
                    TrueEndofJob = true;  //recieve proper end of job header.  forced by -w switch
                    long lDefaultWaitMS;
                    lDefaultWaitMS = Convert.ToInt64(TimeSpan.FromMinutes(5).TotalMilliseconds);
                    if (args.Length > argpos + 1)    //if there are more args
                    {
                        // A successful TryParse has already stored WaitMS; the waitms branch
                        // converts the same token again.
                        if (!Int64.TryParse(args[argpos + 1],out WaitMS)) WaitMS = lDefaultWaitMS;
                        else nextarg = expect.waitms;    //the wait value is consumed as the next arg
                    }
                    else
                    {
                        WaitMS = lDefaultWaitMS;
                    }
                }
                else
                {
                    // Only the first such token is kept; each later one rebuilds mFileInfo from
                    // that same first name.
                    if (file_option_arg.Length < 1) file_option_arg = arg;
                    nextarg = expect.flag;
                    mFileInfo = new FileInfo(file_option_arg);
                }
            }
            else if (nextarg == expect.portnum) 
            {
                PortNum = Convert.ToInt32(arg);
                nextarg = expect.flag;
            }
            else if (nextarg == expect.waitms) 
            {
                // Saves the value TryParse stored so a failed Int32 conversion can restore it; a
                // token that fits a long but not an int, such as 5000000000, reaches the catch.
                long wait_time_ms = WaitMS;
                nextarg = expect.flag;
                try 
                {
                WaitMS = Convert.ToInt32(arg);
                }
                catch (Exception e)
                {
                    WaitMS = wait_time_ms;
                        if (DebugFlag)
                        {
                            Console.WriteLine("Exception caught!!!");
                            Console.WriteLine("Source : " + e.Source);
                            Console.WriteLine("Message : " + e.Message);
                        }
                    String[] ClearArgString = new String[1];
                    ClearArgString[0] = arg;
                    string[] newArgs = ClearArgString;
                    // The token is reparsed in a fresh call with its own state, where it is read
                    // as a flag or a file name.
                    ParseCommandLine(newArgs);
                }
                

            }
            else if (nextarg == expect.servername)
            {
                ServerAddress = arg;
                nextarg = expect.flag;
            }
            else Console.Error.WriteLine("Unknown argument following an option");
            argpos++;
        }
    }

    /// <summary>
    /// Runs the whole session on the calling thread and returns true once it finishes, even after a
    /// cancel; it returns false when the client is not connected or any exception escapes, after
    /// printing it.
    /// </summary>
    public bool Go()
    {
        try
        {
            if (mFileInfo != null)
            {
                // The TcpClient constructor connects before returning; a failure throws and is
                // reported by the catch at the end.
                oClient = new TcpClient2(ServerAddress, PortNum);
                if (oClient == null)
                {
                    Console.Error.WriteLine("Null/Unable to connect.");
                    return false;
                }
                else if (!oClient.Connected)
                {
                    Console.Error.WriteLine("Unable to connect.");
                    return false;
                }
                else
                {
                oFileStream = new BinaryReader(mFileInfo.OpenRead());
                if (oFileStream == null)
                {
                    Console.Error.WriteLine("Null/Unable open FileStream.");
                    return false;
                }
                // The receiver thread reads from this same stream, so it must be assigned before
                // that thread starts.
                oNetStream = oClient.GetStream();  //NetworkStream oNetStream
                CancelReceive = false;


                // Console control events are routed to MyHandler, which sets CancelReceive so the
                // send and wait loops stop at their next check.
                ConsoleCtrl ctrlc = new ConsoleCtrl();
                ctrlc.ControlEvent += new ConsoleCtrl.ControlEventHandler(MyHandler);

                // Cloned so the zero-decimal setting affects only this message; "{0:n}" then
                // prints the length with group separators and no decimals.
                NumberFormatInfo numberFormat = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
                numberFormat.NumberDecimalDigits = 0;

                if (Verbose) Console.Write("Sending File: {0}    ({1} bytes) : ", mFileInfo.Name, String.Format(numberFormat, "{0:n}", mFileInfo.Length));

                long lFilePos = 0L;

                // Started before any bytes are written so replies are echoed while the file is
                // still being sent.
                receiveThread = new Thread(new ThreadStart(ReceiveResponseThreadMain));
                receiveThread.Start();

                int ret = 1;

                int bytes = 0;
                if (TrueEndofJob)
                {
                    string stringMyJobHeader = "";
                    if (BackwardCompatibleHeaders)
                    {
                        stringMyJobHeader = BeginOfJob + '"' + JobName + '"' + "\r\n" + UStatusPageOn;
                    }
                    else
                    {
                        stringMyJobHeader = UEL;
                    }
                    // Character count equals byte count because the header is encoded as ASCII.
                    bytes = stringMyJobHeader.Length;

                    ASCIIEncoding asen = new ASCIIEncoding();
                    oNetStream.Write(asen.GetBytes(stringMyJobHeader), 0, bytes);
                    if (DebugFlag) Console.WriteLine("stringMyJobHeader.");
                    if (DebugFlag) Console.WriteLine(stringMyJobHeader);
                    if (DebugFlag) Console.WriteLine(".stringMyJobHeader");
                }

                // Stops at end of file, where Read returns 0, or when CancelReceive is set; ret
                // keeps the last count for the debug line below.
                while (!CancelReceive && (ret = oFileStream.Read(aSendBuff, 0, aSendBuff.Length)) > 0)
                {
                    oNetStream.Write(aSendBuff, 0, ret);

                    lFilePos += ret;
                    if (Verbose)
                    {
                        long latest = lFilePos * 100 / mFileInfo.Length;
                        Console.Write(String.Format("", latest));
                    }
                }
                if (DebugFlag && ret <= 0) Console.WriteLine("got {0} bytes from the filestream", ret);

                oFileStream.Close();
                if (Verbose && !CancelReceive)
                {
                    Console.WriteLine("100%");
                }
                // Reports how far sending got, e.g. 4096 of 16384 bytes prints "25%".
                if (CancelReceive)
                {
                    Console.WriteLine("Network closed before/as sending complete");
                    Console.WriteLine("{0,2}%", lFilePos * 100 / mFileInfo.Length);
                }
                // After a cancel the footer is skipped, so a cancelled job never receives its
                // end-of-job marker.
                if (TrueEndofJob && !CancelReceive)
                {
                    string stringMyJobFooter = "";
                    if (BackwardCompatibleHeaders)
                    {
                        stringMyJobFooter = EndOfJob + '"' + JobName + '"' + "\r\n" + UEL;
                    }
                    else
                    {
                        stringMyJobFooter = UEL;
                    }
                    bytes = stringMyJobFooter.Length;
                    ASCIIEncoding asen = new ASCIIEncoding();
                    oNetStream.Write(asen.GetBytes(stringMyJobFooter), 0, bytes);
                    if (DebugFlag) Console.WriteLine("stringMyJobFooter.");
                    if (DebugFlag) Console.WriteLine(stringMyJobFooter);
                    if (DebugFlag) Console.WriteLine(".stringMyJobFooter");
                }

                // Half-closes the connection: the peer sees end of data while this side can still
                // read replies.
                oClient.Shutdown(SocketShutdown.Send);

                WaitingFor0Read = true;


                if (DebugFlag) Console.WriteLine("Connected 334 " + oClient.Connected);

                DateTime start = DateTime.Now;
                // Polls once a second, so the wait can exceed WaitMS by up to a second; it ends
                // early when the receiver thread finishes.
                while ( receiveThread.IsAlive && DateTime.Now.Subtract(start).TotalMilliseconds < WaitMS )
                {
                    Thread.Sleep(1000);
                }

                if (DebugFlag) Console.WriteLine("Connected 338 " + oClient.Connected);
                if (DebugFlag) Console.WriteLine("After write wait loop.  mReceiveThread.IsAlive is " + receiveThread.IsAlive + " and mCancelReceive is " + CancelReceive);
  
                // CancelReceive still false here means the wait ran out with the receiver running;
                // setting it stops that loop after its current read.
                if (CancelReceive == false)
                {
                    if (Verbose)
                    {
                        if (WaitMS > 0)
                        {
                            Console.WriteLine("Waiting " + TimeSpan.FromMilliseconds(WaitMS).ToString() + " for response... press a <CTRL-C> to exit");
                        }
                    }
                    CancelReceive = true;
                }
                
                // The receiver may still be blocked in Read, which never checks CancelReceive, so
                // it is interrupted and then aborted after 200 ms.
                if (receiveThread.IsAlive)
                {
                    receiveThread.Interrupt();
                    Thread.Sleep(200);
                    receiveThread.Abort();
                }

                if (DebugFlag) Console.WriteLine("Connected 349 " + oClient.Connected);
                 ctrlc.ControlEvent -= new ConsoleCtrl.ControlEventHandler(MyHandler);
                 if (DebugFlag) Console.WriteLine("mShutdownProperly? " + ShutdownProperly);
                 if (DebugFlag) Console.WriteLine("mAbortedConnection? " + AbortedConnection);
                 if (DebugFlag) Console.WriteLine("Connected 309" + oClient.Connected);
                 
                 // Pauses 50 ms unless receiving aborted, or ended properly with a wait above 20
                 // s; e.g. a proper close with the default 90 s wait skips the pause, the same
                 // close with -w 10000 takes it.
                 if (!AbortedConnection && !(ShutdownProperly && WaitMS > TimeSpan.FromSeconds(20).TotalMilliseconds))
                 {
                     if (DebugFlag)
                     {
                         Console.WriteLine("mShutdownProperly? " + ShutdownProperly);
                         Console.WriteLine("mAbortedConnection? " + AbortedConnection);
                         Console.WriteLine("Connected 323 " + oClient.Connected);
                         Console.WriteLine("After Send-side-shutdown Waiting seconds: " + TimeSpan.FromSeconds(1).ToString());
                     }

                     Thread.Sleep(50);
                 }

                 // Closes both directions once waiting is over.
                 oClient.Shutdown(SocketShutdown.Both);
                }
            }
            else
            {
                if (DebugFlag) Console.WriteLine("Problem opening the file");
            }


            if (DebugFlag)
            {
                Console.WriteLine("Exiting");
                Console.WriteLine("Connected 338" + oClient.Connected);
            }
            return true;
        }

        catch (Exception e)
        {
            Console.Error.WriteLine("Error: " + e);
            return false;
        }

    }
    private void KillProcess()
    {
        System.Diagnostics.Process currentProcess;
        // Get the current process.
        currentProcess = System.Diagnostics.Process.GetCurrentProcess();
        // Kill the current process.
        currentProcess.Kill();
    }

    /// <summary>
    /// Prints the event and sets CancelReceive, which the send loop, Go's wait loop and the receive
    /// loop each check.
    /// </summary>
    public bool MyHandler(ConsoleCtrl.ConsoleEvent consoleEvent)
    {
        Console.WriteLine("Event: {0}", consoleEvent);
        CancelReceive = true;
        return false;

    }

    /// <summary>
    /// Receiver thread body: reads replies until CancelReceive or RecieveEOJ is set, writing each
    /// chunk to the console as ASCII.
    /// </summary>
    void ReceiveResponseThreadMain()
    {
        try
        {
            int bytes = 0; //bytes recieved in total
            while (!CancelReceive && !RecieveEOJ)
            {
                Byte[] aRecieveBuffer = new Byte[8192];
                string RecievedResponse = String.Empty;

                // Blocks until data arrives, the peer closes (returns 0), or the socket fails
                // (throws).
                Int32 ReadReturns = oNetStream.Read(aRecieveBuffer, 0, aRecieveBuffer.Length);  //read will lock the thread
                Int32 rt = oNetStream.ReadTimeout;
                RecievedResponse = System.Text.Encoding.ASCII.GetString(aRecieveBuffer, 0, ReadReturns);
                bytes += ReadReturns;

                if (ReadReturns == 0)
                {
                    if (WaitingFor0Read)
                    {
                        if (DebugFlag) Console.WriteLine("Read 0 bytes while mWaitingFor0Read");
                        CancelReceive = true;
                        ShutdownProperly = true;
                    }
                    else
                    {
                        if (DebugFlag) Console.WriteLine("Read 0 bytes while not yet mWaitingFor0Read");
                        Thread.Sleep(100);
                    }
                }
                else
                {
                    if (TrueEndofJob)
                    {
                        String waitfor = UEL;
                        // The marker is found only when it lies within one chunk; a marker split
                        // across two reads is not detected.
                        if (RecievedResponse.Contains(waitfor))
                        {
                            RecieveEOJ = true;
                            ShutdownProperly = true;
                            CancelReceive = true;
                        }
                    }

                    // The chunk holding the marker is still printed before the loop exits.
                    Console.Write(RecievedResponse);

                    Thread.Sleep(100);
                }
            }
        }

        catch (Exception e)
        {
            // Any exception, including one raised by Go interrupting or aborting this thread, ends
            // receiving and marks the connection aborted.
            if (DebugFlag)
            {
                Console.WriteLine("Exception caught!!!");
                Console.WriteLine("Source : " + e.Source);
                Console.WriteLine("Message : " + e.Message);
            }
            CancelReceive = true;
            AbortedConnection = true;

            if (e is System.IO.IOException && e.InnerException is System.Net.Sockets.SocketException)
            {
                SocketException se = (SocketException)(e.InnerException);
                int code = se.ErrorCode;
                ShutdownProperly = code == 10054;   // "An existing connection was forcibly closed by the remote host."
            }
                
        }


    }

}

public class TcpClient2 : TcpClient
{
    // wrapper class around TcpClient to be able to use protected socket
    public TcpClient2(string hostname, int port) : base(hostname,port)
    {
    }

    /// <summary>
    /// Forwards to Shutdown on the Socket held in TcpClient's protected Client property, which Go
    /// needs to half-close the send side.
    /// </summary>
    public void Shutdown(SocketShutdown how)
    {
        Client.Shutdown(how);
    }
}

}
