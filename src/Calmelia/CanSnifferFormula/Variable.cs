/*
 * A variable as an interpreter sees it: its name, its .NET type and bit count (Lenght), its
 * place in the frame data and its current value.
 */
namespace Calmelia.CanSnifferFormula
{
    using System;

    public class Variable
    {
        public Variable()
        {
        }

        public Variable(Variable source)
        {
            Name = source.Name;
            Type = source.Type;
            Lenght = source.Lenght;
            StartBit = source.StartBit;
            Endian = source.Endian;
            Value = source.Value;
        }

        public string Name { get; set; }

        public Type Type { get; set; }

        /// <summary>
        /// The number of bits; 0 when the variable has no place in the data.
        /// </summary>
        public int Lenght { get; set; }

        /// <summary>
        /// The first bit (bit 0 is the most significant bit of the first data byte).
        /// </summary>
        public int StartBit { get; set; }

        public EndianEnum Endian { get; set; }

        public object Value { get; set; }
    }
}
