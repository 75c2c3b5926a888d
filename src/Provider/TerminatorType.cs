/*
 * Enumerates message terminators, where CRLF is zero and later members count up.
 */
namespace CaoProv.DORVATIX.VISACOM
{
    public enum TerminatorType
    {
        CRLF = 0,
        LF,
        EOI,
        CR,
    }
}
