/*
 * Stand-in for the host framework's function manager: the safety dialog parameters (kind of
 * hazard and set of buttons) that a safety popup is built with.
 */

namespace DD.FM.Architecture.SafetyParams
{
    #region Enumerations
    /// <summary>
    /// Kind of hazard a safety popup warns of; it decides the colour of the popup's header.
    /// </summary>
    public enum eSafetyType
    {
        Warning,
        Danger,
        Caution
    }

    /// <summary>
    /// Buttons a safety popup offers: a single OK, or Yes and No.
    /// </summary>
    public enum ePopupButtonType
    {
        OK,
        YESNO
    }
    #endregion
}
