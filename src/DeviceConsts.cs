/*
 * Gathers byte codes under D400Consts as named constants: module IDs, switch states, the preset
 * count, knob and LED IDs for faders and transport controls, encoder and shuttle IDs, LED ring
 * options and encoder send modes. Nothing here runs; other code reads these bytes, for example
 * EncoderDialog matching ring element IDs against the IDEncoder values. Several groups are built
 * from a related group by a fixed offset, which the comments below trace with numbers.
 */
namespace DradeTia
{
    /// <summary>
    /// Holds only the nested D400Consts class; its own constructor does nothing.
    /// </summary>
    public class DeviceConsts
    {
        public DeviceConsts()
        {
        }

        /// <summary>
        /// Values are unique only within a group, not across the class: IDKnobTouch1 and
        /// IDEncoderFreq1 are both 0x30, IDLedTranspPlay and IDKnobTranspDblPlay are both 0x64, so
        /// code that switches on these bytes has to know which group an ID belongs to before
        /// comparing.
        /// </summary>
        public class D400Consts
        {
            /// <summary>
            /// The four transport IDs 0x1–0x4 and the three fader IDs 0x5–0x7 share no value, so
            /// together they cover 1 to 7 once each.
            /// </summary>
            public const byte TransportUSBID = 0x1;
            public const byte TransportMainID = 0x2;
            public const byte TransportSlaveID = 0x3;
            public const byte TransportSlaveEQID = 0x4;

            public const byte FaderMainID = 0x5;
            public const byte FaderSlaveLeftID = 0x6;
            public const byte FaderSlaveRightID = 0x7;

            /// <summary>
            /// Pressed and released use 0x2 and 0x1, so a zero byte matches neither state.
            /// </summary>
            public const byte SwitchIsPressed = 0x2;
            public const byte SwitchIsReleased = 0x1;

            public const byte PresetCount = 0x0F;

            /// <summary>
            /// Touch IDs run 0x30–0x37 in order; adding 8 gives the click IDs
            /// IDKnobEncoderClickNorth1 to IDKnobEncoderClickSouth8 at 0x38–0x3F, e.g. IDKnobTouch5
            /// 0x34 + 8 = 0x3C = IDKnobEncoderClickSouth5.
            /// </summary>
            public const byte IDKnobTouch1 = 0x30;
            public const byte IDKnobTouch2 = 0x31;
            public const byte IDKnobTouch3 = 0x32;
            public const byte IDKnobTouch4 = 0x33;
            public const byte IDKnobTouch5 = 0x34;
            public const byte IDKnobTouch6 = 0x35;
            public const byte IDKnobTouch7 = 0x36;
            public const byte IDKnobTouch8 = 0x37;

            /// <summary>
            /// Each double fader ID is the single fader ID of the same name plus 0x18:
            /// IDKnobFaderRight1 0x1 + 0x18 = 0x19, IDKnobFaderLower4 0x12 + 0x18 = 0x2A. The 24
            /// double IDs cover 0x18–0x2F once each.
            /// </summary>
            public const byte IDKnobFaderDblRight1 = 0x19;
            public const byte IDKnobFaderDblRight2 = 0x18;
            public const byte IDKnobFaderDblRight3 = 0x1b;
            public const byte IDKnobFaderDblRight4 = 0x2b;
            public const byte IDKnobFaderDblRight5 = 0x28;
            public const byte IDKnobFaderDblRight6 = 0x26;
            public const byte IDKnobFaderDblRight7 = 0x24;
            public const byte IDKnobFaderDblRight8 = 0x22;

            public const byte IDKnobFaderDblLeft1 = 0x1E;
            public const byte IDKnobFaderDblLeft2 = 0x1D;
            public const byte IDKnobFaderDblLeft3 = 0x1C;
            public const byte IDKnobFaderDblLeft4 = 0x1A;
            public const byte IDKnobFaderDblLeft5 = 0x27;
            public const byte IDKnobFaderDblLeft6 = 0x29;
            public const byte IDKnobFaderDblLeft7 = 0x25;
            public const byte IDKnobFaderDblLeft8 = 0x23;

            public const byte IDKnobFaderDblLower1 = 0x1F;
            public const byte IDKnobFaderDblLower2 = 0x21;
            public const byte IDKnobFaderDblLower3 = 0x20;
            public const byte IDKnobFaderDblLower4 = 0x2A;
            public const byte IDKnobFaderDblLower5 = 0x2c;
            public const byte IDKnobFaderDblLower6 = 0x2d;
            public const byte IDKnobFaderDblLower7 = 0x2e;
            public const byte IDKnobFaderDblLower8 = 0x2F;

            /// <summary>
            /// The 24 single fader knob IDs (Right, Left, Lower, 1–8) cover 0x00–0x17 once each,
            /// but not in position order: Right2 is 0 while Right1 is 0x1.
            /// </summary>
            public const byte IDKnobFaderRight1 = 0x1;
            public const byte IDKnobFaderRight2 = 0;
            public const byte IDKnobFaderRight3 = 0x3;
            public const byte IDKnobFaderRight4 = 0x13;
            public const byte IDKnobFaderRight5 = 0x10;
            public const byte IDKnobFaderRight6 = 0x0E;
            public const byte IDKnobFaderRight7 = 0x0C;
            public const byte IDKnobFaderRight8 = 0x0A;

            public const byte IDKnobFaderLeft1 = 0x06;
            public const byte IDKnobFaderLeft2 = 0x05;
            public const byte IDKnobFaderLeft3 = 0x04;
            public const byte IDKnobFaderLeft4 = 0x02;
            public const byte IDKnobFaderLeft5 = 0x0F;
            public const byte IDKnobFaderLeft6 = 0x11;
            public const byte IDKnobFaderLeft7 = 0x0D;
            public const byte IDKnobFaderLeft8 = 0x0B;

            public const byte IDKnobFaderLower1 = 0x07;
            public const byte IDKnobFaderLower2 = 0x09;
            public const byte IDKnobFaderLower3 = 0x08;
            public const byte IDKnobFaderLower4 = 0x12;
            public const byte IDKnobFaderLower5 = 0x14;
            public const byte IDKnobFaderLower6 = 0x15;
            public const byte IDKnobFaderLower7 = 0x16;
            public const byte IDKnobFaderLower8 = 0x17;

            /// <summary>
            /// The 24 fader LED IDs are all distinct and lie between 0xA0 and 0xBF, clear of the
            /// fader knob range; within each row they are not in sequence.
            /// </summary>
            public const byte IDLedFaderRight1 = 0xBE;
            public const byte IDLedFaderRight2 = 0xB2;
            public const byte IDLedFaderRight3 = 0xB9;
            public const byte IDLedFaderRight4 = 0xB4;
            public const byte IDLedFaderRight5 = 0xAA;
            public const byte IDLedFaderRight6 = 0xAD;
            public const byte IDLedFaderRight7 = 0xA1;
            public const byte IDLedFaderRight8 = 0xA4;

            public const byte IDLedFaderLeft1 = 0xBD;
            public const byte IDLedFaderLeft2 = 0xB1;
            public const byte IDLedFaderLeft3 = 0xBA;
            public const byte IDLedFaderLeft4 = 0xB3;
            public const byte IDLedFaderLeft5 = 0xA9;
            public const byte IDLedFaderLeft6 = 0xAC;
            public const byte IDLedFaderLeft7 = 0xA0;
            public const byte IDLedFaderLeft8 = 0xA2;

            public const byte IDLedFaderLower1 = 0xBF;
            public const byte IDLedFaderLower2 = 0xB0;
            public const byte IDLedFaderLower3 = 0xB8;
            public const byte IDLedFaderLower4 = 0xB5;
            public const byte IDLedFaderLower5 = 0xA8;
            public const byte IDLedFaderLower6 = 0xAB;
            public const byte IDLedFaderLower7 = 0xAF;
            public const byte IDLedFaderLower8 = 0xA3;

            /// <summary>
            /// Transport LED IDs lie in 0x61–0x7F, with LEDs 1–8 consecutive at 0x71–0x78; these
            /// bytes reuse values found among the knob IDs, e.g. 0x7C here and
            /// IDKnobEncoderClickDblEQ1.
            /// </summary>
            public const byte IDLedTranspAssignable1 = 0x7C;
            public const byte IDLedTranspAssignable2 = 0x7B;
            public const byte IDLedTranspSkipBack = 0x61;
            public const byte IDLedTranspSkipForward = 0x62;
            public const byte IDLedTranspEQShift = 0x79;
            public const byte IDLedTranspLoop = 0x7A;
            public const byte IDLedTranspStop = 0x63;
            public const byte IDLedTranspPlay = 0x64;
            public const byte IDLedTranspRec = 0x65;
            public const byte IDLedTranspMetronome = 0x7F;
            public const byte IDLedTranspBankRight = 0x7D;
            public const byte IDLedTranspBankLeft = 0x7E;
            public const byte IDLedTransp1 = 0x71;
            public const byte IDLedTransp2 = 0x72;
            public const byte IDLedTransp3 = 0x73;
            public const byte IDLedTransp4 = 0x74;
            public const byte IDLedTransp5 = 0x75;
            public const byte IDLedTransp6 = 0x76;
            public const byte IDLedTransp7 = 0x77;
            public const byte IDLedTransp8 = 0x78;
            public const byte IDLedTranspMagic = 0x6F;

            /// <summary>
            /// Numbered transport knobs step by 5: 1–4 are 0x40, 0x45, 0x4A, 0x4F and 5–8 are 0x41,
            /// 0x46, 0x4B, 0x50.
            /// </summary>
            public const byte IDKnobTranspAssignable1 = 0x4D;
            public const byte IDKnobTranspAssignable2 = 0x48;
            public const byte IDKnobTranspSkipBack = 0x49;
            public const byte IDKnobTranspSkipForward = 0x4E;
            public const byte IDKnobTranspMagic = 0x42;
            public const byte IDKnobTranspLoop = 0x44;
            public const byte IDKnobTranspStop = 0x47;
            public const byte IDKnobTranspPlay = 0x4C;
            public const byte IDKnobTranspRec = 0x51;
            public const byte IDKnobTranspMetronome = 0x53;
            public const byte IDKnobTranspEQShift = 0x6E;
            public const byte IDKnobTranspBankRight = 0x43;
            public const byte IDKnobTranspBankLeft = 0x52;
            public const byte IDKnobTransp1 = 0x40;
            public const byte IDKnobTransp2 = 0x45;
            public const byte IDKnobTransp3 = 0x4A;
            public const byte IDKnobTransp4 = 0x4F;
            public const byte IDKnobTransp5 = 0x41;
            public const byte IDKnobTransp6 = 0x46;
            public const byte IDKnobTransp7 = 0x4B;
            public const byte IDKnobTransp8 = 0x50;
            public const byte IDKnobSustainPedal = 0x6C;
            public const byte IDKnobJogLeft = 0x55;
            public const byte IDKnobJogRight = 0x6F;

            /// <summary>
            /// Each double transport ID is its single counterpart plus 0x18 (IDKnobTranspPlay 0x4C
            /// + 0x18 = 0x64) for every pair except EQShift, whose single value is 0x6E and double
            /// 0x54.
            /// </summary>
            public const byte IDKnobTranspDblAssignable1 = 0x65;
            public const byte IDKnobTranspDblAssignable2 = 0x60;
            public const byte IDKnobTranspDblSkipBack = 0x61;
            public const byte IDKnobTranspDblSkipForward = 0x66;
            public const byte IDKnobTranspDblMagic = 0x5A;
            public const byte IDKnobTranspDblLoop = 0x5C;
            public const byte IDKnobTranspDblStop = 0x5F;
            public const byte IDKnobTranspDblPlay = 0x64;
            public const byte IDKnobTranspDblRec = 0x69;
            public const byte IDKnobTranspDblMetronome = 0x6B;
            public const byte IDKnobTranspDblEQShift = 0x54;
            public const byte IDKnobTranspDblBankRight = 0x5B;
            public const byte IDKnobTranspDblBankLeft = 0x6A;
            public const byte IDKnobTranspDbl1 = 0x58;
            public const byte IDKnobTranspDbl2 = 0x5D;
            public const byte IDKnobTranspDbl3 = 0x62;
            public const byte IDKnobTranspDbl4 = 0x67;
            public const byte IDKnobTranspDbl5 = 0x59;
            public const byte IDKnobTranspDbl6 = 0x5E;
            public const byte IDKnobTranspDbl7 = 0x63;
            public const byte IDKnobTranspDbl8 = 0x68;

            /// <summary>
            /// Single clicks for EQ1–4, Vol, Pan, North and South fill 0x70–0x77.
            /// </summary>
            public const byte IDKnobEncoderClickEQ1 = 0x74;
            public const byte IDKnobEncoderClickEQ2 = 0x75;
            public const byte IDKnobEncoderClickEQ3 = 0x76;
            public const byte IDKnobEncoderClickEQ4 = 0x77;
            public const byte IDKnobEncoderClickVol = 0x70;
            public const byte IDKnobEncoderClickPan = 0x71;

            public const byte IDKnobEncoderClickNorth1 = 0x38;
            public const byte IDKnobEncoderClickNorth2 = 0x39;
            public const byte IDKnobEncoderClickNorth3 = 0x3A;
            public const byte IDKnobEncoderClickNorth4 = 0x3B;
            public const byte IDKnobEncoderClickSouth5 = 0x3C;
            public const byte IDKnobEncoderClickSouth6 = 0x3D;
            public const byte IDKnobEncoderClickSouth7 = 0x3E;
            public const byte IDKnobEncoderClickSouth8 = 0x3F;

            public const byte IDKnobEncoderClickNorth = 0x72;
            public const byte IDKnobEncoderClickSouth = 0x73;

            /// <summary>
            /// Each double-click ID is its single-click ID plus 8, e.g. Vol 0x70 and DblVol 0x78,
            /// EQ4 0x77 and DblEQ4 0x7F.
            /// </summary>
            public const byte IDKnobEncoderClickDblEQ1 = 0x7C;
            public const byte IDKnobEncoderClickDblEQ2 = 0x7D;
            public const byte IDKnobEncoderClickDblEQ3 = 0x7E;
            public const byte IDKnobEncoderClickDblEQ4 = 0x7F;
            public const byte IDKnobEncoderClickDblVol = 0x78;
            public const byte IDKnobEncoderClickDblPan = 0x79;
            public const byte IDKnobEncoderClickDblNorth = 0x7A;
            public const byte IDKnobEncoderClickDblSouth = 0x7B;

            /// <summary>
            /// Shuttle IDs centre on M0 at 0x88: Rn is 0x88 minus n and Fn is 0x88 plus n, so R7 is
            /// 0x81 and F7 is 0x8F, fifteen consecutive values.
            /// </summary>
            public const byte IDKnobShuttleR7 = 0x81;
            public const byte IDKnobShuttleR6 = 0x82;
            public const byte IDKnobShuttleR5 = 0x83;
            public const byte IDKnobShuttleR4 = 0x84;
            public const byte IDKnobShuttleR3 = 0x85;
            public const byte IDKnobShuttleR2 = 0x86;
            public const byte IDKnobShuttleR1 = 0x87;
            public const byte IDKnobShuttleM0 = 0x88;
            public const byte IDKnobShuttleF1 = 0x89;
            public const byte IDKnobShuttleF2 = 0x8A;
            public const byte IDKnobShuttleF3 = 0x8B;
            public const byte IDKnobShuttleF4 = 0x8C;
            public const byte IDKnobShuttleF5 = 0x8D;
            public const byte IDKnobShuttleF6 = 0x8E;
            public const byte IDKnobShuttleF7 = 0x8F;

            /// <summary>
            /// Freq and Gain alternate from 0x30, Freq n at 0x30 + 2(n−1) and Gain n one higher,
            /// then Width 1–4 follow at 0x38–0x3B. EncoderDialog uses the four Gain IDs to choose
            /// bits of a shortcut byte.
            /// </summary>
            public const byte IDEncoderFreq1 = 0x30;
            public const byte IDEncoderGain1 = 0x31;
            public const byte IDEncoderFreq2 = 0x32;
            public const byte IDEncoderGain2 = 0x33;
            public const byte IDEncoderFreq3 = 0x34;
            public const byte IDEncoderGain3 = 0x35;
            public const byte IDEncoderFreq4 = 0x36;
            public const byte IDEncoderGain4 = 0x37;
            public const byte IDEncoderWidth1 = 0x38;
            public const byte IDEncoderWidth2 = 0x39;
            public const byte IDEncoderWidth3 = 0x3A;
            public const byte IDEncoderWidth4 = 0x3B;
            /// <summary>
            /// The single-byte encoder IDs 0x01–0x08 are distinct; EncoderDialog writes ring modes
            /// only for VolUp, VolDown, PanUp and PanDown, 0x03–0x06.
            /// </summary>
            public const byte IDEncoderVolUp = 0x03;
            public const byte IDEncoderVolDown = 0x04;
            public const byte IDEncoderVolAsFaderDmy = 0x08;
            public const byte IDEncoderPanUp = 0x05;
            public const byte IDEncoderPanDown = 0x06;
            public const byte IDEncoderShuttle = 0x02;
            public const byte IDEncoderJog = 0x01;
            public const byte IDExpreschnPedal = 0x07;

            /// <summary>
            /// The high nibble separates A1 (0x1_) from A2 (0x2_) and the low nibble is e minus
            /// one, so IDEncoderA2e3 is 0x22; EncoderDialog maps all eight to ring mode bytes at ID
            /// + 0x3B0.
            /// </summary>
            public const byte IDEncoderA1e1 = 0x10;
            public const byte IDEncoderA1e2 = 0x11;
            public const byte IDEncoderA1e3 = 0x12;
            public const byte IDEncoderA1e4 = 0x13;
            public const byte IDEncoderA2e1 = 0x20;
            public const byte IDEncoderA2e2 = 0x21;
            public const byte IDEncoderA2e3 = 0x22;
            public const byte IDEncoderA2e4 = 0x23;

            /// <summary>
            /// Options come in half/full pairs for Normal, Pan and Width, numbered 0x01–0x06 with
            /// the half step odd and the full step even.
            /// </summary>
            public const byte LedRingOptionHalfStepNormal = 0x01;
            public const byte LedRingOptionFullStepNormal = 0x02;
            public const byte LedRingOptionHalfStepPan = 0x03;
            public const byte LedRingOptionFullStepPan = 0x04;
            public const byte LedRingOptionHalfStepWidth = 0x05;
            public const byte LedRingOptionFullStepWidth = 0x06;

            /// <summary>
            /// Three modes numbered 0x01–0x03, so each value fits in two bits.
            /// </summary>
            public const byte EncoderSendModeNormal = 0x01;
            public const byte EncoderSendModeMackie = 0x02;
            public const byte EncoderSendModeAbsolut = 0x03;
        }
    }
}
