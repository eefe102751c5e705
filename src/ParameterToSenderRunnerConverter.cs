/*
 * Converts between a Parameter and a StandardSendRunner in both directions. ConvertFromParameter
 * builds a looping runner whose header and data come from the parameter's formula input,
 * converting binary text to hex unless the input is already hexadecimal. ConvertFromSendRunner
 * turns a runner's hex header and data back into binary text. ConvertFromParameterLabelData copies
 * only the name, remote flag and interval, and ParameterSender also calls it on each change.
 */
namespace CanSnifferWPF
{
    using Calmelia.CanSnifferFormula;
    using Calmelia.CanSnifferModel;

    public static class ParameterToSenderRunnerConverter
    {
        public static StandardSendRunner ConvertFromParameter(Parameter parameter, IFrameLLCSender frameLLCSender)
        {
            var standardSendRunner = new StandardSendRunner(frameLLCSender);

            if (parameter.FormulaInputItem != null)
            {
                if (parameter.FormulaInputItem.NumberSystem == NumberSystems.Hexadecimal)
                {
                    standardSendRunner.Data = parameter.FormulaInputItem.Data;
                    standardSendRunner.Header = parameter.FormulaInputItem.Header;
                }
                else
                {
                    
                    // Every character other than '0' and '1' becomes '0' before the text is read
                    // as base 2 and written as base 16. For example, "1x01" is read as "1001".
                    var data = ManageBinarySystemNumber(parameter.FormulaInputItem.Data);
                    standardSendRunner.Data = StringConversion.ByteArrayToString(new string(data).StringToByteArray(2, false), 16);

                    // A single trailing 'b' is removed from the header before cleaning, so it does
                    // not turn into an extra 0 bit.
                    var header = parameter.FormulaInputItem.Header.EndsWith('b'.ToString()) ? parameter.FormulaInputItem.Header.Substring(0, parameter.FormulaInputItem.Header.Length - 1) : parameter.FormulaInputItem.Header;
                    var headerBinary = ManageBinarySystemNumber(header);
                    standardSendRunner.Header = StringConversion.ByteArrayToString(new string(headerBinary).StringToByteArray(2, false), 16);
                }
            }


            ConvertFromParameterLabelData(parameter, standardSendRunner);

            // Loop is set, so the view models' send commands toggle IsRunning for this runner
            // rather than sending once.
            standardSendRunner.Loop = true;

            return standardSendRunner;
        }

        public static void ConvertFromParameterLabelData(Parameter parameter, StandardSendRunner standardSendRunner)
        {
            standardSendRunner.Comment = parameter.Name;
            // A missing FormulaInputItem counts as not remote, while SendingOptions is read
            // without a null check.
            standardSendRunner.Remote = parameter.FormulaInputItem != null && parameter.FormulaInputItem.Remote;
            standardSendRunner.TimeInterval = parameter.SendingOptions.TimeInterval;
        }

        private static char[] ManageBinarySystemNumber(string numberBinarySystem)
        {
        char[] array = numberBinarySystem.ToCharArray();
        for (int i = 0; i < array.Length; i++)
        {
          if (array[i] != '0' && array[i] != '1')
          {
            array[i] = '0';
          }
        }
        return array;
      }

        public static Parameter ConvertFromSendRunner(StandardSendRunner standardSendRunner)
        {
            var parameter = new Parameter { FormulaInputItem = new FormulaInputItem(false) };

            parameter.FormulaInputItem.Data = StringConversion.ByteArrayToString(standardSendRunner.Data.StringToByteArray(16, false), 2);

            parameter.FormulaInputItem.Header = StringConversion.ByteArrayToString(standardSendRunner.Header.StringToByteArray(16, false), 2);

            parameter.FormulaInputItem.Remote = standardSendRunner.Remote;
            parameter.SendingOptions.TimeInterval = standardSendRunner.TimeInterval;
            parameter.Name = standardSendRunner.Comment;

            return parameter;
        }
    }
}
