// Replacement for the USB HID access library that the configurator was written against: no
// registry serves that library, so this holds only the members the program calls and hands the
// device work on to the HidSharp package. Device-change notices come from the window's messages
// (RegisterHandle and ParseMessages, Windows only); nothing here fakes a device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using HidSharp;

namespace UsbLibrary
{
    public class DataRecievedEventArgs : EventArgs
    {
        /// <summary>The bytes of one input report, after its report id.</summary>
        public byte[] data;

        public DataRecievedEventArgs(byte[] data)
        {
            this.data = data;
        }
    }

    public delegate void DataRecievedEventHandler(object sender, DataRecievedEventArgs args);

    public class HIDDeviceInfo
    {
        public string SerialNumberString { get; set; }
        public string DevicePath { get; set; }
    }

    public static class HIDDeviceInfos
    {
        /// <summary>
        /// The attached HID devices with this vendor and product id, as a List.
        /// </summary>
        public static List<HIDDeviceInfo> GetDevicesInfo(int vendorId, int productId)
        {
            List<HIDDeviceInfo> infos = new List<HIDDeviceInfo>();
            foreach (HidDevice dev in DeviceList.Local.GetHidDevices(vendorId, productId))
            {
                string serial;
                try { serial = dev.GetSerialNumber(); } catch { serial = ""; }
                infos.Add(new HIDDeviceInfo() { SerialNumberString = serial, DevicePath = dev.DevicePath });
            }
            return infos;
        }
    }

    /// <summary>
    /// One open device: output reports go out through SendData, input reports are read on a
    /// background thread until Dispose.
    /// </summary>
    public class SpecifiedDevice : IDisposable
    {
        private readonly HidStream stream;
        private readonly int outputLength;

        internal SpecifiedDevice(HidStream stream, Action<byte[]> received)
        {
            this.stream = stream;
            outputLength = stream.Device.GetMaxOutputReportLength();
            stream.ReadTimeout = Timeout.Infinite;
            int inputLength = stream.Device.GetMaxInputReportLength();
            Thread reader = new Thread(() =>
            {
                byte[] report = new byte[inputLength];
                try
                {
                    while (true)
                    {
                        int count = stream.Read(report, 0, report.Length);
                        if (count > 1)
                            received(report.Skip(1).Take(count - 1).ToArray());
                    }
                }
                catch { } // the stream was closed or the device is gone
            });
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>
        /// Writes one output report: report id 0, then the bytes, padded to the report length.
        /// A write that fails is dropped, as a failed read is.
        /// </summary>
        public void SendData(byte[] data)
        {
            byte[] report = new byte[outputLength];
            Array.Copy(data, 0, report, 1, data.Length);
            try { stream.Write(report); }
            catch { } // the device is gone; the caller's watchdog reports it
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }

    public class UsbHidPort : IDisposable
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private static readonly Guid HidInterfaceClass = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030");

        public event EventHandler OnDeviceArrived;
        public event EventHandler OnDeviceRemoved;
        public event DataRecievedEventHandler OnDataRecieved;

        /// <summary>Null until FindSpecificDevice has opened a device.</summary>
        public SpecifiedDevice SpecifiedDevice { get; private set; }

        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE filter, int flags);

        /// <summary>
        /// Asks Windows to send the window HID arrival and removal messages (WM_DEVICECHANGE).
        /// </summary>
        public void RegisterHandle(IntPtr handle)
        {
            DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE();
            filter.dbcc_size = Marshal.SizeOf(filter);
            filter.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            filter.dbcc_classguid = HidInterfaceClass;
            RegisterDeviceNotification(handle, ref filter, 0);
        }

        /// <summary>
        /// Takes every window message and raises OnDeviceArrived or OnDeviceRemoved for a device
        /// change.
        /// </summary>
        public void ParseMessages(int msg, int wParam)
        {
            if (msg != WM_DEVICECHANGE)
                return;
            if (wParam == DBT_DEVICEARRIVAL && OnDeviceArrived != null)
                OnDeviceArrived(this, EventArgs.Empty);
            else if (wParam == DBT_DEVICEREMOVECOMPLETE && OnDeviceRemoved != null)
                OnDeviceRemoved(this, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the HID device at this path and starts reading its input reports.
        /// </summary>
        public void FindSpecificDevice(string devicePath)
        {
            HidDevice dev = DeviceList.Local.GetHidDevices().FirstOrDefault(x => x.DevicePath == devicePath);
            HidStream stream;
            if (dev == null || !dev.TryOpen(out stream))
                return;
            SpecifiedDevice = new SpecifiedDevice(stream, data =>
            {
                if (OnDataRecieved != null)
                    OnDataRecieved(this, new DataRecievedEventArgs(data));
            });
        }

        public void Dispose()
        {
            if (SpecifiedDevice != null)
                SpecifiedDevice.Dispose();
            SpecifiedDevice = null;
        }
    }
}
