/*
 * Splits each line of a tab-separated file into the caller's array, one row per line, and returns
 * the row count in lg.
 */
using System.IO;

namespace NPCDataMixer
{
    partial class DropDataMixer
    {
        static void ReadData(string f, string[][] t, out long lg)
        {
            string line;
            FileStream file = new FileStream(f, FileMode.Open, FileAccess.Read);
            StreamReader reader = new StreamReader(file);
            lg = 0;
            while ((line = reader.ReadLine()) != null)
            {
                // t needs a slot for every line in the file.
                t[lg] = line.Split('\t');
                lg++;
            }
            reader.Close();
            file.Close();
        }
    }
}
