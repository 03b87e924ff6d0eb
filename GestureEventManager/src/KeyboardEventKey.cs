namespace GestureEventManager
{
    /// <summary>
    /// Keys the keyboard events press, with their Windows virtual-key codes.
    /// </summary>
    public enum KeyboardEventKey : ushort
    {
        VK_SHIFT = 0x10,
        VK_CONTROL = 0x11,
        VK_ESCAPE = 0x1B,
        VK_DOWN = 0x28,
        VK_C = 0x43,
        VK_M = 0x4D,
        VK_V = 0x56,
        VK_Y = 0x59,
        VK_LWIN = 0x5B,
        VK_VOLUME_MUTE = 0xAD,
        VK_MEDIA_PLAY_PAUSE = 0xB3,
        VK_LAUNCH_MAIL = 0xB4
    }
}
