/*
 * Stand-in for the host framework's function manager: the safety dialog parameters (kind of
 * hazard and set of buttons) that a safety popup is built with.
 */

namespace DD.FM.Architecture.SafetyParams
{
    #region Enumerations
    public enum eSafetyType
    {
        Warning,
        Danger,
        Caution
    }

    public enum ePopupButtonType
    {
        OK,
        YESNO
    }
    #endregion
}
