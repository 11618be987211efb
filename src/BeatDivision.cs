/// <summary>
/// Which MusicManager event a beat-synced script listens to: onBeat, onHalfBeat, onQuarterBeat or
/// onEighthBeat.
/// </summary>
public enum BeatDivision
{
    Beat,
    HalfBeat,
    QuarterBeat,
    EighthBeat
}
