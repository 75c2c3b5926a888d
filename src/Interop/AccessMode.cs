/*
 * Mirrors a COM type-library enum of resource lock modes; IMessage.LockRsrc defaults to
 * EXCLUSIVE_LOCK.
 */
using System.Runtime.InteropServices;

namespace Ivi.Visa.Interop {
  [TypeIdentifier(@"db8cbf00-d6d3-11d4-aa51-00a024ee30bd", @"Ivi.Visa.Interop.AccessMode")]
  public enum AccessMode : int {
    NO_LOCK = 0,
    EXCLUSIVE_LOCK = 1,
    SHARED_LOCK = 2,
    LOAD_CONFIG = 4,
  }
}
