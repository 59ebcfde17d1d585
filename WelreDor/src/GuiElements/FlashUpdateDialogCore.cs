/*
 * Checks a zipped firmware package and loads its flash image, then reads the connected device's
 * firmware version and type. verifyFile first scans the archive's entry names. It then calls
 * getInfoFile to read the text descriptor and check the application version. Last it calls
 * getBytesACCFlash, which parses the bank-01 hex entry through getBank01 into an address-keyed
 * table and lays that table over a 0xFF-filled image. setDevice must run before
 * getCurrentDeviceVersion, because it binds the flash update service that call reads from.
 * Observers get UDDATEFILE once the descriptor values are stored, and UPDATEDEVICE once the device
 * values are stored.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using GeneralSources.Observer.Complex;
using ICSharpCode.SharpZipLib.Zip;
using System.Resources;

namespace WelreDor.GuiElements
{
    /// <summary>
    /// This class represents the core of the FlashUpdateDialogCore.
    /// It contains all the methods to do the flashupdate.
    /// </summary>
    class FlashUpdateDialogCore : Subject
    {
        // these variables are used to signal events
        private ResourceManager m_ResourceManager;
        /// <summary>
        /// Event key passed to UpdateObservers once getInfoFile has filled FileSoftWareVersion,
        /// FiledefaultType and FileDefaultSubType.
        /// </summary>
        public const string UDDATEFILE = "UDPATEFILE";
        /// <summary>
        /// Event key passed to UpdateObservers once getCurrentDeviceVersion has filled SWVersion,
        /// defaultType and defaultSubType.
        /// </summary>
        public const string UPDATEDEVICE = "UPDATEDEVICE";
        /// <summary>
        /// Data records of the last parsed bank-01 entry, in file order; getBank01 clears it and
        /// refills it on each call.
        /// </summary>
        internal List<Page> MyPages = new List<Page>();
        /// <summary>
        /// Set by setDevice from the device's service list; getCurrentDeviceVersion calls through
        /// it, so it is null until setDevice has found a matching service.
        /// </summary>
        public XDOP.schemas_galdevia_org.service.ISMCU5FlashUpdate MyFlashUpdateService;
        /// <summary>
        /// Also picked from the service list by setDevice, but it is optional there: setDevice does
        /// not fail when the device lacks it.
        /// </summary>
        public XDOP.schemas_galdevia_org.service.ISTreadmillGeneralConfig MyGeneralConfigService;

        public CodeGenerator.IDeviceObject device;
        /// <summary>
        /// Read from the package's text descriptor by getInfoFile.
        /// </summary>
        public byte FiledefaultType, FileDefaultSubType;
        public string FileSoftWareVersion;
        /// <summary>
        /// Read from the device by getCurrentDeviceVersion.
        /// </summary>
        public byte defaultType, defaultSubType;
        public string SWVersion;
        /// <summary>
        /// Image buffer of 262144 bytes; getBytesACCFlash rewrites only its first 0x030000 (196608)
        /// bytes, so bytes past that keep their earlier contents, which are zero on a new instance.
        /// </summary>
        private byte[] myBytesACCFlash = new byte[262144];

        /// <summary>
        /// creates a new instance of the FlashUpdateDialogCore.
        /// </summary>
        public FlashUpdateDialogCore()
        {

            // Supplies the localized texts returned through errorDescription.
            m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());
        }
        /// <summary>
        /// retrieves data of acc-file
        /// </summary>
        public byte[] BytesACCFlash { get { return myBytesACCFlash; } }

        #region loading file
        /// <summary>
        /// get infos from file
        /// </summary>
        /// <param name="fileName">path of file</param>
        public bool verifyFile(string fileName,string appversion,out string errorDescription)
        {
            // Returns true only if the archive holds exactly one entry whose name contains "hex",
            // at least one ".txt" entry, a descriptor with all required keys and an accepted
            // application version, and a readable bank-01 entry; otherwise it returns false.
            errorDescription = "";
            bool infofile = false;
            int filesInFile = 0;
            try
            {
                ZipFile file = new ZipFile(fileName);
                // Name checks here are case-sensitive; an entry named "data.hex" counts as the
                // flash file.
                foreach (ZipEntry entry in file)
                {
                    if (entry.Name.Contains("hex"))
                    {
                        filesInFile++;

                    }
                    if (entry.Name.EndsWith(".txt"))
                    {
                        infofile = true;

                    }
                }
                file.Close();
                // Entries "a.hex" and "b.hex" give filesInFile 2 and fail here, and so does an
                // archive with no such entry.
                if (filesInFile != 1)
                {
                    errorDescription = m_ResourceManager.GetString("FileMissing");
                    return false; // only one flashfile is allowed
                }
                if (!infofile)
                {
                    errorDescription = m_ResourceManager.GetString("MissingInfofile");
                    return false;//no infofile!
                }
                // The descriptor is checked before the image is parsed, so a rejected application
                // version stops the load before any bytes are copied.
                if( !getInfoFile(fileName , appversion , out errorDescription))
                    return false;
                // This call can return false with errorDescription still empty, for example when
                // no entry name contains "b01".
                if (!getBytesACCFlash(fileName,out errorDescription))
                    return false;
             }
            catch (ZipException ex)
            {
                // Only archive format errors are caught here; the helpers turn IO errors into
                // false themselves.
                errorDescription =m_ResourceManager.GetString( "ErrorZip")+ ex.Message;
                 return false;
            }

            if (filesInFile != 1)
            {
                errorDescription = m_ResourceManager.GetString("FileMissing");
                return false; // only one flashfile is allowed
            }

            getFileVersion();
            return true;
        }

        public bool getBytesACCFlash(string fileName, out string errorDescription)
        {
            
            errorDescription = "";
            // Maps a byte address, computed by GetAddressFromPageIndex, to the data bytes of one
            // record.
            Hashtable programBuffer = new Hashtable();
            try
            {
                ZipEntry entry;
                ZipInputStream inputFile = new ZipInputStream(File.OpenRead(fileName));
                bool bank01 = false;
                while ((entry = inputFile.GetNextEntry()) != null)
                {
                    // This match ignores case, unlike the name checks in verifyFile.
                    if (entry.Name.ToLower().Contains("b01"))
                    {
                        try
                        {
                            getBank01(entry, inputFile, ref programBuffer);
                            bank01 = true;
                        }
                        catch (Exception ex)
                        {
                            // Any parse error ends the load with this message, including a
                            // repeated record address, which Hashtable.Add rejects.
                            errorDescription = m_ResourceManager.GetString("FailureInFile") + " b01: " + ex.Message;
                            return false;
                        }

                    }

                }
                inputFile.Close();
                if (!bank01)//buffer empty
                {
                    return false;
                }
                // Only the first 0x030000 (196608) bytes of the image are rebuilt.
                int Count = 0x030000;

                for (int index = 0; index < Count; index++)
                {
                    // Addresses that no record covers stay 0xFF.
                    myBytesACCFlash[index] = 0xFF;
                }
                for (int index = 0; index < Count; index++)
                {
                    
                    // Records are found by their start address: a record on page 3 starts at 384,
                    // and its bytes are copied from offset 384 onward.
                    if (programBuffer.Contains(index))
                    {
                        Array.Copy((byte[])programBuffer[index], 0, myBytesACCFlash, index, ((byte[])programBuffer[index]).Length);
                        
                    }

                }
                return true;

            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// get the Byte Data from the File
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="infile"></param>
        /// <param name="programBuffer"></param>
        public void getBank01(ZipEntry entry, ZipInputStream infile, ref Hashtable programBuffer)
       {
		   
            // Parses one Intel HEX style entry: after the first character come two hex digits of
            // length, four address characters, two record-type characters, then the data.
            MyPages.Clear();
            // The buffer is sized by the entry size that the zip header records.
            byte[] ByteBuffer = new byte[entry.Size];
            int size = 0;
            // Read may return fewer bytes than asked, so the loop keeps reading at offset size
            // until Read returns 0.
            int count = infile.Read(ByteBuffer, 0, Math.Min(2048, ByteBuffer.Length));


            while (count > 0)
            {

                size += count;
                count = infile.Read(ByteBuffer, size, Math.Min(2048, ByteBuffer.Length - size));
            }


            /* end of reading zip entry */

            StringReader infileReader = new StringReader(System.Text.Encoding.UTF8.GetString(ByteBuffer));
            String line;

            while ((line = infileReader.ReadLine()) != null)
            {
                try
                {
                    // Each line needs at least nine characters; a shorter or blank line throws,
                    // and the whole load fails.
                    string recordType = line.Substring(7, 2);
                    // Record type 01 stops parsing, so any lines after it are ignored.
                    if (recordType.Equals("01"))//end of file
                    {
                        return;
                    }
                    // The length is hex: "10" gives 16 bytes, so the data field is 32 characters
                    // starting at index 9.
                    int recordLength = getdezimal(line.Substring(1, 2));
                    // The four address characters are later parsed as a decimal page number.
                    string page = line.Substring(3, 4);
                    string data = line.Substring(9, recordLength * 2);
                    // Record types other than 00 and 01 are read but not stored.
                    if (recordType.Equals("00"))//data
                    {
                        // The table and MyPages each get their own byte array, both decoded from
                        // the same data.
                        programBuffer.Add(GetAddressFromPageIndex(page), asciitohex(data));
                        MyPages.Add(new Page(int.Parse(page), asciitohex(data)));
                    }

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

        }

        /// <summary>
        /// Turns a page field into a byte address at 128 bytes per page: "0012" gives 12 * 128 =
        /// 1536.
        /// </summary>
        private int GetAddressFromPageIndex(string address)
        {
            int index = int.Parse(address);
            return index * 128;

        }

        /// <summary>
        /// computes a power
        /// </summary>
        /// <param name="zahl">number</param>
        /// <param name="exponent">exponent</param>
        /// <returns>result</returns>
        private int power(int zahl, int exponent)
        {
            // power(16, 2) multiplies 16 twice and gives 256; an exponent of 0 or below gives 1.
            if (exponent == 0)
                return 1;
            else
            {
                int result = 1;
                for (int i = 0; i < exponent; i++)
                    result *= zahl;
                return result;
            }
        }

        /// <summary>
        /// convert hex to decimal
        /// </summary>
        /// <param name="hex">hexnumber</param>
        /// <returns>Decimal number</returns>
        private int getdezimal(string hex)
        {
            // Adds each digit times 16 to the power of its place from the right: "1F" gives 1 * 16
            // + 15 = 31. Letters may be upper or lower case.
            int returnvalue = 0;
            int length = hex.Length;

            for (int i = 0; i < length; i++)
            {
                char eingabestring = hex.ToUpper()[i];
                if (eingabestring >= 'A' && eingabestring <= 'F')
                    returnvalue += Convert.ToInt32((eingabestring - 'A' + 10) * power(16, hex.Length - i - 1));
                else
                    returnvalue += Convert.ToInt32((hex[i] - '0') * power(16, hex.Length - i - 1));
            }
            return returnvalue;
        }

        /// <summary>
        /// convert ascii to hex
        /// </summary>
        /// <param name="asciistring">ascii string as input</param>
        /// <returns>hex as result</returns>
        private byte[] asciitohex(string asciistring)
        {
            // Decodes two characters per byte: "0A1B" gives {0x0A, 0x1B}.
            int laenge = asciistring.Length;
            byte[] returnvalue = new byte[(laenge + 1) / 2];
            for (int i = 0; i < laenge; i += 2)
                returnvalue[i / 2] = (byte)getdezimal(asciistring.Substring(i, 2));
            return returnvalue;
        }

        #endregion

        /// <summary>
        /// get the Fileversion
        /// </summary>
        private void getFileVersion()
        {

        }

        #region interactions with device
        public void setDevice(CodeGenerator.IDeviceObject device)
        {
            // If several services have the same type, the last one in the collection is kept.
            ICollection<CodeGenerator.IServiceObject> Services = device.Services;
            foreach (CodeGenerator.IServiceObject service in Services)
            {
                if (service.ServiceType.Equals(XDOP.schemas_galdevia_org.service.MCU5FlashUpdate.CodeGeneratorServiceType))
                {

                    MyFlashUpdateService = (XDOP.schemas_galdevia_org.service.ISMCU5FlashUpdate)service;
                    
                }
                else if (service.ServiceType.Equals(XDOP.schemas_galdevia_org.service.TreadmillGeneralConfig.CodeGeneratorServiceType))
                {
                    
                    MyGeneralConfigService = (XDOP.schemas_galdevia_org.service.ISTreadmillGeneralConfig)service;
                }
            }
            // Only the flash update service is required; the general config service may stay null.
            if (MyFlashUpdateService == null)
            {
                 throw new Exception("Specified device hasn't serviceType (" + XDOP.schemas_galdevia_org.service.MCU5FlashUpdate.CodeGeneratorServiceType + ")");
            }
            this.device = device;

            // Reads the device values at once, which raises UPDATEDEVICE.
            getCurrentDeviceVersion();

        }

        public void getCurrentDeviceVersion()
        {
            string firmwareversion ="";
            Byte type = 0;
            Byte subtype = 0;
            // Both calls fill their ref arguments; if a call leaves them untouched, the defaults
            // above are kept.
            MyFlashUpdateService.GetFirmwareVersion(ref firmwareversion);
            MyFlashUpdateService.GetDefaultType(ref type, ref subtype);
            SWVersion = firmwareversion;
            
            defaultType = type;
            defaultSubType = subtype;

            // Observers are told only after all three fields are set.
            UpdateObservers(UPDATEDEVICE);

        }
        #endregion

        #region file interactions
        public bool  getInfoFile(string fileName, string appVersion,out string errorDescription)
        {
            // The descriptor checks run only inside the loop, so an archive with no entry ending
            // in "txt" returns true.
            errorDescription = "";
            try
            {
                Dictionary<string, string> entries = new Dictionary<string, string>();
                ZipEntry fileEntry;
                ZipInputStream inputFile = new ZipInputStream(File.OpenRead(fileName));
                while ((fileEntry = inputFile.GetNextEntry()) != null)
                {
                    // Every entry ending in "txt" is read into the same dictionary.
                    if (fileEntry.Name.EndsWith("txt"))
                    {
                        /************************************************************************/
                        /* reading zip entry in first step into buffer */

                        byte[] ByteBuffer = new byte[fileEntry.Size];
                        int size = 0;
                        int count = inputFile.Read(ByteBuffer, 0, Math.Min(2048, ByteBuffer.Length));


                        while (count > 0)
                        {

                            size += count;
                            count = inputFile.Read(ByteBuffer, size, Math.Min(2048, ByteBuffer.Length - size));
                        }


                        /* end of reading zip entry */

                        StringReader infileReader = new StringReader(System.Text.Encoding.UTF8.GetString(ByteBuffer));
                        String line;

                        while ((line = infileReader.ReadLine()) != null)
                        {

                            // Each line is split at its first colon: "DefaultType:3" stores key
                            // "DefaultType" with value "3". Lines with no colon, or starting with
                            // one, are skipped, and Add throws on a repeated key.
                            int pos = line.IndexOf(":");
                            if (pos > 0)
                            {
                                entries.Add(line.Substring(0, pos), line.Substring(pos + 1));
                            }
                        }
                        // All four keys must be present, and key names are case-sensitive.
                        if( !entries.ContainsKey("Applicationversion"))
                        {
                            errorDescription= m_ResourceManager.GetString("MissingInfo");
                            return false;
                        }
                        if( !entries.ContainsKey("SoftwareVersion"))
                        {
                            errorDescription= m_ResourceManager.GetString("MissingInfo");
                            return false;
                        }
                        if( !entries.ContainsKey("DefaultType"))
                        {
                            errorDescription= m_ResourceManager.GetString("MissingInfo");
                            return false;

                        }
                        if( !entries.ContainsKey("DefaultSubType"))
                        {
                            errorDescription= m_ResourceManager.GetString("MissingInfo");
                            return false;
                        }
                            
                        FileSoftWareVersion = entries["SoftwareVersion"];
                        // byte.Parse accepts only whole numbers from 0 to 255.
                        FiledefaultType = byte.Parse(entries["DefaultType"]);
                        FileDefaultSubType = byte.Parse(entries["DefaultSubType"]);



                        // Observers get the package values before the application version check,
                        // so they are told even when that check then rejects the file.
                        UpdateObservers(UDDATEFILE);

                        // Compares the running version appVersion with the minimum in the file,
                        // one number at a time from the left. With appVersion "2.1.0" and file
                        // "2.0", 2 equals 2, then 1 beats 0, so the file is accepted. "1.5"
                        // against "2.0" fails on 1 < 2, and equal versions pass. An appVersion
                        // without a dot skips the loop and is rejected, while a file version
                        // without a dot is accepted.
                        bool AppVersionIsOK = false;
                        try
                        {
                            string fileAppVersion = entries["Applicationversion"];
                            int filepos = 0;
                            int filedot = fileAppVersion.IndexOf('.');
                            int aktpos = 0;
                            int aktdot = appVersion.IndexOf('.');
                            while (aktdot >= 0)
                            {
                                if (filedot < 0)
                                {
                                    AppVersionIsOK = true;
                                    break;
                                }
                                int filenumber = int.Parse(fileAppVersion.Substring(filepos, filedot - filepos));
                                int actnumber = int.Parse(appVersion.Substring(aktpos, aktdot - aktpos));
                                if (actnumber < filenumber)
                                {
                                    AppVersionIsOK = false;
                                    break;
                                }
                                else if (actnumber > filenumber)
                                {
                                    AppVersionIsOK = true;
                                    break;
                                }
                                else //otherwise loop again and next Number
                                {
                                    // The file version's last number has been reached with every
                                    // number equal, so the application is at least as new.
                                    if (filedot > fileAppVersion.Length - 2)
                                    {
                                        AppVersionIsOK = true;
                                        break;
                                    }
                                    // appVersion ran out first, so the result stays false.
                                    if (aktdot > appVersion.Length - 2)
                                    {
                                        break;
                                    }
                                    aktpos = aktdot + 1;
                                    filepos = filedot + 1;
                                    aktdot = appVersion.IndexOf('.', aktpos);
                                    filedot = fileAppVersion.IndexOf('.', filepos);
                                    // The last number has no dot after it, so the string's end
                                    // marks its end.
                                    if (aktdot == -1)
                                        aktdot = appVersion.Length;
                                    if (filedot == -1)
                                        filedot = fileAppVersion.Length;
                                    continue;
                                }

                            }
                        }
                        catch (Exception)
                        {
                            // A part that is not a number makes int.Parse throw, and that is
                            // reported here.
                            errorDescription =m_ResourceManager.GetString("ErrorCheckingAppVersion");
                            return false;
                        }
                        if (!AppVersionIsOK)
                        {
                            errorDescription = m_ResourceManager.GetString("NewerAppVersionRequired");
                            return false;
                        }
                    }
                }
                inputFile.Close();
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
        #endregion



    }
}
