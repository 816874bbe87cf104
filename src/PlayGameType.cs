/// <summary>
/// Three play phases: start, successful finish and failed finish, from zero.
/// </summary>
public enum PlayGameType
{
    Start,
    FinishSuccess,
    FinishFailure
}
