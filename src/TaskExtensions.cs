using System.Collections;
using System.Threading.Tasks;

/// <summary>
/// Lets a coroutine wait for a task: yields once a frame until it has completed, then rethrows
/// its fault, if any.
/// </summary>
public static class TaskExtensions
{
    public static IEnumerator AsIEnumerator(this Task task)
    {
        while (!task.IsCompleted)
        {
            yield return null;
        }

        task.GetAwaiter().GetResult();
    }
}
