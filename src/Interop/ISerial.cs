/*
 * Declares COM-imported serial enums and an IUnknown-based interface that sets a session's baud
 * rate, data bits, flow control, parity and stop bits.
 */
using System;
using System.Runtime.InteropServices;

namespace Ivi.Visa.Interop {
  [TypeIdentifier(@"db8cbf00-d6d3-11d4-aa51-00a024ee30bd", @"Ivi.Visa.Interop.SerialFlowControl")]
  public enum SerialFlowControl : int {
    ASRL_FLOW_NONE = 0,
    ASRL_FLOW_XON_XOFF = 1,
    ASRL_FLOW_RTS_CTS = 2,
    ASRL_FLOW_DTR_DSR = 4,
    /// <summary>
    /// Combined modes are the bitwise OR of their parts: RTS_CTS 2 | XON_XOFF 1 = 3, and DTR_DSR 4
    /// | 1 = 5.
    /// </summary>
    ASRL_FLOW_RTS_CTS_AND_XON_XOFF = 3,
    ASRL_FLOW_DTR_DSR_AND_XON_XOFF = 5,
  }

  [TypeIdentifier(@"db8cbf00-d6d3-11d4-aa51-00a024ee30bd", @"Ivi.Visa.Interop.SerialParity")]
  public enum SerialParity : int {
    ASRL_PAR_NONE = 0,
    ASRL_PAR_ODD = 1,
    ASRL_PAR_EVEN = 2,
    ASRL_PAR_MARK = 3,
    ASRL_PAR_SPACE = 4,
  }

  [TypeIdentifier(@"db8cbf00-d6d3-11d4-aa51-00a024ee30bd", @"Ivi.Visa.Interop.SerialStopBits")]
  public enum SerialStopBits : int {
    /// <summary>
    /// Values are ten times the stop-bit count, so ONE5 at 15 stands for one and a half bits.
    /// </summary>
    ASRL_STOP_ONE = 10,
    ASRL_STOP_ONE5 = 15,
    ASRL_STOP_TWO = 20,
  }

  [
    TypeIdentifier,
    Guid("DB8CBF0C-D6D3-11D4-AA51-00A024EE30BD"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    ComImport
  ]
  public interface ISerial : IVisaSession {
    /// <summary>
    /// Properties occupy vtable slots after IVisaSession's, so reordering them changes which call
    /// reaches the COM object.
    /// </summary>
    int BaudRate { get; [param: In] set; }
    short DataBits { get; [param: In] set; }
    SerialFlowControl FlowControl { get; [param: In] set; }
    SerialParity Parity { get; [param: In] set; }
    SerialStopBits StopBits { get; [param: In] set; }
  }
}
