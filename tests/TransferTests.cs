/*
 * Drives the example host through its transfer commands (upload, download, single-parameter reads
 * and writes), parameter checking and table printing, then asserts on both sides of the transfer.
 * The host indexer is the drive side: tests set it before an upload and read it after a download.
 * Get and SetValue reach the other side, the RAM configuration, through one attribute path.
 * Several tests re-run BeforeConnectedMode after changing F701 and before the next transfer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ATV212DriveV1Services.Common;
using ATV212Example;
using DD.FM.Architecture;
using Xunit;

namespace ATV212DriveV1Services.Tests
{
    /// <summary>
    /// Parameter transfers, check and print, run through the host as the example joins it.
    /// </summary>
    public class TransferTests
    {
        /// <summary>
        /// Attribute path into the RAM configuration; the first placeholder takes the parameter
        /// mnemonic and the second the attribute name.
        /// </summary>
        private const string RAM = "MDL#DeviceParameters|CFG#RAM|PRM#{0}|ATB#{1}";

        /// <summary>
        /// Reads an attribute of a RAM parameter as text, so the assertions compare strings such as
        /// "600".
        /// </summary>
        private static string Get(Host host, string parameter, string attribute = "Value")
        {
            return host.Attribute(string.Format(RAM, parameter, attribute)).AsString();
        }

        /// <summary>
        /// Writes the Value attribute of a RAM parameter through the shared CommandTests helper, as
        /// a user edit would.
        /// </summary>
        private static void SetValue(Host host, string parameter, string value)
        {
            CommandTests.Set(host, string.Format(RAM, parameter, "Value"), value);
        }

        [Fact]
        public void UploadDeviceWithF701ZeroThenOne()
        {
            Host host = CommandTests.Online();
            host["F311"] = 1;
            host["UL"] = 600;
            host["tHr"] = 80;
            // The raw 600 read for UL is expected back as 600, with a DisplayValue of 60. With
            // F701 at 0, tHr keeps its raw 80 in percent.
            Assert.Equal(true, host.Run("UploadDevice")[0]);
            Assert.Equal("1", Get(host, "F311"));
            Assert.Equal("600", Get(host, "UL"));
            Assert.Equal("60", Get(host, "UL", "DisplayValue"));
            Assert.Equal("80", Get(host, "tHr"));
            Assert.Equal("%", Get(host, "tHr", "UnitId"));
            Assert.Equal("110", Get(host, "F185", "MaxValue"));
            // The last OnProgress event must report completion, and the connection is expected to
            // be OFFLINE once the upload ends.
            Assert.Contains("percent=\"100\"", host.Kernel.ServicesManager.LastEvent("OnProgress"));
            Assert.Equal("OFFLINE", host.Attribute(CommandTests.CONNEXION_STATUS).AsString());

            Assert.Equal(true, host.Run("BeforeConnectedMode")[0]);
            host["F701"] = 1;
            host["FB58"] = 30;
            // With F701 at 1 and FB58 at 30, the same raw 80 for tHr is expected as 240 in
            // amperes, with two decimals.
            Assert.Equal(true, host.Run("UploadDevice")[0]);
            Assert.Equal("240", Get(host, "tHr"));
            Assert.Equal("A", Get(host, "tHr", "UnitId"));
            Assert.Equal("2", Get(host, "tHr", "DecimalNb"));
        }

        [Fact]
        public void FailedReadMarksTheValueReadOnlyAndWarns()
        {
            Host host = CommandTests.Online();
            // Drops the connection under the host so that the next drive read fails.
            host.Device.ProtocolsManager.Disconnect(host.Attribute(CommandTests.CONNEXION_ID).AsString(), 0);
            string shown = null;
            // Records which form was shown and closes it, so a modal dialog cannot block the test.
            EventHandler answer = (sender, e) => { shown = ((Form)sender).GetType().Name; ((Form)sender).Close(); };
            FunctionsManagerBrick.DialogShown += answer;
            try
            {
                Assert.Equal(false, host.Run("UploadDevice")[0]);
            }
            finally
            {
                // DialogShown is static, so the handler is removed even if the assertion throws,
                // keeping it out of other tests.
                FunctionsManagerBrick.DialogShown -= answer;
            }
            Assert.Equal("InactiveSafetyWarningOkonly", shown);
            // After the failed read, UL's Value is expected to be flagged ReadOnly.
            Assert.True(host.Parameters.GetParameter("UL").GetAttribute("Value").GetProperty("ReadOnly").AsBoolean());
        }

        [Fact]
        public void UploadDeviceWhileOfflineConnectsReadsAndDisconnects()
        {
            Host host = new Host();
            host["UL"] = 600;
            List<string> steps = new List<string>();
            // Records every connection status change so the whole connect, read and disconnect
            // sequence can be checked in order.
            host.Attribute(CommandTests.CONNEXION_STATUS).ValueChanged += (sender, attribute) => steps.Add(attribute.AsString());
            Assert.Equal(true, host.Run("UploadDevice")[0]);
            Assert.Equal("600", Get(host, "UL"));
            Assert.Equal(new[] { "CONNECTING", "ONLINE", "DISCONNECTING", "OFFLINE" }, steps);
            // A direct read on the connection afterwards is expected to return null.
            Assert.Null(host.Device.ProtocolsManager.ExecuteCommunicationService("Read", new object[] { "Connection1", (ushort)0x0012 }));
        }

        [Fact]
        public void UploadDeviceWarnsWhenTheDriveDoesNotAnswer()
        {
            Host host = new Host(7);
            // DialogTests.Answer presses OK on the dialog that appears and checks that it is the
            // inactive-safety warning; the upload itself returns false.
            Assert.Equal(false, DialogTests.Answer(() => host.Run("UploadDevice"), "OK", f => Assert.IsType<InactiveSafetyWarningOkonly>(f))[0]);
        }

        [Fact]
        public void DownloadDeviceWritesTheGroupAndSubgroup()
        {
            Host host = CommandTests.Online();
            SetValue(host, "UL", "700");
            SetValue(host, "F802", "9");
            SetValue(host, "F701", "1");
            SetValue(host, "tHr", "160");
            SetValue(host, "FB58", "40");
            // Download writes the edited values. tHr 160 with FB58 40 is expected to reach the
            // drive as 40. F802 stays 0 on the drive even though 9 was set locally.
            Assert.Equal(true, host.Run("DownloadDevice")[0]);
            Assert.Equal(700, host["UL"]);
            Assert.Equal(1, host["F701"]);
            Assert.Equal(40, host["tHr"]);
            Assert.Equal(0, host["F802"]);

            Assert.Equal(true, host.Run("BeforeConnectedMode")[0]);
            SetValue(host, "F701", "0");
            Assert.Equal(true, host.Run("DownloadDevice")[0]);
            // Once F701 is back at 0, the same tHr 160 is written unchanged.
            Assert.Equal(160, host["tHr"]);
        }

        [Fact]
        public void DownloadDeviceRefusesWhileRunningOrLocked()
        {
            Host host = CommandTests.Online();
            SetValue(host, "UL", "700");
            host["FD01"] = 0x0400;
            // FD01 at 0x0400, and then F700 at 1, each make the download fail. Two errors are
            // logged and UL is never written, so it stays 0.
            Assert.Equal(false, host.Run("DownloadDevice")[0]);
            host["FD01"] = 0;
            host["F700"] = 1;
            Assert.Equal(false, host.Run("DownloadDevice")[0]);
            Assert.Equal(2, host.Kernel.ServicesManager.Errors.Count);
            Assert.Equal(0, host["UL"]);
        }

        [Fact]
        public void UploadDriveParameters()
        {
            Host host = CommandTests.Online();
            host["UL"] = 650;
            Assert.Equal(true, host.Run("UploadDriveParameters", "UL")[0]);
            Assert.Equal("650", Get(host, "UL"));
            // FA00 is expected to fail as a single upload.
            Assert.Equal(false, host.Run("UploadDriveParameters", "FA00")[0]);

            host["F701"] = 1;
            host["F185"] = 50;
            // Uploading F701 also refreshes F185: a raw 50 is expected as 100 in amperes.
            Assert.Equal(true, host.Run("UploadDriveParameters", "F701")[0]);
            Assert.Equal("1", Get(host, "F701"));
            Assert.Equal("A", Get(host, "F185", "UnitId"));
            Assert.Equal("100", Get(host, "F185"));
        }

        [Fact]
        public void DownloadAndWriteSingleParameters()
        {
            Host host = CommandTests.Online();
            SetValue(host, "tHr", "120");
            host["tyP"] = 3;
            // tHr 120 reaches the drive as 60. The drive's tyP is expected to be copied into the
            // COP configuration by the same download.
            Assert.Equal(true, host.Run("DownloadDriveParameters", "tHr")[0]);
            Assert.Equal(60, host["tHr"]);
            Assert.Equal("3", host.Attribute("MDL#DeviceParameters|CFG#COP|PRM#tyP|ATB#Value").AsString());
            Assert.Equal(false, host.Run("DownloadDriveParameters", "FA01")[0]);

            SetValue(host, "F701", "1");
            SetValue(host, "F251", "60");
            Assert.Equal(true, host.Run("WriteSynchronizedParameter", "F251")[0]);
            // F251 60 is written as 30 here, and as 20 once FB58 is 30. Likewise tHr 120 becomes
            // 40.
            Assert.Equal(30, host["F251"]);

            SetValue(host, "FB58", "30");
            Assert.Equal(true, host.Run("DownloadDriveParameters", "tHr")[0]);
            Assert.Equal(40, host["tHr"]);
            Assert.Equal(true, host.Run("WriteSynchronizedParameter", "F251")[0]);
            Assert.Equal(20, host["F251"]);

            SetValue(host, "FB58", "0");
            // With FB58 at 0, both single writes fail and the drive keeps its previous 40 and 20.
            Assert.Equal(false, host.Run("DownloadDriveParameters", "tHr")[0]);
            Assert.Equal(false, host.Run("WriteSynchronizedParameter", "F251")[0]);
            Assert.Equal(40, host["tHr"]);
            Assert.Equal(20, host["F251"]);
        }

        [Fact]
        public void ReadSynchronizedAndRefreshConfiguration()
        {
            Host host = CommandTests.Online();
            host["F311"] = 2;
            Assert.Equal(true, host.Run("ReadSynchronizedParameter", "F311")[0]);
            Assert.Equal("2", Get(host, "F311"));

            host["F700"] = 1;
            // RefreshConfigurationDevice is expected to pull the drive's F700 into RAM.
            Assert.Equal(true, host.Run("RefreshConfigurationDevice")[0]);
            Assert.Equal("1", Get(host, "F700"));
        }

        [Fact]
        public void CheckParameters()
        {
            Host host = CommandTests.Online();
            host["F802"] = 1;
            Assert.Equal(true, host.Run("UploadDevice")[0]);
            // CheckParameters returns ERROR_NONE on success, or the mnemonic of the first failing
            // parameter, and mirrors the outcome in FE12 as "YES" or "NO".
            Assert.Equal(ConstantCommon.ERROR_NONE, host.Run("CheckParameters")[0]);
            Assert.Equal("YES", Get(host, "FE12"));

            host["UL"] = 1;
            Assert.Equal("UL", host.Run("CheckParameters")[0]);
            Assert.Equal("NO", Get(host, "FE12"));
            // After the failed check, UL in RAM is expected to read "0".
            Assert.Equal("0", Get(host, "UL"));

            host["F701"] = 1;
            host["FB58"] = 30;
            host["tHr"] = 30;
            Assert.Equal(true, host.Run("UploadDevice")[0]);
            Assert.Equal(ConstantCommon.ERROR_NONE, host.Run("CheckParameters")[0]);
            host["tHr"] = 31;
            // In amperes mode with FB58 at 30, tHr 30 passes the check while 31 is reported.
            Assert.Equal("tHr", host.Run("CheckParameters")[0]);
        }

        [Fact]
        public void PrintTables()
        {
            Host host = new Host();
            string parameters = (string)host.Run("GetParameterTableToPrint", "MDL#DeviceParameters|GRP#ParametersListDataSources")[0];
            // Each parameter row carries mnemonic, description, value, min, max and a boolean
            // column.
            Assert.Contains("<Row><Cell Column=\"FdtElementMnemo\">UL</Cell><Cell Column=\"FdtElementDesc\">Upper limit frequency</Cell><Cell Column=\"FdtElementValue\">500</Cell><Cell Column=\"FdtElementMin\">50</Cell><Cell Column=\"FdtElementMax\">2000</Cell><Cell Column=\"FdtElementChocking\">False</Cell></Row>", parameters);

            string faults = (string)host.Run("GetParameterTableToPrint", "MDL#DeviceParameters|GRP#FaultDataSources")[0];
            Assert.Contains("<Row><Cell Column=\"FdtElementMnemo\">FE10</Cell><Cell Column=\"FdtElementDesc\">Past trip 1</Cell><Cell Column=\"FdtElementValue\">0</Cell></Row>", faults);
            // Fault rows have only three cells, and OL1 prints an empty value.
            Assert.Contains("<Row><Cell Column=\"FdtElementMnemo\">OL1</Cell><Cell Column=\"FdtElementDesc\">Motor overload</Cell><Cell Column=\"FdtElementValue\"></Cell></Row>", faults);
        }

        [Fact]
        public void TransfertToolLockSaveAndFactorySetting()
        {
            Host host = CommandTests.Online();
            TransfertTool tool = new TransfertTool(host.Device);
            // GetCommunicationServiceInstance must succeed before the tool can read or write.
            Assert.True(tool.GetCommunicationServiceInstance());
            host["CMI"] = 0x0001;
            Assert.True(tool.Lock());
            // Lock is expected to add 0x0200 to CMI, SaveToEEPROM to add 0x0002, and Unlock to
            // clear 0x0200 while keeping the other bits.
            Assert.Equal(0x0201, host["CMI"]);
            Assert.True(tool.SaveToEEPROM());
            Assert.Equal(0x0203, host["CMI"]);
            Assert.True(tool.Unlock());
            Assert.Equal(0x0003, host["CMI"]);
            // The factory-setting code passed in is expected to land in tyP.
            Assert.True(tool.SendFactorySetting(3));
            Assert.Equal(3, host["tyP"]);
        }
    }
}
