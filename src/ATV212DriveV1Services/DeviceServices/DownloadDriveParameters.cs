/*
 * Writes one drive parameter to the device per execution, limited to parameters found in the
 * ModbusSL_DownloadDevice group, or its direct subgroups, of any model. The constructor builds
 * that lookup by Id and caches the FB58 value attribute and the two identification flags. It marks
 * the coming synchronization as a download by setting IsFromUploadDone true and IsFromUpload
 * false. DoExecute reads the cached FB58 text again on each call and scales tHr against it before
 * writing. After a successful write it reinitialises the parameter's model, and it disconnects the
 * transfer tool whether or not the write worked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Attributes;
using ArchitectureLayer.Architecture;
using DD.SysDev.Architecture;
using ATV212DriveV1Services.Common;


namespace ATV212DriveV1Services.DeviceServices
{
    public class DownloadDriveParameters : TransfertService
    {
        /// <summary>
        /// Keyed by parameter Id; Dictionary.Add throws if two groups or models hold the same Id.
        /// Only one level of subgroups is read.
        /// </summary>
        private Dictionary<string, IParameter> toUploadDownload = new Dictionary<string, IParameter>();
        private IAttribute paramFB58 = null;
        private string FB58Value = string.Empty;
        private IAttribute isFromUploadDone = null;
        private IAttribute isFromUpload = null;

       
        public DownloadDriveParameters(IDeviceBrick serviceOwner)
            : base("DownloadDriveParameters", serviceOwner)
        {
            IList<IModel> valuesManagerModels = this.device.ParametersManager.GetModels();
            IModel deviceParametersGroup = this.device.ParametersManager.GetModel("DeviceParameters");

            if(deviceParametersGroup != null)
            {
                // If any lookup in this chain returns null, the line throws NullReferenceException
                // instead of leaving the field null.
                this.paramFB58 = deviceParametersGroup.GetConfiguration("RAM").GetParameter("FB58").GetAttribute("Value");
                this.isFromUploadDone = deviceParametersGroup.GetConfiguration("DeviceIdentificationData").GetAttribute("IsFromUploadDone");
                this.isFromUpload = deviceParametersGroup.GetConfiguration("DeviceIdentificationData").GetAttribute("IsFromUpload");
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
            //Set flag that current synchronization is from download action.
            if (this.isFromUploadDone != null && this.isFromUpload != null)
            {
                this.isFromUploadDone.ChangeFrom(this, true);
                this.isFromUpload.ChangeFrom(this, false);
            }
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool bCommandSucceed = false;
            double tmpValue;

            // The first argument must be the IParameter to write; any other arguments are ignored.
            IParameter iParameter = (IParameter)arguments[0];
            // When no communication service is held yet, the transfer tool is asked for one; the
            // check below then decides whether anything is sent.
            if (this.communicationService == null)
                transfertTool.GetCommunicationServiceInstance();
            if (this.paramFB58 != null)
                this.FB58Value = this.paramFB58.AsString();
            // A parameter outside the download group, or a missing communication service, returns
            // false without touching the bus.
            if (this.toUploadDownload.ContainsKey(iParameter.Id) && this.communicationService != null)
            {
                IAttribute paramValue = iParameter.GetAttribute("Value");
                //normalize the current parameter.
                if (iParameter.Id.Equals("tHr"))
                {
                    int FB58Value10 = 0;
                    Int32.TryParse(this.FB58Value, out FB58Value10);
                    // tHr is sent as a percentage of ten times FB58: value 50 with FB58 "20" gives
                    // 50 * 100 / 200 = 25. FB58 text that does not parse as an integer leaves
                    // FB58Value10 at 0.
                    tmpValue = paramValue.AsDouble() * 100 / (FB58Value10*10);
                    // The zero check comes first in the &&, so a zero FB58 skips both the
                    // conversion of the non-finite quotient and the write. Convert.ToUInt16 throws
                    // for values outside 0 to 65535.
                    bCommandSucceed = FB58Value10 != 0 && this.transfertTool.WriteParameter(iParameter, Convert.ToUInt16(Math.Round(tmpValue)), true);
                }
                else
                {
                    // Other parameters are sent as their integer value; Convert.ToUInt16 throws
                    // for negative values or values above 65535.
                    bCommandSucceed = this.transfertTool.WriteParameter(iParameter, Convert.ToUInt16(paramValue.AsInt()), true);
                }
                // Only after a successful write are write-only values refreshed and the
                // parameter's model instances reinitialised.
                if (bCommandSucceed)
                {
                    this.transfertTool.RefreshWriteOnlyParam();
                    this.device.ParametersManager.InitModelInstances(iParameter.Configuration.GetModel().Id);
                }
                // Disconnects after every handled parameter, whether the write succeeded or not.
                this.transfertTool.Disconnect();
            }

            return new object[] { bCommandSucceed };
        }

        public override void EndExecute()
        {
            // Disconnects again at the end of the whole service run, even if no parameter was
            // handled.
            this.transfertTool.Disconnect();
            base.EndExecute();
        }
    }
}
