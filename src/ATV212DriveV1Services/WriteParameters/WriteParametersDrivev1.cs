/*
 * Writes one locally edited parameter back to the drive per execution. It carries
 * DefaultServiceAttribute(true) and is registered under the name WriteSynchronizedParameter. The
 * constructor builds the Id lookup from the ModbusSL_DownloadDevice group and its direct subgroups
 * and caches FB58, F701 and the identification flags. DoExecute clears both flags to mark a single
 * write rather than a synchronization and converts the value to a 16-bit register value. When F701
 * holds 1 it scales the six F701-dependent parameters by FB58. It then writes the value and
 * disconnects once a parameter is handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Architecture.Attributes;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Groups;
using ArchitectureLayer.Architecture;
using DD.SysDev.Architecture;
using ATV212DriveV1Services.Common;
using ATV212ParameterManager;

namespace ATV212DriveV1Services.WriteParameters
{
    [DefaultServiceAttribute(true)]
    public class WriteParametersDrivev1 : TransfertService 
    {
        /// <summary>
        /// Keyed by Id; Add throws on a duplicate Id across models or groups, and only one level of
        /// subgroups is included.
        /// </summary>
        private Dictionary<string, IParameter> toUploadDownload;
        /// <summary>
        /// The same six Ids as the upload service, so values scaled on read are unscaled here on
        /// write.
        /// </summary>
        private List<string> F701DependentParams = new List<string>() { "tHr", "F173", "F185", "F251","F601","F611" };
        private IAttribute paramFB58 = null;
        private string FB58Value = string.Empty;
        private IAttribute isFromUploadDone = null;
        private IAttribute isFromUpload = null;
        private IParameter paramF701 = null;
        /// <summary>
        /// Hex text of the local F701 value, read again each time a dependent parameter is written.
        /// </summary>
        private string F701HexValue = string.Empty;

        public WriteParametersDrivev1(IDeviceBrick serviceOwner)
            : base("WriteSynchronizedParameter", serviceOwner)
        {
            this.toUploadDownload = new Dictionary<string, IParameter>();
            IList<IModel> valuesManagerModels = this.device.ParametersManager.GetModels();
            IModel deviceParametersGroup = this.device.ParametersManager.GetModel("DeviceParameters");
            if(deviceParametersGroup != null)
            {
                this.paramFB58 = deviceParametersGroup.GetConfiguration("RAM").GetParameter("FB58").GetAttribute("Value");
                this.paramF701 = deviceParametersGroup.GetConfiguration("RAM").GetParameter("F701");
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
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // The first argument must be the IParameter whose Value is written.
            IParameter iParameter = (IParameter)arguments[0];
            bool bSucceed = false;
            ushort ushortValue = 0;

            if (this.communicationService == null)
                this.transfertTool.GetCommunicationServiceInstance();
            if (this.paramFB58 != null)
                this.FB58Value = this.paramFB58.AsString();
            // Anything outside the download group, or a missing communication service, returns
            // false with no bus access.
            if (this.toUploadDownload.ContainsKey(iParameter.Id) && this.communicationService != null)
            {
                IAttribute paramValue = iParameter.GetAttribute("Value");
                //Set flag for checking the value change is synchronization or the single parameter write back.
                if (this.isFromUploadDone != null && this.isFromUpload != null)
                {
                    this.isFromUploadDone.ChangeFrom(this, false);
                    this.isFromUpload.ChangeFrom(this, false);
                }
                if (F701DependentParams.Contains(iParameter.Id))
                {
                    // With no F701 parameter, a dependent parameter is not written at all and the
                    // call returns false.
                    if (paramF701 != null)
                    {
                        F701HexValue = paramF701.GetAttribute("Value").AsHexString();
                        
                        if (F701HexValue.Equals("1"))
                        {
                            double tmpValue = 0;
                            int FB58Value10 = 0;
                            // The value text is parsed with the current culture; FB58 text must
                            // parse as an integer, or it counts as 0.
                            bool isValid = double.TryParse(paramValue.AsString(), out tmpValue);
                            Int32.TryParse(this.FB58Value, out FB58Value10);
                            if (isValid && FB58Value10 != 0)
                            {
                                // Inverse of the upload scaling: value 50 with FB58 "20" sends 50
                                // * 100 / 200 = 25 to the drive. Math.Round rounds halves to even,
                                // so 12.5 becomes 12.
                                tmpValue = tmpValue * 100 / (FB58Value10 * 10);
                                ushortValue = (ushort)Math.Round(tmpValue);
                            }
                            // An unparsable value or a zero FB58 returns false; the && order skips
                            // the write in both cases.
                            bSucceed = isValid && FB58Value10 != 0 && this.transfertTool.WriteParameter(iParameter, ushortValue, true);
                        }
                        else
                        {
                            // Outside scaled mode, ATV212ParameterManagerBrick.ConvertToUInt16
                            // converts the value, which is then written unscaled.
                            ushortValue = ATV212ParameterManagerBrick.ConvertToUInt16(paramValue);
                            bSucceed = this.transfertTool.WriteParameter(iParameter, ushortValue, true);
                        }
                    }
                }
                else
                {
                    ushortValue = ATV212ParameterManagerBrick.ConvertToUInt16(paramValue);
                    bSucceed = this.transfertTool.WriteParameter(iParameter, ushortValue, true);
                }
                // Disconnects after each handled parameter, whatever the write result.
                this.transfertTool.Disconnect();
            }
            return new object[] { bSucceed };
        }

        public override void EndExecute()
        {
            if (this.communicationService != null)
                this.transfertTool.Disconnect();
            base.EndExecute();
        }
    }
}
