/*
 * Reads the drive's parameters into the device model. DoExecute sets the status-bar labels and
 * connects if no communication service exists. It unlocks the drive's protection for either a
 * Connect or an Upload action and uploads every model's ModbusSL_UploadDevice group through
 * transfertTool. It then relocks and disconnects in a finally block. Last, it clears the labels
 * and progress bar and returns whether every group upload succeeded.
 */
using System;
using System.Collections.Generic;
using ARCH = ArchitectureLayer.Architecture;
using DD.SysDev.Architecture;
using ATV212CommunicationService;
using ATV212ParameterManager;
using ArchitectureLayer.Services;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Model;
using ARCH21=ArchitectureLayer.Architecture.Attributes;


namespace ATV212DriveV1Services.Upload
{
    /// <summary>
    /// Uploads the device parameters from the drive
    /// </summary>
    
	[ARCH.Attributes.DefaultService(true)]
	public class UploadDrivev1 : Common.TransfertService
    {
        private const string BRICK_PATH = "ATV212#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string PROGRESS_TITLE = "Uploading parameters...";

        /// <summary>
        /// Created empty by the constructor.
        /// </summary>
        private List<string> exclusionParamList;

        /// <summary>
        /// Constructor for a service
        /// </summary>
        /// <param name="serviceOwner">The DeviceBrick that owns the service</param>
        public UploadDrivev1(IDeviceBrick serviceOwner)
            : base("UploadDevice", serviceOwner)
        {
            InitializeExclusionList();
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool complete = false;
            object[] result = new object[] { true };

            currentOperationLabelAttribute = (ParametersManager.Valorizations.Attributes.StringAttribute)systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#DTMStatusBar|PRM#CurrentOperation_Area|ATB#label.Text");
            warningLabelAttribute = (ParametersManager.Valorizations.Attributes.StringAttribute)systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#DTMStatusBar|PRM#WarningMessage_Area|ATB#label.Text");
            warningLabelAttribute.ChangeFromString(this, Properties.Resources.Upload_Warning);
            currentOperationLabelAttribute.ChangeFromString(this, Properties.Resources.UploadParameters);
            progressBarValueAttribute = (ParametersManager.Valorizations.Attributes.Int16Attribute)systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#DTMStatusBar|PRM#ProgressAction_Area|ATB#progressBar.Value");

            // Retrieve current UC path and connexion state
            ParametersManagerBrick brick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(BRICK_PATH);
            // Connection status attribute that is stepped through CONNECTING/CONNECTED around the
            // connect and DISCONNECTING/DISCONNECTED around the disconnect.
            ParametersManager.Valorizations.Attributes.IAttribute connexionState = brick.parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value");
            string ucPath = brick.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentUC").AsString();

            // A connection is opened here only when none exists, but the finally block disconnects
            // whenever a communication service is held at the end, including one that existed
            // before this run.
            if (communicationService == null)
            {
                ChangeState(connexionState, ConstantATV212.CONNECTING_STATE);
                transfertTool.GetCommunicationServiceInstance();
                ChangeState(connexionState, ConstantATV212.CONNECTED_STATE);
            }

            try
            {
                ConstantATV212.CurrentAction action = ConstantATV212.CurrentAction.Upload;
                // When the current UC path ends with ConnectToDevice or CreateProjectOnlineAction,
                // the unlock is requested as a Connect action; any other path unlocks for Upload.
                if (ucPath.EndsWith("ConnectToDevice") || ucPath.EndsWith("CreateProjectOnlineAction"))
                    action = ConstantATV212.CurrentAction.Connect;

                result = ProtectionUnlock(device, (int)action);

				// A null or empty unlock result skips both the upload and the relock; a result
				// whose first element is false is still relocked.
				if ((result != null) && (result.Length != 0))
				{
					if ((bool)result[0])
					{
						currentOperationLabelAttribute.ChangeFromString(this, Properties.Resources.UploadParameters);
						IList<IModel> models = device.ParametersManager.GetModels();
						// complete starts true here, so a device whose models have no upload group
						// reports success.
						complete = true;

						foreach (IModel model in models)
						{
							ParametersManager.Valorizations.Groups.IGroup uploadGroup = model.GetGroup("ModbusSL_UploadDevice");
                            if (uploadGroup != null)
                            {
                                // The &= operator runs LaunchUploadFromGroup for every group even
                                // after a failure; once one group fails, complete stays false for
                                // the rest of the loop.
                                complete &= transfertTool.LaunchUploadFromGroup(uploadGroup, PROGRESS_TITLE);
                                if (!complete)
								{
                                    DisplayModalDialogBox(PROGRESS_TITLE, new object[] { false });
								}
							}
						}
					}
					else
					{
						kernel.ServicesManager.NotifyError(ErrorLevel.USER_ERROR, Properties.Resources.ERROR_CANNOT_UNLOCK);
						currentOperationLabelAttribute.ChangeFromString(this, Properties.Resources.ERROR_CANNOT_UNLOCK);
					}

					ProtectionRelock(device);
                } 
                else
                {
					kernel.ServicesManager.NotifyError(ErrorLevel.USER_ERROR, Properties.Resources.ERROR_CANNOT_UNLOCK);
					currentOperationLabelAttribute.ChangeFromString(this, Properties.Resources.ERROR_CANNOT_UNLOCK);
                }
            }
            finally
            {
				// Runs even when the unlock or upload throws, so the connection status ends as
				// DISCONNECTED whenever a service is held.
				if (communicationService != null)
				{
                    ChangeState(connexionState, ConstantATV212.DISCONNECTING_STATE);
					transfertTool.Disconnect();
                    ChangeState(connexionState, ConstantATV212.DISCONNECTED_STATE);
				}
            }

			// The labels are cleared and the progress value is written as the string "0" once the
			// connection has been closed.
			currentOperationLabelAttribute.ChangeFromString(this, string.Empty);
			progressBarValueAttribute.ChangeFromString(this, "0");
			warningLabelAttribute.ChangeFromString(this, string.Empty);

            // complete is false when the unlock failed, since it is only set true after a
            // successful unlock.
            return new object[] { complete };
        }


        private void InitializeExclusionList()
        {
			// The null check keeps any list that already exists; called from the constructor, it
			// leaves the list empty.
			if (exclusionParamList == null)
			{
				exclusionParamList = new List<string>();
			}
        }
    }
}
