/*
 * Filters sheet-count-by-media-size data in a device response, removing the lists that carry no
 * count entries. For each response MCO named mcoName, the value is expected to be a List of MCOs
 * whose first element holds a Collection of MCO lists. That collection is replaced with a filtered
 * copy. Process reports any exception thrown during this as false.
 */
using System;
using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MelteRo;

namespace McoTranslation.CustomProcessors.SheetCountsByMediaSize
{
    public class SheetCountsByMediaSizeMcoResponseProcessorForDI: McoResponseProcessor
    {
        #region public methods

        public SheetCountsByMediaSizeMcoResponseProcessorForDI( McoDeviceResponse mcoResponse, RequestOperationType operationType ) : base( mcoResponse, operationType )
        {
        }

        public override Boolean Process( String mcoName )
        {
            try
            {
                ProcessSheetCountsByMediaSize( mcoName );
                return true;
            }
            catch (Exception)
            {
                // For example, an empty outer list makes the [0] index throw, and that ends here
                // as false.
                return false;
            }
        }

        #endregion public methods

        #region private methods

        private void ProcessSheetCountsByMediaSize( String mcoName )
        {
            foreach ( Mco item in this.mcoResponse.McoResponses.Keys.Where( mco => mco.Name.Equals( mcoName ) ) )
            {
                List<Mco> mcosListTransform = item.Value as List<Mco>;
                // A value that is not a List of MCOs, or whose first element holds no such
                // collection, is left as it is, and Process still returns true.
                if ( mcosListTransform != null )
                {
                    Collection<List<Mco>> collectionMcos = mcosListTransform[ 0 ].Value as Collection<List<Mco>>;
                    if ( collectionMcos != null )
                    {
                        // Drops each list that has exactly one entry or holds only MediaSizeName
                        // entries. An empty list is dropped too, because All is true on empty:
                        // sizes 3, 3, 1, 3 keep the three lists of size 3.
                        Collection<List<Mco>> newCollection = new Collection<List<Mco>>(
                            collectionMcos.Where( mcos => !(mcos.Count == 1 || mcos.All( mco => mco.Name.Equals( "MediaSizeName" ) )) ).ToList() );
                        // Assigns a new collection instead of removing entries from the old one in
                        // place.
                        mcosListTransform[ 0 ].Value = newCollection;
                    }
                }
            }
        }

        #endregion
    }
}
