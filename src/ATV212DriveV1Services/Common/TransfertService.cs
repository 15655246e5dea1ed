/*
 * Base for synchronous transfer services on a drive. The constructor builds a parameter port and a
 * TransfertTool for the owning device, and the communication channel is reached only through that
 * tool. Derived services use the shared helpers for several jobs: reporting progress both as an
 * OnProgress event and on the status bar, testing whether the device is online, and changing
 * attributes only when their text differs. They also unlock or relock protection recursively
 * across a device and all its sub-devices.
 */
using System;
using System.Xml;

using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using ATV212ParameterManager;
using CommunicationService;
using DD.FM.Architecture;
using DD.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using System.Collections.Generic;
using ParametersManager.Valorizations.Groups;

namespace ATV212DriveV1Services.Common
{
    [DefaultService(true)]
    public abstract class TransfertService : SynchronousService
    {
        protected StringAttribute currentOperationLabelAttribute;
        protected Int16Attribute progressBarValueAttribute;
        protected StringAttribute warningLabelAttribute;

        protected readonly DeviceBrick systemDevice;
        protected readonly IDeviceBrick device;
        /// <summary>
        /// Always read through the tool, so it is null until
        /// transfertTool.GetCommunicationServiceInstance succeeds and null again after
        /// transfertTool.Disconnect.
        /// </summary>
        protected ICommunicationService communicationService
        {
            get 
            {
                return transfertTool.CommunicationService;
            }
        }

        public const int _UserChoiceIndex = 0;

        protected XmlElement onProgressElement;
        protected XmlDocument progressDocument;
        protected const string TITLE_ATTRIBUTE_NAME = "title";
        protected const string PERCENT_ATTRIBUTE_NAME = "percent";

        protected TransfertTool transfertTool;

        protected IATV212ParameterManagerPort ATV212ParamMng;

        #region Constructor
        /// <summary>
        /// Sets the device, its parameter port, the transfer tool and the progress report that the
        /// services share.
        /// </summary>
        protected TransfertService(string serviceId, IDeviceBrick serviceOwner)
            : base(serviceId, serviceOwner)
        {
            this.device = serviceOwner;
            // The owner must be a DeviceBrick, or this cast throws and the service cannot be
            // built.
            this.systemDevice = (DeviceBrick)serviceOwner;
            this.ATV212ParamMng = new ATV212ParameterManagerBrick(serviceOwner.ParametersManager);
            this.transfertTool = new TransfertTool(serviceOwner);
            this.progressDocument = TransfertTool.CreateProgressDocument();
            this.onProgressElement = this.progressDocument.DocumentElement;
            this.progressBarValueAttribute = TransfertTool.GetProgressBarAttribute(serviceOwner);
        }
        #endregion

        protected IDeviceBrick GetRootDevice(DeviceBrick deviceBrick)
        {
            IDeviceBrick rootDevice = deviceBrick;

	        // Stops at a device whose parent is null or the device itself, so a self-parented top
	        // device does not loop forever.
	        while ( rootDevice.ParentDevice != null && rootDevice.ParentDevice != rootDevice)
		        rootDevice = rootDevice.ParentDevice;

	        return rootDevice;
        }
        
        protected bool CheckConStatus()
        {
            bool rv = true;
             
            // True only when the status text equals ONLINE exactly, case included.
            rv = (systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value").AsString().Equals("ONLINE"));
            return rv;
        }

        protected void ChangeState(IAttribute connectedAtt, Object state)
        {
            // The comparison is by text: the state goes through ToString and is matched against
            // the attribute's AsString, and ChangeFrom is skipped when they are equal.
            if (connectedAtt.AsString() != state.ToString())
            {
                connectedAtt.ChangeFrom(this, state);
            }
        }

        protected void ChangeState(string attName, Object state)
        {
            // The attribute is looked up by mnemonic; a name that is not found is skipped without
            // error.
            IAttribute att = (IAttribute)ATV212ParamMng.GetElementByMnemo(attName);
            if (att != null && att.AsString() != state.ToString())
            {
                att.ChangeFrom(this, state);
            }
        }
        
        private const string _FunctionNameDisplayComplexDialogBox = "DisplayComplexDialogBox";
        private const string _ErrorMsgCanNotGetAFunctionsManagerBrick = "{0}-{1} : can not get a functions manager brick";
        
        private const string _TransferInterruptionDangerScreenGuiId = "TransferInterruptionDangerScreen";
        /// <summary>
        /// Shows the transfer interruption screen through the first registered functions manager,
        /// passing userData on. It returns the first item of that call's result as an int, or 0
        /// when no functions manager exists.
        /// </summary>
        public int DisplayModalDialogBox(string panelId, params object[] userData)
        {
            int result = 0;

            IList<FunctionsManagerBrick> functionsManagerList = kernel.ElementsProvider.GetElements<FunctionsManagerBrick>();
            
            if ( functionsManagerList.Count > 0)
            {
                result = (int)functionsManagerList[0].DisplayComplexDialogBox(_TransferInterruptionDangerScreenGuiId, userData)[0];
            }

            return result;
        }

        protected void NotifyProgress(string title, uint total, uint current)
        {
            // A current at or past total gives 100, which also keeps a total of 0 out of the
            // division; e.g. total 8 and current 3 give 300 / 8 = 37 by integer division.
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

            onProgressElement.Attributes[TITLE_ATTRIBUTE_NAME].Value = title;
            onProgressElement.Attributes[PERCENT_ATTRIBUTE_NAME].Value = percent.ToString(System.Globalization.CultureInfo.InvariantCulture);
            progressBarValueAttribute.ChangeFrom(this, percent.ToString());

            // Unlike TransfertTool.NotifyProgress, this sends the event even when the title is
            // empty.
            kernel.ServicesManager.NotifyEvent("OnProgress", progressDocument.InnerXml);
        }
        protected object[] ProtectionUnlock(IDeviceBrick device, int currentAction)
        {
            // Defaults to a single true, which is the result when neither the device nor any
            // sub-device offers the unlock service.
            object[] ret = new object[1]{true};
            if (device.SynchronousServiceExists("ATV212ProtectionUnlock"))
	        {
		        ret = (object[])device.ExecuteSynchronousDeviceService("ATV212ProtectionUnlock", currentAction);
	        }

	        foreach (IDeviceBrick subDevice in device.SubDevices.Values)
	        {
		        object[] subRet = ProtectionUnlock(subDevice, currentAction);
		        // A null, empty or false result from a sub-device replaces the current one, so a
		        // failure outranks a success; with several failures, the last one visited is
		        // returned.
		        if ((subRet == null) || (subRet.Length == 0) || !(bool)subRet[0])
			        ret = subRet;
	        }	        
	        return ret;
        }

        protected void ProtectionRelock(IDeviceBrick device)
        {
            // Relocks the device before its sub-devices and recurses through the whole tree
            // without checking any result.
            if ( device.SynchronousServiceExists("ATV212ProtectionRelock"))
	        {
		        device.ExecuteSynchronousDeviceService("ATV212ProtectionRelock", null);
	        }

	        foreach (IDeviceBrick subDevice in device.SubDevices.Values)
	        {
		        ProtectionRelock(subDevice);
	        }
        } 
    }
}
