namespace QuataNex.Common.Protocols.E120
{
    using System.Collections.Generic;

    /// <summary>
    /// The personalities of a responder (or of its sub-devices), numbered from 1 in the order they
    /// are added.
    /// </summary>
    public class DmxPersonalityStorage
    {
        private readonly List<DmxPersonality> personalities = new List<DmxPersonality>();

        /// <summary>
        /// Stands for the current personality of a device that has none: no slots.
        /// </summary>
        private static readonly DmxPersonality noPersonality = new DmxPersonality(0);

        private readonly log4net.ILog log;

        public DmxPersonalityStorage(log4net.ILog log)
        {
            this.log = log;
        }

        public DmxPersonality AddPersonality(string description, params DmxPersonality.DmxSlot[] slots)
        {
            var personality = new DmxPersonality((byte)(personalities.Count + 1), description, slots);
            personalities.Add(personality);
            return personality;
        }

        public byte PersonalityCount { get { return (byte)personalities.Count; } }

        /// <summary>
        /// The personality with the given 1-based index; an index with no personality gives one
        /// with no slots, with a warning only when the device has personalities.
        /// </summary>
        public DmxPersonality this[byte index]
        {
            get
            {
                if (index == 0 || index > personalities.Count)
                {
                    if (personalities.Count > 0)
                    {
                        log?.Warn(string.Format("There is no DMX personality {0}.", index));
                    }
                    return noPersonality;
                }
                return personalities[index - 1];
            }
        }
    }
}
