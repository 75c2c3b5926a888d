// Stand-in for the ORiN2 SDK's managed provider framework (ORiN2.ManagedCaoProvBase), which no registry serves.
// It carries only the calls that the CAO engine makes on a provider: Connect, Disconnect, Execute, AddVariable
// and the name lists, and the registration that RegisterFunction and UnregisterFunction call.
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;

namespace ORiN2.ManagedCaoProvBase
{
    public abstract class CaoManagedProvBase
    {
        public string Name { get; private set; }

        public CaoManagedProvBase Parent { get; private set; }

        protected virtual void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
        }

        protected abstract void DisposeManagedObjects();

        protected abstract void DisposeUnmanagedObjects();

        internal void Initialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            this.Name = bstrName;
            this.Parent = parent;
            this.FinalInitialize(bstrName, bstrOption, parent);
        }
    }

    public abstract class CaoManagedProvMemberBase : CaoManagedProvBase
    {
        public abstract int Attribute { get; }

        public abstract string Help { get; }
    }

    public abstract class CaoManagedProvContainerBase : CaoManagedProvMemberBase
    {
        protected abstract object FinalExecute(string bstrCommand, object vntParam);

        public abstract object get_VariableNames(string bstrOption);

        protected abstract CaoManagedProvVariableBase CreateVariable(string name, string option);

        public object Execute(string bstrCommand, object vntParam)
        {
            return this.FinalExecute(bstrCommand, vntParam);
        }

        public CaoManagedProvVariableBase AddVariable(string bstrName, string bstrOption)
        {
            CaoManagedProvVariableBase variable = this.CreateVariable(bstrName, bstrOption);
            variable.Initialize(bstrName, bstrOption, this);
            return variable;
        }
    }

    public abstract class CaoManagedProvControllerBase : CaoManagedProvContainerBase
    {
        protected abstract void FinalConnect(string bstrName, string bstrOption);

        protected abstract void FinalDisconnect();

        public abstract object get_CommandNames(string bstrOption);

        public abstract object get_ExtensionNames(string bstrOption);

        public abstract object get_FileNames(string bstrOption);

        public abstract object get_RobotNames(string bstrOption);

        public abstract object get_TaskNames(string bstrOption);

        protected abstract CaoManagedProvCommandBase CreateCommand(string name, string option);

        protected abstract CaoManagedProvExtensionBase CreateExtension(string name, string option);

        protected abstract CaoManagedProvFileBase CreateFile(string name, string option);

        protected abstract CaoManagedProvRobotBase CreateRobot(string name, string option);

        protected abstract CaoManagedProvTaskBase CreateTask(string name, string option);

        public void Connect(string bstrName, string bstrOption)
        {
            this.FinalConnect(bstrName, bstrOption);
        }

        public void Disconnect()
        {
            this.FinalDisconnect();
        }

        protected static void RegasmRegisterLocalServer(Type type, string progId, string description)
        {
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progId + @"\CLSID"))
            {
                key.SetValue("", ClsidOf(type));
            }
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + ClsidOf(type)))
            using (RegistryKey progIdKey = key.CreateSubKey("ProgID"))
            {
                key.SetValue("", description);
                progIdKey.SetValue("", progId);
            }
        }

        protected static void RegasmUnregisterLocalServer(Type type)
        {
            Registry.ClassesRoot.DeleteSubKeyTree(Marshal.GenerateProgIdForType(type), false);
            Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + ClsidOf(type), false);
        }

        // The GUID in braces under which register and unregister find the class's key.
        private static string ClsidOf(Type type)
        {
            return type.GUID.ToString("B").ToUpper();
        }
    }

    public abstract class CaoManagedProvVariableBase : CaoManagedProvMemberBase
    {
        public abstract int Microsecond { get; }

        public abstract object Value { get; set; }
    }

    public abstract class CaoManagedProvCommandBase : CaoManagedProvMemberBase
    {
        public abstract void Cancel();

        public abstract object Execute(int lOption);

        public abstract object ID { get; set; }

        public abstract object Parameters { get; set; }

        public abstract int State { get; }

        public abstract int Timeout { get; set; }
    }

    public abstract class CaoManagedProvExtensionBase : CaoManagedProvContainerBase
    {
        public abstract object ID { get; set; }
    }

    public abstract class CaoManagedProvFileBase : CaoManagedProvContainerBase
    {
        public abstract object ID { get; set; }

        public abstract void Copy(string bstrName, string bstrOption);

        public abstract object DateCreated { get; }

        public abstract object DateLastAccessed { get; }

        public abstract object DateLastModified { get; }

        public abstract void Delete(string bstrOption);

        public abstract void Move(string bstrName, string bstrOption);

        public abstract string Path { get; }

        public abstract string Run(string bstrOption);

        public abstract int Size { get; }

        public abstract string Type { get; }

        public abstract object Value { get; set; }

        public abstract object get_FileNames(string bstrOption);

        protected abstract CaoManagedProvFileBase CreateFile(string name, string option);
    }

    public abstract class CaoManagedProvTaskBase : CaoManagedProvContainerBase
    {
        public abstract object ID { get; set; }

        public abstract void Delete(string bstrOption);

        public abstract string FileName { get; }

        public abstract void Start(int lMode, string bstrOption);

        public abstract void Stop(int lMode, string bstrOption);
    }

    public abstract class CaoManagedProvRobotBase : CaoManagedProvContainerBase
    {
        public abstract object ID { get; set; }

        public abstract void Accelerate(int lAxis, float fAccel, float fDecel);

        public abstract void Change(string bstrName);

        public abstract void Chuck(string bstrOption);

        public abstract void Drive(int lNo, float fMov, string bstrOpt);

        public abstract void GoHome();

        public abstract void Halt(string bstrOption);

        public abstract void Hold(string bstrOption);

        public abstract void Move(int lComp, object vntPose, string bstrOpt);

        public abstract void Rotate(object vntRotSuf, float fDeg, object vntPivot, string bstrOpt);

        public abstract void Speed(int lAxis, float fSpeed);

        public abstract void Unchuck(string bstrOption);

        public abstract void Unhold(string bstrOption);
    }

    public abstract class CaoManagedProvMessageBase : CaoManagedProvBase
    {
        public abstract void Clear();

        public abstract void Reply(object vntData);

        public abstract object DateTime { get; }

        public abstract string Description { get; }

        public abstract string Destination { get; }

        public abstract int Number { get; }

        public abstract string Source { get; }

        public abstract object Value { get; }
    }

    public static class ManagedCaoProvUtility
    {
        public static object ConvertDecimalToCy(object value)
        {
            return (value is decimal) ? new CurrencyWrapper((decimal)value) : value;
        }
    }
}
