/*
 * Tests SynchronizedDictionary in two ways: an XML round trip in which it writes and reads only
 * the content of an element the caller owns, and string keys that ignore case, with IsDirty set by
 * each change.
 */
using System.IO;
using System.Xml;
using Xunit;

namespace Belnevan.Client.Common.Tests
{
    public class SynchronizedDictionaryTests
    {
        /// <summary>
        /// A two-property value, so the XML round trip has more than a single string to carry.
        /// </summary>
        public class Entry
        {
            public string Value { get; set; }
            public int Shape { get; set; }
        }

        [Fact]
        public void Entries_round_trip_through_xml_inside_the_callers_element()
        {
            var original = new SynchronizedDictionary<string, Entry>();
            original.Add("LOB0001_SheetName", new Entry { Value = "Auto", Shape = 0 });
            // Setting through the indexer adds a key that was not there yet.
            original["Factors"] = new Entry { Value = "1.2,1.1;1.05,1", Shape = 3 };

            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("LOB");
                original.WriteXml(writer);
                writer.WriteEndElement();
            }

            var copy = new SynchronizedDictionary<string, Entry>();
            // Wrapping the output with a following After sibling checks that ReadXml consumes
            // exactly the LOB's content. After ReadEndElement the reader must stand on After.
            using (var reader = XmlReader.Create(new StringReader("<Project>" + text + "<After/></Project>")))
            {
                reader.ReadStartElement("Project");
                reader.ReadStartElement("LOB");
                copy.ReadXml(reader);
                reader.ReadEndElement();
                Assert.Equal("After", reader.LocalName);
            }

            Assert.Equal(2, copy.Count);
            // A dictionary filled by ReadXml starts clean.
            Assert.False(copy.IsDirty);
            // The key was written as "Factors" and is found as "factors" and "FACTORS".
            Assert.Equal("1.2,1.1;1.05,1", copy["factors"].Value);
            Assert.Equal(3, copy["FACTORS"].Shape);
            Assert.Equal("Auto", copy["LOB0001_SheetName"].Value);
        }

        [Fact]
        public void String_keys_ignore_case_and_changes_mark_the_dictionary_dirty()
        {
            var dictionary = new SynchronizedDictionary<string, int>();
            Assert.False(dictionary.IsDirty);

            dictionary.TryAddValue("Key", 1);
            Assert.True(dictionary.IsDirty);
            dictionary.IsDirty = false;
            // "KEY" matches the existing "Key", so TryAddValue replaces 1 with 2 and marks the
            // dictionary dirty again.
            dictionary.TryAddValue("KEY", 2);
            Assert.True(dictionary.IsDirty);
            Assert.Equal(2, dictionary["key"]);

            dictionary.IsDirty = false;
            var more = new SynchronizedDictionary<string, int>();
            more.Add("key", 9);
            more.Add("other", 3);
            // AddDictionary keeps the existing value for "key" (2, not 9) but adds "other", and
            // that addition marks the dictionary dirty.
            dictionary.AddDictionary(more);
            Assert.True(dictionary.IsDirty);
            Assert.Equal(2, dictionary["Key"]);
            Assert.Equal(3, dictionary["Other"]);
        }
    }
}
