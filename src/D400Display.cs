using System;
using System.ComponentModel;

namespace DradeTia
{
    public class D400Display : INotifyPropertyChanged
    {
        #region PropertyChange

        //PropertyChange Event
        public event PropertyChangedEventHandler PropertyChanged;
        //Event Notify Invoker
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        //Unique ID in Container
        public int ID;
        //D400 reference to main Class
        private D400 Main;
        //Device Connectivity Status
        private bool _IsConnected;

        //Setup Device Serial Values
        private string _DeviceSerial = "-";
        private string _DeviceVersion = "-";
        /// <summary>
        /// Twelve slots, each a space until its character arrives, so a received space keeps that
        /// slot counted as missing.
        /// </summary>
        char[] RawSerial = new char[12] { ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ' };

        //Construtor
        public D400Display(D400 Main, int ID)
        {
            // No handler can be attached yet, so this only sets the field.
            IsConnected = false;

            this.ID = ID;
            this.Main = Main;
        }

        //Display Element
        public bool IsConnected
        {
            get { return _IsConnected; }
            set
            {
                _IsConnected = value;
                OnPropertyChanged("IsConnected");
            }
        }

        //Serial Element
        public string DeviceSerial
        {
            get { return _DeviceSerial; }
            set
            {
                //Update Variable
                _DeviceSerial = value;

                //Notify Event
                OnPropertyChanged("DeviceSerial");
            }
        }

        //Firmware Version Element
        public string DeviceVersion
        {
            get { return _DeviceVersion; }
            set
            {
                //Update Variable
                _DeviceVersion = value;

                //Notify Event
                OnPropertyChanged("DeviceVersion");
            }
        }

        //Update Serial Number Event 
        public void SerialElementReceived(int pos, char txt)
        {
            // pos is 1-based, 1 to 12; any other value throws IndexOutOfRangeException. A repeated
            // pos overwrites the earlier character.
            RawSerial[pos - 1] = txt;

            //Validate Contents
            if (RawSerial[0] != 'D')
                return;
            // Publish only when slot one is 'D' and no slot is blank. The buffer is never cleared,
            // so each later character that keeps it valid publishes the serial again.
            foreach (char C in RawSerial)
            {
                if (C == ' ')
                    return;
            }
            
            //Full Complete Serial 
            DeviceSerial = new string(RawSerial);
        }
    }
}
