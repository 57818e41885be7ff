/*
 * Drives a printer firmware update over a LanrotorAbstractConnectionModule. A caller loads and
 * parses the update image (LoadBin or ParseBin), splits its payload into a queue of 2048-byte
 * BootUpdate frames with ConstructUpdateQueue, then calls StartUpdate. StartUpdate handshakes to
 * learn the serial and mode; in app mode it only asks the printer to switch to boot mode and
 * raises SwitchBootModeSuccessHandler, after which StartUpdate must be called again on the
 * reconnected printer. In boot mode it erases, sends every queued frame with retries, sends the
 * version, checksum and serial, then switches back to app mode. Success and failure handlers
 * receive a null sender and this client as the argument.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using XT3000PrinterLibrary.LoggerUtils;
using XT3000PrinterLibrary.Printers;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Firmware
{
    public class FWClient
    {
        /// <summary>
        /// Frames built by ConstructUpdateQueue and drained by BurnFirmware; null until
        /// ConstructUpdateQueue has run with a parsed payload.
        /// </summary>
        private ConcurrentQueue<FWDataPackage> packageQueue;
        public LanrotorAbstractConnectionModule ConnectionModule { get; set; }
        public int FWVerison { get; private set; }
        public int FWOffset { get; private set; }
        public int FWContentLength { get; private set; }

        /// <summary>
        /// Counts frames the printer acknowledged with BootUpdateOK; together with
        /// updatePackageCount it gives the progress percentage.
        /// </summary>
        private int updatePackageSentOK;
        private int updatePackageCount;
        /// <summary>
        /// Result of the most recent frame send; BurnFirmware stops at the first false, so
        /// afterwards it is true only if every frame was acknowledged, and it stays false for an
        /// empty queue.
        /// </summary>
        private bool burnFirmwareSuccess;

        /// <summary>
        /// Six bytes built by ParseBin: version high and low byte, two zero bytes, and two bytes
        /// that FWUpdateParameter later overwrites with the payload checksum.
        /// </summary>
        private byte[] updateParameterContent;
        /// <summary>
        /// Firmware payload after the 48-byte header; set to null when the header check fails so
        /// ConstructUpdateQueue builds nothing.
        /// </summary>
        private byte[] updateData;
        /// <summary>
        /// Running sum of every payload byte in acknowledged frames; only its low 16 bits are sent
        /// to the printer.
        /// </summary>
        private int binaryContentSum;

        /// <summary>
        /// StartUpdate sets this only when the handshake reports boot mode; otherwise it keeps its
        /// previous value.
        /// </summary>
        public PrinterMode CurrentMode { get; private set; }

        public EventHandler<FWClient> SwitchBootModeSuccessHandler { get; set; }
        public EventHandler<FWClient> SwitchAppModeSuccessHandler { get; set; }
        /// <summary>
        /// The progress handler gets a whole percentage computed in SendBurnPackage.
        /// </summary>
        public EventHandler<int> UpdateProgressHandler { get; set; }
        public EventHandler<FWClient> UpdateFailedHandler { get; set; }
        
        

        public FWClient(LanrotorAbstractConnectionModule lanrotorAbstractConnectionModule)
        {
            ConnectionModule = lanrotorAbstractConnectionModule;
            updatePackageSentOK = 0;
        }

        /// <summary>
        /// Builds one frame and waits for the reply; a null return means either no connection
        /// module or no usable reply, and every caller treats null as a timeout.
        /// </summary>
        private FWDataPackage SendPackage(byte ucCMD, byte[] ucSourceData)
        {
            if (ConnectionModule == null)
            {
                Logger.Info("FW:ConnectionModule is null. Stop Sending packages.");
                return null;
            }
            var fWDataPackage = new FWDataPackage(ucCMD, ucSourceData);
            var response = fWDataPackage.Execute(ConnectionModule);
            Logger.Info("FW: Response content is:" + response);
            return response;
        }

        /// <summary>
        /// Serial bytes taken from the handshake reply; FWUpdateParameter appends them to the
        /// parameter frame.
        /// </summary>
        public byte[] Serial { get; private set; }

        /// <summary>
        /// Reads the fixed update image from the device's download folder fully into memory and
        /// hands it to ParseBin; a missing file only logs and leaves any earlier parse state
        /// untouched.
        /// </summary>
        public void LoadBin()
        {
             var source = System.IO.Path.Combine(@"/storage/emulated/0/Download/", "update_firmware.bin");
            if((source== null)||(!File.Exists(source)))
            {
                Logger.Info("FW: bin file does not exist!");
                return;
            }
            using (var reader = new System.IO.StreamReader(source))
            {
                byte[] binaryContent = null;
                using (var memstream = new System.IO.MemoryStream())
                {
                    reader.BaseStream.CopyTo(memstream);
                    binaryContent = memstream.ToArray();
                    if (binaryContent == null)
                    {
                        Logger.Info("FW: bin file read failed!");
                        return;
                    }
                    else
                        ParseBin(binaryContent);
                }
            }

        }

        /// <summary>
        /// Reads the 48-byte header big-endian: bytes 0-1 must be 0x00 0x01, bytes 2-5 give
        /// FWOffset, 6-9 FWContentLength and 14-15 FWVerison.
        /// </summary>
        public void ParseBin(byte[] binaryContent)
        {
            if (binaryContent == null)
            {
                Logger.Info("FW: binary content is null, can not parse");
                return;
            }
            if (binaryContent.Length < 48)
            {
                Logger.Info("FW: binary content length is " + binaryContent.Length + ", shorter than the 48 byte header, can not parse");
                return;
            }
            var first = binaryContent[0];
            var second = binaryContent[1];

            var firmware_offset_4 = binaryContent[2];
            var firmware_offset_3 = binaryContent[3];
            var firmware_offset_2 = binaryContent[4];
            var firmware_offset_1 = binaryContent[5];

            var content_length_4 = binaryContent[6];
            var content_length_3 = binaryContent[7];
            var content_length_2 = binaryContent[8];
            var content_length_1 = binaryContent[9];

            var firmware_version_2 = binaryContent[14];
            var firmware_version_1 = binaryContent[15];


            // The payload always runs from byte 48 to the end; FWOffset and FWContentLength are
            // logged and exposed but do not trim it.
            updateData = DataTransferHelper.SubArray(binaryContent, 48, binaryContent.Length);

            // Example: bytes 14 and 15 of 0x01 and 0x02 give (1 << 8) | 2 = 258.
            FWVerison = (firmware_version_2 << 8) | firmware_version_1;

            Logger.Info("FW: firmware version is :" + FWVerison);

            FWOffset = (firmware_offset_4 << 24) |
                (firmware_offset_3 << 16) |
                (firmware_offset_2 << 8) |
                (firmware_offset_1);
            Logger.Info("FW: firmware offset is :" + FWOffset);

            FWContentLength = (content_length_4 << 24) |
                           (content_length_3 << 16) |
                           (content_length_2 << 8) |
                           (content_length_1);
            Logger.Info("FW: firmware content length is :" + FWContentLength);

            // Version, offset and length are already set before this check, so they stay populated
            // even when the image is rejected.
            if (first == 0x00 && second == 0x01)
            {
                Logger.Info("FW: firmware validation OK");
            }
            else
            {
                Logger.Info("FW: firmware invalid and first two bytes are：" + first + "," + second);
                updateData = null;
                return;
            }
            // Bytes 2 and 3 stay zero; 4 and 5 are placeholders filled by FWUpdateParameter once
            // the burn has summed the payload.
            updateParameterContent = new byte[6];
            updateParameterContent[0] = firmware_version_2;
            updateParameterContent[1] = firmware_version_1;
            updateParameterContent[2] = 0;
            updateParameterContent[3] = 0;
            updateParameterContent[4] = 0;
            updateParameterContent[5] = 0;
        }



        /// <summary>
        /// Splits the payload into BootUpdate frames of BLE_UPDATE_PACKAGE_SIZE bytes and resets
        /// the burn counters, so it must run after ParseBin and before each boot-mode StartUpdate,
        /// because BurnFirmware empties the queue; with no valid payload it does nothing and leaves
        /// any earlier queue in place.
        /// </summary>
        public void ConstructUpdateQueue()
        {
            if (updateData != null)
            {
                var chunks = FWUtils.ChunkArray(updateData, FWCommandConstant.BLE_UPDATE_PACKAGE_SIZE);
                packageQueue = new ConcurrentQueue<FWDataPackage>();
                for (int i = 0; i < chunks.Length; i++)
                {
                    var package = new FWDataPackage(FWCommandConstant.BootUpdate_CMD, chunks[i]);
                    packageQueue.Enqueue(package);
                }
                updatePackageSentOK = 0;
                // For a 5000-byte payload this is three frames, so each acknowledged frame adds
                // about a third to the progress.
                updatePackageCount = packageQueue.Count;
                burnFirmwareSuccess = false;
                binaryContentSum = 0;
                Logger.Info("FW: firmware data packages have been parepared successfully, update package count is :" + updatePackageCount);
            }
        }

        /// <summary>
        /// Runs the update as a chain of request and reply steps, each checked against one expected
        /// reply command; any null reply, unexpected command or exception raises
        /// UpdateFailedHandler and ends the attempt.
        /// </summary>
        public void StartUpdate()
        {
            try
            {
                //*************** 1.Handshake
                Logger.Info("FW: * Handshake.");
                var resHandShake = FWHandShake();
                if (resHandShake == null)
                {
                    Logger.Info("FW: Handshake timeout failed.");
                    if (null != UpdateFailedHandler)
                        UpdateFailedHandler(null, this);
                    return;
                }
                // Only a reply echoing the handshake command counts; the serial and mode are then
                // read from its payload by FWUtils.
                if (FWCommandConstant.WO_CMD == resHandShake.ucCMD)
                {
                    Logger.Info("FW: Handshake command success.");
                    Serial = FWUtils.GetSerial(resHandShake);
                    Logger.Info("FW: Serial number is:" + Encoding.UTF8.GetString(Serial));
                    if (PrinterMode.Invalid == FWUtils.CurrentMode(resHandShake))
                    {
                        Logger.Info("FW: Handshake response error.");
                        if (null != UpdateFailedHandler)
                            UpdateFailedHandler(null, this);
                        return;
                    }

                    // In app mode nothing is written: this run ends after the switch request, and
                    // the caller must reboot, reconnect and call StartUpdate again to reach the
                    // boot branch.
                    if (PrinterMode.App == FWUtils.CurrentMode(resHandShake))
                    {
                        //*************** 2. SWITCH TO BOOTMODE
                        Logger.Info("FW: * SwitchBootMode.");
                        var resSwitchBootMode = FWSwitchBootMode();
                        if (resSwitchBootMode == null)
                        {
                            Logger.Info("FW: FWSwitchBootMode timeout failed.");
                            if (null != UpdateFailedHandler)
                                UpdateFailedHandler(null, this);
                            return;
                        }
                        if (FWCommandConstant.BootApplyBootOK_CMD == resSwitchBootMode.ucCMD)
                        {
                            Logger.Info("FW: SwitchBootMode command success.");
                            Logger.Info("FW: Please reboot the printer-> reconnect it-> and then continue update.");
                            if (null != SwitchBootModeSuccessHandler)
                                SwitchBootModeSuccessHandler(null, this);
                        }
                        else
                        {
                            if (null != UpdateFailedHandler)
                                UpdateFailedHandler(null, this);
                            Logger.Info("FW: SwitchBootMode command failed. return code is " + resSwitchBootMode.ucCMD);
                        }

                    }
                    else
                    {
                        // Boot branch: erase first, and only a BootApplyOK reply lets the burn
                        // start.
                        CurrentMode = PrinterMode.Boot;
                        //*******************ERASE
                        
                            Logger.Info("FW: * Erase....");
                            var resErase = FWErase();
                            if (resErase == null)
                            {
                                Logger.Info("FW: FWErase timeout failed.");
                                if (null != UpdateFailedHandler)
                                    UpdateFailedHandler(null, this);
                                return;
                            }
                            if (FWCommandConstant.BootApplyOK_CMD == resErase.ucCMD)
                            {
                                Logger.Info("FW: Erase command success.");

                                //2048 package
                                //************** BURN FIRMWARE
                                Logger.Info("FW: * Burn Firmware...");

                                // BurnFirmware reports only through burnFirmwareSuccess, which
                                // ConstructUpdateQueue reset to false, so an empty queue also
                                // counts as a failed burn.
                                BurnFirmware();

                                if (burnFirmwareSuccess)
                                {
                                    // FWUpdateParameter appends Serial to the parameter frame, so
                                    // the run stops here instead of sending the frame without it.
                                    if (Serial == null)
                                    {
                                        Logger.Info("FW: Serial from handshake is null. could not continue.");
                                        if (null != UpdateFailedHandler)
                                            UpdateFailedHandler(null, this);
                                        return;
                                    }
                                    //**************** BURN UPDATE PARAM

                                    Logger.Info("FW: * UpdateParameter.");

                                    // Sent only after the burn so that binaryContentSum covers
                                    // every acknowledged frame.
                                    var resUpdateParameter = FWUpdateParameter(Serial);
                                    if (resUpdateParameter == null)
                                    {
                                        Logger.Info("FW: FWUpdateParameter timeout failed.");
                                        if (null != UpdateFailedHandler)
                                            UpdateFailedHandler(null, this);
                                        return;
                                    }
                                    if (FWCommandConstant.BootUpdateComp_CMD == resUpdateParameter.ucCMD)
                                    {
                                        Logger.Info("FW: UpdateParameter command success.");

                                        //*************** FINISH AND EXIT

                                        Logger.Info("FW: * SwitchAppMode.");
                                        var resAppMode = FWSwitchAppMode();
                                        if (resAppMode == null)
                                        {
                                            Logger.Info("FW: FWSwitchAppMode timeout failed.");
                                            if (null != UpdateFailedHandler)
                                                UpdateFailedHandler(null, this);
                                            return;
                                        }
                                        // Only this reply completes the update;
                                        // SwitchAppModeSuccessHandler is the single success signal
                                        // on the boot-mode path.
                                        if (FWCommandConstant.BootApplyAPPOK_CMD == resAppMode.ucCMD)
                                        {
                                            if (null != SwitchAppModeSuccessHandler)
                                                SwitchAppModeSuccessHandler(null, this);
                                            Logger.Info("FW: SwitchAppMode command success.");
                                        }
                                        else
                                        {
                                            if (null != UpdateFailedHandler)
                                                UpdateFailedHandler(null, this);
                                            Logger.Info("FW: SwitchAppMode command failed. return code is " + resAppMode.ucCMD);
                                        }
                                    }
                                    else
                                    {
                                        if (null != UpdateFailedHandler)
                                            UpdateFailedHandler(null, this);
                                        Logger.Info("FW: UpdateParameter command failed." + "return code is " + resUpdateParameter.ucCMD);
                                    }
                                }
                                else
                                {
                                    if (null != UpdateFailedHandler)
                                        UpdateFailedHandler(null, this);
                                    Logger.Info("FW: BurnFirmware failed.");
                                }
                            }
                            else
                            {
                                if (null != UpdateFailedHandler)
                                    UpdateFailedHandler(null, this);
                                Logger.Info("FW: Erase command failed. return code is " + resErase.ucCMD);
                            }


                        
                    }
                }
                else
                {
                    if (null != UpdateFailedHandler)
                        UpdateFailedHandler(null, this);
                    Logger.Info("FW: Handshake command failed." + "return code is " + resHandShake.ucCMD);
                }
            }
            catch (Exception e)
            {
                if (null != UpdateFailedHandler)
                    UpdateFailedHandler(null, this);
                Logger.Info("FW: firmware update exception." + e.Message + ":" + e.StackTrace);
            }

        }

        /// <summary>
        /// Sends the queued frames in order, one at a time, stopping at the first frame that is not
        /// acknowledged; acknowledged frames add their bytes to binaryContentSum. packageQueue
        /// exists only after ConstructUpdateQueue, which must therefore run first.
        /// </summary>
        public void BurnFirmware()
        {
            if (ConnectionModule == null)
            {
                Logger.Info("FW:ConnectionModule is null. Stop burning firmware.");
                return;
            }
            if (!packageQueue.IsEmpty)
            {
                // The count is taken once, so the loop dequeues exactly the frames present when
                // the burn starts.
                var count = packageQueue.Count;
                for (var index = 0; index < count; index++)
                {
                    FWDataPackage package = null;
                    packageQueue.TryDequeue(out package);
                    if (package != null)
                    {
                        // Each frame starts its own send count, so the retry limit applies per
                        // frame, not to the whole burn.
                        int sendCount = 0;
                        SendBurnPackage(package, ref sendCount);
                        if (false == burnFirmwareSuccess)
                            break;
                        for (int j = 0; j < package.ucSourceData.Length; j++)
                        {
                            binaryContentSum += package.ucSourceData[j];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends one frame and sets burnFirmwareSuccess from the reply: BootUpdateOK counts it and
        /// reports progress, Repeat_CMD goes to Resend, and any other reply or no reply is a
        /// failure. sendCount grows by one on every transmission of this frame.
        /// </summary>
        private void SendBurnPackage(FWDataPackage fWDataPackage, ref int sendCount)
        {
            var response = fWDataPackage.Execute(ConnectionModule);
            sendCount = sendCount + 1;
            if (response != null)
            {
                Logger.Info("FW: burn return bytes：" + FWUtils.GetStringFromBytes(response?.Data));
                if (FWCommandConstant.BootUpdateOK_CMD == response.ucCMD)
                {
                    updatePackageSentOK++;
                    burnFirmwareSuccess = true;
                    Logger.Info("FW: burn success, firmware progress:" + updatePackageSentOK + "/" + updatePackageCount);
                    if (null != UpdateProgressHandler)
                        UpdateProgressHandler(null, (int)(updatePackageSentOK * 1.0 / updatePackageCount * 100));
                }
                else if (FWCommandConstant.Repeat_CMD == response.ucCMD)//resend
                {
                    Resend(fWDataPackage, ref sendCount);
                }
                else
                {
                    Logger.Info("FW: burn failed! return code is " + response.ucCMD);
                    burnFirmwareSuccess = false;
                }
            }
            else
            {
                Logger.Info("FW: SendBurnPackage timeout failed.");
                burnFirmwareSuccess = false;
            }
        }

        /// <summary>
        /// Resends by calling SendBurnPackage again, so the two methods recurse until the printer
        /// stops asking or sendCount reaches Global.BLE_FW_MAX_SEND_COUNT. Since sendCount already
        /// includes the send that got the repeat reply, a limit of 3 allows three transmissions:
        /// the third repeat reply fails the frame.
        /// </summary>
        private void Resend(FWDataPackage fWDataPackage, ref int sendCount)
        {
            {
                Logger.Info("FW: burn package sent ,but printer wants the driver to retry...");
                if (Global.BLE_FW_MAX_SEND_COUNT == sendCount)
                {
                    Logger.Info("FW: reach the max sendCount, burn faild, sendCount is " + sendCount);
                    burnFirmwareSuccess = false;
                }
                else
                {
                    Logger.Info("FW: resend, sendCount is " + sendCount);
                    SendBurnPackage(fWDataPackage, ref sendCount);

                }
            }
        }

        /// <summary>
        /// Handshake with no payload; the reply payload carries the mode tag and the serial that
        /// FWUtils extracts.
        /// </summary>
        public FWDataPackage FWHandShake()
        {
            return SendPackage(FWCommandConstant.WO_CMD, null);
        }

        public FWDataPackage FWSwitchBootMode()
        {
            return SendPackage(FWCommandConstant.BootModeBoot_CMD, null);
        }

        public FWDataPackage FWErase()
        {
            return SendPackage(FWCommandConstant.BootApply_CMD, null);
        }

        private FWDataPackage FWUpdate(byte[] updateContent)
        {
            return SendPackage(FWCommandConstant.BootUpdate_CMD, updateContent);
        }

        /// <summary>
        /// Fills bytes 4 and 5 with the checksum's low 16 bits, big-endian, then appends the
        /// serial; a sum of 0x12345 gives 0x23 and 0x45. Needs ParseBin to have created
        /// updateParameterContent.
        /// </summary>
        public FWDataPackage FWUpdateParameter(byte[] serial)
        {
            updateParameterContent[4] = (byte)((binaryContentSum >> 8) & 0xFF);
            updateParameterContent[5] = (byte)(binaryContentSum & 0xFF);
            Logger.Info("FW: bianry content validation bytes are:" + updateParameterContent[4] + " " + updateParameterContent[5]);
            var mergedArr = DataTransferHelper.MergeByteArray(new byte[][] { updateParameterContent, serial });
            return SendPackage(FWCommandConstant.BootUpdateComp_CMD, mergedArr);
        }

        public FWDataPackage FWSwitchAppMode()
        {
            return SendPackage(FWCommandConstant.BootModeAPP_CMD, null);
        }
    }
}
