/*
 * Supplies the provider's task object. get_VariableNames lists the entries of
 * CaoManagedProvController's static systemVariableMap whose ParentObject is Task. CreateVariable
 * hands back a new CaoManagedProvVariable for any requested name. The disposal hooks are empty
 * because the class keeps no fields of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ORiN2.ManagedCaoProvBase;

namespace CaoProv.DORVATIX.VISACOM
{
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CaoManagedProvTask : CaoManagedProvTaskBase
    {
        /// <summary>
        /// Parameterless constructor that passes straight to the base and sets nothing.
        /// </summary>
        public CaoManagedProvTask()
            : base()
        {
        }

        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Empty because the class holds no managed or unmanaged fields that would need releasing.
        /// </summary>
        protected override void DisposeManagedObjects()
        {
        }

        protected override void DisposeUnmanagedObjects()
        {
        }

        public override int Attribute
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override void Delete(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        protected override object FinalExecute(string bstrCommand, object vntParam)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override string FileName
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override string Help
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override object ID
        {
            get
            {
                throw new NotImplementedException("The method or operation is not implemented.");
            }
            set
            {
                throw new NotImplementedException("The method or operation is not implemented.");
            }
        }

        public override void Start(int lMode, string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override void Stop(int lMode, string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Same filter as the file and extension objects, testing for Task. Names keep the map's
        /// key order, and an empty array results when no key belongs to Task. Duplicate Name values
        /// on distinct keys appear more than once in the result.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> variableNames = new List<string>();
            foreach (SystemVariableInfo varinfo in
                                CaoManagedProvController.systemVariableMap.Keys)
            {
                if (varinfo.ParentObject == ParentObjectType.Task)
                {
                    variableNames.Add(varinfo.Name);
                }
            }
            return variableNames.ToArray();
        }

        /// <summary>
        /// The name and option arguments are ignored, so every task variable object starts out
        /// identical.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
    }
}
