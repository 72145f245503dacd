/*
 * Drives a hardware test page for a D400 controller and its extensions. Timers push LED, LED-ring
 * and fader output to the device, and incoming MIDI is matched against a checklist of controls
 * still to be exercised. The constructor wires four DispatcherTimers to their tick handlers, binds
 * the checklist to the grid and subscribes to the device's MIDI event, and Close undoes the
 * subscription, stops the timers and clears the LEDs. The two function-test buttons fill the
 * checklist and set FunctionTestRunning, and from then on each matching message removes one entry
 * until the list is empty. LED toggles pass through switchState, which ResetIt clears together
 * with the worst-case counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;


namespace DradeTia
{
    /// <summary>
    /// Interaction logic for TestingDialog.xaml
    /// </summary>
    /// 
    public partial class TestingDialog : DialogPage
    {
        /// <summary>
        /// Device passed in by the constructor. Every test on this page reads from it or writes to
        /// it, and its MidiMessageReceived event feeds the function test.
        /// </summary>
        D400 CurrentDevice;
        /// <summary>
        /// Position in the worst-case cycle. WorstCaseTestNext keeps it in 0..8, and ResetIt sets
        /// it back to 0.
        /// </summary>
        int CurrWorstTestCnt = 0;
        /// <summary>
        /// Drives WorstCaseTestNext every 50 ms. It is started and stopped only by the Start and
        /// Pause buttons and by Close.
        /// </summary>
        private DispatcherTimer dtWorstCase = new DispatcherTimer();
        /// <summary>
        /// Steps the fader sweep in dtFaderFahrTest_Tick every 200 ms. Once started by its button,
        /// only Close stops it.
        /// </summary>
        private DispatcherTimer dtFaderFahrTest = new DispatcherTimer();
        /// <summary>
        /// Moves all faders along a sine wave in dtFaderFahrSin_Tick every 12 ms. Its button
        /// toggles it on and off.
        /// </summary>
        private DispatcherTimer dtFaderFahrSin = new DispatcherTimer(DispatcherPriority.Normal);
        /// <summary>
        /// Advances the transport LED ring test every 200 ms. Its button toggles it on and off.
        /// </summary>
        private DispatcherTimer dtLedRingTest = new DispatcherTimer(DispatcherPriority.Normal);
        /// <summary>
        /// Checklist of controls not yet seen in the running function test. It is bound to
        /// DataGTests in the constructor, so each removal in the MIDI handler shows up in the grid.
        /// </summary>
        private ObservableCollection<FunctionToTest> lsFunctionTests = new ObservableCollection<FunctionToTest>();
        /// <summary>
        /// One shared random source for the worst-case test. It picks which LED toggles, which ring
        /// changes, which fader moves and each new value.
        /// </summary>
        private Random ran = new Random();

        /// <summary>
        /// Wires everything once per page instance. The timers are configured here but none is
        /// started, so no output reaches the device until a button is pressed.
        /// </summary>
        public TestingDialog(D400 CurrentDevice)
        {
            InitializeComponent();
            this.CurrentDevice = CurrentDevice;
            // A DispatcherTimer raises Tick on the dispatcher that owns it, so the four handlers
            // never run at the same time as each other. The intervals only set how often each test
            // advances.
            dtWorstCase.Interval = TimeSpan.FromMilliseconds(50);
            dtWorstCase.Tick += new EventHandler(dtWorstCase_Tick);
            dtFaderFahrTest.Interval = TimeSpan.FromMilliseconds(200);
            dtFaderFahrTest.Tick += new EventHandler(dtFaderFahrTest_Tick);
            dtFaderFahrSin.Interval = TimeSpan.FromMilliseconds(12);
            dtFaderFahrSin.Tick += new EventHandler(dtFaderFahrSin_Tick);
            dtLedRingTest.Interval = TimeSpan.FromMilliseconds(200);
            dtLedRingTest.Tick += new EventHandler(dtLedRingTest_Tick);
            
            // Binding the ObservableCollection rather than a copy lets the grid follow the Clear,
            // Add and Remove calls made later without being rebound.
            DataGTests.ItemsSource = lsFunctionTests;
            // The handler stays subscribed for the page's whole life. It ignores messages until a
            // function test is armed, and Close removes the subscription.
            CurrentDevice.MidiMessageReceived += CurrentDevice_MidiMessageReceived;
        }

        /// <summary>
        /// Next ring position to light. As a byte it counts 0..14 here, and stopping the timer does
        /// not reset it.
        /// </summary>
        byte ledRingTestPos = 0;
        /// <summary>
        /// Lights one transport ring position per tick and then moves to the next. Positions 0..14
        /// repeat, so one round takes 15 ticks, or 3 s at 200 ms.
        /// </summary>
        private void dtLedRingTest_Tick(object sender, EventArgs e)
        {
            CurrentDevice.SingleTransportLedRingLedOnIgnoreOptions(ledRingTestPos);
            ledRingTestPos++;
            // The wrap happens right after the increment, so position 15 is never sent: after 14
            // the counter becomes 15, is reset to 0, and the next tick lights 0.
            if (ledRingTestPos == 15)
            {
                ledRingTestPos = 0;
            }
        }

        /// <summary>
        /// Turns one incoming message into the name of a checklist entry, then removes that entry.
        /// Each branch only picks a name: pitch bend for fader travel, note-on for touches and
        /// buttons, controller for pedals, jog, shuttle and encoders. The single removal step at
        /// the end is shared by all of them.
        /// </summary>
        void CurrentDevice_MidiMessageReceived(MidiMessage msg)
        {
            // No test armed means nothing to tick off. FunctionTestRunning also goes back to false
            // once the list empties, so later messages stop here as well.
            if (!FunctionTestRunning)
            {
                return;
            }
            // Stays null when the message matches no case. It becomes a possibly empty list when a
            // name was chosen, for example when that entry was already removed or belongs to the
            // other checklist.
            List<FunctionToTest> LsRemoving = null;
            if (msg.Type == MidiMessageType.PitchBend)    //faders
            {
                // Joins the two 7-bit data bytes into one value and divides by 4. With Data2=127
                // and Data1=127 that is 127*128+127=16383, and 16383/4 gives 4095 after integer
                // division. Raw values 16380..16383 all read as 4095, and 0..3 read as 0.
                int pos = (msg.Data2 * 128 + msg.Data1) / 4;
                // Only positions 0..4095 on channels 0..7 go on, one channel per fader.
                if (pos >= 4096 || pos <= -1 || msg.Channel > 7)
                {
                    return;
                }
                // Channel 0 is checked against the names ending in 1. A position strictly between
                // 0 and 4095 leaves LsRemoving null, so only the two ends of travel count.
                switch (msg.Channel + 1)
                {
                    case 1:
                        // 4095 is the top of the range computed above and 0 the bottom. Each fader
                        // therefore needs one full push to each end before both its entries are
                        // cleared.
                        if (pos == 4095)
                        {
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Max 1").ToList();
                        }
                        else if (pos == 0)
                        {
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Min 1").ToList();
                        }
                        break;
                    case 2:
                        if (pos == 4095)
                        {
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Max 2").ToList();
                        }
                        else if (pos == 0)
                        {
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Min 2").ToList();
                        }
                        break;
                    case 3:
                        if (pos == 4095)
                        {
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Max 3").ToList();
                        }
                        else if (pos == 0)
                        {
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Min 3").ToList();
                        }
                        break;
                    case 4:
                        if (pos == 4095)
                        {
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Max 4").ToList();
                        }
                        else if (pos == 0)
                        {
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Min 4").ToList();
                        }
                        break;
                    case 5:
                        if (pos == 4095)
                        {
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Max 5").ToList();
                        }
                        else if (pos == 0)
                        {
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Min 5").ToList();
                        }
                        break;
                    case 6:
                        if (pos == 4095)
                        {
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Max 6").ToList();
                        }
                        else if (pos == 0)
                        {
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Min 6").ToList();
                        }
                        break;
                    case 7:
                        if (pos == 4095)
                        {
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Max 7").ToList();
                        }
                        else if (pos == 0)
                        {
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Min 7").ToList();
                        }
                        break;
                    case 8:
                        if (pos == 4095)
                        {
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Max 8").ToList();
                        }
                        else if (pos == 0)
                        {
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Min 8").ToList();
                        }
                        break;
                }
            }
            else if (msg.Type == MidiMessageType.NoteOn)               //Buttons
            {
                // Only note-ons with second byte 2 are treated as touches and button presses. With
                // any other value, every note except 108 is ignored.
                if (msg.Data2 == 2) //tocuh noteons
                {
                    switch (msg.Data1)
                    {
                        // Notes 48..55 are the touch notes of faders 1..8, one note per fader in
                        // order.
                        case 48:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Touch 1").ToList();
                            break;
                        case 49:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Touch 2").ToList();
                            break;
                        case 50:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Touch 3").ToList();
                            break;
                        case 51:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Touch 4").ToList();
                            break;
                        case 52:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Touch 5").ToList();
                            break;
                        case 53:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Touch 6").ToList();
                            break;
                        case 54:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Touch 7").ToList();
                            break;
                        case 55:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Fader Touch 8").ToList();
                            break;

                        // Encoder presses come in on notes 112..119. EQ1..EQ4 use 116..119, and
                        // Vol and Pan use 112 and 113.
                        case 116:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Click EQ1").ToList();
                            break;
                        case 117:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Click EQ2").ToList();
                            break;
                        case 118:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Click EQ3").ToList();
                            break;
                        case 119:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Click EQ4").ToList();
                            break;
                        case 112:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Click Vol").ToList();
                            break;
                        case 113:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Click Pan").ToList();
                            break;
                        case 114:
                        // Five different notes clear the same Nor entry, so pressing any one of
                        // them ticks it off. The Sou entry below works the same way with 115 and
                        // 60..63.
                        case 58:
                        case 57:
                        case 56:
                        case 59:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Click Nor").ToList();
                            break;
                        case 115:
                        case 60:
                        case 61:
                        case 62:
                        case 63:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Click Sou").ToList();
                            break;
                        // The knob buttons on the fader strip use notes 0..23, but the numbering
                        // does not follow the note order: note 6 is Left 1 and note 1 is Right 1.
                        // The same numbers appear as case labels in SwitchKnobLEDFader.
                        case 6:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Left 1").ToList();
                            break;
                        case 5:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Left 2").ToList();
                            break;
                        case 4:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Left 3").ToList();
                            break;
                        case 2:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Left 4").ToList();
                            break;
                        case 15:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Left 5").ToList();
                            break;
                        case 17:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Left 6").ToList();
                            break;
                        case 13:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Left 7").ToList();
                            break;
                        case 11:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Left 8").ToList();
                            break;
                        case 1:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Right 1").ToList();
                            break;
                        case 0:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Right 2").ToList();
                            break;
                        case 3:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Right 3").ToList();
                            break;
                        case 19:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Right 4").ToList();
                            break;
                        case 16:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Right 5").ToList();
                            break;
                        case 14:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Right 6").ToList();
                            break;
                        case 12:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Right 7").ToList();
                            break;
                        case 10:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Right 8").ToList();
                            break;
                        case 7:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Lower 1").ToList();
                            break;
                        case 9:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Lower 2").ToList();
                            break;
                        case 8:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Lower 3").ToList();
                            break;
                        case 18:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Lower 4").ToList();
                            break;
                        case 20:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Lower 5").ToList();
                            break;
                        case 21:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Lower 6").ToList();
                            break;
                        case 22:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Lower 7").ToList();
                            break;
                        case 23:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Fader Lower 8").ToList();
                            break;

                        // The transport buttons use notes 64..83 plus 110. These are exactly the
                        // case labels that SwitchKnobLED maps to LED notes.
                        case 110:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp EQShift").ToList();
                            break;
                        case 77:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp Assignable1").ToList();
                            break;
                        case 72:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp Assignable2").ToList();
                            break;
                        case 66:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp Magic").ToList();
                            break;
                        case 68:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp Loop").ToList();
                            break;
                        case 83:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp Metronome").ToList();
                            break;
                        case 73:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp SkipBack").ToList();
                            break;
                        case 78:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp SkipForward").ToList();
                            break;
                        case 67:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp BankRight").ToList();
                            break;
                        case 82:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp BankLeft").ToList();
                            break;
                        case 81:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp Rec").ToList();
                            break;
                        case 76:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp Play").ToList();
                            break;
                        case 71:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp Stop").ToList();
                            break;
                        case 64:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp 1").ToList();
                            break;
                        case 69:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp 2").ToList();
                            break;
                        case 74:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp 3").ToList();
                            break;
                        case 79:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp 4").ToList();
                            break;
                        case 65:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp 5").ToList();
                            break;
                        case 70:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp 6").ToList();
                            break;
                        case 75:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp 7").ToList();
                            break;
                        case 80:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Knob Transp 8").ToList();
                            break;
                        // Note 108 sent with second byte 2 counts as the closed sustain. The
                        // branch below catches note 108 with any other second byte as opened.
                        case 108:
                            LsRemoving = lsFunctionTests.Where(x => x.TestName == "Sustain Closed").ToList();
                            break;
                    }
                }
                else if (msg.Data1 == 108)  //sustain noteon
                {
                    // Any second byte other than 2 lands here, 0 included, so both sustain entries
                    // can be cleared by the same pedal.
                    LsRemoving = lsFunctionTests.Where(x => x.TestName == "Sustain Opened").ToList();
                }
            }
            else if (msg.Type == MidiMessageType.Controller) //controllers
            {
                // Controller 7 is tested before the switch, so the switch below never receives
                // controller 7. Only the exact values 127 and 0 count, and values in between clear
                // nothing.
                if (msg.Data1 == 7)  //expression pedal
                {
                    if (msg.Data2 == 127)
                    {
                        LsRemoving = lsFunctionTests.Where(x => x.TestName == "Expression Max").ToList();
                    }
                    else if (msg.Data2 == 0)
                    {
                        LsRemoving = lsFunctionTests.Where(x => x.TestName == "Expression Min").ToList();
                    }
                }
                else
                {
                    // Data1 picks the control and Data2 carries its value or direction. Controller
                    // numbers not listed fall through and leave LsRemoving null.
                    switch (msg.Data1)
                    {
                        // Shuttle values 0..7 clear the zero and positive entries, and 65..71
                        // clear the negative ones. Values 8..64 and 72 and above match nothing.
                        case 2:     //Shuttle
                            switch (msg.Data2)
                            {
                                case 0:
                                    LsRemoving = lsFunctionTests.Where(x => x.TestName == "Shuttle  0").ToList();
                                    break;
                                case 1:
                                    LsRemoving = lsFunctionTests.Where(x => x.TestName == "Shuttle +1").ToList();
                                    break;
                                case 2:
                                    LsRemoving = lsFunctionTests.Where(x => x.TestName == "Shuttle +2").ToList();
                                    break;
                                case 3:
                                    LsRemoving = lsFunctionTests.Where(x => x.TestName == "Shuttle +3").ToList();
                                    break;
                                case 4:
                                    LsRemoving = lsFunctionTests.Where(x => x.TestName == "Shuttle +4").ToList();
                                    break;
                                case 5:
                                    LsRemoving = lsFunctionTests.Where(x => x.TestName == "Shuttle +5").ToList();
                                    break;
                                case 6:
                                    LsRemoving = lsFunctionTests.Where(x => x.TestName == "Shuttle +6").ToList();
                                    break;
                                case 7:
                                    LsRemoving = lsFunctionTests.Where(x => x.TestName == "Shuttle +7").ToList();
                                    break;

                                case 65:    //65 -> 71 but keep above one!
                                    LsRemoving = lsFunctionTests.Where(x => x.TestName == "Shuttle -1").ToList();
                                    break;
                                case 66:
                                    LsRemoving = lsFunctionTests.Where(x => x.TestName == "Shuttle -2").ToList();
                                    break;
                                case 67:
                                    LsRemoving = lsFunctionTests.Where(x => x.TestName == "Shuttle -3").ToList();
                                    break;
                                case 68:
                                    LsRemoving = lsFunctionTests.Where(x => x.TestName == "Shuttle -4").ToList();
                                    break;
                                case 69:
                                    LsRemoving = lsFunctionTests.Where(x => x.TestName == "Shuttle -5").ToList();
                                    break;
                                case 70:
                                    LsRemoving = lsFunctionTests.Where(x => x.TestName == "Shuttle -6").ToList();
                                    break;
                                case 71:
                                    LsRemoving = lsFunctionTests.Where(x => x.TestName == "Shuttle -7").ToList();
                                    break;
                            }
                            break;
                        // Data2 above 64 counts as Jog Left. Any value of 64 or below, 0 included,
                        // counts as Jog Right.
                        case 1:     //Jog
                            if (msg.Data2 > 64)
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Jog Left").ToList();
                            }
                            else
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Jog Right").ToList();
                            }
                            break;
                        // For every encoder, Data2 below 64 clears the Right entry and 64 or above
                        // clears the Left entry. Several controller numbers share one pair of
                        // entries, here 3, 4 and 8 for Vol.
                        case 3:
                        case 4:
                        case 8:
                            if (msg.Data2 < 64)
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Right Vol").ToList();
                            }
                            else
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Left Vol").ToList();
                            }
                            break;
                        case 5:
                        case 6:
                            if (msg.Data2 < 64)
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Right Pan").ToList();
                            }
                            else
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Left Pan").ToList();
                            }
                            break;
                        case 17:
                        case 16:
                        case 18:
                        case 19:
                            if (msg.Data2 < 64)
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Right Nor").ToList();
                            }
                            else
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Left Nor").ToList();
                            }
                            break;
                        case 32:
                        case 33:
                        case 34:
                        case 35:
                            if (msg.Data2 < 64)
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Right Sou").ToList();
                            }
                            else
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Left Sou").ToList();
                            }
                            break;
                        case 48:
                        case 49:
                        case 56:
                            if (msg.Data2 < 64)
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Right EQ1").ToList();
                            }
                            else
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Left EQ1").ToList();
                            }
                            break;
                        case 50:
                        case 51:
                        case 57:
                            if (msg.Data2 < 64)
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Right EQ2").ToList();
                            }
                            else
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Left EQ2").ToList();
                            }
                            break;
                        case 53:
                        case 52:
                        case 58:
                            if (msg.Data2 < 64)
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Right EQ3").ToList();
                            }
                            else
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Left EQ3").ToList();
                            }
                            break;
                        case 55:
                        case 54:
                        case 59:
                            if (msg.Data2 < 64)
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Right EQ4").ToList();
                            }
                            else
                            {
                                LsRemoving = lsFunctionTests.Where(x => x.TestName == "Encoder Left EQ4").ToList();
                            }
                            break;

                    }
                }
            }
            // Single exit for all branches. A null or empty match changes nothing, so repeated or
            // unknown messages are harmless.
            if (LsRemoving != null && LsRemoving.Count != 0)
            {
                // Only the first match is removed, so one message ticks off exactly one entry even
                // if a name were listed twice.
                lsFunctionTests.Remove(LsRemoving[0]);
                // Same counter text that CreateTestListT and CreateTestListF set when filling the
                // list, so it always shows how many entries are left.
                TxBEntriesCnt.Text = lsFunctionTests.Count.ToString();
                if (lsFunctionTests.Count == 0)
                {
                    // Ends the test when the last entry goes. The guard at the top then drops
                    // messages until a function-test button refills the list and sets the flag
                    // again.
                    FunctionTestRunning = false;
                }
            }
        }

        /// <summary>
        /// Each 50 ms tick advances the worst-case cycle by one step.
        /// </summary>
        private void dtWorstCase_Tick(object sender, EventArgs e)
        {
            WorstCaseTestNext();
        }

        /// <summary>
        /// Leaves the page through CloseMe. The timers, the event subscription and the LEDs are
        /// cleaned up in Close.
        /// </summary>
        private void BtnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CloseMe();
        }

        /// <summary>
        /// Stops all test timers, stops listening to the device and clears the LEDs. Returning
        /// true lets the close proceed.
        /// </summary>
        public override bool Close(bool forced)
        {
            // Stopping all four timers before ResetIt means none is left running to switch LEDs or
            // move faders after they have been cleared.
            dtLedRingTest.Stop();
            dtWorstCase.Stop();
            dtFaderFahrTest.Stop();
            dtFaderFahrSin.Stop();
            // Detaching here stops device messages from reaching the checklist and counter text of
            // a page that is closing.
            CurrentDevice.MidiMessageReceived -= CurrentDevice_MidiMessageReceived;
            // Turns every LED off and zeroes switchState and the cycle counter, so the device does
            // not stay lit after the page is gone.
            ResetIt();
            return true;
        }

        /// <summary>
        /// Resumes from the current CurrWorstTestCnt. Pause keeps the counter, so stopping and
        /// starting again continues the same 9-step cycle.
        /// </summary>
        private void BtnStart_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            dtWorstCase.Start();
        }

        private void BtnPause_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            dtWorstCase.Stop();
        }

        /// <summary>
        /// Does not stop the worst-case timer. If it is running, the cycle restarts at count 0 with
        /// every stored LED state off.
        /// </summary>
        private void BtnReset_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ResetIt();
        }
        /// <summary>
        /// Brings the page's stored state back in line with a dark device. The counter restarts the
        /// worst-case cycle, and switchState is cleared because AllLedsOff has just turned every
        /// LED off.
        /// </summary>
        private void ResetIt()
        {
            CurrWorstTestCnt = 0;
            CurrentDevice.AllLedsOff();
            // After clearing, the next ToggleSwitchLight on any note flips false to true and sends
            // 1, so the first toggle after a reset always turns that LED on.
            Array.Clear(switchState, 0, switchState.Length);
        }

        /// <summary>
        /// One step of the load test. It may toggle a base transport LED and one knob LED per
        /// connected extension. At count 4 it moves one fader per connected extension and sets one
        /// ring, and at count 8 it moves a fader again. The counter runs 0..8, a 9-tick cycle of
        /// 450 ms at 50 ms, so faders get new targets twice per cycle and rings once.
        /// </summary>
        private void WorstCaseTestNext()
        {
            SwitchKnobLED();
            // ext.ID is passed on as exID, which ToggleSwitchLight uses as the first index of
            // switchState (0..7) and MoveFader uses as the index into Extensions.
            foreach (D400E ext in CurrentDevice.Extensions)
            {
                if (ext.IsConnected)
                {
                    SwitchKnobLEDFader(ext.ID);
                }
            }
            // Fader and ring changes happen only at counts 4 and 8, so they are spaced out, while
            // LED toggles are tried on every tick.
            if (CurrWorstTestCnt == 4)
            {
                foreach (D400E ext in CurrentDevice.Extensions)
                {
                    if (ext.IsConnected)
                    {
                        MoveFader(ext.ID);
                    }
                }
                SwitchRingLeds();
            }
            else if (CurrWorstTestCnt == 8)
            {
                // Count 8 moves faders again but leaves the rings alone.
                foreach (D400E ext in CurrentDevice.Extensions)
                {
                    if (ext.IsConnected)
                    {
                        MoveFader(ext.ID);
                    }
                }
            }
            // After count 8 the counter returns to 0, so the sequence is 0,1,...,8,0 and counts 4
            // and 8 come every 9 ticks.
            CurrWorstTestCnt++;
            if (CurrWorstTestCnt > 8)
            {
                CurrWorstTestCnt = 0;
            }
        }

        /// <summary>
        /// Picks one of four rings by InternalID (3, 5, 16 or 32) with ran.Next(4), and gives it a
        /// random value from ran.Next(127), which is 0..126 because the upper bound is excluded.
        /// </summary>
        private void SwitchRingLeds()
        {
            switch (ran.Next(4))
            {
                case 0:      //WheelLevel0
                    // First throws InvalidOperationException if lsRings has no ring with this
                    // InternalID, which would end the timer tick with an exception.
                    CurrentDevice.Transport.lsRings.First(x => x.InternalID == 3).CurrentValue = ran.Next(127);
                    break;
                case 1:      //WheelLevel1
                    CurrentDevice.Transport.lsRings.First(x => x.InternalID == 5).CurrentValue = ran.Next(127);
                    break;
                case 2:      //WheelLevel2
                    CurrentDevice.Transport.lsRings.First(x => x.InternalID == 16).CurrentValue = ran.Next(127);
                    break;
                case 3:      //PhonesVol
                    CurrentDevice.Transport.lsRings.First(x => x.InternalID == 32).CurrentValue = ran.Next(127);
                    break;
            }
        }

        /// <summary>
        /// Moves one randomly chosen fader out of eight on the given extension. exID is used
        /// directly as the index into Extensions.
        /// </summary>
        private void MoveFader(int exID)
        {
            switch (ran.Next(8))
            {
                case 0:
                    // ran.Next(4095) yields 0..4094 because the upper bound is excluded, so this
                    // test never sends a fader all the way to 4095.
                    CurrentDevice.Extensions[exID].Fader1Position = ran.Next(4095);
                    break;
                case 1:
                    CurrentDevice.Extensions[exID].Fader2Position = ran.Next(4095);
                    break;
                case 2:
                    CurrentDevice.Extensions[exID].Fader3Position = ran.Next(4095);
                    break;
                case 3:
                    CurrentDevice.Extensions[exID].Fader4Position = ran.Next(4095);
                    break;
                case 4:
                    CurrentDevice.Extensions[exID].Fader5Position = ran.Next(4095);
                    break;
                case 5:
                    CurrentDevice.Extensions[exID].Fader6Position = ran.Next(4095);
                    break;
                case 6:
                    CurrentDevice.Extensions[exID].Fader7Position = ran.Next(4095);
                    break;
                case 7:
                    CurrentDevice.Extensions[exID].Fader8Position = ran.Next(4095);
                    break;
            }
        }
        /// <summary>
        /// The array holds the last on/off state sent for each extension and note number, so note
        /// numbers must stay within 0..255.
        /// </summary>
        bool[,] switchState = new bool[8, 256];
        /// <summary>
        /// Flips the stored state for this extension and note, then sends a note-on whose value is
        /// 1 for on and 0 for off. exID and switchHex index switchState, so exID outside 0..7 or a
        /// note outside 0..255 throws IndexOutOfRangeException before anything is sent. Example:
        /// after a reset, note 121 goes false to true and sends 1, and the next toggle sends 0.
        /// </summary>
        private void ToggleSwitchLight(int switchHex, int exID = 0, bool fromButton = false, bool splashOnly = false)
        {
            switchState[exID, switchHex] = !switchState[exID, switchHex];
            // Convert.ToInt32 turns the new bool into 1 or 0, so the value sent always matches
            // what switchState now holds.
            CurrentDevice.SendMessage(MidiMessageType.NoteOn, switchHex, Convert.ToInt32(switchState[exID, switchHex]), 0, exID);
        }
        /// <summary>
        /// Sets the state directly instead of flipping it, so calling it twice with the same state
        /// sends the same value twice.
        /// </summary>
        private void TurnLight(int switchHex, int exID = 0, bool state = false)
        {
            switchState[exID, switchHex] = state;
            CurrentDevice.SendMessage(MidiMessageType.NoteOn, switchHex, Convert.ToInt32(switchState[exID, switchHex]), 0, exID);
        }

        /// <summary>
        /// Draws 0..255 but has only 21 case labels, so about 21 of every 256 ticks toggle one base
        /// LED and the rest do nothing. The labels are the incoming transport note numbers from the
        /// MIDI handler, and each is mapped to the LED note it toggles, for example button note 110
        /// to LED note 121.
        /// </summary>
        private void SwitchKnobLED()
        {
            // The range is much wider than the number of cases on purpose, so a hit is rare.
            // Widening or narrowing it changes how often LEDs change under load.
            int randomValue = ran.Next(256);
            switch (randomValue)
            {
                case 110://KnobD_TransportEQ_Touch 
                    ToggleSwitchLight(121);
                    break;
                case 77:
                    ToggleSwitchLight(124);
                    break;
                case 72:
                    ToggleSwitchLight(123);
                    break;
                case 66:
                    ToggleSwitchLight(111);
                    break;
                case 68:
                    ToggleSwitchLight(122);
                    break;
                case 83:
                    ToggleSwitchLight(127);
                    break;
                case 73:
                    ToggleSwitchLight(97);
                    break;
                case 78:
                    ToggleSwitchLight(98);
                    break;
                case 67:
                    ToggleSwitchLight(125);
                    break;
                case 82:
                    ToggleSwitchLight(126);
                    break;
                case 81:
                    ToggleSwitchLight(101);
                    break;
                case 76:
                    ToggleSwitchLight(100);
                    break;
                case 71:
                    ToggleSwitchLight(99);
                    break;
                case 64:
                    ToggleSwitchLight(113);
                    break;
                case 69:
                    ToggleSwitchLight(114);
                    break;
                case 74:
                    ToggleSwitchLight(115);
                    break;
                case 79:
                    ToggleSwitchLight(116);
                    break;
                case 65:
                    ToggleSwitchLight(117);
                    break;
                case 70:
                    ToggleSwitchLight(118);
                    break;
                case 75:
                    ToggleSwitchLight(119);
                    break;
                case 80:
                    ToggleSwitchLight(120);
                    break;
            }
        }
        /// <summary>
        /// Same scheme for the knob LEDs of one extension. The 24 labels 0..23 are the knob button
        /// notes from the handler, and each maps to an LED note in 160..191. About 24 of every 256
        /// calls toggle one LED on exID.
        /// </summary>
        private void SwitchKnobLEDFader(int exID)
        {
            switch (ran.Next(256))
            {
                case 6://KnobFaderD_1 
                    ToggleSwitchLight(189, exID, false, true);
                    break;
                case 5:
                    ToggleSwitchLight(177, exID, false, true);
                    break;
                case 4:
                    ToggleSwitchLight(186, exID, false, true);
                    break;
                case 2:
                    ToggleSwitchLight(179, exID, false, true);
                    break;
                case 15:
                    ToggleSwitchLight(169, exID, false, true);
                    break;
                case 17:
                    ToggleSwitchLight(172, exID, false, true);
                    break;
                case 13:
                    ToggleSwitchLight(160, exID, false, true);
                    break;
                case 11:
                    ToggleSwitchLight(162, exID, false, true);
                    break;
                case 1:
                    ToggleSwitchLight(190, exID, false, true);
                    break;
                case 0:
                    ToggleSwitchLight(178, exID, false, true);
                    break;
                case 3:
                    ToggleSwitchLight(185, exID, false, true);
                    break;
                case 19:
                    ToggleSwitchLight(180, exID, false, true);
                    break;
                case 16:
                    ToggleSwitchLight(170, exID, false, true);
                    break;
                case 14:
                    ToggleSwitchLight(173, exID, false, true);
                    break;
                case 12:
                    ToggleSwitchLight(161, exID, false, true);
                    break;
                case 10:
                    ToggleSwitchLight(164, exID, false, true);
                    break;
                case 7:
                    ToggleSwitchLight(191, exID, false, true);
                    break;
                case 9:
                    ToggleSwitchLight(176, exID, false, true);
                    break;
                case 8:
                    ToggleSwitchLight(184, exID, false, true);
                    break;
                case 18:
                    ToggleSwitchLight(181, exID, false, true);
                    break;
                case 20:
                    ToggleSwitchLight(168, exID, false, true);
                    break;
                case 21:
                    ToggleSwitchLight(171, exID, false, true);
                    break;
                case 22:
                    ToggleSwitchLight(175, exID, false, true);
                    break;
                case 23:
                    ToggleSwitchLight(163, exID, false, true);
                    break;
            }
        }

        /// <summary>
        /// Toggles all 24 knob LEDs of the active extension. Because each call flips the stored
        /// state, LEDs that are already lit (for example by the worst-case test) go dark, and a
        /// second click turns the whole set off again.
        /// </summary>
        private void BtnFaderLedsOn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //all fader leds on
            ToggleSwitchLight(189, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(177, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(186, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(179, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(169, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(172, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(160, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(162, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(190, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(178, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(185, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(180, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(170, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(173, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(161, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(164, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(191, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(176, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(184, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(181, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(168, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(171, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(175, CurrentDevice.ActiveExtension.ID, false, true);
            ToggleSwitchLight(163, CurrentDevice.ActiveExtension.ID, false, true);
        }

        /// <summary>
        /// Both calls light the whole transport section through the device's own methods.
        /// switchState is not updated, so later toggles do not know these LEDs are on.
        /// </summary>
        private void BtnTranspLedsOn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CurrentDevice.AllTransportLedRingsLedsOnIgnoreOptions();
            CurrentDevice.AllTransportTactLedsOnIgnoreOptions();
        }
        /// <summary>
        /// Builds the transport checklist of 66 entries: 21 transport buttons, 24 encoder entries,
        /// 2 jog, 15 shuttle and 4 pedal entries. Each name must match the string in the MIDI
        /// handler exactly, or that entry can never be cleared.
        /// </summary>
        private void CreateTestListT()
        {
            // Clearing first means pressing the button again starts over from a full list and
            // drops any earlier progress.
            lsFunctionTests.Clear();
            lsFunctionTests.Add(new FunctionToTest("Knob Transp EQShift"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp Assignable1"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp Assignable2"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp Magic"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp Loop"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp Metronome"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp SkipBack"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp SkipForward"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp BankRight"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp BankLeft"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp Rec"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp Play"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp Stop"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp 1"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp 2"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp 3"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp 4"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp 5"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp 6"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp 7"));
            lsFunctionTests.Add(new FunctionToTest("Knob Transp 8"));

            lsFunctionTests.Add(new FunctionToTest("Encoder Click EQ1"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Click EQ2"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Click EQ3"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Click EQ4"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Click Vol"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Click Pan"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Click Nor"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Click Sou"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Right EQ1"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Right EQ2"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Right EQ3"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Right EQ4"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Right Vol"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Right Pan"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Right Nor"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Right Sou"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Left EQ1"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Left EQ2"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Left EQ3"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Left EQ4"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Left Vol"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Left Pan"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Left Nor"));
            lsFunctionTests.Add(new FunctionToTest("Encoder Left Sou"));
            lsFunctionTests.Add(new FunctionToTest("Jog Left"));
            lsFunctionTests.Add(new FunctionToTest("Jog Right"));
            lsFunctionTests.Add(new FunctionToTest("Shuttle +7"));
            lsFunctionTests.Add(new FunctionToTest("Shuttle +6"));
            lsFunctionTests.Add(new FunctionToTest("Shuttle +5"));
            lsFunctionTests.Add(new FunctionToTest("Shuttle +4"));
            lsFunctionTests.Add(new FunctionToTest("Shuttle +3"));
            lsFunctionTests.Add(new FunctionToTest("Shuttle +2"));
            lsFunctionTests.Add(new FunctionToTest("Shuttle +1"));
            // The double space matches the handler's "Shuttle  0" exactly. Changing either one
            // alone would leave this entry impossible to clear.
            lsFunctionTests.Add(new FunctionToTest("Shuttle  0"));
            lsFunctionTests.Add(new FunctionToTest("Shuttle -1"));
            lsFunctionTests.Add(new FunctionToTest("Shuttle -2"));
            lsFunctionTests.Add(new FunctionToTest("Shuttle -3"));
            lsFunctionTests.Add(new FunctionToTest("Shuttle -4"));
            lsFunctionTests.Add(new FunctionToTest("Shuttle -5"));
            lsFunctionTests.Add(new FunctionToTest("Shuttle -6"));
            lsFunctionTests.Add(new FunctionToTest("Shuttle -7"));

            lsFunctionTests.Add(new FunctionToTest("Expression Max"));
            lsFunctionTests.Add(new FunctionToTest("Expression Min"));
            lsFunctionTests.Add(new FunctionToTest("Sustain Opened"));
            lsFunctionTests.Add(new FunctionToTest("Sustain Closed"));
            // Starting count for the counter text, which the handler then lowers by one per
            // removal.
            TxBEntriesCnt.Text = lsFunctionTests.Count.ToString();
        }

        /// <summary>
        /// Builds the fader checklist of 48 entries: 24 knob buttons on the strip, then 8 Max, 8
        /// Min and 8 Touch entries, one per fader.
        /// </summary>
        private void CreateTestListF()
        {
            lsFunctionTests.Clear();
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Left 1"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Left 2"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Left 3"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Left 4"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Left 5"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Left 6"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Left 7"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Left 8"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Right 1"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Right 2"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Right 3"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Right 4"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Right 5"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Right 6"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Right 7"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Right 8"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Lower 1"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Lower 2"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Lower 3"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Lower 4"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Lower 5"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Lower 6"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Lower 7"));
            lsFunctionTests.Add(new FunctionToTest("Knob Fader Lower 8"));
            lsFunctionTests.Add(new FunctionToTest("Fader Max 1"));
            lsFunctionTests.Add(new FunctionToTest("Fader Max 2"));
            lsFunctionTests.Add(new FunctionToTest("Fader Max 3"));
            lsFunctionTests.Add(new FunctionToTest("Fader Max 4"));
            lsFunctionTests.Add(new FunctionToTest("Fader Max 5"));
            lsFunctionTests.Add(new FunctionToTest("Fader Max 6"));
            lsFunctionTests.Add(new FunctionToTest("Fader Max 7"));
            lsFunctionTests.Add(new FunctionToTest("Fader Max 8"));
            lsFunctionTests.Add(new FunctionToTest("Fader Min 1"));
            lsFunctionTests.Add(new FunctionToTest("Fader Min 2"));
            lsFunctionTests.Add(new FunctionToTest("Fader Min 3"));
            lsFunctionTests.Add(new FunctionToTest("Fader Min 4"));
            lsFunctionTests.Add(new FunctionToTest("Fader Min 5"));
            lsFunctionTests.Add(new FunctionToTest("Fader Min 6"));
            lsFunctionTests.Add(new FunctionToTest("Fader Min 7"));
            lsFunctionTests.Add(new FunctionToTest("Fader Min 8"));
            lsFunctionTests.Add(new FunctionToTest("Fader Touch 1"));
            lsFunctionTests.Add(new FunctionToTest("Fader Touch 2"));
            lsFunctionTests.Add(new FunctionToTest("Fader Touch 3"));
            lsFunctionTests.Add(new FunctionToTest("Fader Touch 4"));
            lsFunctionTests.Add(new FunctionToTest("Fader Touch 5"));
            lsFunctionTests.Add(new FunctionToTest("Fader Touch 6"));
            lsFunctionTests.Add(new FunctionToTest("Fader Touch 7"));
            lsFunctionTests.Add(new FunctionToTest("Fader Touch 8"));

            // Shows 48 until the first matching message arrives.
            TxBEntriesCnt.Text = lsFunctionTests.Count.ToString();
        }

        /// <summary>
        /// Fills the transport list and only then sets the flag, so the handler starts matching
        /// against the new list.
        /// </summary>
        private void BtnResetFunctionTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CreateTestListT();
            FunctionTestRunning = true;

        }

        /// <summary>
        /// Gate read at the top of the MIDI handler. Set true by the two function-test buttons and
        /// set false when the list empties.
        /// </summary>
        bool FunctionTestRunning = false;
        /// <summary>
        /// Same as the transport button, but for the fader checklist.
        /// </summary>
        private void BtnResetFunctionTestF_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CreateTestListF();
            FunctionTestRunning = true;

        }
        /// <summary>
        /// Step of the fader sweep. -2 means start over, because each tick increments before
        /// acting, so the first acting step is -1.
        /// </summary>
        int faderFahrTestStep = 0;
        /// <summary>
        /// Restarting from -2 on every click means a click during a running sweep starts it again
        /// from the all-down step.
        /// </summary>
        private void BtnFaderFahr_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            faderFahrTestStep = -2;
            dtFaderFahrTest.Start();
        }

        /// <summary>
        /// One step of a 25-tick sweep on all eight extensions, 5 s at 200 ms. Step -1 sends every
        /// fader to 0. Steps 1..8 raise faders 1..8 to 4095 one per tick. Steps 12..19 lower them
        /// to 0 in the same order. Step 22 sends all to 2000, and step 24 restarts. Steps without a
        /// case leave the faders where they are.
        /// </summary>
        private void dtFaderFahrTest_Tick(object sender, EventArgs e)
        {
            int exID = 0;
            // Incrementing before the switch makes the tick that follows a -2 act as -1.
            faderFahrTestStep++;
            // Covers extension indexes 0..7 whether connected or not, unlike the worst-case test.
            // A case that changes faderFahrTestStep only takes effect in the first pass, since
            // later passes see the new value, which has no case.
            for (int i = 0; i < 8; i++)
            {
                exID = i;
                switch (faderFahrTestStep)
                {
                    // Start of each round: all 64 faders down, so every raise that follows is a
                    // full-travel move.
                    case -1:
                        CurrentDevice.Extensions[exID].Fader1Position = 0;
                        CurrentDevice.Extensions[exID].Fader2Position = 0;
                        CurrentDevice.Extensions[exID].Fader3Position = 0;
                        CurrentDevice.Extensions[exID].Fader4Position = 0;
                        CurrentDevice.Extensions[exID].Fader5Position = 0;
                        CurrentDevice.Extensions[exID].Fader6Position = 0;
                        CurrentDevice.Extensions[exID].Fader7Position = 0;
                        CurrentDevice.Extensions[exID].Fader8Position = 0;
                        break;
                    // One fader number per tick, applied to the same fader on every extension, so
                    // each column rises one after another across all modules.
                    case 1:
                        CurrentDevice.Extensions[exID].Fader1Position = 4095;
                        break;
                    case 2:
                        CurrentDevice.Extensions[exID].Fader2Position = 4095;
                        break;
                    case 3:
                        CurrentDevice.Extensions[exID].Fader3Position = 4095;
                        break;
                    case 4:
                        CurrentDevice.Extensions[exID].Fader4Position = 4095;
                        break;
                    case 5:
                        CurrentDevice.Extensions[exID].Fader5Position = 4095;
                        break;
                    case 6:
                        CurrentDevice.Extensions[exID].Fader6Position = 4095;
                        break;
                    case 7:
                        CurrentDevice.Extensions[exID].Fader7Position = 4095;
                        break;
                    case 8:
                        CurrentDevice.Extensions[exID].Fader8Position = 4095;
                        break;
                    // Moves step 9 on to 10, so the next tick is 11. That leaves the tick at 9 and
                    // the tick at 11 without a move before the lowering starts at 12.
                    case 9:
                        faderFahrTestStep++;
                        break;
                    // Lowering runs in the same order as raising, fader 1 first.
                    case 12:
                        CurrentDevice.Extensions[exID].Fader1Position = 0;
                        break;
                    case 13:
                        CurrentDevice.Extensions[exID].Fader2Position = 0;
                        break;
                    case 14:
                        CurrentDevice.Extensions[exID].Fader3Position = 0;
                        break;
                    case 15:
                        CurrentDevice.Extensions[exID].Fader4Position = 0;
                        break;
                    case 16:
                        CurrentDevice.Extensions[exID].Fader5Position = 0;
                        break;
                    case 17:
                        CurrentDevice.Extensions[exID].Fader6Position = 0;
                        break;
                    case 18:
                        CurrentDevice.Extensions[exID].Fader7Position = 0;
                        break;
                    case 19:
                        CurrentDevice.Extensions[exID].Fader8Position = 0;
                        break;
                    // Ends the round with every fader at the fixed middle-ish value 2000.
                    case 22:
                        AllFadersToPos(2000);
                        break;
                    // Setting -2 makes the next tick's increment land on -1, which sends all
                    // faders to 0 again and begins the next round.
                    case 24:
                        faderFahrTestStep = -2;
                        break;
                }
            }
        }
        /// <summary>
        /// Sets all eight faders on extension indexes 0..7, 64 in total, to the same value.
        /// Connection state is not checked.
        /// </summary>
        private void AllFadersToPos(int pos)
        {
            int exID = 0;
            for (int i = 0; i < 8; i++)
            {
                exID = i;
                CurrentDevice.Extensions[exID].Fader1Position = pos;
                CurrentDevice.Extensions[exID].Fader2Position = pos;
                CurrentDevice.Extensions[exID].Fader3Position = pos;
                CurrentDevice.Extensions[exID].Fader4Position = pos;
                CurrentDevice.Extensions[exID].Fader5Position = pos;
                CurrentDevice.Extensions[exID].Fader6Position = pos;
                CurrentDevice.Extensions[exID].Fader7Position = pos;
                CurrentDevice.Extensions[exID].Fader8Position = pos;
            }
        }

        /// <summary>
        /// Sends all 64 faders to the bottom of the 0..4095 range.
        /// </summary>
        private void BtnFaderNa_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            AllFadersToPos(0);
        }

        /// <summary>
        /// Sends all 64 faders to the top of the 0..4095 range.
        /// </summary>
        private void BtnNuff_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            AllFadersToPos(4095);
        }

        /// <summary>
        /// Toggles the sine test. countSin is kept, so a restart carries on from the current phase.
        /// </summary>
        private void BtnSinStartStop_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (dtFaderFahrSin.IsEnabled)
            {
                dtFaderFahrSin.Stop();
            }
            else
            {
                dtFaderFahrSin.Start();
            }
        }

        /// <summary>
        /// Phase in radians for the sine test. Each tick advances it by 0.1.
        /// </summary>
        double countSin = 0;
        /// <summary>
        /// Each tick sets every fader from a sine of the shared phase plus an offset for its place,
        /// and lights a column's knob LEDs while its fader is near the bottom.
        /// </summary>
        private void dtFaderFahrSin_Tick(object sender, EventArgs e)
        {
            countSin += 0.1;
            // Resets to 0 once the phase passes 2π. Counting up from 0.1, it reaches about 6.3 on
            // the 63rd tick and restarts, so one turn takes about 63 ticks, roughly 0.76 s at the
            // nominal 12 ms.
            if (countSin > Math.PI * 2)
            {
                countSin = 0;
            }
            // All 64 faders in this tick use the same phase value.
            double localcountSin = countSin;
            for (int i = 0; i <= 7; i++)
            {
                // The offset grows by 0.3 per fader and by 8*0.3=2.4 per extension, so the 64
                // faders form one continuous wave, 0.3 rad apart: fader 8 of extension 0 sits at
                // +2.1 and fader 1 of extension 1 at +2.4. Position is sin*2047+2048, so sin=1
                // gives 4095, sin=0 gives 2048 and sin=-1 gives 1. The int cast truncates toward
                // zero.
                CurrentDevice.Extensions[i].Fader1Position = (int)(Sin2(localcountSin + 0.0 + i * 8 * 0.3) * 2047 + 2048);
                CurrentDevice.Extensions[i].Fader2Position = (int)(Sin2(localcountSin + 0.3 + i * 8 * 0.3) * 2047 + 2048);
                CurrentDevice.Extensions[i].Fader3Position = (int)(Sin2(localcountSin + 0.6 + i * 8 * 0.3) * 2047 + 2048);
                CurrentDevice.Extensions[i].Fader4Position = (int)(Sin2(localcountSin + 0.9 + i * 8 * 0.3) * 2047 + 2048);
                CurrentDevice.Extensions[i].Fader5Position = (int)(Sin2(localcountSin + 1.2 + i * 8 * 0.3) * 2047 + 2048);
                CurrentDevice.Extensions[i].Fader6Position = (int)(Sin2(localcountSin + 1.5 + i * 8 * 0.3) * 2047 + 2048);
                CurrentDevice.Extensions[i].Fader7Position = (int)(Sin2(localcountSin + 1.8 + i * 8 * 0.3) * 2047 + 2048);
                CurrentDevice.Extensions[i].Fader8Position = (int)(Sin2(localcountSin + 2.1 + i * 8 * 0.3) * 2047 + 2048);
                // && binds tighter than ||, so the condition means below 200 while the LED is off,
                // or 200 and above while it is on. Toggling in either case keeps the knob LEDs lit
                // only while the fader is under 200. Only the Left state is read, so the Lower and
                // Right LEDs rely on always being toggled together with it.
                if (CurrentDevice.Extensions[i].Fader1Position < 200 && CurrentDevice.Extensions[i].KnobsLeftsIsOn[0] == false || CurrentDevice.Extensions[i].Fader1Position >= 200 && CurrentDevice.Extensions[i].KnobsLeftsIsOn[0] == true)
                {
                    // The three note numbers per column match the Lower, Right and Left LEDs that
                    // SwitchKnobLEDFader uses for the same column: 191, 190 and 189 for column 1.
                    CurrentDevice.Extensions[i].ToggleKnobsLowersIsOn(0, 191);
                    CurrentDevice.Extensions[i].ToggleKnobsRightsIsOn(0, 190);
                    CurrentDevice.Extensions[i].ToggleKnobsLeftsIsOn(0, 189);
                }
                if (CurrentDevice.Extensions[i].Fader2Position < 200 && CurrentDevice.Extensions[i].KnobsLeftsIsOn[1] == false || CurrentDevice.Extensions[i].Fader2Position >= 200 && CurrentDevice.Extensions[i].KnobsLeftsIsOn[1] == true)
                {
                    CurrentDevice.Extensions[i].ToggleKnobsLowersIsOn(1, 176);
                    CurrentDevice.Extensions[i].ToggleKnobsRightsIsOn(1, 178);
                    CurrentDevice.Extensions[i].ToggleKnobsLeftsIsOn(1, 177);
                }
                if (CurrentDevice.Extensions[i].Fader3Position < 200 && CurrentDevice.Extensions[i].KnobsLeftsIsOn[2] == false || CurrentDevice.Extensions[i].Fader3Position >= 200 && CurrentDevice.Extensions[i].KnobsLeftsIsOn[2] == true)
                {
                    CurrentDevice.Extensions[i].ToggleKnobsLowersIsOn(2, 184);
                    CurrentDevice.Extensions[i].ToggleKnobsRightsIsOn(2, 185);
                    CurrentDevice.Extensions[i].ToggleKnobsLeftsIsOn(2, 186);
                }
                if (CurrentDevice.Extensions[i].Fader4Position < 200 && CurrentDevice.Extensions[i].KnobsLeftsIsOn[3] == false || CurrentDevice.Extensions[i].Fader4Position >= 200 && CurrentDevice.Extensions[i].KnobsLeftsIsOn[3] == true)
                {
                    CurrentDevice.Extensions[i].ToggleKnobsLowersIsOn(3, 181);
                    CurrentDevice.Extensions[i].ToggleKnobsRightsIsOn(3, 180);
                    CurrentDevice.Extensions[i].ToggleKnobsLeftsIsOn(3, 179);
                }
                if (CurrentDevice.Extensions[i].Fader5Position < 200 && CurrentDevice.Extensions[i].KnobsLeftsIsOn[4] == false || CurrentDevice.Extensions[i].Fader5Position >= 200 && CurrentDevice.Extensions[i].KnobsLeftsIsOn[4] == true)
                {
                    CurrentDevice.Extensions[i].ToggleKnobsLowersIsOn(4, 168);
                    CurrentDevice.Extensions[i].ToggleKnobsRightsIsOn(4, 170);
                    CurrentDevice.Extensions[i].ToggleKnobsLeftsIsOn(4, 169);
                }
                if (CurrentDevice.Extensions[i].Fader6Position < 200 && CurrentDevice.Extensions[i].KnobsLeftsIsOn[5] == false || CurrentDevice.Extensions[i].Fader6Position >= 200 && CurrentDevice.Extensions[i].KnobsLeftsIsOn[5] == true)
                {
                    CurrentDevice.Extensions[i].ToggleKnobsLowersIsOn(5, 171);
                    CurrentDevice.Extensions[i].ToggleKnobsRightsIsOn(5, 173);
                    CurrentDevice.Extensions[i].ToggleKnobsLeftsIsOn(5, 172);
                }
                if (CurrentDevice.Extensions[i].Fader7Position < 200 && CurrentDevice.Extensions[i].KnobsLeftsIsOn[6] == false || CurrentDevice.Extensions[i].Fader7Position >= 200 && CurrentDevice.Extensions[i].KnobsLeftsIsOn[6] == true)
                {
                    CurrentDevice.Extensions[i].ToggleKnobsLowersIsOn(6, 175);
                    CurrentDevice.Extensions[i].ToggleKnobsRightsIsOn(6, 161);
                    CurrentDevice.Extensions[i].ToggleKnobsLeftsIsOn(6, 160);
                }
                if (CurrentDevice.Extensions[i].Fader8Position < 200 && CurrentDevice.Extensions[i].KnobsLeftsIsOn[7] == false || CurrentDevice.Extensions[i].Fader8Position >= 200 && CurrentDevice.Extensions[i].KnobsLeftsIsOn[7] == true)
                {
                    CurrentDevice.Extensions[i].ToggleKnobsLowersIsOn(7, 163);
                    CurrentDevice.Extensions[i].ToggleKnobsRightsIsOn(7, 164);
                    CurrentDevice.Extensions[i].ToggleKnobsLeftsIsOn(7, 162);
                }
            }
        }

        /// <summary>
        /// Subtracts 2π once when the angle is above it. Because Math.Sin is periodic, the result
        /// equals Math.Sin(num) apart from rounding. Arguments here reach about 25 rad, which is
        /// still above 2π after one subtraction, and Math.Sin accepts them.
        /// </summary>
        private double Sin2(Double num)
        {
            if (num > (Math.PI * 2))
            {
                num -= (Math.PI * 2);
            }
            return Math.Sin(num);
        }

        /// <summary>
        /// Toggles the ring test. ledRingTestPos is kept, so a restart continues from the position
        /// where the ring stopped.
        /// </summary>
        private void BtnLedRingTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (dtLedRingTest.IsEnabled)
            {
                dtLedRingTest.Stop();
            }
            else
            {
                dtLedRingTest.Start();
            }
        }
    }
}
