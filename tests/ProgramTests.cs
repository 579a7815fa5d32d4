/*
 * Drives ProdListMaker.exe end to end: each test writes a pipe-separated products.txt, with a
 * header line of column names and then one product per line, into its own temporary folder. It
 * runs the program there through Run, then opens out.db with SQLite to check what was stored. Rows
 * flattens query results into pipe-joined strings so whole tables compare as string arrays, and
 * Blob fetches one product's picture bytes. Run finds and answers windows through the xdotool
 * command, so the tests need it installed and a display to run on.
 */
namespace ProdListMaker.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using Xunit;

    // Each test starts the built ProdListMaker.exe under Mono, as a user would, and presses
    // Enter on every message box it shows. The runs share one display and one keyboard, so
    // xunit.runner.json keeps the tests from running in parallel.
    public class ProgramTests
    {
        /// <summary>
        /// Column names for tests that need no more than these; columns it leaves out, such as
        /// GroupName, give the settings flag 0.
        /// </summary>
        private const string Header = "ProductCode|Description|SellPrice1|PictureFile|Unit|Group|LongDescription";

        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        private bool formShown;

        [Fact]
        public void ImportWritesProductsSettingsAndVersion()
        {
            new Bitmap(600, 400).Save(Path.Combine(dir, "big.png"), ImageFormat.Png);
            new Bitmap(100, 80).Save(Path.Combine(dir, "small.png"), ImageFormat.Png);
            WriteData(Header,
                "P001|Widget|12.50|big.png|PCS|G1|line one+--+line two",
                "P002|Gadget|3.20|small.png|BOX|G2|short");

            Run("-file=products.txt", "-sqlite=out.db");

            Assert.True(formShown);
            // Without -del the data file stays after import; DeleteRemovesTheDataFileAfterImport
            // checks the opposite case.
            Assert.True(File.Exists(Path.Combine(dir, "products.txt")));
            using (SQLiteConnection conn = Open())
            {
                // 12.50 reads back as 12.5, and GroupDescription is empty because the header has
                // no GroupName column.
                Assert.Equal(new[] { "P001|Widget|12.5|PCS|G1||line one" + Environment.NewLine + "line two", "P002|Gadget|3.2|BOX|G2||short" },
                    Rows(conn, "ProductCode, Description, SellPrice1, Unit, ProductGroup, GroupDescription, LongDescription FROM products ORDER BY ProductCode"));
                using (Image big = Image.FromStream(new MemoryStream(Blob(conn, "P001"))))
                {
                    // The shrunk picture is stored as JPEG even though the source file was PNG.
                    Assert.Equal(ImageFormat.Jpeg, big.RawFormat);
                    Assert.True(big.Width <= 240 && big.Height <= 245, big.Size.ToString());
                }
                Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "small.png")), Blob(conn, "P002"));
                // The flags for Group, SellPrice1, Picture and Unit are 1 because only those
                // columns appear in Header.
                Assert.Equal(new[] { "Group|1", "GroupDescription|0", "LastPrice|0", "SellPrice1|1", "SellPrice2|0", "SellPrice3|0", "SellPrice4|0",
                    "SellPrice5|0", "Picture|1", "StockBalance|0", "Unit|1", "Vendor|0", "VendorName|0" },
                    Rows(conn, "SetValue, SetFlag FROM Settings WHERE SetType = '1' ORDER BY rowid"));
                Assert.Equal(new[] { "1|1.00" }, Rows(conn, "appsType, versionNo FROM sysversion"));
            }
        }

        [Fact]
        public void RefusedRowLeavesTheLaterRowsStored()
        {
            // The second D1 repeats a code and the empty line holds no product; D2 must still be
            // stored after both.
            WriteData(Header, "D1|First|1||PCS|G|a", "D1|Again|2||PCS|G|b", "", "D2|Second|3||PCS|G|c");

            Run("-file=products.txt", "-sqlite=out.db");

            using (SQLiteConnection conn = Open())
            {
                // The first D1 row is the one kept.
                Assert.Equal(new[] { "D1|First", "D2|Second" }, Rows(conn, "ProductCode, Description FROM products ORDER BY ProductCode"));
            }
        }

        // The flags in GetSetting's order; between them the two runs turn each column on once and off once.
        [Theory]
        [InlineData("ALL", "1100001110111")]
        [InlineData("0011110001000", "0011110001000")]
        public void SettingStoresOnlyTheColumnsItTurnsOn(string setting, string flags)
        {
            // GetSetting's names, each paired by index with the stored column in columns and the
            // file value in values.
            string[] names = { "LastPrice", "SellPrice1", "SellPrice2", "SellPrice3", "SellPrice4", "SellPrice5", "StockBalance",
                "Picture", "Unit", "Vendor", "VendorName", "Group", "GroupDescription" };
            // The picture is checked through length(PictureBlob) > 1, which reads 1 when a picture
            // was stored and 0 when it was not.
            string[] columns = { "LastPurchasePrice", "SellPrice1", "SellPrice2", "SellPrice3", "SellPrice4", "SellPrice5", "StockBalance",
                "(length(PictureBlob) > 1)", "Unit", "Vendor", "VendorName", "ProductGroup", "GroupDescription" };
            string[] values = { "10", "11", "12", "13", "14", "15", "16", "1", "U", "V", "VN", "G", "GN" };
            new Bitmap(10, 10).Save(Path.Combine(dir, "pic.png"), ImageFormat.Png);
            WriteData("ProductCode|Description|LongDescription|LastPurchasePrice|SellPrice1|SellPrice2|SellPrice3|SellPrice4|SellPrice5|StockBalance|PictureFile|Unit|Vendor|VendorName|Group|GroupName",
                "S1|Set|long|10|11|12|13|14|15|16|pic.png|U|V|VN|G|GN");

            // "ALL" leaves SellPrice2 to SellPrice5 and Vendor off, and those are exactly the
            // columns the second run's explicit flag string turns on.
            Run("-file=products.txt", "-sqlite=out.db", "-setting=" + setting);

            using (SQLiteConnection conn = Open())
            {
                // Appending '' makes SQLite return text. A column that is turned on must hold its
                // file value; one that is off must read empty, except the picture test at index 7,
                // which gives 0.
                Assert.Equal(string.Join("|", values.Select((value, n) => flags[n] == '1' ? value : n == 7 ? "0" : "")),
                    Rows(conn, string.Join(", ", columns.Select(column => column + " || ''")) + " FROM products").Single());
                // ToDictionary throws on a repeated SetValue, so each setting name must be stored
                // only once.
                Dictionary<string, string> stored = Rows(conn, "SetValue, SetFlag FROM Settings").ToDictionary(row => row.Split('|')[0], row => row.Split('|')[1]);
                Assert.Equal(flags, string.Concat(names.Select(name => stored[name])));
            }
        }

        [Fact]
        public void DeleteRemovesTheDataFileAfterImport()
        {
            WriteData(Header, "P1|One|1||PCS|G|x");

            Run("-file=products.txt", "-sqlite=out.db", "-del=Y");

            Assert.False(File.Exists(Path.Combine(dir, "products.txt")));
        }

        [Theory]
        [InlineData("")]
        [InlineData("-file=missing.txt")]
        public void StartWithoutDataFileShowsItsMessageAndCreatesNothing(string args)
        {
            // With no arguments or a missing file, the program must show exactly one message box
            // and close without opening its main window.
            Assert.Equal(1, Run(args));
            Assert.False(formShown);
            // An empty folder shows that neither out.db nor any other file was written.
            Assert.Empty(Directory.GetFileSystemEntries(dir));
        }

        private void WriteData(params string[] lines)
        {
            File.WriteAllLines(Path.Combine(dir, "products.txt"), lines);
        }

        // Starts the program in the test's folder and returns how many message boxes it showed;
        // formShown tells whether the "Create Product List" window was up while it ran.
        private int Run(params string[] args)
        {
            // The built program is expected in the same folder as the test assembly.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProdListMaker.exe");
            // Arguments are joined with spaces and are not quoted, so none of them may contain a
            // space.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args));
            start.UseShellExecute = false;
            // Relative names such as products.txt and out.db resolve inside the test's folder.
            start.WorkingDirectory = dir;
            int boxes = 0;
            string shown = "";
            using (Process program = Process.Start(start))
            {
                // Polls every 300 ms; after 200 polls, about a minute, the program is killed and
                // the test fails.
                for (int wait = 0; !program.WaitForExit(300); wait++)
                {
                    if (wait == 200)
                    {
                        program.Kill();
                        Assert.Fail("the program did not close");
                    }
                    // xdotool prints the ids of matching visible windows and prints nothing when
                    // none match.
                    string box = Xdotool("search --onlyvisible --name ^OK$");
                    // The |= keeps formShown true once the window has been seen on any poll.
                    formShown |= Xdotool("search --onlyvisible --name \"^Create Product List$\"") != "";
                    // Comparing with the last box answered keeps a box that is still visible on
                    // the next poll from getting a second Return or a second count.
                    if (box != "" && box != shown)
                    {
                        Xdotool("key Return");
                        shown = box;
                        boxes++;
                    }
                }
            }
            return boxes;
        }

        private static string Xdotool(string args)
        {
            ProcessStartInfo start = new ProcessStartInfo("xdotool", args);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process xdotool = Process.Start(start))
            {
                // Output is read to the end before WaitForExit, so a full pipe cannot stall
                // xdotool.
                string output = xdotool.StandardOutput.ReadToEnd().Trim();
                xdotool.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// The caller disposes the returned connection.
        /// </summary>
        private SQLiteConnection Open()
        {
            SQLiteConnection conn = new SQLiteConnection("Data Source=" + Path.Combine(dir, "out.db"));
            conn.Open();
            return conn;
        }

        private static string[] Rows(SQLiteConnection conn, string select)
        {
            // The caller passes everything after SELECT.
            SQLiteCommand cmd = new SQLiteCommand("SELECT " + select, conn);
            List<string> rows = new List<string>();
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    // string.Join calls ToString on each value, so a NULL (DBNull) becomes an
                    // empty field.
                    rows.Add(string.Join("|", values));
                }
            }
            return rows.ToArray();
        }

        private static byte[] Blob(SQLiteConnection conn, string productCode)
        {
            SQLiteCommand cmd = new SQLiteCommand("SELECT PictureBlob FROM products WHERE ProductCode = @code", conn);
            cmd.Parameters.AddWithValue("@code", productCode);
            // ExecuteScalar returns null when no row matches, and the cast passes that null
            // through.
            return (byte[])cmd.ExecuteScalar();
        }
    }
}
