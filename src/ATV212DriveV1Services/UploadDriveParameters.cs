/*
 * Reads drive parameters from the device, one per execution, and stores them in the local model,
 * limited to parameters of the ModbusSL_DownloadDevice group and its direct subgroups. The
 * constructor caches FB58, F701 and the identification flags and marks the synchronization as
 * coming from an upload; each DoExecute clears IsFromUploadDone before it reads. F701 selects a
 * scaling mode. When F701 itself reads 1, the six dependent parameters are read again and rescaled
 * with FB58. When a dependent parameter is read while the local F701 holds 1, its raw value is
 * scaled by FB58 / 10 before it is stored. After each handled parameter the model is refreshed or
 * reinitialised and the transfer tool disconnected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DD.SysDev.Architecture;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ATV212DriveV1Services.Common;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ATV212ParameterManager;



namespace ATV212DriveV1Services
{
    public class UploadDriveParameters : TransfertService
    {        

        /// <summary>
        /// Keyed by Id; a duplicate Id across models or groups makes Add throw in the constructor.
        /// </summary>
        private Dictionary<string, IParameter> toUploadDownload = new Dictionary<string, IParameter>();
        private IAttribute paramFB58 = null;
        private string FB58Value = string.Empty;
        private IAttribute isFromUploadDone = null;
        private IAttribute isFromUpload = null;
        /// <summary>
        /// Parameters whose stored value depends on F701; DoExecute tests the same six Ids inline.
        /// </summary>
        private List<string> F701DependentParams = new List<string>() { "tHr", "F173", "F185", "F251","F601","F611" };
        
        private IParameter paramF701 = null;
        /// <summary>
        /// Hex text of the local F701 value. It is set only when a dependent parameter is handled,
        /// so it keeps its last value between calls and is null before the first such call.
        /// </summary>
        private String F701Value;
        /// <summary>
        /// Raw register value from the latest read, filled by ReadParameter through ref and
        /// possibly replaced by its scaled form before it is stored.
        /// </summary>
        private ushort m_ushortValue;

        public UploadDriveParameters(IDeviceBrick serviceOwner)
            : base("UploadDriveParameters", serviceOwner)
        {
            IList<IModel> valuesManagerModels = this.device.ParametersManager.GetModels();
            IModel deviceParametersGroup = this.device.ParametersManager.GetModel("DeviceParameters");
            if(deviceParametersGroup != null)
            {
                this.paramFB58 = deviceParametersGroup.GetConfiguration("RAM").GetParameter("FB58").GetAttribute("Value");
                this.paramF701 = deviceParametersGroup.GetConfiguration("RAM").GetParameter("F701");
                // The identification flags are located by the configuration and attribute names
                // that ATV212ParameterManagerBrick publishes.
                this.isFromUploadDone = deviceParametersGroup.GetConfiguration(ATV212ParameterManagerBrick.CONFIGURATION_TYPE_INFO_CODE).GetAttribute(ATV212ParameterManagerBrick.ATTRIBUT_INFO_CODE_DONE);
                this.isFromUpload = deviceParametersGroup.GetConfiguration(ATV212ParameterManagerBrick.CONFIGURATION_TYPE_INFO_CODE).GetAttribute(ATV212ParameterManagerBrick.ATTRIBUT_INFO_CODE_FROM_UPLOAD);
            }
            IGroup groupe;
            foreach (IModel aModel in valuesManagerModels)
            {
                groupe = aModel.GetGroup("ModbusSL_DownloadDevice");
                if (groupe != null)
                {
                    foreach (IParameter aParameter in groupe.GetParameters())
                    {
                        this.toUploadDownload.Add(aParameter.Id, aParameter);
                    }

                    IGroup[] subGroups = groupe.GetSubgroups();
                    foreach (IGroup subGroup in subGroups)
                    {
                        foreach (IParameter aParameter in subGroup.GetParameters())
                        {
                            this.toUploadDownload.Add(aParameter.Id, aParameter);
                        }
                    }
                }
            }
            //Set flag that current synchronization is from upload action.
            if (this.isFromUploadDone != null && this.isFromUpload != null)
            {
                this.isFromUploadDone.ChangeFrom(this, true);
                // Both flags true mark an upload; the download service sets IsFromUpload false,
                // and the write service sets both flags false.
                this.isFromUpload.ChangeFrom(this, true);
            }
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool bCommandSucceed = false;

            // The first argument must be the IParameter to read.
            IParameter iParameter = (IParameter)arguments[0];
            if(this.communicationService == null)
                transfertTool.GetCommunicationServiceInstance();
            if(this.paramFB58 != null)
                this.FB58Value = this.paramFB58.AsString();
            // A parameter outside the download group, or a missing communication service, only
            // disconnects and returns false.
            if (this.toUploadDownload.ContainsKey(iParameter.Id) && this.communicationService != null)
            {
                //need update done before read parameter for checking the upload and download parameter values synchronization, othewise the check information is wrong.
                if (this.isFromUpload != null && this.isFromUploadDone != null)
                {
                    this.isFromUploadDone.ChangeFrom(this, false);
                }                

                
                    // Reads the drive value into m_ushortValue. The scaling below runs even if the
                    // read failed, but the value is stored only on success.
                    bCommandSucceed = this.transfertTool.ReadParameter(iParameter, ref m_ushortValue);
                    //process F701 to show hex value
                    if (iParameter.Id.Equals("F701"))
                    {
                        // An F701 value of 1 from the drive makes each dependent parameter be read
                        // again and rescaled at once, independently of this parameter's own
                        // result.
                        if (this.m_ushortValue.Equals(1))
                        {
                            this.UpdateF701DependentParams(this.FB58Value);
                        }
                    }
                    //normalize the current parameter.
                    else if (iParameter.Id.Equals("tHr") || iParameter.Id.Equals("F173") || iParameter.Id.Equals("F185")||iParameter.Id.Equals("F251")||iParameter.Id.Equals("F601") || iParameter.Id.Equals("F611"))
                    {
                        // The local F701 value, not the value just read, decides whether this
                        // parameter is scaled; paramF701 must be set, or this line throws.
                        F701Value = paramF701.GetAttribute("Value").AsHexString();
                        if (F701Value.Equals("1"))
                        {
                            double tmpValue = (Convert.ToDouble(m_ushortValue) * Convert.ToDouble(this.FB58Value) * 10) / 100;
                            this.m_ushortValue = Convert.ToUInt16(Math.Round(tmpValue));
                        }
                    }
                
                    if (bCommandSucceed)
                    {
                        // The stored value is the raw or scaled register value set above.
                        iParameter.GetAttribute("Value").ChangeFrom(this, this.m_ushortValue);
                        if (iParameter.Id.Equals("tHr") || iParameter.Id.Equals("F173") || iParameter.Id.Equals("F185") || iParameter.Id.Equals("F251")||iParameter.Id.Equals("F601")|| iParameter.Id.Equals("F611"))
                        {
                            // In scaled mode the model data is refreshed and the connection
                            // dropped; otherwise the model instances are reinitialised.
                            if (F701Value.Equals("1"))
                            {
                                this.device.ParametersManager.RefreshModelData(iParameter.Configuration.GetModel().Id);
                                transfertTool.Disconnect();
                            }
                            else
                            {
                                this.device.ParametersManager.InitModelInstances(iParameter.Configuration.GetModel().Id);
                            }
                        }
                        else
                        {
                            this.device.ParametersManager.InitModelInstances(iParameter.Configuration.GetModel().Id);
                        }
                    }
                                        
                    //normalize the current parameter.
                    if ((iParameter.Id.Equals("tHr") ||
                        iParameter.Id.Equals("F173") ||
                        iParameter.Id.Equals("F185") ||
                        iParameter.Id.Equals("F251") ||
                        iParameter.Id.Equals("F601") ||
                        iParameter.Id.Equals("F611")) &&
                        F701Value.Equals("1"))
                    {
                        // Runs whatever the read result, repeating the refresh or reinitialisation
                        // already done on success. F701Value is tested only for the six dependent
                        // Ids, which set it earlier in the same call.
                        this.device.ParametersManager.RefreshModelData(iParameter.Configuration.GetModel().Id);
                    }
                    else
                    {
                        this.device.ParametersManager.InitModelInstances(iParameter.Configuration.GetModel().Id);
                    }
                    // Disconnects after every handled parameter, even when the scaled branch
                    // already did.
                    transfertTool.Disconnect();
            }
            else
            {
                // Unhandled parameters still disconnect, guarded against a null transfer tool.
                if (transfertTool != null)
                    transfertTool.Disconnect();
            }
            return new object[] { bCommandSucceed };
        }

        /// <summary>
        /// F701 turned to 1: each F701-dependent parameter gets unit A, 2 decimals and the drive's
        /// value times FB58 / 10, as the F701 = 1 branch of the multiple read does.
        /// </summary>
        private void UpdateF701DependentParams(string fb58Value)
        {
            double fb58 = 0;
            // The FB58 text is parsed with invariant culture; text that fails to parse leaves fb58
            // at 0, so every dependent value becomes 0.
            double.TryParse(fb58Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out fb58);
            foreach (string paramId in this.F701DependentParams)
            {
                IParameter param = this.ATV212ParamMng.GetParameter(paramId);
                ushort readValue = 0;
                // Ids missing from ATV212ParamMng, or whose read fails, are skipped and keep their
                // unit, decimals and value.
                if (param != null && this.transfertTool.ReadParameter(param, ref readValue))
                {
                    param.GetAttribute("UnitId").ChangeFrom(this, "A");
                    param.GetAttribute("DecimalNb").ChangeFrom(this, "2");
                    // Raw value times FB58 / 10: raw 25 with FB58 20 stores 25 * 20 / 10 = 50,
                    // matching the per-parameter scaling in DoExecute.
                    param.GetAttribute("Value").ChangeFrom(this, Math.Round(readValue * fb58 / 10d));
                }
            }
        }

        public override void EndExecute()
        {
            // Disconnects only when a communication service is held.
            if (this.communicationService != null)
                this.transfertTool.Disconnect();
            base.EndExecute();
        }

    }
}
