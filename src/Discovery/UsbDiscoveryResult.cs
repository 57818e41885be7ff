/*
 * Parses a Windows USB device path, split on '#', into the values that identify a discovered
 * device. The stored path is cut before its last '#' when there are more than three. VID, PID,
 * serial number and display name are all read from the uncut path.
 */
using System;
using System.Text.RegularExpressions;

namespace XT3000PrinterLibrary.Discovery
{
    internal class UsbDiscoveryResult : IDiscoveryResult
    {
        private string _devicePath;
        private string _vid;
        private string _pid;
        private string _serialNumber;
        private string _deviceDisplayName;

        /// <summary>
        /// The private setters keep the old value when given null. The constructor writes the
        /// fields directly, so VID and PID stay null when GetVID or GetPID finds nothing.
        /// </summary>
        public string DevicePath { get => _devicePath; private set { if (value != null) { _devicePath = value; } } }
        public string VID { get => _vid; private set { if (value != null) { _vid = value; } } }
        public string PID { get => _pid; private set { if (value != null) { _pid = value; } } }
        public string SerialNumber { get => _serialNumber; private set { if (value != null) { _serialNumber = value; } } }
        public string DeviceDisplayName { get => _deviceDisplayName; private set { if (value != null) { _deviceDisplayName = value; } } }

        internal UsbDiscoveryResult(string devicePath)
        {
            // For "a#vid_1111&pid_2222#S1#x#NAME", which has four '#', the stored path becomes
            // "a#vid_1111&pid_2222#S1#x".
            if (Regex.Matches(devicePath, "#").Count > 3)
            {                               
                _devicePath = devicePath.Substring(0, devicePath.LastIndexOf("#"));
            }
            else
            {
                _devicePath = devicePath;
            }
            
            _vid = GetVID(devicePath);
            _pid = GetPID(devicePath);
            _serialNumber = GetSerialNumber(devicePath);
            _deviceDisplayName = GetDeviceDisplayName(devicePath);
        }

        /// <summary>
        /// Returns the 8 characters that start at the first "pid" in the lower-cased path, e.g.
        /// "pid_2222" for the example above. Substring throws ArgumentOutOfRangeException if fewer
        /// than 8 characters remain.
        /// </summary>
        private string GetPID(string devicePath)
        {
            var devicePathLower = devicePath.ToLower();

            var pidStart = devicePathLower.IndexOf("pid");
            if (pidStart < 0)
            {
                return null;
            }
            else
            {
                return devicePathLower.Substring(pidStart, 8);
            }
        }

        /// <summary>
        /// Works like GetPID but for "vid", giving the lower-case "vid_1111" for the example path.
        /// </summary>
        private string GetVID(string devicePath)
        {
            var devicePathLower = devicePath.ToLower();

            var vidStart = devicePathLower.IndexOf("vid");
            if (vidStart < 0)
            {
                return null;
            }
            else
            {
                return devicePathLower.Substring(vidStart, 8);
            }
        }

        /// <summary>
        /// With more than three '#', the text after the last one is the name ("NAME" in the
        /// example); otherwise the fixed default literal is returned.
        /// </summary>
        private string GetDeviceDisplayName(string devicePath)
        {
            var deviceName = "TMGO_0000";

            if(Regex.Matches(devicePath, "#").Count > 3)
            {
                var nameStart= devicePath.LastIndexOf("#");
                deviceName = devicePath.Substring(nameStart + 1, devicePath.Length - nameStart - 1);
            }

            return deviceName;
        }

        /// <summary>
        /// Takes the third '#'-separated part ("S1" in the example); a path with fewer than three
        /// parts gives an empty string.
        /// </summary>
        private string GetSerialNumber(string devicePath)
        {
            string serialNumber = "";
            string[] parts = devicePath.Split('#');
            if (parts.Length >= 3)
            {
                serialNumber = parts[2];
            }
            return serialNumber;
        }
    }
}
