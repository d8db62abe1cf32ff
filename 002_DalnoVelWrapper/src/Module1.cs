using System.IO;

internal class Module1
{
    /// <summary>
    /// Reads the first four bytes of the native map as a float, so this relies on the map's layout
    /// starting with that value.
    /// </summary>
    internal static unsafe float GetMapValue(Core.Map* map)
    {
        return *(float*)map;
    }

    internal static unsafe void SetMapValue(Core.Map* map, float value)
    {
        *(float*)map = value;
    }

    internal static void CopyDirectory(string source, string destination)
    {
        DirectoryInfo directoryInfo = new DirectoryInfo(source);
        // Subfolders and files are listed before the destination is created, so they reflect the
        // source as it was on entry.
        DirectoryInfo[] directories = directoryInfo.GetDirectories();
        FileInfo[] files = directoryInfo.GetFiles();
        if (!Directory.Exists(destination))
        {
            Directory.CreateDirectory(destination);
        }

        int num = 0;
        if (0 < files.Length)
        {
            do
            {
                FileInfo fileInfo = files[num];
                string destFileName = destination + "\\" + fileInfo.Name;
                // Overwrite is true, so existing files in the destination are replaced.
                File.Copy(fileInfo.FullName, destFileName, true);
                num++;
            }
            while (num < files.Length);
        }

        int num2 = 0;
        // Recursion stops when a folder has no subfolders.
        if (0 >= directories.Length)
        {
            return;
        }

        do
        {
            DirectoryInfo directoryInfo2 = directories[num2];
            string destination2 = Path.Combine(destination, directoryInfo2.Name);
            CopyDirectory(directoryInfo2.FullName, destination2);
            num2++;
        }
        while (num2 < directories.Length);
    }
}
