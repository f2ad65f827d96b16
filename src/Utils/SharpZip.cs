/*
 * Packs a folder into a zip file, unpacks a zip into a folder, and writes listed files into a
 * caller's zip stream. The two file-level methods report failure as false instead of throwing.
 * Unpacking resolves every entry path through IsUnder against the full target directory, and skips
 * entries that land outside it. UnpackFiles keeps its streams outside the try block so that
 * finally can close them on every exit.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace NorriTia.Utils
{
  public class SharpZip
  {
    /// <summary>
    /// 压缩文件或文件夹
    /// </summary>
    /// <param name="filename">生成文件的完整路径</param>
    /// <param name="directory">被压缩文件或文件夹的完整路径</param>
    /// <returns>false when the archive could not be made</returns>
    public static bool PackFiles(string filename, string directory)
    {
      try
      {
        FastZip fastZip = new FastZip();
        // Keeps folders that hold no files; the true argument below makes CreateZip recurse into
        // subfolders.
        fastZip.CreateEmptyDirectories = true;
        fastZip.CreateZip(filename, directory, true, "");
        return true;
      }
      catch (Exception)
      {
        return false;
      }

    }

    /// <summary>
    /// Creates dir if it is missing. An exception part way through returns false and leaves any
    /// files already written in place.
    /// </summary>
    public static bool UnpackFiles(string file, string dir)
    {
      ZipInputStream zipInput = null;
      FileStream streamWriter = null;
      try
      {
        if (!Directory.Exists(dir))
        {
          Directory.CreateDirectory(dir);//直接创建
        }
        // A trailing separator stops the prefix test from accepting a sibling, such as C:\out2 for
        // root C:\out.
        string root = Path.GetFullPath(dir);
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
          root += Path.DirectorySeparatorChar;
        }
        zipInput = new ZipInputStream(File.OpenRead(file));
        ZipEntry theEntry;
        while ((theEntry = zipInput.GetNextEntry()) != null)
        {
          string directoryName = Path.GetDirectoryName(theEntry.Name);
          string fileName = Path.GetFileName(theEntry.Name);
          // Names with ".." or a rooted path resolve outside root, and the whole entry is skipped.
          if (!IsUnder(root, Path.Combine(dir, theEntry.Name)))
          {
            continue;
          }
          if (directoryName != String.Empty)
          {
            if (!IsUnder(root, Path.Combine(dir, directoryName)))
            {
              continue;
            }
            Directory.CreateDirectory(Path.Combine(dir, directoryName));
          }
          if (fileName != String.Empty)
          {
            // File.Create overwrites an existing file. streamWriter is reused for each entry, so
            // finally closes whichever one was open when an exception hit.
            streamWriter = File.Create(Path.Combine(dir, theEntry.Name));

            int size = 2048;
            byte[] data = new byte[2048];
            while (true)
            {
              // Read returns 0 at the end of the current entry, not the archive, which ends this
              // copy loop.
              size = zipInput.Read(data, 0, data.Length);
              if (size > 0)
              {
                streamWriter.Write(data, 0, size);
              }
              else
              {
                break;
              }
            }
            streamWriter.Close();
          }
        }
        zipInput.Close();
        return true;
      }
      catch (Exception)
      {
        return false;
      }
      finally
      {
        if (streamWriter != null)
          streamWriter.Close();
        if (zipInput != null)
          zipInput.Close();
      }
    }

    /// <summary>
    /// Expects root to be already full and separator-terminated; the comparison ignores case.
    /// </summary>
    private static bool IsUnder(string root, string path)
    {
      string fullPath = Path.GetFullPath(path);
      return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// 压缩多个文件
    /// </summary>
    /// <param name="fileNames"></param>
    /// <param name="sourceFilePath"></param>
    /// <param name="zipStream"></param>
    public static void ZipFiles(string[] fileNames, string sourceFilePath, ZipOutputStream zipStream)
    {
      // sourceFilePath is joined by plain concatenation, so it must end in a separator. Empty
      // names and missing files are skipped. Entries use only the file name, so same-named files
      // from different folders produce duplicate entry names.
      foreach (string fileName in fileNames)
      {
        if (string.IsNullOrEmpty(fileName))
          continue;
        string filePath = sourceFilePath + fileName;
        if (File.Exists(filePath))
        {
          using (FileStream fileStream = File.OpenRead(filePath))
          {
            byte[] buffer = new byte[fileStream.Length];
            fileStream.Read(buffer, 0, buffer.Length);
            ZipEntry entry = new ZipEntry(Path.GetFileName(filePath));
            zipStream.PutNextEntry(entry);
            zipStream.Write(buffer, 0, buffer.Length);
            fileStream.Close();
          }
        }
      }
    }
  }
}
