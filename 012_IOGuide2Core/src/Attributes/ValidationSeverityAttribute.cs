/*
 * Tags a single enum field with a ValidationLevel. The validation-code enums use it to mark some
 * flags as Warning.
 */
using IOGuide2.Core.Models;
using System;

namespace IOGuide2.Core.Attributes
{
    /// <summary>
    /// 유효성 검사 정도를 정의하는 attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ValidationSeverityAttribute : Attribute
    {
        public ValidationLevel Level { get; }

        public ValidationSeverityAttribute(ValidationLevel level)
        {
            Level = level;
        }
    }
}
