/*
 * Holds a fixed set of creator names; the private constructor leaves Service, named "entity", as
 * the only instance.
 */
namespace IXVEVO.Ralvidor.Common.PostcardClient.Entities
{
    public sealed class Creator
    {
        public string ServiceName { get; private set; }

        /// <summary>
        /// entity creator
        /// </summary>
        public static readonly Creator Service = new Creator("entity");

        private Creator(string value)
        {
            this.ServiceName = value;
        }
    }
}
