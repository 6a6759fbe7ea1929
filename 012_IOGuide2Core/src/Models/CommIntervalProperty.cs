using Common.SolmetorParam;
using Common.SolmetorParam.Validators;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// [유틸리티 클래스] 값 변경 허용 범위가 50~10,000이고 기본값이 100인 CommInterval 프로퍼티
    /// </summary>
    public class CommIntervalProperty : IntSpecParam
    {
        #region <<< Fields >>>

        private static readonly IntRangeValidator s_validator = new IntRangeValidator(50, 10000);

        #endregion

        #region <<< Constructors >>>

        /// <summary>
        /// CommIntervalProperty 클래스의 새 인스턴스를 호출합니다.
        /// </summary>
        /// <param name="commInterval">현재 값</param>
        public CommIntervalProperty(int commInterval)
            : base(SingletonBase<LanguageManager>.This.UI["Model.Project.Property.CommInterval.Name"], commInterval)
        {
            IsEditable = true;
            Validator = s_validator;
        }

        #endregion
    }
}
