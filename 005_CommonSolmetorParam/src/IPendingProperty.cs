namespace Common.SolmetorParam
{
    // 재시작 후 적용되는 설정
    public interface IPendingProperty
    {
    }
}
