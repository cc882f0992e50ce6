namespace Frantics
{
    /// <summary>
    /// Stand-in type for a synced value declared as System.Enum: SyncState only sends the byte,
    /// so the receiver rebuilds it as a SyncEnum holding the same raw value. State machines
    /// compare states by that raw value, so it matches the state made with the original enum.
    /// </summary>
    public enum SyncEnum : byte
    {
    }
}
