/*
 * Drives a flash update of a connected device through the ISMCU5FlashUpdate service and reports
 * progress to observers through string event codes. InvokeStep1 opens the device's update screen
 * and writes each page as a 129-byte buffer with a trailing checksum. InvokeStep2 starts the
 * update with a key derived from the target version, and InvokeStep3 reads the firmware version
 * back to confirm it. Observers read progress from public counters: MyStepWriteACCCounter counts
 * written pages, and MyStepUdpateACCCounter mirrors a countdown pushed by a service event. The
 * abort flag is polled between operations so a run can stop early with a false result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using XDOP;
using XDOP.schemas_galdevia_org.service;
using GeneralSources.Observer.Complex;
using CommonClasses;
using System.Windows.Forms;
using System.Threading;
using log4net;
using GeneralSources.Logging;
using System.Resources;
using System.Reflection;

namespace WelreDor.GuiElements
{
    class ProgramFormCore : Subject
    {
        /// <summary>
        /// When set, the step methods return false at their next check instead of continuing, and
        /// setProcessingAllDone skips the reset and the final notification.
        /// </summary>
        internal bool abort;

        private ILog logger;
        private CodeGenerator.IDeviceObject MyDevice;
        private ISMCU5FlashUpdate MyService;
        private ISTerminalLCD6x4Panel MyUserInterfaceService;
        private List<Page> PagesToUpdate;
        /// <summary>
        /// Counts pages written successfully in the current InvokeStep1 run; observers read it on
        /// each UPDATE_STEP_1 notification.
        /// </summary>
        public int MyStepWriteACCCounter = 0;
        /// <summary>
        /// Holds the last countdown value from the service event; a value of zero triggers
        /// UPDATE_PROGRAM_EVENT_COUNT_DONE instead of UPDATE_PROGRAM_EVENT_COUNT.
        /// </summary>
        public int MyStepUdpateACCCounter = 0;
        public const string UPDATE_STEP_1 = "UPDATESTEP1";
        public const string UPDATE_MAX_PAGES = "UPDATE_MAX_PAGES";
        public const string UPDATE_ALL_PROCESSING_DONE = "UPDATE_ALL_DONE";
        public const string UPDATE_PROGRAM_EVENT_COUNT_DONE = "UPDATE_PROGRAM_EVENT_COUNT_DONE";
        public const string UPDATE_PROGRAM_EVENT_COUNT = "UPDATE_PROGRAM_EVENT_COUNT";
        /// <summary>
        /// Records the outcome passed to setProcessingAllDone; initUpdate clears it.
        /// </summary>
        public bool step3_Successful = false;

        private ResourceManager m_ResourceManager;


        /// <summary>
        /// Gives the total number of pages InvokeStep1 will write; observers can read it after
        /// UPDATE_MAX_PAGES.
        /// </summary>
        public int maxPages
        {
            get { return PagesToUpdate.Count; }
        }

        /// <summary>
        /// Runs on each UpdatePageCountdownChanged event and stores the value before notifying, so
        /// observers see the new count.
        /// </summary>
        private void MyService_Update_UpdatePageCountdown(ushort newValue)
        {
            try
            {
                MyStepUdpateACCCounter = newValue;
                if (newValue == 0)
                {
                    UpdateObservers(UPDATE_PROGRAM_EVENT_COUNT_DONE);
                }
                else
                {
                    UpdateObservers(UPDATE_PROGRAM_EVENT_COUNT);
                }
            }
            catch (Exception e)
            {
                throw e;
            }

        }
        public ProgramFormCore(CodeGenerator.IDeviceObject device, ISMCU5FlashUpdate serviceMasterFlash, ISTerminalLCD6x4Panel userInterfaceService, List<Page> pages)
        {
            m_ResourceManager = new ResourceManager("WelreDor.TextResource", Assembly.GetExecutingAssembly());

            LoggerConfig.configLogger(CommonFunctions.LoggerPath);
            logger = Logger.GetLogger(typeof(ProgramFormCore));

            MyDevice = device;
            MyUserInterfaceService = userInterfaceService;
            MyService = serviceMasterFlash;
            PagesToUpdate = pages;
            // Links service countdown changes to observer notifications for this instance.
            serviceMasterFlash.UpdatePageCountdownChanged += new OnChangeMCU5FlashUpdateUpdatePageCountdown(MyService_Update_UpdatePageCountdown);
        }

        public void initUpdate()
        {
            step3_Successful = false;
            MyStepWriteACCCounter = 0;
        }

        /// <summary>
        /// Stores the byte-wise sum of the first 128 bytes, wrapping modulo 256, in byte 128. For a
        /// page padded entirely with 255, 128 × 255 = 32640, which wraps to 128.
        /// </summary>
        private void AddCheckSum(ref byte[] bytes)
        {
            byte c = 0;
            for (int i = 0; i < 128; i++)
            {
                c += bytes[i];
            }
            bytes[128] = c;
        }
        public bool InvokeStep1()
        {
            try
            {
                // Sent before any page is written so observers can size their progress display
                // from maxPages.
                UpdateObservers(UPDATE_MAX_PAGES);
                DialogResult dr;
                try
                {
                    MyService.ShowUpdateScreen();
                }
                catch (XDOPDeviceException e)
                {
                    switch (e.ErrorCode)
                    {
                        // Error code 800 asks the user whether to continue. On Yes, an 'S' key
                        // press and release goes through the terminal service and the update
                        // screen is requested again, and any failure there ends the step with
                        // false. Every other device error code ends it with false at once.
                        case 800:
                            dr = MyMessageBox.Show(m_ResourceManager.GetString("FirmwareUpdateInIdleMode"), m_ResourceManager.GetString("Error"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                            if (dr == DialogResult.Yes)
                            {
                                try
                                {
                                    MyUserInterfaceService.KeyDown('S');
                                    MyUserInterfaceService.KeyUp('S');
                                    MyService.ShowUpdateScreen();
                                }
                                catch (Exception)
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                            break;
                        default:
                            return false;
                    }
                }
                if (abort) return false;
                MyStepWriteACCCounter = 0;
                int errorCounter = 0;
                // A single buffer is reused for all pages: 128 data bytes followed by the checksum
                // byte.
                byte[] pageToUpdate = new byte[129];
                ushort pageNumber;
                for (int i = 0; i < PagesToUpdate.Count; i++)
                {
                    Page p = PagesToUpdate[i];
                    if (abort) return false;
                    Array.Copy(p.Bytes, 0, pageToUpdate, 0, p.Bytes.Length);
                    // Pads short pages with 255 up to 128 bytes, which also overwrites bytes left
                    // in the reused buffer by an earlier, longer page.
                    if (p.Bytes.Length < 128)
                    {
                        for (int j = p.Bytes.Length; j < 128; j++)
                        {
                            pageToUpdate[j] = 255;
                        }
                    }
                    AddCheckSum(ref pageToUpdate);

                    pageNumber = (ushort)p.PageNumber;
                    byte commError = 0;
                    try
                    {
                        // Draws a fresh random cypher byte for each write; the accompanying key
                        // comes from getKey2 applied to the checksum byte and this cypher.
                        Random random = new Random();
                        byte cypher = (byte)random.Next(0, 256);
                        MyService.WriteBuffer(pageNumber, pageToUpdate, cypher, CommonClasses.CommonFunctions.getKey2(pageToUpdate[128], cypher), ref commError);
                    }
                    catch (Exception ex)
                    {
                        // After an abort the exception ends the step with false. Otherwise it is
                        // rethrown, and the outer catch also turns it into false.
                        if (abort) return false;
                        else throw ex;
                    }
                    // A reported communication error retries the same page by decrementing i. The
                    // counter tracks consecutive failures, and the 14th throws, which the outer
                    // catch turns into false.
                    if (commError == 1)
                    {
                        errorCounter++;
                        if (errorCounter == 14)
                        {
                            throw new Exception(m_ResourceManager.GetString("CouldntSendData"));
                        }
                        else i--;
                        continue;
                    }
                    else
                    {
                        if (abort) return false;
                        // Resetting on success makes the failure limit apply to consecutive
                        // failures only.
                        errorCounter = 0;
                        MyStepWriteACCCounter++;
                        UpdateObservers(UPDATE_STEP_1);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        public bool InvokeStep2(string updateToVersion)
        {
            try
            {
                if (abort) return false;
                // Derives the StartUpdate key from the target version string and a random cypher;
                // any exception from the service gives false.
                Random random = new Random();
                byte cypher = (byte)random.Next(0, 256);
                MyService.StartUpdate(cypher, CommonClasses.CommonFunctions.getKey2(updateToVersion, cypher));
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        public bool InvokeStep3(string updateToSWVersionACCFlash, byte updateTodefaultTypeACCFlash, byte updateTodefaultSubTypeACCFlash)
        {
            if (abort) return false;
            string newSWVersion = "";
            byte newDefaultType = 0, newDefaultSubType = 0;
            // These service calls are not wrapped, so their exceptions reach the caller. The
            // result depends on the firmware version string alone.
            MyService.GetFirmwareVersion(ref newSWVersion);
            MyService.GetDefaultType(ref newDefaultType, ref newDefaultSubType);
            if (newSWVersion == updateToSWVersionACCFlash)
            {
                return true;
            }
            return false;
        }

        public void setProcessingAllDone(bool successful, bool swresetneeded, bool abortafterstep1)
        {
            step3_Successful = successful;
            // The reset runs only when requested, not aborted, and step 1 was not aborted. The
            // 2-second sleep follows SoftReset, and errors are logged instead of thrown.
            if (swresetneeded)
            {
                try
                {
                    if (abort) return;
                    if (!abortafterstep1)
                    {
                        MyService.ShowUpdateScreen();
                        MyService.SoftReset();
                        Thread.Sleep(2000);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("Error setting processing done for updating flash!", ex);
                }
            }
            // Reached in every case except an abort while a reset was requested, which returns
            // before this notification.
            UpdateObservers(UPDATE_ALL_PROCESSING_DONE);
        }
    }
}
