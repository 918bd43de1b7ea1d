/*
 * Runs the mixer end to end: writes a 61-column C4 row and a two-row, 57-column C1 file to a temp
 * folder, feeds their paths, an output path and the rate 2 through standard input, then checks the
 * merged output.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace NPCDataMixer.Tests
{
    public class MixTests
    {
        /// <summary>
        /// Each cell holds the prefix plus its column index, so an assertion can tell which source
        /// a cell came from; column 2 holds the id that pairs rows.
        /// </summary>
        static string[] Row(string prefix, int columns, string id)
        {
            string[] row = new string[columns];
            for (int i = 0; i < columns; i++)
                row[i] = prefix + i;
            row[2] = id;
            return row;
        }

        [Fact]
        public void MainMixesC4IntoC1AtTheRate()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string[] c4 = Row("c4_", 61, "20001");
            c4[4] = "level=5";
            c4[5] = "acquire_exp_rate=0.2";
            c4[6] = "acquire_sp=3.5";
            c4[58] = "corpse_make_list={{[rp_soulshot_c];1;1;10.5};{[bone];2;4;60}}";
            c4[59] = "additional_make_list={}";
            c4[60] = "additional_make_multi_list={{{{[adena];21;44;100}};70};{{{[bone_piece];1;1;100}};20}}";
            string other = string.Join("\t", Row("c1b_", 57, "20002"));
            string c4File = Path.Combine(dir, "c4.txt");
            string c1File = Path.Combine(dir, "c1.txt");
            File.WriteAllText(c4File, string.Join("\t", c4) + "\r\n");
            File.WriteAllText(c1File, string.Join("\t", Row("c1_", 57, "20001")) + "\n" + other + "\n");
            string output = Path.Combine(dir, "new.txt");

            // Input order is C4 path, C1 path, output path, rate.
            Console.SetIn(new StringReader(c4File + "\n" + c1File + "\n" + output + "\n2\n"));
            Assembly.Load("NPCDataMixer").EntryPoint.Invoke(null, new object[] { new string[0] });

            string[] lines = File.ReadAllLines(output);
            string[] row = lines[0].Split('\t');
            Assert.Equal("level=5", row[4]);
            // With rate 2, the expected rates, amounts and chances double, and chances are capped
            // at 100: 0.2 becomes 0.4, 10.5 becomes 21, 60 becomes 100 and 70 becomes 100.
            Assert.Equal("acquire_exp_rate=0.4", row[6]);
            Assert.Equal("acquire_sp=7", row[9]);
            Assert.Equal("corpse_make_list={{[rp_soulshot_c];1;1;21};{[bone];2;4;100}}", row[19]);
            Assert.Equal("additional_make_list={}", row[20]);
            Assert.Equal("additional_make_multi_list={{{{[adena];42;88;100}};100};{{{[bone_piece];1;1;100}};40}}", row[21]);
            // The last six output cells are expected to come from these C4 columns, in this order.
            Assert.Equal(new[] { "c4_29", "c4_31", "c4_51", "c4_50", "c4_52", "c4_45" }, row[51..]);
            // Row 20002 has no C4 match and is expected to stay unchanged.
            Assert.Equal(other, lines[1]);
            Assert.Equal(2, lines.Length);
            Directory.Delete(dir, true);
        }
    }
}
