namespace CaoProv.DORVATIX.VISACOM
{
    /// <summary>親オブジェクトのタイプ</summary>
    public enum ParentObjectType
    {
        /// <summary>
        /// Explicit values fix each type's number, so keep them unchanged when adding entries.
        /// </summary>
        Controller = 0, //  親オブジェクトが CaoController であることを表す。 
        Task = 1,       //  親オブジェクトが CaoTask であることを表す。             
        Robot = 2,      //  親オブジェクトが CaoRobot であることを表す。            
        Extension = 3,  //  親オブジェクトが CaoExtension であることを表す。  
        File = 4,       //  親オブジェクトが CaoFile であることを表す。 
    }
}
