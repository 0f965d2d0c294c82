namespace TouchScreenFirmwareUpdateTool
{
    /// <summary>
    /// Result of comparing the touch panel's version with the update's.
    /// </summary>
    enum VerCheckResult
    {
        Same,
        Newer,
        Older
    }
}
