/*
 * Wraps one USB HID port as a bindable device record that holds name, serial, version and path
 * strings, raises PropertyChanged for the bound values and passes port data on through
 * DataReceived. ConnectToUsbDevice disposes the current port, makes a new UsbHidPort, hooks its
 * data event and looks the device up by DevicePath, so DevicePath must be set first. Attach state
 * flows through IsAttached, whose setter raises Removed and the change notifications, and Destroy
 * unhooks the data handler again.
 */
using UsbLibrary;

namespace DradeTia
{
    public class Device : System.ComponentModel.INotifyPropertyChanged
    {
        //Damit der User ein Device aktivieren kann das Boolsche Flag IsActivated erstellt
        public bool IsActivated = false;
        private string _DeviceSerial = "-";
        private string _DeviceVersion = "-";
        private bool _GotInfo = false;
        private bool _IsAttached;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local before the null test means a handler removed between
            // the test and the call cannot leave a null to invoke.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        public delegate void AttachedEventHandler(Device sender);
        public event AttachedEventHandler Attached;
        public delegate void RemovedEventHandler(Device sender);
        public event RemovedEventHandler Removed;
        public delegate void DataReceivedEventHandler(byte[] data);
        public event DataReceivedEventHandler DataReceived;

        public string DeviceName { get; set; }
        public string DeviceManufacturer { get; set; }
        /// <summary>
        /// DeviceDescription is built from this value, so the setter announces DeviceDescription
        /// too; with the default "-" it reads "SN: -".
        /// </summary>
        public string DeviceSerial
        {
            get
            {
                return _DeviceSerial;
            }
            set
            {
                _DeviceSerial = value;
                this.OnPropertyChanged("DeviceSerial");
                this.OnPropertyChanged("DeviceDescription");
            }
        }
        public string DeviceVersion
        {
            get
            {
                return _DeviceVersion;
            }
            set
            {
                _DeviceVersion = value;
                this.OnPropertyChanged("DeviceVersion");
            }
        }
        public string ExtensionCount { get; set; }
        public string DevicePath { get; set; }
        public bool GotInfo
        {
            get
            {
                return _GotInfo;
            }
            set
            {
                _GotInfo = value;
                this.OnPropertyChanged("GotInfo");
            }
        }
        public bool IsAttached
        {
            get
            {
                return _IsAttached;
            }
            set
            {
                // Assigning the current value again returns here, so Removed and the notifications
                // fire only on a real change.
                if (_IsAttached == value)
                    return;
                // Removed runs before the field changes, so its handlers still read IsAttached as
                // true; going from false to true raises nothing here.
                if (value == false && Removed != null)
                    Removed(this);
                _IsAttached = value;
                this.OnPropertyChanged("IsAttached");
                this.OnPropertyChanged("DeviceDescription");
            }
        }

        /// <summary>
        /// Created with the object; ConnectToUsbDevice disposes this instance and replaces it.
        /// </summary>
        public UsbLibrary.UsbHidPort usbDev = new UsbHidPort();

        public Device()
        {
        }

        #region Events from the USB HID device
        private void usbDev_OnDataRecieved(object sender, DataRecievedEventArgs args)
        {
            if (this.DataReceived != null)
                this.DataReceived(args.data);
        }
        private void HIDDevice_Inserted()
        {
            // IsAttached is set before Attached is raised, so Attached handlers already see the
            // device as attached.
            this.IsAttached = true;
            if (this.Attached != null)
                this.Attached(this);
        }
        private void HIDDevice_Removed()
        {
            // The IsAttached setter raises Removed.
            this.IsAttached = false;
        }
        #endregion

        public void Destroy()
        {
            try
            {
                // A new delegate for the same instance method compares equal to the one added in
                // ConnectToUsbDevice, so this removes that subscription; any exception is
                // swallowed.
                usbDev.OnDataRecieved -= new UsbLibrary.DataRecievedEventHandler(usbDev_OnDataRecieved);
            }
            catch { }
        }

        public string DeviceDescription
        {
            get
            {
                return "SN: " + DeviceSerial;
            }
        }

        public virtual void Disable()
        {
        }

        public virtual void Activate()
        {
            IsActivated = true;
        }

        public void ConnectToUsbDevice()
        {
            try
            {
                // A failure while disposing the old port is ignored, so a new port is still
                // created.
                DisposeUsbDevice();
            }
            catch { }
            usbDev = null;

            usbDev = new UsbHidPort();
            usbDev.OnDataRecieved += new UsbLibrary.DataRecievedEventHandler(usbDev_OnDataRecieved);
            usbDev.FindSpecificDevice(DevicePath);

        }

        public void DisposeUsbDevice()
        {
            usbDev.Dispose();
        }

    }
}
