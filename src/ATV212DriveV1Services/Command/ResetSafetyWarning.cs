/*
 * Shows a warning popup on the shared safety dialog base, with hazard, avoidance and consequence
 * texts from resources and its single OK button relabelled RESET; the texts are read again on a
 * culture change.
 */
using DD.FM.Architecture.SafetyParams;
using GUIDeviceLibrary.SafetyPopup;
using System.Drawing;
using System.Windows.Forms;
using ATV212DriveV1Services.Properties;

namespace ATV212DriveV1Services.Command
{
    public class ResetSafetyWarning : GenericSafetyDialogBox
    {
        public ResetSafetyWarning()
            : base(eSafetyType.Warning, Resources.MESSAGE_WARNING, ePopupButtonType.OK)
        {
            this.Title = " ";
            this.StatementOfHazard = Resources.Message_WarningDialogHeader;
            this.StatementOfAvoidance = Resources.Message_WarningDialogBody;
            this.StatementOfConsequence = Resources.Message_DangerDialogFailure;

            // A fixed string, so it stays the same in every language and is not set again on a
            // culture change.
            safetyPopupControl.buttonOk.Text = "RESET";
        }

        public override void ChangeUICulture(System.Globalization.CultureInfo newCulture)
        {
            this.StatementOfHazard = Resources.Message_WarningDialogHeader;
            this.StatementOfAvoidance = Resources.Message_WarningDialogBody;
            this.StatementOfConsequence = Resources.Message_DangerDialogFailure;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // safetyPopupControl
            // 
            this.safetyPopupControl.PSBackColor.AttributeName = "";
            this.safetyPopupControl.PSBackColor.AttributeType = "";
            this.safetyPopupControl.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.safetyPopupControl.PSVisible.AttributeName = "";
            this.safetyPopupControl.PSVisible.AttributeType = "";
            this.safetyPopupControl.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.safetyPopupControl.PSWidgetIdentifer.AttributeName = "";
            this.safetyPopupControl.PSWidgetIdentifer.AttributeType = "";
            this.safetyPopupControl.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.safetyPopupControl.Size = new System.Drawing.Size(409, 234);
            // 
            // ResetSafetyWarning
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "ResetSafetyWarning";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.None;
            this.ResumeLayout(false);
        }
    }
}
