/// <summary>
/// Callback taking an ITask; ITask raises it through its complete and fail events.
/// </summary>
public delegate void OnTaskDelegate(ITask task);

public interface ITask
{
    event OnTaskDelegate complete;
    event OnTaskDelegate fail;
    void Execute();
}
