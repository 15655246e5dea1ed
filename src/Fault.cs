/*
 * Holds the on/off state of one fault parameter and writes it to that parameter's Status
 * attribute. SetParameter must be called first: it binds the fault parameter and its parent
 * register parameter and resets the state to 0. Update then sets the state, and Save writes it.
 * GetState instead derives the state from one bit of the parent register's value.
 */
using System;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

public class Fault
{
    private ushort m_iState;
    private IParameter m_ParamFault;
    private IParameter m_ParentFault;
    /// <summary>
    /// Status attribute of the fault parameter, the target of Save.
    /// </summary>
    private IAttribute m_Value;

    private ushort FaultStateToEnum(bool bFaultOn)
    {
        if (bFaultOn)
        {
            return 1;
        }
        return 0;
    }

    public string GetCode()
    {
        string code = string.Empty;
        if (this.m_ParamFault != null)
        {
            code = this.m_ParamFault.GetAttribute(FaultsCte.GetCode()).AsString();
        }
        return code;
    }

    public int GetCodeValue()
    {
        // Returns -1 when no fault parameter is bound; if the CodeValue text does not parse,
        // int.TryParse sets codeValue to 0, so the result is 0.
        int codeValue = -1;
        if (this.m_ParamFault != null)
        {
            int.TryParse(this.m_ParamFault.GetAttribute(FaultsCte.GetCodeValue()).AsString(), out codeValue);
        }
        return codeValue;
    }

    public string GetLabel()
    {
        string label = string.Empty;
        if (this.m_ParamFault != null)
        {
            label = this.m_ParamFault.GetAttribute(FaultsCte.GetLongLabel()).AsString();
        }
        return label;
    }

    protected virtual ushort GetState()
    {
        // The bit index is the first byte of the RegisterBitP attribute, and the parent's Value
        // bytes are read as a UInt16 in the machine's byte order; bit index 3 with parent value 8
        // gives state 1.
        IAttribute registerBit = this.m_ParamFault.GetAttribute(FaultsCte.GetRegisterBit());
        byte bitIndex = registerBit.AsBytes()[0];
        ushort parentValue = BitConverter.ToUInt16(this.m_ParentFault.GetAttribute(FaultsCte.GetValue()).AsBytes(), 0);
        return this.FaultStateToEnum(BitField.IsTrue(parentValue, bitIndex));
    }

    public virtual void Save()
    {
        if (this.m_Value != null)
        {
            this.m_Value.ChangeFrom(this, this.m_iState);
        }
    }

    public virtual void SetParameter(IParameter ParamFault, IParameter ParamParent)
    {
        this.m_ParentFault = ParamParent;
        this.m_ParamFault = ParamFault;
        // Because the state is reset here, a Save without an Update writes 0.
        this.m_Value = this.m_ParamFault.GetAttribute(FaultsCte.GetStatus());
        this.m_iState = 0;
    }

    /// <summary>
    /// Any non-zero input is stored as 1 and zero is stored as 0, so 5 becomes 1; nothing changes
    /// while no fault parameter is bound.
    /// </summary>
    public virtual void Update(ushort iState)
    {
        if (this.m_ParamFault != null)
        {
            if (iState.Equals((ushort)0))
            {
                this.m_iState = iState;
                return;
            }
            this.m_iState = 1;
        }
    }
}
