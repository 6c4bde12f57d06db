/*
 * Reads a compiled XML content asset: every character left in the stream is read into one string,
 * which is then parsed into an XmlDocument with its resolver cleared so external references are
 * not fetched.
 */
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Xna.Framework.Content;

namespace XMLDocContentProcessor
{
    public class XMLDocumentReader : ContentTypeReader<XmlDocument>
    {

        protected override XmlDocument Read(ContentReader input, XmlDocument existingInstance)
        {

            int SizeOfString = (int)(input.BaseStream.Length - input.BaseStream.Position);

            StringBuilder StrBuilder = new StringBuilder(SizeOfString, SizeOfString);

            StrBuilder.Append(input.ReadChars(SizeOfString));
            StringReader StrReader = new StringReader(StrBuilder.ToString());

            XmlDocument XmlDoc = new XmlDocument();
            XmlDoc.XmlResolver = null;

            XmlDoc.Load(StrReader);

            return XmlDoc;

        }

    }
}
