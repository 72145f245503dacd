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
	/// Values start at 1, so an uninitialized field (0) matches no named member.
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
	/// NoteOn, NoteOff, PitchBend and Controller equal the upper nibble of the MIDI status byte, so
	/// 9 gives 0x90 to 0x9F across the 16 channels. Renumbering them changes every status byte they
	/// build.
	/// </summary>
	public enum MidiMessageType
	{
		NoteOn = 9,
		NoteOff = 8,
		PitchBend = 14,
		Controller = 11,
		SysEx = 4
	}

	public enum MidiMessageTypeKnob
	{
		NoteOn = 9,
		NoteOff = 8,
		Controller = 11
	}

	/// <summary>
	/// No member is 0, so default(RingLedMode) is unnamed.
	/// </summary>
	public enum RingLedMode
	{
		NormalFullStep = 2,
		NormalHalfStep = 1,
		PanFullStep = 4,
		PanHalfStep = 3
	}
}
