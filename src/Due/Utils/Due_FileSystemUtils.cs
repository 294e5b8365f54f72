using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Due.Utils
{
    /// <summary>
    /// Shortcuts ("name.lnk") on the desktop of the current user. The .lnk file is written in the shell
    /// link binary format (MS-SHLLINK), so no COM object is needed.
    /// </summary>
    [ComVisible(true)]
    public static class Due_FileSystemUtils
    {
        private static readonly Guid ShellLinkClsid = new Guid("00021401-0000-0000-C000-000000000046");
        private const uint HasLinkInfo = 0x02, HasWorkingDir = 0x10, HasArguments = 0x20, IsUnicode = 0x80;

        public static bool ExistShortcutInDesktop(string shortcutName)
        {
            return File.Exists(GetDesktopShortcutPath(shortcutName));
        }

        public static void DeleteShortcutFromDesktop(string shortcutName)
        {
            string path = GetDesktopShortcutPath(shortcutName);
            if (File.Exists(path)) File.Delete(path);
        }

        public static void CreateApplicationShortcutInDesktop(string shortcutName, string targetPath)
        {
            CreateApplicationShortcutInDesktop(shortcutName, targetPath, null);
        }

        public static void CreateApplicationShortcutInDesktop(string shortcutName, string targetPath, string arguments)
        {
            string path = GetDesktopShortcutPath(shortcutName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                uint flags = HasLinkInfo | HasWorkingDir | IsUnicode | (Due_StringUtils.HasContent(arguments) ? HasArguments : 0);
                // ShellLinkHeader
                w.Write(0x4C);
                w.Write(ShellLinkClsid.ToByteArray());
                w.Write(flags);
                w.Write(0x20);                       // FILE_ATTRIBUTE_ARCHIVE
                w.Write(0L); w.Write(0L); w.Write(0L); // creation, access, write times
                w.Write(0);                          // file size
                w.Write(0);                          // icon index
                w.Write(1);                          // SW_SHOWNORMAL
                w.Write((ushort)0); w.Write((ushort)0); w.Write(0); w.Write(0);

                // LinkInfo: VolumeID (fixed drive, no label) and LocalBasePath
                byte[] basePath = Encoding.Default.GetBytes(targetPath + "\0");
                const int headerSize = 0x1C, volumeIdSize = 0x11;
                w.Write(headerSize + volumeIdSize + basePath.Length + 1);
                w.Write(headerSize);
                w.Write(1);                          // VolumeIDAndLocalBasePath
                w.Write(headerSize);                 // VolumeIDOffset
                w.Write(headerSize + volumeIdSize);  // LocalBasePathOffset
                w.Write(0);                          // CommonNetworkRelativeLinkOffset
                w.Write(headerSize + volumeIdSize + basePath.Length); // CommonPathSuffixOffset
                w.Write(volumeIdSize); w.Write(3); w.Write(0); w.Write(0x10); w.Write((byte)0);
                w.Write(basePath);
                w.Write((byte)0);

                // StringData
                WriteString(w, Path.GetDirectoryName(targetPath) ?? string.Empty);
                if ((flags & HasArguments) != 0) WriteString(w, arguments);
                w.Write(0);                          // TerminalBlock
            }
        }

        private static void WriteString(BinaryWriter w, string value)
        {
            w.Write((ushort)value.Length);
            w.Write(Encoding.Unicode.GetBytes(value));
        }

        private static string GetDesktopShortcutPath(string shortcutName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), shortcutName + ".lnk");
        }
    }
}
