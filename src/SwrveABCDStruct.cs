/// <summary>
/// Value type holding four unsigned 32-bit fields named A through D.
/// </summary>
internal struct SwrveABCDStruct
{
    public uint A;
    public uint B;
    public uint C;
    public uint D;
}
