/// <summary>
/// Supplies, through static getters, the fixed attribute names and the RAM configuration name used
/// to look up fault parameters. Fault and FaultsParametersSynchro pass these names to GetAttribute
/// and GetConfiguration, so each string must match the name used in the parameter models, for
/// example RegisterBitP for the bit index that Fault.GetState reads.
/// </summary>
internal class FaultsCte
{
    private const string cte_Code = "Code";
    private const string cte_CodeValue = "CodeValue";
    private const string cte_LongLabel = "LongLabel";
    private const string cte_Mnemo = "Mnemo";
    private const string cte_RamConf = "RAM";
    private const string cte_RegisterBit = "RegisterBitP";
    private const string cte_RegisterMnemo = "RegisterMnemo";
    private const string cte_Status = "Status";
    private const string cte_Value = "Value";
    private const string cte_ValueHistory = "ValueHistory";

    public static string GetCode()
    {
        return cte_Code;
    }

    public static string GetCodeValue()
    {
        return cte_CodeValue;
    }

    public static string GetConfRam()
    {
        return cte_RamConf;
    }

    public static string GetLongLabel()
    {
        return cte_LongLabel;
    }

    public static string GetMnemo()
    {
        return cte_Mnemo;
    }

    public static string GetRegisterBit()
    {
        return cte_RegisterBit;
    }

    public static string GetRegisterMnemo()
    {
        return cte_RegisterMnemo;
    }

    public static string GetStatus()
    {
        return cte_Status;
    }

    public static string GetValue()
    {
        return cte_Value;
    }

    public static string GetValueHistory()
    {
        return cte_ValueHistory;
    }
}
