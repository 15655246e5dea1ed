using System;
using System.Collections.Generic;
using ATV212DriveV1Services.Properties;
using DD.SysDev.Architecture;
using DD.SysDev.Device;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace ATV212DriveV1Services.DataToPrint
{
    /// <summary>
    /// It's uses for the right specification of FDT elements to print out.
    /// </summary>
    public class ATV212GetParameterTableToPrint : GetParameterTableToPrint
    {

        #region Private Members

        #endregion

        #region Public  Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">Owner of the service</param>
        public ATV212GetParameterTableToPrint(DeviceBrick serviceOwner)
            : base(serviceOwner)
        {
           
        }

        #endregion
        private DD.SysDev.Architecture.DeviceBrick systemDevice = null;

       
        protected override string GetColumnAlignment(string columnId)
        {
            return base.GetColumnAlignment(columnId);
        }

        protected override string GetFdtDocumentVariableMapping(eFdtDocVariable fdtDocVariable)
        {
            string mapping = null;
            if (m_elementToPrint.Path.StartsWith("MDL#DeviceParameters|GRP#ParametersListDataSources"))
            {
                // On va récupérer la victim pour le lien entre le document Fdt et les attributs des parameters
                switch (fdtDocVariable)
                {
                    case eFdtDocVariable.FdtElementMnemo:
                        mapping = "Code"; break;
                    case eFdtDocVariable.FdtElementDesc:
                        mapping = "LongLabel"; break;
                    case eFdtDocVariable.FdtElementValue:
                        mapping = "CurrentValue"; break;
                    case eFdtDocVariable.FdtElementMin:
                        mapping = "MinValue"; break;
                    case eFdtDocVariable.FdtElementMax:
                        mapping = "MaxValue"; break;
                    case eFdtDocVariable.FdtElementChocking:
                        mapping = "Modified"; break;
                    default:
                        mapping = null; break;
                }
            }
            else if (m_elementToPrint.Path.StartsWith("MDL#DeviceParameters|GRP#FaultDataSources"))
            {
                // On va récupérer la victim pour le lien entre le document Fdt et les attributs des parameters
                switch (fdtDocVariable)
                {
                    case eFdtDocVariable.FdtElementMnemo:
                        mapping = "Code"; break;
                    case eFdtDocVariable.FdtElementDesc:
                        mapping = "LongLabel"; break;

                    // Tvfaults of the board get no value mapping; other faults use Value
                    case eFdtDocVariable.FdtElementValue:
                        if (m_elementToPrint.Path.StartsWith("MDL#DeviceParameters|GRP#FaultDataSources|GRP#FaultDataSources.TVFault.Board"))
                        {
                            break;
                        }
                        else
                        {
                            mapping = "Value"; break;
                        }
                    default:
                        mapping = null; break;
                }
            }
            return mapping;
        }

        protected override string GetXmlDataTable()
        {

            return base.GetXmlDataTable();
        }

        #region Inner Classes

        /// <summary>
        /// Inner class for parameter comparison.
        /// </summary>
        private class IParameterComparer : Comparer<IParameter>
        {
            /// <summary>
            /// Compares parameters.
            /// </summary>
            /// <param name="x">Parameter 1</param>
            /// <param name="y">Parameter 2</param>
            /// <returns>The result of parameters comparison.</returns>
            public override int Compare(IParameter x, IParameter y)
            {
                IExtendedAttribute xMnemo = x.GetAttribute("Mnemo");
                IExtendedAttribute yMnemo = y.GetAttribute("Mnemo");

                if ((xMnemo != null) && (yMnemo != null))
                {
                    return xMnemo.AsString().CompareTo(yMnemo.AsString());
                }
                else
                {
                    return x.Id.CompareTo(y.Id);
                }
            }
        }

        #endregion
        
    }
}
