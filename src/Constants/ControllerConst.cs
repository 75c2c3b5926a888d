/*
 * Holds the default I/O timeout, terminator and buffer size, the upper-case command keys
 * FinalExecute matches, and the model key with the IDs that form USB resource names.
 */
namespace CaoProv.DORVATIX.VISACOM.Constants
{
    public class ControllerConst
    {
        public const int IO_TIMEOUT = 3000;
        public const int BUFFER_SIZE = 512;
        public const int DEFAULT_TERMINATOR = 1;
        public const string POWER_OFF = "POWEROFF";
        public const string CLEAR = "CLEAR";
        public const string PIA4850 = "PIA4850";
        public const string DORVATIX_VENDER_ID = "0x0B3E";
        public const string PIA4850_PRODUCT_ID = "0x1014";
    }
}
