/*
 * Gives each IParam child its owner as Parent. Items that don't implement IParamInternal are
 * stored with no parent change.
 */
namespace Common.SolmetorParam.Collections
{
    // 다른 소유자의 항목도 받는다: 부모를 덮어쓰고, 뺄 때는 아직 내 것일 때만 해제한다
    public class ParamCollection : HierarchicalObservableCollection<IParam, IParam>
    {
        public ParamCollection(IParam owner) : base(owner)
        {
        }

        protected override bool CheckParent(IParam item) => true;

        protected override void SetParent(IParam item)
        {
            if (item is IParamInternal param)
            {
                param.Parent = Owner;
            }
        }

        protected override void ResetParent(IParam item)
        {
            // The Owner check keeps a removal from clearing a parent that another collection set
            // after this one.
            if (item is IParamInternal param && param.Parent == Owner)
            {
                param.Parent = null;
            }
        }
    }
}
