using System.IO;
using Lumia.NAR.Native;
using Lumia.TracingLib;
using System.Collections.Generic;

namespace Lumia.NAR
{
/// <summary>
/// Buffers all items in memory and writes the archive only in Close. The call order is Open, then
/// Add*, then Close.
/// </summary>
public class NarWriter
{
	class NarItem
	{
		public byte[] data;
		public string filename;
	}

	/// <summary>
	/// These sizes are the ZIP record sizes and field limits. Close builds its worst-case size
	/// estimate from them.
	/// </summary>
	const int LOCAL_FILE_HEADER_SIZE						= 30;
	const int LOCAL_FILE_HEADER_FILE_NAME_MAX_SIZE			= 65535;
	const int LOCAL_FILE_HEADER_EXTRA_FIELD_MAX_SIZE		= 65535;

	const int CENTRAL_DIR_HEADER_SIZE						= 46;
	const int CENTRAL_DIR_HEADER_FILE_NAME_MAX_SIZ			= 65535;
	const int CENTRAL_DIR_HEADER_EXTRA_FIELD_MAX_SIZE		= 65535;
	const int CENTRAL_DIR_HEADER_FILE_COMMENT_MAX_SIZE		= 65535;

	const int END_OF_CENTRAL_DIR_RECORD_SIZE				= 22;
	const int END_OF_CENTRAL_DIR_RECORD_COMMENT_MAX_SIZE	= 65535;

	string path;
	List<NarItem> items;
	NarManifest manifest;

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

	public NarWriter()
	{
	    Application = "";
	}

    /// <summary>
    /// Application and UseCase are copied here, so changing them after Open has no effect on the
    /// archive.
    /// </summary>
    public void Open(string path)
    {
        Tracer.Enter("NarWriter.Open("+path+")");
		this.path = path;

		items = new List<NarItem>();

		manifest = new NarManifest();
		manifest.Application = Application;
		manifest.UseCase = UseCase;

        Tracer.Exit("NarWriter.Open");
    }

	public void AddImage(byte[] image, string name, string properties=null)
	{
        Tracer.Enter("NarWriter.AddImage("+name+(properties!=null? ", "+ properties : "")+")");
		// A name without an extension gets ".jpg": "3" becomes "3.jpg", while "a.png" stays as it
		// is.
		var filename = name+(string.IsNullOrEmpty(Path.GetExtension(name))? ".jpg" : "");
		manifest.ImagesEx.Add(new NarManifest.Image(filename, properties));
		AddItem(image, filename);
        Tracer.Exit("NarWriter.AddImage");
	}

    public void AddImage(byte[] image, int index, string properties=null)
    {
        AddImage(image, index.ToString(), properties);
    }

	public void AddThumbnail(byte[] image, int index)
	{
        Tracer.Enter("NarWriter.AddThumbnail("+index+")");
	    // For example, index 2 gives "2_thumb.jpg". Two calls with the same index produce
	    // duplicate entry names.
	    var filename = index+"_thumb.jpg";
		manifest.Thumbnails.Add(filename);
		AddItem(image, filename);
        Tracer.Exit("NarWriter.AddThumbnail");
	}

	public void AddViewfinderFrame(byte[] image, int index)
	{
        Tracer.Enter("NarWriter.AddViewfinderFrame("+index+")");
		var filename = index+"_vff.jpg";
		manifest.ViewfinderFrames.Add(filename);
		AddItem(image, filename);
        Tracer.Exit("NarWriter.AddViewfinderFrame");
	}

	public void AddDataFile(byte[] data, string filename)
	{
        Tracer.Enter("NarWriter.AddDataFile("+filename+")");
		manifest.DataFiles.Add(filename);
		AddItem(data, filename);
        Tracer.Exit("NarWriter.AddDataFile");
	}

    public void Close()
    {
        Tracer.Enter("NarWriter.Close");
		long estimatedArchiveSize	= 0;
		// 131100 = 30 + 65535 + 65535, and 196651 = 46 + 3 * 65535.
		int natFileHeaderSize		= 131100;
		int imageDataDirHeaderSize	= 196651;
		// 65557 = 22 + 65535. For example, one 1000-byte item gives 1000 + 131100 + 196651 =
		// 328751 bytes, then the manifest's share and this value are added.
		int endOfCentralDirSize		= 65557;

		int i = 0;
		for (; i < items.Count; i++)
		{
			estimatedArchiveSize += items[i].data.Length + natFileHeaderSize + imageDataDirHeaderSize;
		}

		// The manifest is built only after all Add calls, so it lists every item.
		var manifestXml = manifest.ToXml();

		estimatedArchiveSize += manifestXml.Length + natFileHeaderSize + imageDataDirHeaderSize;
		estimatedArchiveSize += endOfCentralDirSize;

		var writer = new DataContainerWriter();
		writer.Init(path, estimatedArchiveSize);
		 
		for (i = 0; i < items.Count; i++)
		{
		    writer.Add(items[i].data, items[i].filename);
		}

		// The manifest is written last, under the name the reader looks up.
		writer.Add(manifestXml, manifest.Filename);

        writer.CloseArchive();
        writer.Dispose();
        writer=null;

		items.Clear();
		items = null;
		manifest = null;
		path = null;
        Tracer.Exit("NarWriter.Close");
    }

	private void AddItem(byte[] data, string filename)
	{
		var item = new NarItem();
		item.data = data;
		item.filename = filename;
		items.Add(item);
	}
}

}
