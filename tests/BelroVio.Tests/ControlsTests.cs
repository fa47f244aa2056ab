/*
 * Checks that ValueChangedHandler passes a decimal through unchanged and that the number 13
 * converts to CustomTrackbarStyle.Sunken.
 */
using BelroVio.Controls;
using Xunit;

namespace BelroVio.Tests
{
    public class ControlsTests
    {
        [Fact]
        public void CallersGetExactDecimalsAndFixedStyleNumbers()
        {
            decimal received = 0;
            ValueChangedHandler handler = (sender, value) => received = value;
            handler(this, 0.1m);
            Assert.Equal(0.1m, received);
            Assert.Equal(CustomTrackbarStyle.Sunken, (CustomTrackbarStyle)13);
        }
    }
}
