/*
 * Declares a COM-imported, IUnknown-based interface for message-based VISA sessions, covering
 * locking, closing, termination settings, and string reads and writes. Calls dispatch by vtable
 * slot, so member order must match the type library, after the inherited interfaces' members.
 */
using System.Runtime.InteropServices;

namespace Ivi.Visa.Interop {
  [
    TypeIdentifier,
    Guid("DB8CBF05-D6D3-11D4-AA51-00A024EE30BD"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    ComImport
  ]
  public interface IMessage : IBaseMessage, IVisaSession {
    /// <summary>
    /// When omitted, the arguments default to an exclusive lock, a timeout of 2000 and an empty
    /// requested key.
    /// </summary>
    [return: MarshalAs(UnmanagedType.BStr)]
    string LockRsrc([In, Optional, DefaultParameterValue(AccessMode.EXCLUSIVE_LOCK)] AccessMode type, [In, Optional, DefaultParameterValue(2000)] int lockTimeout, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string requestedKey);
    void UnlockRsrc();
    void Close();
    bool SendEndEnabled { get; [param: In] set; }
    byte TerminationCharacter { get; [param: In] set; }
    bool TerminationCharacterEnabled { get; [param: In] set; }

    [return: MarshalAs(UnmanagedType.BStr)]
    string ReadString([In] int count);
    int WriteString([MarshalAs(UnmanagedType.BStr), In] string buffer);
  }
}
