namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Module의 Parameter 표시 방식 정의
    /// </summary>
    public enum DisplayMode
    {
        Converted,      //변환된 값
        Decimal,        //10진수
        HexaDecimal,    //16진수
    }
}
