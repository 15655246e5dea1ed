// Stand-in for the host framework: the variables of the printed parameter table.
namespace DD.SysDev.Device
{
    /// <summary>
    /// A column of the printed parameter table.
    /// </summary>
    public enum eFdtDocVariable
    {
        FdtElementMnemo,
        FdtElementDesc,
        FdtElementValue,
        FdtElementMin,
        FdtElementMax,
        FdtElementChocking
    }
}
