/*
 * Reads the drive's fault register and fault display registers and stores them in the local
 * parameter models. At construction, and again when its lists are empty, InitFaultList sorts each
 * model's RAM parameters by the prefix of their Mnemo attribute. FC90 entries become fault
 * parameters, FE1, FF4, FF5, FF6 and FF7 entries go to display lists, and the FC90 parameter
 * itself is kept as the fault register. Update reads all display parameters in one multiple read
 * and then reads FC90. It sets the status of the matching fault parameter, copies each display
 * value onto the parameter sharing its mnemonic, saves every model and disconnects. It returns
 * false when either read fails, and true when no communication service is available.
 */
using System.Collections.Generic;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using DD.SysDev.Architecture;
using ATV212DriveV1Services.Common;

public class FaultsParametersSynchro : TransfertService
{
    /// <summary>
    /// Display lists per mnemonic prefix; every entry has a non-null Mnemo attribute.
    /// </summary>
    protected List<IParameter> m_ListFE1x;
    protected List<IParameter> m_ListFF4x;
    protected List<IParameter> m_ListFF5x;
    protected List<Fault> m_ListFaults;
    protected List<IParameter> m_ListFF6x;
    protected List<IParameter> m_ListFF7x;
    protected List<IParameter> m_ListWriteFF4x;
    protected List<IParameter> m_ListWriteFF5x;
    protected List<IParameter> m_ListWriteFF6x;
    protected List<IParameter> m_ListWriteFF7x;
    protected List<IParameter> m_ListWriteFE1x;
    /// <summary>
    /// Fault parameters keyed by their Id. Update looks up the active fault under the key "&lt;FC90
    /// Id&gt;:&lt;value read&gt;", for example "FC90:3", so only parameters with Ids of that form
    /// can be matched.
    /// </summary>
    protected Dictionary<string, IParameter> m_ListFC90xx;
    /// <summary>
    /// Fault register read by Update. When several models have a RAM configuration, the last one
    /// looked up wins, even if it has no FC90.
    /// </summary>
    private IParameter m_ParamFC90 = null;

    /// <summary>
    /// The lists are filled at construction; Update rebuilds them if FF4x or FC90xx is still empty.
    /// </summary>
    public FaultsParametersSynchro(IDeviceBrick ServiceOwner) : base("", ServiceOwner)
    {
        this.m_ListFaults = new List<Fault>();
        this.m_ListFF4x = new List<IParameter>();
        this.m_ListFF5x = new List<IParameter>();
        this.m_ListFF6x = new List<IParameter>();
        this.m_ListFF7x = new List<IParameter>();
        this.m_ListFE1x = new List<IParameter>();
        this.m_ListWriteFE1x = new List<IParameter>();
        this.m_ListWriteFF4x = new List<IParameter>();
        this.m_ListWriteFF5x = new List<IParameter>();
        this.m_ListWriteFF6x = new List<IParameter>();
        this.m_ListWriteFF7x = new List<IParameter>();
        this.m_ListFC90xx = new Dictionary<string, IParameter>();
        this.InitFaultList();
    }

    /// <summary>
    /// Returns the first parameter in the list whose Mnemo text equals that of ParamDP, or null.
    /// </summary>
    private IParameter GetDisplayParameter(IParameter ParamDP, List<IParameter> ListWriteEPDP)
    {
        foreach (IParameter param in ListWriteEPDP)
        {
            if (param.GetAttribute(FaultsCte.GetMnemo()).AsString() == ParamDP.GetAttribute(FaultsCte.GetMnemo()).AsString())
            {
                return param;
            }
        }
        return null;
    }

    private void InitFaultList()
    {
        // The FC90 prefix is tested first, and each parameter lands in at most one list.
        this.m_ListFaults.Clear();
        this.m_ListFC90xx.Clear();
        this.m_ListFE1x.Clear();
        this.m_ListFF4x.Clear();
        this.m_ListFF5x.Clear();
        this.m_ListFF6x.Clear();
        this.m_ListFF7x.Clear();
        foreach (IModel model in this.device.ParametersManager.GetModels())
        {
            IConfiguration config = model.GetConfiguration(FaultsCte.GetConfRam());
            if (config != null)
            {
                IList<IParameter> parameters = config.GetParameters();
                Fault fault = null;
                IAttribute mnemo = null;
                IParameter parentParam = null;
                foreach (IParameter param in parameters)
                {
                    fault = new Fault();
                    mnemo = param.GetAttribute(FaultsCte.GetMnemo());
                    if (mnemo != null)
                    {
                        if (mnemo.AsString().StartsWith("FC90"))
                        {
                            // The parent is the RAM parameter whose Id equals this parameter's
                            // Mnemo text.
                            parentParam = config.GetParameter(mnemo.AsString());
                            fault.SetParameter(param, parentParam);
                            // Add throws on a duplicate Id, for example when two models yield the
                            // same fault Id.
                            this.m_ListFC90xx.Add(param.Id, param);
                            this.m_ListFaults.Add(fault);
                        }
                        else if (mnemo.AsString().StartsWith("FE1"))
                        {
                            this.m_ListFE1x.Add(param);
                        }
                        else if (mnemo.AsString().StartsWith("FF4"))
                        {
                            this.m_ListFF4x.Add(param);
                        }
                        else if (mnemo.AsString().StartsWith("FF5"))
                        {
                            this.m_ListFF5x.Add(param);
                        }
                        else if (mnemo.AsString().StartsWith("FF6"))
                        {
                            this.m_ListFF6x.Add(param);
                        }
                        else if (mnemo.AsString().StartsWith("FF7"))
                        {
                            this.m_ListFF7x.Add(param);
                        }
                    }
                }
                this.m_ParamFC90 = config.GetParameter("FC90");
            }
        }
    }

    private bool ReadParameter(IParameter ParamDP, ref ushort iValue)
    {
        return this.transfertTool.ReadParameter(ParamDP, ref iValue);
    }

    private void SaveModel()
    {
        foreach (IModel model in this.device.ParametersManager.GetModels())
        {
            this.device.ParametersManager.SaveModelData(model.Id);
        }
    }

    public bool Update()
    {
        bool bSucceed = true;
        if (this.communicationService == null)
            this.transfertTool.GetCommunicationServiceInstance();
        if (this.communicationService != null)
        {
            // Either empty list triggers a rebuild; when both are empty, InitFaultList runs twice
            // with the same outcome.
            if (this.m_ListFF4x.Count == 0)
            {
                this.InitFaultList();
            }
            if (this.m_ListFC90xx.Count == 0)
            {
                this.InitFaultList();
            }
            // Display values are read before FC90, so a failed multiple read still leads to the
            // FC90 read but skips all storing.
            bSucceed = this.ReadAllParameter();
            string faultKey = string.Empty;
            ushort faultValue = 0;
            if (this.m_ParamFC90 != null)
            {
                if (!this.ReadParameter(this.m_ParamFC90, ref faultValue))
                {
                    bSucceed = false;
                }
                else
                {
                    // Builds the lookup key: FC90 Id "FC90" and value 3 give "FC90:3".
                    faultKey = this.m_ParamFC90.Id + ":" + faultValue;
                }
            }
            if (bSucceed)
            {
                string strValue;
                // A zero register resets the status of every fault parameter to 0. This includes
                // the case where FC90 was not found and nothing was read.
                if (faultValue == 0)
                {
                    foreach (KeyValuePair<string, IParameter> pair in this.m_ListFC90xx)
                    {
                        Fault fault = new Fault();
                        fault.SetParameter(pair.Value, this.m_ParamFC90);
                        fault.Update(faultValue);
                        fault.Save();
                    }
                }
                else
                {
                    IParameter faultParam;
                    if (this.m_ListFC90xx.ContainsKey(faultKey) && this.m_ListFC90xx.TryGetValue(faultKey, out faultParam))
                    {
                        Fault fault = new Fault();
                        fault.SetParameter(faultParam, this.m_ParamFC90);
                        fault.Update(faultValue);
                        fault.Save();
                    }
                }

                foreach (IParameter param in this.m_ListFE1x)
                {
                    // FE15 is left out of the display copy, and a null FE1 value is skipped.
                    if (param != null && !param.Id.Equals("FE15"))
                    {
                        strValue = param.GetAttribute("Value").AsString();
                        if (strValue != null)
                        {
                            this.UpdateDisplayParameter(param, strValue);
                        }
                    }
                }
                foreach (IParameter param in this.m_ListFF4x)
                {
                    if (param != null)
                    {
                        strValue = param.GetAttribute("Value").AsString();
                        // Each value is written onto the first parameter with the same Mnemo,
                        // which may be the parameter itself.
                        this.UpdateDisplayParameter(param, strValue);
                    }
                }
                foreach (IParameter param in this.m_ListFF5x)
                {
                    if (param != null)
                    {
                        strValue = param.GetAttribute("Value").AsString();
                        this.UpdateDisplayParameter(param, strValue);
                    }
                }
                foreach (IParameter param in this.m_ListFF6x)
                {
                    if (param != null)
                    {
                        strValue = param.GetAttribute("Value").AsString();
                        this.UpdateDisplayParameter(param, strValue);
                    }
                }
                foreach (IParameter param in this.m_ListFF7x)
                {
                    if (param != null)
                    {
                        strValue = param.GetAttribute("Value").AsString();
                        this.UpdateDisplayParameter(param, strValue);
                    }
                }
                // Models are saved only when every read succeeded.
                this.SaveModel();
            }
            // Disconnects even after a failed read.
            this.transfertTool.Disconnect();
        }
        return bSucceed;
    }

    private void UpdateDisplayParameter(IParameter ParamDP, string strCode)
    {
        if (ParamDP != null)
        {
            // For the list members that Update passes, a match always exists, because each member
            // sits in one of the searched lists.
            this.GetDisplayAttributeValue(ParamDP).ChangeFromString(this, strCode);
        }
    }

    /// <summary>
    /// Searches the lists in FE1, FF4, FF5, FF6, FF7 order and returns the Value attribute of the
    /// first mnemonic match.
    /// </summary>
    private IAttribute GetDisplayAttributeValue(IParameter ParamIn)
    {
        IParameter displayParam = null;
        displayParam = this.GetDisplayParameter(ParamIn, this.m_ListFE1x);
        if (displayParam != null)
        {
            return displayParam.GetAttribute(FaultsCte.GetValue());
        }
        displayParam = this.GetDisplayParameter(ParamIn, this.m_ListFF4x);
        if (displayParam != null)
        {
            return displayParam.GetAttribute(FaultsCte.GetValue());
        }
        displayParam = this.GetDisplayParameter(ParamIn, this.m_ListFF5x);
        if (displayParam != null)
        {
            return displayParam.GetAttribute(FaultsCte.GetValue());
        }
        displayParam = this.GetDisplayParameter(ParamIn, this.m_ListFF6x);
        if (displayParam != null)
        {
            return displayParam.GetAttribute(FaultsCte.GetValue());
        }
        displayParam = this.GetDisplayParameter(ParamIn, this.m_ListFF7x);
        if (displayParam != null)
        {
            return displayParam.GetAttribute(FaultsCte.GetValue());
        }
        return null;
    }

    private bool ReadAllParameter()
    {
        List<IParameter> paramList = new List<IParameter>();
        paramList.AddRange(this.m_ListFF4x);
        paramList.AddRange(this.m_ListFF5x);
        paramList.AddRange(this.m_ListFF6x);
        paramList.AddRange(this.m_ListFF7x);
        paramList.AddRange(this.m_ListFE1x);
        // Reads every display parameter in one multiple read, FE1 ones last, and returns the
        // transfer tool's result as it is.
        return this.transfertTool.UploadListByMultipleRead(paramList, "");
    }
}
