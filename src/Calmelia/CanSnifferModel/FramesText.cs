/*
 * Frames as text lines (copy, save, script) and back (load). A line is
 *   [direction mark] [time<TAB>] header<TAB>data
 * with the header's value in hex, most significant digit first, marked "l" for 29 bits, the data
 * bytes in hex separated by spaces (a remote frame has "R" for data), and the time as h:mm:ss.fff
 * (see DisplayManagement.TimeText). The terminal writes the time since the previous frame (DT);
 * the loader sums these back into T, so a saved file loads with the times it was saved with.
 */
namespace Calmelia.CanSnifferModel
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Calmelia.CanSnifferModel.DisplayManagement;

    public interface IFrameLLCStringParser
    {
        /// <summary>
        /// The frame as one line (no line end); false for frames it cannot write.
        /// </summary>
        bool TryParse(FrameLLC frame, out string text);
    }

    /// <summary>
    /// header TAB data.
    /// </summary>
    public class StandardFrameLLCStringParser : IFrameLLCStringParser
    {
        public bool TryParse(FrameLLC frame, out string text)
        {
            text = null;
            if (!(frame is FrameCanData canData) || canData.Header == null)
                return false;
            string header = (canData.IsLongHeader ? "l" : string.Empty)
                + Comparers.HeaderPatternComparer.HeaderDigits(canData.Header, false, canData.IsLongHeader);
            string data = canData.Remote ? "R" : StringConversion.ByteArrayToString(canData.Data ?? new byte[0], " ", 16);
            text = header + "\t" + data;
            return true;
        }
    }

    /// <summary>
    /// Puts the time under the key (double ms) before the inner text, at the chosen precision; the
    /// column stays empty for a frame without it.
    /// </summary>
    public class FrameLLCWithTimeParser : IFrameLLCStringParser
    {
        private readonly IFrameLLCStringParser parser;
        private readonly string timeKey;

        public FrameLLCWithTimeParser(IFrameLLCStringParser parser, string timeKey, TimePrecisions timePrecision)
        {
            this.parser = parser;
            this.timeKey = timeKey;
            TimePrecision = timePrecision;
        }

        public TimePrecisions TimePrecision { get; set; }

        public bool TryParse(FrameLLC frame, out string text)
        {
            if (!parser.TryParse(frame, out text))
                return false;
            string time = frame is FrameCanDataDecorator decorator
                && decorator.AdditionalProperties.TryGetValue(timeKey, out object value) && value is double milliseconds
                ? TimeText.Format(milliseconds, TimePrecision)
                : string.Empty;
            text = time + "\t" + text;
            return true;
        }
    }

    /// <summary>
    /// Puts the direction's prefix before the inner text: the first for In, the second for Out.
    /// </summary>
    public class FrameStringParserSourceDecorator : IFrameLLCStringParser
    {
        private readonly IFrameLLCStringParser parser;
        private readonly string inPrefix;
        private readonly string outPrefix;

        public FrameStringParserSourceDecorator(IFrameLLCStringParser parser, string inPrefix, string outPrefix)
        {
            this.parser = parser;
            this.inPrefix = inPrefix;
            this.outPrefix = outPrefix;
        }

        public bool TryParse(FrameLLC frame, out string text)
        {
            if (!parser.TryParse(frame, out text))
                return false;
            if (frame is FrameCanData canData)
                text = (canData.FrameSource == FrameSources.Out ? outPrefix : inPrefix) + text;
            return true;
        }
    }

    /// <summary>
    /// Writes every frame of the pages, one line each.
    /// </summary>
    public class FrameLLCSaver
    {
        private readonly IFrameLLCStringParser parser;

        public FrameLLCSaver(IFrameLLCStringParser parser)
        {
            this.parser = parser;
        }

        public void Save(string fileName, IEnumerable<Page<FrameLLC>> pages)
        {
            using (var writer = new StreamWriter(fileName))
            {
                foreach (var page in pages.ToList())
                    foreach (var frame in page.Data.ToArray())
                        if (parser.TryParse(frame, out string line))
                            writer.Write(line + "\r\n");
            }
        }
    }

    public interface IFrameLoader
    {
        /// <summary>
        /// The frame of one line; null when the line cannot be read.
        /// </summary>
        FrameCanDataDecorator Load(string line);
    }

    /// <summary>
    /// Reads "header data" columns (an In frame): the header in hex, 29 bits with the long mark or
    /// when it needs them; data bytes in hex, or "R" for a remote frame.
    /// </summary>
    public class BasicFrameLoader : IFrameLoader
    {
        private readonly string[] columnSeparators;
        private readonly string[] byteSeparators;
        private readonly char longHeaderMark;

        public BasicFrameLoader(string[] columnSeparators, string[] byteSeparators, char longHeaderMark)
        {
            this.columnSeparators = columnSeparators;
            this.byteSeparators = byteSeparators;
            this.longHeaderMark = longHeaderMark;
        }

        public FrameCanDataDecorator Load(string line)
        {
            string[] columns = line.Trim().Split(columnSeparators, StringSplitOptions.RemoveEmptyEntries);
            if (columns.Length == 0 || columns.Length > 2)
                return null;
            string header = columns[0].Trim();
            string digits = header.Length > 0 && char.ToLowerInvariant(header[0]) == char.ToLowerInvariant(longHeaderMark) ? header.Substring(1) : header;
            if (digits.Length == 0 || digits.Length > 8 || !digits.All(Uri.IsHexDigit))
                return null;
            string[] bytes = columns.Length > 1 ? columns[1].Split(byteSeparators, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            bool remote = bytes.Length == 1 && bytes[0].Trim() == "R";
            if (remote)
                bytes = new string[0];
            if (bytes.Length > 8 || bytes.Any(x => x.Trim().Length == 0 || x.Trim().Length > 2 || !x.Trim().All(Uri.IsHexDigit)))
                return null;
            var data = bytes.Select(x => byte.Parse(x.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture)).ToArray();
            return new FrameCanDataDecorator(new FrameCanData(header.StringToByteArrayHeader(longHeaderMark), data, FrameSources.In, remote));
        }
    }

    /// <summary>
    /// Reads a leading time column (a word with the time separator, see TimeText) and puts the
    /// running sum of these times under the key; a line without one is read by the inner loader
    /// as it is.
    /// </summary>
    public class TimeLoaderDecorator : IFrameLoader
    {
        private readonly IFrameLoader loader;
        private readonly string timeKey;
        private readonly char timeSeparator;
        private double time;

        public TimeLoaderDecorator(IFrameLoader loader, string timeKey, char timeSeparator)
        {
            this.loader = loader;
            this.timeKey = timeKey;
            this.timeSeparator = timeSeparator;
        }

        public FrameCanDataDecorator Load(string line)
        {
            string rest = line.TrimStart();
            int end = rest.IndexOfAny(new[] { ' ', '\t' });
            string word = end >= 0 ? rest.Substring(0, end) : rest;
            if (word.IndexOf(timeSeparator) < 0)
                return loader.Load(line);
            if (!TimeText.TryParse(word, timeSeparator, out double difference))
                return null;
            var frame = loader.Load(rest.Substring(word.Length));
            if (frame != null)
            {
                time += difference;
                frame.AdditionalProperties[timeKey] = time;
            }
            return frame;
        }
    }

    /// <summary>
    /// Reads the direction marks at the start of a line (one or more of a kind) into the frame's
    /// FrameSource and the property under the key.
    /// </summary>
    public class SourceFrameLoader : IFrameLoader
    {
        private readonly IFrameLoader loader;
        private readonly string sourceKey;
        private readonly char inMark;
        private readonly char outMark;

        public SourceFrameLoader(IFrameLoader loader, string sourceKey, char inMark, char outMark)
        {
            this.loader = loader;
            this.sourceKey = sourceKey;
            this.inMark = inMark;
            this.outMark = outMark;
        }

        public FrameCanDataDecorator Load(string line)
        {
            string rest = line.TrimStart();
            FrameSources? source = null;
            if (rest.Length > 0 && (rest[0] == inMark || rest[0] == outMark))
            {
                source = rest[0] == inMark ? FrameSources.In : FrameSources.Out;
                rest = rest.TrimStart(rest[0]);
            }
            var frame = loader.Load(rest);
            if (frame != null && source.HasValue)
            {
                frame.FrameSource = source.Value;
                frame.AdditionalProperties[sourceKey] = source.Value;
            }
            return frame;
        }
    }

    /// <summary>
    /// Reads a frames file line by line and hands the frames on in batches; lines the loader cannot
    /// read are skipped.
    /// </summary>
    public class FramesFileLoader : IFrameDeliverable<FrameLLC>
    {
        private readonly IFrameLoader loader;
        private readonly int batchSize;

        public FramesFileLoader(IFrameLoader loader, int batchSize)
        {
            this.loader = loader;
            this.batchSize = batchSize;
        }

        public event EventHandler<FrameReceivedEventArgs<FrameLLC>> FramesReceived;

        public void Load(string fileName)
        {
            var batch = new List<FrameLLC>();
            foreach (var line in File.ReadLines(fileName))
            {
                var frame = loader.Load(line);
                if (frame == null)
                    continue;
                batch.Add(frame);
                if (batch.Count >= batchSize)
                {
                    FramesReceived?.Invoke(this, new FrameReceivedEventArgs<FrameLLC>(batch));
                    batch = new List<FrameLLC>();
                }
            }
            if (batch.Count > 0)
                FramesReceived?.Invoke(this, new FrameReceivedEventArgs<FrameLLC>(batch));
        }
    }
}
