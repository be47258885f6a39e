namespace garlanix.hidppio
{
    /// <summary>
    /// Where a device answers: RECEIVER (0xFF) is a receiver itself or a corded device on its own
    /// interface; 1..6 are the devices paired to a receiver.
    /// </summary>
    public enum HidppDeviceIndex : byte
    {
        DEVICE_1 = 0x01,
        DEVICE_2 = 0x02,
        DEVICE_3 = 0x03,
        DEVICE_4 = 0x04,
        DEVICE_5 = 0x05,
        DEVICE_6 = 0x06,
        RECEIVER = 0xFF
    }

    /// <summary>
    /// The device type that feature 0x0005 reports.
    /// </summary>
    public enum HidppDeviceType : byte
    {
        KEYBOARD = 0,
        REMOTE_CONTROL = 1,
        NUMPAD = 2,
        MOUSE = 3,
        TRACKPAD = 4,
        TRACKBALL = 5,
        PRESENTER = 6,
        RECEIVER = 7
    }

    /// <summary>
    /// Mouse button bits, as a remapped button carries them.
    /// </summary>
    public enum MouseButton : uint
    {
        PrimaryButton = 1,
        SecondaryButton = 2,
        MiddleButton = 4,
        BackButton = 8,
        ForwardButton = 16
    }
}
