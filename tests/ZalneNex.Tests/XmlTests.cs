/*
 * Tests XmlConfig and XmlSerial. XmlConfig keeps its values in config.xml in the application base
 * directory. The file is deleted first, so the first read must create it. Three writes follow, one
 * of them to a repeated node, and a fresh instance then reads the values back. A truncated file at
 * the end makes reads fall back to the default and makes writes fail. XmlSerial round-trips a
 * small class through text, bytes and a stream, and malformed input gives null.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;
using ZalneNex.Utility;

namespace ZalneNex.Tests
{
    public class XmlTests
    {
        [Fact]
        public void XmlConfigCreatesTheFileThenWritesAndReadsNodes()
        {
            string file = AppDomain.CurrentDomain.BaseDirectory + "config.xml";
            File.Delete(file);
            var cfg = new XmlConfig();
            // With no file present, ReadNode returns the default and creates the file.
            Assert.Equal("dflt", cfg.ReadNode("server", "dflt"));
            Assert.True(File.Exists(file));
            Assert.True(cfg.WriteNode("server", "127.0.0.1"));
            Assert.True(cfg.WriteNode("port", "1433"));
            // Rewriting "server" updates the existing node instead of adding another, so the root
            // later has only two children.
            Assert.True(cfg.WriteNode("server", "localhost"));
            // A new instance rereads the file, so the value must have been saved to disk.
            Assert.Equal("localhost", new XmlConfig().ReadNode("server", ""));
            Assert.Equal("1433", cfg.ReadNode("port", ""));

            var doc = new XmlDocument();
            doc.Load(file);
            Assert.Equal("config", doc.DocumentElement.Name);
            Assert.Equal(2, doc.DocumentElement.ChildNodes.Count);

            // A corrupt file gives the default and refuses writes.
            File.WriteAllText(file, "<config>");
            // "<config>" has no closing tag and cannot be parsed.
            Assert.Equal("d", cfg.ReadNode("server", "d"));
            Assert.False(cfg.WriteNode("server", "x"));
            File.Delete(file);
        }

        public class Item
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public DateTime When { get; set; }
        }

        [Fact]
        public void XmlSerialRoundTripsASmallClass()
        {
            // The name holds "&" and "<", which XML must escape, and the DateTime carries a time
            // of day that must survive the round trip.
            var item = new Item { Name = "中文 & <x>", Count = 3, When = new DateTime(2024, 2, 29, 8, 30, 0) };
            string xml = XmlSerial.Serializer(typeof(Item), item);
            Assert.Contains("<Count>3</Count>", xml);
            var back = (Item)XmlSerial.Deserialize(typeof(Item), xml);
            Assert.Equal(item.Name, back.Name);
            Assert.Equal(item.When, back.When);

            byte[] data = XmlSerial.SerializerBinary(typeof(Item), item);
            Assert.Equal(3, ((Item)XmlSerial.DeserializeBinary(typeof(Item), data)).Count);
            using (var ms = new MemoryStream(data))
                Assert.Equal(item.Name, ((Item)XmlSerial.Deserialize(typeof(Item), ms)).Name);

            // "x" is not an int, so deserialization fails and gives null instead of throwing.
            Assert.Null(XmlSerial.Deserialize(typeof(Item), "<Item><Count>x</Count></Item>"));
            // Two bytes are not a valid payload, and the result is again null.
            Assert.Null(XmlSerial.DeserializeBinary(typeof(Item), new byte[] { 1, 2 }));
        }
    }
}
