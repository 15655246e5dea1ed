/*
 * Takes the drive out of its connected state and closes the link. DoExecute clears the status-bar
 * warning text and icon, marks the connection status as disconnecting and forces the motor-running
 * flag to false. It then closes the protocol connection whose id the connexionId attribute holds,
 * and clears that id. Next it sets the ProtectionRelock flag, runs the ATV212ProtectionRelock
 * service on the owner and every sub-device, marks the status disconnected and disables the
 * StoreConfService and RestoreConfService functions. Every attribute it touches lives in the
 * parameter-manager brick found by BRICK_PATH.
 */
using System;
using System.Windows;
using System.Windows.Forms;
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
using DD.SysDev.Device;
using ATV212ParameterManager;

namespace ATV212DriveV1Services.Connect
{
    public class AfterConnectedModeV1 : TransfertService
    {
        /// <summary>
        /// Element path of the parameter-manager brick that holds the environment state attributes;
        /// DoExecute and Disconnect each look the brick up again on every call.
        /// </summary>
        private const string BRICK_PATH = "ATV212#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        /// <summary>
        /// Timeout value handed to ProtocolsManager.Disconnect when the stored connection is
        /// closed.
        /// </summary>
        private const int TIME_OUT = 4000;

        protected DeviceBrick m_SystemDevice;

        public AfterConnectedModeV1(IDeviceBrick serviceOwner)
            : base("AfterConnectedMode", serviceOwner)
        {
            // Direct cast: an owner that is not a DeviceBrick throws InvalidCastException here, at
            // construction.
            m_SystemDevice = (DeviceBrick)serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            ParametersManagerBrick pmBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(BRICK_PATH);

            //Ecriture des états
            IAttribute connectedAtt = pmBrick.parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value");
            IAttribute motorAtt = pmBrick.parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#DeviceStates|PRM#MotorRunning|ATB#value");


            // Suppression de l'icone et du message d'état de communication ****************
            IAttribute messAtt = pmBrick.parameterManagerPort.GetAttribute("MDL#Environment|CFG#DTMStatusBar|PRM#WarningMessage_Area|ATB#label.Text");
            IAttribute iconAtt = pmBrick.parameterManagerPort.GetAttribute("MDL#Environment|CFG#DTMStatusBar|PRM#WarningMessage_Area|ATB#icon.Path");

            // The warning text and icon are cleared only as a pair; if either attribute is
            // missing, both are left as they are.
            if ((messAtt != null) && (iconAtt != null))
            {
                ChangeState(messAtt, "");
                ChangeState(iconAtt, @"Bitmaps\emptyIcon.png");
            }
            ChangeState(connectedAtt, ConstantATV212.DISCONNECTING_STATE);

            if (motorAtt != null)
            {
                // Written only when the flag is set, so a flag that is already false raises no
                // change.
                if (motorAtt.AsBoolean() == true)
                {
                    motorAtt.ChangeFrom(this, false);
                }
            }

            // Runs before relocking, so the ATV212ProtectionRelock services run with the protocol
            // link already closed.
            Disconnect();

            pmBrick.parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#MessageStates|PRM#ProtectionRelock|ATB#value").ChangeFrom(this, true);
            ProtectionRelock(m_SystemDevice);
            ChangeState(connectedAtt, ConstantATV212.DISCONNECTED_STATE);

            m_SystemDevice.FunctionManager.DisableFunctions("StoreConfService", "RestoreConfService");

            // Success is reported whatever Disconnect returned; an empty connection id or a failed
            // attribute write still ends in the disconnected state and a true result.
            return new object[1] { true };
        }

        /// <summary>
        /// Depth-first walk: each device runs its own ATV212ProtectionRelock service, when it has
        /// one, before its sub-devices are visited; devices without the service are only traversed.
        /// </summary>
        private void ProtectionRelock(IDeviceBrick device)
        {
            if (device.SynchronousServiceExists("ATV212ProtectionRelock"))
            {
                device.ExecuteSynchronousDeviceService("ATV212ProtectionRelock", null);
            }
            foreach (IDeviceBrick subDevice in device.SubDevices.Values)
            {
                ProtectionRelock(subDevice);
            }
        }

        /// <summary>
        /// Returns false when no connection id is stored, and then nothing is closed. Otherwise it
        /// closes that connection and returns whether clearing the id attribute succeeded, not
        /// whether the close itself worked.
        /// </summary>
        private bool Disconnect()
        {
            bool ret = false;
            string strId = string.Empty;
            ParametersManagerBrick PmBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(BRICK_PATH);
            IAttribute attribute = PmBrick.parameterManagerPort.GetAttribute("MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#DeviceConnexionId|PRM#connexionId|ATB#value");
            strId = attribute.AsString();
            if (!string.IsNullOrEmpty(strId))
            {
                systemDevice.ProtocolsManager.Disconnect(strId, TIME_OUT);
                // Clearing the id makes a second call a no-op, because the empty check above then
                // skips the close.
                ret = attribute.ChangeFromString(this, string.Empty);
            }

            return ret;
        }
    }
}
