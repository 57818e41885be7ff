// Stand-in for the label printer itself: one simulated device behind the USB driver and the
// Bluetooth LE stand-ins. It reassembles the frames written to it, answers them from a small
// state and prints one line per frame it receives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace SimulatedDevice
{
    public enum PrinterLink
    {
        Usb,
        Ble
    }

    public class SimulatedPrinter
    {
        public static SimulatedPrinter Instance { get; } = new SimulatedPrinter();

        public string ModelName { get; set; } = "TMGO01";
        public string SerialNumber { get; set; } = "TG24120001";
        public int FirmwareVersion { get; set; } = 0x0103;
        public string ArticleNumber { get; set; } = "4012345";
        public int MaterialTypeCode { get; set; } = 0;
        public int PaperColorCode { get; set; } = 1;
        public int RibbonColorCode { get; set; } = 0;
        public int TapeCode { get; set; } = 0x02;
        public int TapeWidthMm { get; set; } = 12;
        public int TotalLabels { get; set; } = 100;
        public int MaterialLeftMm { get; set; } = 1200;
        public bool DieCutMaterial { get; set; }
        public int BatteryPercent { get; set; } = 80;
        public bool AdapterInUse { get; set; }
        public bool LiBatteryInUse { get; set; } = true;
        public bool DryBatteryInUse { get; set; }
        public bool CabinOpen { get; set; }
        public bool InvalidMaterial { get; set; }
        public bool ScissorsError { get; set; }
        public bool NoMaterial { get; set; }
        public bool UsbAttached { get; set; } = true;
        public bool BleInRange { get; set; } = true;
        public bool BleConnected { get; set; }

        /// <summary>
        /// A silent printer takes frames but answers none.
        /// </summary>
        public bool Silent { get; set; }

        /// <summary>
        /// The next this many session frames are refused with an 'N' acknowledgement and no other
        /// reply.
        /// </summary>
        public int RejectFrames { get; set; }

        public bool BootMode { get; private set; }

        public string UsbPath => @"\\?\usb#vid_1b93&pid_101a#" + SerialNumber + "#{28d78fad-5a12-11d1-ae5b-0000f803a8c2}";

        public string BleName => "TMGO_" + SerialNumber.Substring(SerialNumber.Length - 4);

        public long BleAddress => 0x001B93A10001;

        private readonly Dictionary<PrinterLink, List<byte>> inbound = new Dictionary<PrinterLink, List<byte>>
        {
            { PrinterLink.Usb, new List<byte>() }, { PrinterLink.Ble, new List<byte>() }
        };
        private readonly Dictionary<PrinterLink, Queue<byte[]>> replies = new Dictionary<PrinterLink, Queue<byte[]>>
        {
            { PrinterLink.Usb, new Queue<byte[]>() }, { PrinterLink.Ble, new Queue<byte[]>() }
        };
        private readonly List<byte[]> receivedFrames = new List<byte[]>();
        private readonly List<byte> burned = new List<byte>();
        private bool bootRequested;
        private bool firmwareStaged;

        /// <summary>
        /// Every whole frame received so far, in order.
        /// </summary>
        public List<byte[]> ReceivedFrames
        {
            get { lock (this) { return receivedFrames.ToList(); } }
        }

        public void ClearReceivedFrames()
        {
            lock (this) { receivedFrames.Clear(); }
        }

        /// <summary>
        /// Takes bytes written over a link and answers each frame they complete.
        /// </summary>
        public void Write(PrinterLink link, byte[] data)
        {
            lock (this)
            {
                List<byte> buffer = inbound[link];
                buffer.AddRange(data);
                byte[] frame;
                while ((frame = TakeFrame(buffer)) != null)
                {
                    receivedFrames.Add(frame);
                    replies[link].Clear();
                    Answer(link, frame);
                    Monitor.PulseAll(this);
                }
            }
        }

        /// <summary>
        /// The next reply on a link, waiting up to timeoutMs; null when there is none.
        /// </summary>
        public byte[] TakeReply(PrinterLink link, int timeoutMs)
        {
            lock (this)
            {
                DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
                while (replies[link].Count == 0)
                {
                    int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0 || !Monitor.Wait(this, left) && replies[link].Count == 0)
                    {
                        return null;
                    }
                }
                return replies[link].Dequeue();
            }
        }

        /// <summary>
        /// The host opened the USB device: a printer asked to switch to boot mode comes back in it.
        /// </summary>
        public void UsbOpened()
        {
            lock (this)
            {
                if (bootRequested)
                {
                    bootRequested = false;
                    BootMode = true;
                }
                inbound[PrinterLink.Usb].Clear();
                replies[PrinterLink.Usb].Clear();
            }
        }

        /// <summary>
        /// The manufacturer frame of an advertisement: error bits, power bits, battery, article
        /// number and material left.
        /// </summary>
        public byte[] AdvertisementFrame()
        {
            lock (this)
            {
                byte errors = (byte)((ScissorsError ? 1 : 0) | (CabinOpen ? 2 : 0) | (InvalidMaterial ? 4 : 0));
                byte power = (byte)((AdapterInUse ? 1 : 0) | (LiBatteryInUse ? 2 : 0) | (DryBatteryInUse ? 4 : 0) | (BleConnected ? 0x40 : 0));
                string article = "F" + ArticleNumber;
                int left = (MaterialLeftMm & 0x3FFF) | (DieCutMaterial ? 0xC000 : 0x8000);
                var frame = new List<byte> { errors, power, (byte)BatteryPercent };
                for (int i = 0; i < 8; i += 2)
                {
                    frame.Add(Convert.ToByte(article.Substring(i, 2), 16));
                }
                frame.Add((byte)(left >> 8));
                frame.Add((byte)left);
                return frame.ToArray();
            }
        }

        private static byte[] TakeFrame(List<byte> buffer)
        {
            while (buffer.Count > 0)
            {
                int end = -1;
                if (buffer[0] == 0x01)
                {
                    end = buffer.IndexOf(0x04);
                }
                else if (buffer[0] == 0x7b && buffer.Count > 1 && buffer[1] == 0x46)
                {
                    int total = buffer.Count >= 4 ? 11 + (buffer[2] << 8 | buffer[3]) : int.MaxValue;
                    end = buffer.Count >= total ? total - 1 : -1;
                }
                else if (buffer[0] == '{')
                {
                    end = buffer.Count >= 4 && buffer[buffer.Count - 2] == '|' && buffer[buffer.Count - 1] == '}' ? buffer.Count - 1 : -1;
                }
                else
                {
                    buffer.RemoveAt(0);
                    continue;
                }
                if (end < 0)
                {
                    return null;
                }
                byte[] frame = buffer.GetRange(0, end + 1).ToArray();
                buffer.RemoveRange(0, end + 1);
                return frame;
            }
            return null;
        }

        private void Answer(PrinterLink link, byte[] frame)
        {
            List<byte[]> answers;
            if (frame[0] == 0x01)
            {
                answers = AnswerSession(link, frame);
            }
            else if (frame[0] == 0x7b && frame[1] == 0x46)
            {
                answers = AnswerFirmwarePackage(link, frame);
            }
            else
            {
                answers = AnswerCommand(link, frame);
            }
            if (!Silent)
            {
                foreach (byte[] answer in answers)
                {
                    replies[link].Enqueue(answer);
                }
            }
        }

        private List<byte[]> AnswerSession(PrinterLink link, byte[] frame)
        {
            var answers = new List<byte[]>();
            if (frame.Length < 16)
            {
                Print(link, "short session frame, " + frame.Length + " bytes");
                return answers;
            }
            char type = (char)frame[7];
            byte seq = frame[8];
            string format = Unescape(frame.Skip(10).Take(frame.Length - 16).ToArray());
            Print(link, "session " + type + " #" + (char)seq + ": " + (format.Length > 70 ? format.Substring(0, 70) + "... (" + format.Length + " chars)" : format));

            byte[] dst = frame.Skip(4).Take(3).ToArray();
            byte[] src = frame.Skip(1).Take(3).ToArray();
            if (RejectFrames > 0)
            {
                RejectFrames--;
                answers.Add(SessionFrame(dst, src, (byte)'N', seq, ""));
                return answers;
            }
            answers.Add(SessionFrame(dst, src, (byte)'A', seq, ""));
            if (format.Contains("^UDD"))
            {
                firmwareStaged = true;
            }
            if (format.Contains("^UDR"))
            {
                string identity = ("," + ModelName + "," + SerialNumber).PadRight(20);
                answers.Add(SessionFrame(dst, src, (byte)'S', seq, "^UDR" + identity + FirmwareVersion.ToString().PadLeft(6, '0')));
            }
            else if (format.Contains("^UDI"))
            {
                answers.Add(SessionFrame(dst, src, (byte)'S', seq, "^UDI" + (firmwareStaged ? "Y" : "N") + ","));
            }
            else if (format.Contains("^UDS"))
            {
                firmwareStaged = false;
            }
            if (type == 'E' && (format.Contains("~HI") || format.Contains("^HI")))
            {
                answers.Add(SessionFrame(dst, src, (byte)'S', seq, ModelName + ",V" + FirmwareVersion + ",8 dots/mm," + SerialNumber));
            }
            return answers;
        }

        private List<byte[]> AnswerCommand(PrinterLink link, byte[] frame)
        {
            string text = Encoding.ASCII.GetString(frame);
            string name = text.Substring(1, Math.Min(2, text.Length - 3));
            Print(link, "command " + (frame.Length > 40 ? name + " (" + frame.Length + " bytes)" : text));
            var answers = new List<byte[]>();
            if (link == PrinterLink.Usb)
            {
                return answers;
            }
            switch (name)
            {
                case "DS":
                    byte status = (byte)((ScissorsError ? 0x01 : 0) | (CabinOpen ? 0x02 : 0) | (NoMaterial ? 0x04 : 0)
                        | (InvalidMaterial ? 0x10 : 0) | (BatteryPercent < 20 ? 0x20 : 0));
                    int bits = MaterialLeftMm * 8 * 8;
                    int width = TapeWidthMm * 80;
                    answers.Add(Concat("{DS;", new byte[] { (byte)TapeCode }, ",", new byte[] { status }, ",", new byte[] { 0, (byte)(bits >> 16), (byte)(bits >> 8), (byte)bits },
                        ",", new byte[] { 0, 0 }, ",", new byte[] { (byte)(width >> 8), (byte)width }, "|}"));
                    break;
                case "DT":
                    answers.Add(Encoding.ASCII.GetBytes("{DT;" + TotalLabels.ToString("D4") + "," + PaperColorCode.ToString("D2") + ","
                        + RibbonColorCode.ToString("D2") + "," + MaterialTypeCode + "|}"));
                    break;
                case "WO":
                    answers.Add(Concat("{WO;" + ModelName.PadRight(6).Substring(0, 6) + ",", new byte[] { (byte)(FirmwareVersion >> 8) }, ",",
                        new byte[] { (byte)FirmwareVersion }, "|}"));
                    break;
                case "PN":
                    answers.Add(Encoding.ASCII.GetBytes("{PN;" + SerialNumber.Substring(0, 4) + "," + SerialNumber.Substring(4, 4) + ","
                        + SerialNumber.Substring(8, 2) + ",0|}"));
                    break;
                case "GA":
                    answers.Add(Encoding.ASCII.GetBytes("{GA;" + ArticleNumber + "|}"));
                    break;
                default:
                    answers.Add(Encoding.ASCII.GetBytes("{" + name + "|}"));
                    break;
            }
            return answers;
        }

        private List<byte[]> AnswerFirmwarePackage(PrinterLink link, byte[] frame)
        {
            byte cmd = frame[6];
            byte[] data = frame.Skip(8).Take(frame.Length - 11).ToArray();
            Print(link, "firmware package 0x" + cmd.ToString("X2") + ", " + data.Length + " data bytes, " + (BootMode ? "boot" : "app") + " mode");
            int sum = 0;
            for (int i = 0; i < frame.Length - 3; i++)
            {
                sum += frame[i];
            }
            byte replyCmd;
            byte[] replyData = null;
            if ((byte)sum != frame[frame.Length - 3])
            {
                replyCmd = 0x06;
            }
            else
            {
                switch (cmd)
                {
                    case 0x00:
                        replyCmd = 0x00;
                        replyData = Encoding.ASCII.GetBytes((BootMode ? "BOOT1V" : "GT3000") + SerialNumber.PadRight(12, '0') + "," + FirmwareVersion);
                        break;
                    case 0x0F:
                        bootRequested = !BootMode;
                        replyCmd = 0x10;
                        break;
                    case 0x09:
                        burned.Clear();
                        replyCmd = (byte)(BootMode ? 0x08 : 0x07);
                        break;
                    case 0x0A:
                        if (BootMode)
                        {
                            burned.AddRange(data);
                        }
                        replyCmd = (byte)(BootMode ? 0x0C : 0x0D);
                        break;
                    case 0x0B:
                        int burnedSum = burned.Sum(b => b);
                        bool valid = BootMode && data.Length >= 6 && data[4] == (byte)(burnedSum >> 8) && data[5] == (byte)burnedSum;
                        if (valid)
                        {
                            FirmwareVersion = data[0] << 8 | data[1];
                        }
                        replyCmd = (byte)(valid ? 0x0B : 0x0D);
                        break;
                    case 0x0E:
                        replyCmd = (byte)(BootMode ? 0x12 : 0x13);
                        BootMode = false;
                        break;
                    default:
                        replyCmd = 0x0D;
                        break;
                }
            }
            return new List<byte[]> { FirmwarePackage(replyCmd, replyData) };
        }

        private static byte[] FirmwarePackage(byte cmd, byte[] data)
        {
            data = data ?? new byte[0];
            var package = new List<byte> { 0x7b, 0x46, (byte)(data.Length >> 8), (byte)data.Length, 0, 0, cmd, (byte)'A' };
            package.AddRange(data);
            package.Add((byte)package.Sum(b => b));
            package.Add(0x7c);
            package.Add(0x7d);
            return package.ToArray();
        }

        private static byte[] SessionFrame(byte[] dst, byte[] src, byte type, byte seq, string format)
        {
            var body = new List<byte>();
            body.AddRange(dst);
            body.AddRange(src);
            body.Add(type);
            body.Add(seq);
            body.Add(0x02);
            body.AddRange(Encoding.ASCII.GetBytes(format));
            body.Add(0x03);
            var frame = new List<byte> { 0x01 };
            frame.AddRange(body);
            frame.AddRange(Encoding.ASCII.GetBytes(Crc16(body.ToArray()).ToString("x4")));
            frame.Add(0x04);
            return frame.ToArray();
        }

        /// <summary>
        /// CRC-16 over the frame from DST to ETX: reflected polynomial 0x8408, start 0.
        /// </summary>
        private static int Crc16(byte[] bytes)
        {
            int crc = 0;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int j = 0; j < 8; j++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1;
                }
            }
            return crc;
        }

        /// <summary>
        /// Undoes the escape of control bytes: 0x1A followed by 0x40 + b stands for b.
        /// </summary>
        private static string Unescape(byte[] format)
        {
            var bytes = new List<byte>();
            for (int i = 0; i < format.Length; i++)
            {
                bytes.Add(format[i] == 0x1A && i + 1 < format.Length ? (byte)(format[++i] - 0x40) : format[i]);
            }
            return Encoding.ASCII.GetString(bytes.ToArray());
        }

        private static byte[] Concat(params object[] parts)
        {
            var bytes = new List<byte>();
            foreach (object part in parts)
            {
                bytes.AddRange(part is string text ? Encoding.ASCII.GetBytes(text) : (byte[])part);
            }
            return bytes.ToArray();
        }

        private static void Print(PrinterLink link, string line)
        {
            Console.WriteLine("printer <- " + link.ToString().ToUpperInvariant() + ": " + line);
        }
    }
}
