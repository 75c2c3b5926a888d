/*
 * Holds one read-only message record: a number, a value, a timestamp, a description, a source and
 * a destination. Each shorter constructor chains to the six-argument one. The two-argument form
 * stamps the message with DateTime.Now, and every omitted text field becomes string.Empty rather
 * than null. Clear does nothing and Reply throws NotImplementedException, so the object only
 * reports the values it was built with.
 */
using ORiN2.ManagedCaoProvBase;
using System;
using System.Runtime.InteropServices;

namespace CaoProv.DORVATIX.VISACOM
{
    [Serializable]
    [ComVisible(true)]
    [Guid("04286419-d7e3-4d6a-8c57-a91930a1dd5d")]
    [ClassInterface(ClassInterfaceType.None)]
    public class CaoManagedProvMessage : CaoManagedProvMessageBase
    {
        /// <summary>
        /// Set once by the full constructor and only returned by the overriding properties below.
        /// </summary>
        private int _number;
        private object _value;
        private DateTime _datetime;
        private string _description;
        private string _source;
        private string _destination;


        /// <summary>
        /// クラスのインスタンスを初期化します メッセージ読み込みのときに使われます。
        /// </summary>
        /// <param name="number">アラーム番号</param>
        /// <param name="value">アラーム値</param>
        public CaoManagedProvMessage(int number, object value)
            : this(number, value, System.DateTime.Now, string.Empty, string.Empty, string.Empty)
        {

        }

        /// <summary>
        /// クラスのインスタンスを初期化します
        /// </summary>
        /// <param name="number">メッセージ番号</param>
        /// <param name="value">値</param>
        /// <param name="datetime">時刻</param>
        public CaoManagedProvMessage(int number, object value, System.DateTime datetime)
            : this(number, value, datetime, string.Empty, string.Empty, string.Empty)
        {

        }

        /// <summary>
        /// クラスのインスタンスを初期化します
        /// </summary>
        /// <param name="number">メッセージ番号</param>
        /// <param name="value">値</param>
        /// <param name="description">説明</param>
        public CaoManagedProvMessage(int number, object value, System.DateTime datetime, string description)
            : this(number, value, datetime, description, string.Empty, string.Empty)
        {

        }

        /// <summary>
        /// Same as the four-argument form plus a source; the destination becomes string.Empty.
        /// </summary>
        public CaoManagedProvMessage(int number, object value, System.DateTime datetime, string description, string source)
            : this(number, value, datetime, description, source, string.Empty)
        {

        }

        /// <summary>
        /// クラスのインスタンスを初期化します
        /// </summary>
        /// <param name="number">メッセージ番号</param>
        /// <param name="value">値</param>
        /// <param name="description">説明</param>
        /// <param name="source">送信者</param>
        /// <param name="destination">宛先</param>
        public CaoManagedProvMessage(int number, object value, System.DateTime datetime, string description, string source, string destination)
        {
            // All other constructors end here; no field is changed after this point.
            _number = number;
            _value = value;
            _datetime = datetime;
            _description = description;
            _source = source;
            _destination = destination;
        }

        protected override void DisposeManagedObjects()
        {
        }

        protected override void DisposeUnmanagedObjects()
        {
        }

        /// <summary>
        /// Does nothing, because the message has no state to reset.
        /// </summary>
        public override void Clear()
        {
        }

        /// <summary>
        /// Replying is not supported.
        /// </summary>
        public override void Reply(object vntData)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }



        /// <summary>
        /// Returns the stored timestamp boxed as object, as the base property's type requires.
        /// </summary>
        public override object DateTime
        {
            get {return _datetime;}
        }

        public override string Description
        {
            get {return _description;}
        }

        public override string Destination
        {
            get { return _destination; }
        }

        /// <summary>
        /// 型は VT_I4。
        /// </summary>
        public override int Number
        {
            get { return _number; }
        }

        public override string Source
        {
            get { return _source; }
        }

        public override object Value
        {
            get{ return _value;}
        }
    }
}
