/*
 * Collects a machine fingerprint once, in the ComputerId constructor: the computer name, the set
 * of non-loopback MAC addresses, the WMI product UUID and an OS description. It exposes the
 * fingerprint as properties, as a key/value dictionary, as a ComputerIdDataObject or as XML.
 * ComputerIdMatcher compares a current fingerprint with stored ones. When both sides carry a UUID
 * it requires an equal name, an equal UUID and at least one shared MAC; otherwise it applies a
 * MAC-count tolerance rule. MAC lists travel as one '|'-joined uppercase string and are split back
 * into sets for comparison, and the list overloads accept as soon as any stored entry matches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;

namespace Solrotec.LicenseManager.Interface
{
    public class ComputerId : IComputerId
    {
        /// <summary>
        /// Static, so it is shared by every instance; when true the constructor skips both WMI
        /// queries, UUID and OS become empty strings, and Validate then falls back to
        /// ValidateOriginal.
        /// </summary>
        public static bool IsRunningInBatch = false;
        protected string _computerName;

        public string ComputerName
        {
            get { return _computerName; }
        }

        /// <summary>
        /// Separator inside AllMacCards; SplitMacs splits on its first character only, so it must
        /// stay a single character.
        /// </summary>
        public const string DELIMITER = "|";
        public const string ERROR_MSG = "Error: {0} encountered in {1}";

        // Return true if the user has multiple mac cards.
        public bool MultipleMacCards
        {
            get { return _allMacCards.IndexOf(DELIMITER) >= 0; }
        }

        protected string _allMacCards = string.Empty;

        public string AllMacCards
        {
            get { return _allMacCards; }
        }

        protected string _uuid;

        public string UUID
        {
            get { return _uuid; }
        }

        protected string _os;

        public string OS
        {
            get { return _os; }
        }

        public ComputerId()
        {
            _computerName = System.Environment.MachineName;
            // Throws ApplicationException when no usable adapter is found, so no ComputerId can be
            // built on such a machine; it writes _allMacCards itself before UUID and OS are read.
            GetMacCard();

            _uuid = GetUUID();
            _os = GetOSInfo();
        }

        private string GetMacCard()
        {
            // A set keeps adapters that report the same address from appearing twice in the joined
            // string.
            var macAddresses = new HashSet<string>();

            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    // Loopback adapters are skipped; of the rest, addresses that are empty or
                    // start with "0000" are not collected below.
                    string macAddress = nic.GetPhysicalAddress().ToString().Trim();

                    // The string that has the hexadecimal digits of the MAC addresses
                    // is available from the GetPhysicalAddress method. There are no separators.
                    if (macAddress.Length > 0 && !macAddress.StartsWith("0000"))
                    {
                        macAddresses.Add(macAddress);
                    }
                }
            }

            if (macAddresses.Count == 0)
            {
                throw new System.ApplicationException("At least one network adapter must be enabled for Arius to validate your license certificate.  \n\r\n\rPlease make sure at least one network card is enabled so Arius may obtain its MAC address.");
            }

            // Join order follows the set's enumeration, not a sorted order; uppercasing keeps the
            // case-sensitive comparisons in ComputerIdMatcher consistent. Example: adapters a1 and
            // b2 become "A1|B2".
            _allMacCards = string.Join(DELIMITER, macAddresses).ToUpper();

            // return all stored mac addresses
            return _allMacCards;
        }

        private string GetUUID()
        {
            if (IsRunningInBatch)
            {
                return string.Empty;
            }

            // Returns the first non-empty UUID among the Win32_ComputerSystemProduct instances,
            // and null when none has one; Validate treats null like a fingerprint without UUID.
            using (ManagementClass mgmtWin32CompProd = new ManagementClass("Win32_ComputerSystemProduct"))
            {
                foreach (ManagementObject obj in mgmtWin32CompProd.GetInstances())
                {
                    try
                    {
                        string uuidString = obj["UUID"] as string;
                        if (!string.IsNullOrEmpty(uuidString))
                        {
                            return uuidString;
                        }
                    }
                    finally
                    {
                        // Disposes every instance visited, including the one whose UUID is
                        // returned, because finally also runs on the early return.
                        obj.Dispose();
                    }
                }
            }

            return null;
        }

        private string GetOSInfo()
        {
            if (IsRunningInBatch) { return string.Empty; }

            // Fetch Operating System information
            using (var searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
            {
                // Takes the Caption of the first Win32_OperatingSystem result, or an empty string
                // when there is none or it is null.
                string osName = searcher.Get().Cast<ManagementObject>().Select(x => x.GetPropertyValue("Caption")).FirstOrDefault()?.ToString() ?? "";

                // Also append OS Version information
                var os = System.Environment.OSVersion.Version;
                string osVersion = $"{os.Major}.{os.Minor}.{os.Build}.{os.Revision}";

                // Example: caption C with OSVersion 10.0.19045.0 yields "C (10.0.19045.0)"; an
                // empty caption leaves a leading space.
                return $"{osName} ({osVersion})";
            }
        }

        /// <summary>
        /// Builds a new dictionary on every call, keyed by Key member names, so callers can add
        /// entries without touching the instance.
        /// </summary>
        public Dictionary<string, string> GetPcIdentification()
        {
            return new Dictionary<string, string>
            {
                { COMPUTER_NAME_KEY, _computerName },
                { ALL_MAC_CARDS_KEY, _allMacCards },
                { UUID_KEY, _uuid },
                { OS_KEY, _os }
            };
        }

        public string UpdateDatabase(string emailAddress)
        {
            Dictionary<string,string> computerInfo = GetPcIdentification();
            // Adding EMail cannot collide, because GetPcIdentification supplies no such key; the
            // method returns an empty string whatever the input.
            computerInfo.Add(EMAIL_KEY, emailAddress);
            return string.Empty;
        }

        public string InsertIntoDatabase(string emailAddress)
        {
            Dictionary<string, string> computerInfo = GetPcIdentification();
            computerInfo.Add(EMAIL_KEY, emailAddress);
            return string.Empty;
        }

        public void RemoveFromDatabase(Dictionary<string, string> data) { }

        /// <summary>
        /// Enum ToString yields the member name, so Key.AllMacCards gives "AllMacCards";
        /// GetPcIdentification and LoadFromDictionary share these keys.
        /// </summary>
        public static readonly string ALL_MAC_CARDS_KEY = Key.AllMacCards.ToString();
        public static readonly string COMPUTER_NAME_KEY = Key.ComputerName.ToString();
        public static readonly string EMAIL_KEY = Key.EMail.ToString();
        public static readonly string UUID_KEY = Key.UUID.ToString();
        public static readonly string OS_KEY = Key.OS.ToString();

        /// <summary>
        /// Snapshot in serializable form; ToXml and the ComputerId overload of Validate both go
        /// through it, so the UUID is carried along.
        /// </summary>
        public ComputerIdDataObject GetData()
        {
            return new ComputerIdDataObject
            {
                Name = _computerName,
                MacAddresses = _allMacCards,
                UUID = _uuid,
                OS = _os,
            };
        }

        public string ToXml()
        {
            return XmlHelper.ToXml(GetData(), ComputerIdDataObject.Serializer);
        }
    }

    public static class ComputerIdMatcher
    {
        /// <summary>
        /// Needs a non-empty UUID on both sides for the strict check; a missing current UUID, as in
        /// batch mode, forces the legacy rule even against a stored UUID.
        /// </summary>
        public static bool Validate(ComputerIdDataObject current, ComputerIdDataObject stored)
        {
            // Check if this is a legacy license
            if (string.IsNullOrEmpty(current.UUID) || string.IsNullOrEmpty(stored.UUID))
            {
                // Use originaly is-match logic
                return ValidateOriginal(current, stored);
            }

            return ValidateWithUUID(current, stored);
        }

        /// <summary>
        /// Names must be non-blank and equal by case-sensitive ordinal comparison, the MAC sets
        /// must share at least one entry, and UUIDs must be equal; any adapters may change as long
        /// as one remains.
        /// </summary>
        public static bool ValidateWithUUID(ComputerIdDataObject current, ComputerIdDataObject stored)
        {
            if (string.IsNullOrWhiteSpace(current.Name) || string.IsNullOrWhiteSpace(stored.Name))
            {
                // Something is missing here, abort
                return false;
            }

            if (current.Name != stored.Name)
            {
                // Name doesn't match, abort
                return false;
            }

            string[] currentMacs = SplitMacs(current.MacAddresses);
            string[] storedMacs = SplitMacs(stored.MacAddresses);

            var macIntercept = currentMacs.Intersect(storedMacs);
            if (macIntercept.Count() == 0)
            {
                return false;
            }

            if (current.UUID != stored.UUID)
            {
                // UUID didn't match
                return false;
            }

            return true;
        }

        public static bool ValidateOriginal(ComputerIdDataObject current, ComputerIdDataObject stored)
        {
            if (string.IsNullOrWhiteSpace(current.Name) || string.IsNullOrWhiteSpace(stored.Name))
            {
                return false;
            }

            if (current.Name != stored.Name)
            {
                return false;
            }

            // Exact string equality short-circuits, including both null; otherwise the lists are
            // compared as sets, so a different join order still matches through the intersection.
            if (current.MacAddresses == stored.MacAddresses)
            {
                return true;
            }

            string[] currentMacs = SplitMacs(current.MacAddresses);
            string[] storedMacs = SplitMacs(stored.MacAddresses);

            // Equal counts tolerate one changed adapter; counts differing by one or two need max
            // minus two shared; a larger gap fails. Example: stored 3, current 3 needs 2; stored
            // 4, current 3 needs 2; stored 5, current 2 fails.
            int requiredMatch;
            if (currentMacs.Length == storedMacs.Length)
            {
                requiredMatch = storedMacs.Length - 1;
            }
            else
            {
                // The user has different mac cards. Allow adapters to be added/removed up to 2
                if (System.Math.Abs(storedMacs.Length - currentMacs.Length) > 2)
                {
                    return false;
                }
                requiredMatch = System.Math.Max(storedMacs.Length, currentMacs.Length) - 2;
            }

            // Never accepts with zero shared MACs: a single adapter (1-1=0) or 2 versus 1 (2-2=0)
            // is raised to one.
            if(requiredMatch < 1) { requiredMatch = 1; }

            // Verify intersection
            var macIntercept = currentMacs.Intersect(storedMacs);

            return macIntercept.Count() >= requiredMatch;
        }

        /// <summary>
        /// Drops duplicates after splitting; null, empty or whitespace input gives an empty array,
        /// which can never satisfy the intersection checks.
        /// </summary>
        private static string[] SplitMacs(string val)
        {
            if(string.IsNullOrWhiteSpace(val)) { return new string[0]; }

            var set = new HashSet<string>();
            foreach (string item in val.Split(ComputerId.DELIMITER[0]))
            {
                set.Add(item);
            }
            return set.ToArray();
        }

        /// <summary>
        /// Returns true at the first stored row that matches and false for an empty list;
        /// LoadFromDictionary reads only name and MAC keys, so every row goes through
        /// ValidateOriginal.
        /// </summary>
        public static bool Validate(Dictionary<string, string> fromPc, List<Dictionary<string, string>> fromDb)
        {
            ComputerIdDataObject pc = LoadFromDictionary(fromPc);
            //Compare pc result to database result, db has multiple rows.....
            foreach (Dictionary<string, string> item in fromDb)
            {
                bool containsKeys = Validate(pc, LoadFromDictionary(item));
                if (containsKeys)
                {
                    //if one row is true, it buys check out
                    return containsKeys;
                }
            }
            // loop false
            return false;
        }

        /// <summary>
        /// Missing keys become null instead of throwing; UUID and OS stay unset.
        /// </summary>
        private static ComputerIdDataObject LoadFromDictionary(Dictionary<string, string> data)
        {
            return new ComputerIdDataObject
            {
                Name = data.ContainsKey(ComputerId.COMPUTER_NAME_KEY) ? data[ComputerId.COMPUTER_NAME_KEY] : null,
                MacAddresses = data.ContainsKey(ComputerId.ALL_MAC_CARDS_KEY) ? data[ComputerId.ALL_MAC_CARDS_KEY] : null
            };
        }

        /// <summary>
        /// Uses the same first-match rule, but GetData carries UUIDs, so rows where both sides have
        /// one use ValidateWithUUID.
        /// </summary>
        public static bool Validate(ComputerId fromPC, IEnumerable<ComputerId> fromDb)
        {
            //Compare pc result to database result, db has multiple rows.....
            foreach (var item in fromDb)
            {
                bool containsKeys = Validate(fromPC.GetData(), item.GetData());
                if (containsKeys)
                {
                    //if one row is true, it buys check out
                    return containsKeys;
                }
            }
            // loop false
            return false;
        }
    }
}
