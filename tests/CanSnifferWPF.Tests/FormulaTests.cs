/*
 * Tests how a formula item turns matching received frames into a value, and a user input into a
 * frame to send. Receive items check the frame's header pattern, read each variable's bit range in
 * its endianness, then evaluate the formula. Transmit items write the output variable's result
 * into the free bits of the data pattern. The tests also save formulas to XML, read them back into
 * another manager, and check how syntax errors are reported.
 */
using System.Xml;
using Calmelia.CanSnifferFormula;
using Calmelia.CanSnifferModel;
using Xunit;

namespace CanSnifferWPF.Tests
{
    // Jobs M1, Q5, Q6, D5: formulas computing values from frames and frames from values.
    public class FormulaTests
    {
        /// <summary>
        /// Builds a receive calculation with the same pattern factories as the filters, so the
        /// item's header is matched by the same rules.
        /// </summary>
        private static FormulaReceiveFrameCalculationItem ReceiveItem(FormulaInputItem item)
        {
            return new FormulaReceiveFrameCalculationItem(new SophisticatedHeaderComparerFactory("%", "?", 'b', 'l'),
                new MartinDataComparerFactory("%", "?"), new StandardInterpreterFactoryWithVariablesConfigs(), item);
        }

        private static FormulaInputItem OneByteFormula()
        {
            // Header 7E8, variable n from bits 0 to 7, value n*2, so a first data byte of 5 gives
            // 10.
            var item = new FormulaInputItem(true) { Header = "7E8", Formula = "n*2", IsUsed = true };
            var n = item.AddVariable();
            n.StartBit = 0;
            n.EndBit = 7;
            return item;
        }

        [Fact]
        public void ReceiveItemComputesOnlyFromFramesWithItsHeader()
        {
            var calculation = ReceiveItem(OneByteFormula());

            calculation.FrameCanData = new FrameCanData(new byte[] { 0xE8, 0x07 }, new byte[] { 0x05 }, FrameSources.In);
            Assert.True(calculation.CalculateValue());
            Assert.Equal(10.0, calculation.FormulaValueItem.Value);

            calculation.FrameCanData = new FrameCanData(new byte[] { 0xE9, 0x07 }, new byte[] { 0x06 }, FrameSources.In);
            // A non-matching header returns false and keeps the earlier value of 10.
            Assert.False(calculation.CalculateValue());
            Assert.Equal(10.0, calculation.FormulaValueItem.Value);
        }

        [Fact]
        public void SixteenBitVariableIsReadInBothEndians()
        {
            // Header 11111101000b is 0x7E8. The sixteen % digits let any two data bytes through.
            var item = new FormulaInputItem(false) { Header = "11111101000b", Data = "%%%%%%%%%%%%%%%%", Formula = "n" };
            var n = item.AddVariable();
            n.StartBit = 0;
            n.EndBit = 15;
            n.Type = UserVariableConfig.TypesEnum.UInt16;
            var calculation = ReceiveItem(item);
            var data = new byte[] { 0x12, 0x34 };

            n.Endian = EndianEnum.LittleEndian;
            // The bytes 12 34 read little-endian give 0x3412 and big-endian give 0x1234. The
            // unconditional call skips the header check.
            Assert.Equal((double)0x3412, calculation.CalculateValueUnconditionally(data));
            n.Endian = EndianEnum.BigEndian;
            Assert.Equal((double)0x1234, calculation.CalculateValueUnconditionally(data));
        }

        [Fact]
        public void FormulasSavedAndReadBackAreTheSame()
        {
            var saved = new FormulaManagerWithObservableCollection(new SophisticatedHeaderComparerFactory("%", "?", 'b', 'l'),
                new MartinDataComparerFactory("%", "?"), new StandardInterpreterFactoryWithVariablesConfigs());
            var original = OneByteFormula();
            original.UserVariablesConfig.Single().Endian = EndianEnum.BigEndian;
            saved.Add(original);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            using (var writer = XmlWriter.Create(path))
            {
                writer.WriteStartElement("config");
                new FormulaManagerXmlSaver(saved, "Formulas").WriteXml(writer);
                writer.WriteEndElement();
            }

            var read = new FormulaManager(new SophisticatedHeaderComparerFactory("%", "?", 'b', 'l'),
                new MartinDataComparerFactory("%", "?"), new StandardInterpreterFactoryWithVariablesConfigs());
            // The manager starts with one item, yet after reading it holds exactly one, the item
            // read back.
            read.Add(new FormulaInputItem(true));
            var document = new XmlDocument();
            document.Load(path);
            File.Delete(path);
            // ReadXml is given the config element, which is the parent of the element WriteXml
            // wrote.
            new FormulaManagerXmlSaver(read, "Formulas").ReadXml(document["config"]);

            var item = read.FormulaItems.Single().FormulaInputItem;
            Assert.Equal((original.Header, original.Data, original.Formula, original.IsUsed, original.NumberSystem),
                         (item.Header, item.Data, item.Formula, item.IsUsed, item.NumberSystem));
            var variable = item.UserVariablesConfig.Single();
            Assert.Equal(("n", 0, 7, EndianEnum.BigEndian), (variable.Name, variable.StartBit, variable.EndBit, variable.Endian));

            // The restored formula must also compute: a 0x7E8 frame carrying the byte 5 gives 10.
            read.GetFrames(this, new FrameReceivedEventArgs<FrameLLC>(new FrameLLC[] { new FrameCanData(new byte[] { 0xE8, 0x07 }, new byte[] { 0x05 }, FrameSources.In) }));
            Assert.Equal(10.0, read.FormulaItems.Single().FormulaValueItem.Value);
        }

        [Fact]
        public void TransmitItemWritesTheOutputFormulaOfTheUserInputIntoItsBits()
        {
            // Data 00010010 fixes the first byte at 0x12, and the eight % bits are left for the
            // output variable.
            var item = new FormulaInputItem(false) { Header = "11111101000b", Data = "00010010%%%%%%%%", Remote = true };
            item.AddVariable().Mode = UserVariableConfig.VariableModes.UserInput;
            var output = item.AddVariable("N");
            output.Mode = UserVariableConfig.VariableModes.Output;
            // Output N = n*10 with the user input n = 5 gives 50, written into bits 8 to 15, the
            // second byte.
            output.AdditionalInfo = "n*10";
            output.StartBit = 8;
            output.EndBit = 15;
            item.UserVariablesConfig.First(x => x.Name == "n").Value = 5.0;

            var calculation = new FormulaTransmitFrameCalculationItem(item);
            Assert.True(calculation.CalculateValue());

            var frame = (FrameCanData)calculation.FormulaValueItem.Value;
            // 0x7E8 comes out low byte first, and the Remote flag is carried over to the frame.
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

            // An unclosed parenthesis yields no interpreter and sets both the error flag and the
            // message.
            Assert.Null(factory.Create("(n*2", "", args));
            Assert.True(factory.LastCreationError);
            Assert.False(string.IsNullOrEmpty(factory.LastCreationErrorMessage));

            // A valid formula clears the flag. With n = 1, -(1 + 1) * 2 / 1 = -4.
            Assert.Equal(-4.0, factory.Create("-(n + 1) * 2 / 1", "", args).Calculate(new[] { new Variable { Name = "n", Value = (byte)1 } }));
            Assert.False(factory.LastCreationError);

            var output = item.AddVariable("N");
            output.Mode = UserVariableConfig.VariableModes.Output;
            // An output formula with a missing operand makes the transmit calculation fail and
            // report the error through CurrentModule.
            output.AdditionalInfo = "n*";
            var transmit = new FormulaTransmitFrameCalculationItem(item);
            Assert.False(transmit.CalculateValue());
            Assert.True(transmit.CurrentModule.Error);
            Assert.False(string.IsNullOrEmpty(transmit.CurrentModule.ErrorMessage));
        }
    }
}
