namespace IOGuide2.Core.Models
{
    /// <summary>
    /// 유효성 검사를 수행하는 개체가 구현해야 하는 Interface
    /// </summary>
    public interface IValidatable
    {
        /// <summary>
        /// Configuration 결과 Valid 상태를 반환한다.
        /// Valid Error 가 1개이상 존재하는 경우 false 그렇지 않으면 true를 반환한다. 사용자는 TreeView상의 Error Node 를 인식하여 수정한다.
        /// </summary>
        bool IsConfigValid { get; }

        /// <summary>
        /// Validation Error가 한 개라도 존재하는 경우 true 반환
        /// </summary>
        bool HasValidationError { get; }

        /// <summary>
        /// IOLevel.Valid, Warning, Error 정보를 갖는다.
        /// </summary>
        ValidationLevel ValidationLevel { get; }
    }
}
