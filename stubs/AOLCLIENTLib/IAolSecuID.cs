// Stand-in for the client SDK's interop assembly, which no package registry serves. It holds only
// the interface that SecurHandler implements, so that the project builds and its handler can be
// called as the SDK would call it.
using System;

namespace AOLCLIENTLib
{
    /// <summary>
    /// Asked by the client SDK for the security ID of the program that hosts it.
    /// </summary>
    public interface IAolSecuID
    {
        String SecuNotification();
    }
}
