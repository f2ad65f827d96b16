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
        FastZip fr = new FastZip();
        fr.CreateEmptyDirectories = true;
        fr.CreateZip(filename, directory, true, "");
        return true;
      }
      catch (Exception)
      {
        return false;
      }

    }

    public static bool UnpackFiles(string file, string dir)
    {
      ZipInputStream s = null;
      FileStream streamWriter = null;
      try
      {
        if (!Directory.Exists(dir))
        {
          Directory.CreateDirectory(dir);//直接创建
        }
        string root = Path.GetFullPath(dir);
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
          root += Path.DirectorySeparatorChar;
        }
        s = new ZipInputStream(File.OpenRead(file));
        ZipEntry theEntry;
        while ((theEntry = s.GetNextEntry()) != null)
        {
          string directoryName = Path.GetDirectoryName(theEntry.Name);
          string fileName = Path.GetFileName(theEntry.Name);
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
            streamWriter = File.Create(Path.Combine(dir, theEntry.Name));

            int size = 2048;
            byte[] data = new byte[2048];
            while (true)
            {
              size = s.Read(data, 0, data.Length);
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
        s.Close();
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
        if (s != null)
          s.Close();
      }
    }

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
