/*
 * Supplies the provider's file object. get_VariableNames filters the shared systemVariableMap of
 * CaoManagedProvController down to the entries whose ParentObject is File. CreateFile and
 * CreateVariable return new, default-constructed CaoManagedProvFile and CaoManagedProvVariable
 * objects whatever name is requested. As a result, every nested file is built from this same
 * class. The variable names offered at each level of the hierarchy all come from the one static
 * table, selected by its ParentObject value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ORiN2.ManagedCaoProvBase;

namespace CaoProv.DORVATIX.VISACOM
{
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CaoManagedProvFile : CaoManagedProvFileBase
    {
        /// <summary>
        /// Parameterless so that CreateFile below can build child files; it passes straight to the
        /// base constructor and sets no state.
        /// </summary>
        public CaoManagedProvFile()
               : base()
        {
        }

        protected override void FinalInitialize(string bstrName, string bstrOption, CaoManagedProvBase parent)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Both disposal hooks are empty because the class declares no fields to release, managed
        /// or unmanaged.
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

        public override void Copy(string bstrName, string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override object DateCreated
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override object DateLastAccessed
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override object DateLastModified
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

        public override void Move(string bstrName, string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override string Path
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override string Run(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public override int Size
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override string Type
        {
            get { throw new NotImplementedException("The method or operation is not implemented."); }
        }

        public override object Value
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

        public override object get_FileNames(string bstrOption)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Builds the list with the same filter as the extension and task objects, differing only
        /// in the ParentObject value tested. For example, a map whose keys have parents File, Task
        /// and File yields a two-element array, in map order. The method returns an empty array
        /// when no key belongs to File. It returns a string array rather than the list so the
        /// result can travel back as a plain object.
        /// </summary>
        public override object get_VariableNames(string bstrOption)
        {
            List<string> variableNames = new List<string>();
            foreach (SystemVariableInfo varinfo in
                                CaoManagedProvController.systemVariableMap.Keys)
            {
                if (varinfo.ParentObject == ParentObjectType.File)
                {
                    variableNames.Add(varinfo.Name);
                }
            }
            return variableNames.ToArray();
        }

        /// <summary>
        /// Each child file is again a CaoManagedProvFile and behaves exactly like its parent. The
        /// requested name and option are not forwarded, so the child does not receive them from
        /// this call.
        /// </summary>
        protected override CaoManagedProvFileBase CreateFile(string name, string option)
        {
            return new CaoManagedProvFile();
        }

        /// <summary>
        /// Variables under a file are the same type as those under the controller-level objects.
        /// The name and option arguments are not passed on to the new object.
        /// </summary>
        protected override CaoManagedProvVariableBase CreateVariable(string name, string option)
        {
            return new CaoManagedProvVariable();
        }
    }
}
