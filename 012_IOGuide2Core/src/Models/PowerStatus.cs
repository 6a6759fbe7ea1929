namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Power supply 상태 정의
    /// </summary>
    public enum PowerStatus
    {
        None,
        Expansion,      //Expansion Module
        Primary,        //Primary Power
        Redundancy,     //Redundancy Power
    }
}
