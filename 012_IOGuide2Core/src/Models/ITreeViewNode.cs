using Common.SolmetorParam;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// ISolmetorModel의 각 node들의 기반이 되는 Interface
    /// </summary>
    public interface ITreeViewNode
    {
        /// <summary>
        /// node 이름 (CPU, Distributor(n), slot0, slot1, …)
        /// </summary>
        string Name { get; }

        /// <summary>
        /// node 내부 자식 리스트
        /// </summary>
        ISolmetorModule Module { get; }
    }
}
