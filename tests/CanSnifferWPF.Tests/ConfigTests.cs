using System.Collections.Specialized;
using System.Xml;
using System.Xml.Serialization;
using OblaLia.XMLLibrary;
using Xunit;

namespace CanSnifferWPF.Tests
{
    // The configuration file (XMLSaver and its sections) and the parameter tree.
    public class ConfigTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ConfigTests" + Guid.NewGuid().ToString("N"));
        private readonly List<string> log = new List<string>();

        public ConfigTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        public enum Modes { Slow, Fast }

        public class Settings
        {
            public double Rate { get; set; }
            public Modes Mode { get; set; }
            public string Name { get; set; }
            [XmlIgnore]
            public string Secret { get; set; }
        }

        public class Runner
        {
            public Runner(string owner) { Owner = owner; }
            public string Owner { get; }
            public string Header { get; set; }
            public uint Interval { get; set; }
            public bool Loop { get; set; }
        }

        private class TestLeaf : Leaf
        {
            public override Component Clone() => new TestLeaf { Name = Name };
        }

        /// <summary>Logs its name when read, then hands the root on.</summary>
        private class Logged : IExtendedXmlSerializable
        {
            private readonly IExtendedXmlSerializable inner;
            private readonly string name;
            private readonly List<string> log;
            public Logged(IExtendedXmlSerializable inner, string name, List<string> log) { this.inner = inner; this.name = name; this.log = log; }
            public void ReadXml(XmlNode parentNode) { log.Add(name); inner?.ReadXml(parentNode); }
            public void WriteXml(XmlWriter writer) { if (inner == null) throw new IOException("section fails"); inner.WriteXml(writer); }
            public System.Xml.Schema.XmlSchema GetSchema() => null;
            public void ReadXml(XmlReader reader) => throw new NotSupportedException();
        }

        private XMLSaver Saver(string file, Settings settings, ExtendableList runners)
        {
            var saver = new XMLSaver(Path.Combine(folder, file), "config");
            saver.Add(new Logged(new XmlPropertiesSerializer(settings, "Settings"), "Settings", log));
            saver.Add(new Logged(new XmlSerializationOfExtendableList(runners, "LoopRunner") { CreationArguments = new object[] { "sender" } }, "LoopRunner", log));
            saver.FileRead += (s, e) => log.Add("FileRead");
            return saver;
        }

        [Fact]
        public void SectionsSavedAndReadIntoNewObjectsKeepTheirValuesInAddOrder()
        {
            var runners = new ExtendableList();
            runners.Add(new Runner("x") { Header = "7DF", Interval = 100, Loop = true });
            runners.Add(new Runner("x") { Header = "18DB33F1x", Interval = 5 });
            Assert.True(Saver("c.xml", new Settings { Rate = 0.125, Mode = Modes.Fast, Name = "A", Secret = "s" }, runners).Save());

            var settings = new Settings();
            var readRunners = new ExtendableList();
            Assert.True(Saver("c.xml", settings, readRunners).Read());

            Assert.Equal(new[] { "Settings", "LoopRunner", "FileRead" }, log);
            Assert.Equal((0.125, Modes.Fast, "A", (string)null), (settings.Rate, settings.Mode, settings.Name, settings.Secret));
            var read = readRunners.Collection.Cast<Runner>().ToList();
            Assert.Equal(new[] { ("sender", "7DF", 100u, true), ("sender", "18DB33F1x", 5u, false) },
                read.Select(r => (r.Owner, r.Header, r.Interval, r.Loop)));
        }

        [Fact]
        public void ObjectSerializerLeavesOutExcludedProperties()
        {
            var document = new XmlDocument();
            using (var writer = document.CreateNavigator().AppendChild())
                new XMLObjectSerializer().Save(writer, new Runner("x") { Header = "1", Loop = true }, "element", null, new[] { "Loop" });

            var read = (Runner)new XMLObjectSerializer().Read(document.DocumentElement, new object[] { "y" });
            Assert.Equal(("y", "1", false), (read.Owner, read.Header, read.Loop));
        }

        [Fact]
        public void MissingOrBrokenFileReadsAsNothing()
        {
            File.WriteAllText(Path.Combine(folder, "broken.xml"), "<config><Settings><Rate>2</Rate>");
            File.WriteAllText(Path.Combine(folder, "other.xml"), "<devices/>");
            foreach (var file in new[] { "missing.xml", "broken.xml", "other.xml" })
            {
                var settings = new Settings { Rate = 1 };
                var saver = Saver(file, settings, new ExtendableList());
                Assert.False(saver.Read());
                Assert.False(saver.Read(saver.XMLSavers.First()));
                Assert.Equal(1, settings.Rate);
            }
            Assert.Empty(log);
        }

        [Fact]
        public void FailedSaveThrowsAndKeepsTheOldFile()
        {
            var saver = Saver("c.xml", new Settings { Name = "old" }, new ExtendableList());
            bool saved = false;
            saver.FileSaved += (s, e) => saved = true;
            Assert.True(saver.Save());
            string before = File.ReadAllText(saver.FileName);
            saved = false;

            saver.Add(new Logged(null, "failing", log));
            Assert.ThrowsAny<Exception>(() => saver.Save());
            saver.FileName = Path.Combine(folder, "no such folder", "c.xml");
            Assert.ThrowsAny<Exception>(() => saver.Save());

            Assert.False(saved);
            Assert.Equal(before, File.ReadAllText(Path.Combine(folder, "c.xml")));
        }

        [Fact]
        public void SortOrdersTheTreeInPlaceGroupsFirstThenByName()
        {
            var root = new Composite();
            var rx = new SpecializedComposite(ParameterTypes.Receive) { Name = "RX" };
            root.Add(new TestLeaf { Name = "b" });
            root.Add(new SpecializedComposite(ParameterTypes.Transmit) { Name = "TX" });
            root.Add(new TestLeaf { Name = "a" });
            root.Add(rx);
            rx.Add(new TestLeaf { Name = "z" });
            rx.Add(new TestLeaf { Name = "y" });
            var list = root.ComponetsList;
            var actions = new List<NotifyCollectionChangedAction>();
            list.CollectionChanged += (s, e) => actions.Add(e.Action);

            root.Sort();

            Assert.Same(list, root.ComponetsList);
            Assert.Equal(new[] { "RX", "TX", "a", "b" }, list.Select(x => x.Name));
            Assert.Equal(new[] { "y", "z" }, rx.ComponetsList.Select(x => x.Name));
            Assert.NotEmpty(actions);
            Assert.All(actions, a => Assert.Equal(NotifyCollectionChangedAction.Move, a));
        }
    }
}
