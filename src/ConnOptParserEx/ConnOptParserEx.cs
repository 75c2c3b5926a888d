/*
 * Converts a provider connection option string into a ParamConn for Ethernet, serial or USB. It
 * accepts both the combined Conn key and the older separate keys. GetConnectOption visits the keys
 * in a fixed order, hands each transport string to ParseConnOption, and ORs the returned bit flags
 * into a running record. A bit that is already set means a setting was given twice or two
 * transports were mixed, and this raises an HRESULT-based exception. ParseConnOption tries the
 * Ethernet, serial and USB patterns in turn and fills the matching ParamConn subtype, starting
 * from a clone of the caller's default when that default's type matches.
 */
using System;
using System.Globalization;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

using System.Net;
using ORiN2.CAO.Provider.Utility;

namespace ConnOptParserEx
{
    public static class ConnOptParserEx
    {
        #region クラス固有の複数パラメータ保持用のビットフラグ用定数

        /// <summary>
        /// Marks that the Ethernet protocol choice is already fixed. It is set by a tcp or udp
        /// prefix, or by choosing serial or USB, all of which rule out the UDP key later.
        /// </summary>
        private static uint PARAM_TYPE = 0x80000000;

        /// <summary>
        /// Each transport owns one byte of the flag word: serial the low byte, Ethernet the second,
        /// USB the third. A successful parse of one transport sets the whole masks of the other
        /// two, so any later option for another transport overlaps the record.
        /// </summary>
        private static readonly uint PARAM_COM_MASK = 0x000000ff;

        /// <summary>
        /// This bit, PARAM_ETH_DESTIP and PARAM_USB_SERIALNO are the required-field bits. Every
        /// successful parse sets all three, because it sets its own required bit plus the masks
        /// that contain the other two.
        /// </summary>
        private static readonly uint PARAM_COM_COMPORT = 0x00000001;

        private static readonly uint PARAM_COM_BAUDRATE = 0x00000002;

        private static readonly uint PARAM_COM_PARITY = 0x00000004;

        private static readonly uint PARAM_COM_DATABIT = 0x00000008;

        private static readonly uint PARAM_COM_STOPBIT = 0x00000010;

        private static readonly uint PARAM_COM_FLOW = 0x00000020;

        private static readonly uint PARAM_ETH_MASK = 0x0000ff00;

        private static readonly uint PARAM_ETH_DESTIP = 0x00000100;

        private static readonly uint PARAM_ETH_DESTPORT = 0x00000200;

        private static readonly uint PARAM_ETH_SRCIP = 0x00000400;

        private static readonly uint PARAM_ETH_SRCPORT = 0x00000800;

        private static readonly uint PARAM_USB_MASK = 0x00ff0000;

        private static readonly uint PARAM_USB_SERIALNO = 0x00010000;

        private static readonly uint PARAM_USB_MODELNO = 0x00020000;

        #endregion

        #region HRESULT値（クラス独自定義）

        /// <summary>
        /// Passed to Marshal.ThrowExceptionForHR when no connection option was found, or when an
        /// Ethernet-only key appears without an Ethernet connection.
        /// </summary>
        private static readonly int HRES_NONE_OPTION = -2147481337;

        /// <summary>
        /// Passed to Marshal.ThrowExceptionForHR when a setting is given a second time or two
        /// transports are combined.
        /// </summary>
        private static readonly int HRES_OVERLOADING_OPTION = -2147481338;

        #endregion

        #region 正規表現用文字列

        /// <summary>
        /// Accepts any one-to-three-digit groups, so an octet such as 999 passes here and is then
        /// rejected by IPAddress.TryParse.
        /// </summary>
        private static readonly string STR_REGEX_IP = @"(\d{1,3})\.(\d{1,3})\.(\d{1,3})\.(\d{1,3})";

        private static readonly string STR_REGEX_NUM = @"\d+";

        /// <summary>
        /// Digits with an optional fraction, with no leading zero except a lone 0; it is used only
        /// for stop bits.
        /// </summary>
        private static readonly string STR_REGEX_FLOAT = @"([1-9]\d*|0)(\.\d+)?";

        private static readonly string STR_REGEX_ALPHA_NUM = @"[a-zA-Z0-9]+";

        /// <summary>
        /// Each optional part nests inside the one before it, in the form
        /// type:dst[:dport[:src[:sport]]]. A source port therefore needs a source address, and a
        /// source address needs a destination port.
        /// </summary>
        private static readonly string STR_REGEX_ETH = string.Format(
                 @"^(?<Type>{0}|{1}|{2}):" +
                 @"(?<DstAddr>{3})(:(?<DstPort>{4})(:(?<SrcAddr>{3})(:(?<SrcPort>{4}))?)?)?$",
                 LSTR_ETH, LSTR_TCP, LSTR_UDP, STR_REGEX_IP, STR_REGEX_NUM
                 );

        /// <summary>
        /// Parity, data bits and stop bits form one group, so giving any of them requires all three
        /// plus a baud rate. For example, "com:3:9600:e:7:1" matches, while "com:3:9600:e" does
        /// not.
        /// </summary>
        private static readonly string STR_REGEX_COM = string.Format(
                 @"^{0}:(?<Port>{1})(:(?<BaudRate>{1})" +
                 @"(:(?<Parity>n|o|e|m|s):(?<DataBits>[4-8]):(?<StopBits>{2})" +
                 @"(:(?<Flow>[0-3]))?)?)?$",
                 LSTR_COM, STR_REGEX_NUM, STR_REGEX_FLOAT
                 );

        /// <summary>
        /// Serial and model numbers consist only of letters and digits, and the model number may be
        /// omitted.
        /// </summary>
        private static readonly string STR_REGEX_USB = string.Format(
                 @"^{0}:(?<SerialNo>{1})(:(?<ModelNo>{1}))?$",
                 LSTR_USB, STR_REGEX_ALPHA_NUM
                 );

        #endregion

        #region Option文字列

        /// <summary>
        /// Conn expects the full prefixed form. The older keys such as Server, COM, USB and Port
        /// take the bare value, and GetConnectOption adds the prefix itself.
        /// </summary>
        private static string OPTION_KEY_CONN = "Conn";

        private static string OPTION_KEY_COM = "COM";

        private static string OPTION_KEY_SERVER = "Server";

        private static string OPTION_KEY_PORT = "Port";

        private static string OPTION_KEY_MYIP = "MyIP";

        private static string OPTION_KEY_MYPORT = "MyPort";

        private static string OPTION_KEY_UDP = "UDP";

        private static string OPTION_KEY_USB = "USB";

        #endregion

        #region 正規表現Readonlyオブジェクト

        /// <summary>
        /// Static readonly fields initialize in textual order, so the pattern strings above must
        /// stay declared before these objects, or they would be built from null. The LSTR values
        /// below are const and do not depend on position. IgnoreCase lets prefixes such as ETH or
        /// COM match.
        /// </summary>
        private static readonly Regex REGEX_ETH = new Regex(STR_REGEX_ETH, RegexOptions.IgnoreCase);
        private static readonly Regex REGEX_COM = new Regex(STR_REGEX_COM, RegexOptions.IgnoreCase);
        private static readonly Regex REGEX_USB = new Regex(STR_REGEX_USB, RegexOptions.IgnoreCase);

        #endregion

        #region 読み取り用文字列

        private const string LSTR_ETH = "eth";
        private const string LSTR_TCP = "tcp";
        private const string LSTR_UDP = "udp";
        private const string LSTR_COM = "com";
        private const string LSTR_USB = "usb";

        #endregion

        #region 公開メソッド

        /// <summary>
        /// Throws ArgumentException for a null parser. Since every successful parse sets all three
        /// required bits, a second option among Conn, Server, COM and USB always raises the
        /// overloading HRESULT. The returned object comes from the last parse and may then be
        /// updated by Port, MyIP, MyPort and UDP.
        /// </summary>
        public static ParamConn GetConnectOption(OptionStringParser parser, ParamConn defParam = null)
        {
            if (parser == null) throw new ArgumentException();

            uint record = 0;
            ParamConn retParam = null;
            uint param = 0;

            //--------------------------------
            // 一般的な接続オプション処理
            //--------------------------------
            if (parser.ContainsKey(OPTION_KEY_CONN))
            {
                // param is cleared before each parse so the overlap test sees only the bits
                // produced by this option.
                param = 0;
                retParam = ParseConnOption(parser.GetOption(OPTION_KEY_CONN), ref param, defParam);
                if ((record & param) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                record |= param;
            }

            //--------------------------------
            // 旧式Ethernet接続オプション処理
            //--------------------------------
            if (parser.ContainsKey(OPTION_KEY_SERVER))
            {
                param = 0;
                // The bare Server value gets the eth prefix, so its type stays ETH rather than TCP
                // or UDP, which leaves the UDP key free to decide later.
                var strOpt = string.Format("{0}:{1}", LSTR_ETH, parser.GetOption(OPTION_KEY_SERVER));
                retParam = ParseConnOption(strOpt, ref param, defParam);
                if ((record & param) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                record |= param;
            }

            //--------------------------------
            // 旧式COM接続オプション処理
            //--------------------------------
            if (parser.ContainsKey(OPTION_KEY_COM))
            {
                param = 0;
                var strOpt = string.Format("{0}:{1}", LSTR_COM, parser.GetOption(OPTION_KEY_COM));
                retParam = ParseConnOption(strOpt, ref param, defParam);
                // For example, after Conn with an eth string the serial byte is already full, so
                // the PARAM_COM_COMPORT bit from this parse is found in record and this throws.
                if ((record & param) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                record |= param;
            }

            //--------------------------------
            // 旧式USB接続オプション処理
            //--------------------------------
            if (parser.ContainsKey(OPTION_KEY_USB))
            {
                param = 0;
                var strOpt = string.Format("{0}:{1}", LSTR_USB, parser.GetOption(OPTION_KEY_USB));
                retParam = ParseConnOption(strOpt, ref param, defParam);
                if ((record & param) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                record |= param;
            }

            //--------------------------------
            // 旧式Port接続オプション処理
            //--------------------------------
            uint checkBit = PARAM_COM_COMPORT | PARAM_ETH_DESTIP | PARAM_USB_SERIALNO;
            if (parser.ContainsKey(OPTION_KEY_PORT))
            {
                // The required bits are all set only after some transport option has parsed. So
                // Port means a serial port number when nothing came before it, and an Ethernet
                // destination port otherwise.
                if ((record & checkBit) != checkBit)
                {
                    param = 0;
                    var strOpt = string.Format("{0}:{1}", LSTR_COM, parser.GetOption(OPTION_KEY_PORT));
                    retParam = ParseConnOption(strOpt, ref param, defParam);
                    if ((record & param) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                    record |= param;
                }
                else
                {
                    // After a serial or USB option the Ethernet byte is fully set, so this throws
                    // overloading before the Ethernet cast is tried. It also throws when the eth
                    // string already carried a destination port.
                    if ((record & PARAM_ETH_DESTPORT) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                    ParamConnEth paramEth = retParam as ParamConnEth;
                    if (paramEth == null) { Marshal.ThrowExceptionForHR(HRES_NONE_OPTION); }
                    string opt = parser.GetOption(OPTION_KEY_PORT);
                    if (string.IsNullOrEmpty(opt)) { throw new ArgumentException(); }
                    int port;
                    if (!int.TryParse(opt, out port)) { throw new ArgumentException(); }
                    // Port must be a non-negative integer: "-1" raises OverflowException, and
                    // "abc" raises ArgumentException.
                    if (port < 0) { throw new OverflowException(); }
                    paramEth.DestPort = port;
                    retParam = paramEth;
                    record |= PARAM_ETH_DESTPORT;
                }
            }
            // With no transport option and no Port, nothing set the required bits, so the
            // missing-option HRESULT is raised here. A null or empty Conn value also ends up here,
            // because ParseConnOption returns without setting flags.
            if ((record & checkBit) != checkBit) { Marshal.ThrowExceptionForHR(HRES_NONE_OPTION); }

            //--------------------------------
            // 旧式MyIP接続オプション処理
            //--------------------------------
            if (parser.ContainsKey(OPTION_KEY_MYIP))
            {
                // After a serial or USB parse the Ethernet mask already contains this bit, so MyIP
                // there is reported as overloading rather than as a missing option. The same holds
                // for MyPort below.
                if ((record & PARAM_ETH_SRCIP) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                ParamConnEth paramEth = retParam as ParamConnEth;
                if (paramEth == null) { Marshal.ThrowExceptionForHR(HRES_NONE_OPTION); }
                string opt = parser.GetOption(OPTION_KEY_MYIP);
                IPAddress ip;
                if (!IPAddress.TryParse(opt, out ip)) { throw new ArgumentException(); }
                paramEth.SrcIP = ip;
                retParam = paramEth;
                record |= PARAM_ETH_SRCIP;
            }

            //--------------------------------
            // 旧式MyPort接続オプション処理
            //--------------------------------
            if (parser.ContainsKey(OPTION_KEY_MYPORT))
            {
                if ((record & PARAM_ETH_SRCPORT) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                ParamConnEth paramEth = retParam as ParamConnEth;
                if (paramEth == null) { Marshal.ThrowExceptionForHR(HRES_NONE_OPTION); }
                string opt = parser.GetOption(OPTION_KEY_MYPORT);
                int port;
                if (!int.TryParse(opt, out port)) { throw new ArgumentException(); }
                if (port < 0) { throw new OverflowException(); }
                paramEth.SrcPort = port;
                retParam = paramEth;
                record |= PARAM_ETH_SRCPORT;
            }

            //--------------------------------
            // 旧式UDP接続オプション処理
            //--------------------------------
            if (parser.ContainsKey(OPTION_KEY_UDP))
            {
                // A tcp or udp prefix, or a serial or USB parse, sets PARAM_TYPE, so the UDP key
                // is accepted only with an eth prefix or the Server key.
                if ((record & PARAM_TYPE) != 0) { Marshal.ThrowExceptionForHR(HRES_OVERLOADING_OPTION); }
                ParamConnEth paramEth = retParam as ParamConnEth;
                if (paramEth == null) { Marshal.ThrowExceptionForHR(HRES_NONE_OPTION); }
                string opt = parser.GetOption(OPTION_KEY_UDP);
                bool isUdp;
                // Boolean.TryParse accepts true or false in any letter case; any other value, such
                // as 1, raises ArgumentException.
                if (!Boolean.TryParse(opt, out isUdp)) { throw new ArgumentException(); }
                paramEth.Type = isUdp ? ConnType.UDP : ConnType.TCP;
                retParam = paramEth;
                record |= PARAM_TYPE;
            }

            return retParam;
        }

        /// <summary>
        /// Builds an OptionStringParser from the raw option text and then applies the same rules as
        /// the overload above.
        /// </summary>
        public static ParamConn GetConnectOption(string bstrSource, ParamConn defParam = null)
        {
            OptionStringParser parser = new OptionStringParser(bstrSource);
            return GetConnectOption(parser, defParam);
        }

        #endregion

        #region 非公開メソッド

        private static ParamConn ParseConnOption(string strOpt, ref uint flag, ParamConn defParam = null)
        {
            // A null or empty string sets no flags and yields a clone of the default, or null when
            // there is no default.
            if (string.IsNullOrEmpty(strOpt)) { return defParam != null ? defParam.Clone() : null; }
            string opt = strOpt.Trim();

            Match match = REGEX_ETH.Match(opt);
            if (match.Success)
            {
                flag |= PARAM_COM_MASK;
                flag |= PARAM_USB_MASK;
                // The default is used only if it is already an Ethernet parameter object.
                // Otherwise a new ParamConnEth with its own constructor values is filled.
                var retParam = (defParam != null ? defParam.Clone() : null) as ParamConnEth;
                if (retParam == null) { retParam = new ParamConnEth(); }
                // 接続方式処理
                string bufStr = match.Groups["Type"].Value.ToLower();
                switch (bufStr)
                {
                    case LSTR_ETH:
                        retParam.Type = ConnType.ETH;
                        break;
                    case LSTR_TCP:
                        retParam.Type = ConnType.TCP;
                        // 旧式Flag処理
                        flag |= PARAM_TYPE;
                        break;
                    case LSTR_UDP:
                        retParam.Type = ConnType.UDP;
                        // 旧式Flag処理
                        flag |= PARAM_TYPE;
                        break;
                    default:
                        throw new ArgumentException();
                }
                // 必須の宛先Ip処理
                bufStr = match.Groups["DstAddr"].Value;
                IPAddress ip;
                // A destination address that matched the pattern but is not a valid IP, such as
                // one with a 300 octet, raises ArgumentException.
                if (!IPAddress.TryParse(bufStr, out ip)) { throw new ArgumentException(); }
                retParam.DestIP = ip;
                // 旧式Flag処理
                flag |= PARAM_ETH_DESTIP;
                // 省略の宛先ポート処理
                bufStr = match.Groups["DstPort"].Value;
                // An empty group means the optional part was absent. The starting value is then
                // kept and no flag is set, so the matching legacy key can still supply it.
                if (!string.IsNullOrEmpty(bufStr))
                {
                    int val;
                    if (!int.TryParse(bufStr, out val)) { throw new AggregateException(); }
                    retParam.DestPort = val;
                    // 旧式Flag処理
                    flag |= PARAM_ETH_DESTPORT;
                }
                // 省略の自Ip処理
                bufStr = match.Groups["SrcAddr"].Value;
                if (!string.IsNullOrEmpty(bufStr))
                {
                    IPAddress srcIp;
                    if (!IPAddress.TryParse(bufStr, out srcIp)) { throw new ArgumentException(); }
                    retParam.SrcIP = srcIp;
                    // 旧式Flag処理
                    flag |= PARAM_ETH_SRCIP;
                }
                // 省略の自ポート処理
                bufStr = match.Groups["SrcPort"].Value;
                if (!string.IsNullOrEmpty(bufStr))
                {
                    int val;
                    if (!int.TryParse(bufStr, out val)) { throw new AggregateException(); }
                    retParam.SrcPort = val;
                    // 旧式Flag処理
                    flag |= PARAM_ETH_SRCPORT;
                }

                return retParam;
            }

            match = REGEX_COM.Match(opt);
            if (match.Success)
            {
                // Marks the Ethernet byte, the protocol type and the USB byte as taken, so later
                // keys for them overlap the record.
                flag |= PARAM_ETH_MASK;
                flag |= PARAM_TYPE;
                flag |= PARAM_USB_MASK;
                // As with Ethernet, the default is cloned only when it is already a ParamConnCom.
                // Otherwise the constructor defaults of a new object apply.
                var retParam = (defParam != null ? defParam.Clone() : null) as ParamConnCom;
                if (retParam == null) { retParam = new ParamConnCom(); }
                retParam.Type = ConnType.COM;
                // キャプチャ設定処理
                // 必須のPort処理
                string bufStr = match.Groups["Port"].Value;
                if (string.IsNullOrEmpty(bufStr)) { throw new ArgumentException(); }
                int val;
                if (!int.TryParse(bufStr, out val)) { throw new ArgumentException(); }
                retParam.PortNo = val;
                // 旧式Flag処理
                flag |= PARAM_COM_COMPORT;
                // 省略のBaudRate処理
                bufStr = match.Groups["BaudRate"].Value;
                if (!string.IsNullOrEmpty(bufStr))
                {
                    if (!int.TryParse(bufStr, out val)) { throw new AggregateException(); }
                    retParam.BaudRate = val;
                    // 旧式Flag処理
                    flag |= PARAM_COM_BAUDRATE;
                }
                // 省略のParity処理
                bufStr = match.Groups["Parity"].Value;
                if (!string.IsNullOrEmpty(bufStr))
                {
                    switch (bufStr.ToLower())
                    {
                        case "n": retParam.Parity = Parity.None; break;
                        case "o": retParam.Parity = Parity.Odd; break;
                        case "e": retParam.Parity = Parity.Even; break;
                        case "m": retParam.Parity = Parity.Mark; break;
                        case "s": retParam.Parity = Parity.Space; break;
                        default: throw new ArgumentException();
                    }
                    // 旧式Flag処理
                    flag |= PARAM_COM_PARITY;
                }
                // 省略のDataBit処理
                bufStr = match.Groups["DataBits"].Value;
                if (!string.IsNullOrEmpty(bufStr))
                {
                    if (!int.TryParse(bufStr, out val)) { throw new AggregateException(); }
                    retParam.DataBits = val;
                    // 旧式Flag処理
                    flag |= PARAM_COM_DATABIT;
                }
                // 省略のStopBit処理
                bufStr = match.Groups["StopBits"].Value;
                if (!string.IsNullOrEmpty(bufStr))
                {
                    double fval;
                    if (!double.TryParse(bufStr, NumberStyles.Float, CultureInfo.InvariantCulture, out fval)) { throw new AggregateException(); }
                    // Only 1, 1.5 and 2 are accepted. "1.50" parses to 1.5 and maps to
                    // OnePointFive, while "0.5" or "3" matches the pattern but raises
                    // ArgumentException.
                    if (fval == 1.0) { retParam.StopBits = StopBits.One; }
                    else if (fval == 1.5) { retParam.StopBits = StopBits.OnePointFive; }
                    else if (fval == 2.0) { retParam.StopBits = StopBits.Two; }
                    else { throw new ArgumentException(); }
                    // 旧式Flag処理
                    flag |= PARAM_COM_STOPBIT;
                }
                // 省略のFlow処理
                bufStr = match.Groups["Flow"].Value;
                if (!string.IsNullOrEmpty(bufStr))
                {
                    if (!int.TryParse(bufStr, out val)) { throw new AggregateException(); }
                    // The digit 0 to 3 is cast to Handshake: 0 is None, 1 XOnXOff, 2
                    // RequestToSend, and 3 RequestToSendXOnXOff.
                    retParam.Flow = (Handshake)val;
                    // 旧式Flag処理
                    flag |= PARAM_COM_FLOW;
                }
                return retParam;
            }

            match = REGEX_USB.Match(opt);
            if (match.Success)
            {
                // Marks the Ethernet byte, the protocol type and the serial byte as taken,
                // mirroring the serial branch.
                flag |= PARAM_ETH_MASK;
                flag |= PARAM_TYPE;
                flag |= PARAM_COM_MASK;
                var retParam = (defParam != null ? defParam.Clone() : null) as ParamConnUsb;
                if (retParam == null) { retParam = new ParamConnUsb(); }
                retParam.Type = ConnType.USB;
                // 必須のSerialNo処理
                var bufStr = match.Groups["SerialNo"].Value;
                if (string.IsNullOrEmpty(bufStr)) { throw new ArgumentException(); }
                // Stored as the matched text, so any leading zeros and the original letter case
                // are kept.
                retParam.SerialNo = bufStr;
                // 旧式Flag処理
                flag |= PARAM_USB_SERIALNO;
                // 省略のModelNo処理
                bufStr = match.Groups["ModelNo"].Value;
                if (!string.IsNullOrEmpty(bufStr))
                {
                    retParam.ModelNo = bufStr;
                    // 旧式Flag処理
                    flag |= PARAM_USB_MODELNO;
                }

                return retParam;
            }

            // A non-empty string that matches none of the three patterns is rejected.
            throw new ArgumentException();
        }
        #endregion
    }
}
