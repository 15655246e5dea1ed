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

    /// <summary>
    /// A modal dialog window with the buttons of its style at the bottom.
    /// </summary>
    public class PSDialogBoxStandard : Form
    {
        #region Member variables
        /// <summary>
        /// Bottom row holding the buttons of the style.
        /// </summary>
        private readonly FlowLayoutPanel buttonPanel;

        /// <summary>
        /// Current style.
        /// </summary>
        private DialogBoxStyle dialogBoxStyle;
        #endregion

        #region Constructors
        /// <summary>
        /// Builds an empty dialog with an OK button.
        /// </summary>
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
        /// <summary>
        /// Back colour binding.
        /// </summary>
        public PropertyModel PSBackColor { get; } = new PropertyModel();

        /// <summary>
        /// Visibility binding.
        /// </summary>
        public PropertyModel PSVisible { get; } = new PropertyModel();

        /// <summary>
        /// Widget identifier binding.
        /// </summary>
        public PropertyModel PSWidgetIdentifer { get; } = new PropertyModel();

        /// <summary>
        /// The style; setting it replaces the buttons at the bottom.
        /// </summary>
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
        /// <summary>
        /// Adds a button that closes the dialog with that result.
        /// </summary>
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
