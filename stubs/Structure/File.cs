// Replacement for the maker's catalogue model library (namespace Structure), called members only:
// a file of the catalogue (photometry, picture, document) with its content.
namespace Structure
{
    public class File
    {
        public int ID { get; set; }
        public int FileContentID { get; set; }
        public string FileName { get; set; }
        /// <summary>The kind of file; 3 is a photometry (light distribution).</summary>
        public int NodeSubType { get; set; }
        public byte[] BinaryContent { get; set; }
    }

    public static class Helper
    {
        /// <summary>Replaces the characters that file names may not hold, and blanks, by '_'.</summary>
        public static string CreateProperFileName(string name)
        {
            var chars = name.ToCharArray();
            for (var i = 0; i < chars.Length; i++)
            {
                if (char.IsWhiteSpace(chars[i]) || "<>:\"/\\|?*".IndexOf(chars[i]) >= 0 || chars[i] < 32)
                    chars[i] = '_';
            }
            return new string(chars);
        }

        public static void Bytes2File(byte[] content, string path)
        {
            System.IO.File.WriteAllBytes(path, content);
        }
    }
}
