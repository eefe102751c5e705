/*
 * Variables in frame data. Bit i of the data is bit (7 - i % 8) of byte i / 8, so bit 0 is the
 * most significant bit of the first byte, as the parameter editor numbers them. A variable's bits
 * are split where they cross bytes; BigEndian joins the parts in data order, LittleEndian joins
 * them last byte first (bits 0..15 of 12 34 are 0x1234 and 0x3412).
 * In a hex data pattern a letter that is no hex digit stands for one digit (4 bits) of the
 * variable of that name, most significant first: "%% nn" puts n in the second byte ('%' is any
 * one digit). After an any-run wildcard ('?') places are unknown, so no letter there is a variable.
 */
namespace Calmelia.CanSnifferFormula
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static class DataBits
    {
        public static Type ToType(UserVariableConfig.TypesEnum type)
        {
            switch (type)
            {
                case UserVariableConfig.TypesEnum.SByte: return typeof(sbyte);
                case UserVariableConfig.TypesEnum.UInt16: return typeof(ushort);
                case UserVariableConfig.TypesEnum.Int16: return typeof(short);
                case UserVariableConfig.TypesEnum.UInt32: return typeof(uint);
                case UserVariableConfig.TypesEnum.Int32: return typeof(int);
                case UserVariableConfig.TypesEnum.UInt64: return typeof(ulong);
                case UserVariableConfig.TypesEnum.Int64: return typeof(long);
                case UserVariableConfig.TypesEnum.Float: return typeof(float);
                case UserVariableConfig.TypesEnum.Double: return typeof(double);
                default: return typeof(byte);
            }
        }

        public static Variable ToVariable(UserVariableConfig config)
        {
            bool placed = config.StartBit >= 0 && config.EndBit >= config.StartBit;
            return new Variable
            {
                Name = config.Name,
                Type = ToType(config.Type),
                StartBit = config.StartBit,
                Lenght = placed ? Math.Min(config.EndBit - config.StartBit + 1, 64) : 0,
                Endian = config.Endian,
                Value = config.Value
            };
        }

        /// <summary>
        /// The variables named by letters of a hex data pattern.
        /// </summary>
        public static IEnumerable<Variable> PatternVariables(string pattern)
        {
            var digits = new Dictionary<char, List<int>>();
            int position = 0;
            foreach (char c in pattern ?? string.Empty)
            {
                if (c == '?')
                    break;
                if (IsPatternLetter(c))
                {
                    if (!digits.ContainsKey(c))
                        digits[c] = new List<int>();
                    digits[c].Add(position);
                }
                if (char.IsLetterOrDigit(c) || c == '%')
                    position++;
            }
            foreach (var pair in digits)
            {
                int lenght = Math.Min((pair.Value.Last() - pair.Value.First() + 1) * 4, 64);
                yield return new Variable
                {
                    Name = pair.Key.ToString(),
                    StartBit = pair.Value.First() * 4,
                    Lenght = lenght,
                    Endian = EndianEnum.BigEndian,
                    Type = lenght <= 8 ? typeof(byte) : lenght <= 16 ? typeof(ushort) : lenght <= 32 ? typeof(uint) : typeof(ulong)
                };
            }
        }

        /// <summary>
        /// The hex data pattern with its variable letters turned into the one-digit wildcard.
        /// </summary>
        public static string PatternWithoutVariables(string pattern, char oneDigit)
        {
            return new string((pattern ?? string.Empty).Select(c => IsPatternLetter(c) ? oneDigit : c).ToArray());
        }

        private static bool IsPatternLetter(char c)
        {
            return char.IsLetter(c) && !Uri.IsHexDigit(c);
        }

        /// <summary>
        /// The variable's value read from data as its type; null when it has no place or its bits
        /// are not all in data.
        /// </summary>
        public static object Read(byte[] data, Variable variable)
        {
            if (variable.Lenght <= 0 || variable.StartBit < 0 || data == null || variable.StartBit + variable.Lenght > data.Length * 8)
                return null;
            ulong raw = 0;
            foreach (var part in Parts(variable))
                for (int i = part.Item1; i < part.Item1 + part.Item2; i++)
                    raw = (raw << 1) | (uint)((data[i / 8] >> (7 - i % 8)) & 1);
            return FromRaw(raw, variable.Type, variable.Lenght);
        }

        /// <summary>
        /// Writes value, converted to the variable's type, into its bits; false when they are not all in data.
        /// </summary>
        public static bool Write(byte[] data, Variable variable, double value)
        {
            if (variable.Lenght <= 0 || variable.StartBit < 0 || variable.StartBit + variable.Lenght > data.Length * 8)
                return false;
            ulong raw = ToRaw(value, variable.Type, variable.Lenght);
            int bit = variable.Lenght;
            foreach (var part in Parts(variable))
                for (int i = part.Item1; i < part.Item1 + part.Item2; i++)
                {
                    bit--;
                    int mask = 1 << (7 - i % 8);
                    data[i / 8] = (byte)(((raw >> bit) & 1) != 0 ? data[i / 8] | mask : data[i / 8] & ~mask);
                }
            return true;
        }

        /// <summary>
        /// The variable's bits as (first bit, count) per data byte, most significant part first.
        /// </summary>
        private static List<Tuple<int, int>> Parts(Variable variable)
        {
            var parts = new List<Tuple<int, int>>();
            int end = variable.StartBit + variable.Lenght;
            for (int bit = variable.StartBit; bit < end;)
            {
                int count = Math.Min((bit / 8 + 1) * 8, end) - bit;
                parts.Add(Tuple.Create(bit, count));
                bit += count;
            }
            if (variable.Endian == EndianEnum.LittleEndian)
                parts.Reverse();
            return parts;
        }

        /// <summary>
        /// Floating point types take the bits as they are only at their full width (32 or 64 bits);
        /// a narrower field is read as a whole number.
        /// </summary>
        private static object FromRaw(ulong raw, Type type, int lenght)
        {
            unchecked
            {
                if (type == typeof(float))
                    return lenght == 32 ? BitConverter.ToSingle(BitConverter.GetBytes((uint)raw), 0) : (float)raw;
                if (type == typeof(double))
                    return lenght == 64 ? BitConverter.Int64BitsToDouble((long)raw) : (double)raw;
                if (type == typeof(sbyte)) return (sbyte)(byte)raw;
                if (type == typeof(ushort)) return (ushort)raw;
                if (type == typeof(short)) return (short)(ushort)raw;
                if (type == typeof(uint)) return (uint)raw;
                if (type == typeof(int)) return (int)(uint)raw;
                if (type == typeof(ulong)) return raw;
                if (type == typeof(long)) return (long)raw;
                return (byte)raw;
            }
        }

        private static ulong ToRaw(double value, Type type, int lenght)
        {
            unchecked
            {
                if (type == typeof(float) && lenght == 32)
                    return BitConverter.ToUInt32(BitConverter.GetBytes((float)value), 0);
                if (type == typeof(double) && lenght == 64)
                    return (ulong)BitConverter.DoubleToInt64Bits(value);
                double rounded = Math.Round(value);
                ulong raw = rounded < 0 ? (ulong)(long)rounded : (ulong)rounded;
                return lenght >= 64 ? raw : raw & ((1UL << lenght) - 1);
            }
        }
    }
}
