/*
 * Wraps one VISA COM message session used to send text commands to an instrument and read its
 * replies. The constructor creates a resource manager, and Connect opens the session through it
 * and sets up line termination. ExecuteGetCommand and ExecuteCommand both route through Execute,
 * which locks the session, writes the command with the chosen terminator, optionally reads a
 * reply, and unlocks. Callers must go through the constructor, then Connect, then any number of
 * Execute calls, and finally Dispose, which closes the session and releases both COM objects.
 */
using System;
using ConnOptParserEx;
using System.Runtime.InteropServices;

using Ivi.Visa.Interop;

namespace CaoProv.DORVATIX.VISACOM
{
    // 注意！：本クラスで使用、処理するリソースマネージャオブジェクトは
    // インスタンスが毎回異なることを想定する（シングルトンにできない）
    //
    public class CommandOperator : IDisposable
    {
        /// <summary>
        /// Created once per instance in the constructor and released only in Dispose.
        /// </summary>
        private IResourceManager3 m_rscManager;
        /// <summary>
        /// Assigned by Connect; Execute and Disconnect depend on it, so Connect has to run before
        /// any command is sent.
        /// </summary>
        private IMessage m_visaSession;
        /// <summary>
        /// Text appended to every outgoing command. Connect chooses it from the same terminator
        /// code that also selects the read termination byte.
        /// </summary>
        public string Terminator { get; private set; }
        // Dispose メソッドが呼び出されたかどうかを検出します
        private bool disposed = false;

        public CommandOperator()
        {
            // リソースマネージャオブジェクトを生成する
            m_rscManager = new ResourceManager();
        }

        ~CommandOperator() {
            Dispose(false);
        }

        // dispose メソッドが Dispose(bool disposing) の呼び出しに使用することが確
        //実なコードで実装されていることを確認します。
        public void Dispose() {
            // このインスタンスの Dispose メソッドを呼び出します。
            Dispose(true);
            // 明示的に SuppressFinalize を呼び出して、このオブジェクトの
            // Dispose() メソッドが 2回呼び出されないようにします
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeated calls harmless. Disconnect only closes the session and
        /// leaves the field set, so the COM wrappers are still released here afterwards. The
        /// session is released first, then the manager that opened it, and both fields are nulled.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed) {
                //--------------------------
                // 管理対象リソースの開放
                //--------------------------
                Disconnect();
                if (m_visaSession != null && Marshal.IsComObject(m_visaSession)) {
                    Marshal.ReleaseComObject(m_visaSession);
                }
                m_visaSession = null;
                if (m_rscManager != null && Marshal.IsComObject(m_rscManager)) {
                    Marshal.ReleaseComObject(m_rscManager);
                }
                m_rscManager = null;
                disposed = true;
            }
        }

        //---------------------------------------
        // 計測器、ディスパッチャへの接続処理
        //---------------------------------------
        public void Connect(string resourceName, ParamConn conn, int timeout, int responseTerminator = Constants.ControllerConst.DEFAULT_TERMINATOR)
        {
            // 接続オプションの作成
            string opt = string.Format(@"Timeout = {0}", timeout);
            // Timeout is passed as an attribute in the open-option string; for example, a timeout
            // of 3000 gives "Timeout = 3000". The opened resource is cast to IMessage, so it must
            // support message-based reads and writes.
            m_visaSession = (IMessage)
                   m_rscManager.Open(resourceName, AccessMode.LOAD_CONFIG, 0, opt);
            // Reads stop at the termination byte, and writes assert END. A reply therefore ends at
            // its line terminator rather than when the buffer fills.
            m_visaSession.TerminationCharacter = GetTerminationCharactor(responseTerminator);
            m_visaSession.TerminationCharacterEnabled = true;
            m_visaSession.SendEndEnabled = true;

            Terminator = GetTerminationString(responseTerminator);

            // COM通信のときは詳細な設定を読ませ直す
            if (conn.Type == ConnType.COM)
            {
                // For serial resources only the baud rate is taken from the parsed ParamConnCom.
                // Data bits, stop bits, parity and flow control are fixed here, whatever the
                // connection option specified.
                ParamConnCom paramCom = conn as ParamConnCom;
                ISerial serial = (ISerial)m_visaSession;
                serial.BaudRate = paramCom.BaudRate;
                serial.DataBits = 8; 
                serial.StopBits = SerialStopBits.ASRL_STOP_ONE; // 1stop
                serial.Parity = SerialParity.ASRL_PAR_NONE;  // no parity
                serial.FlowControl = SerialFlowControl.ASRL_FLOW_XON_XOFF; // 流量制御(XON/XOFF)
            }

        }

        public void Disconnect()
        {
            if (m_visaSession != null) m_visaSession.Close();
        }

        public string ExecuteGetCommand(string command, object param = null)
        {
            return Execute(true, command, param);
        }

        public object ExecuteCommand(string command, object param = null)
        {
            return Execute(false, command, param);
        }

        /// <summary>
        /// A non-null param is appended after a space using invariant culture, so "SET" with 1.5
        /// sends "SET 1.5" plus Terminator, with a decimal point on any locale.
        /// </summary>
        public string Execute(bool isRead, string command, object param = null)
        {
            if (param != null) command = command + " " + Convert.ToString(param, System.Globalization.CultureInfo.InvariantCulture);

            string ret = null;
            // Takes a shared lock, waiting up to 2000 ms. The finally block unlocks even when the
            // write or the read throws, so a timed-out read cannot leave the session locked.
            m_visaSession.LockRsrc(AccessMode.SHARED_LOCK, 2000, "");
            try
            {
                m_visaSession.WriteString(command + Terminator);
                // The read is capped at BUFFER_SIZE. ExecuteCommand passes false here, so its
                // returned value is always null.
                if (isRead)  ret = m_visaSession.ReadString(Constants.ControllerConst.BUFFER_SIZE);
            }
            finally
            {
                m_visaSession.UnlockRsrc();
            }

            return ret;
        }

        /// <summary>
        /// Maps a terminator code to the byte that ends a read. Code 0 (CR LF) still ends on LF,
        /// because LF is the last byte received. Code 3 ends on CR, while 1, 2 and any unknown code
        /// end on LF.
        /// </summary>
        private byte GetTerminationCharactor(int responseTerminator)
        {
            switch(responseTerminator)
            {
                case 0:
                    return 0x0a;
                case 1:
                    return 0x0a;
                case 3:
                    return 0x0d;
                case 2: //N/A[LF + CR]
                default:
                    return 0x0a;
            }
        }

        /// <summary>
        /// Uses the same codes as GetTerminationCharactor, mapped to the text appended to writes: 0
        /// gives CR LF, 1 gives LF, 3 gives CR, and anything else gives LF. The two switches have
        /// to change together, or writes and reads will disagree on line endings.
        /// </summary>
        private string GetTerminationString(int responseTerminator)
        {
            switch (responseTerminator)
            {
                case 0:
                    return "\r\n";
                case 1:
                    return "\n";
                case 3:
                    return "\r";
                default:
                    return "\n";
            }
        }
    }
}
