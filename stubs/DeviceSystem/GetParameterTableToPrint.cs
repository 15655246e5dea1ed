// Stand-in for the host framework: the service that builds the XML table of a group's parameters to print.
using System;
using System.Linq;
using System.Xml;
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;

namespace DD.SysDev.Device
{
    public abstract class GetParameterTableToPrint : SynchronousService
    {
        #region Fields

        protected IGroup m_elementToPrint;

        private readonly DeviceBrick owner;

        #endregion

        #region Constructor

        protected GetParameterTableToPrint(DeviceBrick owner)
            : base("GetParameterTableToPrint", owner)
        {
            this.owner = owner;
        }

        #endregion

        #region Overridables

        protected virtual string GetColumnAlignment(string columnId)
        {
            return "left";
        }

        /// <summary>
        /// The attribute id a variable reads for the current group, or null for no column.
        /// </summary>
        protected abstract string GetFdtDocumentVariableMapping(eFdtDocVariable v);

        protected virtual string GetXmlDataTable()
        {
            XmlDocument document = new XmlDocument();
            XmlElement table = document.CreateElement("Table");
            document.AppendChild(table);
            XmlElement columns = document.CreateElement("Columns");
            table.AppendChild(columns);
            eFdtDocVariable[] variables = Enum.GetValues(typeof(eFdtDocVariable)).Cast<eFdtDocVariable>()
                .Where(v => this.GetFdtDocumentVariableMapping(v) != null).ToArray();
            foreach (eFdtDocVariable variable in variables)
            {
                XmlElement column = document.CreateElement("Column");
                column.SetAttribute("Id", variable.ToString());
                column.SetAttribute("Align", this.GetColumnAlignment(variable.ToString()));
                columns.AppendChild(column);
            }
            this.AppendRows(table, this.m_elementToPrint, variables);
            return document.OuterXml;
        }

        #endregion

        #region Execution

        protected override object[] DoExecute(params object[] arguments)
        {
            this.m_elementToPrint = this.owner.ParametersManager.GetElement((string)arguments[0]) as IGroup;
            return this.m_elementToPrint == null ? null : new object[] { this.GetXmlDataTable() };
        }

        /// <summary>
        /// Appends a row for each parameter of the group, then the rows of each subgroup,
        /// with m_elementToPrint set to the group whose rows are built.
        /// </summary>
        private void AppendRows(XmlElement table, IGroup group, eFdtDocVariable[] variables)
        {
            IGroup previous = this.m_elementToPrint;
            this.m_elementToPrint = group;
            foreach (IParameter parameter in group.GetParameters())
            {
                XmlElement row = table.OwnerDocument.CreateElement("Row");
                foreach (eFdtDocVariable variable in variables)
                {
                    string mapping = this.GetFdtDocumentVariableMapping(variable);
                    IAttribute attribute = mapping == null ? null : parameter.GetAttribute(mapping);
                    XmlElement cell = table.OwnerDocument.CreateElement("Cell");
                    cell.SetAttribute("Column", variable.ToString());
                    cell.InnerText = attribute == null ? string.Empty : attribute.AsString();
                    row.AppendChild(cell);
                }
                table.AppendChild(row);
            }
            foreach (IGroup subgroup in group.GetSubgroups())
            {
                this.AppendRows(table, subgroup, variables);
            }
            this.m_elementToPrint = previous;
        }

        #endregion
    }
}
