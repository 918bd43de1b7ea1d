/*
 * Merges NPC data from one tab-separated table into another. It prompts for a C4 path, a C1 path,
 * an output path and an integer rate, then loads both tables. For each C1 row it finds the first
 * C4 row with the same column 2, then copies or rescales chosen columns into the C1 row.
 * Experience, SP, spoil and drop values are multiplied by the rate, and chances are capped at 100.
 * The C1 rows are then written out. Number parsing and formatting run under a culture that uses a
 * comma for decimals, so FixNum swaps ',' and '.' around each conversion.
 */
using System;
using System.IO;

namespace NPCDataMixer
{
    partial class DropDataMixer
    {
        static void Main(string[] args)
        {
            // Every float.Parse and every float-to-string concatenation below follows this
            // comma-decimal culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("es-ES");
            long lgOriC1, lgOriC4;
            // Each table holds at most 7000 rows; ReadData returns the row counts in lgOriC4 and
            // lgOriC1.
            string[][] t_ori = new string[7000][];
            string[][] t_ori4 = new string[7000][];

            Console.WriteLine("Original C4 file?");
            string name_ori4 = Console.ReadLine();
            Console.WriteLine("Original C1 file?");
            string name_ori = Console.ReadLine();
            Console.WriteLine("New file?");
            string name_final = Console.ReadLine();
            Console.WriteLine("Drop rate? (1)");
            int rate = int.Parse(Console.ReadLine());

            Console.Write("Reading " + name_ori4 + "...");
            ReadData(name_ori4, t_ori4, out lgOriC4);
            Console.Write(" done.\nReading " + name_ori + "...");
            ReadData(name_ori, t_ori, out lgOriC1);
            Console.WriteLine(" done.\nMixing...");

            MixData(t_ori, t_ori4, lgOriC1, lgOriC4, rate);
            
            Console.Write("Done.\nWriting " + name_final + "...");
            WriteData(name_final, t_ori, lgOriC1);
            Console.WriteLine(" done.");
        }

        static void WriteData(string f, string[][] t, long lg)
        {
            long i;
            long j;
            FileStream file = new FileStream(f, FileMode.Create, FileAccess.Write);
            StreamWriter writer = new StreamWriter(file);
            // Only the first lg rows are written. Each field is followed by a tab, except the
            // last, which ends the line, so an empty row writes nothing.
            for (i=0; i<lg; i++)
            {
                for (j = 0; j < t[i].Length; j++)
                {
                    writer.Write(t[i][j]);
                    if (j + 1 < t[i].Length)
                        writer.Write('\t');
                    else
                        writer.Write('\n');
                }
            }
            writer.Close();
            file.Close();
        }

        static void MixData(string[][] c1, string[][] c4, long lgC1, long lgC4, int rate)
        {
            for (long i = 0; i < lgC1; i++)
            {
                // Rows are matched by exact string equality on column 2. A C1 row with no match
                // keeps its fields unchanged, and if C4 has duplicates the first one wins.
                long d = FindRow(c1[i][2], c4, 2, lgC4);
                if (d != -1)
                {
                    // exp
                    c1[i][4] = c4[d][4];
                    c1[i][6] = RateExpSp(c4[d][5], rate);
                    // sp
                    c1[i][9] = RateExpSp(c4[d][6], rate);
                    // spoil
                    c1[i][19] = RateSpoil(c4[d][58], rate);
                    c1[i][20] = c4[d][59];
                    // drop
                    c1[i][21] = RateDrop(c4[d][60], rate);
                    // variabiles
                    c1[i][51] = c4[d][29];
                    c1[i][52] = c4[d][31];
                    c1[i][53] = c4[d][51];
                    c1[i][54] = c4[d][50];
                    c1[i][55] = c4[d][52];
                    c1[i][56] = c4[d][45];
                }
                if (i%200==0)
                    Console.WriteLine(i);
            }
        }
            
        static long FindRow(string b, string[][] t, int ind, long lg)
        {
            long i = 0;
            bool found = false;
            while ((!found) && (i < lg))
            {
                // The counter also advances after a match, so it is stepped back by one below to
                // point at the matching row.
                found = (b == t[i][ind]);
                i++;
            }
            if (!found)
                i = -1;
            else
                i--;
            return i;
        }
        /// <summary>
        /// Keeps the text through the first '=' and multiplies the number after it. For example,
        /// "exp=10.5" at rate 3 gives num "10,5"; 31.5 formats as "31,5", and FixNum returns
        /// "exp=31.5".
        /// </summary>
        static string RateExpSp(string s, int rate)
        {
            string a = "";
            string num = "";
            int i = 0;
            while (s[i] != '=')
                a+=s[i++];
            a += s[i++];
            while (i < s.Length)
            {
                if (s[i] == '.')
                    num += ',';
                else
                    num += s[i];
                i++;
            }
            a = a + rate * float.Parse(num);
            return FixNum(a);
        }
        /// <summary>
        /// Copies the text through '=' and then walks the rest. Each number directly after "};" is
        /// treated as a chance and scaled by ChanceMod, and the brace group after "adena" is
        /// rebuilt by CalcNums. Reading past the last character throws, and the empty catch then
        /// returns the text built so far.
        /// </summary>
        static string RateDrop(string s, int rate)
        {
            string a = "";
            string n, o, d;
            bool ok;
            int i = 0;
            while (s[i] != '=')
                a += s[i++];
            a += s[i++];
            try
            {
                while (i < s.Length)
                {
                    ok = false;
                    while ((!ok)&&(i<s.Length))
                    {
                        a += s[i++];
                        // ok becomes true once the last two copied characters are "};" and the
                        // next one is a digit.
                        ok = ((s[i - 2] == '}') && (s[i - 1] == ';') && (s[i] >= '0') && (s[i] <= '9'));
                        // After "adena", the next two characters are copied unchanged, and the
                        // text up to '}' is replaced by CalcNums output.
                        if ((s[i-5] == 'a') && (s[i-4] == 'd') && (s[i-3] == 'e') && (s[i-2] == 'n') && (s[i-1] == 'a'))
                        {
                            a += s[i] + "" + s[i + 1];
                            i += 2;
                            d = "";
                            while (s[i] != '}')
                                d += s[i++];
                            a += CalcNums(d,"adena",rate);
                        }
                    }
                    n = "";
                    while (((i < s.Length) && (s[i] >= '0') && (s[i] <= '9')) || (s[i] == '.'))
                        n += s[i++];
                    o = ChanceMod(n,rate);
                    o += s[i];
                    a += o;
                    i++;
                }
            }
            catch (Exception)
            { }
            return a;
        }
        /// <summary>
        /// For each group, copies the text through ']' plus one more character, then replaces the
        /// text up to '}' with CalcNums output, which scales only the third value. Like RateDrop,
        /// it ends when indexing past the end throws.
        /// </summary>
        static string RateSpoil(string s, int rate)
        {
            string a = "";
            string d;
            int i = 0;
            while (s[i] != '=')
                a += s[i++];
            a += s[i++];
            try
            {
                while (i < s.Length)
                {
                    while (s[i] != ']')
                        a += s[i++];
                    a += s[i];
                    a += s[i + 1];
                    i += 2;
                    d = "";
                    while (s[i] != '}')
                        d += s[i++];
                    a += CalcNums(d, "", rate) + s[i];
                    i++;
                }
            }
            catch (Exception)
            { }
            return a;
        }
        /// <summary>
        /// For example, "40.5" at rate 3 becomes "40,5", and 121.5 exceeds 100, so "100" is
        /// returned; "12.5" at rate 2 gives "25".
        /// </summary>
        static string ChanceMod(string s, int rate)
        {
            string a = FixNum(s);
            a = (rate * float.Parse(a)) + "";
            if (float.Parse(a) > 100)
                a = "100";
            return FixNum(a);
        }

        /// <summary>
        /// Needs at least three values separated by ';'. CalcNums("100;200;30", "adena", 2) returns
        /// "200;400;60"; for any other drop, only the third value is scaled and capped.
        /// </summary>
        static string CalcNums(string s,string drop, int rate)
        {
            string[] n = s.Split(';');
            if (drop == "adena")
            {
                n[0] = "" + (rate * float.Parse(n[0]));
                n[1] = "" + (rate * float.Parse(n[1]));
            }
            n[2] = "" + (rate * float.Parse(FixNum(n[2])));
            if (float.Parse(n[2]) > 100)
                n[2] = "100";
            return FixNum(n[0] + ";" + n[1] + ";" + n[2]);
            
        }

        /// <summary>
        /// Swaps ',' and '.' in a single pass, so applying it twice restores the input.
        /// </summary>
        static string FixNum(string s)
        {
            int i;
            string a="";
            for (i = 0; i < s.Length; i++)
                if (s[i] == ',')
                    a += '.';
                else
                    if (s[i] == '.')
                        a += ',';
                    else
                        a += s[i];
            return a;
        }
    }
}
