/*
 * Manages a USB HID device made of a transport unit and eight extension units. Outgoing MIDI and
 * commands are framed as byte reports and appended to an observable buffer, whose change
 * notification sends them. Every incoming report moves to the UI thread, resets the disconnect
 * countdown, and is dispatched on its leading bytes to MIDI events, bank-data chunks or status
 * replies. Those replies update connection state, extensions, presets and firmware versions. A 500
 * ms timer, started by Activate and stopped by Disable, runs the connection state machine: Connect
 * sends a handshake and waits for the reply, then echoes and the countdown watch the link. Banks
 * of 1024 bytes are read as 43 chunks of 24 bytes, each reply requesting the next, while a 300 ms
 * watchdog re-requests stalled chunks; writes send the same chunking back.
 */
using DradeTia;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Specialized;

namespace DradeTia
{
    public class D400 : Device
    {
        //members
        //properties
        public D400T Transport { get; set; }

        /// <summary>
        /// Initialize fixes this at eight entries; index i matches extension number i + 1 in device
        /// commands and replies.
        /// </summary>
        public D400E[] Extensions { get; set; }

        /// <summary>
        /// Initialize sets this to Extensions[0]; setting it raises PropertyChanged.
        /// </summary>
        public D400E ActiveExtension
        {
            get
            {
                return _ActiveExtension;
            }
            set
            {
                _ActiveExtension = value;
                OnPropertyChanged("ActiveExtension");
            }
        }

        public delegate void MessageSentEventHandler(ComMessage msg);

        public delegate void BankReadEventHandler(DataBankID dataBank, byte[] rawData, bool error);

        public delegate void SpecialBankReadEventHandler(byte dataBank, byte[] rawData, bool error);

        public delegate void ConnectionStateChangedHandler(ConnectionState e);

        public delegate void HIDMessageReceivedHandler(ComMessage Message);

        public delegate void MidiMessageReceivedHandler(MidiMessage Message);

        public delegate void DefaultPresetChangedHandler(PresetElement NewPreset);

        public delegate void ActivePresetChangedHandler(PresetElement NewPreset);

        //events
        public event MessageSentEventHandler MessageSent;

        public event BankReadEventHandler BankRead;

        public event SpecialBankReadEventHandler SpecialBankRead;

        public delegate void ConnectedInUpdateModeEventHandler();

        public event ConnectedInUpdateModeEventHandler ConnectedInUpdateMode;

        public event ConnectionStateChangedHandler ConnectionStateChanged;

        public event HIDMessageReceivedHandler HIDMessageReceived;

        public event MidiMessageReceivedHandler MidiMessageReceived;

        public event DefaultPresetChangedHandler DefaultPresetChanged;

        public event ActivePresetChangedHandler ActivePresetChanged;

        //variables
        public ConnectionState connectionState
        {
            get { return _connectionState; }
            // Equal values are ignored, so ConnectionStateChanged fires only on real transitions.
            // The event is raised synchronously on the UI dispatcher, so the setter blocks until
            // its handlers finish.
            set
            {
                if (_connectionState == value)
                {
                    return;
                }
                _connectionState = value;
                if (ConnectionStateChanged != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ConnectionStateChanged(value);
                    }));
                }
            }
        }

        /// <summary>
        /// Holds outgoing reports. Adding an item raises CollectionChanged, and that is what
        /// triggers sending, so no separate send loop exists.
        /// </summary>
        private ObservableCollection<ComMessage> HIDSendBuffer = new ObservableCollection<ComMessage>();
        /// <summary>
        /// Drives ConnectionStateRefresh every 500 ms once Activate starts it.
        /// </summary>
        private DispatcherTimer connectionStateTimer = new DispatcherTimer();
        /// <summary>
        /// Watchdog for bank reads. It is restarted on each request and each received chunk, so it
        /// fires only after 300 ms with no bank traffic.
        /// </summary>
        private DispatcherTimer dtBankReadErrorDetection = new DispatcherTimer();
        private DispatcherTimer dtProcessIncomingMessages = new DispatcherTimer();

        public ObservableCollection<PresetElement> lsPresets = new ObservableCollection<PresetElement>();
        /// <summary>
        /// Counts connection-timer ticks without any received report. StillConnected resets it to 6
        /// and Connect sets it to 5.
        /// </summary>
        public int disconnectCount = 6;
        private DataBank[] RawData;
        private DataBank[] RawDataAll;
        /// <summary>
        /// Stays null until the first global-options reply; that handler uses the null to tell the
        /// first read apart from later changes.
        /// </summary>
        public PresetElement CurrentPreset;
        private ConnectionState _connectionState = ConnectionState.PotentiallyConnected;
        /// <summary>
        /// Counts Connected ticks so that slaves are refreshed on every seventh one.
        /// </summary>
        private int everyFewTimesCnt = 0;
        /// <summary>
        /// Guards the send path in SendHIDMessageIfAvailable.
        /// </summary>
        private object lockDmy = new object();
        public bool TestModeEnabled = false;
        private D400E _ActiveExtension;
        public bool IsInUpdateMode = false;
        private Queue<byte[]> lsIncomingMessages = new Queue<byte[]>();

        //functions
        /*constructor
         *
         */

        public D400()
        {
            Initialize();
        }

        /// <summary>
        /// Defaults to true, so SendMessage drops MIDI until something clears this flag.
        /// </summary>
        public bool MidiAppOutputDisabled = true;
        /// <summary>
        /// When true, queued HID reports are discarded instead of being held for later.
        /// </summary>
        public bool HIDAppOutputDisabled = false;

        public bool MidiDeviceInputOutputDisabled = false;

        private void Initialize()
        {
            Transport = new D400T(this);
            // Only the first extension is flagged IsMain.
            Extensions = new D400E[8] { new D400E(this, 0) { IsMain = true }, new D400E(this, 1), new D400E(this, 2), new D400E(this, 3), new D400E(this, 4), new D400E(this, 5), new D400E(this, 6), new D400E(this, 7) };
            ActiveExtension = Extensions[0];

            Removed += D400_Removed;

            // Holds one bank per DataBankID name at index (int)id, which requires the enum values
            // to run from 0 without gaps.
            RawData = new DataBank[Enum.GetNames(typeof(DataBankID)).Length];
            for (int i = 0; i < RawData.Length; i++)
            {
                RawData[i] = new DataBank((DataBankID)i);
            }

            HIDSendBuffer.CollectionChanged += HIDSendBuffer_CollectionChanged;
            connectionStateTimer.Interval = TimeSpan.FromMilliseconds(500);
            connectionStateTimer.Tick += connectionStateTimer_Tick;

            dtProcessIncomingMessages.Interval = TimeSpan.FromMilliseconds(1);
            dtProcessIncomingMessages.Tick += dtProcessIncomingMessages_Tick;

            dtBankReadErrorDetection.Interval = TimeSpan.FromMilliseconds(300);
            dtBankReadErrorDetection.Tick += dtBankReadErrorDetection_Tick;

            for (int i = 0; i < DeviceConsts.D400Consts.PresetCount; i++)
            {
                lsPresets.Add(new PresetElement() { ID = i });
            }
            // Every received report enters through D400_DataReceived.
            DataReceived += D400_DataReceived;
        }

        /// <summary>
        /// USB removal only marks the extensions disconnected; the connection state is left to
        /// ConnectionStateRefresh.
        /// </summary>
        private void D400_Removed(Device sender)
        {
            //USB Connection loss, reset connected devices
            for (int i = 0; i < 8; i++)
            {
                Extensions[i].IsConnected = false;
            }
        }

        private void dtProcessIncomingMessages_Tick(object sender, EventArgs e)
        {
        }

        private void HIDSendBuffer_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SendHIDMessageIfAvailable();
        }

        /// <summary>
        /// Sends one queued report per call, then calls itself to drain the rest. It is also
        /// re-entered from CollectionChanged during Remove, which Monitor allows because the lock
        /// is reentrant on the same thread.
        /// </summary>
        private void SendHIDMessageIfAvailable()
        {
            // When nothing is queued or the device is not attached, messages stay in the buffer
            // until the next change triggers another attempt.
            if (HIDSendBuffer.Count == 0 || !IsAttached)
            {
                return;
            }
            if (HIDAppOutputDisabled)
            {
                HIDSendBuffer.Clear();
                return;
            }
            ComMessage dataToSend = null;

            // If another thread holds the lock, this returns at once without sending, and the
            // message waits for the next buffer change.
            if (Monitor.TryEnter(lockDmy))
            {
                try
                {
                    // Checked again inside the lock because a nested call may already have emptied
                    // the buffer.
                    if (HIDSendBuffer.Count == 0)
                    {
                        return;
                    }
                    // The chosen item must hold both the highest timestamp and the highest
                    // MsgCount. Both rise with construction order, so normally this is the newest
                    // message.
                    dataToSend = HIDSendBuffer.First(y => y.TimeStamp.Ticks == HIDSendBuffer.Max(x => x.TimeStamp.Ticks) && y.MsgCount == HIDSendBuffer.Max(x => x.MsgCount)); //Choose the latest one
                    // Removing raises CollectionChanged and re-enters this method, which can send
                    // the remaining items before this one goes out.
                    HIDSendBuffer.Remove(dataToSend);
                    // If no USB device is set, the removed message is dropped and MessageSent does
                    // not fire.
                    if (usbDev.SpecifiedDevice == null)
                    {
                        return;
                    }
                    usbDev.SpecifiedDevice.SendData(dataToSend.Data);
                }
                finally
                {
                    Monitor.Exit(lockDmy);
                }
                // Drains anything queued while this call held the lock.
                SendHIDMessageIfAvailable();
                // MessageSent is raised synchronously on the UI thread, only after the report has
                // been handed to the USB device.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (MessageSent != null)
                        {
                            MessageSent(dataToSend);
                        }
                    }));
            }
        }

        /// <summary>
        /// Runs all handling on the UI thread. A call from another thread re-invokes this method
        /// through the dispatcher and blocks until it returns.
        /// </summary>
        private void ActOnMessageReceivedHID(byte[] data)
        {
            if (Application.Current.Dispatcher.Thread != Thread.CurrentThread)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ActOnMessageReceivedHID(data);
                }));
            }
            else
            {
                // The frame layout matches ComMessage.MidiMsg: cable in byte 1, type and channel
                // packed into byte 2, and the data bytes in bytes 3 and 4.
                if (data[0] == 4) //Midi over HID
                {
                    MidiMessage msg = new MidiMessage() { Channel = Funcs.GetLSB(data[2]), Cable = data[1], Type = (MidiMessageType)Funcs.GetMSB(data[2]), Data1 = data[3], Data2 = data[4], IsIncoming = true };
                    if (HIDMessageReceived != null)
                    {
                        HIDMessageReceived(new ComMessage() { MidiMsg = msg, IsIncoming = true });
                    }
                    if (MidiMessageReceived != null)
                    {
                        MidiMessageReceived(msg);
                    }
                }
                else
                {
                    // Byte 0 gives the report length, so only that many bytes are copied; for
                    // example, a bank-data report with byte 0 = 32 yields a 32-byte copy.
                    byte[] x = new byte[data[0]];
                    for (int i = 0; i < x.Length; i++)
                    {
                        x[i] = data[i];
                    }
                    if (HIDMessageReceived != null)
                    {
                        HIDMessageReceived(new ComMessage() { Data = x, IsIncoming = true });
                    }
                }

                // Bank-data reports also passed through the branch above, so HIDMessageReceived
                // sees them before they are stored. Byte 3 is the bank and byte 4 the 24-byte
                // chunk index, from 0 to 42.
                if (data[0] == 32) //BankData
                {
                    if (data[2] == 227)
                    {
                        // Chunk 42 is the last, since 43 × 24 = 1032 covers the 1024-byte bank.
                        // Each earlier chunk requests its successor before it is stored, so one
                        // request streams a whole bank.
                        if (data[4] < 42)
                        {
                            //more data needs to read

                            KickOffDataBankRead((DataBankID)data[3], (byte)(data[4] + 1));
                        }

                        ExtractAndParseRawData(data);
                    }
                    else if (data[2] == 228)
                    {
                        //special command
                        if (data[4] < 42)
                        {
                            //more data needs to read
                            KickOffDataBankRead(data[3], (byte)(data[4] + 1));
                        }
                        // Chunks of an address read started by ReadBank(byte) are stored in
                        // RawDataAll instead of RawData.
                        ExtractAndParseRawData(data, true);
                    }
                }
                else if (data[1] == 42) //Data from Zaldatia
                {
                    switch (data[2])
                    {
                        // Handles command 33, the code RefreshGlobalOptions sends with sub-code 1.
                        // Byte 4 is the default preset, byte 5 the active preset, and byte 6 flags
                        // whether a default change is reported.
                        case 33:
                            if (data[3] == 1)
                            {
                                //global options
                                int tmp = data[4];
                                // An out-of-range preset number falls back to preset 0, for
                                // example a byte of 200 when PresetCount is smaller.
                                if (tmp >= DeviceConsts.D400Consts.PresetCount || tmp < 0)
                                {
                                    tmp = 0;
                                }
                                // On the first read no DefaultPresetChanged fires and
                                // ActivePresetChanged always fires, because CurrentPreset is still
                                // null.
                                bool firstRead = CurrentPreset == null;
                                foreach (PresetElement elm in lsPresets)
                                {
                                    elm.IsActive = false;
                                }
                                // Only the default preset stays IsActive.
                                lsPresets.First(x => x.ID == tmp).IsActive = true;
                                if (!firstRead && DefaultPresetChanged != null && data[6] == 1)
                                {
                                    DefaultPresetChanged(lsPresets.First(x => x.ID == tmp));
                                }
                                tmp = data[5];
                                if (tmp >= DeviceConsts.D400Consts.PresetCount || tmp < 0)
                                {
                                    tmp = 0;
                                }
                                // An unchanged active preset ends the case without raising an
                                // event.
                                if (!firstRead && CurrentPreset.ID == tmp)
                                {
                                    break;
                                }
                                CurrentPreset = lsPresets.First(x => x.ID == tmp);
                                if (ActivePresetChanged != null)
                                {
                                    ActivePresetChanged(CurrentPreset);
                                }
                            }
                            break;

                        case 43: //Respone with Device Info
                            // Only Connect sets WaitingForDevice, so this reply completes the
                            // handshake that Connect begins; in any other state it is ignored.
                            if (connectionState == ConnectionState.WaitingForDevice)
                            {
                                connectionState = ConnectionState.Connected;
                                NewlyConnected();
                            }
                            break;

                        case 44:
                            if (data[3] == 45)
                            {
                                // Reply bytes 45 and 46 mark firmware-update mode. The state goes
                                // to Connected as in case 43, but the update-mode setup runs
                                // instead.
                                if (data[4] == 46)
                                {
                                    //Firmware Update Mode
                                    if (connectionState == ConnectionState.WaitingForDevice)
                                    {
                                        connectionState = ConnectionState.Connected;
                                        NewlyConnectedInFirmwareUpdateMode();
                                    }
                                }
                            }
                            break;

                        // Command 45 is what RefreshConnectedSlaves sends. Byte 3 flags the
                        // transport and bytes 4 to 11 flag one extension each, nonzero meaning
                        // connected.
                        case 45: //slaves
                            Transport.IsConnected = data[3] > 0;
                            for (int i = 0; i < 8; i++)
                            {
                                bool con = data[4 + i] > 0;
                                // Only changes are acted on. A changed extension also has its
                                // serial and version reset to "-" until they are read again.
                                if (Extensions[i].IsConnected != con)
                                {
                                    Extensions[i].IsConnected = con;
                                    if (con)
                                    {
                                        SendCommand(new byte[] { 10, 113, (byte)(i + 1) }); //refresh moving fader position
                                    }
                                    else
                                    {
                                        //remove Leds
                                        for (int j = 0; j < 8; j++)
                                        {
                                            // Clears all 8 LEDs in each of the three knob groups,
                                            // so a detached extension reports none lit.
                                            Extensions[i].KnobsRightsIsOn[j] = false;
                                            Extensions[i].KnobsLeftsIsOn[j] = false;
                                            Extensions[i].KnobsLowersIsOn[j] = false;
                                            Extensions[i].OnPropertyChanged("KnobsRightsIsOn");
                                            Extensions[i].OnPropertyChanged("KnobsLowersIsOn");
                                            Extensions[i].OnPropertyChanged("KnobsLeftsIsOn");
                                        }
                                    }
                                    Extensions[i].DeviceSerial = "-";
                                    Extensions[i].DeviceVersion = "-";
                                }
                            }
                            break;

                        case 190: //ID
                            try
                            {
                                // Byte 3 is the 1-based extension number; a number outside 1 to 8
                                // throws, and the empty catch drops the report.
                                Extensions[data[3] - 1].SerialElementReceived(Funcs.GetLSB(data[4]), (char)data[5]);
                            }
                            catch
                            {
                            }
                            break;

                        // Command 32 with sub-code 11 matches the requests of GetPICVersions and
                        // GetPICVersionFaderPic. Byte 5 selects the transport (1) or an extension
                        // (5), whose number is in byte 4.
                        case 32: //Firmware info
                            try
                            {
                                if (data[3] == 11)
                                {
                                    if (data[5] == 1)
                                    {
                                        // The version byte becomes a string with a dot after its
                                        // first digit: 23 gives "2.3", 105 gives "1.05" and 7
                                        // gives "7.".
                                        Transport.DeviceVersion = data[6].ToString().Insert(1, ".");
                                    }
                                    else if (data[5] == 5)
                                    {
                                        Extensions[data[4] - 1].DeviceVersion = data[6].ToString().Insert(1, ".");
                                    }
                                }
                            }
                            catch
                            {
                            }
                            break;
                    }
                }
                else if (data[1] == 43)
                {
                    // Any report with 43 in byte 1 makes the host send the configurator-mode
                    // command again.
                    EnableConfiguratorMode();
                }
            }
        }

        private void D400_DataReceived(byte[] data)
        {
            // Any report, whatever its content, counts as a sign of life and resets the disconnect
            // countdown before it is handled.
            StillConnected();
            ActOnMessageReceivedHID(data);
        }

        private void connectionStateTimer_Tick(object sender, EventArgs e)
        {
            ConnectionStateRefresh();
        }

        /*calls timed state refresh functions
         *
         */

        public void ConnectionStateRefresh()
        {
            // The timer pauses while the state is processed and restarts at the end, so the next
            // tick comes 500 ms after this one finishes.
            connectionStateTimer.Stop();
            switch (connectionState)
            {
                case ConnectionState.Connected:
                    // Starting from 6 after the last report, the sixth silent tick reaches 0,
                    // about 3 s, and declares ConnectionLost without sending an echo.
                    disconnectCount--;
                    if (disconnectCount <= 0)
                    {
                        //this process means that the device can't be reached anymore
                        connectionState = ConnectionState.ConnectionLost;
                        break;
                    }
                    // Sends command 0 on each tick; any reply resets the countdown through
                    // D400_DataReceived.
                    Echo();
                    everyFewTimesCnt++;
                    if (everyFewTimesCnt == 7)
                    {
                        //every 3-4 seconds
                        everyFewTimesCnt = 0;
                        RefreshConnectedSlaves();
                    }
                    break;

                // This is the initial state, so the first tick after Activate starts a connection
                // attempt.
                case ConnectionState.PotentiallyConnected:
                    Connect();
                    break;

                case ConnectionState.ConnectionLost:
                    Connect();
                    break;

                case ConnectionState.WaitingForDevice:
                    // Connect sets the count to 5, so about 2.5 s without any report drops back to
                    // PotentiallyConnected, and the next tick retries.
                    disconnectCount--;
                    if (disconnectCount <= 0)
                    {
                        connectionState = ConnectionState.PotentiallyConnected;
                        break;
                    }
                    break;

                // Nothing in this method leaves the Error state.
                case ConnectionState.Error:
                    break;
            }

            connectionStateTimer.Start();
        }

        /*Re-enable timer when device is reactivated
         *
         */

        public override void Activate()
        {
            base.Activate();
            connectionStateTimer.Start();
        }

        public override void Disable()
        {
            base.Disable();
            // Only stops the timer; the connection state keeps its last value.
            Disconnect();
        }

        private void StillConnected()
        {
            disconnectCount = 6;
        }

        /// <summary>
        /// Runs when the handshake reply arrives. It requests the slave flags, the global options
        /// plus preset names, and the firmware version.
        /// </summary>
        private void NewlyConnected()
        {
            IsInUpdateMode = false;
            RefreshConnectedSlaves();
            RefreshGlobalOptions();
            GetFirmwareVersion();
        }

        private void NewlyConnectedInFirmwareUpdateMode()
        {
            // IsInUpdateMode is set before ConnectedInUpdateMode is raised, so handlers see the
            // flag.
            IsInUpdateMode = true;
            GetFirmwareOK();
            GetFirmwareVersion();
            if (ConnectedInUpdateMode != null)
            {
                ConnectedInUpdateMode();
            }
        }

        private void Connect()
        {
            // Each assignment raises ConnectionStateChanged, so handlers see Connecting before
            // either ConnectionLost or WaitingForDevice.
            connectionState = ConnectionState.Connecting;

            if (!IsAttached)
            {
                connectionState = ConnectionState.ConnectionLost;
                return;
            }
            if (string.IsNullOrWhiteSpace(DevicePath))
            {
                connectionState = ConnectionState.ConnectionLost;
                return;
            }
            ConnectToUsbDevice();
            // Stale queued reports are dropped first, so the handshake from EnableConfiguratorMode
            // is queued into an empty buffer.
            HIDSendBuffer.Clear();

            connectionState = ConnectionState.WaitingForDevice;
            disconnectCount = 5;
            EnableConfiguratorMode();
        }

        private void Disconnect()
        {
            connectionStateTimer.Stop();
        }

        #region SendCommands

        public void SendMessage(MidiMessageType msgType, int val1, int val2, int channel = 0, int cable = 0)
        {
            // Returns without sending unless MidiAppOutputDisabled has been cleared.
            if (MidiAppOutputDisabled)
            {
                return;
            }
            // Pitch bend takes a 14-bit value in val1 and splits it into 7-bit halves, ignoring
            // the val2 passed in: 8192 gives val1 0 and val2 64.
            if (msgType == MidiMessageType.PitchBend)
            {
                val2 = val1 >> 7;
                val1 = val1 & ((1 << 7) - 1);
            }
            SendMessageOverHID(new ComMessage() { MidiMsg = new MidiMessage() { Channel = channel, Data1 = val1, Data2 = val2, Type = msgType, IsIncoming = false, Cable = cable } });
        }

        public void SendMessageOverHID(byte[] data)
        {
            SendMessageOverHID(new ComMessage() { Data = data });
        }

        public void PresetReloadOnTheFly(byte presetNo)
        {
            SendCommand(new byte[] { 34, 17, presetNo });
        }

        public void RefreshAllDisplays()
        {
            SendCommand(new byte[] { 34, 19 });
        }

        public void ResetPreviewOptions(byte presetNo)
        {
            SendCommand(new byte[] { 34, 18, presetNo });
        }

        /*send Execute command respone function, no data
         *
         */

        public void SendCommand(byte[] data)
        {
            // Frames the payload behind bytes 8 and 42; for example, the {45} from
            // RefreshConnectedSlaves goes out as {8, 42, 45}. Incoming device replies are
            // dispatched on the same 42 in byte 1.
            byte[] buf = new byte[data.Length + 2];
            buf[0] = 8;
            buf[1] = 42;
            for (int i = 0; i < data.Length; i++)
            {
                buf[i + 2] = data[i];
            }

            SendMessageOverHID(new ComMessage() { Data = buf });
        }

        /*send Execute command respone function with data
         *
         */

        public void SendData(byte[] data)
        {
            // Always builds a 33-byte report headed 32, 42, the same first byte that incoming bank
            // chunks carry. A payload longer than 31 bytes throws.
            byte[] buf = new byte[32 + 1];
            buf[0] = 32; //Data Command
            buf[1] = 42;
            for (int i = 0; i < data.Length; i++)
            {
                buf[i + 2] = data[i];
            }
            SendMessageOverHID(new ComMessage() { Data = buf });
        }

        public void GetOptsPd1to8Mode()
        {
            SendCommand(new byte[] { 10, 161 });
        }

        public void GetExtensionCount()
        {
            SendCommand(new byte[] { 10, 162 });
        }

        public void GetEQShiftMode()
        {
            SendCommand(new byte[] { 10, 163 });
        }

        public void AllLedsOff()
        {
            SendCommand(new byte[] { 10, 178 });
        }

        public void AllLedsOffWithout1to8JeNachdem()
        {
            SendCommand(new byte[] { 10, 179 });
        }

        public void AllTransportLedRingsLedsOnIgnoreOptions()
        {
            SendCommand(new byte[] { 10, 180, 128 });
        }

        public void SingleTransportLedRingLedOnIgnoreOptions(byte ledNo)
        {
            SendCommand(new byte[] { 10, 180, ledNo });
        }

        public void AllTransportTactLedsOnIgnoreOptions()
        {
            SendCommand(new byte[] { 10, 181 });
        }

        public void EnableConfiguratorMode()
        {
            // Connect sends this, and so does every report that arrives with 43 in byte 1.
            SendCommand(new byte[] { 43, 41, 44, 40 });
        }

        /*get Firmware version
         *
         */

        public void GetFirmwareVersion()
        {
            SendCommand(new byte[] { 0x20, 10 });
        }

        public void GetExtensionSerialNumbers(byte SlaveNo)
        {
            SendCommand(new byte[] { 59, 3, SlaveNo });
        }

        /*get PIC Firmware version
         *
         */

        public void GetPICVersions()
        {
            SendCommand(new byte[] { 0x20, 11, 1 });
        }

        public void GetPICVersionUSBPic()
        {
            SendCommand(new byte[] { 0x20, 11, 2 });
        }

        public void GetPICVersionFaderPic(byte slaveNo)
        {
            SendCommand(new byte[] { 0x20, 11, 3, slaveNo });
        }

        public void GetFirmwareOK()
        {
            SendCommand(new byte[] { 0x20, 9 });
        }

        public void RefreshSustainPedalPosition()
        {
        }

        public void RefreshExpressionPedalPosition()
        {
        }

        public void RefreshFaderPositions()
        {
            // Only connected extensions are asked, using their 1-based numbers.
            for (int i = 0; i < 8; i++)
            {
                if (Extensions[i].IsConnected)
                {
                    SendCommand(new byte[] { 10, 113, (byte)(i + 1) });
                }
            }
        }

        /*simulate turning one recallswitch
         *
         */

        public void SimulateEncoderRotation(byte no)
        {
            SendCommand(new byte[] { 10, 114, no });
        }

        private void RefreshConnectedSlaves()
        {
            SendCommand(new byte[] { 45 });
        }

        private void RefreshConnectedPedals()
        {
        }

        private void Echo()
        {
            SendCommand(new byte[] { 0 });
        }

        public void RefreshGlobalOptions()
        {
            // ActOnMessageReceivedHID handles the reply to command 33; the read of the preset-name
            // bank then refreshes the names in lsPresets.
            SendCommand(new byte[] { 33, 1 });
            ReadBank(DataBankID.FlashBankPresetNamesStart);
        }

        public void TriggerDataDelete(DataBankID dB)
        {
            // Sent before every write made through WriteRawDataToDevice(DataBankID).
            SendCommand(new byte[] { 34, 68, (byte)dB });
        }

        #endregion SendCommands

        #region DataReadSave

        /// <summary>
        /// Resets retry counts for all banks and the received flags of this one, then requests
        /// chunk 0.
        /// </summary>
        public void ReadBank(DataBankID dB)
        {
            // RawData is created in Initialize. ErrorCount is reset for every bank, which also
            // restores retries for other reads still pending.
            if (RawData != null)
            {
                for (int i = 0; i < RawData.Length; i++)
                {
                    RawData[i].ErrorCount = 0;
                }
                // Only the DataRead flags are cleared; stale Data bytes remain until new chunks
                // overwrite them.
                Array.Clear(RawData[(int)dB].DataRead, 0, RawData[(int)dB].Size);
            }
            KickOffDataBankRead(dB, 0);
        }

        public void ReadBank(byte startAddress)
        {
            // RawDataAll is created lazily by the first KickOffDataBankRead(byte), so the first
            // such read skips this reset and starts from fresh banks.
            if (RawDataAll != null)
            {
                for (int i = 0; i < RawDataAll.Length; i++)
                {
                    RawDataAll[i].ErrorCount = 0;
                }
                Array.Clear(RawDataAll[startAddress].DataRead, 0, RawDataAll[startAddress].Size);
            }
            KickOffDataBankRead(startAddress, 0);
        }

        private void KickOffDataBankRead(DataBankID dataBank, byte startPos)
        {
            // Restarting the watchdog makes its 300 ms count from this request.
            dtBankReadErrorDetection.Stop();
            RawData[(int)dataBank].ReadingInProgress = true;
            SendCommand(new byte[] { 0x22, 34, (byte)dataBank, startPos });
            dtBankReadErrorDetection.Start();
        }

        private void KickOffDataBankRead(byte startAddress, byte startPos)
        {
            if (RawDataAll == null)
            {
                // The 255 banks cover addresses 0 to 254, each a full 1024-byte DataBank built
                // with the raw-address constructor.
                RawDataAll = new DataBank[255];
                for (int i = 0; i < RawDataAll.Length; i++)
                {
                    RawDataAll[i] = new DataBank((byte)i);
                }
            }
            dtBankReadErrorDetection.Stop();
            RawDataAll[startAddress].ReadingInProgress = true;
            SendCommand(new byte[] { 0x22, 58, startAddress, startPos });
            dtBankReadErrorDetection.Start();
        }

        public void SendMessageOverHID(ComMessage comMsg)
        {
            // Appending raises CollectionChanged, which sends at once when possible; callers never
            // send directly.
            HIDSendBuffer.Insert(HIDSendBuffer.Count, comMsg);
        }

        public void SavePresetNamesToDevice()
        {
            TriggerDataDelete(DataBankID.FlashBankPresetNamesStart);
            // Builds a full bank image in the layout RawDataToPresetNames reads: 60 bytes per
            // preset, starting at offset 40.
            byte[] dmy = new byte[1024];
            foreach (PresetElement elm in lsPresets)
            {
                // A name that would run past the buffer stops at the exception, and only that
                // preset is affected.
                try
                {
                    for (int i = 0; i < elm.EncodedName.Length; i++)
                    {
                        dmy[elm.ID * 60 + i + 40] = elm.EncodedName[i];
                    }
                }
                catch
                {
                }
            }
            WriteRawDataToDevice(DataBankID.FlashBankPresetNamesStart, dmy);
        }

        private void dtBankReadErrorDetection_Tick(object sender, EventArgs e)
        {
            // Fires only after 300 ms without bank traffic. It stops itself and is restarted only
            // by a new request.
            dtBankReadErrorDetection.Stop();
            if (RawData != null)
            {
                foreach (DataBank tmpBank in RawData)
                {
                    if (tmpBank.ReadingInProgress)
                    {
                        for (int i = 0; i < tmpBank.Size; i++)
                        {
                            // The first unread byte decides what is retried. For example, byte 500
                            // sits in chunk 500 / 24 = 20, and because each chunk reply requests
                            // the next, the read resumes from chunk 20 to the end.
                            if (!tmpBank.DataRead[i])
                            {
                                // ErrorCount counts retries for the whole bank, not per chunk, so
                                // the fourth stall reports failure.
                                if (tmpBank.ErrorCount < 3)
                                {
                                    KickOffDataBankRead(tmpBank.ID, (byte)(i / 24));
                                    tmpBank.ErrorCount++;
                                    // Only one retry is issued per tick; the return leaves other
                                    // pending banks for a later tick.
                                    return;
                                }
                                else
                                {
                                    if (BankRead != null)
                                    {
                                        // Reports the partly filled Data with error = true.
                                        BankRead(tmpBank.ID, tmpBank.Data, true);
                                    }
                                    break;
                                }
                            }
                        }
                        // Also reached when every byte turns out to be read; the flag is then
                        // cleared without raising BankRead, which ExtractAndParseRawData raises on
                        // completion.
                        RawData[(int)tmpBank.ID].ReadingInProgress = false;
                    }
                }
            }
            // Applies the same retry logic to address reads and reports them through
            // SpecialBankRead.
            if (RawDataAll != null)
            {
                foreach (DataBank tmpBank in RawDataAll)
                {
                    if (tmpBank.ReadingInProgress)
                    {
                        for (int i = 0; i < tmpBank.Size; i++)
                        {
                            if (!tmpBank.DataRead[i])
                            {
                                if (tmpBank.ErrorCount < 3)
                                {
                                    KickOffDataBankRead(tmpBank.IDRaw, (byte)(i / 24));
                                    tmpBank.ErrorCount++;
                                    return;
                                }
                                else
                                {
                                    if (SpecialBankRead != null)
                                    {
                                        SpecialBankRead(tmpBank.IDRaw, tmpBank.Data, true);
                                    }
                                    break;
                                }
                            }
                        }
                        RawDataAll[tmpBank.IDRaw].ReadingInProgress = false;
                    }
                }
            }
        }

        private void ExtractAndParseRawData(byte[] data, bool isSpecial = false)
        {
            dtBankReadErrorDetection.Stop();
            dtBankReadErrorDetection.Start();
            // Exceptions from a malformed chunk, such as a bank index out of range, are swallowed
            // and the chunk is ignored.
            try
            {
                // Byte 3 is the bank and byte 4 the chunk index. The 24 payload bytes start at
                // byte 7 and land at offset chunk × 24; chunk 42 stores only 16 bytes, 1008 to
                // 1023.
                int ID = data[3];
                int StartPos = data[4];
                for (int i = 0; i < 24; i++)
                {
                    if (i + StartPos * 24 >= 1024)
                    {
                        break;
                    }
                    if (!isSpecial)
                    {
                        RawData[ID].Data[i + StartPos * 24] = data[i + 7];
                        RawData[ID].DataRead[i + StartPos * 24] = true;
                    }
                    else
                    {
                        RawDataAll[ID].Data[i + StartPos * 24] = data[i + 7];
                        RawDataAll[ID].DataRead[i + StartPos * 24] = true;
                    }
                }
                if (!isSpecial)
                {
                    // Completion is checked only when chunk 42 arrives (1024 / 24 = 42). A gap
                    // left earlier returns here and is filled by the watchdog's retry, whose reply
                    // chain reaches chunk 42 again.
                    if (StartPos == RawData[ID].Size / 24)
                    {
                        foreach (bool x in RawData[ID].DataRead)
                        {
                            if (!x)
                            {
                                return;
                            }
                        }
                        RawData[ID].ReadingInProgress = false;
                        if (BankRead != null)
                        {
                            BankRead((DataBankID)ID, RawData[ID].Data, false);
                        }

                        // The preset-name bank is parsed into lsPresets.
                        if (ID == (int)DataBankID.FlashBankPresetNamesStart)
                        {
                            RawDataToPresetNames(RawData[ID].Data);
                        }
                    }
                }
                else
                {
                    if (StartPos == RawDataAll[ID].Size / 24)
                    {
                        foreach (bool x in RawDataAll[ID].DataRead)
                        {
                            if (!x)
                            {
                                return;
                            }
                        }
                        RawDataAll[ID].ReadingInProgress = false;
                        if (SpecialBankRead != null)
                        {
                            SpecialBankRead((byte)ID, RawDataAll[ID].Data, false);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Preset k's 60-byte encoded name sits at offset 40 + 60k; for example, preset 2 uses
        /// bytes 160 to 219. The try covers the whole loop, so an exception leaves later presets
        /// with their previous names.
        /// </summary>
        private void RawDataToPresetNames(byte[] rawData)
        {
            try
            {
                for (int PreCount = 0; PreCount < DeviceConsts.D400Consts.PresetCount; PreCount++)
                {
                    for (int ByteCount = 0; ByteCount < 60; ByteCount++)
                    {
                        lsPresets[PreCount].EncodedName[ByteCount] = rawData[ByteCount + PreCount * 60 + 40];
                    }
                    lsPresets[PreCount].EncodedNameChanged();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes the bank first; the byte overload writes without a delete.
        /// </summary>
        public void WriteRawDataToDevice(DataBankID dataBank, byte[] rawData)
        {
            TriggerDataDelete(dataBank);
            WriteRawData((byte)dataBank, rawData);
        }

        public void WriteRawDataToDevice(byte dataBank, byte[] rawData)
        {
            WriteRawData(dataBank, rawData);
        }

        /// <summary>
        /// Sends 43 packets, one per chunk from 0 to 42. Each is [42, bank, chunk, 24 data bytes],
        /// padded to 30 bytes and wrapped by SendData; for example, chunk 5 carries
        /// rawData[120..143].
        /// </summary>
        private void WriteRawData(byte dataBank, byte[] rawData)
        {
            for (int i = 0; i < 42 + 1; i++)
            {
                byte[] dmy = new byte[24 + 1 + 5];
                dmy[0] = 42; //Save this
                dmy[1] = dataBank;
                dmy[2] = (byte)i;
                for (int j = 0; j < 24; j++)
                {
                    try
                    {
                        // Chunk 42 stops after 16 bytes, so the write ends at byte 1023.
                        if (i == 42 && j == 16)
                        {
                            break;
                        }
                        dmy[j + 3] = rawData[i * 24 + j];
                    }
                    catch
                    {
                        // A short rawData ends the copy at the first missing index. The rest of
                        // that packet stays zero, and all 43 packets are still sent.
                        break;
                    }
                }
                SendData(dmy);
            }
        }

        #endregion DataReadSave
    }

    /// <summary>
    /// Represents one 1024-byte bank read in chunks: Data holds the bytes, DataRead marks which
    /// have arrived, and ErrorCount counts retries.
    /// </summary>
    public class DataBank
    {
        public byte[] Data;
        public bool[] DataRead;
        public DataBankID ID;
        public byte IDRaw;
        public bool ReadingInProgress;
        public int ErrorCount;
        /// <summary>
        /// Field initializers run before the constructor body, so both arrays get this size; the
        /// chunk arithmetic in D400 also uses 1024.
        /// </summary>
        public int Size = 1024;

        /// <summary>
        /// Named banks set ID and leave IDRaw at 0; raw-address banks do the opposite.
        /// </summary>
        public DataBank(DataBankID ID)
        {
            Data = new byte[Size];
            DataRead = new bool[Size];
            this.ID = ID;
        }

        public DataBank(byte IDRaw)
        {
            Data = new byte[Size];
            DataRead = new bool[Size];
            this.IDRaw = IDRaw;
        }
    }
}
