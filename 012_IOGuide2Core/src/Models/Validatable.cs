using CommunityToolkit.Mvvm.ComponentModel;
using IOGuide2.Core.Extensions;
using System;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// Validatable과 관련된 추상 Model Class입니다.
    /// </summary>
    public abstract class Validatable<TValidationCodes> : ObservableObject, IValidatable where TValidationCodes : Enum
    {
        private TValidationCodes _validationError;

        /// <summary>
        /// 설정이 유효한 상태인지에 대한 여부
        /// </summary>
        public bool IsConfigValid => ValidationLevel == ValidationLevel.Valid;

        /// <summary>
        /// Validation Result에 Error가 있는지에 대한 여부
        /// </summary>
        public bool HasValidationError => ValidationLevel == ValidationLevel.Error;
        public ValidationLevel ValidationLevel => ValidationError.GetHighestLevel();

        /// <summary>
        /// Validation 에러 정보를 관리하는 Result입니다.
        /// </summary>
        public TValidationCodes ValidationError
        {
            get => _validationError;
            internal set
            {
                if (SetProperty(ref _validationError, value))
                {
                    OnPropertyChanged(nameof(IsConfigValid));
                    OnPropertyChanged(nameof(ValidationLevel));
                    OnPropertyChanged(nameof(HasValidationError));
                }
            }
        }

    }
}
