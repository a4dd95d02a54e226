/*
 * Builds a one-line summary of an aggregate exception from the type name and message of each
 * flattened inner exception's base cause.
 */
using System.Linq;

namespace EapNetworkLib
{
  public static class AggregateExceptionExtensions
  {
    public static string InnerExceptionsToString(this System.AggregateException exception)
    {
      if (exception.InnerExceptions.Count == 0)
      {
        return "Aggregate exception=[inner exceptions count=0]";
      }
      // Flatten unwraps nested aggregates, and GetBaseException reaches each innermost cause.
      var infos = exception.Flatten().InnerExceptions.Select((e) =>
      {
        var bE = e.GetBaseException();
        return "type=" + bE.GetType().Name + ":message=" + bE.Message;
      }).ToList();
      return "Aggregate exception=[" + string.Join(";", infos) + "]";
    }
  }
}
