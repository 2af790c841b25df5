using Hangfire.Client;
using Hangfire.Common;
using Hangfire.Storage;

namespace GALREVAN.Framework.Hangfire;

/// <summary>
/// Cancels the creation of a job when the same method with the same arguments is already enqueued,
/// so at most one copy of a job waits in the queues.
/// </summary>
public class DisableMultipleQueuedItemsFilter : JobFilterAttribute, IClientFilter
{
    public void OnCreating(CreatingContext context)
    {
        var monitoringApi = context.Storage.GetMonitoringApi();
        var arguments = InvocationData.SerializeJob(context.Job).Arguments;
        context.Canceled = monitoringApi.Queues().Any(queue => monitoringApi
            .EnqueuedJobs(queue.Name, 0, (int)queue.Length)
            .Select(x => x.Value)
            .Any(enqueued => enqueued is { InEnqueuedState: true, Job: { } job } && job.Type == context.Job.Type &&
                             job.Method == context.Job.Method && InvocationData.SerializeJob(job).Arguments == arguments));
    }

    public void OnCreated(CreatedContext context)
    {
    }
}
