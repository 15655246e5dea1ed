/*
 * Checks the drive's parameters against the local models and reports the outcome as a string.
 * CheckParameter gathers every parameter of each model's download group tree and adds the RAM
 * parameters of the device model. It keeps only those that carry a register address, sorts them by
 * that address and hands the list to the transfer tool's multiple-read check. A RESULT_TRUE
 * outcome stores YES in the FE12 value, or NO otherwise, and is returned as ERROR_NONE. Other
 * results are returned unchanged, and an empty string means no communication service was
 * available.
 */
using System;
using System.Collections.Generic;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using DD.SysDev.Architecture;
using ArchitectureLayer.Architecture;
using ATV212DriveV1Services.Common;

namespace ATV212DriveV1Services.Synchronize
{
    public class CheckParameters : TransfertService
    {
        /// <summary>
        /// Keyed by upper-cased parameter Id and kept across calls, so parameters collected by
        /// earlier runs stay in the check; the first parameter seen for an Id wins.
        /// </summary>
        protected Dictionary<string, IParameter> m_localParameter;
        public CheckParameters(IDeviceBrick serviceOwner) : base("CheckParameters", serviceOwner)
        {
            this.m_localParameter=new Dictionary<string, IParameter>();
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Returns a one-element array holding the result string of CheckParameter.
            return new object[] { this.CheckParameter() };
        }

        public string CheckParameter()
        {
            if (this.communicationService == null)
                this.transfertTool.GetCommunicationServiceInstance();
            string strResult=string.Empty;
            if (this.communicationService != null)
            {
                foreach (IModel model in this.device.ParametersManager.GetModels())
                {
                    // Models without the download group are skipped; Update walks the group and
                    // all of its nested subgroups.
                    IGroup groupDevice = model.GetGroup(ConstantCommon.GROUP_DOWNLOAD);
                    if (groupDevice != null)
                    {
                        this.Update(groupDevice);
                    }
                }

                List<IParameter> paramList = new List<IParameter>();
                List<IAttribute> attrList = new List<IAttribute>();

                foreach (IParameter localParameter in this.m_localParameter.Values)
                {
                    IAttribute attribute = null;
                    // Parameters without a register address attribute are left out of the check.
                    // attrList keeps each kept parameter's address at the same index as in
                    // paramList.
                    if (localParameter.TryGetAttribute(AttributeCommon.ATTRIBUTE_REGISTERADDRESSP, out attribute))
                    {
                        paramList.Add(localParameter);
                        attrList.Add(attribute);
                    }
                }

                // The device model's RAM parameters join the list after the group parameters, with
                // the same register-address filter.
                foreach (IParameter localParameter in this.device.ParametersManager.GetModel(ConstantCommon.MODEL_DEVICE_PARAMETERS).GetConfiguration(ConstantCommon.CONFIG_NAME_RAM).GetParameters())
                {
                    IAttribute attribute = null;
                    if (localParameter.TryGetAttribute(AttributeCommon.ATTRIBUTE_REGISTERADDRESSP, out attribute))
                    {
                        paramList.Add(localParameter);
                        attrList.Add(attribute);
                    }
                }
                this.transfertTool.StartProgress(3, 0);

                // sort parameters by address
                for (int i = 0; i < attrList.Count; ++i)
                {
                    // Each pass moves the smallest remaining address to position i, swapping both
                    // lists together so every parameter stays paired with its address; addresses
                    // 5, 2, 9 end as 2, 5, 9.
                    for (int j = i + 1; j < attrList.Count; ++j)
                    {
                        int refAtt = attrList[i].AsInt();
                        int refIti = attrList[j].AsInt();

                        if (refIti < refAtt)
                        {
                            // switch
                            IAttribute it = attrList[i];
                            attrList[i] = attrList[j];
                            attrList[j] = it;

                            IParameter para = paramList[i];
                            paramList[i] = paramList[j];
                            paramList[j] = para;
                        }
                    }
                }

                string strSync = ConstantCommon.NO;
                // The sorted list goes to the transfer tool in one multiple read; only a
                // RESULT_TRUE reply counts as synchronized.
                strResult =this.transfertTool.CheckParametersByMultipleRead(paramList, ConstantCommon.SYNCHRONIZED_YES);
                if (strResult.Equals(ConstantCommon.RESULT_TRUE))
                {
                    strSync = ConstantCommon.YES;
                }
                // FE12 receives the synchronization state as YES or NO text; any missing link in
                // this chain just skips the update.
                IConfiguration config = this.device.ParametersManager.GetModel(ConstantCommon.MODEL_DEVICE_PARAMETERS).GetConfiguration(ConstantCommon.CONFIG_NAME_RAM);
                if (config != null)
                {
                    IParameter param = config.GetParameter(ConstantCommon.PARAM_FE12);
                    if (param != null)
                    {
                        IAttribute atrbtSync = param.GetAttribute(ConstantCommon.ATTRIBUTE_VALUE);
                        if (atrbtSync != null)
                        {
                            atrbtSync.ChangeFromString(this, strSync);
                        }
                    }
                }
                // RESULT_TRUE is mapped to ERROR_NONE for the caller; any other reply is passed
                // back unchanged.
                if (strResult.Equals(ConstantCommon.RESULT_TRUE))
                {
                    strResult = ConstantCommon.ERROR_NONE;
                }
                this.transfertTool.Disconnect();
                this._canceled = true;
            }
            return strResult;
        }
        public void SaveAll()
        {
            // Saves the data of every model; CheckParameter does not call this method.
            foreach (IModel model in this.device.ParametersManager.GetModels())
            {
                this.device.ParametersManager.SaveModelData(model.Id);
            }
        }
        protected virtual void Update(IGroup group)
        {
            // Adds the group's own parameters, then recurses into every subgroup, so the whole
            // tree is collected and not just one level.
            IParameter[] parameters = group.GetParameters();
            foreach (IParameter param in parameters)
            {
                if (!this.m_localParameter.ContainsKey(param.Id.ToUpper()))
                {
                    this.m_localParameter.Add(param.Id.ToUpper(), param);
                }
            }
            IGroup[] subGroups = group.GetSubgroups();
            foreach (IGroup subGroup in subGroups)
            {
                this.Update(subGroup);
            }
        }
        public override void EndExecute()
        {
            // Disconnects at the end of the service run; CheckParameter has already disconnected
            // after each check.
            this.transfertTool.Disconnect();
            base.EndExecute();
        }
    }
}
