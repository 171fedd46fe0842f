using System.Collections.Generic;
using System.Linq;
using System;
using Lumia.NAR.Native;
using Lumia.TracingLib;

namespace Lumia.NAR
{

/// <summary>
/// Reads an archive written by NarWriter. Open must come before any other member, and Close or
/// Dispose releases the container.
/// </summary>
public sealed class NarReader : IDisposable
{
    public class Image
    {
        byte[] data;

        internal Image(byte[] data, string name, string properties=null)
        {
            this.data = data;
            Name = name;
            Properties = properties;
        }

        public byte[] Data
        {
            get
            {
                return data;
            }
        }
        public string Name
        { 
            get; 
            private set; 
        }

        public string Properties
        { 
            get; 
            private set; 
        }
    }


	private DataContainerReader reader = null;
	private NarManifest manifest = null;
	
    public string Application
    {
        get
        {
			return manifest.Application;
        }
    }
    
    public string UseCase
    {
        get
        {
			return manifest.UseCase;
		}
    }

    /// <summary>
    /// Each call makes a new array copy of the trimmed manifest list.
    /// </summary>
    public string[] ImageFilenames
    {
        get
        {
			return manifest.Images.ToArray();
        }
    }

    public string[] ThumbnailFilenames
    {
        get
        {
			return manifest.Thumbnails.ToArray();
        }
    }

    public string[] ViewfinderFrameFilenames
    {
        get
        {
			return manifest.ViewfinderFrames.ToArray();
        }
    }

    public string[] DataFileFilenames
    {
        get
        {
			return manifest.DataFiles.ToArray();
        }
    }
    
    /// <summary>
    /// The file list is taken before the manifest so entries missing from the archive can be
    /// dropped before any Load call.
    /// </summary>
    public void Open(string filename)
    {
        Tracer.Enter("NarReader.Open("+filename+")");
		reader = new DataContainerReader();
		reader.Init(filename);
        string[] narfiles = null;
        reader.GetFileList(out narfiles);
		byte[] manifestXml = null;
		reader.ExtractFile("content.xml", out manifestXml);
		manifest = new NarManifest(manifestXml);
        // In some containers manifest may contain a too large list of files
        TrimManifest(narfiles);
        Tracer.Exit("NarReader.Open");
    }

    public bool ContainsImage(string filename)
    {
        return manifest.Images.Contains(filename);
    }

    public bool ContainsThumbnail(string filename)
    {
        return manifest.Thumbnails.Contains(filename);
    }

    public bool ContainsViewfinderFrame(string filename)
    {
        return manifest.ViewfinderFrames.Contains(filename);
    }

    public bool ContainsDataFile(string filename)
    {
        return manifest.DataFiles.Contains(filename);
    }

    public byte[] LoadFile(string filename)
    {
        Tracer.Enter("NarReader.LoadFile("+filename+")");
        byte[] data = null;
        reader.ExtractFile(filename, out data);
        Tracer.Exit("NarReader.LoadFile");
        return data;
    }

    /// <summary>
    /// Items come back in manifest order, one per listed name.
    /// </summary>
    public List<byte[]> LoadImages()
    {
        Tracer.Enter("NarReader.LoadImages");
		var items = new List<byte[]>();
        if (manifest.ImagesEx!=null)
        {
			byte[] data;
			foreach (var image in manifest.ImagesEx)
			{
				reader.ExtractFile(image.Name, out data);
				items.Add(data);
                Tracer.Print(image.Name);
			}
        }
        Tracer.Exit("NarReader.LoadImages");
		return items;
	}

    public IEnumerable<Image> LoadImagesEx()
    {
        // The trace tags are the same as LoadImages, so the two calls cannot be told apart in the
        // trace.
        Tracer.Enter("NarReader.LoadImages");
		var items = new List<Image>();
        if (manifest.ImagesEx!=null)
        {
			byte[] data;
			foreach (var image in manifest.ImagesEx)
			{
				reader.ExtractFile(image.Name, out data);
				items.Add(new Image(data, image.Name, image.Properties));
                Tracer.Print(image.Name);
			}
        }
        Tracer.Exit("NarReader.LoadImages");
		return items;
	}

    public List<byte[]> LoadThumbnails()
    {
        Tracer.Enter("NarReader.LoadThumbnails");
		var items = new List<byte[]>();
        if (manifest.Thumbnails!=null)
        {
			byte[] data;
			foreach (var thumbnail in manifest.Thumbnails)
			{
				reader.ExtractFile(thumbnail, out data);
				items.Add(data);
                Tracer.Print(thumbnail);
			}
        }
        Tracer.Exit("NarReader.LoadThumbnails");
		return items;
	}

    public List<byte[]> LoadViewfinderFrames()
    {
        Tracer.Enter("NarReader.LoadViewfinderFrames");
        var items = new List<byte[]>();
        if (manifest.ViewfinderFrames!=null)
        {
			byte[] data;
			foreach (var viewfinderframe in manifest.ViewfinderFrames)
			{
				reader.ExtractFile(viewfinderframe, out data);
				items.Add(data);
                Tracer.Print(viewfinderframe);
			}
        }
        Tracer.Exit("NarReader.LoadViewfinderFrames");
		return items;
    }

    public List<byte[]> LoadDataFiles()
    {
        Tracer.Enter("NarReader.LoadDataFiles");
        var items = new List<byte[]>();
        if (manifest.DataFiles!=null)
        {
			byte[] data;
			foreach (var datafile in manifest.DataFiles)
			{
				reader.ExtractFile(datafile, out data);
				items.Add(data);
                Tracer.Print(datafile);
			}
        }
        Tracer.Exit("NarReader.LoadDataFiles");
		return items;
	}
    
    /// <summary>
    /// Calling this twice, or before Open, fails because reader is null.
    /// </summary>
    public void Close()
    {
        Tracer.Enter("NarReader.Close");
        reader.CloseArchive();
        reader.Dispose();
        reader=null;
        manifest=null;
        Tracer.Exit("NarReader.Close");
	}
    
    public void Dispose()
    {
        if (reader != null)
            Close();
    }

    /// <summary>
    /// Subtracting 1 assumes content.xml is one of the archive entries. If the counts match, no
    /// trimming is done.
    /// </summary>
    void TrimManifest(string[] narfiles)
    {
        int manifestCount = manifest.ImagesEx.Count + manifest.Thumbnails.Count + manifest.ViewfinderFrames.Count + manifest.DataFiles.Count;
        if (narfiles.Length-1 != manifestCount)
        {
            Tracer.Print("WARNING! The manifest lists non existent files!");
            // Each archive entry can satisfy only one manifest entry, so duplicate names beyond
            // the number of real entries are dropped. Images claim entries first, then thumbnails,
            // viewfinder frames and data files.
            var narfilepool = new List<string>(narfiles);
            narfilepool.Remove("content.xml");
            Trim(manifest.ImagesEx, narfilepool, image => image.Name);
            Trim(manifest.Thumbnails, narfilepool);
            Trim(manifest.ViewfinderFrames, narfilepool);
            Trim(manifest.DataFiles, narfilepool);
        }
    }

    /// <summary>
    /// Uses ToString as the name, which fits the string lists.
    /// </summary>
    void Trim<Type>(List<Type> group, List<string> pool)
    {
        Trim(group, pool, v => v.ToString());
    }

    void Trim<Type>(List<Type> group, List<string> pool, Func<Type, string> nameFunc)
    {
        // Walks backwards so RemoveAt does not shift indexes that have not been visited yet.
        for(int i=group.Count-1; i>=0; i--)
        {
            int f = pool.IndexOf(nameFunc(group[i]));
            if (f<0)
            {
                Tracer.Print("WARNING! "+nameFunc(group[i])+" not found in nar!");
                group.RemoveAt(i);
            }
            else
            {
                pool.RemoveAt(f);
            }
        }
    }
}

}
