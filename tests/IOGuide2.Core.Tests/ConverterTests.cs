/*
 * Checks that converters attached to parameters turn raw values into shown text and back,
 * including out-of-range markers, refused input, byte-swapped display and rounding to the nearest
 * step.
 */
using Common.SolmetorParam;
using Common.SolmetorParam.Exceptions;
using IOGuide2.Core.Utilities;
using Xunit;

namespace IOGuide2.Core.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void ByteSwapConverterShowsAndStoresTheSwappedBytes()
        {
            var param = new ByteArrayCommParam("Serial", new byte[] { 0x12, 0x34 }) { Converter = ConverterUtility.Parse("ByteSwap") };

            Assert.Equal("34 12", param.ProjectValue);
            // Writing the shown text back through the converter must undo the swap, so the stored
            // bytes end as they started.
            param.ProjectValue = param.ProjectValue;
            Assert.Equal(new byte[] { 0x12, 0x34 }, param.ProjectRawValue);
        }

        [Fact]
        public void LinearConverterBothWays()
        {
            var converter = (LinearConverter)ConverterUtility.Parse("Linear(1,0,1000,0,100)");
            var param = new ShortCommParam("Offset", 0) { Converter = converter };

            param.ProjectValue = "25.0";
            // 25.0 is a quarter of the shown range 0 to 100, and a quarter of the raw range 0 to
            // 1000 is 250.
            Assert.Equal((short)250, param.ProjectRawValue);
            Assert.Equal("25.0", param.ProjectValue);

            param.ProjectRawValue = 1001;
            // 1001 lies just above the raw top of 1000, so it shows as a marker instead of a
            // number, while shown input above 100 is refused with an exception.
            Assert.Equal("[OVERRUN]", param.ProjectValue);
            Assert.Throws<SolmetorParamException>(() => param.ProjectValue = "100.5");

            // A raw value is checked against the shifted range that the decimal description shows.
            converter.BitShift = 2;
            // 1000 shifted left by 2 bits is 4000, so 4000 is the top of the shifted range and is
            // accepted.
            Assert.Equal(4000, converter.DecConvertBack(param, "4000"));
        }

        [Fact]
        public void ResolutionConverterBothWays()
        {
            var param = new ShortCommParam("Temperature", 0) { Converter = ConverterUtility.Parse("Resolution(1,0.1)") };

            param.ProjectValue = "-12.3";
            // With a step of 0.1, -12.3 is -123 steps.
            Assert.Equal((short)-123, param.ProjectRawValue);
            Assert.Equal("-12.3", param.ProjectValue);

            param.ProjectRawValue = -32768;
            // -32768 is the lowest short value, and it shows as a marker instead of a temperature.
            Assert.Equal("[OPEN or OVER-RANGED]", param.ProjectValue);

            // A value between two steps is stored as the nearest step.
            param.Converter = ConverterUtility.Parse("Resolution(2,0.25)");
            param.ProjectValue = "0.40";
            // 0.40 divided by the step 0.25 is 1.6 steps, which rounds to 2.
            Assert.Equal((short)2, param.ProjectRawValue);
        }
    }
}
