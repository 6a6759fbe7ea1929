/*
 * Holds a field-power voltage and an optional voltage range, which stays null when none is given.
 */
namespace IOGuide2.Core.Models
{
    public class FieldPower
    {
        public int Voltage { get; }

        public FloatRange VoltageRange { get; }

        public FieldPower(int voltage, FloatRange voltageRange = null)
        {
            Voltage = voltage;
            VoltageRange = voltageRange;
        }
    }
}
