using System.IO;

internal class Module1
{
    internal static unsafe float GetMapValue(Core.Map* map)
    {
        // Reads the first four bytes at the map pointer as a float, treating the start of Core.Map
        // as a float value.
        return *(float*)map;
    }

    /// <summary>
    /// Writes into the same leading four bytes that GetMapValue reads.
    /// </summary>
    internal static unsafe void SetMapValue(Core.Map* map, float value)
    {
        *(float*)map = value;
    }

    internal static void CopyDirectory(string source, string destination)
    {
        DirectoryInfo directoryInfo = new DirectoryInfo(source);
        DirectoryInfo[] directories = directoryInfo.GetDirectories();
        FileInfo[] files = directoryInfo.GetFiles();
        if (!Directory.Exists(destination))
        {
            Directory.CreateDirectory(destination);
        }

        foreach (FileInfo fileInfo in files)
        {
            string destFileName = destination + "\\" + fileInfo.Name;
            // Passing true overwrites any existing file with the same name.
            File.Copy(fileInfo.FullName, destFileName, true);
        }

        foreach (DirectoryInfo subdirectory in directories)
        {
            // Recursing per subdirectory mirrors the whole tree under destination.
            CopyDirectory(subdirectory.FullName, Path.Combine(destination, subdirectory.Name));
        }
    }
}
