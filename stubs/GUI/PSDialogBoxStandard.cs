/*
 * Stand-in for the host framework's dialog library: the standard dialog window whose subclasses
 * add their own controls above a row of buttons chosen by the dialog style.
 */
using System.Drawing;
using System.Windows.Forms;
using GUILibraryInterfaces.Common.PropertyModel;

namespace GUILibraryInterfaces.DialogBox
{
    #region Enumerations
    /// <summary>
    /// Buttons of a standard dialog: OK, Yes and No, or a single Continue (answering OK).
    /// </summary>
    public enum DialogBoxStyle
    {
        OK,
        YesNo,
        Continue
    }
    #endregion

    public class PSDialogBoxStandard : Form
    {
        #region Member variables
        private readonly FlowLayoutPanel buttonPanel;

        private DialogBoxStyle dialogBoxStyle;
        #endregion

        #region Constructors
        public PSDialogBoxStandard()
        {
            this.buttonPanel = new FlowLayoutPanel();
            this.buttonPanel.Dock = DockStyle.Bottom;
            this.buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            this.buttonPanel.Height = 40;
            this.buttonPanel.Padding = new Padding(6);
            this.Controls.Add(this.buttonPanel);

            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.DialogBoxStyle = DialogBoxStyle.OK;
        }
        #endregion

        #region Properties
        public PropertyModel PSBackColor { get; } = new PropertyModel();

        public PropertyModel PSVisible { get; } = new PropertyModel();

        public PropertyModel PSWidgetIdentifer { get; } = new PropertyModel();

        public DialogBoxStyle DialogBoxStyle
        {
            get { return this.dialogBoxStyle; }
            set
            {
                this.dialogBoxStyle = value;
                this.buttonPanel.Controls.Clear();
                this.AcceptButton = null;
                this.CancelButton = null;
                switch (value)
                {
                    case DialogBoxStyle.YesNo:
                        // Right to left: No stands rightmost.
                        this.CancelButton = this.AddButton("No", DialogResult.No);
                        this.AcceptButton = this.AddButton("Yes", DialogResult.Yes);
                        break;
                    case DialogBoxStyle.Continue:
                        this.AcceptButton = this.AddButton("Continue", DialogResult.OK);
                        break;
                    default:
                        this.AcceptButton = this.AddButton("OK", DialogResult.OK);
                        break;
                }
            }
        }
        #endregion

        #region Private methods
        private Button AddButton(string text, DialogResult result)
        {
            Button button = new Button();
            button.Text = text;
            button.Name = "button" + text;
            button.DialogResult = result;
            button.Size = new Size(80, 26);
            this.buttonPanel.Controls.Add(button);
            return button;
        }
        #endregion
    }
}
