// Stand-in for the host framework: the variables of the printed parameter table.
namespace DD.SysDev.Device
{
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
