/*
 * Shows a four-band EQ curve for a D400 device and lets the user change the bank's shift-knob
 * option. The constructor subscribes to the device's bank, HID and MIDI events, seeds four bands,
 * draws them and requests the current preset's bank. When that bank arrives, its bytes are kept
 * and byte 8 selects a radio button, which then enables the knobs and Save. MIDI presses toggle
 * bands or cycle modes, controller messages nudge sliders, and each change ends in DrawEQ
 * repainting the canvas; Close unsubscribes and, unless Save ran, resets the device's preview
 * options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Shell;

namespace DradeTia
{
	/// <summary>
	/// Interaction logic for EQDialog.xaml
	/// </summary>
	public partial class EQDialog : DialogPage
	{

		/// <summary>
		/// Index 0..3 holds bands 1..4; DrawEQ and the MIDI handler index it directly, so it must
		/// hold exactly four entries in this order.
		/// </summary>
		List<EQBand> EQBands = new List<EQBand>();

		/// <summary>
		/// Stays true unless Save was pressed, so Close resets the device's preview options on
		/// every other way out.
		/// </summary>
		bool IsDiscardClose = true;

		D400 CurrentDevice;

		NURBSGenerator nrbG = new NURBSGenerator();
		System.Windows.Media.SolidColorBrush colorBandOn = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 72, 131, 3));
		System.Windows.Media.SolidColorBrush colorBandOff = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 24, 24, 24));
		/// <summary>
		/// Null until a matching BankRead arrives; Save skips writing while it is null, and
		/// UpdateSettings stores the new shift mode into byte 8 of it.
		/// </summary>
		private byte[] rawBankData;

		public EQDialog(D400 CurrentDevice)
		{
			InitializeComponent();
			// Knobs and Save stay disabled until the bank has been read, so the radio-button
			// handlers ignore any check made before then.
			EnableConfigKnobs(false); //default: disable radiobuttons that read from D400

			//set this device to handle HIDMessageReceived events
			this.CurrentDevice = CurrentDevice;
			this.CurrentDevice.HIDMessageReceived += CurrentDevice_HIDMessageReceived;
			this.CurrentDevice.MidiMessageReceived += CurrentDevice_MidiMessageReceived;
		
			this.CurrentDevice.BankRead += CurrentDevice_BankRead;

			//init filters (hacky)
			EQBands.Add(new EQBand { BandID = 1, IsEnabled = true, Mode = EQMode.HighPass });
			// Bands 2 and 3 keep the enum's default Mode.
			EQBands.Add(new EQBand { BandID = 2, IsEnabled = true });
			EQBands.Add(new EQBand { BandID = 3, IsEnabled = true });
			EQBands.Add(new EQBand { BandID = 4, IsEnabled = true, Mode = EQMode.LowPass });
			// Drawn only after all four bands exist, because DrawEQ indexes EQBands[0] to
			// EQBands[3].
			DrawEQAsync();

			//read the current bank from the device
			CurrentDevice.ReadBank((DataBankID)CurrentDevice.CurrentPreset.ID);
		}

		private void BtnSave_Click(object sender, RoutedEventArgs e)
		{
			Save();
			// Cleared after Save so that Close, when it runs, keeps the written settings instead
			// of resetting the preview.
			this.IsDiscardClose = false;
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
			
			EnableConfigKnobs(false);
			// Detaching every handler stops device events from reaching this dialog after it has
			// closed.
			this.CurrentDevice.BankRead -= CurrentDevice_BankRead;
			this.CurrentDevice.HIDMessageReceived -= CurrentDevice_HIDMessageReceived;
			this.CurrentDevice.MidiMessageReceived -= CurrentDevice_MidiMessageReceived;
			if (this.IsDiscardClose)
			{
				CurrentDevice.ResetPreviewOptions((byte)CurrentDevice.CurrentPreset.ID); //discard changes
			}

			

			return true;
		}

		private void Save()
		{
			//if no data has been read, then skip everything below
			if(rawBankData != null)
			CurrentDevice.WriteRawDataToDevice((DataBankID)CurrentDevice.CurrentPreset.ID, rawBankData);
		}

		/// <summary>
		/// Enable/disable the config knobs
		/// </summary>
		/// <param name="enable"></param>
		private void EnableConfigKnobs(bool enable)
		{
			//set the MIDI knob settings
			this.RadBtnShiftKnobFunc.IsEnabled = enable;
			this.RadBtnShiftToggle2Double.IsEnabled = enable;
			this.RadBtnShiftToggle3.IsEnabled = enable;
			//save
			this.BtnSave.IsEnabled = enable;
		}

		/// <summary>
		/// Banks for other presets and failed reads are ignored, so rawBankData always belongs to
		/// the current preset.
		/// </summary>
		private void CurrentDevice_BankRead(DataBankID dataBank, byte[] rawData, bool error)
		{
			//The only thing we can do on the EQ dialog is read and store bank options (rawData[8]). Since we are in preview mode,
			//we definitely don't want to overwrite the whole data bank with the options here
			if (dataBank != (DataBankID)this.CurrentDevice.CurrentPreset.ID || error)
				return;

			this.rawBankData = rawData;

			LoadOptionsFromRaw(rawData);
		}

		private void LoadOptionsFromRaw(byte[] rawData)
		{
			// Disabling first makes the Checked handlers return early, so loading the buttons does
			// not send the option back to the device. Byte 8 = 0x00 checks ShiftKnobFunc, 0x01
			// checks Toggle3, and any other value checks Toggle2Double.
			EnableConfigKnobs(false); //prevent setting device option again
			if (rawData[8] == 0x00) //shift function
				RadBtnShiftKnobFunc.IsChecked = true;
			else if (rawData[8] == 0x01) //toggle
				RadBtnShiftToggle3.IsChecked = true;
			else
				RadBtnShiftToggle2Double.IsChecked = true;
			EnableConfigKnobs(true);
		}

		private void CurrentDevice_MidiMessageReceived(MidiMessage Message)
		{
			if (Message.Type == MidiMessageType.NoteOn)
			{
				// Only the press value of a note counts; any other Data2 is ignored.
				if (Message.Data2 != (byte)MidiDataType.Press)
					return;//only on "press"

				
				if (Message.Data1 == (byte)D400MidiIn.Filter1Toggle)
				{
					EQBands[0].IsEnabled = !EQBands[0].IsEnabled;
					DrawEQAsync();
				}
				else if (Message.Data1 == (byte)D400MidiIn.Filter1Mode)
				{
					EQBands[0].Mode = NextMode(EQBands[0].Mode);
					DrawEQAsync();
				}

				else if (Message.Data1 == (byte)D400MidiIn.Filter2Toggle)
				{
					EQBands[1].IsEnabled = !EQBands[1].IsEnabled;
					DrawEQAsync();
				}
				else if (Message.Data1 == (byte)D400MidiIn.Filter2Mode)
				{
					EQBands[1].Mode = NextMode(EQBands[1].Mode);
					DrawEQAsync();
				}


				else if (Message.Data1 == (byte)D400MidiIn.Filter3Toggle)
				{
					EQBands[2].IsEnabled = !EQBands[2].IsEnabled;
					DrawEQAsync();
				}
				else if (Message.Data1 == (byte)D400MidiIn.Filter3Mode)
				{
					EQBands[2].Mode = NextMode(EQBands[2].Mode);
					DrawEQAsync();
				}


				else if (Message.Data1 == (byte)D400MidiIn.Filter4Toggle)
				{
					EQBands[3].IsEnabled = !EQBands[3].IsEnabled;
					DrawEQAsync();
				}
				else if (Message.Data1 == (byte)D400MidiIn.Filter4Mode)
				{
					EQBands[3].Mode = NextMode(EQBands[3].Mode);
					DrawEQAsync();
				}
			}
			else if (Message.Type == MidiMessageType.Controller)
			{
				//Band 1
				if (Message.Data1 == (int)D400MidiIn.Filter1Freq)
				{
					// Controller values are relative encoder steps: DecodeEncoder turns 3 into +3
					// and 67 into -3, and changing the slider's Value fires SliderValueChanged,
					// which redraws.
					Sld1Freq.Value += Funcs.DecodeEncoder(Message.Data2);
				}
				else if (Message.Data1 == (int)D400MidiIn.Filter1Gain)
				{
					Sld1Gain.Value += Funcs.DecodeEncoder(Message.Data2);
				}
				else if (Message.Data1 == (int)D400MidiIn.Filter1Width)
				{
					Sld1Width.Value += Funcs.DecodeEncoder(Message.Data2);
				}
				//Band 2
				else if (Message.Data1 == (int)D400MidiIn.Filter2Freq)
				{
					Sld2Freq.Value += Funcs.DecodeEncoder(Message.Data2);
				}
				else if (Message.Data1 == (int)D400MidiIn.Filter2Gain)
				{
					Sld2Gain.Value += Funcs.DecodeEncoder(Message.Data2);
				}
				else if (Message.Data1 == (int)D400MidiIn.Filter2Width)
				{
					Sld2Width.Value += Funcs.DecodeEncoder(Message.Data2);
				}
				//Band 3
				else if (Message.Data1 == (int)D400MidiIn.Filter3Freq)
				{
					Sld3Freq.Value += Funcs.DecodeEncoder(Message.Data2);
				}
				else if (Message.Data1 == (int)D400MidiIn.Filter3Gain)
				{
					Sld3Gain.Value += Funcs.DecodeEncoder(Message.Data2);
				}
				else if (Message.Data1 == (int)D400MidiIn.Filter3Width)
				{
					Sld3Width.Value += Funcs.DecodeEncoder(Message.Data2);
				}
				//Band 4
				else if (Message.Data1 == (int)D400MidiIn.Filter4Freq)
				{
					Sld4Freq.Value += Funcs.DecodeEncoder(Message.Data2);
				}
				else if (Message.Data1 == (int)D400MidiIn.Filter4Gain)
				{
					Sld4Gain.Value += Funcs.DecodeEncoder(Message.Data2);
				}
				else if (Message.Data1 == (int)D400MidiIn.Filter4Width) 
				{
					Sld4Width.Value += Funcs.DecodeEncoder(Message.Data2);
				}
			}
		}

		private void CurrentDevice_HIDMessageReceived(ComMessage dataPacket)
		{
		}

		
		/// <summary>
		/// Cycles ordinals 0 → 1 → 2 → 0, so with current mode 2 the sum 3 wraps to 0.
		/// </summary>
		private EQMode NextMode(EQMode currentMode)
		{
			int nextOrdinal = (int)currentMode;
			nextOrdinal += 1;
			if (nextOrdinal > 2)
				nextOrdinal = 0;

			return (EQMode)nextOrdinal;
		}

		private void SliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Exceptions from the redraw are caught and ignored, so none leaves the slider event.
			try 
			{ 
				DrawEQAsync(); 
			}
			catch { }
		}

		/// <summary>
		/// Keeps inner control points within 1..447, between the fixed start at x 0 and end at x
		/// 448.
		/// </summary>
		double ValidateDot(double input)
		{
			if (input > 447)
				return 447;
			if (input < 1)
				return 1;
			return input;
		}

		string TextToMode(EQMode em)
		{
			switch (em)
			{
				case EQMode.Parametric: return "Parametric";
				case EQMode.HighPass: return "HighPass";
				case EQMode.LowPass: return "LowPass";
				default: return "";
			}
		}

		void DrawEQAsync()
		{
			DrawEQ();
		}

		/// <summary>
		/// Rebuilds each band from its sliders and repaints the canvas. Freq = slider × 3.5, Width
		/// = slider + 1.5, and Gain = 64 − slider; the sign is flipped because canvas Y grows
		/// downward, so gain slider 80 gives −16 and is drawn above the baseline.
		/// </summary>
		void DrawEQ()
		{
			EQBands[0].Freq = Sld1Freq.Value * 3.5;
			EQBands[0].Gain = (Sld1Gain.Value - 64) * -1;
			EQBands[0].Width= Sld1Width.Value + 1.5;

			EQBands[1].Freq = Sld2Freq.Value * 3.5;
			EQBands[1].Gain = (Sld2Gain.Value - 64) * -1;
			EQBands[1].Width = Sld2Width.Value + 1.5;

			EQBands[2].Freq = Sld3Freq.Value * 3.5;
			EQBands[2].Gain = (Sld3Gain.Value - 64) * -1;
			EQBands[2].Width = Sld3Width.Value + 1.5;

			EQBands[3].Freq = Sld4Freq.Value * 3.5;
			EQBands[3].Gain = (Sld4Gain.Value - 64) * -1;
			EQBands[3].Width = Sld4Width.Value + 1.5;

			// The rectangle's fill shows whether each band is enabled.
			RectEQModeOn1.Fill = EQBands[0].IsEnabled ? colorBandOn : colorBandOff;
			RectEQModeOn2.Fill = EQBands[1].IsEnabled ? colorBandOn : colorBandOff;
			RectEQModeOn3.Fill = EQBands[2].IsEnabled ? colorBandOn : colorBandOff;
			RectEQModeOn4.Fill = EQBands[3].IsEnabled ? colorBandOn : colorBandOff;

			Txt1Mode.Text = TextToMode(EQBands[0].Mode);
			Txt2Mode.Text = TextToMode(EQBands[1].Mode);
			Txt3Mode.Text = TextToMode(EQBands[2].Mode);
			Txt4Mode.Text = TextToMode(EQBands[3].Mode);

			List<double[]> allTs = new List<double[]>();

			int nDegree = 3;
			
			//Clear canvas
			EQCanvas.Children.Clear();

			foreach (EQBand eqBD in EQBands)
			{
				if (eqBD.IsEnabled)
				{
					// Widths of 3 or less are raised to 4, which also writes back into the band.
					if (eqBD.Width <= 3)
						eqBD.Width = 4;
					List<ControlPoint> accControlPoints = new List<ControlPoint>();

					// Seven points: fixed ends at height 0, shoulders at Freq ± 1.5·Width, tips at
					// Freq ± Width and the peak at Freq with height Gain. Freq 140, Width 20 gives
					// x = 0, 110, 120, 140, 160, 170, 448.
					accControlPoints.Add(new ControlPoint(0, 0));//start
					accControlPoints.Add(new ControlPoint(ValidateDot(eqBD.Freq - eqBD.Width - (eqBD.Width / 2)), 0));//Min Dot
					accControlPoints.Add(new ControlPoint(ValidateDot(eqBD.Freq - eqBD.Width), 0));//left tip
					accControlPoints.Add(new ControlPoint(ValidateDot(eqBD.Freq), eqBD.Gain));//Mid
					accControlPoints.Add(new ControlPoint(ValidateDot(eqBD.Freq + eqBD.Width), 0));//right tip
					accControlPoints.Add(new ControlPoint(ValidateDot(eqBD.Freq + eqBD.Width + (eqBD.Width / 2)), 0));//Max dot
					accControlPoints.Add(new ControlPoint(448, 0));//end

					// nrbG is shared, so the knot vector is rebuilt for this band's point count
					// and degree before its spline is generated.
					nrbG.InitKnotVector(accControlPoints.Count, nDegree);

					double[] xResult = null;
					double[] yResult = null;
					nrbG.CreateNURBSpline(65, ref xResult, ref yResult, accControlPoints, nDegree);

					allTs.Add(yResult);
					// One Line is drawn for each pair of consecutive samples.
					for (int i = 0; i < xResult.Length - 1; i++)
					{
						Line myLine = new Line();
						switch (eqBD.BandID)
						{
							case 1:
								myLine.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue);
								break;
							case 2:
								myLine.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Lime);
								break;
							case 3:
								myLine.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
								break;
							case 4:
								myLine.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Yellow);
								break;

						}

						// HighPass finds the first turn in direction and sets every earlier sample
						// to the value just before the turn, leaving a flat shelf on the left. For
						// y = [0, 2, 5, 3, 0], the drop at index 3 turns the array into [5, 5, 5,
						// 3, 0]. yResult is changed in place and needs at least two samples.
						if (eqBD.Mode == EQMode.HighPass)
						{
							double lastValueY = yResult[0];
							bool increasingLine = yResult[1] > yResult[0];

							for (int y = 1; y < yResult.Length; y++)
							{
								if (increasingLine == true)
								{
									if (lastValueY > yResult[y])
									{
										for (int yy = 0; yy < y; yy++)
										{
											yResult[yy] = lastValueY;
										}
										break;
									}
								}
								else
								{
									if (lastValueY < yResult[y])
									{
										for (int yy = 0; yy < y; yy++)
										{
											yResult[yy] = lastValueY;
										}
										break;
									}
								}
								lastValueY = yResult[y];
							}
						}
						// LowPass mirrors this and flattens from the turn to the end: [0, 2, 5, 3,
						// 0] becomes [0, 2, 5, 5, 5].
						if (eqBD.Mode == EQMode.LowPass)
						{
							double lastValueY = yResult[0];
							bool increasingLine = yResult[1] > yResult[0];

							for (int y = 1; y < yResult.Length; y++)
							{
								if (increasingLine == true)
								{
									if (lastValueY > yResult[y])
									{
										for (int yy = y; yy < yResult.Length; yy++)
										{
											yResult[yy] = lastValueY;
										}
										break;
									}
								}
								else
								{
									if (lastValueY < yResult[y])
									{
										for (int yy = y; yy < yResult.Length; yy++)
										{
											yResult[yy] = lastValueY;
										}
										break;
									}
								}
								lastValueY = yResult[y];
							}
						}

						// X is moved right by one pixel, and Y is scaled by 4 and offset so that
						// gain 0 lies at canvas y = 175.
						myLine.X1 = xResult[i] + 1;
						myLine.X2 = xResult[i+1] + 1;
						myLine.Y1 = yResult[i] * 4;
						myLine.Y1 += 175;
						myLine.Y2 = yResult[i+1] * 4;
						myLine.Y2 += 175;
						myLine.StrokeThickness = 2;

						EQCanvas.Children.Add(myLine);
					}
				}
			}
		}

		/// <summary>
		/// Update "Shift" Settings
		/// </summary>
		private void UpdateSettings(byte NewShiftMode)
		{
			// rawBankData must be non-null here; the radio buttons are only enabled after a bank
			// read, so handlers reach this point only then. The command applies the mode on the
			// device, and the cached byte is what Save later writes.
			this.rawBankData[8] = NewShiftMode;
			CurrentDevice.SendCommand(new byte[] { 0x26, 0x06, NewShiftMode, 0x00 });
		}

		private void RadBtnShiftToggle3_Checked(object sender, RoutedEventArgs e)
		{
			// Ignoring checks while disabled lets LoadOptionsFromRaw set buttons without sending
			// commands.
			if (!((FrameworkElement)sender).IsEnabled)
				return;
			UpdateSettings(0x01);
		}

		private void RadBtnShiftToggle2Double_Checked(object sender, RoutedEventArgs e)
		{
			if (!((FrameworkElement)sender).IsEnabled)
				return;
			UpdateSettings(0x02);
		}

		private void RadBtnShiftKnobFunc_Checked(object sender, RoutedEventArgs e)
		{
			if (!((FrameworkElement)sender).IsEnabled)
				return;
			UpdateSettings(0x00);
		}
	}

	/// <summary>
	/// Freq, Width and Gain are canvas units that DrawEQ derives from the sliders, not device
	/// values.
	/// </summary>
	public class EQBand
	{
		public int BandID;
		public bool IsEnabled;
		public double Freq;
		public double Width;
		public double Gain;
		public EQMode Mode;
	}
}
