/*
 * Stand-in for the host framework's dialog library: the modal safety popup window, holding a
 * SafetyPopupControl, that the device's safety dialogs derive from.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DD.FM.Architecture.SafetyParams;
using GUILibraryInterfaces.Common.PropertyModel;

namespace GUIDeviceLibrary.SafetyPopup
{
    /// <summary>
    /// Modal safety popup: OK answers DialogResult.OK, Yes answers Yes, No answers No.
    /// </summary>
    public class GenericSafetyDialogBox : Form
    {
        #region Member variables
        protected SafetyPopupControl safetyPopupControl;
        #endregion

        #region Constructors
        public GenericSafetyDialogBox(eSafetyType type, string message, ePopupButtonType buttons)
        {
            this.safetyPopupControl = new SafetyPopupControl();
            this.safetyPopupControl.Name = "safetyPopupControl";
            this.safetyPopupControl.SafetyType = type;
            this.safetyPopupControl.Message = message;
            this.safetyPopupControl.PopupButtonType = buttons;
            this.safetyPopupControl.Dock = DockStyle.Fill;
            this.Controls.Add(this.safetyPopupControl);

            if (buttons == ePopupButtonType.YESNO)
            {
                this.AcceptButton = this.safetyPopupControl.buttonYes;
                this.CancelButton = this.safetyPopupControl.buttonNo;
            }
            else
            {
                this.AcceptButton = this.safetyPopupControl.buttonOk;
            }

            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(409, 234);
        }
        #endregion

        #region Properties
        public PropertyModel PSBackColor { get; } = new PropertyModel();

        public PropertyModel PSVisible { get; } = new PropertyModel();

        public PropertyModel PSWidgetIdentifer { get; } = new PropertyModel();

        public string Title
        {
            get { return this.Text; }
            set { this.Text = value; }
        }

        public string StatementOfHazard
        {
            get { return this.safetyPopupControl.StatementOfHazard; }
            set { this.safetyPopupControl.StatementOfHazard = value; }
        }

        public string StatementOfAvoidance
        {
            get { return this.safetyPopupControl.StatementOfAvoidance; }
            set { this.safetyPopupControl.StatementOfAvoidance = value; }
        }

        public string StatementOfConsequence
        {
            get { return this.safetyPopupControl.StatementOfConsequence; }
            set { this.safetyPopupControl.StatementOfConsequence = value; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Called by the host when the UI culture changes. The popup's own texts (its buttons) are
        /// fixed; a subclass reads its statements again.
        /// </summary>
        public virtual void ChangeUICulture(CultureInfo newCulture)
        {
        }
        #endregion

        #region Overriden Member Implementation
        protected override void OnLoad(System.EventArgs e)
        {
            int height = this.safetyPopupControl.GetPreferredSize(new Size(this.ClientSize.Width, 0)).Height;
            if (height > this.ClientSize.Height)
            {
                this.ClientSize = new Size(this.ClientSize.Width, height);
            }
            base.OnLoad(e);
        }
        #endregion
    }
}
