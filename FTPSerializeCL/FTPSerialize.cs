/*
 * Keeps a firmware binary and a software binary, with their file names, in a DataStore. It writes
 * that store as a binary-serialized or XML-serialized package file, with optional Blowfish
 * encryption, and reads such packages back. It can also write either stored binary out to a file
 * that the user picks in a save dialog. The constructor sets the work flag and the Blowfish
 * instance that the other methods share. When work is false, ReadFileToData, SaveToPkgFile and
 * SaveBin_ToFile return at once. A typical order is: construct, ReadFileToData for each type
 * (often after OpenFileDlg), then SaveToPkgFile; or construct, ReadFromPkgFile, then
 * SaveBin_ToFile.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using BlowFishCS;

namespace FTPSerializeCL
{
    public class FTPSerialize
    {
        // ------------- public methods ---------------
        public FTPSerialize(string passphrase, string cipherKey)
        {
            // The passphrase must match this exact, case-sensitive string; any other value, null
            // included, leaves work false and bf unassigned.
            if (passphrase != "AlaMaKotaAlaMaKotaAlaMaKota")
            {
                work = false;
                return;
            }
            else
            {
                work = true;
                // Packages encrypted with this key can only be decrypted by an instance built with
                // the same key.
                bf = new BlowFish(cipherKey);
            }

        }

        /// <summary>
        /// Reads the whole file into memory and stores it in the FW or SW slot, with the name
        /// stripped of its directory; for FileType.Bin the bytes are read and then dropped, and I/O
        /// exceptions reach the caller because nothing here catches them.
        /// </summary>
        public void ReadFileToData(FileType ft, string fn)
        {
            if (!work) return;

            byte[] tb = File.ReadAllBytes(fn);

            switch (ft)
            {
                case FileType.FW:
                    // The name set here is later offered as the suggested file name by
                    // SaveBin_ToFile.
                    data.fwName = Path.GetFileName(fn);
                    data.FW_Bin = tb;
                    break;
                case FileType.SW:
                    data.swName = Path.GetFileName(fn);
                    data.SW_Bin = tb;
                    break;
                default:
                    break;
            } //end switch
            return;
        }

        /// <summary>
        /// Returns the dialog result; fn is the chosen path on OK and string.Empty for any other
        /// result, and only the Bin type starts in the current directory.
        /// </summary>
        public DialogResult OpenFileDlg(out string fn, FileType ft)
        {
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.SupportMultiDottedExtensions = true;
            ofd.CheckFileExists = true;
            ofd.Multiselect = false;
            switch (ft)
            {
                case FileType.FW:
                    ofd.Title = "Load firmware";
                    ofd.DefaultExt = "mhx";
                    ofd.Filter = "Firmware file (*.mhx) | *.mhx";
                    break;
                case FileType.SW:
                    ofd.Title = "Load software";
                    ofd.DefaultExt = "exe";
                    ofd.Filter = "Software file (*.exe) | *.exe";
                    break;
                case FileType.Bin:
                    ofd.Title = "Load package file";
                    ofd.InitialDirectory = Environment.CurrentDirectory;
                    ofd.DefaultExt = "bin";
                    ofd.Filter = "Bin package file (*.bin) | *.bin";
                    break;
                default:
                    break;
            } //end switch	

            fn = string.Empty;
            DialogResult res = ofd.ShowDialog();
            if (res == DialogResult.OK) fn = ofd.FileName;

            return res;
        }

        /// <summary>
        /// fn goes in as the suggested file name and comes out as the chosen path on OK, or as
        /// string.Empty otherwise; the title is the same for every type.
        /// </summary>
        public DialogResult SaveFileDlg(ref string fn, FileType ft)
        {
            SaveFileDialog sfd = new SaveFileDialog();

            sfd.Title = "Save package file";
            sfd.SupportMultiDottedExtensions = true;
            sfd.CheckFileExists = false;
            sfd.FileName = fn;
            switch (ft)
            {
                case FileType.FW:
                    sfd.DefaultExt = "mhx";
                    sfd.Filter = "Firmware file (*.mhx) | *.mhx|All files (*.*)|*.*";
                    break;
                case FileType.SW:
                    sfd.DefaultExt = "exe";
                    sfd.Filter = "Software file (*.exe) | *.exe|All files (*.*)|*.*";
                    break;
                case FileType.Bin:
                    sfd.InitialDirectory = Environment.CurrentDirectory;
                    sfd.DefaultExt = "bin";
                    sfd.Filter = "Bin package file (*.bin) | *.bin|All files (*.*)|*.*";
                    break;
                default:
                    break;
            } //end switch	

            fn = string.Empty;
            DialogResult res = sfd.ShowDialog();
            if (res == DialogResult.OK) fn = sfd.FileName;

            return res;
        }

        /// <summary>
        /// Replaces data as a whole with the store read from binFile and returns 0, or returns -1
        /// with msg set when an exception is caught; enc and serMde must match the values used when
        /// the package was saved, and the catch path reads work, which decides between -1 and 0.
        /// </summary>
        public int ReadFromPkgFile(string binFile, SerializeMode serMde, bool enc, ref string msg)
        {
            try
            {
                byte[] tb = File.ReadAllBytes(binFile);

                MemoryStream ds = null;

                if (enc)
                {
                    // The whole file is decrypted before any parsing, so a wrong key or a wrong
                    // enc flag shows up as a decryption or deserialization exception that the
                    // catch below handles.
                    tb = bf.Decrypt_ECB(tb);
                }
                ds = new MemoryStream(tb);

                switch (serMde)
                {
                    case SerializeMode.Bin:
                        BinaryFormatter bfmt = new BinaryFormatter();
                        // The binder lets only DataStore through; any other type name in the
                        // stream throws SerializationException, which the catch turns into -1.
                        bfmt.Binder = new DataStoreBinder();
                        data = (DataStore)bfmt.Deserialize(ds);
                        break;
                    case SerializeMode.Xml:
                        XmlSerializer xs = new XmlSerializer(typeof(DataStore));
                        XmlReaderSettings xrs = new XmlReaderSettings();
                        // Prohibiting DTDs and removing the resolver stops the XML reader from
                        // loading external entities or documents.
                        xrs.DtdProcessing = DtdProcessing.Prohibit;
                        xrs.XmlResolver = null;
                        using (XmlReader xr = XmlReader.Create(ds, xrs))
                        {
                            data = (DataStore)xs.Deserialize(xr);
                        }
                        break;
                    default:
                        break;
                } //end switch

                return 0;
            } //end try
            catch (Exception ee)
            {
                if (work)
                {
                    msg = ee.Message;
                    return -1;
                }
                else
                {
                    msg = string.Empty;
                    return 0;
                } //end else
            } //end catch 

        }

        /// <summary>
        /// Serializes into memory and encrypts before writing, so the file is written, or
        /// overwritten, in a single WriteAllBytes call, and only after both steps succeed.
        /// </summary>
        public int SaveToPkgFile(string outFile, SerializeMode serMde, bool enc, ref string msg)
        {
            if (!work) return 0;
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    switch (serMde)
                    {
                        case SerializeMode.Bin:
                            BinaryFormatter bfmt = new BinaryFormatter();
                            bfmt.Serialize(ms, data);
                            break;
                        case SerializeMode.Xml:
                            XmlSerializer xs = new XmlSerializer(typeof(DataStore));
                            // XmlSerializer writes every public read/write property, so each
                            // binary is written under both its fwBin/swBin name and its
                            // FW_Bin/SW_Bin name; the read-only size properties are not written.
                            xs.Serialize(ms, data);
                            break;
                        default:
                            break;
                    } //end switch

                    byte[] outBytes = ms.ToArray();

                    if (enc)
                    {
                        outBytes = bf.Encrypt_ECB(outBytes);
                    }
                    File.WriteAllBytes(outFile, outBytes);
                }
                return 0;
            } //end try
            catch (Exception ee)
            {
                if (work)
                {
                    msg = ee.Message;
                    return -1;
                }
                else
                {
                    msg = string.Empty;
                    return 0;
                } //end else
            } //end catch 

        }

        /// <summary>
        /// Writes one stored binary to a path that the user picks, suggesting the stored file name;
        /// returns -1 with "No data to save" when that slot is null or empty, -1 when the dialog is
        /// not confirmed, 0 on success.
        /// </summary>
        public int SaveBin_ToFile(FileType ft, ref string msg)
        {
            if (!work) return 0;
            string fn = string.Empty;

            DialogResult res = DialogResult.Cancel;

            switch (ft)
            {
                case FileType.SW:
                    if (data.swBin == null || data.swBin.Length == 0)
                    {
                        msg = "No data to save";
                        return -1;
                    }
                    fn = data.swName;
                    res = SaveFileDlg(ref fn, FileType.SW);
                    break;
                case FileType.FW:
                    if (data.fwBin == null || data.fwBin.Length == 0)
                    {
                        msg = "No data to save";
                        return -1;
                    }
                    fn = data.fwName;
                    res = SaveFileDlg(ref fn, FileType.FW);
                    break;
                default:
                    break;
            } //end switch	

            // For FileType.Bin, res is still Cancel here, so the method returns -1 without setting
            // msg.
            if (res != DialogResult.OK) return -1;

            try
            {
                int ret = -1;
                switch (ft)
                {
                    case FileType.SW:
                        File.WriteAllBytes(fn, data.swBin);
                        ret = 0;
                        break;
                    case FileType.FW:
                        File.WriteAllBytes(fn, data.fwBin);
                        ret = 0;
                        break;
                    default:
                        break;
                }

                return ret;
            } //end try
            catch (Exception ee)
            {
                if (work)
                {
                    msg = ee.Message;
                    return -1;
                }
                else
                {
                    msg = string.Empty;
                    return 0;
                } //end else
            } //end catch 

        }

        // ---- data store ----------------
        [Serializable]
        public class DataStore
        {
            /// <summary>
            /// desc, fwInfo and swInfo are set to empty and serialized with the rest, but nothing
            /// in this class fills them.
            /// </summary>
            public string desc
            { get; set; }
            public string fwName
            { get; set; }
            public string swName
            { get; set; }
            public string fwInfo
            { get; set; }
            public string swInfo
            { get; set; }
            public byte[] fwBin
            { get; set; }
            public byte[] swBin
            { get; set; }

            /// <summary>
            /// Strings start empty and binaries start null until a setter runs; XmlSerializer needs
            /// this parameterless constructor to build instances.
            /// </summary>
            public DataStore()
            {
                desc = string.Empty;
                fwName = string.Empty;
                swName = string.Empty;
                fwInfo = string.Empty;
                swInfo = string.Empty;
                fwBin = null;
                swBin = null;
            }

            /// <summary>
            /// The setter copies into a new array, so later changes to the caller's array do not
            /// reach the stored firmware; a null value throws at value.Length.
            /// </summary>
            public byte[] FW_Bin
            {
                get { return fwBin; }
                set
                {
                    fwBin = new byte[value.Length];
                    value.CopyTo(fwBin, 0);
                }
            }
            /// <summary>
            /// The same copy rule as FW_Bin applies to the software slot.
            /// </summary>
            public byte[] SW_Bin
            {
                get { return swBin; }
                set
                {
                    swBin = new byte[value.Length];
                    value.CopyTo(swBin, 0);
                }
            }
            /// <summary>
            /// Reads fwBin.Length directly, so firmware must be loaded first; with fwBin null this
            /// throws NullReferenceException.
            /// </summary>
            public int FW_Size
            { get { return fwBin.Length; } }
            public int SW_Size
            { get { return swBin.Length; } }

        } // endof data store

        // ------------- enums ---------------
        public enum FileType
        {
            /// <summary>
            /// FW and SW select the two binary slots and their dialog filters; Bin is used only for
            /// the package file dialogs.
            /// </summary>
            FW,
            SW,
            Bin
        };

        /// <summary>
        /// Selects BinaryFormatter or XmlSerializer, and the same mode must be used to read a
        /// package as was used to save it.
        /// </summary>
        public enum SerializeMode
        {
            Bin,
            Xml
        };

        // ------------- "public"? fields ---------------
        public DataStore data = new DataStore();

        // ---- restricts binary package contents to the data store ----------------
        private sealed class DataStoreBinder : SerializationBinder
        {
            /// <summary>
            /// Only the full type name is compared, and the assembly name is ignored; for the
            /// nested type it is "FTPSerializeCL.FTPSerialize+DataStore", with the '+' that .NET
            /// uses for nesting.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(DataStore).FullName)
                    return typeof(DataStore);
                throw new SerializationException("Unexpected type in package file: " + typeName);
            }
        }

        // ------------- private fields ---------------
        BlowFish bf;
        /// <summary>
        /// Set only by the constructor, and true only when the passphrase matched; it guards the
        /// loading and saving methods and picks the result that their catch blocks return.
        /// </summary>
        bool work;
    }
}
