/*
 * Names of the system variables, each with the leading "@" that marks a system variable in
 * CaoManagedProvVariable. They must stay upper case because lookups upper-case the requested name
 * before switching on these constants. Registering a name lists it and lets it initialize, while
 * the Value switches decide whether it can be read or written.
 */
namespace CaoProv.DORVATIX.VISACOM.Constants
{
    public class SystemVariableConst
    {
        public const string MAKER_NAME = "@MAKER_NAME";
        public const string VERSION = "@VERSION";
        public const string IOUT = "@IOUT";
        public const string ISET = "@ISET";
        public const string NODE = "@NODE";
        public const string ERR = "@ERR";
        public const string FAU = "@FAU";
        public const string FUNMASK = "@FUNMASK";
        public const string HEAD = "@HEAD";
        public const string LOCK = "@LOCK";
        public const string OCSET = "@OCSET";
        public const string OUT = "@OUT";
        public const string OVSET = "@OVSET";
        public const string STS = "@STS";
        public const string UNMASK = "@UNMASK";
        public const string VOUT = "@VOUT";
        public const string VSET = "@VSET";
        public const string IDN = "@IDN";
        public const string STB = "@STB";
    }
}
