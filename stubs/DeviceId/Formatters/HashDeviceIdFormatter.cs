// Stand-in for DeviceId's HashDeviceIdFormatter: hashes the components' values (ordered by name)
// and encodes the hash.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DeviceId.Formatters
{
    public class HashDeviceIdFormatter : IDeviceIdFormatter
    {
        private readonly Func<HashAlgorithm> hashAlgorithm;
        private readonly IByteArrayEncoder encoder;

        public HashDeviceIdFormatter(Func<HashAlgorithm> hashAlgorithm, IByteArrayEncoder encoder)
        {
            this.hashAlgorithm = hashAlgorithm ?? throw new ArgumentNullException(nameof(hashAlgorithm));
            this.encoder = encoder ?? throw new ArgumentNullException(nameof(encoder));
        }

        public string GetDeviceId(IEnumerable<IDeviceIdComponent> components)
        {
            if (components == null)
            {
                throw new ArgumentNullException(nameof(components));
            }

            var text = string.Join(",", components.OrderBy(c => c.Name, StringComparer.Ordinal).Select(c => c.GetValue()));
            using (var algorithm = hashAlgorithm())
            {
                return encoder.Encode(algorithm.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }
    }
}
