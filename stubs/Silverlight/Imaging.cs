// Stand-in for the Silverlight runtime: pictures, kept as their bytes.
namespace System.Windows.Media.Imaging;

public abstract class ImageSource;

public enum BitmapCreateOptions
{
    BackgroundCreation,
}

public class BitmapImage : ImageSource
{
    public BitmapImage()
    {
    }

    // A relative path is beside the assembly.
    public BitmapImage(Uri uriSource)
    {
        this.UriSource = uriSource;
        this.Bytes = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, uriSource.OriginalString));
    }

    public Uri UriSource { get; }

    public byte[] Bytes { get; private set; }

    public BitmapCreateOptions CreateOptions { get; set; }

    public void SetSource(Stream streamSource)
    {
        var bytes = new MemoryStream();
        streamSource.CopyTo(bytes);
        this.Bytes = bytes.ToArray();
    }
}
