namespace McoTranslation.Validator
{
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;

    /// <summary>
    /// Validator implementation for collection type of mco
    /// </summary>
    internal abstract class CollectionValueValidator : IValidator
    {
        public abstract McoResponseResult Validate(Mco mco);

        /// <summary>
        /// Compares the actual collection size with expected collection size
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="mcoValue"></param>
        /// <param name="mcoMetadata"></param>
        /// <returns>true or false</returns>
        protected static bool ValidateCollectionSize<T>(IEnumerable<T> mcoValue, McoMetadata mcoMetadata)
        {
            // Only sequences of Mco, or sequences of sequences of Mco, can be counted; anything
            // else fails the size check.
            if ((mcoValue == null) || (!(mcoValue is IEnumerable<Mco>) && !(mcoValue is IEnumerable<IEnumerable<Mco>>)))
            {
                return false;
            }

            object expectedSize;
            int? collectionSize = null;

            // A missing capability, or one that is not boxed as an int, leaves the size unlimited.
            if (mcoMetadata.Capabilities.TryGetValue("CollectionSize", out expectedSize))
            {
                collectionSize = expectedSize as int?;
            }

            if (collectionSize != null)
            {
                // -1 means no limit. Otherwise the count is an upper bound only, so with a size of
                // 3 a collection of 0 to 3 items passes and 4 fails.
                if (collectionSize != -1)
                {
                    return (mcoValue.Count() <= collectionSize);
                }

                return true;
            }

            return true;
        }

        /// <summary>
        /// Validates sub mco of collection value type mco
        /// </summary>
        /// <param name="submco"></param>
        /// <returns>MCO validator response</returns>
        protected static McoResponseResult ValidateSubMco(Mco submco)
        {
            object valueType;
            var mcoResponseResult = new McoResponseResult
            {
                ResultCode = McoResultCode.Failed,
                ResultReason = McoResultReason.None,
                ResultDetails = new NameValueCollection()
            };
            // A sub-entry without a "ValueType" capability fails with reason None rather than
            // throwing.
            if (!submco.Metadata.Capabilities.TryGetValue("ValueType", out valueType))
            {
                return mcoResponseResult;
            }

            // The sub-entry is checked by whichever validator its own ValueType selects, so
            // snapping may change its Value in place.
            mcoResponseResult = ValidatorFactory.GetValidator((ValueType) valueType).Validate(submco);
            return mcoResponseResult;
        }

        /// <summary>
        /// Create instance of CollectionValueValidator
        /// </summary>
        protected CollectionValueValidator()
        {
        }
    }
}
