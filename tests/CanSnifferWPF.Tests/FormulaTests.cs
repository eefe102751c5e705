using Calmelia.CanSnifferFormula;
using Calmelia.CanSnifferModel;
using Xunit;

namespace CanSnifferWPF.Tests
{
    // Jobs M1, Q5, Q6, D5: formulas computing values from frames and frames from values.
    // The receive item, endian and saver tests wait for the frames branch's comparer factories.
    public class FormulaTests
    {
        [Fact]
        public void TransmitItemWritesTheOutputFormulaOfTheUserInputIntoItsBits()
        {
            var item = new FormulaInputItem(false) { Header = "11111101000b", Data = "00010010%%%%%%%%", Remote = true };
            item.AddVariable().Mode = UserVariableConfig.VariableModes.UserInput;
            var output = item.AddVariable("N");
            output.Mode = UserVariableConfig.VariableModes.Output;
            output.AdditionalInfo = "n*10";
            output.StartBit = 8;
            output.EndBit = 15;
            item.UserVariablesConfig.First(x => x.Name == "n").Value = 5.0;

            var calculation = new FormulaTransmitFrameCalculationItem(item);
            Assert.True(calculation.CalculateValue());

            var frame = (FrameCanData)calculation.FormulaValueItem.Value;
            Assert.Equal(new byte[] { 0xE8, 0x07 }, frame.Header);
            Assert.Equal(new byte[] { 0x12, 50 }, frame.Data);
            Assert.True(frame.Remote);
            Assert.False(calculation.CurrentModule.Error);
        }

        [Fact]
        public void FormulaWithASyntaxErrorIsReported()
        {
            var item = new FormulaInputItem(false);
            item.AddVariable().Mode = UserVariableConfig.VariableModes.SystemInput;
            var factory = new StandardInterpreterFactoryWithVariablesConfigs();
            var args = new object[] { item.NumberSystem, item.UserVariablesConfig };

            Assert.Null(factory.Create("(n*2", "", args));
            Assert.True(factory.LastCreationError);
            Assert.False(string.IsNullOrEmpty(factory.LastCreationErrorMessage));

            Assert.Equal(-4.0, factory.Create("-(n + 1) * 2 / 1", "", args).Calculate(new[] { new Variable { Name = "n", Value = (byte)1 } }));
            Assert.False(factory.LastCreationError);

            var output = item.AddVariable("N");
            output.Mode = UserVariableConfig.VariableModes.Output;
            output.AdditionalInfo = "n*";
            var transmit = new FormulaTransmitFrameCalculationItem(item);
            Assert.False(transmit.CalculateValue());
            Assert.True(transmit.CurrentModule.Error);
            Assert.False(string.IsNullOrEmpty(transmit.CurrentModule.ErrorMessage));
        }
    }
}
