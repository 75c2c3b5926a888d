//入力インターフェースに関する定義
namespace ConnOptParserEx
{
    /// <summary>
    /// Members get the default values zero to four in listed order, starting at COM.
    /// </summary>
    public enum ConnType
    {
        COM, ETH, TCP, UDP, USB
    }
}
