/// <summary>
/// Five sound types; GeneralSound is 0 and the default, with no Length member.
/// </summary>
public enum SoundType
{
    GeneralSound,
    Interface,
    Ambience,
    VoiceNormal,
    VoiceLoud
}
