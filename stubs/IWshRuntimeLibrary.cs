// Stand-in for the COM reference to the Windows Script Host Object Model (IWshRuntimeLibrary),
// which dotnet build cannot resolve. It declares only the types and members that the program
// calls, with the type library's GUIDs, as IDispatch interfaces that bind by name, so that on
// Windows every call reaches the real shell object.
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// The shell object, under the IID of IWshShell3. "new WshShell()" creates WshShellClass.
    /// </summary>
    [ComImport]
    [Guid("41904400-BE18-11D3-A28B-00104BD35090")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [CoClass(typeof(WshShellClass))]
    public interface WshShell
    {
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut(string PathLink);
    }

    [ComImport]
    [Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")]
    public class WshShellClass
    {
    }

    [ComImport]
    [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Arguments { get; set; }
        int WindowStyle { get; set; }
        string WorkingDirectory { get; set; }
        string Description { get; set; }
        void Save();
    }
}
