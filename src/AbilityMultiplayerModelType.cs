/// <summary>
/// NotSet is 0 and is what a new AbilityTypeData holds until its constructor sets a model.
/// </summary>
public enum AbilityMultiplayerModelType
{
    NotSet,
    NotApplicable,
    ProcessOnClientOnly,
    PreprocessOnClientPlaybackOnServerAndRemoteClients,
    PreprocessOnClientOrServerPlaybackOnServerAndRemoteClients,
    MustBeRequestedByServerProcessOnServerPlaybackOnClients,
    MayBeRequestedByClientOrServerProcessOnServerPlaybackOnClients,
    MustBeRequestedByClientProcessOnServerPlaybackOnClients
}
