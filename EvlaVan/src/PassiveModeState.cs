namespace EvlaVan
{
    /// <summary>
    /// Sent to the service as its number. PASSIVE_OFF lets the service connect to a better AP on
    /// its own; PASSIVE_ON only suggests.
    /// </summary>
    public enum PassiveModeState : ulong
    {
        PASSIVE_OFF = 0,
        PASSIVE_ON = 1,
    }
}
