/*
 * The formula language: arithmetic over variable names and numbers with + - * /, parentheses and
 * unary minus, e.g. (n - 40) * 0.5. Numbers use '.' as the decimal point. The result is always a
 * double. A factory parses a formula once and reports a syntax error or an unknown name through
 * LastCreationError and LastCreationErrorMessage.
 */
namespace Calmelia.CanSnifferFormula
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public interface IInterpreter
    {
        /// <summary>
        /// The formula's value (a double) for the variables' values, matched by name; a variable
        /// with no value counts as NaN.
        /// </summary>
        object Calculate(IEnumerable<Variable> variables);
    }

    public interface IInterpreterFactory
    {
        /// <summary>
        /// An interpreter of formula over the variables of data; null on an error.
        /// </summary>
        /// <param name="args">The number system of data and the variable configurations.</param>
        IInterpreter Create(string formula, string data, object[] args);

        bool LastCreationError { get; }

        string LastCreationErrorMessage { get; }

        /// <summary>
        /// The variables the last created interpreter reads, without values.
        /// </summary>
        IEnumerable<Variable> Variables { get; }
    }

    /// <summary>
    /// Takes the variables from the configurations (all but Output ones) and, in a hex data
    /// pattern, from the letters that stand for variable digits.
    /// </summary>
    public class StandardInterpreterFactoryWithVariablesConfigs : IInterpreterFactory
    {
        public bool LastCreationError { get; private set; }

        public string LastCreationErrorMessage { get; private set; }

        public IEnumerable<Variable> Variables { get; private set; } = new Variable[0];

        public IInterpreter Create(string formula, string data, object[] args)
        {
            // The first NumberSystems value in args wins. If args is null or holds none, the data
            // is read as hexadecimal.
            var numberSystem = args?.OfType<NumberSystems>().FirstOrDefault() ?? NumberSystems.Hexadecimal;
            var configs = args?.OfType<IEnumerable<UserVariableConfig>>().FirstOrDefault() ?? new UserVariableConfig[0];

            // Output variables and nameless configs are left out, so a formula that names an
            // Output variable fails to parse as an unknown variable.
            var variables = configs.Where(x => x.Mode != UserVariableConfig.VariableModes.Output && x.Name != null)
                .Select(DataBits.ToVariable).ToList();
            // Variables from the data pattern are added only in hexadecimal. A configured variable
            // keeps its name over a pattern variable of the same name.
            if (numberSystem == NumberSystems.Hexadecimal)
                variables.AddRange(DataBits.PatternVariables(data).Where(x => variables.All(v => v.Name != x.Name)));
            // Variables is set before parsing, so it describes the last call even when that call
            // returns null.
            Variables = variables;

            string error;
            IInterpreter interpreter = Interpreter.Parse(formula, variables.Select(x => x.Name), out error);
            // The error flag and message always come from the same Parse call. On success the
            // message is null.
            LastCreationError = interpreter == null;
            LastCreationErrorMessage = error;
            return interpreter;
        }
    }

    /// <summary>
    /// A parsed formula (recursive descent over expression, term, factor).
    /// </summary>
    internal class Interpreter : IInterpreter
    {
        /// <summary>
        /// A tree of closures built once at parse time. It takes the name-to-value map and returns
        /// the formula's double.
        /// </summary>
        private readonly Func<IDictionary<string, double>, double> evaluate;

        private Interpreter(Func<IDictionary<string, double>, double> evaluate)
        {
            this.evaluate = evaluate;
        }

        public object Calculate(IEnumerable<Variable> variables)
        {
            var values = new Dictionary<string, double>();
            // A later variable with the same name overwrites an earlier one. Values are converted
            // with the invariant culture, so a string "1.5" reads as 1.5. Every name the formula
            // uses must be among the variables, or the lookup in the closure finds no key.
            foreach (var variable in variables)
                values[variable.Name] = variable.Value == null ? double.NaN : Convert.ToDouble(variable.Value, CultureInfo.InvariantCulture);
            // The double is returned boxed as object.
            return evaluate(values);
        }

        /// <summary>
        /// The interpreter of formula, or null with the reason in error.
        /// </summary>
        public static Interpreter Parse(string formula, IEnumerable<string> names, out string error)
        {
            // A null formula is parsed as empty and so reports "The formula is empty.". The names
            // go into a HashSet, so duplicate names do no harm.
            var parser = new Parser(formula ?? string.Empty, new HashSet<string>(names));
            try
            {
                // Leading spaces are skipped first, so a formula of only spaces also counts as
                // empty.
                parser.SkipSpaces();
                if (parser.AtEnd)
                    throw new FormatException("The formula is empty.");
                var evaluate = parser.Expression();
                // Expression stops at the first character it cannot continue with. For "n 5" it
                // stops at '5', and the error reads "Unexpected '5' at position 3.".
                if (!parser.AtEnd)
                    throw new FormatException(parser.Unexpected());
                error = null;
                return new Interpreter(evaluate);
            }
            catch (FormatException e)
            {
                // Only FormatException is turned into an error message. Any other exception
                // reaches the caller.
                error = e.Message;
                return null;
            }
        }

        /// <summary>
        /// The position only moves forward. Every successful step leaves it past any trailing
        /// spaces, so each method starts on a non-space character or at the end.
        /// </summary>
        private class Parser
        {
            private readonly string text;
            private readonly HashSet<string> names;
            private int position;

            public Parser(string text, HashSet<string> names)
            {
                this.text = text;
                this.names = names;
            }

            public bool AtEnd => position >= text.Length;

            public void SkipSpaces()
            {
                while (!AtEnd && char.IsWhiteSpace(text[position]))
                    position++;
            }

            public string Unexpected()
            {
                // Positions in messages count from 1.
                return AtEnd
                    ? "The formula ends too early."
                    : string.Format(CultureInfo.InvariantCulture, "Unexpected '{0}' at position {1}.", text[position], position + 1);
            }

            /// <summary>
            /// Consumes c and the spaces after it. On no match the position is unchanged, so the
            /// caller can try another character.
            /// </summary>
            private bool Take(char c)
            {
                if (AtEnd || text[position] != c)
                    return false;
                position++;
                SkipSpaces();
                return true;
            }

            public Func<IDictionary<string, double>, double> Expression()
            {
                var left = Term();
                while (true)
                {
                    // Copying left into l is needed because the lambda captures the variable
                    // itself. Capturing left directly would make the new closure call itself once
                    // left is reassigned. The loop makes the operators left-associative: "10 - 4 -
                    // 3" gives (10-4)-3 = 3.
                    var l = left;
                    if (Take('+'))
                    {
                        var r = Term();
                        left = v => l(v) + r(v);
                    }
                    else if (Take('-'))
                    {
                        var r = Term();
                        left = v => l(v) - r(v);
                    }
                    else
                        return left;
                }
            }

            private Func<IDictionary<string, double>, double> Term()
            {
                // Term is called from Expression, so * and / bind tighter than + and -. "1 + 2 *
                // 3" gives 7.
                var left = Factor();
                while (true)
                {
                    var l = left;
                    if (Take('*'))
                    {
                        var r = Factor();
                        left = v => l(v) * r(v);
                    }
                    else if (Take('/'))
                    {
                        var r = Factor();
                        // Division by zero follows double arithmetic and yields infinity or NaN
                        // rather than an exception.
                        left = v => l(v) / r(v);
                    }
                    else
                        return left;
                }
            }

            private Func<IDictionary<string, double>, double> Factor()
            {
                // Unary minus recurses into Factor, so it binds tighter than * and may repeat.
                // "--5" gives 5, and "-a*b" gives (-a)*b.
                if (Take('-'))
                {
                    var operand = Factor();
                    return v => -operand(v);
                }
                if (Take('('))
                {
                    var inner = Expression();
                    // At the end of the text the message names the missing ')'; otherwise it names
                    // the character found instead.
                    if (!Take(')'))
                        throw new FormatException(AtEnd ? "A ')' is missing." : Unexpected());
                    return inner;
                }
                // A formula that stops after an operator lands here: "5+" reports "The formula
                // ends too early.".
                if (AtEnd)
                    throw new FormatException(Unexpected());
                int start = position;
                if (char.IsDigit(text[position]) || text[position] == '.')
                {
                    // Digits and dots are taken greedily. "1.2.3" is then rejected by TryParse as
                    // "'1.2.3' is not a number.". AllowDecimalPoint accepts ".5" as 0.5 but allows
                    // no sign or exponent.
                    while (!AtEnd && (char.IsDigit(text[position]) || text[position] == '.'))
                        position++;
                    double number;
                    if (!double.TryParse(text.Substring(start, position - start), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
                        throw new FormatException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a number.", text.Substring(start, position - start)));
                    SkipSpaces();
                    // The number is parsed once and the closure returns it as a constant.
                    return v => number;
                }
                if (char.IsLetter(text[position]) || text[position] == '_')
                {
                    // A name starts with a letter or '_' and may go on with letters, digits and
                    // '_'. Names are matched case-sensitively by the HashSet's default comparer.
                    while (!AtEnd && (char.IsLetterOrDigit(text[position]) || text[position] == '_'))
                        position++;
                    string name = text.Substring(start, position - start);
                    if (!names.Contains(name))
                        throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Unknown variable '{0}'.", name));
                    SkipSpaces();
                    // The value is looked up by name each time the formula is calculated.
                    return v => v[name];
                }
                // Any other character, such as '#' or ')', is reported as unexpected at its
                // position.
                throw new FormatException(Unexpected());
            }
        }
    }
}
