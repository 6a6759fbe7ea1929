/*
 * Editable integer spec parameter that holds a quantity for one model name, labeled with that name
 * and the localized quantity column text.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Validators;
using IOGuide2.Core.Managers;

namespace IOGuide2.Core.Models
{
  public class InquiryItem : IntSpecParam
  {
    public string ModelName { get; }

    public InquiryItem(string modelName, int quantity, string description)
      : base($"{modelName} - {LanguageManager.This.UI["View.Inquiry.Column.Quantity"]}", quantity)
    {
      // Names that are only whitespace are rejected as well as null ones.
      if (string.IsNullOrWhiteSpace(modelName))
        throw new System.ArgumentNullException(nameof(modelName));

      IsEditable = true;
      ModelName = modelName;
      Description = description;
      Validator = _quantityValidator;
    }

    /// <summary>
    /// One instance is shared by every item; it accepts any quantity from 0 up to int.MaxValue.
    /// </summary>
    private static readonly IValidator _quantityValidator = new IntRangeValidator(0, int.MaxValue, "Int. >= 0");
  }
}
