namespace ProdListMaker
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using CommandLine.Utility;
    using System.IO;
    using ImageFunction;
    using System.Data.SQLite;
    using System.Drawing.Imaging;

    public partial class Form1 : Form
    {
        /// <summary>
        /// Written to the sysversion table, whose versionNo column has a unique index.
        /// </summary>
        private string VersionNo = "1.00";
        private string AppsType = "1";

        /// <summary>
        /// The show flags hold 0 or 1 and are set only by GetSetting. A 0 makes LoadData store an
        /// empty string for that column.
        /// </summary>
        private int RecordAdded;
        int showLastPrice;
        int showSellPrice1;
        int showSellPrice2;
        int showSellPrice3;
        int showSellPrice4;
        int showSellPrice5;
        int showStockBalance;
        int showPicture;
        int showUnit;
        int showVendor;
        int showVendorName;
        int showGroup;
        int showGroupDescription;

        public Form1()
        {
            InitializeComponent();

            // Must run before Shown fires, because LoadData reads the flags.
            GetSetting();
        }

        /// <summary>
        /// Rebuilds the SQLite file from the pipe-delimited text file. It deletes any existing
        /// database, creates the tables, and writes the version and settings rows. It then writes
        /// one products row per data line.
        /// </summary>
        private void LoadData()
        {
            string dataFile = @".\product.txt";
            string sqlLiteFile = @".\Product.db";
            string rawdata;
            // GetCommandLineArgs includes the program path as element 0. The parser drops it
            // because no switch is waiting for a value.
            Arguments CommandLine = new Arguments(Environment.GetCommandLineArgs());

            // More than one element means at least one user argument. The data file then comes
            // only from -file, so the .\product.txt default applies only with no arguments at all.
            if (Environment.GetCommandLineArgs().Length > 1)
            {
                dataFile = CommandLine["file"];
                sqlLiteFile = CommandLine["sqlite"];
                if (sqlLiteFile == null)
                {
                    sqlLiteFile = @".\Product.db";
                }
            }

            SQLiteCommand cmd;

            // file read
            string[] pheader = new string[20];
            string[] pfield = new string[20];
            char[] delimiterParameter = { '|' };

            RecordAdded = 0;

            // Checked before the database is deleted, so a missing input file leaves the old
            // database untouched.
            if (!File.Exists(dataFile))
            {
                MessageBox.Show("Import data file not exists. " + dataFile);
                return;
            }

            // delete database file 
            if (File.Exists(sqlLiteFile))
            {
                File.Delete(sqlLiteFile);
            }

            // connect to the database file
            SQLiteConnection.CreateFile(sqlLiteFile);

            SQLiteConnection sqlite_conn = new SQLiteConnection();
            sqlite_conn.ConnectionString = "Data Source=" + sqlLiteFile + ";Version=3";

            try
            {
                sqlite_conn.Open();

                // create table for the database
                CreateDatabase(sqlite_conn);

                CreateVersion(sqlite_conn, this.AppsType, this.VersionNo);
                CreateSetting(sqlite_conn, this.AppsType, this.VersionNo);

                StreamReader readtr = new StreamReader(dataFile);
                // This first pass only counts lines for the progress bar. The count includes the
                // header, while PerformStep runs once per data line.
                progressBar1.Maximum = 0;

                // count line 
                while ((rawdata = readtr.ReadLine()) != null)
                {
                    progressBar1.Maximum = progressBar1.Maximum + 1;
                }
                readtr.Close();

                // Reopened to read again from the first line.
                readtr = new StreamReader(dataFile);
                RecordAdded = 0;

                string stmt = @"INSERT INTO products (productcode, description,
                        SellPrice1, SellPrice2, SellPrice3,SellPrice4, SellPrice5,
                        pictureblob,LongDescription,LastPurchasePrice,StockBalance,Vendor,VendorName, 
                        ProductGroup,GroupDescription,Unit)
                        VALUES (@productcode, @description,
                        @sellPrice1, @sellPrice2, @sellPrice3,@sellPrice4, @sellPrice5,
                        @pictureblob,@LongDescription,@LastPurchasePrice,@StockBalance,@Vendor,@VendorName, 
                        @ProductGroup,@GroupDescription,@Unit)";

                string longdesc;
                byte[] pic;
                int i = 0;
                while ((rawdata = readtr.ReadLine()) != null)
                {
                    // The header names the columns. Each field goes to the parameter whose header
                    // name sits at the same position, so column order in the file is free. Names
                    // are compared trimmed and upper-cased.
                    if (i == 0)
                    {
                        // header line
                        pheader = rawdata.Split(delimiterParameter);
                        i++;
                        continue;
                    }
                    i++;
                    progressBar1.PerformStep();
                    // i also counts the header, so this yields to the message loop on every tenth
                    // line of the file.
                    if (i % 10 == 0)
                    {
                        Application.DoEvents();
                    }

                    // data line
                    cmd = sqlite_conn.CreateCommand();
                    cmd.CommandText = stmt;
                    // There is no quoting or escaping, so a field cannot contain '|'.
                    pfield = rawdata.Split(delimiterParameter);

                    // A data line must not have more fields than the header, or pheader[r] throws.
                    // Only the outer catch handles that, and it ends the whole import. A column
                    // absent from the header gets no parameter added.
                    for (int r = 0; r < pfield.Length; r++)
                    {
                        // Data

                        if (pheader[r].ToUpper().Trim() == "PRODUCTCODE")
                        {
                            cmd.Parameters.AddWithValue("@productcode", pfield[r]);
                        }
                        if (pheader[r].Trim().ToUpper() == "DESCRIPTION")
                        {
                            cmd.Parameters.AddWithValue("@description", pfield[r]);
                        }
                        // With its flag at 0, a column is stored as an empty string whatever the
                        // file holds; the same rule applies to each flagged column below.
                        if (showSellPrice1 == 0)
                        {
                            cmd.Parameters.AddWithValue("@sellPrice1", "");
                        }
                        else
                            if (pheader[r].Trim().ToUpper() == "SELLPRICE1")
                            {
                                cmd.Parameters.AddWithValue("@sellPrice1", pfield[r]);
                            }
                        if (showSellPrice2 == 0)
                        {
                            cmd.Parameters.AddWithValue("@sellPrice2", "");
                        }
                        else
                            if (pheader[r].Trim().ToUpper() == "SELLPRICE2")
                            {
                                cmd.Parameters.AddWithValue("@sellPrice2", pfield[r]);
                            }

                        if (showSellPrice3 == 0)
                        {
                            cmd.Parameters.AddWithValue("@sellPrice3", "");
                        }
                        else
                            if (pheader[r].Trim().ToUpper() == "SELLPRICE3")
                            {
                                cmd.Parameters.AddWithValue("@sellPrice3", pfield[r]);
                            }
                        if (showSellPrice4 == 0)
                        {
                            cmd.Parameters.AddWithValue("@sellPrice4", "");
                        }
                        else
                            if (pheader[r].Trim().ToUpper() == "SELLPRICE4")
                            {
                                cmd.Parameters.AddWithValue("@sellPrice4", pfield[r]);
                            }
                        if (showSellPrice5 == 0)
                        {
                            cmd.Parameters.AddWithValue("@sellPrice5", "");
                        }
                        else
                            if (pheader[r].Trim().ToUpper() == "SELLPRICE5")
                            {
                                cmd.Parameters.AddWithValue("@sellPrice5", pfield[r]);
                            }

                        if (showPicture == 0)
                        {
                            // A single zero byte marks "no picture", both when pictures are off
                            // and when the picture file is missing.
                            cmd.Parameters.AddWithValue("@pictureblob", new byte[1]);
                        }
                        else
                            if (pheader[r].Trim().ToUpper() == "PICTUREFILE")
                            {
                                // A path that does not exist gives null. A file that is not a
                                // readable image throws, and only the outer catch handles that,
                                // ending the import.
                                pic = ReadBlobFile(pfield[r]);
                                if (pic == null)
                                {
                                    cmd.Parameters.AddWithValue("@pictureblob", new byte[1]);
                                }
                                else
                                {
                                    cmd.Parameters.AddWithValue("@pictureblob", pic);
                                }
                            }
                        if (pheader[r].Trim().ToUpper() == "LONGDESCRIPTION")
                        {
                            // "+--+" stands for a line break, since each record must fit on one
                            // text line.
                            longdesc = pfield[r].Replace("+--+", Environment.NewLine);
                            cmd.Parameters.AddWithValue("@LongDescription", longdesc);
                        }
                        if (showLastPrice == 0)
                        {
                            cmd.Parameters.AddWithValue("@LastPurchasePrice", "");
                        }
                        else
                            if (pheader[r].Trim().ToUpper() == "LASTPURCHASEPRICE")
                            {
                                cmd.Parameters.AddWithValue("@LastPurchasePrice", pfield[r]);
                            }
                        if (showStockBalance == 0)
                        {
                            cmd.Parameters.AddWithValue("@StockBalance", "");
                        }
                        else
                            if (pheader[r].Trim().ToUpper() == "STOCKBALANCE")
                            {
                                cmd.Parameters.AddWithValue("@StockBalance", pfield[r]);
                            }

                        if (showVendor == 0)
                        {
                            cmd.Parameters.AddWithValue("@Vendor", "");
                        }
                        else
                            if (pheader[r].Trim().ToUpper() == "VENDOR")
                            {
                                cmd.Parameters.AddWithValue("@Vendor", pfield[r]);
                            }
                        if (showVendorName == 0)
                        {
                            cmd.Parameters.AddWithValue("@VendorName", "");
                        }
                        else
                            if (pheader[r].Trim().ToUpper() == "VENDORNAME")
                            {
                                cmd.Parameters.AddWithValue("@VendorName", pfield[r]);
                            }
                        if (showGroup == 0)
                        {
                            cmd.Parameters.AddWithValue("@ProductGroup", "");
                        }
                        else
                            if (pheader[r].Trim().ToUpper() == "GROUP")
                            {
                                cmd.Parameters.AddWithValue("@ProductGroup", pfield[r]);
                            }
                        if (showGroupDescription == 0)
                        {
                            cmd.Parameters.AddWithValue("@GroupDescription", "");
                        }
                        else
                            if (pheader[r].Trim().ToUpper() == "GROUPNAME")
                            {
                                cmd.Parameters.AddWithValue("@GroupDescription", pfield[r]);
                            }
                        if (showUnit == 0)
                        {
                            cmd.Parameters.AddWithValue("@Unit", "");
                        }
                        else
                            if (pheader[r].Trim().ToUpper() == "UNIT")
                            {
                                cmd.Parameters.AddWithValue("@Unit", pfield[r]);
                            }
                    }
                    // Only a failing insert is caught here, such as a repeated product code
                    // hitting IDX_PRODUCTS_CODE. The loop goes on, and RecordAdded counts only
                    // rows actually written.
                    try
                    {
                        cmd.ExecuteNonQuery();
                        RecordAdded++;
                    }
                    catch (Exception ex)
                    {
                        // Shows the first two fields of the line, whatever columns they are.
                        MessageBox.Show("Insert Product record error. " + pfield[0] + Environment.NewLine +
                                                (pfield.Length > 1 ? pfield[1] : "") + Environment.NewLine + ex.Message);
                    }
                }
                readtr.Close();
                // close connection
                sqlite_conn.Close();
                // delete data file
                if (CommandLine["del"] == "Y")
                {
                    if (File.Exists(dataFile))
                    {
                        File.Delete(dataFile);
                    }
                }
                MessageBox.Show("Product record created=" + RecordAdded.ToString());
            }
            catch (Exception ex)
            {
                // Any other failure, such as a bad database path, ends the import with only the
                // exception message.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Button path. Normally Shown has already run the import and closed the form.
        /// </summary>
        private void BtnStart_Click(object sender, EventArgs e)
        {
            this.LoadData();
            this.Close();
        }

        /// <summary>
        /// Runs the import as soon as the form appears, then closes the form, which ends the
        /// application.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            this.BtnStart.Visible = false;
            // Lets the form paint before the import blocks the UI thread.
            Application.DoEvents();
            this.LoadData();
            this.Close();
        }
        /// <summary>
        /// Reads a picture file and returns its bytes, or null when the file does not exist. Images
        /// wider than 240 or taller than 280 are scaled to fit 240x245, keeping aspect ratio, and
        /// re-encoded as JPEG. For example, 480x560 scales by min(0.5, 0.4375) to 210x245. Smaller
        /// images are returned as read, so 240x270 stays as it is.
        /// </summary>
        public static byte[] ReadBlobFile(string filePath)
        {
            byte[] blob = null;
            if (File.Exists(filePath))
            {
                FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);

                try
                {
                    blob = new byte[fs.Length];
                    fs.Read(blob, 0, (int)fs.Length);

                    ImageFn fn = new ImageFn();

                    MemoryStream stream1 = new MemoryStream(blob);
                    Bitmap orgBitmap = new Bitmap(stream1);
                    if (orgBitmap.Width > 240 || orgBitmap.Height > 280)
                    {
                        orgBitmap = (Bitmap)fn.Resize(orgBitmap, new Size(240, 245));
                        MemoryStream stream2 = new MemoryStream();
                        orgBitmap.Save(stream2, ImageFormat.Jpeg);
                        blob = stream2.ToArray();
                        stream1.Close();
                        stream2.Close();
                    }
                    orgBitmap.Dispose();
                }
                finally
                {
                    fs.Close();
                }
            }
            return blob;
        }

        // Creates the tables and indexes of the database.
        private void CreateDatabase(SQLiteConnection pConn)
        {
            string[] executeString = new string[]{
                "CREATE TABLE " + "Settings" + " (" +
                    " SetType TEXT  NULL," +
                    " SetValue TEXT  NULL," +
                    "SetFlag TEXT  NULL" +
                    ");"
                ,
                "CREATE TABLE " + "products" + " (" +
                "  ProductCode TEXT  NULL," +
                "  Description TEXT  NULL," +
                "  LongDescription TEXT  NULL," +
                "  ProductStatus TEXT  NULL," +
                "  SellPrice1 NUMERIC  NULL," +
                "  SellPrice2 NUMERIC  NULL," +
                "  SellPrice3 NUMERIC  NULL," +
                "  SellPrice4 NUMERIC  NULL," +
                "  SellPrice5 NUMERIC  NULL," +
                "  LastPurchasePrice NUMERIC  NULL," +
                "  AveragePrice NUMERIC  NULL," +
                "  Unit TEXT  NULL," +
                "  VendorName TEXT  NULL," +
                "  Vendor TEXT  NULL," +
                "  LocationName TEXT  NULL," +
                "  Location TEXT  NULL," +
                "  ProductType TEXT  NULL," +
                "  StockBalance NUMERIC  NULL," +
                "  MinStockLevel NUMERIC  NULL," +
                "  MinOrder NUMERIC  NULL," +
                "  PictureBlob BLOB  NULL," +
                "  ProductGroup TEXT  NULL," +
                "  GroupDescription TEXT  NULL," +
                "  ProductSubGrp TEXT  NULL," +
                "  SubGrpDescription TEXT  NULL" +
                ")" + ";"
                ,
                "CREATE TABLE " + "sysversion" + " (" +
                 " appsType TEXT  NULL," +
                 " versionNo TEXT  NULL" +
                ");"
                ,
                  "CREATE UNIQUE INDEX " + "IDX_SETTINGS_SetType" + " ON " + "Settings" + "(" +
                "  SetType  ASC," +
                "  SetValue  ASC" +
                ")" + ";"
                ,
                "CREATE UNIQUE INDEX " + "IDX_PRODUCTS_CODE" + " ON " + "products" + "(" +
                "  ProductCode  ASC" +
                ")" + ";"
                ,
                "CREATE UNIQUE INDEX " + "IDX_VERSION_NO" + " ON " + "sysversion" + "(" +
                "  versionNo  ASC" +
                ")" + ";"

            };

            // create tables
            SQLiteCommand cmd = pConn.CreateCommand();

            foreach (string stmt in executeString)
            {
                cmd.CommandText = stmt;
                cmd.ExecuteNonQuery();
            }
        }
        private void CreateVersion(SQLiteConnection pConn, string pAppsType, string pVersionNo)
        {
            SQLiteCommand cmd = pConn.CreateCommand();
            string stmt = @"INSERT INTO sysversion (appstype, versionno)
                        VALUES (@appstype, @versionno)";

            cmd.CommandText = stmt;
            cmd.Parameters.AddWithValue("@appstype", pAppsType);
            cmd.Parameters.AddWithValue("@versionno", pVersionNo);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Writes one Settings row per flag. SetType is "1", the column name goes in SetValue, and
        /// the flag goes in SetFlag as "0" or "1". The unique index on (SetType, SetValue) allows
        /// each name only once.
        /// </summary>
        private void CreateSetting(SQLiteConnection pConn, string pAppsType, string pVersionNo)
        {
            SQLiteCommand cmd = pConn.CreateCommand();
            string stmt = @"INSERT INTO settings(settype, setValue,setFlag)
                        VALUES (@setType, @setValue, @setFlag)";

            cmd.CommandText = stmt;
            cmd.Parameters.AddWithValue("@setType", "1");
            cmd.Parameters.AddWithValue("@setValue", "Group");
            cmd.Parameters.AddWithValue("@setFlag", showGroup.ToString());
            cmd.ExecuteNonQuery();

            cmd.Parameters.AddWithValue("@setType", "1");
            cmd.Parameters.AddWithValue("@setValue", "GroupDescription");
            cmd.Parameters.AddWithValue("@setFlag", showGroupDescription.ToString());
            cmd.ExecuteNonQuery();

            cmd.Parameters.AddWithValue("@setType", "1");
            cmd.Parameters.AddWithValue("@setValue", "LastPrice");
            cmd.Parameters.AddWithValue("@setFlag", showLastPrice.ToString());
            cmd.ExecuteNonQuery();

            cmd.Parameters.AddWithValue("@setType", "1");
            cmd.Parameters.AddWithValue("@setValue", "SellPrice1");
            cmd.Parameters.AddWithValue("@setFlag", showSellPrice1.ToString());
            cmd.ExecuteNonQuery();

            cmd.Parameters.AddWithValue("@setType", "1");
            cmd.Parameters.AddWithValue("@setValue", "SellPrice2");
            cmd.Parameters.AddWithValue("@setFlag", showSellPrice2.ToString());
            cmd.ExecuteNonQuery();

            cmd.Parameters.AddWithValue("@setType", "1");
            cmd.Parameters.AddWithValue("@setValue", "SellPrice3");
            cmd.Parameters.AddWithValue("@setFlag", showSellPrice3.ToString());
            cmd.ExecuteNonQuery();

            cmd.Parameters.AddWithValue("@setType", "1");
            cmd.Parameters.AddWithValue("@setValue", "SellPrice4");
            cmd.Parameters.AddWithValue("@setFlag", showSellPrice4.ToString());
            cmd.ExecuteNonQuery();

            cmd.Parameters.AddWithValue("@setType", "1");
            cmd.Parameters.AddWithValue("@setValue", "SellPrice5");
            cmd.Parameters.AddWithValue("@setFlag", showSellPrice5.ToString());
            cmd.ExecuteNonQuery();


            cmd.Parameters.AddWithValue("@setType", "1");
            cmd.Parameters.AddWithValue("@setValue", "Picture");
            cmd.Parameters.AddWithValue("@setFlag", showPicture.ToString());
            cmd.ExecuteNonQuery();


            cmd.Parameters.AddWithValue("@setType", "1");
            cmd.Parameters.AddWithValue("@setValue", "StockBalance");
            cmd.Parameters.AddWithValue("@setFlag", showStockBalance.ToString());
            cmd.ExecuteNonQuery();

            cmd.Parameters.AddWithValue("@setType", "1");
            cmd.Parameters.AddWithValue("@setValue", "Unit");
            cmd.Parameters.AddWithValue("@setFlag", showUnit.ToString());
            cmd.ExecuteNonQuery();

            cmd.Parameters.AddWithValue("@setType", "1");
            cmd.Parameters.AddWithValue("@setValue", "Vendor");
            cmd.Parameters.AddWithValue("@setFlag", showVendor.ToString());
            cmd.ExecuteNonQuery();

            cmd.Parameters.AddWithValue("@setType", "1");
            cmd.Parameters.AddWithValue("@setValue", "VendorName");
            cmd.Parameters.AddWithValue("@setFlag", showVendorName.ToString());
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Reads -setting. When it is absent, only SellPrice1, Picture, Unit and Group are on.
        /// "ALL", in any case, turns on a fixed set that still leaves SellPrice2–5 and Vendor off.
        /// Otherwise each character position is one flag, in this order: LastPrice, SellPrice1–5,
        /// StockBalance, Picture, Unit, Vendor, VendorName, Group, GroupDescription. Only '1' turns
        /// a flag on, and missing positions stay off. For example, "0100000110010" gives the same
        /// set as the default.
        /// </summary>
        private void GetSetting()
        {
            Arguments CommandLine = new Arguments(Environment.GetCommandLineArgs());
            string showProDetails = CommandLine["setting"];
            if (showProDetails == null)
            {
                this.showSellPrice1 = 1;
                this.showPicture = 1;
                this.showUnit = 1;
                this.showGroup = 1;
                return;
            }
            // An empty value leaves every flag at 0. A bare "-setting" arrives as "true", which
            // has no '1', so it also turns everything off.
            if (showProDetails != null && showProDetails != "")
            {
                if (showProDetails.ToUpper() == "ALL")
                {
                    this.showLastPrice = 1;
                    this.showSellPrice1 = 1;
                    this.showSellPrice2 = 0;
                    this.showSellPrice3 = 0;
                    this.showSellPrice4 = 0;
                    this.showSellPrice5 = 0;
                    this.showStockBalance = 1;
                    this.showPicture = 1;
                    this.showUnit = 1;
                    this.showVendor = 0;
                    this.showVendorName = 1;
                    this.showGroup = 1;
                    this.showGroupDescription = 1;
                }
                else
                {
                    char[] setting = showProDetails.ToCharArray();
                    if (setting.Length >= 1 && setting[0] == '1')
                    {
                        this.showLastPrice = 1;
                    }
                    if (setting.Length >= 2 && setting[1] == '1')
                    {
                        this.showSellPrice1 = 1;
                    }
                    if (setting.Length >= 3 && setting[2] == '1')
                    {
                        this.showSellPrice2 = 1;
                    }
                    if (setting.Length >= 4 && setting[3] == '1')
                    {
                        this.showSellPrice3 = 1;
                    }
                    if (setting.Length >= 5 && setting[4] == '1')
                    {
                        this.showSellPrice4 = 1;
                    }
                    if (setting.Length >= 6 && setting[5] == '1')
                    {
                        this.showSellPrice5 = 1;
                    }
                    if (setting.Length >= 7 && setting[6] == '1')
                    {
                        this.showStockBalance = 1;
                    }
                    if (setting.Length >= 8 && setting[7] == '1')
                    {
                        this.showPicture = 1;
                    }
                    if (setting.Length >= 9 && setting[8] == '1')
                    {
                        this.showUnit = 1;
                    }
                    if (setting.Length >= 10 && setting[9] == '1')
                    {
                        this.showVendor = 1;
                    }
                    if (setting.Length >= 11 && setting[10] == '1')
                    {
                        this.showVendorName = 1;
                    }
                    if (setting.Length >= 12 && setting[11] == '1')
                    {
                        this.showGroup = 1;
                    }
                    if (setting.Length >= 13 && setting[12] == '1')
                    {
                        this.showGroupDescription = 1;
                    }
                }
            }
        }
    }
}
