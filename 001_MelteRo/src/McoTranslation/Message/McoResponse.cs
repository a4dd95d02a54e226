using McoCommonLib.MCObjectModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace McoTranslation.Message
{
    /// <summary>
    /// Keyed by Mco, so key lookups follow Mco's equality; name-based removal below matches by Name
    /// instead.
    /// </summary>
    public abstract class McoResponse : IMcoResponse, IResponse
    {
        protected Dictionary<Mco, McoResponseResult> mcoResponses;
        public IReadOnlyDictionary<Mco, McoResponseResult> McoResponses { get { return mcoResponses; } }
        
        internal ResponseResultCode responseResultCode;
        public ResponseResultCode ResponseResultCode { get { return responseResultCode; } }

        internal ResponseResultReason responseResultReason;
        public ResponseResultReason ResponseResultReason { get { return responseResultReason; } }

        public McoResponse()
        {
            mcoResponses = new Dictionary<Mco, McoResponseResult>();
            // None marks a response that no handler has set yet.
            responseResultCode = ResponseResultCode.None;
            responseResultReason = ResponseResultReason.None;
        }

        /// <summary>
        /// Replaces an existing entry, so adding the same MCO twice keeps only the later result.
        /// </summary>
        internal void AddMcoResponse(Mco mco, McoResponseResult mcoResponseResult)
        {
            if (this.mcoResponses.ContainsKey(mco))
            {
                this.mcoResponses.Remove(mco);
            }
            this.mcoResponses.Add(mco, mcoResponseResult);
        }

        internal void AddMcoResponses(IEnumerable<KeyValuePair<Mco, McoResponseResult>> mcoResponses)
        {
            foreach (KeyValuePair<Mco, McoResponseResult> kvp in mcoResponses)
            {
                AddMcoResponse(kvp.Key, kvp.Value);
            }
        }

        internal void UpdateMcoResponses(IEnumerable<KeyValuePair<Mco, McoResponseResult>> mcoResponsesToBeUpdated)
        {
            foreach (KeyValuePair<Mco, McoResponseResult> kvp in mcoResponsesToBeUpdated)
            {
                UpdateMcoResponse(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Only changes MCOs already present; unknown MCOs are silently ignored rather than added.
        /// </summary>
        internal void UpdateMcoResponse(Mco mco, McoResponseResult mcoResponseResult)
        {
            if (this.mcoResponses.ContainsKey(mco))
            {
                this.mcoResponses[mco] = mcoResponseResult;
            }
        }

        /// <summary>
        /// Null or absent MCOs are a no-op, which lets the name-based overload pass a failed lookup
        /// straight through.
        /// </summary>
        internal void RemoveMcoResponse(Mco mco)
        {
            if ((mco != null) && this.mcoResponses.ContainsKey(mco))
            {
                this.mcoResponses.Remove(mco);
            }
        }

        /// <summary>
        /// Removes an mco response in the responses using the mco name.
        /// </summary>
        /// <param name="mcoName">Name of the Mco.</param>
        internal void RemoveMcoResponse(string mcoName)
        {
            // Removes only the first key with that name; if several MCOs share a name, the others
            // stay.
            RemoveMcoResponse(this.mcoResponses.Keys.FirstOrDefault((r => r.Name == mcoName)));
        }

        internal void RemoveMcoResponses(IEnumerable<Mco> mcos)
        {
            foreach (Mco mco in mcos)
            {
                RemoveMcoResponse(mco);
            }
        }
    }
}

namespace McoTranslation.Message
{
    /// <summary>
    /// Result details for each MCO in a <see cref="McoResponse"/>.
    /// </summary>
    public class McoResponseResult
    {
        /// <summary>
        /// Gets a <see cref="McoResultCode"/> member to indicate the result for
        /// an individual MCO of failed or the cause.
        /// </summary>
        public McoResultCode ResultCode { get; internal set; }

        /// <summary>
        /// Gets a <see cref="McoResultReason"/> member to indicate the result for
        /// an individual MCO of attentionNeeded.
        /// </summary>
        public McoResultReason ResultReason { get; internal set; }

        /// <summary>
        /// Cause details for successfully downloaded, booked or supported Mcos.
        /// </summary>
        public NameValueCollection ResultDetails { get; internal set; }

        /// <summary>
        /// Contains list of <see cref="ConstraintError"/> objects.
        /// </summary>
        public ICollection<ConstraintError> ConstraintErrors { get; private set; }

        /// <summary>
        /// Both None marks a result not yet evaluated.
        /// </summary>
        public McoResponseResult() : this(McoResultCode.None, McoResultReason.None)
        {
        }

        /// <summary>
        /// Constructs an <see cref="McoResponseResult"/> object for a given result code and reason.
        /// </summary>
        /// <param name="code">the result code.</param>
        /// <param name="reason">the result reason.</param>
        public McoResponseResult(McoResultCode code, McoResultReason reason)
        {
            ResultCode = code;
            ResultReason = reason;
            // Details start empty so callers can add to them without a null check.
            ResultDetails = new NameValueCollection();
        }

        /// <summary>
        /// ConstraintErrors stays null until the first error, so readers must handle null.
        /// </summary>
        internal void AddConstraintError(ConstraintError constraintError)
        {
            if (ConstraintErrors == null)
            {
                ConstraintErrors = new Collection<ConstraintError>();
            }
            ConstraintErrors.Add(constraintError);
        }
    }
}
