/*
 * Three one-way XAML converters turn state into display text. One builds the project status line
 * from a name and two flags. The other two render validation-code flags as localized messages,
 * either as a dash-prefixed list with one item per line or as a single comma-separated line. Each
 * returns null when its input is not of the expected type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using IOGuide2.Core.Managers;
using IOGuide2.Core.Models;
using IOGuide2.Managers;

namespace IOGuide2.ValueConverters
{
    internal class ProjectStatusConverter : MultiValueConverterMarkupExtension<ProjectStatusConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The values must arrive as the name, the monitoring flag and the sync flag, in that
            // order; a value of any other type yields null.
            if (values[0] is string projectName)
            {
                if (values[1] is bool isMonitoring &&
                    values[2] is bool isSyncMode)
                {
                    var states = new List<string>();

                    if (isMonitoring)
                    {
                        states.Add(LanguageManager.This.UI["View.StatusBar.TextBlock.Monitoring"]);
                    }
                    if (isSyncMode)
                    {
                        states.Add(LanguageManager.This.UI["View.StatusBar.TextBlock.SyncMode"]);
                    }

                    // Ready is shown only when neither flag is set. For example, name "Plant" with
                    // both flags true gives "Plant - " followed by the Monitoring and SyncMode
                    // texts joined by ", ". With both flags false it gives "Plant - " followed by
                    // the Ready text.
                    if (!states.Any())
                    {
                        states.Add(LanguageManager.This.UI["View.StatusBar.TextBlock.Ready"]);
                    }

                    return $"{projectName} - {string.Join(", ", states)}";
                }
            }

            return null;
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }

    public class ValidationMessageConverter : ValueConverterMarkupExtension<ValidationMessageConverter>
    {
        static readonly string s_prefix = "- ";

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<string> messages = null;
            // Only the two validation-code types are handled; any other value leaves messages
            // null, so the converter returns null.
            if (value is NAValidationCodes naCodes)
            {
                messages = LanguageManager.This.GetValidationFlags(LanguageManager.This.Message, naCodes).Values.ToList();
            }
            else if (value is IOValidationCodes ioCodes)
            {
                messages = LanguageManager.This.GetValidationFlags(LanguageManager.This.Message, ioCodes).Values.ToList();
            }

            if (messages != null)
            {
                // Each message gets "- " prefixed, so two messages A and B become "- A" and "- B"
                // on separate lines.
                messages = messages.Select(s => s.Insert(0, s_prefix)).ToList();

                return string.Join(Environment.NewLine, messages);
            }

            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }

    public class ValidationErrorConverter : ValueConverterMarkupExtension<ValidationErrorConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<string> messages = null;
            if (value is NAValidationCodes naCodes)
            {
                messages = LanguageManager.This.GetValidationFlags(LanguageManager.This.Message, naCodes).Values.ToList();
            }
            else if (value is IOValidationCodes ioCodes)
            {
                messages = LanguageManager.This.GetValidationFlags(LanguageManager.This.Message, ioCodes).Values.ToList();
            }

            if (messages != null)
            {
                // Uses the same lookup as ValidationMessageConverter but joins the messages on one
                // line, so A and B become "A, B".
                return string.Join(", ", messages);
            }

            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
