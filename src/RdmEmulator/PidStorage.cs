namespace QuataNex.RdmEmulator
{
    /// <summary>
    /// Used internally by the PIDHandlerBlock to store the PID value and associated string.
	/// </summary>
    internal class PidStorage
    {
        /// <summary>
        /// A blank or whitespace description falls back to data.ToString(), so data must not be
        /// null in that case.
        /// </summary>
        public PidStorage(string description, object data)
        {
            Data = data;
            Description = description;

            if (string.IsNullOrWhiteSpace(Description))
            {
                Description = data.ToString();
            }
        }
        public object Data { get; set; }

        public string Description { get; set; }
    }
}
