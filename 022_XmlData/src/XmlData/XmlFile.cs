/*
 * Loads command and print-order objects from XML files with XmlSerializer and writes objects back
 * as XML. Each reader loads the whole file into memory and deserializes it. On access-type
 * failures a reader waits one second and calls itself with a lower count, but malformed XML stops
 * it at once. ReadCommand returns failure messages in its tuple, while the order readers throw.
 * Both save methods overwrite the target path, and only Save takes the shared lock.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using XmlLibrary;

namespace XmlData
{
    public static class XmlFile
    {
        /// <summary>
        /// Held for all of Save, so concurrent Save calls in this process run one after another;
        /// the readers and SaveNoHeader do not take it.
        /// </summary>
        private static readonly object XmlLock = new();

        /// <summary>
        /// Reads a command from an XML file, retrying while the file cannot be accessed
        /// </summary>
        public static (Command, string) ReadCommand(string file, int count = 5)
        {
            // With the default count of 5, failed attempts recurse with 4, 3, 2, 1, 0 and -1, and
            // only the call holding -1 gives up: up to seven attempts and six one-second waits.
            try
            {
                var xmlSerializer = new XmlSerializer(typeof(Command));

                using (var fs = new FileStream(file, FileMode.Open))
                {
                    var bytes = new byte[fs.Length];
                    _ = fs.Read(bytes, 0, (int)fs.Length);

                    using (var stream = new MemoryStream(bytes))
                    {
                        return ((Command)xmlSerializer.Deserialize(stream), string.Empty);
                    }
                }
            }
            catch (InvalidOperationException exc)
            {
                // XmlSerializer reports bad or mismatched XML as InvalidOperationException;
                // retrying cannot help, so the message comes back at once with a null command.
                return (null, exc.Message);
            }
            catch (Exception exc)
            {
                // Any other failure, such as a missing file or one held open by another process,
                // is retried until the count drops below zero.
                if (count < 0)
                    return (null, exc.Message);

                Thread.Sleep(1000);
                // The recursive call runs inside the catch block, so its result, including a final
                // failure, goes straight to the caller without being caught here again.
                return ReadCommand(file, --count);
            }
        }

        /// <summary>
        /// Reads a print order from an XML file, retrying while the file cannot be accessed
        /// </summary>
        /// <exception cref="Exception">Invalid file or file access error</exception>
        public static (XmlPrintOrderD700, string) ReadOrderD700(string file, int count = 5)
        {
            try
            {
                var xmlSerializer = new XmlSerializer(typeof(XmlPrintOrderD700));

                using (var fs = new FileStream(file, FileMode.Open))
                {
                    var bytes = new byte[fs.Length];
                    _ = fs.Read(bytes, 0, (int)fs.Length);

                    using (var stream = new MemoryStream(bytes))
                    {
                        return ((XmlPrintOrderD700)xmlSerializer.Deserialize(stream), string.Empty);
                    }
                }
            }
            catch (InvalidOperationException exc)
            {
                // Thrown from inside a catch, so the sibling catch below does not turn it into a
                // retry; the parse error becomes the inner exception.
                throw new Exception("Invalid file", exc);
            }
            catch (Exception exc)
            {
                if (count < 0)
                    throw new Exception("File access error", exc);

                Thread.Sleep(1000);
                return ReadOrderD700(file, --count);
            }
        }

        /// <summary>
        /// Reads a print order from an XML file, retrying while the file cannot be accessed
        /// </summary>
        /// <exception cref="Exception">Invalid file or file access error</exception>
        public static XmlPrintOrderDx100? ReadOrderDX100(string file, int count = 5)
        {
            try
            {
                var xmlSerializer = new XmlSerializer(typeof(XmlPrintOrderDx100));

                using (var fs = new FileStream(file, FileMode.Open))
                {
                    var bytes = new byte[fs.Length];
                    _ = fs.Read(bytes, 0, (int)fs.Length);

                    using (var stream = new MemoryStream(bytes))
                    {
                        return (XmlPrintOrderDx100?)xmlSerializer.Deserialize(stream);
                    }
                }
            }
            catch (InvalidOperationException exc)
            {
                throw new Exception("Invalid file", exc);
            }
            catch (Exception exc)
            {
                // Uses the same retry budget as ReadCommand; once it is spent, the last access
                // error becomes the inner exception.
                if (count < 0)
                    throw new Exception("File access error", exc);

                Thread.Sleep(1000);
                return ReadOrderDX100(file, --count);
            }
        }

        public static void Save(object xmlObject, string path)
        {
            lock (XmlLock)
            {
                var objectType = xmlObject.GetType();
                XmlSerializerNamespaces xns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the serializer from adding
                // xmlns:xsi and xmlns:xsd to the root element.
                xns.Add("", "");
                // File.Create truncates an existing file, so an exception during serialization
                // leaves partial content at path.
                using (var stream = File.Create(path))
                {
                    var xmlSerializer = new XmlSerializer(objectType);
                    xmlSerializer.Serialize(stream, xmlObject, xns);
                }
            }
        }

        public static void SaveNoHeader(object xmlObject, string path)
        {
            var objectType = xmlObject.GetType();
            XmlSerializerNamespaces xns = new XmlSerializerNamespaces();
            xns.Add("", "");
            using (var stream = File.Create(path))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(objectType);
                // Writes no XML declaration and no indentation, so the document comes out on a
                // single line.
                XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings()
                {
                    OmitXmlDeclaration = true,
                    ConformanceLevel = ConformanceLevel.Auto,
                    Indent = false
                });
                xmlSerializer.Serialize(writer, xmlObject, xns);
            }
        }

        /// <summary>
        /// Serialize an xml object as huge string
        /// </summary>
        private static string SerializeToString(object value)
        {
            var xsn = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
            var xs = new XmlSerializer(value.GetType());
            var stringBuilder = new XmlWriterSettings
            {
                Indent = true,
                OmitXmlDeclaration = true
            };

            using (var sww = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(sww, stringBuilder))
                {
                    xs.Serialize(writer, value, xsn);
                    // Returns indented XML text without a declaration, built in memory instead of
                    // in a file.
                    return sww.ToString();
                }
            }
        }
    }
}
