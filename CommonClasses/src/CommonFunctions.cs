using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.ConstrainedExecution;
using System.Security;

namespace CommonClasses
{
    public class CommonFunctions
    {
        private static byte[] MyEventMask = new byte[1];
        private static object lockEventMask = new object();

        public static string LoggerPath
        {
            get
            {
                // Loads the configuration on every read so the path follows the current data
                // folder.
                Configuration mc = Configuration.getInstance();
                mc.load();
                return System.IO.Path.Combine(mc.DataFolder, @"XDOP\Log");
            }
        }

        /// <summary>
        /// Configures log4net from the named xml file in the program folder if it is there,
        /// otherwise from the LoggerConfig.xml in the log folder.
        /// </summary>
        /// <param name="fileName">name of the log4net xml file, f.e. "RalmeTro.log4net.xml"</param>
        public static void XmlConfigureLogger(string fileName)
        {
            string file = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (System.IO.File.Exists(file))
                log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo(file));
            else
                GeneralSources.Logging.LoggerConfig.configLogger(LoggerPath);
        }

        public static byte[] EventMask
        {
            get
            {
                lock (lockEventMask)
                {
                    List<byte> retArr = new List<byte>();

                    // Returns distinct bytes in first-seen order as a new array, so callers cannot
                    // change the stored mask through the result.
                    foreach (byte temp in MyEventMask)
                    {
                        if (!(retArr.Contains(temp))) retArr.Add(temp);
                    }

                    return retArr.ToArray();
                }
            }
            set
            {
                lock (lockEventMask)
                {
                    // Stores the caller's array itself; AddToEventMask and RemoveFromEventMask
                    // then index element 0, so an empty array makes them throw.
                    MyEventMask = value;
                }
            }
        }

        /// <summary>
        /// Calculates the serial key from the type code digits, the number and the firmware version string.
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <param name="c3"></param>
        /// <param name="num"></param>
        /// <param name="firmware"></param>
        /// <param name="Bit32"></param>
        /// <returns></returns>
        public static string getSerialKey(char c1, char c2, char c3, UInt32 num, string firmware, Boolean Bit32)
        {
            // Hashes go over the decimal text of the intermediate key, so the result depends on
            // the exact formatting of that number.
            Int64 key;
            // The char terms use the character codes, and c1 / c2 is integer division, so the
            // subtracted part is 0 unless c1 >= c2. For '1','2','3' it is 49 + 100 + 306 - 0 = 455
            // before num is added.
            key = (UInt32)(c1 + 2 * c2 + 6 * c3) - 3 * Math.Abs(c1 / c2);
            key += num;

            if (Bit32)
            {
                // Math.Abs on an int throws OverflowException when the hash is exactly
                // Int32.MinValue.
                key = Math.Abs(GetHashCode32((key).ToString()) );
                key += Math.Abs(GetHashCode32(firmware));
            }
            else
            {
                key = Math.Abs(GetHashCode64((key).ToString()) );
                key += Math.Abs(GetHashCode64(firmware));
            }
            // Math.Abs throws OverflowException on Int64.MinValue; the sum of two absolute int
            // hashes cannot reach it.
            key = Math.Abs(key);

            // Scales small results up to at least five digits. A key of 0 never grows, so the loop
            // would never end on a zero sum.
            while (key < 10000)
            {
                key *= 40;
            }

            return key.ToString();
        }







        /// <summary>
        /// Calculate a 32 bit int hashcode
        /// original code from STACKOVERFLOW:
        /// http://stackoverflow.com/questions/8831985/deterministic-hashcode-in-c-sharp
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        [SecuritySafeCritical]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        public static unsafe int GetHashCode32(string s)
        {
            fixed (char* str = s)
            {
                char* chPtr = str;
                // Both hash lanes start from 5381 in each 16-bit half; the result must stay
                // identical to keep keys compatible with existing devices, so do not change
                // constants or order.
                int hash1 = (5381 << 16) + 5381;
                int hash2 = hash1;
                int* ptr = (int*)chPtr;
                // Reads the string as 32-bit words, two chars per int, four chars per loop turn.
                // When length is 1 or 3 the last read takes the char after the end, which is the
                // string's terminating zero in the CLR layout.
                for (int length = s.Length; length > 0; length -= 4)
                {
                    hash1 = (hash1 << 5) + hash1 + (hash1 >> 27) ^ *ptr;
                    if (length <= 2)
                    {
                        break;
                    }
                    hash2 = (hash2 << 5) + hash2 + (hash2 >> 27) ^ ptr[1];
                    ptr += 2;
                }
                return hash1 + hash2 * 1566083941;
            }
        }
        /// <summary>
        /// Calculate a 64 bit int hashcode
        /// original code from STACKOVERFLOW:
        /// http://stackoverflow.com/questions/8831985/deterministic-hashcode-in-c-sharp
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        [SecuritySafeCritical]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        public static unsafe int GetHashCode64(string s)
        {
            fixed (char* str = s)
            {
                int c;
                char* chPtr = str;
                int hash = 5381;
                int hash2 = hash;
                char* numPtr = chPtr;
                // Stops at the first '\0', so a string with an embedded zero char hashes only the
                // part before it. Even and odd chars feed separate lanes.
                while (true)
                {
                    char chr = numPtr[0];
                    c = chr;
                    if (chr == '\0')
                    {
                        break;
                    }
                    hash = (hash << 5) + hash ^ c;
                    c = numPtr[1];
                    if (c == 0)
                    {
                        break;
                    }
                    hash2 = (hash2 << 5) + hash2 ^ c;
                    numPtr += 2;
                }
                return hash + hash2 * 1566083941;
            }
        }
        /// <summary>
        /// Get the serial number for the deleting key procedure from the firmware version string.
        /// </summary>
        /// <param name="firmware"></param>
        /// <param name="Bit32"></param>
        /// <returns></returns>
        public static string GetMasterKey(string firmware, Boolean Bit32)
        {
            Int64 key;
            int fwkey;
            int intTry;
            if (Bit32)
                key = GetHashCode32(firmware);
            else
                key = GetHashCode64(firmware);

            fwkey = 0;
            char[] chars = firmware.ToCharArray();

            // Sums every decimal digit in the firmware text, e.g. "V1.23" gives 1 + 2 + 3 = 6;
            // other characters are ignored.
            foreach (char c in chars)
            {
                if (int.TryParse(c.ToString(), out intTry))
                {
                    fwkey += intTry;
                }
            }

            if (Bit32)
                key = Math.Abs(key + GetHashCode32(fwkey.ToString()));
            else
                key = Math.Abs(key + GetHashCode64(fwkey.ToString()));


            // Same minimum-size scaling as getSerialKey; a zero key would loop forever.
            while (key < 10000)
            {
                key *= 40;
            }

            return key.ToString();
        }


        

        /// <summary>
        /// remove an entry from the event mask list
        /// </summary>
        /// <param name="remove">the entry to be removed</param>
        public static void RemoveFromEventMask(byte remove)
        {
            // Only clears the bits when all of them are set, so a partly set value leaves the mask
            // unchanged. Subtraction equals clearing here because every bit being removed is known
            // to be set.
            lock (lockEventMask)
            {
                if ((MyEventMask[0] & remove) == remove) MyEventMask[0] = (byte)(MyEventMask[0] - remove);
            }
        }

        /// <summary>
        /// add an entry to the event mask list
        /// </summary>
        /// <param name="add">the entry to add</param>
        public static void AddToEventMask(byte add)
        {
            lock (lockEventMask)
            {
                // Zero works as a reset that empties the whole mask instead of adding nothing.
                if (add == 0)
                {
                    byte[] newEventMask = new byte[1];
                    MyEventMask = newEventMask;
                    return;
                }

                // Already contained; the OR below would change nothing.
                if ((MyEventMask[0] & add) == add) return;

                MyEventMask[0] = (byte)(MyEventMask[0] | add);
            }
        }

        /// <summary>
        /// asks the user if it wants to abort the current running act (f.e. when a event from the treadmill says that the emergency break was pressed)
        /// </summary>
        /// <param name="serviceUserInterface">the service object for the treadmill to stop the running act if the user whiches it</param>
        /// <param name="ErrorText">text of the message box (f.e. exception text)</param>
        /// <returns>true if the user wishes to stop the act else false</returns>
        public static Boolean askUserToAbortCurrentRunning(XDOP.schemas_galdevia_org.service.ISTerminalLCD6x4Panel serviceUserInterface, String ErrorText)
        {
            if (serviceUserInterface == null) return false;

            System.Resources.ResourceManager m_ResourceManager = new System.Resources.ResourceManager("CommonClasses.Resources_Text", System.Reflection.Assembly.GetExecutingAssembly());
            DialogResult result = MyMessageBox.Show(ErrorText, m_ResourceManager.GetString("Error"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            if (result == DialogResult.Yes)
            {
                try
                {

                    // Sends a press and release of 'S' to the panel to stop the running act. Any
                    // failure while sending counts as not stopped.
                    serviceUserInterface.KeyDown('S');
                    serviceUserInterface.KeyUp('S');
                }
                catch
                {
                    return false;
                }
            }
            else
                return false;

            return true;
        }
        /// <summary>
        /// Calculates the trivial checksum from the U8 number
        /// </summary>
        /// <param name="u8">the U8 number</param>
        /// <returns>trivial checksum</returns>
        public static uint calcU8checksum(uint u8)
        {
            uint u8Checksum = 0;
            String u8Str = u8.ToString();

            // Adds the character codes of the decimal digits, not the digit values: 12 gives 49 +
            // 50 = 99.
            for (int i = 0; i < u8Str.Length; i++)
            {
                u8Checksum += u8Str[i];
            }

            return u8Checksum;
        }
        /// <summary>
        /// set a new serial number
        /// see communication algorithm
        /// </summary>
        /// <param name="MyGeneralConfigService">the service object for the treadmill to do the call</param>
        /// <param name="code1">digit 1 of the type number</param>
        /// <param name="code2">digit 2 of the type number</param>
        /// <param name="code3">digit 3 of the type number</param>
        /// <param name="num8">number of to set</param>
        public static void SetSerialNumber(XDOP.schemas_galdevia_org.service.ISTreadmillGeneralConfig MyGeneralConfigService, char code1, char code2, char code3, uint num8)
        {
            // key1 is random per call; key2 ties it to the sent data so the device can check the
            // pair. Example: codes 'A','B','C' (65+66+67=198) plus checksum 99 gives 297, mod 256
            // is 41, plus key1 then XOR 87.
            Random r = new Random();

            int key1 = r.Next(0, 256);
            int number1 = 0;
            number1 += code1;
            number1 += code2;
            number1 += code3;
            number1 += (int)calcU8checksum(num8);

            byte key2 = (byte)(number1 % 256);
            key2 += (byte)key1;
            key2 = (byte)(key2 ^ (87));

            MyGeneralConfigService.SetSerialNumber(code1, code2, code3, num8, (byte)key1, key2);
        }
        /// <summary>
        /// get the encryption key valid for all commands that calculate with (cmd+key1)
        /// </summary>
        /// <param name="key1"></param>
        /// <returns></returns>
        public static byte getKey2(int key1)
        {
            byte key2 = (byte)key1;

            key2 = (byte)(key2 ^ (87));

            return key2;
        }
        /// <summary>
        /// get the encryption key valid for all commands that calculate with (cmd+firmware+key1)
        /// </summary>
        /// <param name="version">the firmware revision</param>
        /// <param name="key1"></param>
        /// <returns></returns>
        public static byte getKey2(string version, int key1)
        {
            byte key2 = 0;
            // Byte additions wrap modulo 256, matching the % 256 used elsewhere.
            for (int i = 0; i < version.Length; i++)
            {
                key2 += (byte)version[i];
            }
            key2 += (byte)key1;

            key2 = (byte)(key2 ^ (87));

            return key2;
        }
        /// <summary>
        /// get the encryption key valid for all commands that calculate with (cmd+byte1+key1)
        /// </summary>
        /// <param name="byte1"></param>
        /// <param name="key1"></param>
        /// <returns></returns>
        public static byte getKey2(byte byte1, int key1)
        {
            byte key2 = byte1;
            key2 += (byte)key1;

            key2 = (byte)(key2 ^ (87));

            return key2;
        }
        /// <summary>
        /// send a command to set an option and handle the error code return
        /// </summary>
        /// <param name="serviceOptions">service object of the treadmill to acces the device</param>
        /// <param name="level">option level code</param>
        /// <param name="number">option code</param>
        /// <param name="value">the new option value</param>
        /// <param name="errorCode">XDOP.XDOPDeviceException exception error code</param>
        /// <returns></returns>
        public static Boolean setOption(XDOP.schemas_galdevia_org.service.ISTreadmillOptions serviceOptions, XDOP.schemas_galdevia_org.service.ISTerminalLCD6x4Panel serviceUserInterface, char level, byte number, int value, ref int errorCode)
        {
            while (true)
            {
                try
                {
                    // With no service object nothing is sent and the method reports success.
                    if (serviceOptions != null)
                    {
                        // A new Random per call is seeded from the clock, so fast repeated calls
                        // may share key1; key2 still matches because it is derived from it.
                        Random r = new Random();

                        int key1 = r.Next(0, 256);
                        int number1 = 0;
                        number1 += level;
                        number1 += number;
                        // value is added as a full int, so only its low byte counts after % 256; a
                        // negative sum gives a negative remainder whose cast still keeps the same
                        // low byte.
                        number1 += value;

                        byte key2 = (byte)(number1 % 256);
                        key2 += (byte)key1;
                        key2 = (byte)(key2 ^ (87));

                        serviceOptions.SetOption(level, number, value, (byte)key1, key2);
                    }
                }
                catch (XDOP.XDOPDeviceException ex2)
                {
                    System.Resources.ResourceManager m_ResourceManager = new System.Resources.ResourceManager("CommonClasses.Resources_Text", System.Reflection.Assembly.GetExecutingAssembly());

                    if (ex2.ErrorCode == 127)
                    {
                        MyMessageBox.Show(m_ResourceManager.GetString("ErrorOutOfRange") + " Option: " + level + number + ", " + value, m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        errorCode = ex2.ErrorCode;
                        return false;
                    }

                    // The device is busy; if the user agrees to stop the running act the set is
                    // retried, otherwise it gives up. The loop repeats as long as the user keeps
                    // agreeing.
                    if (ex2.ErrorCode == 800)
                    {
                        Boolean abort = askUserToAbortCurrentRunning(serviceUserInterface, m_ResourceManager.GetString("SwitchToIdleMode"));
                        if (!abort)
                        {
                            errorCode = ex2.ErrorCode;
                            return false;
                        }
                        else
                        {
                            continue;
                        }
                    }

                    if (ex2.ErrorCode == 833)
                    {
                        MyMessageBox.Show(m_ResourceManager.GetString("ProtocolCannotbeChanged") + " Option: " + level + number, m_ResourceManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        errorCode = ex2.ErrorCode;
                        return false;
                    }

                    // Any other device error fails silently with only errorCode set. Exceptions of
                    // other types pass to the caller.
                    errorCode = ex2.ErrorCode;
                    return false;
                }
                break;
            }
            return true;
        }
        /// <summary>
        /// get the option value from the treacmill
        /// </summary>
        /// <param name="serviceOptions">service object of the treadmill to acces the device</param>
        /// <param name="level">option level code</param>
        /// <param name="number">option code</param>
        /// <param name="value">returns the treadmill's option value</param>
        /// <param name="min">returns the treadmill's option min. value</param>
        /// <param name="max">returns the treadmill's option max. value</param>
        /// <returns></returns>
        public static Boolean getOption(XDOP.schemas_galdevia_org.service.ISTreadmillOptions serviceOptions, XDOP.schemas_galdevia_org.service.ISTerminalLCD6x4Panel serviceUserInterface, char level, byte number, ref int value, ref int min, ref int max)
        {
            while (true)
            {
                try
                {
                    serviceOptions.GetOption(level, number, ref value, ref min, ref max);
                }
                catch (XDOP.XDOPDeviceException ex)
                {
                    System.Resources.ResourceManager m_ResourceManager = new System.Resources.ResourceManager("CommonClasses.Resources_Text", System.Reflection.Assembly.GetExecutingAssembly());
                    // Every device error offers a retry, not only 800; the caller gets no error
                    // code. A null serviceUserInterface makes askUserToAbortCurrentRunning return
                    // false, so the call fails without a prompt.
                    Boolean abort = askUserToAbortCurrentRunning(serviceUserInterface, (ex.ErrorCode==800)? m_ResourceManager.GetString("SwitchToIdleMode"):m_ResourceManager.GetString("ErrorRetry"));
                    if (!abort)
                    {
                        return false;
                    }
                    else
                    {
                        continue;
                    }
                }
                break;
            }

            return true;
        }
        /// <summary>
        /// converts a DISPLAY DisplayUpdateString to a display data structure
        /// </summary>
        /// <param name="MyDisplay">returned structure</param>
        /// <param name="newValue">the DISPLAY event parameter 'DisplayUpdateString'</param>
        public static void ConvertDisplayUpdateStringTo(ref Display MyDisplay, String newValue)
        {
            // Expects at least seven characters: four display chars followed by three hex digits
            // of attribute bits; shorter input throws and a non-hex digit throws FormatException.
            int attrDigit1and3and4 = int.Parse(newValue.Substring(4, 1), System.Globalization.NumberStyles.AllowHexSpecifier);
            int colonMiddlePoint = int.Parse(newValue.Substring(5, 1), System.Globalization.NumberStyles.AllowHexSpecifier);
            int blinkingMiddlePointColonPoints = int.Parse(newValue.Substring(6, 1), System.Globalization.NumberStyles.AllowHexSpecifier);

            MyDisplay.digit1.digit = newValue[0];
            MyDisplay.digit1.blinking = ((attrDigit1and3and4 & 1) == 1);

            MyDisplay.digit2.digit = newValue[1];
            MyDisplay.digit2.blinking = ((attrDigit1and3and4 & 2) == 2);

            MyDisplay.digit3.digit = newValue[2];
            MyDisplay.digit3.blinking = ((attrDigit1and3and4 & 4) == 4);

            MyDisplay.digit4.digit = newValue[3];
            MyDisplay.digit4.blinking = ((attrDigit1and3and4 & 8) == 8);

            MyDisplay.middlepoint.middlePoint = ((colonMiddlePoint & 2) == 2);
            MyDisplay.middlepoint.colon = ((colonMiddlePoint & 8) == 8);

            // The point bits 1 and 4 share the nibble with the middle point (2) and colon (8).
            // Points must hold at least two entries.
            MyDisplay.Points[0].isVisible = ((colonMiddlePoint & 1) == 1);
            MyDisplay.Points[1].isVisible = ((colonMiddlePoint & 4) == 4);

            MyDisplay.Points[0].blinking = ((blinkingMiddlePointColonPoints & 1) == 1);
            MyDisplay.middlepoint.blinkingMiddlePoint = ((blinkingMiddlePointColonPoints & 2) == 2);
            MyDisplay.Points[1].blinking = ((blinkingMiddlePointColonPoints & 4) == 4);
            MyDisplay.middlepoint.blinkingColon = ((blinkingMiddlePointColonPoints & 8) == 8);
        }

    }
}
