/*
 * Signature for callbacks that receive update-progress event arguments.
 */
namespace DalbeDex.Core.Services.Events
{
    public delegate void UpdateProgressHandler(UpdateProgressEventArgs args);
}
