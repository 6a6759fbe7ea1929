using Common.SolmetorParam;
using System.Collections.Generic;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// I/O 최대 크기를 관리하는 Interface
    /// </summary>
    public interface IMaxDataSize
    {
        /// <summary>
        /// MaxSize 속성 이름
        /// </summary>
        string Type { get; }

        /// <summary>
        /// 최대 크기를 구성하는 입력 or 출력 속성
        /// </summary>
        IEnumerable<ISpecParam> Properties { get; }

        /// <summary>
        /// NA Module의 특정 Network에 대한 Validation 수행
        /// </summary>
        /// <param name="naConfigurator"></param>
        void Validate(NAConfigurator naConfigurator);
    }
}
