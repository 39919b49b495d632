/*
 * Implements the AOL client library's IAolSecuID callback by returning a fixed string from
 * SecuNotification.
 */
using System;
using AOLCLIENTLib;

namespace CYDANEX
{
    public sealed class SecurHandler : AOLCLIENTLib.IAolSecuID
    {
        #region IAolSecuID Members
        public String SecuNotification()
        {
            return "YOUR-SECURITY-ID";
        }
        #endregion
    }
}
