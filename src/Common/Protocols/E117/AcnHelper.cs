using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace QuataNex.Common.Protocols.E117
{
    public static class AcnHelper
    {
        private static readonly HashSet<string> names = new HashSet<string>();

        /// <summary>
        /// Returns name, or name followed by " (n)" when it is taken; reserve keeps it taken.
        /// </summary>
        public static string GetUniqueName(string name, bool reserve)
        {
            lock (names)
            {
                string candidate = name;
                for (int i = 2; names.Contains(candidate); i++)
                {
                    candidate = $"{name} ({i})";
                }
                if (reserve)
                {
                    names.Add(candidate);
                }
                return candidate;
            }
        }

        /// <summary>
        /// A CID that stays the same across runs: a name based (version 3) UUID of the machine
        /// and component name.
        /// </summary>
        public static Guid GetPersistantCid(IAcnComponent component)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes($"{Environment.MachineName}/{component.ComponentName}"));
            hash[6] = (byte)((hash[6] & 0x0F) | 0x30);
            hash[8] = (byte)((hash[8] & 0x3F) | 0x80);
            return new Guid(hash);
        }
    }
}
