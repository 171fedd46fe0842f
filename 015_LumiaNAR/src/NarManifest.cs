using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Runtime.InteropServices.WindowsRuntime;
using System.IO;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Lumia.NAR
{

public class NarManifest
{
    /// <summary>
    /// Element names are matched case-sensitively against these tags, and reading and writing share
    /// them, so renaming one breaks old archives.
    /// </summary>
    const string XmlTagVersion = "version";
    const string XmlTagContent = "content";
    const string XmlTagApplication = "application";
    const string XmlTagUseCase = "usecase";
    const string XmlTagViewfinderFrame = "viewfinderframe";
    const string XmlTagThumbnail = "thumbnail";
    const string XmlTagImage = "image";
    const string XmlTagDataFile = "datafile";
    const string XmlAttributeImageProperties = "properties";

    /// <summary>
    /// Manifest entry for one image: its file name in the archive and an optional properties string
    /// stored as an XML attribute.
    /// </summary>
    public class Image
    {
        public Image(string name, string properties=null)
        {
            Name = name;
            Properties = properties;
        }

        public string Name
        { 
            get; 
            set; 
        }

        public string Properties
        { 
            get; 
            set; 
        }
    }

    public string Filename
    {
        get;
        set;
    }
    
    public string Application
    {
        get;
        set;
    }
    
    public string UseCase
    {
        get;
        set;
    }

    public string Version
    {
        get;
        set;
    }
    
    /// <summary>
    /// A live projection of ImagesEx, so it reflects later additions and trimming.
    /// </summary>
    public IEnumerable<string> Images
    {
        get
        {
            return ImagesEx.Select(image => image.Name);
        }
    }

    public List<Image> ImagesEx
    {
        get;
        set;
    }

    public List<string> Thumbnails
    {
        get;
        set;
    }

    public List<string> ViewfinderFrames
    {
        get;
        set;
    }

    public List<string> DataFiles
    {
        get;
        set;
    }

    public NarManifest()
    {
        Init();
    }

    /// <summary>
    /// Parses a manifest. Anything before the first content element is skipped, unknown elements
    /// are ignored, and repeated version, application or usecase elements keep the last value.
    /// </summary>
    public NarManifest(byte[] xml)
    {
        Init();
		using (var reader = XmlReader.Create(new MemoryStream(xml)))
		{
			reader.ReadToFollowing(XmlTagContent);

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					if (reader.Name == XmlTagVersion)
					{
						Version = ReadNextTextValue(reader);
					}
					else if (reader.Name == XmlTagApplication)
					{
						Application = ReadNextTextValue(reader);
					}
                    else if (reader.Name == XmlTagUseCase)
                    {
                        UseCase = ReadNextTextValue(reader);
                    }
					else if (reader.Name == XmlTagImage)
                    {
                        // The attribute must be read before ReadNextTextValue moves the reader off
                        // the element.
                        string properties = reader.GetAttribute(XmlAttributeImageProperties);
                        ImagesEx.Add(new Image(ReadNextTextValue(reader), properties));
					}
                    else if (reader.Name == XmlTagThumbnail)
					{
						Thumbnails.Add(ReadNextTextValue(reader));
					}
                    else if (reader.Name == XmlTagViewfinderFrame)
					{
						ViewfinderFrames.Add(ReadNextTextValue(reader));
					}
                    else if (reader.Name == XmlTagDataFile)
					{
						DataFiles.Add(ReadNextTextValue(reader));
					}
				}
			}            
		}
    }

    /// <summary>
    /// The order is version, application, optional usecase, then images, thumbnails, viewfinder
    /// frames and data files. The reader takes elements in any order.
    /// </summary>
    public byte[] ToXml()
    {
        var settings=new XmlWriterSettings();
        settings.Indent=true;
        settings.IndentChars="\t";
        // XmlWriterSettings.CloseOutput defaults to false, so the stream stays open for copying
        // after the writer is disposed.
        var output=new MemoryStream();
        using (var writer = XmlWriter.Create(output, settings))
        {
            writer.WriteStartDocument();
            writer.WriteStartElement(XmlTagContent);
            writer.WriteElementString(XmlTagVersion, Version);
            writer.WriteElementString(XmlTagApplication, Application);
            // An empty or null use case is left out, and reading it back leaves UseCase null.
            if (!string.IsNullOrEmpty(UseCase))
            {
                writer.WriteElementString(XmlTagUseCase, UseCase);
            }
            if (ImagesEx!=null)
            {
                foreach (var image in ImagesEx)
                {
                    writer.WriteStartElement(XmlTagImage);
                    // The properties attribute is written only when non-empty, so a manifest read
                    // back has null rather than "".
                    if (!string.IsNullOrEmpty(image.Properties))
                    {
                        writer.WriteAttributeString(XmlAttributeImageProperties, image.Properties);
                    }
                    writer.WriteValue(image.Name);
                    writer.WriteEndElement();
                }
            }
            if (Thumbnails!=null)
            {
                foreach (var thumbnail in Thumbnails)
                {
                    writer.WriteElementString(XmlTagThumbnail, thumbnail);
                }
            }
            if (ViewfinderFrames!=null)
            {
                foreach (var viewfinderframe in ViewfinderFrames)
                {
                    writer.WriteElementString(XmlTagViewfinderFrame, viewfinderframe);
                }
            }
            if (DataFiles!=null)
            {
                foreach (var datafile in DataFiles)
                {
                    writer.WriteElementString(XmlTagDataFile, datafile);
                }
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
        }
        // Copies the whole stream; the int cast limits the manifest to 2 GB.
        byte[] outdata = new byte[output.Length];
        output.Seek(0, SeekOrigin.Begin);
        output.Read(outdata, 0, (int)output.Length);
        return outdata;
    }

    /// <summary>
    /// Returns the text of the element the reader is on. An empty element gives "" and leaves the
    /// reader on it; an element whose next node is neither text nor its end gives null.
    /// </summary>
    private string ReadNextTextValue(XmlReader reader)
    {
        if (reader.IsEmptyElement)
        {
            return "";
        }
        reader.Read();
        if (reader.NodeType == XmlNodeType.Text)
        {
            return reader.Value;
        }
        return reader.NodeType == XmlNodeType.EndElement ? "" : null;
    }

    private void Init()
    {
        // The reader and writer both rely on this entry name for the manifest.
        Filename = "content.xml";
        Application = "";
        Version = "1.2";
        ImagesEx = new List<Image>();
        Thumbnails = new List<string>();
        ViewfinderFrames = new List<string>();
        DataFiles = new List<string>();
    }
}

}
