/// <summary>
/// Static event hub: InvokeOnLoadingFinished raises OnLoadingFinished for its subscribers, and does
/// nothing when there are none.
/// </summary>
public class LoadFinishedEventHandler
{
    public delegate void LoadingFinished();

    public static event LoadingFinished OnLoadingFinished;


    public static void InvokeOnLoadingFinished()
    {
        if (OnLoadingFinished != null)
        {
            OnLoadingFinished();
        }
    }
}
