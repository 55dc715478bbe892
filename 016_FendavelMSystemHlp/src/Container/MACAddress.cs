using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;

namespace Fendavel.MSystemHlp.Container
{
    /// <summary>
    /// A hardware (MAC) address. Two addresses with the same bytes are equal, so it can serve as a
    /// dictionary key; the all-zero address is the null address.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MACAddress
    {
        [DataMember]
        private byte[] m_address;

        public static readonly MACAddress Null = new MACAddress(new byte[6]);

        public MACAddress(byte[] address)
        {
            m_address = (byte[])address.Clone();
        }

        public static MACAddress Create(byte[] address)
        {
            return new MACAddress(address);
        }

        /// <summary>
        /// Reads six hex bytes, separated by '-' or ':' or not separated at all.
        /// </summary>
        public static MACAddress Parse(string text)
        {
            string hex = text.Replace("-", String.Empty).Replace(":", String.Empty).Trim();
            if (hex.Length != 12)
            {
                throw new FormatException("Invalid MAC address: " + text);
            }
            byte[] address = new byte[6];
            for (int i = 0; i < address.Length; i++)
            {
                address[i] = Byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return new MACAddress(address);
        }

        public bool IsNull()
        {
            foreach (byte b in m_address)
            {
                if (b != 0)
                {
                    return false;
                }
            }
            return true;
        }

        public string ToString(char separator)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < m_address.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append(separator);
                }
                sb.Append(m_address[i].ToString("X2", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            return ToString('-');
        }

        public override bool Equals(object obj)
        {
            MACAddress other = obj as MACAddress;
            if (other == null || other.m_address.Length != m_address.Length)
            {
                return false;
            }
            for (int i = 0; i < m_address.Length; i++)
            {
                if (other.m_address[i] != m_address[i])
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            foreach (byte b in m_address)
            {
                hash = hash * 31 + b;
            }
            return hash;
        }
    }
}
