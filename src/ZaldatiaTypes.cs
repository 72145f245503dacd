/*
 * Shared enums for LED button states, connection and firmware-update progress, the unit's MIDI
 * numbers, flash bank ids, EQ and encoder modes, and help placement. Several take their values
 * from DeviceConsts.D400Consts or from MIDI status codes rather than counting from zero.
 */
namespace DradeTia
{
	public enum ButtonState
	{
		Off,
		On,
		Blinking
	}

	public enum ConnectionState
	{
		Connected,
		WaitingForDevice,
		Connecting,
		Disconnected,
		ConnectionLost,
		Occupied,
		PotentiallyConnected,
		Error
	}

	/// <summary>
	/// None is the first member and so equals 0, the value a field of this type holds before
	/// anything is assigned.
	/// </summary>
	public enum CurrentFirmwareUpdateState
	{
		None,
		WaitingForUpdatePress,
		WaitingForUpdateMode,
		WaitingForDelete,
		WaitingForWrite,
		WaitingForRead,
		WaitingForReadAdmin,
		WaitingForCheck,
		WaitingForNormalMode
	}

	/// <summary>
	/// The EQ encoders' MIDI numbers as they arrive from the unit: turns come as controllers, a
	/// click (toggle the band) and a double click (step its mode) as notes.
	/// </summary>
	public enum D400MidiIn : byte
	{
		/// <summary>
		/// Each value is copied from a D400Consts constant, so editing a constant there changes
		/// which incoming number matches here; two equal constants would give two names one value.
		/// </summary>
		Filter1Freq = DeviceConsts.D400Consts.IDEncoderFreq1,
		Filter1Gain = DeviceConsts.D400Consts.IDEncoderGain1,
		Filter1Width = DeviceConsts.D400Consts.IDEncoderWidth1,
		Filter1Toggle = DeviceConsts.D400Consts.IDKnobEncoderClickEQ1,
		Filter1Mode = DeviceConsts.D400Consts.IDKnobEncoderClickDblEQ1,
		Filter2Freq = DeviceConsts.D400Consts.IDEncoderFreq2,
		Filter2Gain = DeviceConsts.D400Consts.IDEncoderGain2,
		Filter2Width = DeviceConsts.D400Consts.IDEncoderWidth2,
		Filter2Toggle = DeviceConsts.D400Consts.IDKnobEncoderClickEQ2,
		Filter2Mode = DeviceConsts.D400Consts.IDKnobEncoderClickDblEQ2,
		Filter3Freq = DeviceConsts.D400Consts.IDEncoderFreq3,
		Filter3Gain = DeviceConsts.D400Consts.IDEncoderGain3,
		Filter3Width = DeviceConsts.D400Consts.IDEncoderWidth3,
		Filter3Toggle = DeviceConsts.D400Consts.IDKnobEncoderClickEQ3,
		Filter3Mode = DeviceConsts.D400Consts.IDKnobEncoderClickDblEQ3,
		Filter4Freq = DeviceConsts.D400Consts.IDEncoderFreq4,
		Filter4Gain = DeviceConsts.D400Consts.IDEncoderGain4,
		Filter4Width = DeviceConsts.D400Consts.IDEncoderWidth4,
		Filter4Toggle = DeviceConsts.D400Consts.IDKnobEncoderClickEQ4,
		Filter4Mode = DeviceConsts.D400Consts.IDKnobEncoderClickDblEQ4
	}

	/// <summary>
	/// Members count from 0, so FlashBank1Start is 0, FlashBank15Start is 14 and
	/// FlashBankSettingsStart is 17.
	/// </summary>
	public enum DataBankID
	{
		FlashBank1Start,
		FlashBank2Start,
		FlashBank3Start,
		FlashBank4Start,
		FlashBank5Start,
		FlashBank6Start,
		FlashBank7Start,
		FlashBank8Start,
		FlashBank9Start,
		FlashBank10Start,
		FlashBank11Start,
		FlashBank12Start,
		FlashBank13Start,
		FlashBank14Start,
		FlashBank15Start,
		FlashBankLowSettingsStart,
		FlashBankPresetNamesStart,
		FlashBankSettingsStart
	}

	public enum EQMode
	{
		Parametric,
		HighPass,
		LowPass
	}

	/// <summary>
	/// Numbering starts at 1, so a default 0 matches no member.
	/// </summary>
	public enum EncoderSendMode
	{
		Normal = 1,
		Mackie = 2,
		Absolute = 3
	}

	public enum HelpPosition
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}

	/// <summary>
	/// The velocity byte of a key's note.
	/// </summary>
	public enum MidiDataType : byte
	{
		Press = DeviceConsts.D400Consts.SwitchIsPressed
	}

	/// <summary>
	/// NoteOff 8, NoteOn 9, Controller 11 and PitchBend 14 equal the high nibble of the MIDI status
	/// byte, for example 0x9n for a note on.
	/// </summary>
	public enum MidiMessageType
	{
		NoteOn = 9,
		NoteOff = 8,
		PitchBend = 14,
		Controller = 11,
		SysEx = 4
	}

	/// <summary>
	/// Shares values with MidiMessageType, so a cast between the two keeps these three meanings.
	/// </summary>
	public enum MidiMessageTypeKnob
	{
		NoteOn = 9,
		NoteOff = 8,
		Controller = 11
	}

	/// <summary>
	/// Each full-step value is its half-step value plus one.
	/// </summary>
	public enum RingLedMode
	{
		NormalFullStep = 2,
		NormalHalfStep = 1,
		PanFullStep = 4,
		PanHalfStep = 3
	}
}
