/*
 * Warning dialog with Yes and No buttons. The base class receives the MESSAGE_DANGER resource and
 * the button type, and the hazard, avoidance and consequence texts come from the assembly
 * resources. The Okonly variant differs only in offering a single OK button.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DD.FM.Architecture;
using DD.FM.Architecture.SafetyParams;
using GUIDeviceLibrary.SafetyPopup;

namespace ATV212DriveV1Services.Common
{
    /// <summary>
    /// This class shows a dialogbox with a message provided by library resources
    /// </summary>
    public class InactiveSafetyWarning :
        GenericSafetyDialogBox
    {
        #region Constructor
        /// <summary>
        /// Construct Method
        /// </summary>
        public InactiveSafetyWarning()
            : base(eSafetyType.Warning, Properties.Resources.MESSAGE_DANGER, ePopupButtonType.YESNO)
        {
            this.Title = " ";

            this.StatementOfHazard = Properties.Resources.Message_DangerDialogHeader;
            this.StatementOfAvoidance = Properties.Resources.Message_DangerDialogBody;
            this.StatementOfConsequence = Properties.Resources.Message_DangerDialogFailure;

        }
        #endregion

        #region Overriden Member Implementation
        /// <summary>
        /// Sets the selected UICulture
        /// </summary>
        public override void ChangeUICulture(CultureInfo newCulture)
        {
            // Reassigns the three statements from the resource strings, so the texts are read
            // again after the UI culture changes; newCulture itself is not passed to the lookup.
            this.StatementOfHazard = Properties.Resources.Message_DangerDialogHeader;
            this.StatementOfAvoidance = Properties.Resources.Message_DangerDialogBody;
            this.StatementOfConsequence = Properties.Resources.Message_DangerDialogFailure;
        }
        #endregion

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // safetyPopupControl
            // 
            this.safetyPopupControl.PSBackColor.AttributeName = "";
            this.safetyPopupControl.PSBackColor.AttributeType = "";
            this.safetyPopupControl.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.SWITCH;
            this.safetyPopupControl.PSVisible.AttributeName = "";
            this.safetyPopupControl.PSVisible.AttributeType = "";
            this.safetyPopupControl.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.SWITCH;
            this.safetyPopupControl.PSWidgetIdentifer.AttributeName = "";
            this.safetyPopupControl.PSWidgetIdentifer.AttributeType = "";
            this.safetyPopupControl.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.SWITCH;
            this.safetyPopupControl.Size = new System.Drawing.Size(409, 234);
            // 
            // InactiveSafetyWarning
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "InactiveSafetyWarning";
            this.PSBackColor.AttributeName = "";
            this.PSBackColor.AttributeType = "";
            this.PSBackColor.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.SWITCH;
            this.PSVisible.AttributeName = "";
            this.PSVisible.AttributeType = "";
            this.PSVisible.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.SWITCH;
            this.PSWidgetIdentifer.AttributeName = "";
            this.PSWidgetIdentifer.AttributeType = "";
            this.PSWidgetIdentifer.Operation = GUILibraryInterfaces.Common.PropertyModel.OperationValue.SWITCH;
            this.ResumeLayout(false);

        }
    }
}
