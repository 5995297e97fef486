/*
 * Declares the COM IOleMessageFilter interface as an IUnknown-based import. PreserveSig keeps each
 * method's int return as the raw COM result instead of turning failures into exceptions.
 */
using System.Runtime.InteropServices;

namespace Vortex.Adapter.Project.Direct
{
    [ComImport(), Guid("00000016-0000-0000-C000-000000000046"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IOleMessageFilter
    {
        [PreserveSig]
        int HandleInComingCall(int dwCallType, System.IntPtr hTaskCaller, int dwTickCount, System.IntPtr lpInterfaceInfo);

        [PreserveSig]
        int RetryRejectedCall(System.IntPtr hTaskCallee, int dwTickCount, int dwRejectType);

        [PreserveSig]
        int MessagePending(System.IntPtr hTaskCallee, int dwTickCount, int dwPendingType);
    }

}
