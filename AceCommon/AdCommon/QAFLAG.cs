namespace AdCommon
{
    /// <summary>The bits of the host's QAFLAGS system variable that the product reads.</summary>
    public enum QAFLAG
    {
        NONE = 0,
        LOG_PERFORMANCE_STATS = 0x4000
    }
}
