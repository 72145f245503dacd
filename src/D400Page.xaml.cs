/*
 * Code-behind for a WPF page that mirrors a D400 controller and its extensions on screen. It
 * subscribes to the device's connection, MIDI, HID and preset events and turns them into button
 * splashes, knob rotations, enabled states and popup changes. Clicks go the other way: they toggle
 * LED states held in switchState and send NoteOn messages or extension toggles to the device, but
 * only in test mode; otherwise they show a hint or a splash. Configuration dialogs are shown one
 * at a time in FramePopup through ShowPopup and ClosePopup, which track currentDialog. Close must
 * be called when the page is discarded, to detach the handlers the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Windows.Automation;
using Microsoft.Win32;
using DradeTia;
using DradeTia.Properties;
using DradeTia.Views;


namespace DradeTia
{
	/// <summary>
	/// Interaktionslogik für D400Page.xaml
	/// </summary>
	public partial class D400Page : Page
    {
        /// <summary>
        /// Index of the extension picked by double-clicking its ellipse. It is used both as the
        /// position in CurrentDevice.Extensions and as the channel of every NoteOn this page sends;
        /// 0 selects the first extension.
        /// </summary>
        private int CurrentActiveExtensionNo = 0;

        /// <summary>
        /// Full-strength grey for the TxBEx labels of extensions the device reports as present; the
        /// next colour is the same grey at alpha 85, for labels of extensions beyond the reported
        /// count.
        /// </summary>
        private System.Windows.Media.Color ColTextGrey = Color.FromArgb(255, 112, 112, 112);
        private System.Windows.Media.Color ColTextGreyBarelyVis = Color.FromArgb(85, 112, 112, 112);
        /// <summary>
        /// On/off state of each LED, indexed by the LED ID that LedIDToFrameworkElement maps to a
        /// control (IDs go up to 191). ToggleSwitchLight flips an entry, and the flipped value is
        /// sent as the NoteOn velocity (1 or 0), so the array must match what the device shows.
        /// </summary>
        private bool[] switchState = new bool[256];

        /// <summary>
        /// Shared easing for the splash storyboards: ease-out for the keyframe toward full colour,
        /// ease-in for the keyframe toward the transparent colour.
        /// </summary>
        private QuinticEase easeOut = new QuinticEase() { EasingMode = EasingMode.EaseOut };
        private QuinticEase easeIn = new QuinticEase() { EasingMode = EasingMode.EaseIn };
        /// <summary>
        /// The 1 and 2 colours target gradient stops 1 and 2 of a splashed element. Blue is used
        /// for double splashes and orange for single ones.
        /// </summary>
        private System.Windows.Media.Color ColBtnBlue1 = Color.FromArgb(255, 0, 121, 255);
        private System.Windows.Media.Color ColBtnBlue2 = Color.FromArgb(255, 0, 167, 255);
        private System.Windows.Media.Color ColBtnOrange1 = Color.FromArgb(255, 255, 105, 0);
        private System.Windows.Media.Color ColBtnOrange2 = Color.FromArgb(255, 255, 165, 103);
        /// <summary>
        /// The O variants keep the RGB of their partners above with alpha 0, so the second keyframe
        /// of a splash fades a stop to invisible rather than to another colour.
        /// </summary>
        private System.Windows.Media.Color ColBtnBlue1O = Color.FromArgb(0, 0, 121, 255);
        private System.Windows.Media.Color ColBtnBlue2O = Color.FromArgb(0, 0, 167, 255);
        private System.Windows.Media.Color ColBtnOrange1O = Color.FromArgb(0, 255, 105, 0);
        private System.Windows.Media.Color ColBtnOrange2O = Color.FromArgb(0, 255, 165, 103);


        /// <summary>
        /// Cast from the Device given to the constructor; nearly every handler dereferences it
        /// without a null check.
        /// </summary>
        public D400 CurrentDevice { get; set; }

        /// <summary>
        /// At most one raw MIDI window at a time; RawMidiDlg_Closed sets it back to null so the
        /// next request builds a new one.
        /// </summary>
        private RawMidi RawMidiDlg;
        /// <summary>
        /// The dialog currently hosted in FramePopup, or null when no popup is open. ShowPopup sets
        /// it, and ClosePopup clears it only if the dialog agrees to close.
        /// </summary>
        private DialogPage currentDialog = null;

        /// <summary>
        /// curDev must be a D400. Otherwise the cast yields null, and SetActiveExtensions below
        /// throws a NullReferenceException on CurrentDevice.
        /// </summary>
        public D400Page(Device curDev)
        {
            InitializeComponent();
            // Config buttons start disabled; they are enabled only once the device reports a
            // non-null active preset through CurrentDevice_ActivePresetChanged.
            EnableConfigKnobs(false);
            BtnTeseting.Visibility = System.Windows.Visibility.Collapsed;
            // Several elements are assigned twice in this block and only the last value counts:
            // GridConnecting ends Visible and LblErrorOtherProgram ends Collapsed, until the
            // connection handler changes them.
            GridConnecting.Visibility = Visibility.Hidden;
            LblErrorOtherProgram.Visibility = Visibility.Hidden;
            GridPopup.Visibility = Visibility.Hidden;
            GridConnecting.Visibility = Visibility.Visible;
            LblErrorOtherProgram.Visibility = Visibility.Collapsed;
            GridHintEnableTestMode.Visibility = Visibility.Collapsed;
            RectFaderOverlay.Visibility = Visibility.Collapsed;
            GridMoreMenu.Visibility = Visibility.Collapsed;
            BtnDeveloper.Visibility = Visibility.Collapsed;
            // The preset combo box stays disabled until the first active-preset event. While it is
            // disabled, CoBPresets_SelectionChanged ignores selection changes.
            CoBPresets.IsEnabled = false;

            // The Zeugs brushes are loaded from page resources before anything that clones them,
            // such as ResetButtonColors, ChangeButtonColor and DisEnableEQShiftKnob, can run.
            Zeugs.BrushFaderKnobBrush = (LinearGradientBrush)FindResource("FaderKnobBrush");
            Zeugs.BrushFaderKnobHilighted = (LinearGradientBrush)FindResource("FaderKnobHilighted");
            Zeugs.BrushKnobNormal = (RadialGradientBrush)FindResource("ButtonNormal");
            Zeugs.BrushKnobLight = (RadialGradientBrush)FindResource("ButtonLight");

            Width = double.NaN; Height = double.NaN; //jetzt nach dem Laden kann man resizen.

            // Only entries 0 to 126 are set here. The array is new, so every entry, including
            // those up to 191 that the LED map uses, already starts false.
            for (int i = 0; i < 127; i++)
            {
                switchState[i] = false;
            }

            CurrentDevice = curDev as D400;

            // Selects extension 0 as active before any event handler can run, so
            // CurrentDevice.ActiveExtension is set when MIDI or click handlers read it.
            SetActiveExtensions(0);

            DataContext = CurrentDevice;
            CoBPresets.ItemsSource = CurrentDevice.lsPresets;

            // All six handlers are attached before Activate, so any event raised from Activate
            // already reaches this page. Close detaches the same six.
            CurrentDevice.ConnectionStateChanged += currentDevice_ConnectionStateChanged;
            CurrentDevice.MidiMessageReceived += currentDevice_MidiMessageReceived;
            CurrentDevice.DefaultPresetChanged += currentDevice_DefaultPresetChanged;
            CurrentDevice.ActivePresetChanged += CurrentDevice_ActivePresetChanged;
            CurrentDevice.ConnectedInUpdateMode += CurrentDevice_ConnectedInUpdateMode;
            CurrentDevice.HIDMessageReceived += CurrentDevice_HIDMessageReceived;
            CurrentDevice.Activate();
            // BtnTeseting and BtnDeveloper are shown only in admin mode; they were collapsed
            // above.
            if (MainWindow.AdminMode == true)
            {
                BtnTeseting.Visibility = System.Windows.Visibility.Visible;
                BtnDeveloper.Visibility = System.Windows.Visibility.Visible;
            }

            // The firstTime flag bypasses the early-return guard in TestModeActivate. With
            // actively false, this puts the page and device into non-test state without sending
            // any command.
            TestModeActivate(false,false,true); // erstmal aus

            // If the device was already connected before this page subscribed, no
            // ConnectionStateChanged event will come, so both handlers are run by hand to bring
            // the UI up to date.
            if (CurrentDevice.connectionState == ConnectionState.Connected)
            {
                currentDevice_ConnectionStateChanged(ConnectionState.Connected);
                CurrentDevice_ActivePresetChanged(CurrentDevice.CurrentPreset);
            }
        }

        /// <summary>
        /// Reads Data[1] through Data[4]. A message is handled only when Data[1] is 0x2A and
        /// Data[2] is 0x0A; Data[3] picks the target and Data[4] carries its value. For 0xA1 and
        /// 0xA3, a value of 0 enables the controls and any other value disables them. For 0xA2 the
        /// value is the extension count.
        /// </summary>
        private void CurrentDevice_HIDMessageReceived(ComMessage Message)
        {
            if (Message.Data[1] == 0x2A)
            {
                if (Message.Data[2] == 0x0A)
                {
                    if (Message.Data[3] == 0xa1)
                    {
                        DisEnable1to8Knobs(Message.Data[4] == 0);
                    }
                    else if (Message.Data[3] == 0xa2)
                    {
                        ShowHowManyMidiExtensions(Message.Data[4]);
                    }
                    else if (Message.Data[3] == 0xa3)
                    {
                        DisEnableEQShiftKnob(Message.Data[4] == 0);
                    }
                }
            }

        }

        /// <summary>
        /// Fades the labels of extensions above cnt and shows the rest at full grey. With cnt = 3,
        /// TxBEx2 and TxBEx3 get the full grey and TxBEx4 to TxBEx8 the faint one. TxBEx1 is never
        /// changed.
        /// </summary>
        private void ShowHowManyMidiExtensions(int cnt)
        {
            SolidColorBrush texti = new SolidColorBrush(ColTextGrey);
            SolidColorBrush textiBar = new SolidColorBrush(ColTextGreyBarelyVis);

            TxBEx2.Foreground = cnt < 2 ? textiBar : texti;
            TxBEx3.Foreground = cnt < 3 ? textiBar : texti;
            TxBEx4.Foreground = cnt < 4 ? textiBar : texti;
            TxBEx5.Foreground = cnt < 5 ? textiBar : texti;
            TxBEx6.Foreground = cnt < 6 ? textiBar : texti;
            TxBEx7.Foreground = cnt < 7 ? textiBar : texti;
            TxBEx8.Foreground = cnt < 8 ? textiBar : texti;

        }

        /// <summary>
        /// Besides enabling or disabling Btn1 to Btn8, this resets their colours, clears every
        /// switchState entry and clears the knob state arrays of all extensions, through
        /// ResetButtonColors(true).
        /// </summary>
        public void DisEnable1to8Knobs(bool enable)
        {
            Btn1.IsEnabled = enable;
            Btn2.IsEnabled = enable;
            Btn3.IsEnabled = enable;
            Btn4.IsEnabled = enable;
            Btn5.IsEnabled = enable;
            Btn6.IsEnabled = enable;
            Btn7.IsEnabled = enable;
            Btn8.IsEnabled = enable;
            ResetButtonColors(true);
        }

        /// <summary>
        /// LED ID 121 is BtnShift. Its state and brush are reset together, so a Shift that was
        /// toggled on is not left lit when the button is disabled.
        /// </summary>
        public void DisEnableEQShiftKnob(bool enable)
        {
            BtnShift.IsEnabled = enable;
            switchState[121] = false;
            BtnShift.Background = Zeugs.BrushKnobNormal.Clone();
        }

        /// <summary>
        /// Opens the firmware update dialog in update mode, unless a firmware update dialog is
        /// already the current popup. This keeps repeated events from replacing a running update
        /// dialog.
        /// </summary>
        private void CurrentDevice_ConnectedInUpdateMode()
        {
            if (currentDialog == null || !(currentDialog is FirmwareUpdateDialog))
            {
                FirmwareUpdateDialog dlg = new FirmwareUpdateDialog(CurrentDevice, true);
                ShowPopup(dlg);
            }
        }

        /// <summary>
        /// Detaches every handler the constructor attached. The device holds references to these
        /// handlers, so without this call it keeps the page alive and keeps driving its controls.
        /// </summary>
        public void Close()
        {
            CurrentDevice.ConnectionStateChanged -= currentDevice_ConnectionStateChanged;
            CurrentDevice.MidiMessageReceived -= currentDevice_MidiMessageReceived;
            CurrentDevice.DefaultPresetChanged -= currentDevice_DefaultPresetChanged;
            CurrentDevice.ActivePresetChanged -= CurrentDevice_ActivePresetChanged;
            CurrentDevice.ConnectedInUpdateMode -= CurrentDevice_ConnectedInUpdateMode;
            CurrentDevice.HIDMessageReceived -= CurrentDevice_HIDMessageReceived;
        }

        /// <summary>
        /// Only an open OptionsDialog is closed when the default preset changes; other dialogs stay
        /// open. The close is forced, so the dialog cannot refuse it.
        /// </summary>
        private void currentDevice_DefaultPresetChanged(PresetElement NewPreset)
        {
            if (currentDialog is OptionsDialog)
                ClosePopup(true);
        }

        /// <summary>
        /// Any open popup is force-closed, because dialogs act on the previous preset. A null
        /// preset leaves the config buttons disabled. The combo box is enabled only after
        /// SelectedItem is set; on the first event this keeps CoBPresets_SelectionChanged from
        /// sending the preset back to the device.
        /// </summary>
        private void CurrentDevice_ActivePresetChanged(PresetElement NewPreset)
        {
            ClosePopup(true);
            EnableConfigKnobs(NewPreset != null);
            CoBPresets.SelectedItem = NewPreset;
            CoBPresets.IsEnabled = true;
        }

        /// <summary>
        /// The seven buttons that open configuration dialogs; all of them need an active preset.
        /// </summary>
        private void EnableConfigKnobs(bool enable)
        {
            BtnKnobs.IsEnabled = enable;
            BtnEncoders.IsEnabled = enable;
            BtnOptions.IsEnabled = enable;
            BtnJogShuttle.IsEnabled = enable;
            BtnPedal.IsEnabled = enable;
            BtnOptionsPreset.IsEnabled = enable;
            BtnEQ.IsEnabled = enable;
        }

        private void currentDevice_ConnectionStateChanged(ConnectionState e)
        {
            switch (e)
            {
                // On connect, the page clears LED colours and leaves test mode passively, then
                // queries the 1-to-8 mode, extension count and EQ shift mode. The answers are
                // handled by CurrentDevice_HIDMessageReceived through sub-codes 0xA1, 0xA2 and
                // 0xA3.
                case ConnectionState.Connected:
                    GridConnecting.Visibility = Visibility.Hidden;
                    ResetButtonColors();
                    // actively is false, so no test-mode command is sent. If test mode is already
                    // off, the guard in TestModeActivate returns at once.
                    TestModeActivate(false, false);
                    CurrentDevice.GetOptsPd1to8Mode();
                    CurrentDevice.GetExtensionCount();
                    CurrentDevice.GetEQShiftMode();
                    break;
                case ConnectionState.Connecting:
                    GridConnecting.Visibility = Visibility.Visible;
                    break;
                case ConnectionState.Disconnected:
                    ShowDisconnectedUI();
                    break;
                case ConnectionState.ConnectionLost:
                    ShowDisconnectedUI();
                    break;
                // Occupied only shows the label; no branch in this handler hides it again.
                case ConnectionState.Occupied:
                    LblErrorOtherProgram.Visibility = Visibility.Visible;
                    break;
                case ConnectionState.Error:
                    ShowDisconnectedUI();
                    break;
                // WaitingForDevice and PotentiallyConnected leave the UI as it is.
                case ConnectionState.WaitingForDevice:
                    break;
                case ConnectionState.PotentiallyConnected:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shared by the Disconnected, ConnectionLost and Error states. It force-closes any popup,
        /// disables config buttons, clears the preset selection and shows the connecting overlay.
        /// Once the combo box has been enabled, the null selection reaches
        /// CoBPresets_SelectionChanged, where reading the ID of a null preset throws and the empty
        /// catch swallows it, so no preset command is sent.
        /// </summary>
        private void ShowDisconnectedUI()
        {
            ClosePopup(true);
            EnableConfigKnobs(false);
            CoBPresets.SelectedItem = null;
            GridConnecting.Visibility = Visibility.Visible;
        }

        //wenig abstrakter Teil

        private void ToggleSwitchLight(int switchHex, bool fromButton = false, bool splashOnly = false)
        {
            // Outside test mode nothing is sent or toggled. A click (fromButton) shows the
            // test-mode hint instead, and a device event splashes the matching button orange. The
            // check reads the check box, not CurrentDevice.TestModeEnabled.
            if (!ChkTestModeEnabled.IsChecked.Value)
            {
                if (fromButton)
                    ShowHintEnableTestMode();
                else
                {
                    var elem = LedIDToFrameworkElement(switchHex);
                    if (elem != null)
                    {
                        if (elem is Button)
                            SplashColorOnButton(false, elem.Name);
                    }
                }
                return;
            }

            // splashOnly callers exist only to get the splash outside test mode. In test mode they
            // stop here, so incoming messages from channel strip keys do not toggle any LED.
            if (splashOnly)
                return;

            // The new state is sent as velocity 1 for on or 0 for off, on the active extension's
            // channel. The button colour is then redrawn from the same switchState entry, so
            // display and message agree.
            switchState[switchHex] = !switchState[switchHex];
            SendMessage(MidiMessageType.NoteOn, switchHex, Convert.ToInt32(switchState[switchHex]), CurrentActiveExtensionNo);
            ChangeButtonColor(switchHex);
        }

        /// <summary>
        /// Maps an LED ID to its control. For example, 189 gives BtnMute1 and 121 gives BtnShift.
        /// IDs not listed return null, which callers treat as nothing to draw.
        /// </summary>
        private FrameworkElement LedIDToFrameworkElement(int switchHex)
        {
            switch (switchHex)
            {
                case 190: return BtnRec1;
                case 178: return BtnRec2;
                case 185: return BtnRec3;
                case 180: return BtnRec4;
                case 170: return BtnRec5;
                case 173: return BtnRec6;
                case 161: return BtnRec7;
                case 164: return BtnRec8;
                case 189: return BtnMute1;
                case 177: return BtnMute2;
                case 186: return BtnMute3;
                case 179: return BtnMute4;
                case 169: return BtnMute5;
                case 172: return BtnMute6;
                case 160: return BtnMute7;
                case 162: return BtnMute8;
                case 191: return BtnSelect1;
                case 176: return BtnSelect2;
                case 184: return BtnSelect3;
                case 181: return BtnSelect4;
                case 168: return BtnSelect5;
                case 171: return BtnSelect6;
                case 175: return BtnSelect7;
                case 163: return BtnSelect8;
                case 99: return BtnStop;
                case 101: return BtnRecord;
                case 100: return BtnPlay;
                case 111: return BtnMagic;
                case 123: return BtnAssignableBottom;
                case 124: return BtnAssignableTop;
                case 121: return BtnShift;
                case 122: return BtnLoop;
                case 97: return BtnSkipBack;
                case 98: return BtnSkipFwd;
                case 127: return BtnMetronome;
                case 126: return BtnBankLeft;
                case 125: return BtnBankRight;
                case 113: return Btn1;
                case 114: return Btn2;
                case 115: return Btn3;
                case 116: return Btn4;
                case 117: return Btn5;
                case 118: return Btn6;
                case 119: return Btn7;
                case 120: return Btn8;
            }
            return null;
        }

        private void ChangeButtonColor(int switchHex)
        {
            // One of the two clones below. The clone keeps each button's brush separate from the
            // shared resources.
            RadialGradientBrush brush;

            // Picks the lit or normal knob brush from switchState; only an element that is a
            // Button gets it, and IDs with no control are skipped.
            if (switchState[switchHex] == true)
            {
                brush = Zeugs.BrushKnobLight.Clone();
            }
            else
            {
                brush = Zeugs.BrushKnobNormal.Clone();
            }
            FrameworkElement element = LedIDToFrameworkElement(switchHex);
            if (element != null)
            {
                if (element is Button)
                    (element as Button).Background = brush;
            }
        }

        /// <summary>
        /// The extension knob arrays (eight channels each) and all 256 switchState entries are
        /// cleared in either mode. OneTo8Only limits only which Button backgrounds are reset: Btn1
        /// to Btn8 always, the transport and assignable buttons only when it is false.
        /// </summary>
        private void ResetButtonColors(bool OneTo8Only = false)
        {
            List<FrameworkElement> buttons = new List<FrameworkElement>();

            foreach (D400E Ext in CurrentDevice.Extensions)
            {
                for (int i = 0; i < 8; i++)
                {
                    Ext.KnobsLeftsIsOn[i] = false;
                    Ext.KnobsRightsIsOn[i] = false;
                    Ext.KnobsLowersIsOn[i] = false;
                }
                // Lets each extension redraw its mute, rec and select buttons from the arrays just
                // cleared.
                Ext.RefreshAllButtonStates();
            }

            for (int i = 0; i < switchState.Length; i++)
            {
                switchState[i] = false;
            }

            if (!OneTo8Only)
            {
                buttons.Add(BtnStop);
                buttons.Add(BtnRecord);
                buttons.Add(BtnPlay);
                buttons.Add(BtnMagic);
                buttons.Add(BtnAssignableBottom);
                buttons.Add(BtnAssignableTop);
                buttons.Add(BtnShift);
                buttons.Add(BtnLoop);
                buttons.Add(BtnSkipBack);
                buttons.Add(BtnSkipFwd);
                buttons.Add(BtnMetronome);
                buttons.Add(BtnBankLeft);
                buttons.Add(BtnBankRight);
            }

            buttons.Add(Btn1);
            buttons.Add(Btn2);
            buttons.Add(Btn3);
            buttons.Add(Btn4);
            buttons.Add(Btn5);
            buttons.Add(Btn6);
            buttons.Add(Btn7);
            buttons.Add(Btn8);

            foreach (FrameworkElement el in buttons)
            {
                (el as Button).Background = Zeugs.BrushKnobNormal.Clone();
            }
        }

        //Klickfunktionen:

        private void SwitchClicked(int switchHex, bool fromButton = false)
        {
            // Same flow as ToggleSwitchLight without splashOnly, except that outside test mode a
            // click (fromButton) returns silently instead of showing the hint.
            if (!ChkTestModeEnabled.IsChecked.Value)
            {
                if (!fromButton)
                {
                    var elem = LedIDToFrameworkElement(switchHex);
                    if (elem != null)
                    {
                        if (elem is Button)
                            SplashColorOnButton(false, elem.Name);
                    }
                }
                return;
            }

            switchState[switchHex] = !switchState[switchHex];
            SendMessage(MidiMessageType.NoteOn, switchHex, Convert.ToInt32(switchState[switchHex]), CurrentActiveExtensionNo);
            ChangeButtonColor(switchHex);
        }

        /// <summary>
        /// Mute, Rec and Select handlers follow one pattern. They check
        /// CurrentDevice.TestModeEnabled, then ask the active extension to toggle the left, right
        /// or lower knob state at channel index 0 to 7, passing the LED ID that
        /// LedIDToFrameworkElement maps to the same button. Outside test mode they show the hint.
        /// </summary>
        private void BtnMute1Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsLeftsIsOn(0, 189); return; } ShowHintEnableTestMode(); }
        private void BtnMute2Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsLeftsIsOn(1, 177); return; } ShowHintEnableTestMode(); }
        private void BtnMute3Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsLeftsIsOn(2, 186); return; } ShowHintEnableTestMode(); }
        private void BtnMute4Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsLeftsIsOn(3, 179); return; } ShowHintEnableTestMode(); }
        private void BtnMute5Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsLeftsIsOn(4, 169); return; } ShowHintEnableTestMode(); }
        private void BtnMute6Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsLeftsIsOn(5, 172); return; } ShowHintEnableTestMode(); }
        private void BtnMute7Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsLeftsIsOn(6, 160); return; } ShowHintEnableTestMode(); }
        private void BtnMute8Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsLeftsIsOn(7, 162); return; } ShowHintEnableTestMode(); }

        private void BtnRec1Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsRightsIsOn(0, 190); return; } ShowHintEnableTestMode(); }
        private void BtnRec2Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsRightsIsOn(1, 178); return; } ShowHintEnableTestMode(); }
        private void BtnRec3Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsRightsIsOn(2, 185); return; } ShowHintEnableTestMode(); }
        private void BtnRec4Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsRightsIsOn(3, 180); return; } ShowHintEnableTestMode(); }
        private void BtnRec5Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsRightsIsOn(4, 170); return; } ShowHintEnableTestMode(); }
        private void BtnRec6Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsRightsIsOn(5, 173); return; } ShowHintEnableTestMode(); }
        private void BtnRec7Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsRightsIsOn(6, 161); return; } ShowHintEnableTestMode(); }
        private void BtnRec8Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsRightsIsOn(7, 164); return; } ShowHintEnableTestMode(); }

        private void BtnSelect1Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsLowersIsOn(0, 191); return; } ShowHintEnableTestMode(); }
        private void BtnSelect2Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsLowersIsOn(1, 176); return; } ShowHintEnableTestMode(); }
        private void BtnSelect3Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsLowersIsOn(2, 184); return; } ShowHintEnableTestMode(); }
        private void BtnSelect4Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsLowersIsOn(3, 181); return; } ShowHintEnableTestMode(); }
        private void BtnSelect5Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsLowersIsOn(4, 168); return; } ShowHintEnableTestMode(); }
        private void BtnSelect6Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsLowersIsOn(5, 171); return; } ShowHintEnableTestMode(); }
        private void BtnSelect7Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsLowersIsOn(6, 175); return; } ShowHintEnableTestMode(); }
        private void BtnSelect8Click(object sender, RoutedEventArgs e) { if (CurrentDevice.TestModeEnabled) { CurrentDevice.ActiveExtension.ToggleKnobsLowersIsOn(7, 163); return; } ShowHintEnableTestMode(); }

        /// <summary>
        /// Transport, assignable and 1-to-8 buttons go through ToggleSwitchLight with fromButton
        /// true, so outside test mode they show the hint instead of splashing.
        /// </summary>
        private void BtnShift_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(121, true); }
        private void BtnAssignableTop_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(124, true); }
        private void BtnAssignableBottom_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(123, true); }
        private void BtnMagic_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(111, true); }
        private void BtnLoop_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(122, true); }
        private void BtnMetronome_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(127, true); }
        private void BtnSkipBack_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(97, true); }
        private void BtnSkipFwd_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(98, true); }
        private void BtnBankRight_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(125, true); }
        private void BtnBankLeft_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(126, true); }
        private void BtnRecord_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(101, true); }
        private void BtnPlay_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(100, true); }
        private void BtnStop_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(99, true); }
        private void Btn1_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(113, true); }
        private void Btn2_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(114, true); }
        private void Btn3_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(115, true); }
        private void Btn4_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(116, true); }
        private void Btn5_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(117, true); }
        private void Btn6_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(118, true); }
        private void Btn7_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(119, true); }
        private void Btn8_Click(object sender, RoutedEventArgs e) { ToggleSwitchLight(120, true); }

        /// <summary>
        /// Builds a storyboard on gradient stops 1 and 2 of the named element. With isDouble the
        /// text foreground gradient is used with blue colours; otherwise the border brush gradient
        /// is used with orange ones. A Shapes.Path always animates its Fill, whatever isDouble is.
        /// Each stop gets a keyframe to full colour at 0.25 s and one to the alpha-0 colour at 0.6
        /// s.
        /// </summary>
        private void SplashColorOnButton(bool isDouble, string buttonName)
        {
            try
            {
                Storyboard sb = new Storyboard();

                string triggerName = isDouble ? "(TextElement.Foreground).(GradientBrush.GradientStops)[" : "(Border.BorderBrush).(GradientBrush.GradientStops)[";
                if (FindName(buttonName) is System.Windows.Shapes.Path)
                    triggerName = "(Shape.Fill).(GradientBrush.GradientStops)[";

                ColorAnimationUsingKeyFrames steg1oben = new ColorAnimationUsingKeyFrames();
                steg1oben.KeyFrames.Add(new EasingColorKeyFrame(isDouble ? ColBtnBlue1 : ColBtnOrange1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(.25)), easeOut));
                Storyboard.SetTargetProperty(steg1oben, new PropertyPath(triggerName + "1].(GradientStop.Color)"));
                sb.Children.Add(steg1oben);

                ColorAnimationUsingKeyFrames steg2oben = new ColorAnimationUsingKeyFrames();
                steg2oben.KeyFrames.Add(new EasingColorKeyFrame(isDouble ? ColBtnBlue2 : ColBtnOrange2, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(.25)), easeOut));
                Storyboard.SetTargetProperty(steg2oben, new PropertyPath(triggerName + "2].(GradientStop.Color)"));
                sb.Children.Add(steg2oben);

                ColorAnimationUsingKeyFrames steg1unten = new ColorAnimationUsingKeyFrames();
                steg1unten.KeyFrames.Add(new EasingColorKeyFrame(isDouble ? ColBtnBlue1O : ColBtnOrange1O, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(.6)), easeIn));
                Storyboard.SetTargetProperty(steg1unten, new PropertyPath(triggerName + "1].(GradientStop.Color)"));
                sb.Children.Add(steg1unten);

                ColorAnimationUsingKeyFrames steg2unten = new ColorAnimationUsingKeyFrames();
                steg2unten.KeyFrames.Add(new EasingColorKeyFrame(isDouble ? ColBtnBlue2O : ColBtnOrange2O, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(.6)), easeIn));
                Storyboard.SetTargetProperty(steg2unten, new PropertyPath(triggerName + "2].(GradientStop.Color)"));
                sb.Children.Add(steg2unten);

                Storyboard.SetTargetName(steg1oben, buttonName);
                Storyboard.SetTargetName(steg2oben, buttonName);
                Storyboard.SetTargetName(steg1unten, buttonName);
                Storyboard.SetTargetName(steg2unten, buttonName);

                // Begin with the page as containing object resolves buttonName in the page's name
                // scope. If the name is unknown or the brush lacks those stops, an exception is
                // thrown and the empty catch drops it, so no splash appears.
                sb.Begin(this);
            }
            catch
            { }
        }

        private void currentDevice_MidiMessageReceived(MidiMessage msg)
        {
            //wenn nicht im UI-Thread dan per Dispatcher rein
            if (Dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                // Invoke runs the same method synchronously on the UI thread and waits for it. The
                // early return keeps the message from also being handled on the calling thread.
                Dispatcher.Invoke(() => { this.currentDevice_MidiMessageReceived(msg); });
                return;
            }
            switch (msg.Type)
            {
                case MidiMessageType.PitchBend:
                    break;
                case MidiMessageType.NoteOn:
                    {
                        // Outside test mode, NoteOns from cables other than the active extension's
                        // ID are ignored. In test mode every cable is handled.
                        if (!ChkTestModeEnabled.IsChecked.Value && msg.Cable != CurrentDevice.ActiveExtension.ID)
                            break;
                        // Only velocity 2 is acted on; NoteOns with any other Data2 fall through
                        // with no effect.
                        if (msg.Data2 == 2)
                        {
                            string returnVal = "";
                            switch (msg.Data1)
                            {
                                //Highlight testen:
                                case 30: returnVal = "BtnMute1"; break;
                                case 29: returnVal = "BtnMute2"; break;
                                case 28: returnVal = "BtnMute3"; break;
                                case 26: returnVal = "BtnMute4"; break;
                                case 39: returnVal = "BtnMute5"; break;
                                case 41: returnVal = "BtnMute6"; break;
                                case 37: returnVal = "BtnMute7"; break;
                                case 35: returnVal = "BtnMute8"; break;
                                case 25: returnVal = "BtnRec1"; break;
                                case 24: returnVal = "BtnRec2"; break;
                                case 27: returnVal = "BtnRec3"; break;
                                case 43: returnVal = "BtnRec4"; break;
                                case 40: returnVal = "BtnRec5"; break;
                                case 38: returnVal = "BtnRec6"; break;
                                case 36: returnVal = "BtnRec7"; break;
                                case 34: returnVal = "BtnRec8"; break;
                                case 31: returnVal = "BtnSelect1"; break;
                                case 33: returnVal = "BtnSelect2"; break;
                                case 32: returnVal = "BtnSelect3"; break;
                                case 42: returnVal = "BtnSelect4"; break;
                                case 44: returnVal = "BtnSelect5"; break;
                                case 45: returnVal = "BtnSelect6"; break;
                                case 46: returnVal = "BtnSelect7"; break;
                                case 47: returnVal = "BtnSelect8"; break;
                                case 124: returnVal = "EncoHighlightEQ1D"; break;
                                case 125: returnVal = "EncoHighlightEQ2D"; break;
                                case 126: returnVal = "EncoHighlightEQ3D"; break;
                                case 127: returnVal = "EncoHighlightEQ4D"; break;
                                case 120: returnVal = "EncoHighlightVolD"; break;
                                case 121: returnVal = "EncoHighlightPanD"; break;
                                case 122: returnVal = "EncoHighlightNorthD"; break;
                                case 123: returnVal = "EncoHighlightSouthD"; break;
                                case 116: SplashColorOnButton(false, "EncoHighlightEQ1"); break;
                                case 117: SplashColorOnButton(false, "EncoHighlightEQ2"); break;
                                case 118: SplashColorOnButton(false, "EncoHighlightEQ3"); break;
                                case 119: SplashColorOnButton(false, "EncoHighlightEQ4"); break;
                                case 112: SplashColorOnButton(false, "EncoHighlightVol"); break;
                                case 113: SplashColorOnButton(false, "EncoHighlightPan"); break;
                                case 56:
                                case 57:
                                case 58:
                                case 59:
                                case 114: SplashColorOnButton(false, "EncoHighlightNorth"); break;
                                case 60:
                                case 61:
                                case 62:
                                case 63:
                                case 115: SplashColorOnButton(false, "EncoHighlightSouth"); break;
                                case 84: returnVal = "BtnShift"; break;
                                case 101: returnVal = "BtnAssignableTop"; break;
                                case 96: returnVal = "BtnAssignableBottom"; break;
                                case 90: returnVal = "BtnMagic"; break;
                                case 92: returnVal = "BtnLoop"; break;
                                case 107: returnVal = "BtnMetronome"; break;
                                case 97: returnVal = "BtnSkipBack"; break;
                                case 102: returnVal = "BtnSkipFwd"; break;
                                case 91: returnVal = "BtnBankRight"; break;
                                case 106: returnVal = "BtnBankLeft"; break;
                                case 105: returnVal = "BtnRecord"; break;
                                case 100: returnVal = "BtnPlay"; break;
                                case 95: returnVal = "BtnStop"; break;
                                case 88: returnVal = "Btn1"; break;
                                case 93: returnVal = "Btn2"; break;
                                case 98: returnVal = "Btn3"; break;
                                case 103: returnVal = "Btn4"; break;
                                case 89: returnVal = "Btn5"; break;
                                case 94: returnVal = "Btn6"; break;
                                case 99: returnVal = "Btn7"; break;
                                case 104: returnVal = "Btn8"; break;
                                //Ende Highlight testen
                                case 6: ToggleSwitchLight(189, false, true); break;
                                case 5: ToggleSwitchLight(177, false, true); break;
                                case 4: ToggleSwitchLight(186, false, true); break;
                                case 2: ToggleSwitchLight(179, false, true); break;
                                case 15: ToggleSwitchLight(169, false, true); break;
                                case 17: ToggleSwitchLight(172, false, true); break;
                                case 13: ToggleSwitchLight(160, false, true); break;
                                case 11: ToggleSwitchLight(162, false, true); break;
                                case 1: ToggleSwitchLight(190, false, true); break;
                                case 0: ToggleSwitchLight(178, false, true); break;
                                case 3: ToggleSwitchLight(185, false, true); break;
                                case 19: ToggleSwitchLight(180, false, true); break;
                                case 16: ToggleSwitchLight(170, false, true); break;
                                case 14: ToggleSwitchLight(173, false, true); break;
                                case 12: ToggleSwitchLight(161, false, true); break;
                                case 10: ToggleSwitchLight(164, false, true); break;
                                case 7: ToggleSwitchLight(191, false, true); break;
                                case 9: ToggleSwitchLight(176, false, true); break;
                                case 8: ToggleSwitchLight(184, false, true); break;
                                case 18: ToggleSwitchLight(181, false, true); break;
                                case 20: ToggleSwitchLight(168, false, true); break;
                                case 21: ToggleSwitchLight(171, false, true); break;
                                case 22: ToggleSwitchLight(175, false, true); break;
                                case 23: ToggleSwitchLight(163, false, true); break;
                                // Data1 64 to 83 and 110 call ToggleSwitchLight without
                                // splashOnly. Outside test mode they splash the button; in test
                                // mode they flip its LED, send the NoteOn back and recolour it.
                                case 110: ToggleSwitchLight(121, false); break;
                                case 77: ToggleSwitchLight(124, false); break;
                                case 72: ToggleSwitchLight(123, false); break;
                                case 66: ToggleSwitchLight(111, false); break;
                                case 68: ToggleSwitchLight(122, false); break;
                                case 83: ToggleSwitchLight(127, false); break;
                                case 73: ToggleSwitchLight(97, false); break;
                                case 78: ToggleSwitchLight(98, false); break;
                                case 67: ToggleSwitchLight(125, false); break;
                                case 82: ToggleSwitchLight(126, false); break;
                                case 81: ToggleSwitchLight(101, false); break;
                                case 76: ToggleSwitchLight(100, false); break;
                                case 71: ToggleSwitchLight(99, false); break;
                                case 64: ToggleSwitchLight(113, false); break;
                                case 69: ToggleSwitchLight(114, false); break;
                                case 74: ToggleSwitchLight(115, false); break;
                                case 79: ToggleSwitchLight(116, false); break;
                                case 65: ToggleSwitchLight(117, false); break;
                                case 70: ToggleSwitchLight(118, false); break;
                                case 75: ToggleSwitchLight(119, false); break;
                                case 80: ToggleSwitchLight(120, false); break;
                                // These Data1 values are recognised but do nothing.
                                case 48: break;
                                case 49: break;
                                case 50: break;
                                case 51: break;
                                case 52: break;
                                case 53: break;
                                case 54: break;
                                case 55: break;
                                case 85: break;
                                case 86: break;
                                case 87: break;
                                case 108: break;
                                case 109: break;
                                case 111: break;
                            }
                            // An empty returnVal means the case already acted or matched nothing;
                            // only a filled name gets the blue splash.
                            if (returnVal != "")
                            {
                                SplashColorOnButton(true, returnVal);
                            }
                        }
                        break;
                    }
                case MidiMessageType.Controller:
                    // Controller 0x02 sets the shuttle angle absolutely. Values 64 and up turn it
                    // one way: 70 gives (70 − 64) × −10.5 = −63. Lower values turn it the other
                    // way: 5 gives 52.5.
                    if (msg.Data1 == 0x02)
                    {
                        if (msg.Data2 >= 64)
                            ShuttleAngle.Angle = (msg.Data2 - 64) * -10.5;
                        else ShuttleAngle.Angle = msg.Data2 * 10.5;
                    }
                    else if (msg.Data1 == 0x01)
                    {
                        // The jog wheel moves relatively, 35 degrees per message. Above 64 it
                        // turns back; 64 and below turn it forward.
                        if (msg.Data2 > 64)
                        {
                            JogAngle.Angle -= 35;
                        }
                        else
                        {
                            JogAngle.Angle += 35;
                        }
                    }//Volume:
                    else if (msg.Data1 == 0x03 || msg.Data1 == 0x04 || msg.Data1 == 0x08)
                    {
                        // Each encoder has a relative angle moved 70 degrees per message: below 64
                        // decreases it, 64 and above increases it. Several controller numbers
                        // drive the same encoder picture, for example 0x03, 0x04 and 0x08 for
                        // volume.
                        if (msg.Data2 < 64)
                        {
                            EVolumeAngle.Angle -= 70;
                        }
                        else
                        {
                            EVolumeAngle.Angle += 70;
                        }
                    }//Pan:
                    else if (msg.Data1 == 0x05 || msg.Data1 == 0x06)
                    {
                        if (msg.Data2 < 64)
                        {
                            EPanAngle.Angle -= 70;
                        }
                        else
                        {
                            EPanAngle.Angle += 70;
                        }
                    }//North:
                    else if (msg.Data1 == 0x10 || msg.Data1 == 0x11 || msg.Data1 == 0x12 || msg.Data1 == 0x13)
                    {
                        if (msg.Data2 < 64)
                        {
                            ENorthAngle.Angle -= 70;
                        }
                        else
                        {
                            ENorthAngle.Angle += 70;
                        }
                    }//South:
                    else if (msg.Data1 == 0x20 || msg.Data1 == 0x21 || msg.Data1 == 0x22 || msg.Data1 == 0x23)
                    {
                        if (msg.Data2 < 64)
                        {
                            ESouthAngle.Angle -= 70;
                        }
                        else
                        {
                            ESouthAngle.Angle += 70;
                        }
                    }//EQ 1:
                    else if (msg.Data1 == 0x30 || msg.Data1 == 0x31 || msg.Data1 == 0x38)
                    {
                        if (msg.Data2 < 64)
                        {
                            EEQ1Angle.Angle -= 70;
                        }
                        else
                        {
                            EEQ1Angle.Angle += 70;
                        }
                    }//EQ 2:
                    else if (msg.Data1 == 0x32 || msg.Data1 == 0x33 || msg.Data1 == 0x39)
                    {
                        if (msg.Data2 < 64)
                        {
                            EEQ2Angle.Angle -= 70;
                        }
                        else
                        {
                            EEQ2Angle.Angle += 70;
                        }
                    }//EQ 3:
                    else if (msg.Data1 == 0x34 || msg.Data1 == 0x35 || msg.Data1 == 0x3a)
                    {
                        if (msg.Data2 < 64)
                        {
                            EEQ3Angle.Angle -= 70;
                        }
                        else
                        {
                            EEQ3Angle.Angle += 70;
                        }
                    }//EQ 4:
                    else if (msg.Data1 == 0x36 || msg.Data1 == 0x37 || msg.Data1 == 0x3b)
                    {
                        if (msg.Data2 < 64)
                        {
                            EEQ4Angle.Angle -= 70;
                        }
                        else
                        {
                            EEQ4Angle.Angle += 70;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns false only when no device is set. Otherwise it forwards the message and returns
        /// true, whatever the device does with it.
        /// </summary>
        public bool SendMessage(MidiMessageType chanCmd, int val1, int val2, int channel)
        {
            if (CurrentDevice == null)
                return false;
            CurrentDevice.SendMessage(chanCmd, val1, val2, channel);
            return true;
        }

        /// <summary>
        /// Each dialog button builds a fresh dialog for the current device and hands it to
        /// ShowPopup. Closing that dialog discards it.
        /// </summary>
        private void BtnEQ_Click(object sender, RoutedEventArgs e)
        {
            EQDialog dlg = new EQDialog(CurrentDevice);
            ShowPopup(dlg);
        }

        private void BtnKnobs_Click(object sender, RoutedEventArgs e)
        {
            KnobDialog dlg = new KnobDialog(CurrentDevice);
            ShowPopup(dlg);
        }

        /// <summary>
        /// Order matters. The more menu is hidden and any current dialog is force-closed first,
        /// then RequestClose is hooked so the dialog can ask to close itself, and only then is it
        /// recorded and placed in FramePopup before the popup grid is shown.
        /// </summary>
        private void ShowPopup(DialogPage Dlg)
        {
            GridMoreMenu.Visibility = System.Windows.Visibility.Collapsed;
            ClosePopup(true);
            Dlg.RequestClose += Dialog_RequestClose;
            currentDialog = Dlg;
            FramePopup.Content = Dlg;
            ShowPopup();
        }

        private void BtnEncoders_Click(object sender, RoutedEventArgs e)
        {
            EncoderDialog dlg = new EncoderDialog(CurrentDevice);
            ShowPopup(dlg);
        }

        private void BtnOptions_Click(object sender, RoutedEventArgs e)
        {
            OptionsDialog dlg = new OptionsDialog(CurrentDevice);
            ShowPopup(dlg);
        }

        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Scales the device drawing (1084 × 588) evenly to fit the page minus 165 units of
            // height and 61 of width. For example, a 1145 × 753 page gives ratio 1. A 600-wide
            // page gives 539 / 1084 ≈ 0.497, and the smaller ratio wins, so the drawing is never
            // stretched.
            double pageHeight = ActualHeight - 100 - 65;
            double pageWidth = ActualWidth - 61;
            double deviceHeight = 588;
            double deviceWidth = 1084;
            double ratioHeight = pageHeight / deviceHeight;
            double ratioWidth = pageWidth / deviceWidth;
            double ratio = Math.Min(ratioHeight, ratioWidth);

            KaschdleZoomTransfrom.ScaleX = ratio;
            KaschdleZoomTransfrom.ScaleY = ratio;

            // The option buttons are shown only when the page is wider than 1010.
            GridOptionButtons.Visibility = (ActualWidth > 1010) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// A click on the popup backdrop asks for a non-forced close, which the dialog may refuse.
        /// </summary>
        private void GridPopup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ClosePopup(false);
        }

        /// <summary>
        /// A dialog's Close(forced) may refuse by returning false; then the method returns and the
        /// popup stays visible. With no current dialog, only the popup grid is collapsed.
        /// </summary>
        private void ClosePopup(bool forced)
        {
            if (currentDialog != null)
            {
                if (!currentDialog.Close(forced))
                    return;

                // After the preset options dialog closes, the 1-to-8 mode is requested again.
                // After the EQ dialog closes, the EQ shift mode is requested again.
                if (currentDialog is OptionsDialogPreset)
                    CurrentDevice.GetOptsPd1to8Mode();
                else if (currentDialog is EQDialog)
                    CurrentDevice.GetEQShiftMode();

                // Navigating to null empties the frame; FramePopup_Navigated then drops the back
                // entry this navigation leaves.
                FramePopup.Navigate(null);
                currentDialog = null;
            }
            GridPopup.Visibility = Visibility.Collapsed;
        }

        private void ShowPopup()
        {
            GridPopup.Visibility = Visibility.Visible;
        }

        private void BtnRawMidi_Click(object sender, RoutedEventArgs e)
        {
            ShowRawDialog();
        }

        /// <summary>
        /// Reuses the open raw MIDI window if there is one, otherwise creates it. RawMidiDlg_Closed
        /// clears the field when the window closes, so a later call builds a new window.
        /// </summary>
        private void ShowRawDialog()
        {
            if (RawMidiDlg == null)
            {
                RawMidiDlg = new RawMidi(CurrentDevice);
            }

            RawMidiDlg.Closed += RawMidiDlg_Closed;
            RawMidiDlg.Show();

        }

        private void RawMidiDlg_Closed(object sender, System.EventArgs e)
        {
            RawMidiDlg = null;
        }

        private void BtnPedal_Click(object sender, RoutedEventArgs e)
        {
            PedalDialog dlg = new PedalDialog(CurrentDevice);
            ShowPopup(dlg);
        }

        private void BtnJogShuttle_Click(object sender, RoutedEventArgs e)
        {
            JogShuttleDialog dlg = new JogShuttleDialog(CurrentDevice);
            ShowPopup(dlg);
        }

        private void BtnFaders_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Dialog_RequestClose()
        {
            ClosePopup(false);
        }

        /// <summary>
        /// Ignored while the combo box is disabled, so selections set before the first
        /// active-preset event are not sent. Otherwise the chosen preset becomes current and a
        /// command carrying its ID is sent. Any exception, including a null selection, is swallowed
        /// and nothing is sent.
        /// </summary>
        private void CoBPresets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender as FrameworkElement).IsEnabled)
                return;
            try
            {
                CurrentDevice.CurrentPreset = (sender as ComboBox).SelectedItem as PresetElement;
                CurrentDevice.SendCommand(new byte[] { 0x20, 0x03, (byte)CurrentDevice.CurrentPreset.ID });
            }
            catch
            { }
        }

        private void BtnOptionsPreset_Click(object sender, RoutedEventArgs e)
        {
            OptionsDialogPreset dlg = new OptionsDialogPreset(CurrentDevice);
            ShowPopup(dlg);
        }

        /// <summary>
        /// Returns early when the device is already in the requested state, unless firstTime is
        /// set. The device flag is set before any UI change, so when clearing the check box below
        /// raises Unchecked, the handler's call stops at that guard.
        /// </summary>
        private void TestModeActivate(bool activate, bool actively=true, bool firstTime = false)
        {
            if (CurrentDevice.TestModeEnabled == activate && !firstTime)
                return;
            CurrentDevice.TestModeEnabled = activate;

            SldFader1.IsEnabled = activate;
            SldFader2.IsEnabled = activate;
            SldFader3.IsEnabled = activate;
            SldFader4.IsEnabled = activate;
            SldFader5.IsEnabled = activate;
            SldFader6.IsEnabled = activate;
            SldFader7.IsEnabled = activate;
            SldFader8.IsEnabled = activate;
            // The overlay covers the faders while test mode is off; RectFaderOverlay_MouseDown
            // uses it to show the hint.
            RectFaderOverlay.Visibility = activate ? Visibility.Collapsed : Visibility.Visible;
            if (activate)
            {
                // actively means the user changed the mode. The page then zeroes the rings, sets
                // MIDI output, turns LEDs off and sends a test-mode command to the device. Passive
                // changes only set MidiAppOutputDisabled.
                if (actively)
                {
                    ResetAllRings();
                    CurrentDevice.MidiAppOutputDisabled = false;
                    CurrentDevice.AllLedsOffWithout1to8JeNachdem();
                    CurrentDevice.SendCommand(new byte[] { 0x2F, 0x01 });
                }
                else
                    CurrentDevice.MidiAppOutputDisabled = false;
            }
            else
            {
                if (actively)
                {
                    ResetAllRings();
                    CurrentDevice.MidiAppOutputDisabled = true;
                    // Leaving test mode actively also clears every switchState entry and button
                    // colour, so no toggled LED stays shown.
                    ResetButtonColors();
                    CurrentDevice.AllLedsOffWithout1to8JeNachdem();
                    CurrentDevice.SendCommand(new byte[] { 0x2F, 0x00 });
                }
                else
                {
                    CurrentDevice.MidiAppOutputDisabled = true;
                    // Passive leave also clears the check box so it matches the device flag.
                    ChkTestModeEnabled.IsChecked = false;
                }
            }

        }

        /// <summary>
        /// Sets CurrentValue to 0 on every ring in the transport's ring list.
        /// </summary>
        private void ResetAllRings()
        {
            foreach (var elem in CurrentDevice.Transport.lsRings)
            {
                elem.CurrentValue = 0;
            }
        }

        /// <summary>
        /// The check box drives test mode actively in both directions.
        /// </summary>
        private void ChkTestModeEnabled_Checked(object sender, RoutedEventArgs e)
        {
            TestModeActivate(true);
        }

        private void ChkTestModeEnabled_Unchecked(object sender, RoutedEventArgs e)
        {
            TestModeActivate(false);
        }

        /// <summary>
        /// Escape Handler auf Page-Ebene. Evtl auf Window-Ebene besser? Schliesst den popup
        /// </summary>
        private void Page_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the popup only if no control already handled the key. The close is
            // non-forced, so a dialog can refuse it; the test-mode hint is hidden either way.
            if (!e.Handled)
            {
                if (e.Key == Key.Escape)
                {
                    ClosePopup(false);
                    GridHintEnableTestMode.Visibility = System.Windows.Visibility.Collapsed;
                }
            }

            // Ctrl+Shift+J opens the admin dialog, whether or not the key was already handled.
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) && Keyboard.Modifiers.HasFlag(ModifierKeys.Control)) //Admin
            {
                if (e.Key == Key.J)
                {
                    AdminDialog admindlg = new AdminDialog(CurrentDevice);
                    ShowPopup(admindlg);
                }
            }
        }


        /// <summary>
        /// Opens the firmware dialog with false, the normal update, unlike the true passed when the
        /// device connects in update mode.
        /// </summary>
        private void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            GridMoreMenu.Visibility = System.Windows.Visibility.Collapsed;
            //Normal-Update
            FirmwareUpdateDialog dlg = new FirmwareUpdateDialog(CurrentDevice, false);
            ShowPopup(dlg);
        }

        private void FramePopup_Navigated(object sender, NavigationEventArgs e)
        {
            // Removes the most recent back entry after each navigation, so the frame's journal
            // does not keep closed dialogs alive.
            FramePopup.NavigationService.RemoveBackEntry();
        }

        /// <summary>
        /// no is 1-based: tooltip n reads Extensions[n − 1]. The serial and fader version are
        /// requested only while the serial is still "-" and the extension is connected, so
        /// reopening the tooltip after an answer sends nothing.
        /// </summary>
        private void GetDevSerial(int no)
        {
            if (CurrentDevice.Extensions[no - 1].DeviceSerial == "-" && CurrentDevice.Extensions[no - 1].IsConnected)
            {
                CurrentDevice.GetExtensionSerialNumbers((byte)no);
                CurrentDevice.GetPICVersionFaderPic((byte)no);
            }
        }

        private void ElipExtension1_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            GetDevSerial(1);
        }

        private void ElipExtension2_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            GetDevSerial(2);
        }

        private void ElipExtension3_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            GetDevSerial(3);
        }

        private void ElipExtension4_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            GetDevSerial(4);
        }

        private void ElipExtension5_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            GetDevSerial(5);
        }

        private void ElipExtension6_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            GetDevSerial(6);
        }

        private void ElipExtension7_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            GetDevSerial(7);
        }

        private void ElipExtension8_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            GetDevSerial(8);
        }

        /// <summary>
        /// no is 0-based. PathPfeilEx(no + 1) is shown and the others are hidden, so no = 0 shows
        /// none of PathPfeilEx2 to PathPfeilEx8. The index also becomes CurrentActiveExtensionNo
        /// and selects CurrentDevice.Extensions[no], which must exist.
        /// </summary>
        private void SetActiveExtensions(int no)
        {
            PathPfeilEx2.Visibility = no == 1 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            PathPfeilEx3.Visibility = no == 2 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            PathPfeilEx4.Visibility = no == 3 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            PathPfeilEx5.Visibility = no == 4 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            PathPfeilEx6.Visibility = no == 5 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            PathPfeilEx7.Visibility = no == 6 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            PathPfeilEx8.Visibility = no == 7 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            CurrentActiveExtensionNo = no;
            CurrentDevice.ActiveExtension = CurrentDevice.Extensions[no];
        }

        /// <summary>
        /// Only a double click (ClickCount 2) changes the active extension; ellipse n selects index
        /// n − 1.
        /// </summary>
        private void ElipExtension1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                SetActiveExtensions(0);
        }

        private void ElipExtension2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                SetActiveExtensions(1);
        }

        private void ElipExtension3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                SetActiveExtensions(2);
        }

        private void ElipExtension4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                SetActiveExtensions(3);
        }

        private void ElipExtension5_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                SetActiveExtensions(4);
        }

        private void ElipExtension6_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                SetActiveExtensions(5);
        }

        private void ElipExtension7_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                SetActiveExtensions(6);
        }

        private void ElipExtension8_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                SetActiveExtensions(7);
        }

        private void ElipExtensionT_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // Asks for the USB version only while it is still "-" and the transport is connected.
            if (CurrentDevice.Transport.DeviceVersion == "-" && CurrentDevice.Transport.IsConnected)
                CurrentDevice.GetPICVersionUSBPic();
        }

        /// <summary>
        /// Turns test mode on actively before opening the testing dialog; the check box is not
        /// changed here.
        /// </summary>
        private void BtnTeseting_Click(object sender, RoutedEventArgs e)
        {
            TestModeActivate(true);
            TestingDialog Dlg = new TestingDialog(CurrentDevice);
            ShowPopup(Dlg);
        }

        private void ShowHintEnableTestMode()
        {
            // The hint appears only while the saved setting allows it.
            if (Properties.Settings.Default.HintEnableTestMode)
            {
                GridHintEnableTestMode.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void BtnOkHintDialogTestMode_Click(object sender, RoutedEventArgs e)
        {
            GridHintEnableTestMode.Visibility = System.Windows.Visibility.Collapsed;
            // The setting is written and saved only when it would change. With the setting true
            // and the box checked, the two are equal, so the setting becomes false. With the box
            // unchecked they differ and nothing is written.
            if (ChkDontShowAgainEnableTestModeHint.IsChecked.Value == Properties.Settings.Default.HintEnableTestMode)
            {
                Properties.Settings.Default.HintEnableTestMode = !ChkDontShowAgainEnableTestModeHint.IsChecked.Value;
                Properties.Settings.Default.Save();
            }
        }

        private void GridPopupHintEnableTestMode_MouseDown(object sender, MouseButtonEventArgs e)
        {
            GridHintEnableTestMode.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void RectFaderOverlay_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The overlay is hit only while test mode is off, but the flag is checked again before
            // showing the hint.
            if (!CurrentDevice.TestModeEnabled)
                ShowHintEnableTestMode();
        }

        private void BtnMore_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the more menu. ShowPopup and the menu's own items collapse it again.
            if (GridMoreMenu.Visibility == Visibility.Visible)
            {
                GridMoreMenu.Visibility = Visibility.Collapsed;
            }
            else
            {
                GridMoreMenu.Visibility = Visibility.Visible;
            }
        }

        private void BtnConnectionHelp_Click(object sender, RoutedEventArgs e)
        {
            GridMoreMenu.Visibility = System.Windows.Visibility.Collapsed;
            ConnectionHelpDialog dlg = new ConnectionHelpDialog(CurrentDevice);
            ShowPopup(dlg);
        }

        private void BtnDeveloper_Click(object sender, RoutedEventArgs e)
        {
            // This button is visible only in admin mode; like other menu items, it closes the more
            // menu before opening its dialog.
            GridMoreMenu.Visibility = System.Windows.Visibility.Collapsed;
            DeveloperDialog dlg = new DeveloperDialog(CurrentDevice);
            ShowPopup(dlg);
        }
	}
}
