namespace Common.SolmetorParam
{
    // 값 없이 하위 파라미터를 묶는 노드
    public class CategoryParam : Param
    {
        public string Icon { get; }

        public CategoryParam(string name, string icon = null) : base(name)
        {
            Icon = icon;
        }
    }
}
