/*
 * Stand-in for the host framework's function manager: opens the dialogs that the function module's
 * data names by id, modal, and answers what the user chose.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace DD.FM.Architecture
{
    /// <summary>
    /// Opens a dialog by its id. The ids and the dialog classes they name are read from an XML file
    /// <c>&lt;Dialogs&gt;&lt;Dialog Id="LocalStop" Class="Namespace.TypeName" /&gt;&lt;/Dialogs&gt;</c>;
    /// a class is found by its full name in the assemblies loaded in the application domain.
    /// </summary>
    public class FunctionsManagerBrick
    {
        #region Member variables
        private readonly Dictionary<string, string> dialogClasses = new Dictionary<string, string>();
        #endregion

        #region Events
        /// <summary>
        /// Raised when a dialog opened by any functions manager is shown (sender: the Form), so a
        /// program or a test can find the open window and answer it.
        /// </summary>
        public static event EventHandler DialogShown;
        #endregion

        #region Constructors
        public FunctionsManagerBrick(string dialogsXmlFile)
        {
            XmlDocument document = new XmlDocument();
            document.Load(dialogsXmlFile);
            foreach (XmlElement dialog in document.SelectNodes("/Dialogs/Dialog"))
            {
                this.dialogClasses[dialog.GetAttribute("Id")] = dialog.GetAttribute("Class");
            }
        }
        #endregion

        #region Public methods
        /// <param name="userData">data of the caller; the dialogs of this stand-in take none.</param>
        /// <returns>{ 1 } when the user answered OK or Yes, { 0 } otherwise or for an unknown id.</returns>
        public object[] DisplayComplexDialogBox(string dialogId, params object[] userData)
        {
            return this.Display(dialogId, false);
        }

        /// <param name="userData">data of the caller; the dialogs of this stand-in take none.</param>
        /// <returns>{ 1 } when the user answered OK or Yes, { 0 } otherwise or for an unknown id.</returns>
        public object[] DisplayComplexDialogBoxNoBorder(string dialogId, params object[] userData)
        {
            return this.Display(dialogId, true);
        }
        #endregion

        #region Private methods
        private object[] Display(string dialogId, bool noBorder)
        {
            string className;
            if (dialogId == null || !this.dialogClasses.TryGetValue(dialogId, out className))
            {
                return new object[] { 0 };
            }

            Type dialogType = FindType(className);
            if (dialogType == null || !typeof(Form).IsAssignableFrom(dialogType))
            {
                throw new InvalidOperationException(string.Format("dialog {0}: no Form class {1} is loaded", dialogId, className));
            }

            using (Form dialog = (Form)Activator.CreateInstance(dialogType))
            {
                if (noBorder)
                {
                    dialog.FormBorderStyle = FormBorderStyle.None;
                }
                dialog.Shown += (sender, e) =>
                {
                    EventHandler handler = DialogShown;
                    if (handler != null)
                    {
                        handler(dialog, EventArgs.Empty);
                    }
                };

                DialogResult result = dialog.ShowDialog();
                return new object[] { (result == DialogResult.OK || result == DialogResult.Yes) ? 1 : 0 };
            }
        }

        private static Type FindType(string fullName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName, false);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }
        #endregion
    }
}
