/*
 * Runs one cycle of live monitoring that refreshes displayed parameter values from the drive.
 * BeforeExecute caches the F702, F701, FB58 and vLv parameters and fills LstMonitoredParameters
 * from two catalogue groups, refreshing the displayed min and max once for each newly added
 * parameter. When CheckConStatus allows it and no FCS is in progress, DoExecute reads the whole
 * list in one multiple read and rewrites each DisplayedValue. F702-dependent ids are scaled by
 * F702 and F701-dependent ids are converted according to the F701 setting; faults are then updated
 * and the link is closed. EndExecute disconnects and clears the list, so every DoExecute rebuilds
 * it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ArchitectureLayer.Services;
using ATV212DriveV1Services.Operate;
using DD.SysDev.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using ATV212CommunicationService;

namespace ATV212DriveV1Services.Monitoring
{
    public class MonitoreParametersDriveV1 : Common.TransfertService
    {
        /// <summary>
        /// Fault synchroniser built on the device; it is updated after every cycle that had a
        /// communication service, whether or not the multiple read succeeded.
        /// </summary>
        protected FaultsParametersSynchro m_FaultManagement;

        public const string MONITORE_PARAM_ACTION_ID = "MonitoreParameters";

        /// <summary>
        /// Holds the group most recently passed to AddGroupToMonitoring.
        /// </summary>
        private IGroup monitoringGroup;

        // Liste des parametres monitores
        private IList<IParameter> LstMonitoredParameters = new List<IParameter>();
        /// <summary>
        /// Serialises the caching and list filling in BeforeExecute; the rest of the cycle runs
        /// outside this lock.
        /// </summary>
        private object lockObj = new object();
        /// <summary>
        /// When its Value is true, DoExecute skips reading and fault updates for that cycle.
        /// </summary>
        private BooleanAttribute fcsInProgress;

		/// <summary>
		/// Cached by the first BeforeExecute that finds them and reused afterwards. F702 scales the
		/// F702-dependent ids, F701 selects how the F701-dependent ids are shown, and FB58 and vLv
		/// feed that conversion.
		/// </summary>
		private IParameter F702Param;
        private IParameter F701Param;
        private IParameter FB58Param;
        private IParameter vLvParam;

        /// <summary>
        /// Matched against IParameter.Id to choose the scaling routine in DoExecute.
        /// </summary>
        List<string> F702DependentParams = new List<string> { "FD00", "FE02", "FE15", "FE22" };
        List<string> F701DependentParams = new List<string> { "FE03", "FE04", "FE05", "FE20" };

        public MonitoreParametersDriveV1(IDeviceBrick serviceOwner)
            : base("Monitoring", serviceOwner)
        {
            m_FaultManagement = new FaultsParametersSynchro(device);
			// A non-boolean attribute at this path throws InvalidCastException during
			// construction; a missing one leaves the field null.
			fcsInProgress = (BooleanAttribute)device.ParentDevice.ExtraDataParametersManager.GetAttribute(@"MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#FCSStates|PRM#suspendDuringFCS|ATB#value");
        }

        /// <summary>
        /// Adds each parameter of the named catalogue group once. IList.Contains compares with
        /// Equals, so a parameter present in both monitored groups is listed, and has its min and
        /// max refreshed, only the first time.
        /// </summary>
        public void AddGroupToMonitoring(string mnemoGroup)
        {
            // Récuperation des références sur la management de paramètres
            // du catalogue 
            monitoringGroup = ATV212ParamMng.GetGroup(mnemoGroup);
            IList<IParameter> lstParameters = monitoringGroup.GetParameters();
            if (lstParameters != null)
            {
                foreach (IParameter param in lstParameters)
                {
                    if (!LstMonitoredParameters.Contains(param))
                    {
                        LstMonitoredParameters.Add(param);
                        
                        // set config values if non-optimized variables are used. Since these will not be there in the drop
                        UpdateAttributeMinMax(param);
                    }
                }
            }
        }

        /// <summary>
        /// Always returns true. DoExecute also calls it explicitly at its start, so the list is
        /// rebuilt after EndExecute has cleared it.
        /// </summary>
        public override bool BeforeExecute()
        {
            lock (lockObj)
            {
                if (F702Param == null)
                {
                    F702Param = (IParameter)ATV212ParamMng.GetElementByMnemo("F702");
                }
                if (F701Param == null)
                {
                    F701Param = (IParameter)ATV212ParamMng.GetElementByMnemo("F701");
                }
                if (FB58Param == null)
                {
                    FB58Param = (IParameter)ATV212ParamMng.GetElementByMnemo("FB58");
                }
                if (vLvParam == null)
                {
                    vLvParam = (IParameter)ATV212ParamMng.GetElementByMnemo("vLv");
                }
                AddGroupToMonitoring("OperateMonitoringSupportedParameters");
                AddGroupToMonitoring("ActiveMonitoringParameterList");
            }
            return true;
        }
		/// <summary>
		/// Clearing the list means the displayed min and max values are recomputed each cycle, when
		/// BeforeExecute re-adds the parameters.
		/// </summary>
		public override void EndExecute()
        {
            if (communicationService != null)
            {
                transfertTool.Disconnect();
            }
            LstMonitoredParameters.Clear();

            base.EndExecute();
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            BeforeExecute();
            // Both the connection check and the FCS flag gate the whole cycle; when the cycle is
            // skipped, EndExecute still runs.
            if (CheckConStatus() && !fcsInProgress.Value)
            {
                if (communicationService == null)
                {
                    transfertTool.GetCommunicationServiceInstance();
                }
                if (communicationService != null)
                {
                    // Upload des valeurs des parametres de monitoring tout en utilisant la lecture multiple
                    if (transfertTool.UploadListByMultipleRead(LstMonitoredParameters, ""))
                    {
                        foreach (IParameter param in LstMonitoredParameters)
                        {
                            // Each parameter takes exactly one path; an id in neither list gets
                            // the plain decimal formatting.
                            if (F702DependentParams != null && F702DependentParams.Contains(param.Id))
                            {
                                UpdateF702DependentParams(param);
                            }
                            else if (F701DependentParams != null && F701DependentParams.Contains(param.Id))
                            {
                                UpdateF701DependentParams(param);
                            }
                            else
                            {
                                UpdateAttributeValue(param);
                            }
                        }
                    }
                    // Runs after every read attempt while a service instance exists; a failed
                    // multiple read leaves every DisplayedValue unchanged but faults are still
                    // updated.
                    m_FaultManagement.Update();
                    // The link is closed on every cycle; EndExecute disconnects again if a service
                    // instance remains.
                    transfertTool.Disconnect();
                }
            }
            EndExecute();
            return null;
        }

        /// <summary>
        /// DisplayedValue becomes the decimal-scaled value multiplied by the decimal-scaled F702
        /// value, with the unit cleared. For example, a value of 0.50 with F702 read as 600 and a
        /// DecimalNb of 1 (60.0) gives "30". When F702 is 0 or negative, the unit becomes "Hz" and
        /// the value is only reformatted, so "0.50" becomes "0.5" in the current culture. When
        /// either value does not parse, the decimal-scaled text is shown as it is.
        /// </summary>
        private void UpdateF702DependentParams(IParameter param)
        {
            IExtendedAttribute attrValue = param.GetAttribute("Value");
            IAttribute attrDispVal = param.GetAttribute("DisplayedValue");
            IAttribute attrUnit = param.GetAttribute("UnitLabel");

            string displayValue = attrValue.AsDisplayedValue();
            displayValue = GetDisplayValueWithDecimal(displayValue, param);

            if (F702Param != null)
            {
                double baseFrequencyValue = 0;

                // If parameter value is multiplied by base frequency (F702), then divide by it.
                if (double.TryParse(displayValue, NumberStyles.Any, CultureInfo.InvariantCulture, out baseFrequencyValue))
                {
                    string frequencyvalue = GetDisplayValueWithDecimal(F702Param.GetAttribute("Value").AsString(), F702Param);
                    double multiplyvalue = 0;
                    if (double.TryParse(frequencyvalue, NumberStyles.Any, CultureInfo.InvariantCulture, out multiplyvalue))
                    {
                        if (multiplyvalue > 0)
                        {
                            baseFrequencyValue *= multiplyvalue;
                            attrUnit.ChangeFrom(this, "");
                        }
                        else
                        {
                            attrUnit.ChangeFrom(this, "Hz");
                        }
                        displayValue = baseFrequencyValue.ToString();
                    }
                }
            }
            // Written with device as the source, and only when the text differs, so an unchanged
            // value raises no change.
            if (attrDispVal.AsString() != displayValue)
            {
                attrDispVal.ChangeFromString(device, displayValue);
            }
        }

        /// <summary>
        /// Converts according to F701. When F701's hex value is "1", FE04 and FE05 are multiplied
        /// by 2 if vLv's value starts with "2" or by 4 otherwise (unit V), and FE03 and FE20 are
        /// multiplied by FB58 and divided by 100 (unit A). Any other F701 value keeps the number
        /// with unit "%". For example, FE03 at 80 and FB58 at 12.5 give 80 * 12.5 / 100 = "10" A.
        /// If F701 or FB58 is missing, or the value does not parse, DisplayedValue and the unit are
        /// left untouched.
        /// </summary>
        private void UpdateF701DependentParams(IParameter param)
        {
            IExtendedAttribute attrValue = param.GetAttribute("Value");
            IAttribute attrDispVal = param.GetAttribute("DisplayedValue");
            IAttribute attrUnit = param.GetAttribute("UnitLabel");

            string displayValue = attrValue.AsDisplayedValue();
            displayValue = GetDisplayValueWithDecimal(displayValue, param);

            if (F701Param != null && FB58Param !=null)
            {
                double transVoltage = 0;
                if (double.TryParse(displayValue, NumberStyles.Any, CultureInfo.InvariantCulture, out transVoltage))
                {
                    // If F701ParamID is "U/f voltage", then generator voltage
                    if (F701Param.GetAttribute("Value").AsHexString().Equals("1"))
                    {
                        if (param.Id.Equals("FE04") || param.Id.Equals("FE05"))
                        {
                            string vlvValue = vLvParam.GetAttribute("Value").AsString();
                            double mulconv = 0;
                            if (vlvValue.StartsWith("2"))
                            {
                                mulconv = 2;
                            }
                            else
                            {
                                mulconv = 4;
                            }
                            transVoltage *= mulconv;
                            attrUnit.ChangeFrom(this, "V");
                        }
                        else if (param.Id.Equals("FE03") || param.Id.Equals("FE20"))
                        {
                            string nccValue = GetDisplayValueWithDecimal(FB58Param.GetAttribute("Value").AsString(), FB58Param);
                            double fbnccValue = 0;
                            if (double.TryParse(nccValue, NumberStyles.Any, CultureInfo.InvariantCulture, out fbnccValue))
                            {
                                transVoltage = (transVoltage * fbnccValue) / 100;
                                attrUnit.ChangeFrom(this, "A");
                            }
                        }
                        displayValue = transVoltage.ToString();
                        if (attrDispVal.AsString() != displayValue)
                        {
                            attrDispVal.ChangeFromString(device, displayValue);
                        }
                    }
                    // If F701ParamID is "Constant torque", then current in percentage
                    else
                    {
                        attrUnit.ChangeFrom(this, "%");
                        displayValue = transVoltage.ToString();
                        if (attrDispVal.AsString() != displayValue)
                        {
                            attrDispVal.ChangeFromString(device, displayValue);
                        }
                    }
                }
            }
        }

        
        /// <summary>
        /// Default path: DisplayedValue is the device's displayed value scaled by DecimalNb,
        /// written only when it differs.
        /// </summary>
        private void UpdateAttributeValue(IParameter param)
        {
            IExtendedAttribute attrValue = param.GetAttribute("Value");
            IAttribute attrDispVal = param.GetAttribute("DisplayedValue");
            IAttribute attrUnit = param.GetAttribute("UnitLabel");

            string displayValue = attrValue.AsDisplayedValue();
            displayValue = GetDisplayValueWithDecimal(displayValue, param);
            if (attrDispVal.AsString() != displayValue)
            {
                attrDispVal.ChangeFromString(device, displayValue);
            }
        }

        /// <summary>
        /// Refreshes DisplayedMinValue and DisplayedMaxValue from MinValue and MaxValue with the
        /// same decimal scaling; each side is skipped when either of its attributes is missing.
        /// Here the parameter, not the service, is the change source.
        /// </summary>
        private void UpdateAttributeMinMax(IParameter param)
        {
			IAttribute attrMinValue = param.GetAttribute("MinValue");
            if (attrMinValue != null)
            {
                string displayValue = attrMinValue.AsDisplayedValue();
                displayValue = GetDisplayValueWithDecimal(displayValue, param);
                IAttribute attrDispMinVal = param.GetAttribute("DisplayedMinValue");
                if (attrDispMinVal != null && attrDispMinVal.AsString() != displayValue)
                {
                    attrDispMinVal.ChangeFrom(param, displayValue);
                }
            }
            IAttribute attrMaxValue = param.GetAttribute("MaxValue");
            if (attrMaxValue != null)
            {
                string displayValue = attrMaxValue.AsDisplayedValue();
                displayValue = GetDisplayValueWithDecimal(displayValue, param);
                IAttribute attrDispMaxVal = param.GetAttribute("DisplayedMaxValue");
                if (attrDispMaxVal != null && attrDispMaxVal.AsString() != displayValue)
                {
                    attrDispMaxVal.ChangeFrom(param, displayValue);
                }
            }
        }

        /// <summary>
        /// Divides a numeric text by 10^DecimalNb and formats it with that many decimals in the
        /// invariant culture; for example, "1234" with a DecimalNb of 2 gives "12.34". Text that
        /// does not parse, a missing, zero or negative DecimalNb, or a DecimalNb that
        /// Convert.ToInt16 rejects all return the input unchanged, because the exception is
        /// swallowed.
        /// </summary>
        private string GetDisplayValueWithDecimal(string display, IParameter param)
        {
            try
            {
                IAttribute attrDecimalNb = param.GetAttribute("DecimalNb");
                if (attrDecimalNb != null)
                {
                    short decimalNumber = Convert.ToInt16(attrDecimalNb.AsString());
                    if (decimalNumber != 0)
                    {
                        double displayValue = 0;
                        if (double.TryParse(display, NumberStyles.Any, CultureInfo.InvariantCulture, out displayValue))
                        {
                            if (decimalNumber > 0)
                            {
                                display = (displayValue / (Math.Pow(10, decimalNumber))).ToString("F" + decimalNumber.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return display;
        }
    }
}
