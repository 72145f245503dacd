/*
 * Edits the settings of a D400 device over HID in a WPF dialog. The constructor disables every
 * control, subscribes to HIDMessageReceived and sends three 0x21 requests. Each reply that comes
 * back fills one group of controls and sets one Loaded flag, and the controls are enabled only
 * once all three groups have arrived. After that, slider moves send 0x26 preview commands at once.
 * Save stores the settings on the device, while every close not started by Save sends 0x20,0x34
 * instead.
 */
using System;
using System.Windows;

namespace DradeTia
{
    /// <summary>
    /// Interaktionslogik für OptionsDialog.xaml
    /// </summary>
    public partial class OptionsDialog : DialogPage
    {
        D400 CurrentDevice;
        byte[] rawBankData;

        /// <summary>
        /// Set by the three reply groups and never cleared again here, so a later reload, such as
        /// after a factory reset, leaves the controls enabled.
        /// </summary>
        bool Loaded1;
        bool Loaded2;
        bool Loaded3;
        /// <summary>
        /// Stays true on every path except Save, so Discard, Close and forced closes all send the
        /// 0x20,0x34 command.
        /// </summary>
        bool IsDiscardClose = true;

        /// <summary>
        /// These stay -1 until the first state reply and then hold the indices that reply selected.
        /// </summary>
        int activePresetOld = -1;
        int extensionCountOld = -1;

        public OptionsDialog(D400 CurrentDevice)
        {
            InitializeComponent();
            // Controls start disabled so that nothing can be edited or sent before the device has
            // reported its values.
            EnableConfigKnobs(false);

            TxBWarningReset.Visibility = System.Windows.Visibility.Collapsed;

            this.CurrentDevice = CurrentDevice;
            // The subscription has to happen before LoadReceiveSettings, or the replies to its
            // requests could arrive with no handler attached.
            CurrentDevice.HIDMessageReceived += CurrentDevice_HIDMessageReceived;

            LoadReceiveSettings();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            Save();
            IsDiscardClose = false;
            CloseMe();
        }

        private void BtnDiscard_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }

        public override bool Close(bool forced)
        {
            // Disabling the controls first makes the IsEnabled guards in the ValueChanged handlers
            // ignore any value changes during shutdown.
            EnableConfigKnobs(false);
            CurrentDevice.HIDMessageReceived -= CurrentDevice_HIDMessageReceived;
            if (this.IsDiscardClose)
            {
                CurrentDevice.SendCommand(new byte[] { 0x20, 0x34 }); // Load defaults
            }
            return true;
        }

        private void Save()
        {
            CurrentDevice.SendCommand(new byte[] { 0x20, 0x01 }); // Save

            // The combo boxes are enabled only after all replies have loaded, so these checks skip
            // values that were never read from the device.
            if (CoBActivePreset.IsEnabled)
            {
                CurrentDevice.SendCommand(new byte[] { 0x20, 0x02, (byte)CoBActivePreset.SelectedIndex }); // Set active Bank
            }

            if (CoBExtensionCount.IsEnabled)
            {
                // The combo box index starts at 0, but the device count starts at 1. Index 0 sends
                // 1 and index 7 sends 8.
                CurrentDevice.SendCommand(new byte[] { 0x20, 0x05, (byte)(CoBExtensionCount.SelectedIndex + 1) }); // Set Devicecount
            }
        }

        private void LoadReceiveSettings()
        {
            CurrentDevice.SendCommand(new byte[] { 0x21, 0x02 }); // Load state of device (active bank and number of extensions)
            CurrentDevice.SendCommand(new byte[] { 0x21, 0x03 }); // Load led- and knob-brightness
            CurrentDevice.SendCommand(new byte[] { 0x21, 0x04 }); // Load miscellaneous settings
        }

        private void EnableConfigKnobs(bool enabled)
        {
            BtnSave.IsEnabled = enabled;
            BtnDiscard.IsEnabled = enabled;
            BtnResetToFactory.IsEnabled = enabled;

            CoBActivePreset.IsEnabled = enabled;
            CoBExtensionCount.IsEnabled = enabled;

            SldBrightnessLED1.IsEnabled = enabled;
            SldBrightnessLED2.IsEnabled = enabled;
            SldBrightnessTact1.IsEnabled = enabled;
            SldBrightnessTact2.IsEnabled = enabled;
            SldDoubleClickSpeed.IsEnabled = enabled;
            SldFaderSensitivity.IsEnabled = enabled;
            SldDoubleClickSpeedEncoder.IsEnabled = enabled;
        }

        private void CurrentDevice_HIDMessageReceived(ComMessage Message)
        {
            // Byte 1 (0x2A) and byte 2 (0x21) mark a reply to one of the 0x21 requests, and byte 3
            // repeats which request it answers.
            if (Message.Data[1] == 0x2A && Message.Data[2] == 0x21)
            {
                switch (Message.Data[3])
                {
                    case 2:
                        // Each received byte is passed to Funcs.IsInRange together with bounds and
                        // a fallback argument before it is used.
                        activePresetOld = Funcs.IsInRange(Message.Data[4], 0, 12, 0);
                        // This turns the device count into a combo box index, so a reported count
                        // of 3 gives index 2.
                        extensionCountOld = Funcs.IsInRange(Message.Data[5], 1, 8, 1) - 1;
                        CoBActivePreset.SelectedIndex = activePresetOld;
                        CoBExtensionCount.SelectedIndex = extensionCountOld;
                        TxBWarningReset.Visibility = System.Windows.Visibility.Collapsed;
                        Loaded1 = true;
                        break;
                    case 3:
                        SldBrightnessLED1.Value = Funcs.IsInRange(Message.Data[4], 1, 255, 200);
                        SldBrightnessLED2.Value = Funcs.IsInRange(Message.Data[5], 1, 255, 200);
                        SldBrightnessTact1.Value = Funcs.IsInRange(Message.Data[6], 1, 255, 200);
                        SldBrightnessTact2.Value = Funcs.IsInRange(Message.Data[7], 1, 255, 200);
                        Loaded2 = true;
                        break;
                    case 4:
                        SldDoubleClickSpeed.Value = Funcs.IsInRange(Message.Data[4], 1, 255, 200);
                        SldFaderSensitivity.Value = Funcs.IsInRange(Message.Data[5], 1, 255, 90);
                        SldDoubleClickSpeedEncoder.Value = Funcs.IsInRange(Message.Data[6], 1, 255, 200);
                        Loaded3 = true;
                        break;
                }
                // This is checked again after every matching reply, so the controls become enabled
                // on whichever of the three replies arrives last.
                EnableConfigKnobs(Loaded1 && Loaded2 && Loaded3);
            }
        }

        private void SldBrightnessLED1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Values assigned while the slider is disabled, as happens during loading, send
            // nothing to the device.
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            // Both LED values go out together in one command, so moving either slider resends the
            // pair. Casting the double to byte cuts off the fraction, so 200.7 becomes 200.
            CurrentDevice.SendCommand(new byte[] { 0x26, 0x01, (byte)SldBrightnessLED1.Value, (byte)SldBrightnessLED2.Value });
        }

        private void SldBrightnessLED2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            CurrentDevice.SendCommand(new byte[] { 0x26, 0x01, (byte)SldBrightnessLED1.Value, (byte)SldBrightnessLED2.Value });
        }

        private void SldBrightnessTact1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            CurrentDevice.SendCommand(new byte[] { 0x26, 0x02, (byte)SldBrightnessTact1.Value, (byte)SldBrightnessTact2.Value });
        }

        private void SldBrightnessTact2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            CurrentDevice.SendCommand(new byte[] { 0x26, 0x02, (byte)SldBrightnessTact1.Value, (byte)SldBrightnessTact2.Value });
        }

        private void SldDoubleClickSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            SendDoubleClickSpeedPreview();
        }

        private void SldDoubleClickSpeedEncoder_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            SendDoubleClickSpeedPreview();
        }

        /// <summary>
        /// Both double-click sliders share the 0x26,0x03 command, so it always carries both current
        /// values.
        /// </summary>
        private void SendDoubleClickSpeedPreview()
        {
            CurrentDevice.SendCommand(new byte[] { 0x26, 0x03, (byte)SldDoubleClickSpeed.Value, (byte)SldDoubleClickSpeedEncoder.Value });
        }

        private void SldFaderSensitivity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!(sender as FrameworkElement).IsEnabled) { return; }

            // The fader command carries a single value, unlike the paired brightness and
            // double-click commands.
            CurrentDevice.SendCommand(new byte[] { 0x26, 0x04, (byte)SldFaderSensitivity.Value });
        }

        private void BtnResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // After the 0x20,0x35 command, the settings are requested again so the controls show
            // the values the device reports afterwards.
            CurrentDevice.SendCommand(new byte[] { 0x20, 0x35 });
            LoadReceiveSettings();
        }

        private void CoBExtensionCount_DropDownOpened(object sender, EventArgs e)
        {
            // The warning stays visible until the next state reply (sub-command 2) hides it again.
            TxBWarningReset.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
