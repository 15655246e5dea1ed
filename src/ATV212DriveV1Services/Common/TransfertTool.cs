/*
 * Carries out parameter transfers with a drive over a communication service that is fetched lazily
 * from the service tools factory. It handles group uploads and downloads, list reads, comparison
 * of model and drive values, factory settings, EEPROM saves, and locking through the CMI word.
 * Transfers go one parameter at a time. Each success advances a percentage that is always shown on
 * the status bar and is also sent as an OnProgress event when a title is given. F701 decides how
 * six dependent parameters are shown and sent: while it is 1, they are scaled with FB58 and shown
 * in A; otherwise they are percent values. GetCommunicationServiceInstance must succeed before
 * most transfer methods run, because they call the service without a null check.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using ArchitectureLayer;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using ATV212ParameterManager;
using CommunicationService;
using DD.FM.Architecture;
using DD.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Configurations;
using System.Xml.Serialization;

namespace ATV212DriveV1Services.Common
{
    public class TransfertTool 
    {
        protected Int16Attribute progressBarValueAttribute;
        protected readonly DeviceBrick systemDevice;
        protected readonly IDeviceBrick device;
        
        public const int _UserChoiceIndex = 0;
        protected XmlElement onProgressElement;
        protected XmlDocument progressDocument;
        protected const string TITLE_ATTRIBUTE_NAME = "title";
        protected const string PERCENT_ATTRIBUTE_NAME = "percent";

        /// <summary>
        /// The last CMI word written by Lock or Unlock.
        /// </summary>
        protected ushort previousCMI;
        protected IParameter FD01_Param;
        protected IParameter F701_Param;

        /// <summary>
        /// Hex text of F701's Value. It is taken from the model at construction and during
        /// downloads, and from the drive when an upload reads F701.
        /// </summary>
        private string F701HexValue;
        /// <summary>
        /// FB58 as last parsed from the model, used as the scale factor for F701-dependent values.
        /// </summary>
        private int FB58IntVal;


        /// <summary>
        /// Null until GetCommunicationServiceInstance obtains a service, and set back to null by
        /// Disconnect.
        /// </summary>
        protected ICommunicationService communicationService = null;
        protected IATV212ParameterManagerPort ATV212ParamMng;

        public ICommunicationService CommunicationService
        {
            get { return communicationService; }
        }
        
        /// <summary>
        /// Ids of the parameters whose unit and scaling follow F701.
        /// </summary>
        private List<string> F701DependentParams;
        private IParameter paramFB58;
        private IParameter paramF807;
        private IParameter paramCMod;
        private IParameter paramFMod;
        /// <summary>
        /// Dependent parameters met during uploads. The list grows across calls and never holds the
        /// same parameter twice.
        /// </summary>
        List<IParameter> F701RelatedParams;

        /// <summary>
        /// Upload flags from the info code configuration. Either may be null, and the upload then
        /// skips copying the done flag into isFromUpload.
        /// </summary>
        private IAttribute isFromUpload;
        private IAttribute isFromUploadDone;

        private const string _FunctionNameDisplayComplexDialogBox = "DisplayComplexDialogBox";
        private const string _ErrorMsgCanNotGetAFunctionsManagerBrick = "{0}-{1} : can not get a functions manager brick";
        private const string _TransferInterruptionDangerScreenGuiId = "TransferInterruptionDangerScreen";
        private const string PROGRESS_BAR_PATH = "MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.Value";
        private const string CONNEXION_ID_PATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#DeviceConnexionId|PRM#connexionId|ATB#value";

        #region Constructor
        /// <summary>
        /// Looks up the parameters and attributes that the transfers read: F701 and its dependent
        /// parameters, FB58, F807, the upload flags, the progress bar and the stored connection id.
        /// </summary>
        public TransfertTool(IDeviceBrick device)
        {
            this.device = device;
            this.ATV212ParamMng = new ATV212ParameterManagerBrick(device.ParametersManager);
            this.progressDocument = CreateProgressDocument();
            this.onProgressElement = this.progressDocument.DocumentElement;
            this.progressBarValueAttribute = GetProgressBarAttribute(device);
            this.connexionId = device.ExtraDataParametersManager.GetAttribute(CONNEXION_ID_PATH);

            this.F701DependentParams = new List<string>() { "tHr", "F173", "F185", "F251", "F601", "F611" };
            this.F701RelatedParams = new List<IParameter>();
            this.F701_Param = this.ATV212ParamMng.GetParameter("F701");
            // F701 must exist in the model, because its Value is read here straight away.
            this.F701HexValue = this.F701_Param.GetAttribute("Value").AsHexString();
            this.paramFB58 = this.ATV212ParamMng.GetParameter("FB58");
            this.paramF807 = this.ATV212ParamMng.GetParameter("F807");

            IConfiguration infoCode = device.ParametersManager.GetModel("DeviceParameters").GetConfiguration(ATV212ParameterManagerBrick.CONFIGURATION_TYPE_INFO_CODE);
            this.isFromUpload = infoCode.GetAttribute(ATV212ParameterManagerBrick.ATTRIBUT_INFO_CODE_FROM_UPLOAD);
            this.isFromUploadDone = infoCode.GetAttribute(ATV212ParameterManagerBrick.ATTRIBUT_INFO_CODE_DONE);
        }

        /// <summary>
        /// The OnProgress event document, with its title and percent attributes.
        /// </summary>
        internal static XmlDocument CreateProgressDocument()
        {
            XmlDocument document = new XmlDocument();
            // The root element carries both attributes from the start, so NotifyProgress only sets
            // their values and never has to create them.
            document.LoadXml("<OnProgress title=\"\" percent=\"0\" />");
            return document;
        }

        /// <summary>
        /// The status bar's progress value of the device's environment.
        /// </summary>
        internal static Int16Attribute GetProgressBarAttribute(IDeviceBrick device)
        {
            return (Int16Attribute)device.ExtraDataParametersManager.GetAttribute(PROGRESS_BAR_PATH);
        }
        #endregion
        
        protected IDeviceBrick GetRootDevice(DeviceBrick deviceBrick)
        {
            IDeviceBrick rootDevice = deviceBrick;

            // Stops at a parent that is null or the device itself, so a self-parented device ends
            // the walk.
            while (rootDevice.ParentDevice != null && rootDevice.ParentDevice != rootDevice)
                rootDevice = rootDevice.ParentDevice;

            return rootDevice;
        }

        public bool GetCommunicationServiceInstance()
        {
            if (communicationService == null)
            {
                // Asks the factory only while no service is held, so repeated calls reuse the same
                // service.
                communicationService = ServiceToolsFactory.ServiceToolsFactory.GetCommonServiceToolsInstance(device);
            }
            return communicationService != null;
        }

        private IAttribute connexionId;

        public void Disconnect()
        {
            if (communicationService != null)
            {
                communicationService.Disconnect();
            }
            // Cleared even when no service was held, so the next GetCommunicationServiceInstance
            // fetches a fresh one.
            communicationService = null;
        }

        public bool LaunchUploadFromGroup(IGroup group)
        {
            // With an empty title the upload reports no progress at all.
            return LaunchUploadFromGroup(group, "");
        }

        public bool LaunchUploadFromGroup(IGroup group, string progressTitle)
        {
            IList<IParameter> readedList = group.GetParameters();
            return UploadListByMultipleRead(readedList, progressTitle);
        }

        public bool UploadListByMultipleRead(IList<IParameter> parameters, string progressTitle)
        {
            bool res = true;
            Dictionary<IParameter, ushort> readValues = new Dictionary<IParameter, ushort>();
            // A null or empty list returns false before any read.
            if (parameters == null || parameters.Count < 1)
                return false;
            int parametersCount = parameters.Count;
            ushort value = 0;
            foreach (IParameter param in parameters)
            {
                // Dependent parameters are remembered even if their read fails, so the F701 pass
                // below reads them again.
                if (F701DependentParams.Contains(param.Id))
                {
                    if (!F701RelatedParams.Contains(param))
                        F701RelatedParams.Add(param);
                }
                ushort valueTest = 0;
                // res holds only the outcome of the latest read, so the method's result reflects
                // the last read performed, not all of them.
                res = communicationService.ReadParameter(param, ref valueTest);
                if (res)
                {
                    value++;
                    IAttribute attributeParamValue = param.GetAttribute("Value");

                    //Dissociate Value and Display Value
                    if (param.Id.Equals("UL") || param.Id.Equals("LL"))
                    {
                        IAttribute attributeParamDisplayValue = param.GetAttribute("DisplayValue");
                        if (attributeParamDisplayValue != null)
                        {
                            // UL and LL also get a display value of a tenth of the raw word; e.g.
                            // a raw 500 is shown as 50.
                            double displayVal = (double)valueTest / 10;
                            attributeParamDisplayValue.ChangeFrom(this, displayVal);
                        }
                    }
                    if (attributeParamValue != null)
                    {
                        attributeParamValue.ChangeFrom(this, valueTest);
                    }

                    // Reading F701 in this list updates F701HexValue, so the pass after the loop
                    // follows the drive's F701 rather than the model's.
                    if (param.Id.Equals("F701"))
                    {
                        this.F701HexValue = param.GetAttribute("Value").AsHexString();
                    }

                    // value counts successful reads only; e.g. 10 parameters with 2 failures leave
                    // the progress at 8 / 10 = 80 percent.
                    if (progressTitle != "")
                        NotifyProgress(progressTitle, (uint)parametersCount, value);
                }

                else
                {
                    // A parameter that cannot be read is made read-only instead of being given a
                    // value.
                    param.GetAttribute("Value").GetProperty("ReadOnly").ChangeFrom(this, true);
                }
            }

            // F701 of 0: dependent parameters keep their raw value and get percent bounds. This
            // whole pass runs only when both upload flags were found.
            if (F701HexValue.Equals("0"))
            {
                if (this.isFromUpload != null && this.isFromUploadDone != null)
                {
                    // isFromUpload takes the value of isFromUploadDone.
                    if (isFromUploadDone.AsBoolean() == true)
                    {
                        isFromUpload.ChangeFrom(this, true);
                    }
                    else
                    {
                        isFromUpload.ChangeFrom(this, false);
                    }
                   
                    foreach (IParameter param in this.F701RelatedParams)
                    {
                        ushort readValue = 0;
                        IAttribute attributeParamMaxValue = param.GetAttribute("MaxValue");
                        IAttribute attributeParamMinValue = param.GetAttribute("MinValue");
                        IAttribute attributeParamDefaltValue = param.GetAttribute("FactoryValue");
                        // Add condition for checking whether param have MaxValue &MinValue
                        if (attributeParamMaxValue != null && attributeParamMinValue != null && attributeParamDefaltValue != null)
                        {
                            if (param.Id.Equals("tHr") || param.Id.Equals("F173"))
                            {
                                attributeParamMinValue.ChangeFromString(this, "10");
                                attributeParamMaxValue.ChangeFromString(this, "100");
                                attributeParamDefaltValue.ChangeFromString(this, "100");
                            }
                            else if(param.Id.Equals("F185") || param.Id.Equals("F601"))
                            {
                                attributeParamMinValue.ChangeFromString(this, "10");
                                attributeParamMaxValue.ChangeFromString(this, "110");
                                attributeParamDefaltValue.ChangeFromString(this, "110");
                            }
                            else if (param.Id.Equals("F251"))
                            {
                                attributeParamMinValue.ChangeFromString(this, "0");
                                attributeParamMaxValue.ChangeFromString(this, "100");
                                attributeParamDefaltValue.ChangeFromString(this, "50");
                            }
                            else if (param.Id.Equals("F611"))
                            {
                                attributeParamMinValue.ChangeFromString(this, "0");
                                attributeParamMaxValue.ChangeFromString(this, "100");
                                attributeParamDefaltValue.ChangeFromString(this, "0");
                            }
                        }

                        // Read again after the bounds change; the Value is replaced only when this
                        // read succeeds.
                        res = communicationService.ReadParameter(param, ref readValue);

                        IAttribute attributeParamUnitId = param.GetAttribute("UnitId");
                        IAttribute attributeParamDecimalNb = param.GetAttribute("DecimalNb");
                        if (attributeParamUnitId != null && attributeParamDecimalNb != null)
                        {
                            // Sets a percent unit with no decimals.
                            attributeParamUnitId.ChangeFrom(this, "%");
                            attributeParamDecimalNb.ChangeFrom(this, "0");
                        }

                        if (res)
                        {
                            param.GetAttribute("Value").ChangeFrom(this, readValue);
                        }

                    }
                }
            }
            else if (F701HexValue.Equals("1"))
            {
                if (this.isFromUpload != null && this.isFromUploadDone != null)
                {
                    if (isFromUploadDone.AsBoolean() == true)
                    {
                        isFromUpload.ChangeFrom(this, true);
                    }
                    else
                    {
                        isFromUpload.ChangeFrom(this, false);
                    }
                }
                // F701 of 1: each dependent value is read again and scaled with FB58 from the
                // model, then shown in A with 2 decimals. This pass runs whether or not the upload
                // flags exist.
                this.FB58IntVal = this.ParseFB58();
                foreach (IParameter param in this.F701RelatedParams)
                {
                    ushort readValue = 0;                    
                    IAttribute attributeParamValue = param.GetAttribute("Value");
                    IAttribute attributeParamUnitId = param.GetAttribute("UnitId");
                    IAttribute attributeParamDecimalNb = param.GetAttribute("DecimalNb");
                    if (attributeParamUnitId != null && attributeParamDecimalNb != null)
                    {
                        attributeParamUnitId.ChangeFrom(this, "A");
                        attributeParamDecimalNb.ChangeFrom(this, "2");
                    }
                    if (attributeParamValue != null)
                    {
                        res = communicationService.ReadParameter(param, ref readValue);
                        string oldValue = attributeParamValue.AsString();
                        double val = readValue;
                        if (res)
                        {
                            // The raw word is multiplied by FB58, divided by 10 and rounded; e.g.
                            // a raw 50 with FB58 48 becomes 50 * 48 / 10 = 240. A failed read
                            // leaves the Value as it was.
                            val = (val * FB58IntVal) / 10d;
                            attributeParamValue.ChangeFrom(this, Math.Round(val));
                        }
                    }
                }
            }
            // When F701 is neither 0 nor 1, the result is that of the last read in the main loop.
            return res;
        }
        /// <summary>
        /// Sets F807's Value to 0, or to 1 when fromInactive is set. It then makes the Value
        /// read-only when toSet is true and editable otherwise. Nothing happens when F807 is absent
        /// from the model.
        /// </summary>
        public void UpdateCommParameters(bool toSet, bool fromInactive)
        {
            if (paramF807 != null)
            {
                IAttribute attValue = paramF807.GetAttribute("Value");
                if (attValue != null)
                {
                    attValue.ChangeFromHexString(this, "0");
                    if (fromInactive)
                    {
                        attValue.ChangeFromHexString(this, "1");
                    }
                }
                if (toSet)
                {
                    paramF807.GetAttribute("Value").GetProperty("ReadOnly").ChangeFrom(this, true);
                }
                else
                {
                    paramF807.GetAttribute("Value").GetProperty("ReadOnly").ChangeFrom(this, false);
                }
            }
        }

        public bool LaunchDownloadFromGroup(IGroup group, string progressTitle)
        {
            bool res = true;
            bool complete = true;
            IList<IParameter> writeList = group.GetParameters();
            // A null or empty group returns false before any write.
            if (writeList == null || writeList.Count < 1)
                return false;
            int parametersCount = writeList.Count;

            ushort currentParameter = 0;
            ushort value = 0;

            foreach (IParameter param in writeList)
            {
                // F802 is never written and does not advance currentParameter.
                if (param.Id.Equals("F802"))
                    continue;
                currentParameter++;

                //write special parameters
                if (this.F701DependentParams.Contains(param.Id))
                {
                    if (F701_Param != null)
                    {
                        IAttribute attributeParamValue = param.GetAttribute("Value");
                        // F701 is taken from the model for each dependent parameter, so the
                        // scaling follows the value being downloaded.
                        this.F701HexValue = this.F701_Param.GetAttribute("Value").AsHexString();
                        if (this.F701HexValue.Equals("1"))
                        {
                            double val = 0;
                            bool b = Double.TryParse(attributeParamValue.AsString(), out val);
                            int f = this.ParseFB58();
                            if (b && f != 0)
                            {
                                // Reverses the upload scaling; e.g. a Value of 240 with FB58 48
                                // gives 240 * 100 / 480 = 50, the raw word that the upload read.
                                val = ((val * 100 / (f * 10)));
                                value = (ushort)Math.Round(val);
                            }
                            // A Value that does not parse, or an FB58 of 0, fails this parameter
                            // without writing it.
                            res = b && f != 0 && WriteParameter(param, value,true);
                        }
                        else
                        {
                            // When F701 is not 1, the Value is written unscaled, converted to a
                            // 16-bit word.
                            res = WriteParameter(param, ATV212ParameterManagerBrick.ConvertToUInt16(attributeParamValue), true);
                        }
                    }
                }

                else
                {
                    // All other parameters go straight to the service, using the integer value
                    // from the parameter port.
                    res = communicationService.WriteParameter(param, ATV212ParamMng.GetValueAsInt(param.Id));
                }


                if (res)
                {
                    // Progress advances only when the write succeeded.
                    NotifyProgress(progressTitle, (uint)parametersCount, currentParameter);
                }
                // A single failure makes the whole download return false, but the remaining
                // parameters are still written.
                complete &= res;
            }

            return complete;
        }

        /// <summary>
        /// Reads each listed parameter and updates its Value from the drive. The return value is
        /// the outcome of the last read, or false for an empty list.
        /// </summary>
        public bool LaunchUploadFromList(IList<IParameter> parameterList)
        {
            bool res = false;
            foreach (IParameter param in parameterList)
            {
                ushort paramValue = 0;
                res = communicationService.ReadParameter(param, ref paramValue);
                if (res)
                {
                    // The Value is changed only when the read succeeded and the attribute exists.
                    IAttribute value = param.GetAttribute("Value");
                    if (value != null)
                    {
                        if (!Object.Equals(value.AsBytes(), paramValue))
                        {
                            value.ChangeFrom(this, paramValue);
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Reads each parameter from the drive, reporting progress under the title, and compares it
        /// with the parameter's Value without changing it; while F701 is 1, an F701-dependent Value
        /// is compared as the word that LaunchDownloadFromGroup writes for it.
        /// </summary>
        /// <returns>ConstantCommon.RESULT_TRUE when all agree, else the ids that differ or could not be read</returns>
        public string CheckParametersByMultipleRead(IList<IParameter> parameters, string progressTitle)
        {
            List<string> differences = new List<string>();
            // Counts successful reads only, while the percentage is taken against the full count
            // of the list.
            uint current = 0;
            // FB58 is parsed once per check, so every dependent parameter is compared with the
            // same factor.
            this.FB58IntVal = this.ParseFB58();
            foreach (IParameter param in parameters)
            {
                ushort driveValue = 0;
                bool read = communicationService.ReadParameter(param, ref driveValue);
                if (read)
                {
                    NotifyProgress(progressTitle, (uint)parameters.Count, ++current);
                }
                IAttribute attributeParamValue = param.GetAttribute("Value");
                ushort modelValue = ATV212ParameterManagerBrick.ConvertToUInt16(attributeParamValue);
                double val = 0;
                if (this.F701DependentParams.Contains(param.Id) && this.F701_Param.GetAttribute("Value").AsHexString().Equals("1") && Double.TryParse(attributeParamValue.AsString(), out val))
                {
                    // Uses the same formula as the download; e.g. a Value of 240 with FB58 48 is
                    // compared as 50.
                    modelValue = (ushort)Math.Round(val * 100 / (FB58IntVal * 10));
                }
                // A failed read also counts as a difference, and an id that occurs twice in the
                // list is reported once.
                if ((!read || driveValue != modelValue) && !differences.Contains(param.Id))
                {
                    differences.Add(param.Id);
                }
            }
            // The differing ids are joined with a comma and a space, e.g. "F251, F611".
            return (differences.Count == 0) ? ConstantCommon.RESULT_TRUE : string.Join(", ", differences);
        }

        /// <summary>
        /// FB58 as the model holds it now, 0 when it does not parse.
        /// </summary>
        private int ParseFB58()
        {
            int fb58 = 0;
            // Parses with any number style under the invariant culture; a failed parse leaves 0,
            // because TryParse sets its out value to 0 on failure.
            int.TryParse(this.paramFB58.GetAttribute("Value").AsString(), NumberStyles.Any, CultureInfo.InvariantCulture, out fb58);
            return fb58;
        }

        /// <summary>
        /// Reads back the write-only tyP, so that its Value shows what the drive holds.
        /// </summary>
        public void RefreshWriteOnlyParam()
        {
            LaunchUploadFromList(new List<IParameter>() { ATV212ParamMng.GetParameter("tyP") });
        }

        /// <summary>
        /// Read-modify-write of CMI: the save bit is ORed into the current word so that the drive's
        /// other bits stay as they are, and a failed read stops before any write.
        /// </summary>
        public bool SaveToEEPROM()
        {
            ushort value = 0;
            if (communicationService.ReadParameter("CMI", ref value) == false)
                return false;
            // Math.Pow(2, n) is the mask of bit n; e.g. bit 3 gives 8.
            value = (ushort)(value | (ushort)Math.Pow(2, ConstantATV212.CMI_SAVE_TO_EEPROM_VALUE));

            return communicationService.WriteParameter("CMI", value);
        }

        public bool SendFactorySetting(int value)
        {
            ushort factoryCode = (ushort)value;
            if (communicationService == null)
            {
                // Fetches a service first when none is held.
                GetCommunicationServiceInstance();
            }
            return communicationService.WriteParameter("tyP", factoryCode);
        }

        public bool WriteParameter(IParameter param, ushort value, bool saveEEPROM)
        {
            // Forwards with withLock set to true; the write goes by the parameter's id.
            return WriteParameter(param.Id, value, true, saveEEPROM);
        }

        public bool WriteParameter(string param, ushort value, bool withLock, bool saveEEPROM)
        {
            return communicationService.WriteParameter(param, value);
        }

        public bool ReadParameter(IParameter param, ref ushort value)
        {
            return communicationService.ReadParameter(param, ref value);
        }

        public bool ReadParameter(string paramName, ref ushort value)
        {
            // Unlike the IParameter overload, this returns false when no service is held instead
            // of calling it.
            bool res = false;
            if (communicationService != null)
            {
                res = communicationService.ReadParameter(paramName, ref value);
            }
            return res;
        }


        /// <summary>
        /// Read-modify-write of CMI that sets the lock bit. A failed step or an exception returns
        /// false, and previousCMI is stored only after the write succeeds.
        /// </summary>
        public bool Lock()
        {
            bool res = false;
            try
            {
                ushort cmiValue = 0;
                res = communicationService.ReadParameter("CMI", ref cmiValue);
                if (!res)
                {
                    return false;
                }

                SetBits(ref cmiValue, ConstantATV212.CMI_LOCK, true);
                res = communicationService.WriteParameter("CMI", cmiValue);
                if (!res)
                {
                    return false;
                }

                previousCMI = cmiValue;

            }
            catch (Exception)
            {
                res = false;
            }
            return res;
        }

        public bool Unlock()
        {
            bool res = false;

            try
            {
                ushort cmiValue = previousCMI;

                // A failed read returns false before anything is written.
                res = communicationService.ReadParameter("CMI", ref cmiValue);
                if (!res)
                {
                    return false;
                }

                SetBits(ref cmiValue, ConstantATV212.CMI_LOCK, false);

                res = communicationService.WriteParameter("CMI", cmiValue);

                // Stored even when the write above failed.
                previousCMI = cmiValue;

            }
            catch (Exception)
            {
                res = false;
            }
            return res;
        }


        /// <summary>
        /// A current at or past total gives 100, which also covers a total of 0; e.g. 3 of 8 gives
        /// 37 by integer division.
        /// </summary>
        protected void NotifyProgress(string title, uint total, uint current)
        {
            ushort percent = 0;
            if (current >= total)
            {
                percent = 100;
            }
            else
            {
                // Percentage of current progress
                percent = (ushort)((current * 100) / total);
            }
            
            // The status bar is updated on every call; the document and the event change only when
            // a title is given.
            progressBarValueAttribute.ChangeFrom(this, percent.ToString());
            if (title != "")
            {
                onProgressElement.Attributes[TITLE_ATTRIBUTE_NAME].Value = title;
                onProgressElement.Attributes[PERCENT_ATTRIBUTE_NAME].Value = percent.ToString(System.Globalization.CultureInfo.InvariantCulture);

                device.Kernel.ServicesManager.NotifyEvent("OnProgress", progressDocument.InnerXml);
            }
        }

        /// <summary>
        /// Resets the progress bar to the given step, without an OnProgress event.
        /// </summary>
        public void StartProgress(uint total, uint current)
        {
            // The empty title limits the update to the status bar; e.g. StartProgress(10, 0) shows
            // 0 percent.
            NotifyProgress("", total, current);
        }

        public bool CallPauseConnectService()
        {
            bool res = false;

            // False when the kernel has no PauseConnect service or it returns no result; otherwise
            // its first result item, taken as a bool.
            if (device != null && device.Kernel.ServicesManager.SynchronousServiceRegistered("PauseConnect"))
            {
                object[] results = device.Kernel.ServicesManager.ExecuteInternalService("PauseConnect");
                if (results != null && results.Length != 0)
                {
                    res = (bool)results[0];
                }
            }
            return res;
        }
        public void ResetProtocolTimeout()
        {
            // The timeout flag belongs to the parent device's protocol manager; a device with no
            // parent is left alone.
            IDeviceBrick serviceDevice = device.ParentDevice;
            if (serviceDevice != null)
            {
                serviceDevice.ProtocolsManager.SetTimeoutFlag(false);
                
            }
        }
        public bool CallContinueConnectService()
        {
            bool res = false;

            // Same pattern as CallPauseConnectService, applied to ContinueConnect.
            if (device != null && device.Kernel.ServicesManager.SynchronousServiceRegistered("ContinueConnect"))
            {
                object[] results = device.Kernel.ServicesManager.ExecuteInternalService("ContinueConnect");
                if (results != null && results.Length != 0)
                {
                    res = (bool)results[0];
                }
            }
            return res;
        }
        /// <summary>
        /// Bit indexes count from 0. Clearing uses XOR only when the bit is set, so it never turns
        /// a clear bit on; e.g. word 5 with index 3 becomes 13 when set, and 13 goes back to 5 when
        /// cleared.
        /// </summary>
        private static void SetBits(ref ushort pWord, int pIndex, bool pVal)
        {
            ushort mask = (ushort)Math.Pow(2, pIndex);

            if (pIndex < 0 || pIndex > 16)
            {
                throw new ArgumentException("End bit is out of range.", "pIndex");
            }
            if (pVal && ((pWord & mask) != mask))
            {
                // Set bit
                pWord = (ushort)(pWord | mask);
            }
            else if (pVal == false && ((pWord & mask) == mask))
            {
                // We need to remove the bit
                pWord = (ushort)(pWord ^ mask);
            }
        }

        /// <summary>
        /// True when bit pIndex of the word is set; e.g. index 2 of 5 gives true, since 5 contains
        /// 4.
        /// </summary>
        private static bool GetBits(ref ushort pWord, int pIndex)
        {
            ushort mask = (ushort)Math.Pow(2, pIndex);
            if (pIndex < 0 || pIndex > 16)
            {
                throw new ArgumentException("End bit is out of range.", "pIndex");
            }
            return (pWord & mask) == mask;
        }
    }
}
