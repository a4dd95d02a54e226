/*
 * Sends a single ICMP echo request and reduces the outcome to a boolean, logging before and after
 * each attempt. The string overload counts any reply with Success status as reachable. The
 * IPAddress overload also requires the reply to come from the exact address that was pinged. Both
 * overloads turn a PingException or a missing reply into false. Other exceptions, such as those
 * raised for invalid arguments, reach the caller.
 */
using System;
using System.Net.NetworkInformation;
using System.Net;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Communication
{
    public class ICMP
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(ICMP));

        public static bool Ping(string ipAddress, int timeout)
        {
            try
            {
                using (Ping p = new Ping())
                {
                    Tracer.Info("Ping() before sending ping to ipaddress={0} with timeout={1}", ipAddress, timeout);

                    // The timeout is in milliseconds, and Ping.Send accepts either a host name or
                    // an address literal here.
                    PingReply reply = p.Send(ipAddress, timeout);
                    IPStatus status;
                    if (reply != null)
                    {
                        status = reply.Status;

                        Tracer.Info("Ping() after sending ping to ipaddress={0} with timeout={1} status={2}", ipAddress, timeout, status);
                    }
                    else
                    {
                        Tracer.Info("Ping() after sending ping to ipaddress={0} with timeout={1} status={2}", ipAddress, timeout, "NULL");
                        // A null reply is mapped to Unknown so that the single comparison below
                        // returns false.
                        status = IPStatus.Unknown;
                    }

                    return status == IPStatus.Success;
                }
            }
            catch (PingException ex)
            {
                // PingException wraps errors raised while sending; it is logged at info level and
                // reported as unreachable.
                Tracer.Info("Ping() after sending ping to ipaddress={0} with timeout={1} exception={2}", ipAddress, timeout, ex.Message);
                return false;
            }
        }

        public static bool Ping(IPAddress ipAddress, int timeout)
        {
            try
            {
                using (Ping p = new Ping())
                {
                    Tracer.Info("Ping() before sending ping to ipaddress={0} with timeout={1}", ipAddress, timeout);

                    PingReply reply = p.Send(ipAddress, timeout);
                    if (reply != null && reply.Status == IPStatus.Success)
                    {
                        // A Success reply whose source address differs from the requested one is
                        // logged as RESPONSE_ADDRESS_MISMATCH and still counts as unreachable.
                        if (reply.Address.Equals(ipAddress))
                        {
                            Tracer.Info("Ping() after sending ping to ipaddress={0} with timeout={1} status={2}", ipAddress, timeout, reply.Status);
                            return true;
                        }
                        else
                        {
                            Tracer.Info("Ping() after sending ping to ipaddress={0} with timeout={1} status={2}", ipAddress, timeout, "RESPONSE_ADDRESS_MISMATCH");
                            return false;
                        }
                    }
                    else if (reply != null)
                    {
                        Tracer.Info("Ping() after sending ping to ipaddress={0} with timeout={1} status={2}", ipAddress, timeout, reply.Status);
                        return false;
                    }
                    else
                    {
                        Tracer.Info("Ping() after sending ping to ipaddress={0} with timeout={1} status={2}", ipAddress, timeout, "NULL");
                        return false;
                    }
                }
            }
            catch (PingException ex)
            {
                Tracer.Info("Ping() after sending ping to ipaddress={0} with timeout={1} exception={2}", ipAddress, timeout, ex.Message);
                return false;
            }
        }
    }
}
