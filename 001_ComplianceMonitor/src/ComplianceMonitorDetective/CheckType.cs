namespace ComplianceMonitorDetective
{
    /// <summary>
    /// Registry: CheckPattern is a full registry value path.
    /// </summary>
    public enum CheckType
    {
        Registry
    }
}
