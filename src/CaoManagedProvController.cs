/*
 * Implements the controller object of a CAO provider that reaches an instrument through VISA
 * resource strings over USB or a serial port. The first controller constructed fills three static
 * tables: system variables, user variables and product IDs. CaoManagedProvVariable and
 * CaoManagedProvRobot read these tables later, so a controller must have been constructed before
 * those lookups run. FinalConnect parses the option string, builds a resource name, opens
 * CmdOperator and sends setup commands. FinalExecute and variable reads and writes then go through
 * the same CmdOperator, which FinalDisconnect disposes. SystemVariableInfo and UserVariableInfo
 * make table keys match names case-insensitively, and ProductInfo compares its IDs the same way.
 */
using CAOPROVLib;
using CaoProv.DORVATIX.VISACOM.Constants;
using ORiN2.CAO.Provider.Utility;
using ORiN2.ManagedCaoProvBase;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CaoProv.DORVATIX.VISACOM
{
    [Serializable]
    [ComVisible(true)]
    [Guid("ee0cbc3a-ad1e-4319-bf34-88e5281023ce")]
    [ProgId("CaoProv.DORVATIX.VISACOM")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(_ICaoProvControllerEvents))]
    public class CaoManagedProvController : CaoManagedProvControllerBase
    {
        /// <summary>
        /// Option key looked up in the connection option string to override the default I/O
        /// timeout.
        /// </summary>
        private readonly string TIMEOUT = "Timeout";

        /// <summary>
        /// Created once per controller in the constructor. Child variables reach it through their
        /// Parent to send queries and settings, so it has to be connected before any variable Value
        /// is used.
        /// </summary>
        public CommandOperator CmdOperator { private set; get; }
        /// <summary>
        /// Static and shared by every controller, variable and robot instance. Each entry's key and
        /// value are the same object, so the dictionary acts as a set that matches names
        /// case-insensitively through SystemVariableInfo.Equals.
        /// </summary>
        public static Dictionary<SystemVariableInfo, SystemVariableInfo> systemVariableMap;
        public static Dictionary<UserVariableInfo, UserVariableInfo> userVariableMap;
        /// <summary>
        /// Set by FinalConnect from the "Timeout" option, or ControllerConst.IO_TIMEOUT when that
        /// option is absent, and passed to CmdOperator.Connect.
        /// </summary>
        public int Timeout { private set; get; }
        /// <summary>
        /// Result of GetConnectOption. Its Type decides whether FinalConnect builds a USB or a
        /// serial resource name and whether it sends SILENT.
        /// </summary>
        public ConnOptParserEx.ParamConn ConnOption { private set; get; }
        /// <summary>
        /// Maps a model string to its vendor and product IDs. Lookups use the default string
        /// comparer, so the model key must match exactly, including case.
        /// </summary>
        public static Dictionary<String, ProductInfo> productInfoMap;

        /// <summary>
        /// The null checks make only the first constructed controller fill each static table; later
        /// instances reuse the tables as they are.
        /// </summary>
        public CaoManagedProvController()
        {
            if (systemVariableMap == null)
            {
                systemVariableMap = new Dictionary<SystemVariableInfo, SystemVariableInfo>();
                this.InitializeSystemVariableMap();
            }

            if (userVariableMap == null)
            {
                userVariableMap = new Dictionary<UserVariableInfo, UserVariableInfo>();
                this.InitializeUserVariableMap();
            }

            // Each controller gets its own operator, unlike the shared static tables.
            CmdOperator = new CommandOperator();

            // 製品情報の初期化
            if (productInfoMap == null)
            {
                productInfoMap = new Dictionary<string, ProductInfo>();
                this.InitializeProductInfoMap();
            }
        }

        /// <summary>
        /// システム変数を追加する
        /// </summary>
        /// <param name="type">親オブジェクト種類</param>
        /// <param name="name">システム変数名</param>
        private void AddSystemVariable(ParentObjectType type, string name)
        {
            SystemVariableInfo info = new SystemVariableInfo(type, name);
            systemVariableMap[info] = info;
        }

        /// <summary>
        /// システム変数名とシステム変数情報を関連づけるディクショナリを初期化する
        /// [注意事項]
        /// ・必ず大文字で登録してください
        /// </summary>
        private void InitializeSystemVariableMap()
        {
            // Every entry is registered under Controller, so get_VariableNames on a controller
            // lists all 19 names, and the robot's list finds none.
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.MAKER_NAME);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.VERSION);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.IOUT);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.ISET);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.NODE);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.ERR);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.FAU);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.FUNMASK);           
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.HEAD);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.LOCK);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.OCSET);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.OUT);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.OVSET);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.STS);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.UNMASK);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.VOUT);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.VSET);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.IDN);
            this.AddSystemVariable(ParentObjectType.Controller, SystemVariableConst.STB);
        }

        private void AddUserVariable(ParentObjectType type, string name)
        {
            UserVariableInfo info = new UserVariableInfo(type, name);
            userVariableMap[info] = info;
        }

        /// <summary>
        /// Registers nothing, so userVariableMap stays empty and
        /// CaoManagedProvVariable.FinalInitialize rejects every name without a leading "@".
        /// </summary>
        private void InitializeUserVariableMap()
        {

        }


        /// <summary>
        /// Registers the class as a COM local server under its ProgID when the assembly is
        /// registered.
        /// </summary>
        [ComRegisterFunction]
        internal static void RegisterFunction(Type type)
        {
            RegasmRegisterLocalServer(type, "CaoProv.DORVATIX.VISACOM", "DORVATIX VISACOM CAO Provider");
        }

        [ComUnregisterFunction]
        internal static void UnregisterFunction(Type type)
        {
            RegasmUnregisterLocalServer(type);
        }

        /// <summary>
        /// The controller name is ignored; the connection is taken entirely from the option string.
        /// </summary>
        protected override void FinalConnect(string bstrName, string bstrOption)
        {
            try
            {
                // コントローラ名は、未使用
                // OptionStringは、文字列リスト形式で入力することが前提DESTIP=192.168.0.1:DESTPORT=5001
                OptionStringParser parser = new OptionStringParser(bstrOption);
                // USB settings object seeded with the model key that productInfoMap registers,
                // handed to GetConnectOption together with the parsed options.
                ConnOptParserEx.ParamConnUsb optionUsb = new ConnOptParserEx.ParamConnUsb();
                optionUsb.ModelNo = Constants.ControllerConst.PIA4850;
                this.ConnOption = ConnOptParserEx.ConnOptParserEx.GetConnectOption(parser, optionUsb);
                // Only COM and USB are accepted. Any other connection type, including ETH, throws
                // ArgumentException, which the catch traces and rethrows.
                if (this.ConnOption.Type != ConnOptParserEx.ConnType.COM && this.ConnOption.Type != ConnOptParserEx.ConnType.USB)
                {
                    throw new ArgumentException();
                }
                // Timeoutを取得
                this.Timeout = (parser.ContainsKey(TIMEOUT)) ? Convert.ToInt32(parser[TIMEOUT]) : Constants.ControllerConst.IO_TIMEOUT;
 
                string resourceName;
                if (ConnOption.Type == ConnOptParserEx.ConnType.USB)
                {
                    ConnOptParserEx.ParamConnUsb option = ConnOption as ConnOptParserEx.ParamConnUsb;
                    // An unregistered model stops the connection before any I/O is attempted.
                    if (!productInfoMap.ContainsKey(option.ModelNo))
                    {
                        throw new ArgumentException();
                    }
                    ProductInfo info = productInfoMap[option.ModelNo];
                    // For example, the registered model with serial "ABC123" gives
                    // "USB0::0x0B3E::0x1014::ABC123::INSTR".
                    resourceName = string.Format("USB0::{0}::{1}::{2}::INSTR", info.VenderID, info.ProductID, option.SerialNo);
                }
                else
                {
                    ConnOptParserEx.ParamConnCom option = ConnOption as ConnOptParserEx.ParamConnCom;
                    // For example, PortNo 3 gives "ASRL3::INSTR".
                    resourceName = string.Format("ASRL{0}::INSTR", option.PortNo);
                }

                // Opens the session with DEFAULT_TERMINATOR. The commands below need this open
                // session, so they must follow this call.
                this.CmdOperator.Connect(resourceName, ConnOption, this.Timeout, Constants.ControllerConst.DEFAULT_TERMINATOR);

                // Sent on every connection, before any variable access, with an LF terminator type
                // as its argument.
                this.CmdOperator.ExecuteCommand("TRM", TerminatorType.LF);
               
                // SILENT with argument 1 is sent only on serial connections; USB sessions skip it.
                if (this.ConnOption.Type == ConnOptParserEx.ConnType.COM)
                {
                    this.CmdOperator.ExecuteCommand("SILENT", 1);
                }

            }
            catch (Exception e)
            {
                // Writes the failure to Trace, then rethrows so the caller still sees the
                // connection fail.
                Trace.WriteLine(e.Message);
                Trace.WriteLine(e.StackTrace);
                throw e;
            }
        }

        /// <summary>
        /// Disposing CmdOperator ends the session that FinalConnect opened; any failure is traced
        /// and rethrown.
        /// </summary>
        protected override void FinalDisconnect()
        {
            try
            {
                // --------------------------
                // プロバイダ切断時の処理。
                // --------------------------
                if (this.CmdOperator != null)
                {
                    this.CmdOperator.Dispose();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                Trace.WriteLine(e.StackTrace);
                throw e;
            }
        }

        protected override void DisposeManagedObjects()
        {
        }

        protected override void DisposeUnmanagedObjects()
        {
        }

        /// <summary>
        /// Reports no attribute flags.
        /// </summary>
        public override int Attribute
        {
            get { return 0; }
        }


        /// <summary>
        /// Handles controller-level commands. The command is upper-cased, so "poweroff" and
        /// "PowerOff" both match POWER_OFF, and data is never read.
        /// </summary>
        protected override object FinalExecute(string command, object data)
        {
            // Null, empty or whitespace-only commands throw ArgumentException before the switch.
            if (string.IsNullOrWhiteSpace(command))
            {
                throw new ArgumentException();
            }
            // コマンド文字列は大文字小文字の違いは無視する
            switch (command.ToUpper())
            {
                // POWEROFF sends POW and CLEAR sends CLR, both with a null argument.
                case Constants.ControllerConst.POWER_OFF:
                    this.CmdOperator.ExecuteCommand("POW", null);
                    break;

                case Constants.ControllerConst.CLEAR:
                    this.CmdOperator.ExecuteCommand("CLR", null);
                    break;

                // Any other command name throws NotImplementedException.
                default:
                    throw new NotImplementedException();
            }
            // Both supported commands return null on success.
            return null; // data正常終了時は、nullを返却する
        }

        public override string Help
        {
            get { return ""; }
        }

        /// <summary>
        /// Listing commands, extensions, files, robots or tasks is not supported; each of these
        /// getters throws NotImplementedException.
        /// </summary>
        public override object get_CommandNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_ExtensionNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_FileNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_RobotNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override object get_TaskNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Ignores bstrOption and returns the registered names whose parent is Controller, in their
        /// registered upper-case form.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> names = new List<string>();
            foreach (SystemVariableInfo info in systemVariableMap.Keys)
            {
                if (info.ParentObject == ParentObjectType.Controller)
                {
                    names.Add(info.Name);
                }
            }
            return names.ToArray();
        }

        /// <summary>
        /// These factories ignore the name and option and return a fresh child object. Any checks
        /// on the name happen in the child's FinalInitialize.
        /// </summary>
        protected override CaoManagedProvCommandBase CreateCommand(string name, string option)
        {
            return new CaoManagedProvCommand();
        }

        protected override CaoManagedProvExtensionBase CreateExtension(string name, string option)
        {
            return new CaoManagedProvExtension();
        }

        protected override CaoManagedProvFileBase CreateFile(string name, string option)
        {
            return new CaoManagedProvFile();
        }

        protected override CaoManagedProvRobotBase CreateRobot(string name, string option)
        {
            return new CaoManagedProvRobot();
        }

        protected override CaoManagedProvTaskBase CreateTask(string name, string option)
        {
            return new CaoManagedProvTask();
        }

        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }

        /// <summary>
        /// Registers a single model, so a USB connection succeeds only when its ModelNo equals
        /// ControllerConst.PIA4850.
        /// </summary>
        private void InitializeProductInfoMap()
        {
            AddProductInfo(ControllerConst.PIA4850, ControllerConst.DORVATIX_VENDER_ID, ControllerConst.PIA4850_PRODUCT_ID);

        }
        /// <summary>
        /// Assigning through the indexer means a repeated model replaces the earlier IDs.
        /// </summary>
        private void AddProductInfo(string model, string venderId, string productId)
        {

            ProductInfo info = new ProductInfo(venderId, productId);
            productInfoMap[model] = info;

        }

    }

    //
    // システム変数に関する情報
    //
    [ComVisible(false)]
    public class SystemVariableInfo : IComparable<SystemVariableInfo>
    {
        /// <summary>
        /// Fixed at construction; the class exposes no setters.
        /// </summary>
        private string _name;
        private ParentObjectType _parentObject;

        public SystemVariableInfo(ParentObjectType parent, string name)
        {
            _parentObject = parent;
            _name = name;
        }

        public ParentObjectType ParentObject
        {
            get { return _parentObject; }
        }

        public string Name
        {
            get { return _name; }
        }

        public override bool Equals(object obj)
        {
            SystemVariableInfo target = obj as SystemVariableInfo;

            if (target == null)
            {
                return false;
            }

            return this.ParentObject == target.ParentObject && this.Name.ToUpper() == target.Name.ToUpper();
        }

        /// <summary>
        /// Hashes the parent and upper-cased name joined by a tab, for example "Controller\t@VOUT",
        /// so entries that are equal under Equals also hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return string.Format("{0}\t{1}", this.ParentObject, this.Name.ToUpper()).GetHashCode();
        }

        /// <summary>
        /// Orders by parent type first, then by upper-cased name.
        /// </summary>
        public int CompareTo(SystemVariableInfo other)
        {
            int result = ParentObject.CompareTo(other.ParentObject);

            if (result == 0)
            {
                result = Name.ToUpper().CompareTo(other.Name.ToUpper());
            }

            return result;
        }
    }

    //
    // ユーザ変数に関する情報
    //
    [ComVisible(false)]
    public class UserVariableInfo : IComparable<UserVariableInfo>
    {
        /// <summary>
        /// Fixed at construction; the class exposes no setters.
        /// </summary>
        private string _name;
        private ParentObjectType _parentObject;

        public UserVariableInfo(ParentObjectType parent, string name)
        {
            _parentObject = parent;
            _name = name;
        }

        public ParentObjectType ParentObject
        {
            get { return _parentObject; }
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Uses the same case-insensitive rule as SystemVariableInfo.Equals, matching on parent
        /// type and name.
        /// </summary>
        public override bool Equals(object obj)
        {
            UserVariableInfo target = obj as UserVariableInfo;

            if (target == null)
            {
                return false;
            }

            return this.ParentObject == target.ParentObject && this.Name.ToUpper() == target.Name.ToUpper();
        }

        /// <summary>
        /// Built from the same upper-cased text that Equals compares, which keeps hashing
        /// consistent with equality.
        /// </summary>
        public override int GetHashCode()
        {
            return string.Format("{0}\t{1}", this.ParentObject, this.Name.ToUpper()).GetHashCode();
        }

        /// <summary>
        /// Orders by parent type, then by upper-cased name.
        /// </summary>
        public int CompareTo(UserVariableInfo other)
        {
            int result = ParentObject.CompareTo(other.ParentObject);

            if (result == 0)
            {
                result = Name.ToUpper().CompareTo(other.Name.ToUpper());
            }

            return result;
        }
    }

    //
    // 製品情報を格納したクラス
    //
    [ComVisible(false)]
    public class ProductInfo : IComparable<ProductInfo>
    {
        /// <summary>
        /// Stores the IDs as given; FinalConnect inserts them unchanged into the USB resource
        /// string.
        /// </summary>
        public ProductInfo(string venderId, string productId)
        {

            this.VenderID = venderId;
            this.ProductID = productId;
        }

        public string VenderID
        {
            get;
            private set;
        }

        public string ProductID
        {
            get;
            private set;
        }

        #region for sort, search
        /// <summary>
        /// Compares both IDs ignoring case.
        /// </summary>
        public override bool Equals(object obj)
        {
            ProductInfo target = obj as ProductInfo;
            if (target == null)
            {
                return false;
            }

            return this.VenderID.ToUpper() == target.VenderID.ToUpper()
                    && this.ProductID.ToUpper() == target.ProductID.ToUpper();
        }

        /// <summary>
        /// Hashes the upper-cased IDs joined by a tab, so it agrees with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return string.Format("{0}\t{1}", this.VenderID.ToUpper(), this.ProductID.ToUpper()).GetHashCode();
        }

        /// <summary>
        /// Orders by vendor ID, then by product ID, both upper-cased.
        /// </summary>
        public int CompareTo(ProductInfo other)
        {
            int result = this.VenderID.ToUpper().CompareTo(other.VenderID.ToUpper());
            if (result == 0)
            {

                result = this.ProductID.ToUpper().CompareTo(other.ProductID.ToUpper());

            }
            return result;
        }
        #endregion
    }
}
