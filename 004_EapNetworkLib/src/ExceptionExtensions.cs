/*
 * Lists an exception and its nested InnerException chain as a single comma-joined string. A lazy
 * walker yields each item and steps to the next until a stop test fails. For an outer
 * InvalidOperationException wrapping an IOException, the result reads "type
 * InvalidOperationException and message …,type IOException and message …".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EapNetworkLib
{
    public static class ExceptionExtensions
    {
        private static IEnumerable<TSource> FromHierarchy<TSource>( this TSource source, Func<TSource, TSource> nextItem, Func<TSource, bool> canContinue )
        {
            {
                var current = source;

                // The source itself is yielded first if it passes the test. A null source with the
                // null-stop overload yields nothing.
                while( canContinue( current ) )
                {
                    yield return current;
                    current = nextItem( current );
                }
            }
        }

        private static IEnumerable<TSource> FromHierarchy<TSource>( this TSource source, Func<TSource, TSource> nextItem ) where TSource : class
        {
            return FromHierarchy( source, nextItem, s => s != null );
        }

        /// <summary>
        /// get all inner exceptions
        /// </summary>
        /// <param name="exception"></param>
        /// <returns>string - name of all inner exceptions</returns>
        public static string GetAllExceptions( this Exception exception )
        {
            var messages = exception.FromHierarchy( ex => ex.InnerException ).Select( ex => "type " + ex.GetType().Name + " and message " + ex.Message );

            return string.Join( ",", messages );
        }
    }
}
