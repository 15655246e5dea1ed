/*
 * Stand-in for the host framework's dialog library: the body of a safety popup, a coloured header
 * with the message, the hazard, avoidance and consequence statements, and the popup's buttons.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DD.FM.Architecture.SafetyParams;
using GUILibraryInterfaces.Common.PropertyModel;

namespace GUIDeviceLibrary.SafetyPopup
{
    /// <summary>
    /// Body of a safety popup. Its buttons close the form that holds it with OK, Yes or No.
    /// </summary>
    public class SafetyPopupControl : UserControl
    {
        #region Constants
        private const int MARGIN = 12;
        private const int GAP = 8;
        private const int HEADER_HEIGHT = 34;
        private static readonly Size BUTTON_SIZE = new Size(80, 26);
        #endregion

        #region Member variables
        public Button buttonOk;

        public Button buttonYes;

        public Button buttonNo;

        private readonly Label labelMessage;
        private readonly Label labelHazard;
        private readonly Label labelAvoidance;
        private readonly Label labelConsequence;

        private eSafetyType safetyType;
        private ePopupButtonType popupButtonType;
        #endregion

        #region Constructors
        public SafetyPopupControl()
        {
            this.SuspendLayout();
            this.labelMessage = new Label();
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Font = new Font(this.Font.FontFamily, 11F, FontStyle.Bold);
            this.labelMessage.TextAlign = ContentAlignment.MiddleLeft;
            this.labelMessage.Padding = new Padding(MARGIN - 3, 0, 0, 0);
            this.labelHazard = this.AddStatementLabel("labelHazard", FontStyle.Bold);
            this.labelAvoidance = this.AddStatementLabel("labelAvoidance", FontStyle.Regular);
            this.labelConsequence = this.AddStatementLabel("labelConsequence", FontStyle.Italic);
            this.Controls.Add(this.labelMessage);

            this.buttonOk = this.AddButton("buttonOk", "OK", DialogResult.OK);
            this.buttonYes = this.AddButton("buttonYes", "Yes", DialogResult.Yes);
            this.buttonNo = this.AddButton("buttonNo", "No", DialogResult.No);

            this.BorderStyle = BorderStyle.FixedSingle;
            this.BackColor = SystemColors.Window;
            this.Size = new Size(409, 234);
            this.SafetyType = eSafetyType.Warning;
            this.PopupButtonType = ePopupButtonType.OK;
            this.ResumeLayout(true);
        }
        #endregion

        #region Properties
        public PropertyModel PSBackColor { get; } = new PropertyModel();

        public PropertyModel PSVisible { get; } = new PropertyModel();

        public PropertyModel PSWidgetIdentifer { get; } = new PropertyModel();

        public eSafetyType SafetyType
        {
            get { return this.safetyType; }
            set
            {
                this.safetyType = value;
                switch (value)
                {
                    case eSafetyType.Danger:
                        this.labelMessage.BackColor = Color.FromArgb(200, 16, 46);
                        this.labelMessage.ForeColor = Color.White;
                        break;
                    case eSafetyType.Caution:
                        this.labelMessage.BackColor = Color.FromArgb(255, 210, 0);
                        this.labelMessage.ForeColor = Color.Black;
                        break;
                    default:
                        this.labelMessage.BackColor = Color.FromArgb(255, 130, 0);
                        this.labelMessage.ForeColor = Color.Black;
                        break;
                }
            }
        }

        public ePopupButtonType PopupButtonType
        {
            get { return this.popupButtonType; }
            set
            {
                this.popupButtonType = value;
                this.buttonOk.Visible = value == ePopupButtonType.OK;
                this.buttonYes.Visible = value == ePopupButtonType.YESNO;
                this.buttonNo.Visible = value == ePopupButtonType.YESNO;
            }
        }

        public string Message
        {
            get { return this.labelMessage.Text; }
            set { this.labelMessage.Text = value; }
        }

        public string StatementOfHazard
        {
            get { return this.labelHazard.Text; }
            set { this.SetStatement(this.labelHazard, value); }
        }

        public string StatementOfAvoidance
        {
            get { return this.labelAvoidance.Text; }
            set { this.SetStatement(this.labelAvoidance, value); }
        }

        public string StatementOfConsequence
        {
            get { return this.labelConsequence.Text; }
            set { this.SetStatement(this.labelConsequence, value); }
        }
        #endregion

        #region Overriden Member Implementation
        public override Size GetPreferredSize(Size proposedSize)
        {
            int width = proposedSize.Width > 0 ? proposedSize.Width : this.Width;
            int borders = this.Height - this.ClientSize.Height;
            return new Size(width, this.StatementsBottom(width) + GAP + BUTTON_SIZE.Height + MARGIN + borders);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int width = this.ClientSize.Width;
            this.labelMessage.SetBounds(0, 0, width, HEADER_HEIGHT);
            int top = HEADER_HEIGHT + MARGIN;
            foreach (Label statement in new Label[] { this.labelHazard, this.labelAvoidance, this.labelConsequence })
            {
                int height = this.StatementHeight(statement, width);
                statement.SetBounds(MARGIN, top, width - 2 * MARGIN, height);
                top += height == 0 ? 0 : height + GAP;
            }

            int right = width - MARGIN;
            int buttonTop = this.ClientSize.Height - MARGIN - BUTTON_SIZE.Height;
            foreach (Button button in new Button[] { this.buttonOk, this.buttonNo, this.buttonYes })
            {
                if (button.Visible)
                {
                    right -= BUTTON_SIZE.Width;
                    button.SetBounds(right, buttonTop, BUTTON_SIZE.Width, BUTTON_SIZE.Height);
                    right -= GAP;
                }
            }
        }
        #endregion

        #region Private methods
        private Label AddStatementLabel(string name, FontStyle style)
        {
            Label label = new Label();
            label.Name = name;
            label.AutoSize = false;
            label.Font = new Font(this.Font, style);
            this.Controls.Add(label);
            return label;
        }

        private Button AddButton(string name, string text, DialogResult result)
        {
            Button button = new Button();
            button.Name = name;
            button.Text = text;
            button.DialogResult = result;
            button.Size = BUTTON_SIZE;
            button.BackColor = SystemColors.Control;
            this.Controls.Add(button);
            return button;
        }

        private void SetStatement(Label label, string text)
        {
            label.Text = text;
            this.PerformLayout();
        }

        private int StatementHeight(Label statement, int width)
        {
            if (string.IsNullOrEmpty(statement.Text))
            {
                return 0;
            }
            Size proposed = new Size(Math.Max(1, width - 2 * MARGIN), int.MaxValue);
            return TextRenderer.MeasureText(statement.Text, statement.Font, proposed, TextFormatFlags.WordBreak).Height + 2;
        }

        private int StatementsBottom(int width)
        {
            int bottom = HEADER_HEIGHT + MARGIN;
            foreach (Label statement in new Label[] { this.labelHazard, this.labelAvoidance, this.labelConsequence })
            {
                int height = this.StatementHeight(statement, width);
                bottom += height == 0 ? 0 : height + GAP;
            }
            return bottom;
        }
        #endregion
    }
}
