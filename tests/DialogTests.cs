/*
 * Each test opens a dialog through a service or the function manager brick. It passes Answer the
 * button text to click, or null to close the window, plus an optional check that runs while the
 * dialog is up. Answer hooks the brick's static DialogShown event, rethrows on the test thread any
 * failure raised inside the dialog, and requires exactly one dialog per call. Expected texts come
 * from the services assembly's resources.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using ATV212DriveV1Services.Command;
using ATV212DriveV1Services.Common;
using ATV212Example;
using DD.FM.Architecture;
using GUIDeviceLibrary.SafetyPopup;
using Xunit;

namespace ATV212DriveV1Services.Tests
{
    // The safety dialogs, opened through the function manager and answered by clicking as a user does.
    public class DialogTests
    {
        /// <summary>
        /// Built on the assembly that holds ResetSafetyWarning, so the expected strings are read
        /// from the same resources the dialogs load.
        /// </summary>
        private static readonly ResourceManager Texts = new ResourceManager("ATV212DriveV1Services.Properties.Resources", typeof(ResetSafetyWarning).Assembly);

        [Fact]
        public void ResetClickedPulsesBit13()
        {
            Host host = Connected();
            string[] texts = null;
            Assert.Equal(true, Answer(() => host.Run("ResetCommandService"), "RESET", f =>
            {
                ResetSafetyWarning d = (ResetSafetyWarning)f;
                texts = new[] { d.StatementOfHazard, d.StatementOfAvoidance, d.StatementOfConsequence };
            })[0]);
            // Starting from 0xC400, a confirmed reset ends at 0xC000: bit 13 is not left set and
            // bit 10 is cleared.
            Assert.Equal(0xC000, host["FA00"]);
            Assert.Equal(new[] { "Message_WarningDialogHeader", "Message_WarningDialogBody", "Message_DangerDialogFailure" }.Select(Texts.GetString), texts);
            Assert.All(texts, t => Assert.NotEmpty(t));
        }

        [Fact]
        public void ResetDialogClosedWritesNothing()
        {
            Host host = Connected();
            // Closing the window without a button counts as a refusal: the reset returns false and
            // writes nothing, and the inactive-safety dialog answers 0.
            Assert.Equal(false, Answer(() => host.Run("ResetCommandService"), null)[0]);
            Assert.Equal(0xC400, host["FA00"]);
            Assert.Equal(0, Answer(() => Brick(host).DisplayComplexDialogBox("InactiveSafetyWarning"), null)[0]);
        }

        [Fact]
        public void LocalStopContinueRunsNothing()
        {
            Host host = Connected();
            host["FA00"] = 0xC000;
            host["FA01"] = 123;
            host.Attribute("MDL#Environment|CFG#States|CFG#DeviceStates|PRM#LocalStop|ATB#value").ChangeFromString(host, "True");
            string[] labels = null;
            // Continue on the local-stop warning still runs nothing: FA00 stays 0xC000 and FA01
            // stays 123.
            Assert.Equal(false, Answer(() => host.Run("RunCommandService"), "Continue",
                f => labels = All((LocalStopWarning)f).OfType<Label>().Select(l => l.Text).ToArray())[0]);
            Assert.Equal(0xC000, host["FA00"]);
            Assert.Equal(123, host["FA01"]);
            // Sorting by length puts the short ATTENTION title first; the warning must hold
            // exactly these two labels.
            Assert.Collection(labels.OrderBy(t => t.Length), t => Assert.Equal("ATTENTION", t), t => Assert.Contains("local stop", t));
        }

        [Fact]
        public void InactiveSafetyWarningYesAnswers1()
        {
            Assert.Equal(1, Answer(() => Brick(new Host()).DisplayComplexDialogBox("InactiveSafetyWarning"), "Yes", ReadsTextsAgain)[0]);
        }

        [Fact]
        public void TransferInterruptionOkAnswers1()
        {
            Assert.Equal(1, Answer(() => Brick(new Host()).DisplayComplexDialogBox("TransferInterruptionDangerScreen"), "OK",
                f => ReadsTextsAgain((InactiveSafetyWarningOkonly)f))[0]);
        }

        private static void ReadsTextsAgain(Form f)
        {
            GenericSafetyDialogBox d = (GenericSafetyDialogBox)f;
            // The hazard text is overwritten first, so the assertion proves that ChangeUICulture
            // reloads it from the resources.
            d.StatementOfHazard = "x";
            d.ChangeUICulture(CultureInfo.InvariantCulture);
            Assert.Equal(Texts.GetString("Message_DangerDialogHeader"), d.StatementOfHazard);
        }

        private static Host Connected()
        {
            Host host = CommandTests.Connected();
            // Bit 10 is set, so a reset or stop that clears it shows in FA00.
            host["FA00"] = 0xC400;
            return host;
        }

        private static FunctionsManagerBrick Brick(Host host) =>
            host.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(Host.FUNCTIONS_BRICK_PATH);

        /// <summary>
        /// Lists every nested control depth first, each one ahead of its own children; c itself is
        /// left out.
        /// </summary>
        private static Control[] All(Control c) => c.Controls.Cast<Control>().SelectMany(x => All(x).Prepend(x)).ToArray();

        // Opens a dialog; once it is shown, inspects it and clicks the button of that text (closes it if null).
        internal static object[] Answer(Func<object[]> open, string buttonText, Action<Form> inspect = null)
        {
            Exception error = null;
            int shown = 0;
            EventHandler onShown = (s, e) =>
            {
                Form form = (Form)s;
                shown++;
                // BeginInvoke defers the check and the click until the Shown handler returns, so
                // they run from the dialog's own message loop while the dialog is modal.
                form.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        inspect?.Invoke(form);
                        if (buttonText == null) form.Close();
                        else All(form).OfType<Button>().Single(b => b.Visible && b.Text == buttonText).PerformClick();
                    }
                    catch (Exception x)
                    {
                        // The failure is kept and the form closed so that open() can return; the
                        // failure is rethrown on the test thread below.
                        error = x;
                        form.Close();
                    }
                }));
            };
            FunctionsManagerBrick.DialogShown += onShown;
            try
            {
                object[] result = open();
                if (error != null) throw error;
                Assert.Equal(1, shown);
                return result;
            }
            finally
            {
                // The event is static, so the handler must be removed or it would answer the
                // dialogs of later tests.
                FunctionsManagerBrick.DialogShown -= onShown;
            }
        }
    }
}
