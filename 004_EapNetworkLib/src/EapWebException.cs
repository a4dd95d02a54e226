/*
 * Translates an AggregateException from a blocking HTTP call into a WebExceptionStatus and a
 * Reason string, keeping the full inner-exception text in UserMessage. The checks run in a fixed
 * order, and the first that applies decides the result. Cancellation counts as a timeout. Next
 * comes the first HttpRequestException, classified by its inner WebException or SocketException.
 * Anything else falls to one of two "unexpected" overloads. The base Exception gets no message
 * from the constructor, so callers read Reason, Status and UserMessage.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace EapNetworkLib
{
    public class EapWebException : Exception
    {
        public EapWebException( AggregateException ae )
        {
            this.ProcessAggregateException( ae );
        }

        public string Reason { get; private set; }

        public WebExceptionStatus Status { get; private set; }

        public string UserMessage { get; private set; }

        private void ProcessAggregateException( AggregateException e )
        {
          // Flattening lifts exceptions out of nested AggregateExceptions so the type searches
          // below see them. UserMessage is built from the unflattened original.
          AggregateException flattenedException = e.Flatten();
          this.UserMessage = e.InnerExceptionsToString();

          // TaskCanceledException considered TimeOut
          var timeoutException = flattenedException.InnerExceptions.FirstOrDefault( ie =>
              ie.GetType() == typeof( OperationCanceledException ) || 
              ie.GetType() == typeof( TaskCanceledException ) );

          if( timeoutException != null )
          {
              this.Reason = "The request timed out.";
              this.Status = WebExceptionStatus.Timeout;
              return;
          }

          // Only the first HttpRequestException is classified; any others in the aggregate are
          // ignored for Status.
          Exception httpRequestException = flattenedException.InnerExceptions.FirstOrDefault( ie => ie.GetType() == typeof( HttpRequestException ) );

          if( httpRequestException == null )
          {
              // The AggregateException overload is chosen here because it is the more specific
              // match. Reason then lists the exception chain through GetAllExceptions.
              this.SetUnexpectedException( e );
              return;
          }

          WebException webException = httpRequestException.InnerException as WebException;

          if( webException != null )
          {
              if( webException.Status == WebExceptionStatus.ProtocolError )
              {
                  // Protocol errors get a Reason that names the status; every other WebException
                  // status is passed through with its own message.
                  this.Reason = string.Format( "Unexpected web exception status {0} and message {1}", WebExceptionStatus.ProtocolError, webException.Message );
                  this.Status = WebExceptionStatus.ProtocolError;
              }
              else
              {
                  this.Reason = webException.Message;
                  this.Status = webException.Status;
              }

              return;
          }

          SocketException socketException = httpRequestException.InnerException as SocketException;

          if( socketException != null )
          {
              this.Reason = socketException.Message;

              switch( socketException.SocketErrorCode )
              {
                  // Timeouts, unreachable hosts and aborted, reset or refused connections all map
                  // to Timeout. HostNotFound maps to NameResolutionFailure, and any other socket
                  // error maps to UnknownError.
                  case SocketError.TimedOut:
                  case SocketError.HostUnreachable:        // VPN is down.
                      this.Status = WebExceptionStatus.Timeout;
                      break;

                  case SocketError.ConnectionAborted:      // Stop AM
                  case SocketError.ConnectionReset:        // Reboot/power off.
                  case SocketError.ConnectionRefused:
                      this.Status = WebExceptionStatus.Timeout;
                      break;

                  case SocketError.HostNotFound:           // Bad DNS entry or IP address.
                      this.Status = WebExceptionStatus.NameResolutionFailure;
                      break;

                  default:
                      this.Status = WebExceptionStatus.UnknownError;
                      break;
              }

              return;
          }

          // An HttpRequestException with some other inner exception is reported by that inner
          // exception, or by itself when it has none.
          this.SetUnexpectedException( httpRequestException.InnerException ?? httpRequestException );
        }

        private void SetUnexpectedException( AggregateException ae )
        {
          // GetAllExceptions follows the InnerException links, and for an AggregateException that
          // link is its first inner exception.
          this.Reason = "Unexpected exceptions: " + ae.GetAllExceptions();
          this.Status = WebExceptionStatus.UnknownError;
        }

        private void SetUnexpectedException( Exception e )
        {
          this.Reason = "Unexpected exception type " + e.GetType().Name + " with message " + e.Message;
          this.Status = WebExceptionStatus.UnknownError;
        }
    }
}
