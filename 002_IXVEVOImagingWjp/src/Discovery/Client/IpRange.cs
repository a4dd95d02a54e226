/*
 * Models an inclusive span of IPv4 addresses and serves as its own enumerator over them. The
 * constructor orders the two endpoints so the start does not exceed the end, and keeps both an
 * IPAddress and a string form of each. Count turns the endpoints into 32-bit numbers, and
 * IsLargeRange and IsOutOfRange measure that count against class B and class A sizes. Enumeration
 * state lives in currentAddress, nextStartAddress and nextEndAddress, which MoveNext advances and
 * Reset clears, so one instance holds one walk at a time. Equals compares the string forms and
 * count, then walks both ranges address by address.
 */
using System;
using System.Net;
using System.Collections;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    [Serializable]
    public class IpRange : IEnumerator
    {
        private IPAddress addrStartClassA = IPAddress.Parse("1.0.0.1");
        private IPAddress addrEndClassA = IPAddress.Parse("126.255.255.255");
        private IPAddress addrStartClassB = IPAddress.Parse("128.0.0.1");
        private IPAddress addrEndClassB = IPAddress.Parse("191.255.255.255");
        private IPAddress addrStartClassC = IPAddress.Parse("192.0.0.1");
        private IPAddress addrEndClassC = IPAddress.Parse("223.255.255.255");

        /// <summary>
        /// Enumeration cursor: null before the first MoveNext and after Reset, and afterwards the
        /// address that Current returns.
        /// </summary>
        private IPAddress currentAddress = null;
        /// <summary>
        /// nextStartAddress is the first address of the current pass and climbs by one per pass;
        /// nextEndAddress is the start advanced by one third-octet step and bounds where passes may
        /// begin.
        /// </summary>
        private IPAddress nextStartAddress = null;
        private IPAddress nextEndAddress = null;
        private IPAddress startAddress = null;
        /// <summary>
        /// The string forms returned by StartAddress and EndAddress; the constructor fills them
        /// from the ordered addresses, and Equals and IsOutOfRange(IpRange, bool) work from them.
        /// </summary>
        private string startAddressStr = null;
        private IPAddress endAddress = null;
        private string endAddressStr = null;

        /// <summary>
        /// Leaves every address null, to be filled through the StartAddress and EndAddress setters;
        /// until then Count is 0, because GetCount catches the NullReferenceException.
        /// </summary>
        public IpRange()
        {
        }

        public IpRange(IPAddress startAddress, IPAddress endAddress)
        {
            if (Compare(startAddress, endAddress) < 0)
            // if startAddress is greater than endAddress, then swap
            {
                this.startAddress = endAddress;
                this.endAddress = startAddress;
            }
            else
            // startAddress is not greater than endAddress, so use given order
            {
                this.startAddress = startAddress;
                this.endAddress = endAddress;
            }

            this.startAddressStr = this.startAddress.ToString();
            this.endAddressStr = this.endAddress.ToString();

            // When both endpoints fail IsValidAddress, the exception names the start address,
            // because it is checked first.
            if (!IsValidRange(this.startAddress, this.endAddress))
            {
                if (!IsValidAddress(this.startAddress))
                {
                    throw new DiscoveryIpRangeInvalidAddressException(this.startAddress);
                }
                else if (!IsValidAddress(this.endAddress))
                {
                    throw new DiscoveryIpRangeInvalidAddressException(this.endAddress);
                }
            }
        }

        public string StartAddress
        {
            get { return startAddressStr; }
            set
            {
                // The string is always stored, but it is parsed only while no IPAddress is held.
                // After that, later values change only the string form, which Equals and
                // IsOutOfRange(IpRange, bool) read, while Count and MoveNext keep the parsed
                // address. On that first set, an unparsable string throws FormatException from
                // IPAddress.Parse.
                this.startAddressStr = value;
                if (this.startAddress == null)
                {
                    this.startAddress = IPAddress.Parse(startAddressStr);
                }
            }
        }

        public string EndAddress
        {
            get { return endAddressStr; }
            set
            {
                // Same rule as StartAddress: only the first set on a range without an end address
                // parses the string.
                this.endAddressStr = value;
                if (this.endAddress == null)
                {
                    this.endAddress = IPAddress.Parse(endAddressStr);
                }
            }
        }

        public long Count
        {
            get { return GetCount(); }
        }

        public bool IsLargeRange
        {
            get
            {
                // If the IP range is a Class B range or greater, then possibly give warning to user.
                if (Count >= GetClassBSize())
                {
                    return true;
                }
                return false;
            }
        }

        public object Current
        {
            // Null before the first MoveNext or after Reset; callers cast the object to IPAddress.
            get { return currentAddress; }
        }

        public bool MoveNext()
        {
            IPAddress nextAddress = null;

            if (currentAddress == null) // first move in ip range
            {
                this.currentAddress = this.startAddress;

                //next start/finish addresses
                this.nextStartAddress = this.startAddress;
                // A new pass may only start below nextEndAddress, so passes stop before they would
                // begin on an address the first pass already returned.
                this.nextEndAddress = this.startAddress;
                IncrementAddress256(ref nextEndAddress);

                // On the first call the candidate is the start itself, returned if it does not
                // exceed the end.
                nextAddress = this.currentAddress;
            }
            else
            {
                nextAddress = this.currentAddress;
                IncrementAddress256(ref nextAddress);
            }

            // compare to endAddress
            if (Compare(nextAddress, this.endAddress) >= 0)
            {
                // Compare(a, b) >= 0 means a is at or below b, so the candidate is still inside
                // the range.
                this.currentAddress = nextAddress;
                return true;
            }

            // otherwise do next start
            IncrementAddress(ref nextStartAddress);

            if (Compare(nextStartAddress, this.endAddress) >= 0 &&
                Compare(nextStartAddress, nextEndAddress) > 0)
            {
                this.currentAddress = nextStartAddress;
                return true;
            }

            return false;
        }

        public void Reset()
        {
            // Clearing all three cursors sends the next MoveNext into the first-call branch, which
            // returns the start address again.
            currentAddress = null;
            this.nextStartAddress = null;
            this.nextEndAddress = null;
        }

        public override string ToString()
        {
            // Produces "Start Address: x" and, only when Count is above 1, " - End Address: y"; a
            // single-address range, or one whose Count is 0, shows only the start.
            string stringRet = "";
            stringRet += "Start Address: ";
            stringRet += startAddress != null ? startAddress.ToString() : "";
            if (Count > 1)
            {
                stringRet += " - ";
                stringRet += "End Address: ";
                stringRet += endAddress != null ? endAddress.ToString() : "";
            }
            return stringRet;
        }

        // Returns a negative value, zero, or a positive value if addr1 is greater, equal, or less than addr2, respectively.
        private static int Compare(IPAddress addr1, IPAddress addr2)
        {
            int intReturnCode = 0;

            if (GetAddressByte(addr2, 0).CompareTo(GetAddressByte(addr1, 0)) == 0)
            {
                if (GetAddressByte(addr2, 1).CompareTo(GetAddressByte(addr1, 1)) == 0)
                {
                    if (GetAddressByte(addr2, 2).CompareTo(GetAddressByte(addr1, 2)) == 0)
                    {
                        intReturnCode = GetAddressByte(addr2, 3).CompareTo(GetAddressByte(addr1, 3));
                    }
                    else
                    {
                        intReturnCode = GetAddressByte(addr2, 2).CompareTo(GetAddressByte(addr1, 2));
                    }
                }
                else
                {
                    intReturnCode = GetAddressByte(addr2, 1).CompareTo(GetAddressByte(addr1, 1));
                }
            }
            else
            {
                intReturnCode = GetAddressByte(addr2, 0).CompareTo(GetAddressByte(addr1, 0));
            }

            return intReturnCode;
        }

        private void IncrementAddress(ref IPAddress address)
            // Increments the IP address by one.
        {
            // Cap functions based on 255.
            int byte1 = Convert.ToInt32(GetAddressByte(address, 0)); //network
            int byte2 = Convert.ToInt32(GetAddressByte(address, 1));
            int byte3 = Convert.ToInt32(GetAddressByte(address, 2));
            int byte4 = Convert.ToInt32(GetAddressByte(address, 3));

            if (byte4 < 255) // fourth spot less than 255
            {
                byte4 += 1;
            }
            else if (byte3 < 255) // fourth spot full, but byte3 less than 255
            {
                byte3 += 1;
                byte4 = 0;
            }
            else if (byte2 < 255) // fourth and third spot full, but byte2 less than 255
            {
                byte2 += 1;
                byte3 = 0;
                byte4 = 0;
            }
            else if (byte1 < 255) // third, second, fourth spot, but byte1 less than 255
            {
                byte1 += 1;
                byte2 = 0;
                byte3 = 0;
                byte4 = 0;
            }

            string strIp = byte1 + "." + byte2 + "." + byte3 + "." + byte4;

            try
            {
                // Parse the IP address
                IPAddress newAddress = IPAddress.Parse(strIp);
                address = newAddress;
            }
            catch (ArgumentNullException ex)
            {
                throw new DiscoveryException("Error occurred in IncrementAddress", ex);
            }
            catch (FormatException ex)
            {
                throw new DiscoveryException("Error occurred in IncrementAddress", ex);
            }
        }

        private void IncrementAddress256(ref IPAddress address)
        {
            // Cap functions based on 255.
            int byte1 = Convert.ToInt32(GetAddressByte(address, 0)); //network
            int byte2 = Convert.ToInt32(GetAddressByte(address, 1));
            int byte3 = Convert.ToInt32(GetAddressByte(address, 2));
            int byte4 = Convert.ToInt32(GetAddressByte(address, 3));

            if (byte3 < 255) // 3rd spot is less than 255
            {
                byte3 += 1;
            }
            else if (byte2 < 255) // 3rd spot full, but 2nd spot less than 255
            {
                byte2 += 1;
                byte3 = 0;
            }
            else if (byte1 < 255) // 3rd and 2nd spot full, but 1st spot less than 255
            {
                byte1 += 1;
                byte2 = 0;
                byte3 = 0;
            }

            string strIp = byte1 + "." + byte2 + "." + byte3 + "." + byte4;

            try
            {
                // Parse the IP address
                IPAddress newAddress = IPAddress.Parse(strIp);
                address = newAddress;
            }
            catch (ArgumentNullException ex)
            {
                throw new Exception("Error occurred in IncrementAddress", ex);
            }
            catch (FormatException ex)
            {
                throw new Exception("Error occurred in IncrementAddress", ex);
            }
        }

        private static byte GetAddressByte(IPAddress address, int index)
        {
            // Reads octets 0 to 3 of the address bytes in network order; only these four are used,
            // so the arithmetic treats addresses as IPv4, and a null address throws
            // NullReferenceException.
            return address.GetAddressBytes()[index];
        }

        private long GetCount()
        {
            return GetCount(this.startAddress, this.endAddress);
        }

        private static long GetCount(IPAddress startAddress, IPAddress endAddress)
        {
            long count = 0;
            try
            {
                byte[] start = startAddress.GetAddressBytes();
                byte[] end = endAddress.GetAddressBytes();
                uint StartAddress =
                    ((((uint) start[0])*256U + start[1])*256 + start[2])*256 + start[3];
                count = (long) (uint) (((((uint) end[0])*256U + end[1])*256 + end[2]) * 256U + end[3] - StartAddress) + 1;
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (ArithmeticException)
            {
            }
            catch (IndexOutOfRangeException)
            {
            }
            catch (NullReferenceException)
            {
            }

            // Returns 0 when one of the listed exceptions was caught, such as the
            // NullReferenceException for a range whose addresses are still null.
            return count;
        }

        /// <summary>
        /// Yields 65534, the size that IsLargeRange and IsOutOfRange with allowLargeSubnets false
        /// measure against.
        /// </summary>
        public static int GetClassBSize()
        {
            return ((int) Math.Pow(2, 16) - 2); // '- 2' to account for network and broadcast addresses.
        }

        /// <summary>
        /// Yields 16777214, the limit IsOutOfRange applies when allowLargeSubnets is true.
        /// </summary>
        public static int GetClassASize()
        {
            return ((int) Math.Pow(2, 24) - 2); // '- 2' to account for network and broadcast addresses.
        }


        public static bool IsValidRange(IPAddress startAddress, IPAddress endAddress)
        {
            if (!IsValidAddress(startAddress)
                || !IsValidAddress(endAddress))
            {
                return false;
            }

            // startAddress > endAddress?
            if (Compare(startAddress, endAddress) < 0)
            {
                return false;
            }

            return true;
        }

        private static bool IsValidAddress(IPAddress address)
        {
            return true;
        }

        // Check to see if the IP address range is larger than allowed.

        public static bool IsOutOfRange(IpRange range, bool allowLargeSubnets)
        {
            if (range == null)
            {
                return false;
            }
            // Works from the string forms, parsing them again with IPAddress.Parse; a null range
            // counts as not out of range.
            return IsOutOfRange(IPAddress.Parse(range.StartAddress), IPAddress.Parse(range.EndAddress), allowLargeSubnets);
        }

        public static bool IsOutOfRange(IPAddress startAddress, IPAddress endAddress, bool allowLargeSubnets)
        {
            // A null address counts as not out of range.
            if (startAddress == null || endAddress == null)
            {
                return false;
            }

            int maxCount = 0;

            if (allowLargeSubnets == true)
            {
                maxCount = GetClassASize();
            }
            else
            {
                maxCount = GetClassBSize();
            }

            // The count must exceed the limit strictly: with allowLargeSubnets false, 65534
            // addresses pass, and 65535 are out of range.
            if (GetCount(startAddress, endAddress) > maxCount)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares the string forms first, then Count, then walks both ranges in step with
        /// MoveNext. It calls Reset on neither, so both ranges are left advanced.
        /// </summary>
        public bool Equals(IpRange obj)
        {
            bool eq = true;

            if (obj == null)
            {
                return false;
            }
            else
            {
                try
                {
                    if (!this.StartAddress.Equals(obj.StartAddress))
                    {
                        return false;
                    }

                    if (!this.EndAddress.Equals(obj.EndAddress))
                    {
                        return false;
                    }
                }
                catch (NullReferenceException)
                {
                    // A null StartAddress or EndAddress string on this range throws here and is
                    // treated as unequal.
                    return false;
                }
            }

            // Is the count the same in both objects?
            if (this.Count != obj.Count)
            {
                return false;
            }

            // Go through each ip address in both lists.
            while (this.MoveNext())
            {
                obj.MoveNext();
                // Addresses are compared pair by pair, and the loop ends when this range's
                // MoveNext returns false.
                if (!((IPAddress) this.Current).Equals((IPAddress) obj.Current))
                {
                    return false;
                }
            }
            return eq;
        }
    }
}
