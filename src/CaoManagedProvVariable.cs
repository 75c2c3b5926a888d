/*
 * Represents a single named variable under a provider object. A leading "@" selects the
 * controller's static system-variable table; any other name selects the user-variable table.
 * FinalInitialize accepts a name only when the table holds an entry with that name and with the
 * parent type derived from the runtime type of Parent. Reading Value turns a system variable into
 * a query sent through the parent controller's CmdOperator, and writing Value sends a setting
 * command. Every user-variable path ends in NotImplementedException.
 */
using CaoProv.DORVATIX.VISACOM.Constants;
using ORiN2.ManagedCaoProvBase;
using System;
using System.Runtime.InteropServices;

namespace CaoProv.DORVATIX.VISACOM
{
    [Serializable]
    [ComVisible(false)]
    public class CaoManagedProvVariable : CaoManagedProvVariableBase
    {
        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            //初期化パラメータのチェックと取得
            if (Name.StartsWith("@"))
            {
                //初期化パラメータのチェックと取得
                SystemVariableInfo info = new SystemVariableInfo(this.GetObjectType(), this.Name);
                // Found entries return without error; every other path falls through to the throw
                // below.
                if (CaoManagedProvController.systemVariableMap.ContainsKey(info))
                {
                    return;
                }
            }
            else
            {
                // userVariableMap has no entries, so this lookup fails and the name is rejected.
                UserVariableInfo info = new UserVariableInfo(this.GetObjectType(), this.Name);
                if (CaoManagedProvController.userVariableMap.ContainsKey(info))
                {
                    return;
                }
            }
            // 存在しないものを要求されたらExceptionを返却
            throw new System.NotImplementedException("The method or operation is not implemented.");
        }

        protected override void DisposeManagedObjects()
        {
        }

        protected override void DisposeUnmanagedObjects()
        {
        }

        /// <summary>
        /// Reports no attribute flags and no help text.
        /// </summary>
        public override int Attribute
        {
            get
            {
                return 0;
            }
        }

        public override string Help
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// No time stamp is available for values, so this getter throws.
        /// </summary>
        public override int Microsecond
        {
            get
            {
                throw new System.NotImplementedException("The method or operation is not implemented.");
            }
        }

        /// <summary>
        /// Each read goes to the device again; the value is not cached.
        /// </summary>
        public override object Value
        {
            get
            {
                object value = null;
                if (Name.StartsWith("@"))
                {
                    value = GetSystemVariableValue();
                }
                else
                {
                    value = GetUserVariableValue();
                }
                // The result, including string arrays from @IDN, passes through ConvertDecimalToCy
                // before being returned.
                return ManagedCaoProvUtility.ConvertDecimalToCy(value);
            }
            set
            {
                // The same "@" test as the getter decides which table the write goes to.
                if (Name.StartsWith("@"))
                {
                    PutSystemVariableValue(value);
                }
                else
                {
                    PutUserVariableValue(value);
                }
            }
        }

        /// <summary>
        /// Checks the runtime type of Parent in a fixed order. Any parent other than the five
        /// provider classes throws InvalidOperationException.
        /// </summary>
        private ParentObjectType GetObjectType()
        {
            if (this.Parent is CaoManagedProvController)
            {
                return ParentObjectType.Controller;
            }
            else if (this.Parent is CaoManagedProvTask)
            {
                return ParentObjectType.Task;
            }
            else if (this.Parent is CaoManagedProvRobot)
            {
                return ParentObjectType.Robot;
            }
            else if (this.Parent is CaoManagedProvExtension)
            {
                return ParentObjectType.Extension;
            }
            else if (this.Parent is CaoManagedProvFile)
            {
                return ParentObjectType.File;
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Repeats the table check made in FinalInitialize. The returned object keeps the caller's
        /// casing of Name, so callers upper-case it before matching constants.
        /// </summary>
        private SystemVariableInfo GetSystemVariableInfo()
        {
            SystemVariableInfo info = new SystemVariableInfo(this.GetObjectType(), this.Name);
            if (!CaoManagedProvController.systemVariableMap.ContainsKey(info))
            {
                throw new NotImplementedException();
            }
            return info;
        }

        private UserVariableInfo GetUserVariableInfo()
        {
            UserVariableInfo info = new UserVariableInfo(this.GetObjectType(), this.Name);
            if (!CaoManagedProvController.userVariableMap.ContainsKey(info))
            {
                throw new NotImplementedException();
            }
            return info;
        }

        /// <summary>
        /// Dispatches by parent type and then by upper-cased name. Only Controller system variables
        /// yield a value; every other combination sets error and throws NotImplementedException.
        /// </summary>
        private object GetSystemVariableValue()
        {
            SystemVariableInfo info = GetSystemVariableInfo();
            string name = info.Name.ToUpper();
            bool error = false;
            object ret = null;

            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    {
                        // Parent is a controller here because GetObjectType returned Controller.
                        CaoManagedProvController parent = this.Parent as CaoManagedProvController;
                        switch (name)
                        {
                            case SystemVariableConst.MAKER_NAME:
                                // MAKER_NAME and VERSION are answered locally without any device
                                // I/O.
                                ret = "DORVATIX";
                                break;
                            case SystemVariableConst.VERSION:
                                ret = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                                break;
                            // LOCK and OUT are absent from this list, so reading them goes to the
                            // default branch and throws; they are write-only here.
                            case SystemVariableConst.IOUT:
                            case SystemVariableConst.ISET:
                            case SystemVariableConst.NODE:
                            case SystemVariableConst.ERR:
                            case SystemVariableConst.FAU:
                            case SystemVariableConst.FUNMASK:
                            case SystemVariableConst.HEAD:
                            case SystemVariableConst.OCSET:
                            case SystemVariableConst.OVSET:
                            case SystemVariableConst.STS:
                            case SystemVariableConst.UNMASK:
                            case SystemVariableConst.VOUT:
                            case SystemVariableConst.VSET:
                            case SystemVariableConst.IDN:
                            case SystemVariableConst.STB:
                                {
                                    //コマンド文字列から「@」文字を削除
                                    // コマンド文字列に「?」を付加する
                                    string query_cmd = string.Format("{0}?", name.TrimStart('@'));
                                    //IDN, STBは「*」を付加する
                                    if (SystemVariableConst.IDN == name || SystemVariableConst.STB == name)
                                    {
                                        // For example, "@VOUT" becomes "VOUT?", while "@IDN"
                                        // becomes "*IDN?" and "@STB" becomes "*STB?".
                                        query_cmd = query_cmd.Insert(0, "*");
                                    }

                                    // Blocks on the parent's CmdOperator, which FinalConnect must
                                    // already have connected.
                                    string response = parent.CmdOperator.ExecuteGetCommand(query_cmd, null);
                                    if (SystemVariableConst.IDN == name)
                                    {
                                        if (string.IsNullOrWhiteSpace(response))
                                        {
                                            // An empty or whitespace @IDN reply returns null
                                            // directly, skipping the error check at the end.
                                            return ret;
                                        }

                                        // Strips trailing CR and LF, then splits on commas into a
                                        // string array. For example, "A,B,C,D\r\n" gives four
                                        // elements.
                                        ret = response.TrimEnd('\r', '\n').Split(',');

                                    }
                                    else
                                    {
                                        // Other replies are trimmed; null or empty replies are
                                        // passed through unchanged.
                                        ret = (string.IsNullOrEmpty(response)) ? response : response.Trim();
                                    }
                                }
                                break;
                            default:
                                error = true;
                                break;
                        }
                    }
                    break;
                // Extension, File, Robot, Task and any other parent type have no readable system
                // variables.
                case ParentObjectType.Extension:
                    error = true;
                    break;
                case ParentObjectType.File:
                    error = true;
                    break;
                case ParentObjectType.Robot:
                    error = true;
                    break;
                case ParentObjectType.Task:
                    error = true;
                    break;
                default:
                    error = true;
                    break;
            }

            // The error flag turns any unmatched branch into NotImplementedException after the
            // switch.
            if (error)
            {
                throw new NotImplementedException();
            }

            return ret;
        }

        /// <summary>
        /// Looks up the user-variable table before the switch, and every branch of the switch marks
        /// an error. A read therefore throws either from the lookup or from the error check below.
        /// </summary>
        private object GetUserVariableValue()
        {
            UserVariableInfo info = GetUserVariableInfo();
            string name = info.Name.ToUpper();
            bool error = false;
            object ret = null;

            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    error = true;
                    break;
                case ParentObjectType.Extension:
                    error = true;
                    break;
                case ParentObjectType.File:
                    error = true;
                    break;
                case ParentObjectType.Robot:
                    error = true;
                    break;
                case ParentObjectType.Task:
                    error = true;
                    break;
                default:
                    error = true;
                    break;
            }

            if (error)
            {
                throw new NotImplementedException();
            }

            return ret;
        }

        /// <summary>
        /// Writable controller variables are sent as a command named after the variable without its
        /// "@". Names that are read-only or unknown throw NotImplementedException.
        /// </summary>
        private void PutSystemVariableValue(object value)
        {
            SystemVariableInfo info = GetSystemVariableInfo();
            string name = info.Name.ToUpper();
            bool error = false;

            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    {
                        CaoManagedProvController parent = this.Parent as CaoManagedProvController;
                        switch (name)
                        {
                            // IOUT, ERR, FAU, STS, VOUT, IDN, STB, MAKER_NAME and VERSION are not
                            // in this list, so writing any of them throws.
                            case SystemVariableConst.ISET:
                            case SystemVariableConst.NODE:
                            case SystemVariableConst.FUNMASK:
                            case SystemVariableConst.HEAD:
                            case SystemVariableConst.LOCK:
                            case SystemVariableConst.OCSET:
                            case SystemVariableConst.OUT:
                            case SystemVariableConst.OVSET:
                            case SystemVariableConst.UNMASK:
                            case SystemVariableConst.VSET:
                                {
                                    // コマンド文字列から@を削除する
                                    string cmd = name.TrimStart('@');

                                    // 16進数の場合は、型変換する
                                    if (SystemVariableConst.FUNMASK == name ||
                                        SystemVariableConst.UNMASK == name)
                                    {
                                        // Only FUNMASK and UNMASK take hexadecimal input. A value
                                        // whose text ends in "H", in any case, is rewritten; other
                                        // values are sent as they are.
                                        if (value != null && value.ToString().ToUpper().EndsWith("H"))
                                        {
                                            string hex = value.ToString().ToUpper();
                                            // For example, "ffH" becomes "FFH" and then "#HFF".
                                            value = string.Format("#H{0}", hex.TrimEnd('H'));
                                        }
                                    }

                                    // The value goes through unconverted except for the hex
                                    // rewrite; for example, @VSET sends command "VSET".
                                    parent.CmdOperator.ExecuteCommand(cmd, value);
                                }
                                break;
                            // Registered names outside the writable list end here and throw.
                            default:
                                error = true;
                                break;
                        }
                    }
                    break;
                case ParentObjectType.Extension:
                    error = true;
                    break;
                case ParentObjectType.File:
                    error = true;
                    break;
                case ParentObjectType.Robot:
                    error = true;
                    break;
                case ParentObjectType.Task:
                    error = true;
                    break;
                default:
                    error = true;
                    break;
            }

            if (error)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Behaves like the user-variable read: the lookup or the error flag makes every write
        /// throw NotImplementedException.
        /// </summary>
        private void PutUserVariableValue(object value)
        {
            UserVariableInfo info = GetUserVariableInfo();
            string name = info.Name.ToUpper();
            bool error = false;

            switch (info.ParentObject)
            {
                case ParentObjectType.Controller:
                    error = true;
                    break;
                case ParentObjectType.Extension:
                    error = true;
                    break;
                case ParentObjectType.File:
                    error = true;
                    break;
                case ParentObjectType.Robot:
                    error = true;
                    break;
                case ParentObjectType.Task:
                    error = true;
                    break;
                default:
                    error = true;
                    break;
            }

            if (error)
            {
                throw new NotImplementedException();
            }
        }
    }
}
