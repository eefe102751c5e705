/*
 * Builds the frame of a transmit parameter: the header and data of its FormulaInputItem with any
 * bits ('%', '?') as 0, and each Output variable's bits set to the value of its formula
 * (AdditionalInfo) over the UserInput variables' values (0 while a value is not given).
 * A formula error leaves the last frame in FormulaValueItem and is told in CurrentModule.
 */
namespace Calmelia.CanSnifferFormula
{
    using System;
    using System.Linq;
    using Calmelia.CanSnifferModel;

    public class FormulaTransmitFrameCalculationItem : IDisposable
    {
        public FormulaTransmitFrameCalculationItem(FormulaInputItem formulaInputItem)
        {
            FormulaInputItem = formulaInputItem;
            FormulaValueItem = new FormulaValueItem();
            CurrentModule = new CalculationModule();
        }

        public FormulaInputItem FormulaInputItem { get; private set; }

        /// <summary>
        /// The last frame built (a FrameCanData).
        /// </summary>
        public FormulaValueItem FormulaValueItem { get; private set; }

        public CalculationModule CurrentModule { get; private set; }

        /// <summary>
        /// Builds the frame from the item as it is now; false on an error.
        /// </summary>
        public bool CalculateValue()
        {
            var item = FormulaInputItem;
            bool binary = item.NumberSystem == NumberSystems.Binary;
            byte[] header = binary ? BinaryHeader(item.Header) : HexText(item.Header, true).StringToByteArrayHeader('l');
            byte[] data = binary ? BinaryData(item.Data) : HexText(item.Data, false).StringToByteArray();

            var inputs = item.UserVariablesConfig.Where(x => x.Mode == UserVariableConfig.VariableModes.UserInput && x.Name != null)
                .Select(x => new Variable { Name = x.Name, Value = x.Value ?? 0.0 }).ToList();
            foreach (var output in item.UserVariablesConfig.Where(x => x.Mode == UserVariableConfig.VariableModes.Output))
            {
                string error;
                var interpreter = Interpreter.Parse(output.AdditionalInfo, inputs.Select(x => x.Name), out error);
                if (interpreter == null)
                    return Fail(output.Name + ": " + error);
                double value;
                try
                {
                    value = (double)interpreter.Calculate(inputs);
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                    return Fail(output.Name + ": an input value is not a number.");
                }
                if (double.IsNaN(value) || double.IsInfinity(value))
                    return Fail(output.Name + ": the formula gives no number for these inputs.");
                DataBits.Write(data, DataBits.ToVariable(output), value);
            }

            CurrentModule.Error = false;
            CurrentModule.ErrorMessage = null;
            FormulaValueItem.Value = new FrameCanData(header, data, FrameSources.Out, item.Remote);
            return true;
        }

        private bool Fail(string message)
        {
            CurrentModule.Error = true;
            CurrentModule.ErrorMessage = message;
            return false;
        }

        /// <summary>
        /// "l" + 29 bits + "b", or 11 bits + "b", to header bytes LSB first.
        /// </summary>
        private static byte[] BinaryHeader(string text)
        {
            text = (text ?? string.Empty).Trim();
            bool longHeader = text.StartsWith("l");
            uint value = 0;
            foreach (char c in text.TrimStart('l').TrimEnd('b'))
                value = (value << 1) | (c == '1' ? 1u : 0u);
            return BitConverter.GetBytes(value).Take(longHeader ? 4 : 2).ToArray();
        }

        /// <summary>
        /// One character per bit, in byte order; any bit is 0.
        /// </summary>
        private static byte[] BinaryData(string text)
        {
            text = text ?? string.Empty;
            var data = new byte[(text.Length + 7) / 8];
            for (int i = 0; i < text.Length; i++)
                if (text[i] == '1')
                    data[i / 8] |= (byte)(0x80 >> (i % 8));
            return data;
        }

        /// <summary>
        /// Hex text with wildcards and variable letters as 0 (the header's long mark kept).
        /// </summary>
        private static string HexText(string text, bool header)
        {
            text = (text ?? string.Empty).Trim();
            return new string(text.Select((c, i) => header && i == 0 && c == 'l' ? c
                : c == '?' || c == '%' || (char.IsLetter(c) && !Uri.IsHexDigit(c)) ? '0' : c).ToArray());
        }

        public void Dispose()
        {
        }
    }
}
