/*
 * Wraps a JSON object in a get-only property and rejects null with ArgumentNullException.
 */
using Newtonsoft.Json.Linq;
using System;

namespace IOGuide2.Models
{
    internal class TempControllerCopyValue
    {
        public JObject Value { get; }

        public TempControllerCopyValue(JObject value)
        {
            Value = value ?? throw new ArgumentNullException(nameof(value));
        }
    }
}
