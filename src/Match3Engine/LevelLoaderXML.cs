/*
 * Deserializes any XmlSerializer-compatible type, such as a level, from a file path or a caller's
 * stream, and the file is opened only when Load runs.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Match3Engine
{
    public sealed class LevelLoaderXML
    {
        private string _filename;
        private Stream _inputStream;


        public LevelLoaderXML(string filename)
        {
            if(filename == null){
                throw new ArgumentNullException("filename");
            }
            _filename    = filename;
            _inputStream = null;
        }


        public LevelLoaderXML(Stream stream)
        {
            if(stream == null){
                throw new ArgumentNullException("stream");
            }
            _filename    = null;
            _inputStream = stream;
        }


        public T Load<T>()
        {
            // do NOT cache XmlSerializer as seen here:
            // http://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializer.aspx
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            
            // A file is opened for reading on each call; a caller-supplied stream is read once.
            Stream stream = _inputStream;
            if(stream == null){
                stream = new FileStream(_filename, FileMode.Open, FileAccess.Read);
            }

            // Prohibiting DTDs and removing the resolver makes a document with a DTD fail instead
            // of being expanded, and keeps external resources from being fetched.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            T obj;
            // With default settings, disposing the reader leaves the stream open, so the stream is
            // closed by its own using, and this includes a caller-supplied stream, also when
            // Deserialize throws.
            using (stream)
            using (XmlReader reader = XmlReader.Create(stream, settings)) {
                obj = (T) xmlSerializer.Deserialize(reader);
            }

            return obj;
        }
    }
}
