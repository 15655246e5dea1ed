/*
 * Refreshes the drive's synchronisation parameters by reading them from the device. DoExecute
 * shows the uploading label in the status bar. When no communication service instance exists it
 * obtains one, stepping the connection status from connecting to connected, and it asks an
 * existing service to recheck its connection. It then uploads the ModbusSL_ParametersSynchro group
 * of every model through transfertTool. Only a fully successful upload clears the label, resets
 * the progress bar and disconnects; the overall result is returned as a one-element array.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using ATV212DriveV1Services.Common;
using ATV212DriveV1Services.Properties;
using ATV212CommunicationService;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace ATV212DriveV1Services.Connect
{
    /// <summary>
    /// Service named RefreshConfigurationDevice; the transfer tool, the communication service and
    /// the status-bar fields it uses are inherited from TransfertService.
    /// </summary>
    class RefreshConfigurationDriveV1 : TransfertService
    {
        /// <summary>
        /// Brick path.
        /// </summary>
        private const string BRICK_PATH = "ATV212#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        
        /// <summary>
        /// List of parameters to be excluded.
        /// </summary>
        List<string> exclusionParamList;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">Owner of the service.</param>
        public RefreshConfigurationDriveV1(IDeviceBrick serviceOwner)
            : base("RefreshConfigurationDevice", serviceOwner)
        {
            // Leaves exclusionParamList as an empty list; no code in this class adds entries to
            // it.
            InitializeExclusionList();
        }

        /// <summary>
        /// Do execute this service.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <returns>Return.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Local Variables
            bool uploadResult = true;
            IGroup ModbusSyncGroup;

            // Setting the Operation title on MainWindow
            progressBarValueAttribute = (Int16Attribute)systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.Value");
            currentOperationLabelAttribute = (StringAttribute)systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#DTMStatusBar|PRM#CurrentOperation_Area|ATB#label.Text");

            currentOperationLabelAttribute.ChangeFromString(this, Resources.UPLOADING_PARAMETERS);

            // Getting the connection state attributes
            ParametersManagerBrick pmBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(BRICK_PATH);
            IAttribute connectedAttr = pmBrick.parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value");
            IAttribute communicationLossAttr = pmBrick.parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationStatus|PRM#CommunicationLost|ATB#value");

            // Communication Service Instance Initialisation
            if (communicationService == null)
            {
                // The status goes to connected right after the instance request, before
                // communicationService is checked.
                ChangeState(connectedAttr, ConstantATV212.CONNECTING_STATE);
                transfertTool.GetCommunicationServiceInstance();
                ChangeState(connectedAttr, ConstantATV212.CONNECTED_STATE);
            }

            // Rechecking the connection of the communication service
            if (communicationService != null)
            {
                // Runs only when an instance exists; when none was obtained, the uploads below are
                // still attempted through transfertTool.
                communicationService.RecheckConnection();
            }
            // ForAllParameters in the Model
            foreach (IModel model in device.ParametersManager.GetModels())
            {
                // Uploading the Sync Pramaters   
                ModbusSyncGroup = model.GetGroup("ModbusSL_ParametersSynchro");
                // Models without this group are skipped; if no model has it, uploadResult stays
                // true and the service reports success.
                if (ModbusSyncGroup != null)
                {
                    // &= does not short-circuit, so every model's group is uploaded even after one
                    // fails; for example, results true, false, true leave uploadResult false.
                    uploadResult &= transfertTool.LaunchUploadFromGroup(ModbusSyncGroup, Resources.UPLOADING_PARAMETERS);
                }
            }
            // if successful uploading of parameters
            if (uploadResult)
            {
                // Reached only on full success; a failed upload leaves the uploading label, the
                // progress value and the connection untouched.
                currentOperationLabelAttribute.ChangeFromString(this, String.Empty);
                // The progress bar is reset through its string form.
                progressBarValueAttribute.ChangeFromString(this, "0");
                if (communicationService != null)
                {
                    transfertTool.Disconnect();
                }
            }
            return new object[] { uploadResult };
        }

        /// <summary>
        /// Initialises exclusion list.
        /// </summary>
        private void InitializeExclusionList()
        {
            // The guard makes the call idempotent; an existing list is kept with its contents.
            if (exclusionParamList == null)
            {
                exclusionParamList = new List<string>();
            }
        }
    }
}
